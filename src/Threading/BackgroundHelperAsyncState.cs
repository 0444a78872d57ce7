/*
 * Holds the state that BackgroundHelper's worker thread and its callers share for one job: the
 * argument, result, error and the worker's current step. Argument and State are read and written
 * under the inherited lock, so a caller's StartAsyncWork and the worker's loop see a consistent
 * step.
 */
using System;

namespace Common.Threading
{
	internal class BackgroundHelperAsyncState : Lockable
	{
		private Exception excError;
		private object objArgument;
		private object objResult;
		private BackgroundHelperState bhState;

		internal BackgroundHelperAsyncState()
		{
			// Starting at GoingToSleep sends a new worker straight to an infinite sleep until
			// StartAsyncWork wakes it.
			bhState = BackgroundHelperState.GoingToSleep;
		}

		internal object Argument
		{
			get
			{
				Lock();
				try
				{
					return objArgument;
				}
				finally
				{
					Unlock();
				}
			}
			set
			{
				Lock();
				try
				{
					objArgument = value;
				}
				finally
				{
					Unlock();
				}
			}
		}

		internal void ChangeState(BackgroundHelperState newstate)
		{
			Lock();
			try
			{
				bhState = newstate;
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Called after WorkDone is raised, so the next job does not see the previous job's
		/// argument, error or result.
		/// </summary>
		internal void Clear()
		{
			Lock();
			try
			{
				Argument = null;
				Error = null;
				Result = null;
			}
			finally
			{
				Unlock();
			}
		}

		internal Exception Error
		{
			get
			{
				return excError;
			}
			set
			{
				excError = value;
			}
		}

		internal object Result
		{
			get
			{
				return objResult;
			}
			set
			{
				objResult = value;
			}
		}

		internal BackgroundHelperState State
		{
			get
			{
				Lock();
				try
				{
					return bhState;
				}
				finally
				{
					Unlock();
				}
			}
		}
	}
}
