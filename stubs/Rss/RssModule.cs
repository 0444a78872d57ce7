// Stand-in for RssModule of the outside RSS object model (namespace Rss). src/ only names the
// type (in RssModuleCollection) and calls no member of it.
using System;

namespace Rss
{
	[Serializable()]
	public class RssModule
	{
	}
}
