using System;
using System.Collections.Generic;
using System.Collections;

namespace Rss
{
	/// <summary>
	/// A strongly-typed collection of RssCategory objects.
	/// </summary>
	[Serializable()]
	public class RssCategoryCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets the <see cref="RssCategory"/> at the specified index.
		/// </summary>
		public RssCategory this[int index]
		{
			// Cast from the untyped backing list. An object of another type added through the
			// IList interface throws InvalidCastException here.
			get { return (RssCategory) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="RssCategory"/> to the end of the collection.
		/// </summary>
		/// <param name="rssCategory"><see cref="RssCategory"/> to be added to the end of the collection.</param> 
		/// <returns>The position into which the new <see cref="RssCategory"/> was inserted.</returns>
		public int Add(RssCategory rssCategory)
		{
			// CollectionBase rejects null with ArgumentNullException. Duplicates are kept.
			return List.Add(rssCategory);
		}

		/// <summary>
		/// Determines whether a <see cref="RssCategory"/> is in the collection.
		/// </summary>
		/// <param name="rssCategory">The <see cref="RssCategory"/> to locate in the collection.</param> 
		/// <returns><c>true</c> if rssCategory is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(RssCategory rssCategory)
		{
			// Linear search using the item's Equals.
			return List.Contains(rssCategory);
		}

		/// <summary>
		/// Copies a <see cref="RssCategoryCollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> to copy to</param>
		/// <param name="index">Index in array to start copy to</param>
		public void CopyTo(RssCategory[] array, int index)
		{
			// The array needs room from index onward, or the copy throws.
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a <see cref="RssCategory"/> in the collection.
		/// </summary>
		/// <param name="rssCategory">The <see cref="RssCategory"/> to locate in the collection.</param> 
		/// <returns>The index of rssCategory in the collection. If rssCategory is not found in the collection, returns -1.</returns>
		public int IndexOf(RssCategory rssCategory)
		{
			return List.IndexOf(rssCategory);
		}

		/// <summary>
		/// Inserts a <see cref="RssCategory"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which rssCategory should be inserted.</param> 
		/// <param name="rssCategory">The <see cref="RssCategory"/> to insert.</param> 
		public void Insert(int index, RssCategory rssCategory)
		{
			// index may equal Count, which appends. Outside 0 to Count it throws
			// ArgumentOutOfRangeException.
			List.Insert(index, rssCategory);
		}

		/// <summary>
		/// Removes rssCategory from the collection.
		/// </summary>
		/// <param name="rssCategory">The <see cref="RssCategory"/> to remove from the collection.</param> 
		public void Remove(RssCategory rssCategory)
		{
			// Throws ArgumentException when the item is absent. With duplicates, only the first is
			// removed.
			List.Remove(rssCategory);
		}
	}
}
