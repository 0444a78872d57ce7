/*
 * Exercises the threading helpers from several threads and checks the guarantees each one offers.
 * The first test runs BackgroundHelper through a success, an exception and overlapping starts. It
 * collects WorkDone events in a blocking queue so the test thread can wait for each one. The
 * second fills a ThreadSafeList and a ThreadSafeQueue from four threads, then checks their counts
 * and removals. The third runs RenderPipeline on a UI thread with a render function that blocks on
 * its first request, so later requests arrive while it is busy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common.Helpers;
using Common.Threading;
using Xunit;

namespace Common.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void BackgroundHelperReportsResultAndError()
        {
            using (BackgroundHelper helper = new BackgroundHelper())
            {
                // Take blocks the test thread until a WorkDone handler has added an event, so
                // results are awaited in arrival order without polling.
                var done = new BlockingQueue<WorkDoneEventArgs>();
                int workThread = -1;
                helper.Work += (s, e) =>
                {
                    // Recorded so the test can later show that the work ran off the test thread.
                    workThread = Thread.CurrentThread.ManagedThreadId;
                    if ((string)e.Argument == "fail")
                    {
                        // The test expects this exception to reach WorkDone as Error with its
                        // message, rather than escape the helper.
                        throw new InvalidOperationException("broken");
                    }
                    e.Result = ((string)e.Argument).ToUpperInvariant();
                };
                DoneControl closed = null;
                // The control is created and disposed on the UI thread, so the Done handler below
                // belongs to a control that is already closed.
                TestUtil.OnUiThread(() => { closed = new DoneControl(); closed.Dispose(); });
                helper.WorkDone += closed.Done; // a closed control's handler is skipped
                helper.WorkDone += (s, e) => done.Add(e);

                // Each start first waits for the helper to be idle, because StartAsyncWork is
                // asserted to return true.
                Assert.True(TestUtil.WaitUntil(() => !helper.IsWorking));
                Assert.True(helper.StartAsyncWork("abc"));
                WorkDoneEventArgs ok = done.Take();
                Assert.Equal("ABC", ok.Result);
                Assert.False(ok.HasError);
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workThread);

                Assert.True(TestUtil.WaitUntil(() => !helper.IsWorking));
                Assert.True(helper.StartAsyncWork("fail"));
                WorkDoneEventArgs failed = done.Take();
                Assert.True(failed.HasError);
                Assert.Equal("broken", failed.Error.Message);

                // A second call before the worker wakes finds it already working; one after the
                // first job has finished starts its own job, whose result may arrive first.
                for (int i = 0; i < 10; i++)
                {
                    Assert.True(TestUtil.WaitUntil(() => !helper.IsWorking));
                    Assert.True(helper.StartAsyncWork("x"));
                    // Whether this second start is accepted depends on timing, so the loop records
                    // the outcome and expects one result or two to match it.
                    bool second = helper.StartAsyncWork("y");
                    var results = new List<string> { (string)done.Take().Result };
                    if (second) results.Add((string)done.Take().Result);
                    // Sorting with the ordinal comparer removes any dependence on which job's
                    // result arrives first.
                    results.Sort(StringComparer.Ordinal);
                    Assert.Equal(second ? new[] { "X", "Y" } : new[] { "X" }, results);
                }
            }
        }

        /// <summary>
        /// A bare Control with an empty Done method, used only to attach a WorkDone handler that
        /// belongs to a control.
        /// </summary>
        private class DoneControl : Control
        {
            public void Done(object sender, WorkDoneEventArgs e) { }
        }

        [Fact]
        public void ThreadSafeListAndQueueUnderConcurrentUse()
        {
            var list = new ThreadSafeList<int>();
            var queue = new ThreadSafeQueue<int>();
            // Each of four threads adds t*1000+i for i from 0 to 249, so all 1000 values differ;
            // for example, thread 3 adds 3000 to 3249.
            Thread[] threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                for (int i = 0; i < 250; i++)
                {
                    list.Add(t * 1000 + i);
                    queue.Enqueue(t * 1000 + i);
                }
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();

            Assert.Equal(1000, list.Count);
            Assert.Equal(1000, list.Distinct().Count());
            // 3005 came from thread 3 and 0 from thread 0; removing one by value and one by index
            // leaves 998.
            list.Remove(3005);
            list.RemoveAt(list.IndexOf(0));
            Assert.False(list.Contains(3005) || list.Contains(0));
            Assert.Equal(998, list.ToArray().Length);

            // Re-entrant: the owner may lock again while it holds the lock.
            queue.Lock();
            queue.Lock();
            queue.Unlock();
            queue.Unlock();

            Assert.Equal(1000, queue.Count);
            int first = queue.Peek();
            Assert.Equal(first, queue.Dequeue());
            // After one Dequeue and this Drop, two of the 1000 items are gone and 998 remain.
            queue.Drop(1001);
            Assert.False(queue.Contains(1001));
            Assert.Equal(998, queue.Count());
            queue.Clear();
            Assert.Empty(queue);
        }

        [Fact]
        public void RenderPipelineRendersAndNewestRequestWins()
        {
            TestUtil.OnUiThread(() =>
            {
                var started = new ManualResetEvent(false);
                var release = new ManualResetEvent(false);
                Func<int, Bitmap> render = n =>
                {
                    // Only request 1 blocks: it signals that rendering has begun and then waits
                    // until the test releases it.
                    if (n == 1) { started.Set(); release.WaitOne(); }
                    Bitmap b = new Bitmap(4, 4);
                    // The request number goes into the red channel of pixel (0,0), so the handler
                    // can tell which request produced each bitmap.
                    b.SetPixel(0, 0, Color.FromArgb(255, n, 0, 0));
                    return b;
                };
                var rendered = new List<int>();
                // The handler's id is later expected to equal the last value passed here.
                using (RenderPipeline pipeline = new RenderPipeline(render, new Size(4, 4), 7))
                {
                    int id = 0;
                    pipeline.onRenderComplete += (i, bmp) => { id = i; if (bmp != null) rendered.Add(bmp.GetPixel(0, 0).R); };
                    pipeline.Render(new object[] { 1 });
                    Assert.True(started.WaitOne(5000));
                    // Requests 2 and 3 arrive while request 1 is still rendering; the test expects
                    // 3 to replace 2, so only 1 and 3 are ever rendered.
                    pipeline.Render(new object[] { 2 });
                    pipeline.Render(new object[] { 3 });
                    release.Set();
                    Assert.True(TestUtil.PumpUntil(() => rendered.Count >= 2));
                    // Pumping a while longer gives any stray render of 2 time to appear before the
                    // exact list is checked.
                    TestUtil.Pump(200);
                    Assert.Equal(new[] { 1, 3 }, rendered);
                    Assert.Equal(7, id);
                }
            });
        }
    }
}
