// Stand-in for RssItem of the outside RSS object model (namespace Rss): one item of a channel,
// read from its title, description, link and pubDate elements. Only the members src/ calls.
using System;
using System.Globalization;
using System.Xml;

namespace Rss
{
	[Serializable()]
	public class RssItem
	{
		private string title = "";
		private string description = "";
		private Uri link;
		private DateTime pubDate = DateTime.MinValue;

		internal RssItem(XmlNode node)
		{
			XmlNode child = node.SelectSingleNode("title");
			if (child != null)
				title = child.InnerText.Trim();
			child = node.SelectSingleNode("description");
			if (child != null)
				description = child.InnerText;
			child = node.SelectSingleNode("link");
			if (child != null)
				Uri.TryCreate(child.InnerText.Trim(), UriKind.Absolute, out link);
			child = node.SelectSingleNode("pubDate");
			if (child != null)
				DateTime.TryParse(child.InnerText.Trim(), CultureInfo.InvariantCulture,
					DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out pubDate);
		}

		/// <summary>The item's description; HTML in it is kept.</summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>The item's link, or null when it has none.</summary>
		public Uri Link
		{
			get { return link; }
		}

		/// <summary>The publication date in UTC, or DateTime.MinValue when absent.</summary>
		public DateTime PubDate
		{
			get { return pubDate; }
		}

		/// <summary>The item's title.</summary>
		public override string ToString()
		{
			return title;
		}
	}
}
