// Stand-in for RssItemCollection of the outside RSS object model (namespace Rss): the items of a
// channel as an IList. Only the members src/ calls.
using System;
using System.Collections;

namespace Rss
{
	[Serializable()]
	public class RssItemCollection : CollectionBase
	{
		public RssItem this[int index]
		{
			get { return (RssItem) List[index]; }
		}

		internal int Add(RssItem item)
		{
			return List.Add(item);
		}
	}
}
