using System;

namespace Common.Threading
{
	/// <summary>
	/// Provides job information for a process that has been asigned to the background helper.
	/// </summary>
	public class WorkEventArgs
	{
		private BackgroundHelperAsyncState bhAsyncState;

		internal WorkEventArgs(BackgroundHelperAsyncState asyncstate)
		{
			// The args read and write the live state, so Result set by a Work handler is what
			// WorkDone later reports.
			if(asyncstate == null)
				throw new ArgumentNullException("asyncstate");
			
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
