using System;

namespace Common.Threading
{
	/// <summary>
	/// Provides job result information for a given job that has finished being processed.
	/// </summary>
	public class WorkDoneEventArgs
	{
		private Exception excError;
		private object objResult;

		/// <summary>
		/// Copies without locking, unlike BackgroundWorkDoneEventArgs; it is built on the worker
		/// before Clear runs.
		/// </summary>
		internal WorkDoneEventArgs(BackgroundHelperAsyncState asyncstate)
		{
			excError = asyncstate.Error;
			objResult = asyncstate.Result;
		}

		/// <summary>
		/// The exception generated during the processing of the job.
		/// </summary>
		public Exception Error
		{
			get
			{
				return excError;
			}
		}

		/// <summary>
		/// Indicates when the excecption property is not null.
		/// </summary>
		public bool HasError
		{
			get
			{
				return (excError != null);
			}
		}

		/// <summary>
		/// Indicates if a result object was generated.
		/// </summary>
		public bool HasResult
		{
			get
			{
				// A job that sets a null result is indistinguishable from one that set none.
				return (objResult != null);
			}
		}

		/// <summary>
		/// The result object created on the background thread.
		/// </summary>
		public object Result
		{
			get
			{
				return objResult;
			}
		}
	}
}
