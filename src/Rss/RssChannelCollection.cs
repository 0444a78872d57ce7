using System;
using System.Collections.Generic;
using System.Collections;

namespace Rss
{
	/// <summary>
	/// A strongly-typed collection of RssChannel objects.
	/// </summary>
	[Serializable()]
	public class RssChannelCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets the <see cref="RssChannel"/> at the specified index.
		/// </summary>
		public RssChannel this[int index]
		{
			// A non-RssChannel added through the IList interface throws InvalidCastException on
			// this cast.
			get { return (RssChannel) List[index]; }
			// A null value throws ArgumentNullException from CollectionBase validation.
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="RssChannel"/> to the end of the collection.
		/// </summary>
		/// <param name="channel"><see cref="RssChannel"/> to be added to the end of the collection.</param> 
		/// <returns>The position into which the new <see cref="RssChannel"/> was inserted.</returns>
		public int Add(RssChannel channel)
		{
			// Null is rejected, but the same channel may be added more than once.
			return List.Add(channel);
		}

		/// <summary>
		/// Determines whether a <see cref="RssChannel"/> is in the collection.
		/// </summary>
		/// <param name="rssChannel">The <see cref="RssChannel"/> to locate in the collection.</param> 
		/// <returns><c>true</c> if channel is found in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains(RssChannel rssChannel)
		{
			// Linear scan that matches by Equals.
			return List.Contains(rssChannel);
		}

		/// <summary>
		/// Copies a <see cref="RssChannelCollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> to copy to</param>
		/// <param name="index">Index in array to start copy to</param>
		public void CopyTo(RssChannel[] array, int index)
		{
			// Throws if the array is too short from index onward.
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a <see cref="RssChannel"/> in the collection.
		/// </summary>
		/// <param name="rssChannel">The <see cref="RssChannel"/> to locate in the collection.</param> 
		/// <returns>The index of channel in the collection. If channel is not found in the collection, returns -1.</returns>
		public int IndexOf(RssChannel rssChannel)
		{
			return List.IndexOf(rssChannel);
		}

		/// <summary>
		/// Inserts a <see cref="RssChannel"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which channel should be inserted.</param> 
		/// <param name="channel">The <see cref="RssChannel"/> to insert.</param> 
		public void Insert(int index, RssChannel channel)
		{
			// index must be between 0 and Count inclusive. Count appends.
			List.Insert(index, channel);
		}

		/// <summary>
		/// Removes channel from the collection.
		/// </summary>
		/// <param name="channel">The <see cref="RssChannel"/> to remove from the collection.</param> 
		public void Remove(RssChannel channel)
		{
			// An absent channel throws ArgumentException, and only the first of several equal
			// entries is removed.
			List.Remove(channel);
		}
	}
}
