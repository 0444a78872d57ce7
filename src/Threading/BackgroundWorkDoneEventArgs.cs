/*
 * Copies a finished job's error and result out of the shared state while holding its lock. A later
 * Clear on that state does not change what this object returns.
 */
using System;


namespace Common.Threading
{
	public class BackgroundWorkDoneEventArgs
	{
		private Exception excError;
		private object objResult;

		internal BackgroundWorkDoneEventArgs(BackgroundHelperAsyncState asyncstate)
		{
			asyncstate.Lock();
			try
			{
				excError = asyncstate.Error;
				objResult = asyncstate.Result;
			}
			finally
			{
				asyncstate.Unlock();
			}
		}


		public Exception Error
		{
			get
			{
				return excError;
			}
		}

		public bool HasError
		{
			get
			{
				return excError != null;
			}
		}

		public object Result
		{
			get
			{
				return objResult;
			}
		}
	}
}
