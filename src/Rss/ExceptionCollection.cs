using System;
using System.Collections.Generic;
using System.Collections;

namespace Rss
{
	/// <summary>
	/// A strongly-typed collection of Exception objects.
	/// </summary>
	[Serializable()]
	public class ExceptionCollection : CollectionBase
	{
		/// <summary>
		/// The last exception accepted by Add. Insert, the indexer and Remove never change it, so
		/// it can point to an item that has been removed.
		/// </summary>
		private Exception lastException;
		/// <summary>
		/// Gets or sets the <see cref="Exception"/> at the specified index.
		/// </summary>
		public Exception this[int index]
		{
			// The cast throws InvalidCastException if something other than an Exception entered
			// through the IList interface.
			get { return (Exception) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="Exception"/> to the end of the collection.
		/// </summary>
		/// <param name="exception"><see cref="Exception"/> to be added to the end of the collection.</param> 
		/// <returns>The position into which the new <see cref="Exception"/> was inserted.</returns>
		public int Add(Exception exception)
		{
			// Skips an exception whose Message equals, ordinally and case-sensitively, one already
			// held, whatever its type, and returns -1 instead of a position. A null argument
			// throws.
			foreach (Exception e in List)
			{
				if (e.Message == exception.Message)
					return -1;
			}
			// Set only when the exception is actually stored.
			lastException = exception;
			return List.Add(exception);
		}

		/// <summary>
		/// Determines whether a <see cref="Exception"/> is in the collection.
		/// </summary>
		/// <param name="exception">The <see cref="Exception"/> to locate in the collection.</param> 
		/// <returns><c>true</c> if exception is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(Exception exception)
		{
			return List.Contains(exception);
		}

		/// <summary>
		/// Copies a <see cref="ExceptionCollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> to copy to</param>
		/// <param name="index">Index in array to start copy to</param>
		public void CopyTo(Exception[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a <see cref="Exception"/> in the collection.
		/// </summary>
		/// <param name="exception">The <see cref="Exception"/> to locate in the collection.</param> 
		/// <returns>The index of exception in the collection. If exception is not found in the collection, returns -1.</returns>
		public int IndexOf(Exception exception)
		{
			return List.IndexOf(exception);
		}

		/// <summary>
		/// Inserts a <see cref="Exception"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which exception should be inserted.</param> 
		/// <param name="exception">The <see cref="Exception"/> to insert.</param> 
		public void Insert(int index, Exception exception)
		{
			// Bypasses the message check in Add and leaves LastException unchanged.
			List.Insert(index, exception);
		}

		/// <summary>
		/// Removes exception from the collection.
		/// </summary>
		/// <param name="exception">The <see cref="Exception"/> to remove from the collection.</param> 
		public void Remove(Exception exception)
		{
			// Throws ArgumentException if the exception is absent.
			List.Remove(exception);
		}

		public Exception LastException
		{
			get { return lastException; }
		}
	}

  
}
