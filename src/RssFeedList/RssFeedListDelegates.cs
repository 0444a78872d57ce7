/*
 * EventHandler-shaped delegate, sender plus EventArgs, for RSS item selection.
 */
using System;

namespace RssFeedList
{
    public delegate void OnRssItemSelect(object sender, EventArgs e);
}
