using System;
using System.Threading;
using System.Windows.Forms;

namespace Common.Threading
{
	/// <summary>
	/// Provides means to perform threaded tasks that involve main thread updates using events.  Thus, all main
	/// thread items are still within the main thread and managed by the main thread for all of the work performed.
	/// </summary>
	public class BackgroundHelper : IDisposable
	{
		/// <summary>
		/// One state object shared by the worker and callers; every state change goes through its
		/// lock.
		/// </summary>
		private BackgroundHelperAsyncState bhAsyncState;
		private bool bDisposing;
		protected Thread WorkerThread;

		// events that are converted to main thread items in the background thread.

		/// <summary>
		/// This event is raised when the background thread needs something to work on.
		/// </summary>
		public event OnNextWork NextWork;

		/// <summary>
		/// This event is raised when the work has completed.
		/// </summary>
		public event OnWorkDone WorkDone;
		public event OnWork Work;

		public BackgroundHelper()
		{
			bhAsyncState = new BackgroundHelperAsyncState();
			WorkerThread = new Thread(new ThreadStart(WorkerThread_Run));
			WorkerThread.IsBackground = true;
			WorkerThread.Name = "BackgroundHelper";
			WorkerThread.Priority = ThreadPriority.Normal;
			WorkerThread.Start();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Disposes the worker thread and any other available resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Taken under the state lock so no StartAsyncWork can interrupt the thread between the
			// state check and the abort.
			if(disposing && !Disposing)
			{
				bhAsyncState.Lock();
				try
				{
					bDisposing = true;
					// A sleeping thread is interrupted first so it leaves Thread.Sleep before the
					// abort is raised.
					if(bhAsyncState.State == BackgroundHelperState.Sleeping)
						WorkerThread.Interrupt();
					WorkerThread.Abort();
				}
				catch(Exception) {}
				finally
				{
					bhAsyncState.Unlock();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the disposing sequence was called.  For this class, no further processing will be
		/// called once the background helper is disposing.
		/// </summary>
		public bool Disposing
		{
			get { return bDisposing; }
		}

		/// <summary>
		/// Gets a value indicating whether the helper is currently working on something. 
		/// </summary>
		public bool IsWorking
		{
			get { return bhAsyncState.State != BackgroundHelperState.Sleeping; }
		}

		private delegate void AsyncRaiseEvent(Delegate item, object[] objects, bool wait);
		
		/// <summary>
		/// Raises an event immediately.
		/// </summary>
		protected void RaiseEvent(Delegate item, object[] objects, bool wait)
		{
			// Control targets are marshalled with BeginInvoke to their interface thread; with wait
			// set the worker blocks until the handler has run. A control that is closed or has no
			// handle yet is skipped.
			if(item.Target is Control)
			{
				Control ctl = item.Target as Control;
				IAsyncResult result;
				try { result = ctl.BeginInvoke(item , objects); }
				catch(InvalidOperationException) { return; }
				if(wait)
					 result.AsyncWaitHandle.WaitOne();
			}
			else if(Thread.CurrentThread.Equals(WorkerThread))
			{
				// Non-control handlers raised from the worker are re-dispatched through a delegate
				// BeginInvoke, so they run on a pool thread, not the worker.
				AsyncRaiseEvent are = new AsyncRaiseEvent(RaiseEvent);
				IAsyncResult result = are.BeginInvoke(item, objects, wait, null, null);
				if(wait)
					result.AsyncWaitHandle.WaitOne();
			}
			else item.Method.Invoke(item.Target, objects);
		}

		/// <summary>
		/// Returns false when nobody is subscribed, which sends the worker to sleep with no
		/// timeout. Each handler is waited on so the args are filled before they are read.
		/// </summary>
		protected bool RaiseGetNextWorkEvent(NextWorkEventArgs e)
		{
			OnNextWork handler = NextWork;
			Delegate[] delItems = handler != null ? handler.GetInvocationList() : null;
			if(delItems != null && delItems.Length > 0)
			{
				foreach(Delegate del in delItems)
					RaiseEvent(del, new object[] {this, e}, true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Done handlers are not waited on; the args copy error and result first, because Clear
		/// follows straight after.
		/// </summary>
		protected void RaiseWorkDoneEvent(WorkDoneEventArgs e)
		{
			OnWorkDone handler = WorkDone;
			Delegate[] delItems = handler != null ? handler.GetInvocationList() : null;
			if(delItems != null && delItems.Length > 0)
			{
				foreach(Delegate del in delItems)
					RaiseEvent(del, new object[] {this, e}, false);
			}
		}

		/// <summary>
		/// Interrupts the sleeping thread to process new work.  If the background helper is already working on something,
		/// no action is performed - this call has no effect if the background thread is sleeping.
		/// </summary>
		/// <returns>Indicates that the background helper is already processing a job, the job will not be altered.</returns>
		/// <remarks>The call to StartAsyncWork can be made from any thread.</remarks>
		public bool StartAsyncWork()
		{
			return StartAsyncWork(null);
		}

		/// <summary>
		/// Interrupts the sleeping thread to process new work.  If the background helper is already working on something,
		/// no action is performed - this call has no effect if the background thread is sleeping.
		/// </summary>
		/// <returns>Indicates that the background helper is already processing a job, the job will not be altered.</returns>
		/// <remarks>The call to StartAsyncWork can be made from any thread.</remarks>
		public bool StartAsyncWork(object argument)
		{
			if(Disposing)
				throw new ObjectDisposedException(this.GetType().Name);
			
			bool bSuccess = false;
			bhAsyncState.Lock();
			try
			{
				if(bhAsyncState.State == BackgroundHelperState.Sleeping)
				{
					bhAsyncState.Argument = argument;
					// Waking the sleeping thread makes Sleep throw, which the worker treats as "go
					// straight to Working" with the argument set here. The state is Working from
					// here on, so a further call before the worker wakes changes nothing.
					bhAsyncState.ChangeState(BackgroundHelperState.Working);
					WorkerThread.Interrupt();
					bSuccess = true;
				}
			}
			finally
			{
				bhAsyncState.Unlock();
			}
			return bSuccess;
		}
		
		private void WorkerThread_Run()
		{
			try
			{
				// With no work source the worker sleeps until StartAsyncWork interrupts it.
				int millisecondstowait = Timeout.Infinite;
				for(;;)
				{
					switch(bhAsyncState.State)
					{
						case BackgroundHelperState.GetNextWork:
							NextWorkEventArgs nwe = new NextWorkEventArgs();
							if(RaiseGetNextWorkEvent(nwe))
							{
								// A handler asking to wait gets a timed sleep, after which the
								// worker asks for work again.
								if(nwe.MustWait)
								{
									millisecondstowait = nwe.MillisecondsToWait;
									bhAsyncState.ChangeState(BackgroundHelperState.GoingToSleep);
								}
								else
								{
									bhAsyncState.Argument = nwe.Argument;
									bhAsyncState.ChangeState(BackgroundHelperState.Working);
								}
							}
							else
							{
								millisecondstowait = Timeout.Infinite;
								bhAsyncState.ChangeState(BackgroundHelperState.GoingToSleep);
							}
							break;
						case BackgroundHelperState.GoingToSleep:
							// State becomes Sleeping before Sleep is entered, so an interrupt
							// arriving in between is still delivered when Sleep begins.
							bhAsyncState.ChangeState(BackgroundHelperState.Sleeping);
							try
							{
								Thread.Sleep(millisecondstowait);
								bhAsyncState.Lock();
								try
								{
									// A StartAsyncWork after a timed sleep ended by itself has set
									// Working and interrupted; that pending interrupt ends this
									// sleep at once, and the job starts with its argument.
									if(bhAsyncState.State == BackgroundHelperState.Working)
										Thread.Sleep(Timeout.Infinite);
									bhAsyncState.ChangeState(BackgroundHelperState.GetNextWork);
								}
								finally
								{
									bhAsyncState.Unlock();
								}
							}
							catch (Exception)
							{
								// Any exception out of Sleep, normally the interrupt, starts work
								// on the argument already stored.
								bhAsyncState.ChangeState(BackgroundHelperState.Working);
							}
							break;
						case BackgroundHelperState.Working:
							try
							{
								// perform the job
								if(Work != null)
									Work(this, new WorkEventArgs(bhAsyncState));
							}
							catch(Exception exc)
							{
								// Handler exceptions are kept for WorkDone instead of ending the
								// thread; an abort is not recorded.
								if(!(exc is ThreadAbortException))
									bhAsyncState.Error = exc;
							}
							bhAsyncState.ChangeState(BackgroundHelperState.WorkDone);
							break;
						case BackgroundHelperState.WorkDone:
							RaiseWorkDoneEvent(new WorkDoneEventArgs(bhAsyncState));
							// Clears argument, error and result so the next job starts empty.
							bhAsyncState.Clear();
							bhAsyncState.ChangeState(BackgroundHelperState.GetNextWork);
							break;
						default:
							throw new NotSupportedException();
					}
				}
			}
			catch(ThreadAbortException)
			{
				// nothing is required to do here, passing through here will shut down the thread.
			}
			finally
			{
				// Leaves the state Sleeping after shutdown, so IsWorking reports false.
				bhAsyncState.ChangeState(BackgroundHelperState.Sleeping);
			}
		}

		public delegate void OnNextWork(object sender, NextWorkEventArgs e);

		public delegate void OnWorkDone(object sender, WorkDoneEventArgs e);

		public delegate void OnWork(object sender, WorkEventArgs e);
	}
}
