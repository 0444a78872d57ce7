/*
 * Implements a first-in, first-out queue on a List<T>: Enqueue appends at the end, while Dequeue
 * and Peek work on index 0, each under the inherited lock. The enumerator takes the queue's lock
 * for each Current read and rechecks Count on each MoveNext, but holds no lock across the
 * iteration. InternalList is protected, so a derived type that touches it must take the same lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Threading
{
	/// <summary>
	/// Provides thread safe access to a queue interface.  Internally the list can only be accessed from
	/// one thread at a time.  While it is flagged as being IEnumerable, it really isn't.  It is only
	/// flagged as IEnumerable to allow linq statement building.  The objects returned from this list 
	/// are not directly tied to the versions within the list.
	/// </summary>
	public class ThreadSafeQueue<T> : Lockable, IEnumerable<T>
	{
		protected List<T> InternalList;

		#region Constructors
		public ThreadSafeQueue()
		{
			InternalList = new List<T>();
		}

		#endregion

		#region IList Members

		public void Clear()
		{
			Lock();
			try
			{
				InternalList.Clear();
			}
			finally
			{
				Unlock();
			}
		}

		public bool Contains(T item)
		{
			bool contains = false;
			Lock();
			try
			{
				// An empty queue returns false without a search.
				if (InternalList.Count > 0)
					contains = InternalList.Contains(item);
			}
			finally
			{
				Unlock();
			}
			return contains;
		}

		#endregion

		#region Count functionality
		public int Count
		{
			get
			{
				Lock();
				try
				{
					return InternalList.Count;
				}
				finally
				{
					Unlock();
				}
			}
		}
		#endregion


		public T Dequeue()
		{
			Lock();
			// Declared outside the try so it can be returned after the finally has unlocked.
			T item;
			try
			{
				if (InternalList.Count > 0)
				{
					item = InternalList[0];
					// Removing index 0 shifts the remaining items forward, so the queue [a, b, c]
					// returns a and leaves [b, c].
					InternalList.RemoveAt(0);
				}
				else
					throw new InvalidOperationException();
			}
			finally
			{
				Unlock();
			}
			return item;
		}

		public void Drop(T item)
		{
			Lock();
			try
			{
				// Removes the first equal item if one is present; a missing item is ignored
				// without error.
				if (InternalList.Contains(item))
					InternalList.Remove(item);
			}
			finally
			{
				Unlock();
			}
		}


		public void Enqueue(T item)
		{
			Lock();
			try
			{
				InternalList.Add(item);
			}
			finally
			{
				Unlock();
			}
		}

		public T Peek()
		{
			Lock();
			try
			{
				if (InternalList.Count > 0)
					return InternalList[0];
				// Returns the front item without removing it. An empty queue throws
				// InvalidOperationException.
				throw new InvalidOperationException();
			}
			finally
			{
				Unlock();
			}
		}

		#region array functions

		public T[] ToArray()
		{
			Lock();
			try
			{
				return InternalList.ToArray();
			}
			finally
			{
				Unlock();
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new ThreadSafeQueueEnumerator(this);
		}
		#endregion

		private class ThreadSafeQueueEnumerator : IEnumerator<T>
		{
			private ThreadSafeQueue<T> EnumeratorQueue;
			private int iIndex = -1;

			public ThreadSafeQueueEnumerator(ThreadSafeQueue<T> queue)
			{
				EnumeratorQueue = queue;
			}

			#region IEnumerator Members
			object System.Collections.IEnumerator.Current
			{
				get
				{
					if (EnumeratorQueue == null)
						throw new ObjectDisposedException(this.GetType().Name);
					EnumeratorQueue.Lock();
					try
					{
						// Reads the list directly under the queue's lock. An index outside the
						// list, as before the first MoveNext, surfaces as the list's
						// ArgumentOutOfRangeException.
						return EnumeratorQueue.InternalList[iIndex];
					}
					finally
					{
						EnumeratorQueue.Unlock();
					}
				}
			}

			T IEnumerator<T>.Current
			{
				get
				{
					if (EnumeratorQueue == null)
						throw new ObjectDisposedException(this.GetType().Name);
					EnumeratorQueue.Lock();
					try
					{
						return EnumeratorQueue.InternalList[iIndex];
					}
					finally
					{
						EnumeratorQueue.Unlock();
					}
				}
			}
			#endregion

			#region IDisposable members
			void IDisposable.Dispose()
			{
				// Nulling the queue makes every later call on this enumerator throw
				// ObjectDisposedException.
				EnumeratorQueue = null;
				iIndex = -1;
			}
			#endregion

			#region IEnumerator members

			bool System.Collections.IEnumerator.MoveNext()
			{
				if (EnumeratorQueue == null)
					throw new ObjectDisposedException(this.GetType().Name);
				
				iIndex++;
				// Count is rechecked on every step, so items enqueued during enumeration are
				// reached and dequeued ones shift the index.
				return iIndex < EnumeratorQueue.Count;
			}

			void System.Collections.IEnumerator.Reset()
			{
				if (EnumeratorQueue == null)
					throw new ObjectDisposedException(this.GetType().Name);
				iIndex = -1;
			}
			#endregion
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ThreadSafeQueueEnumerator(this);
		}

		#endregion
	}

}
