using System;
using System.Collections.Generic;
using System.Collections;

namespace Rss
{
	/// <summary>
	/// A strongly-typed collection of RssFeed objects.
	/// </summary>
	[Serializable()]
	public class RssFeedCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets the <see cref="RssFeed"/> at the specified index.
		/// </summary>
		public RssFeed this[int index]
		{
			// This cast throws InvalidCastException if another type entered through the IList
			// interface.
			get { return (RssFeed) List[index]; }
			set { List[index] = value; }
		}
		
		/// <summary>
		/// Read-only lookup that scans in order and returns the first feed whose Url equals url.
		/// The match is ordinal and case-sensitive. Returns null when there is no match.
		/// </summary>
		public RssFeed this[string url]
		{
			get
			{
				for (int i = 0; i < List.Count ; i ++)
				{
					if (((RssFeed)List[i]).Url == url)
						return this[i];
				}
				return null;
			}
		}
		/// <summary>
		/// Adds a <see cref="RssFeed"/> to the end of the collection.
		/// </summary>
		/// <param name="feed"><see cref="RssFeed"/> to be added to the end of the collection.</param> 
		/// <returns>The position into which the new <see cref="RssFeed"/> was inserted.</returns>
		public int Add(RssFeed feed)
		{
			// Null throws ArgumentNullException. Feeds with the same Url are both kept, and the
			// string indexer finds only the first.
			return List.Add(feed);
		}

		/// <summary>
		/// Determines whether a <see cref="RssFeed"/> is in the collection.
		/// </summary>
		/// <param name="rssFeed">The <see cref="RssFeed"/> to locate in the collection.</param> 
		/// <returns><c>true</c> if feed is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(RssFeed rssFeed)
		{
			// Linear search using Equals.
			return List.Contains(rssFeed);
		}

		/// <summary>
		/// Copies a <see cref="RssFeedCollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> to copy to</param>
		/// <param name="index">Index in array to start copy to</param>
		public void CopyTo(RssFeed[] array, int index)
		{
			// The array must hold Count items from index onward.
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a <see cref="RssFeed"/> in the collection.
		/// </summary>
		/// <param name="rssFeed">The <see cref="RssFeed"/> to locate in the collection.</param> 
		/// <returns>The index of feed in the collection. If feed is not found in the collection, returns -1.</returns>
		public int IndexOf(RssFeed rssFeed)
		{
			return List.IndexOf(rssFeed);
		}

		/// <summary>
		/// Inserts a <see cref="RssFeed"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which feed should be inserted.</param> 
		/// <param name="feed">The <see cref="RssFeed"/> to insert.</param> 
		public void Insert(int index, RssFeed feed)
		{
			// Valid indexes run from 0 to Count. Count appends.
			List.Insert(index, feed);
		}

		/// <summary>
		/// Removes feed from the collection.
		/// </summary>
		/// <param name="feed">The <see cref="RssFeed"/> to remove from the collection.</param> 
		public void Remove(RssFeed feed)
		{
			// Throws ArgumentException if the feed is not present.
			List.Remove(feed);
		}
	}
}
