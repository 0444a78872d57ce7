// Stand-in for RssFeed of the outside RSS object model (namespace Rss): reads a feed from an
// http or file URL and parses its RSS XML into channels. Only the members src/ calls.
using System;
using System.IO;
using System.Net;
using System.Xml;

namespace Rss
{
	[Serializable()]
	public class RssFeed
	{
		private string url;
		private RssChannelCollection channels = new RssChannelCollection();

		/// <summary>The URL the feed was read from.</summary>
		public string Url
		{
			get { return url; }
		}

		/// <summary>The channels of the feed, in document order.</summary>
		public RssChannelCollection Channels
		{
			get { return channels; }
		}

		/// <summary>
		/// Fetches url (http or file) and parses each rss/channel element. Throws what the fetch
		/// or the XML parser throws.
		/// </summary>
		public static RssFeed Read(string url)
		{
			RssFeed feed = new RssFeed();
			feed.url = url;
			XmlDocument document = new XmlDocument();
			using (WebResponse response = WebRequest.Create(url).GetResponse())
			using (Stream stream = response.GetResponseStream())
				document.Load(stream);
			foreach (XmlNode node in document.SelectNodes("/rss/channel"))
				feed.channels.Add(new RssChannel(node));
			return feed;
		}
	}
}
