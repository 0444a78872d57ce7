// Stand-in for RssCategory of the outside RSS object model (namespace Rss). src/ only names the
// type (in RssCategoryCollection) and calls no member of it.
using System;

namespace Rss
{
	[Serializable()]
	public class RssCategory
	{
	}
}
