/*
 * Gives a job handler live access to the shared state: Argument is read from it each time, and
 * Result is written straight back into it.
 */
namespace Common.Threading
{
	public class BackgroundWorkEventArgs
	{
		private BackgroundHelperAsyncState bhAsyncState;

		internal BackgroundWorkEventArgs(BackgroundHelperAsyncState asyncstate)
		{
			bhAsyncState = asyncstate;
		}

		public object Argument
		{
			get
			{
				return bhAsyncState.Argument;
			}
		}

		public object Result
		{
			get
			{
				return bhAsyncState.Result;
			}
			set
			{
				bhAsyncState.Result = value;
			}
		}
	}
}
