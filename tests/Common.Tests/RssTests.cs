/*
 * Exercises the RSS feed list control, the feed collection and the exception collection against
 * feeds written to temporary files or served by a local HttpListener. The control tests run on the
 * shared UI thread through TestUtil.OnUiThread. Each one adds an RssFeedList to the shared owner,
 * sets URL, then pumps messages until onReceivedFeedData fires or the error tooltip changes. They
 * find the inner ListBox and PictureBox by type among the control's children and read the private
 * errorMessage ToolTip by reflection, so they depend on that internal layout.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Rss;
using Xunit;

namespace Common.Tests
{
    public class RssTests
    {
        /// <summary>
        /// Parents the list to the owner control that every UI test shares, so it gets a handle on
        /// the UI thread. The owner outlives each test, so each test disposes its list itself at
        /// the end.
        /// </summary>
        private static global::RssFeedList.RssFeedList NewFeedList(Control owner)
        {
            var list = new global::RssFeedList.RssFeedList();
            owner.Controls.Add(list);
            return list;
        }

        private static string WriteFeed(params string[] titles)
        {
            string items = string.Concat(titles.Select((t, i) =>
                "<item><title>" + t + "</title><link>http://127.0.0.1/" + i + "</link>" +
                "<description>&lt;p&gt;About &lt;b&gt;" + t + "&lt;/b&gt;&lt;/p&gt;</description>" +
                "<pubDate>Tue, 0" + (i + 1) + " Mar 2021 10:30:00 +0100</pubDate></item>"));
            // A GUID in the name keeps feeds from different tests apart in the shared temp
            // directory.
            string path = Path.Combine(Path.GetTempPath(), "rss-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>T</title>" + items + "</channel></rss>");
            // Callers get a file URI string rather than a path, and they pass it to both the
            // control's URL and RssFeed.Read.
            return new Uri(path).AbsoluteUri;
        }

        [Fact]
        public void FeedListShowsTitlesAndReportsTheSelectedItem()
        {
            string url = WriteFeed("First", "Second", "Third");
            TestUtil.OnUiThread(owner =>
            {
                var list = NewFeedList(owner);
                bool received = false;
                string description = null;
                DateTime date = DateTime.MinValue;
                list.onReceivedFeedData += () => received = true;
                // Reads selectedDescription and selectedDate inside the handler, so the asserts
                // below see the values as they were when SelectedIndex changed.
                list.OnSelectRssItem += (s, e) => { description = list.selectedDescription; date = list.selectedDate; };
                list.URL = url;
                Assert.True(TestUtil.PumpUntil(() => received, 30000));

                ListBox box = list.Controls.OfType<ListBox>().Single();
                // GetItemText returns the text the ListBox displays, so this checks the shown
                // titles and their order in the feed.
                Assert.Equal(new[] { "First", "Second", "Third" }, box.Items.Cast<object>().Select(box.GetItemText));
                box.SelectedIndex = 1;
                // The raw description is the escaped markup "<p>About <b>Second</b></p>", so this
                // expects the HTML tags to be stripped.
                Assert.Equal("About Second", description);
                // Item 1's pubDate is 02 Mar 2021 10:30 +0100. Expecting 09:30 means the selected
                // date is that instant in UTC, not in local time.
                Assert.Equal(new DateTime(2021, 3, 2, 9, 30, 0), date);
                list.Dispose();
            });
        }

        [Fact]
        public void FeedListShowsTheErrorImageAfterItsRetries()
        {
            // Points at a file that is never created, so every load attempt fails.
            string url = new Uri(Path.Combine(Path.GetTempPath(), "rss-missing-" + Guid.NewGuid().ToString("N") + ".xml")).AbsoluteUri;
            TestUtil.OnUiThread(owner =>
            {
                var list = NewFeedList(owner);
                PictureBox icon = list.Controls.OfType<PictureBox>().Single();
                list.URL = url;
                ToolTip tip = (ToolTip)list.GetType().GetField("errorMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                // The wait ends once the icon's tooltip text is anything other than "Error". The
                // 60-second limit leaves time for the control's retries.
                Assert.True(TestUtil.PumpUntil(() => tip.GetToolTip(icon) != "Error", 60000));
                // The error placeholder is 48x48, the waiting frames 32x32.
                Assert.Equal(new Size(48, 48), icon.Image.Size);
                // No channel is kept when every attempt has failed.
                Assert.Null(list.Channel);
                list.Dispose();
            });
        }

        [Fact]
        public void FeedListRetriesOnItsOwnThreadAndOpensNoItemWithoutALink()
        {
            // A single item with a title but no link, which TriggerSelected uses below.
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>T</title><item><title>Late</title></item></channel></rss>");
            string url = "http://127.0.0.1:" + TestUtil.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serves exactly two requests and then stops answering. Closing each response sends it
            // to the client.
            Task.Run(() =>
            {
                // The first request fails, the retry gets the feed.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext c = listener.GetContext();
                    if (i == 0) c.Response.StatusCode = 503;
                    else c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
            try
            {
                TestUtil.OnUiThread(owner =>
                {
                    var list = NewFeedList(owner);
                    Thread loadedOn = null;
                    // Records the thread that raises onReceivedFeedData, so the test can check
                    // which thread it fires on after the retry.
                    list.onReceivedFeedData += () => loadedOn = Thread.CurrentThread;
                    list.URL = url;
                    Assert.True(TestUtil.PumpUntil(() => loadedOn != null, 30000));
                    // The event must fire on the UI thread that set URL, even though the retry
                    // happened after a failed request.
                    Assert.Same(Thread.CurrentThread, loadedOn);

                    ListBox box = list.Controls.OfType<ListBox>().Single();
                    Assert.Equal("Late", box.GetItemText(box.Items[0]));
                    box.SelectedIndex = 0;
                    // The selected item has no link. The test passes as long as triggering it does
                    // not throw.
                    list.TriggerSelected();
                    list.Dispose();
                });
            }
            finally
            {
                // Runs in finally so the prefix is released even if the UI-thread assertion
                // throws.
                listener.Close();
            }
        }

        [Fact]
        public void FeedCollectionFindsFeedsAndExceptionCollectionKeepsOnePerMessage()
        {
            // first holds one item, second holds two.
            string first = WriteFeed("A"), second = WriteFeed("B", "C");
            var feeds = new RssFeedCollection();
            feeds.Add(RssFeed.Read(first));
            feeds.Add(RssFeed.Read(second));
            Assert.Equal(2, feeds[1].Channels[0].Items.Count);
            // The string indexer finds a feed by the URL it was read from, and the int indexer
            // follows insertion order.
            Assert.Same(feeds[1], feeds[second]);
            Assert.Equal("A", feeds[first].Channels[0].Items[0].ToString());
            // An unknown URL gives null rather than throwing.
            Assert.Null(feeds["file:///none.xml"]);

            var errors = new ExceptionCollection();
            var kept = new Exception("timeout");
            // Add returns the new index.
            Assert.Equal(0, errors.Add(kept));
            // Add returns -1 when an exception with the same message is already held, whatever its
            // type. The rejected one does not become LastException.
            Assert.Equal(-1, errors.Add(new InvalidOperationException("timeout")));
            Assert.Same(kept, errors.LastException);
            var other = new Exception("refused");
            // A new message takes the next index, 1, and becomes LastException.
            Assert.Equal(1, errors.Add(other));
            Assert.Equal(2, errors.Count);
            Assert.Same(other, errors.LastException);
        }
    }
}
