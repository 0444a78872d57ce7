// Stand-in for RssChannel of the outside RSS object model (namespace Rss): one channel of a feed
// with its items. Only the members src/ calls.
using System;
using System.Xml;

namespace Rss
{
	[Serializable()]
	public class RssChannel
	{
		private RssItemCollection items = new RssItemCollection();

		internal RssChannel(XmlNode node)
		{
			foreach (XmlNode item in node.SelectNodes("item"))
				items.Add(new RssItem(item));
		}

		/// <summary>The channel's items, in document order.</summary>
		public RssItemCollection Items
		{
			get { return items; }
		}
	}
}
