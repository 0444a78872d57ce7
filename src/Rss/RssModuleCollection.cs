using System;
using System.Collections.Generic;
using System.Collections;

namespace Rss
{
	/// <summary>
	/// A strongly-typed collection of RssModule objects.
	/// </summary>
	public class RssModuleCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets the <see cref="RssModule"/> at the specified index.
		/// </summary>
		public RssModule this[int index]
		{
			// A non-RssModule stored through the IList interface makes this cast throw
			// InvalidCastException.
			get { return (RssModule) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="RssModule"/> to the end of the collection.
		/// </summary>
		/// <param name="rssModule"><see cref="RssModule"/> to be added to the end of the collection.</param> 
		/// <returns>The position into which the new <see cref="RssModule"/> was inserted.</returns>
		public int Add(RssModule rssModule)
		{
			// Null is refused with ArgumentNullException. Duplicates are accepted.
			return List.Add(rssModule);
		}

		/// <summary>
		/// Determines whether a <see cref="RssModule"/> is in the collection.
		/// </summary>
		/// <param name="rssModule">The <see cref="RssModule"/> to locate in the collection.</param> 
		/// <returns><c>true</c> if rssModule is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(RssModule rssModule)
		{
			// Compares with Equals over the whole list.
			return List.Contains(rssModule);
		}

		/// <summary>
		/// Copies a <see cref="RssModuleCollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> to copy to</param>
		/// <param name="index">Index in array to start copy to</param>
		public void CopyTo(RssModule[] array, int index)
		{
			// Throws unless the array has room from index onward.
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a <see cref="RssModule"/> in the collection.
		/// </summary>
		/// <param name="rssModule">The <see cref="RssModule"/> to locate in the collection.</param> 
		/// <returns>The index of rssModule in the collection. If rssModule is not found in the collection, returns -1.</returns>
		public int IndexOf(RssModule rssModule)
		{
			return List.IndexOf(rssModule);
		}

		/// <summary>
		/// Inserts a <see cref="RssModule"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which rssModule should be inserted.</param> 
		/// <param name="rssModule">The <see cref="RssModule"/> to insert.</param> 
		public void Insert(int index, RssModule rssModule)
		{
			// index from 0 to Count. Count adds at the end.
			List.Insert(index, rssModule);
		}

		/// <summary>
		/// Removes rssModule from the collection.
		/// </summary>
		/// <param name="rssModule">The <see cref="RssModule"/> to remove from the collection.</param> 
		public void Remove(RssModule rssModule)
		{
			// Removing a module that is not present throws ArgumentException. Only the first equal
			// entry goes.
			List.Remove(rssModule);
		}
	}
}
