/*
 * Wraps a List<T> so that each list operation takes the inherited lock for just that one call.
 * Enumeration holds no lock across steps: the enumerator reads through the indexer and rechecks
 * Count on every MoveNext. Items added or removed between steps therefore shift what it sees
 * instead of throwing a modification error. ToArray copies under a single lock and is the way to
 * get a consistent snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Threading
{
	/// <summary>
	/// Provides thread safe access to a list interface.  Internally the list can only be accessed from
	/// one thread at a time.  While it is flagged as being IEnumerable, it really isn't.  It is only
	/// flagged as IEnumerable to allow linq statement building.  The objects returned from this list 
	/// are not directly tied to the versions within the list.
	/// </summary>
	public class ThreadSafeList<T> : Lockable, IEnumerable<T>
	{
		/// <summary>
		/// Touched only between Lock and Unlock; the nested enumerator goes through the public
		/// indexer and Count.
		/// </summary>
		private List<T> InternalList;

		#region Constructors
		public ThreadSafeList()
		{
			InternalList = new List<T>();
		}
		#endregion


		#region Add functionality
		public void Add(T item)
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
			Lock();
			try
			{
				return InternalList.Contains(item);
			}
			finally
			{
				Unlock();
			}
		}

		public int IndexOf(T item)
		{
			Lock();
			try
			{
				return InternalList.IndexOf(item);
			}
			finally
			{
				Unlock();
			}
		}

		public void Remove(T item)
		{
			Lock();
			try
			{
				// Removes only the first equal item and reports nothing, so a missing item goes
				// unnoticed.
				InternalList.Remove(item);
			}
			finally
			{
				Unlock();
			}
		}

		public void RemoveAt(int index)
		{
			Lock();
			try
			{
				// An out-of-range index throws from the List, and the finally still releases the
				// lock.
				InternalList.RemoveAt(index);
			}
			finally
			{
				Unlock();
			}
		}

		public T this[int index]
		{
			get
			{
				Lock();
				try
				{
					return InternalList[index];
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
					InternalList[index] = value;
				}
				finally
				{
					Unlock();
				}
			}
		}
		#endregion

		#region array functions

		public T[] ToArray()
		{
			Lock();
			try
			{
				// One lock covers the whole copy, so the array is a snapshot that later changes do
				// not affect.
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
			return new ThreadSafeListEnumerator(this);
		}

		#endregion

		private class ThreadSafeListEnumerator : IEnumerator<T>
		{
			private ThreadSafeList<T> EnumeratorList;
			/// <summary>
			/// Sits at -1 before the first MoveNext, so reading Current then fails through the
			/// indexer.
			/// </summary>
			private int iIndex = -1;

			public ThreadSafeListEnumerator(ThreadSafeList<T> list)
			{
				EnumeratorList = list;
			}

			#region IEnumerator members
			T IEnumerator<T>.Current
			{
				get
				{
					if (EnumeratorList == null)
						throw new ObjectDisposedException(this.GetType().Name);
					try
					{
						// The index may be stale. For example, with 3 items, after the third
						// MoveNext the index is 2; if another thread removes two items, the
						// indexer throws and the caller gets InvalidOperationException.
						return EnumeratorList[iIndex];
					}
					catch (ArgumentOutOfRangeException)
					{
						throw new InvalidOperationException();
					}
				}
			}
			
			#endregion

			#region IDisposable members
			void IDisposable.Dispose()
			{
				iIndex = -1;
				// Nulling the list makes every later call on this enumerator throw
				// ObjectDisposedException.
				EnumeratorList = null;
			}
			#endregion

			#region IEnumerator members

			bool System.Collections.IEnumerator.MoveNext()
			{
				if (EnumeratorList == null)
					throw new ObjectDisposedException(this.GetType().Name);
				
				iIndex++;
				// Count is read fresh on each step. With 2 items, the indexes 0 and 1 return true
				// and 2 returns false; an append made in between makes index 2 true.
				return iIndex < EnumeratorList.Count;
			}

			void System.Collections.IEnumerator.Reset()
			{
				if (EnumeratorList == null)
					throw new ObjectDisposedException(this.GetType().Name);
				iIndex = -1;
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					if (EnumeratorList == null)
						throw new ObjectDisposedException(this.GetType().Name);
					try
					{
						return EnumeratorList[iIndex];
					}
					catch (ArgumentOutOfRangeException)
					{
						throw new InvalidOperationException();
					}
				}
			}

			#endregion
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ThreadSafeListEnumerator(this);
		}

		#endregion
	}
}
