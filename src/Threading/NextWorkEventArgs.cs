namespace Common.Threading
{
	/// <summary>
	/// Provides job parameters for the background helper WorkRequired threaded event.
	/// </summary>
	public class NextWorkEventArgs
	{
		private bool bWait;
		private int iWaitMilliseconds;
		private object objArgument;

		internal NextWorkEventArgs()
		{
		}

		public object Argument
		{
			get { return objArgument; }
			set { objArgument = value; }
		}

		internal int MillisecondsToWait
		{
			get { return iWaitMilliseconds; }
		}

		internal bool MustWait
		{
			get { return bWait; }
		}

		/// <summary>
		/// Milliseconds go to Thread.Sleep; -1 means wait until StartAsyncWork.
		/// </summary>
		public void Wait(int milliseconds)
		{
			bWait = true;
			iWaitMilliseconds = milliseconds;
		}
	}
}
