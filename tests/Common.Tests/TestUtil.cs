/*
 * Provides the shared helpers for the tests: a free loopback port, two polling waits, and a single
 * UI thread. WaitUntil only sleeps between checks. PumpUntil also runs Application.DoEvents, so
 * Windows Forms messages are processed on the calling thread. OnUiThread creates one background
 * STA thread on its first call and queues each action to it, so UI tests from every class run one
 * after another on that thread. BlockingQueue adds a timed Take that throws on timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Common.Tests
{
    /// <summary>
    /// Runs code on a thread with a Windows Forms message loop, and pumps it while waiting.
    /// </summary>
    public static class TestUtil
    {
        /// <summary>A loopback port that nothing listens on when it is returned.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. Stopping the listener frees it for the
            // test to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Checks about every 10 ms. A condition that is already true returns at once, even with a
        /// zero limit.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Pumps only the calling thread's messages, so it must run on the thread that owns the
        /// controls being waited on.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        public static void Pump(int milliseconds)
        {
            // The condition never holds, so this always runs for the full time.
            PumpUntil(() => false, milliseconds);
        }

        /// <summary>
        /// The queue feeds the single UI thread and also serves as the lock that guards creating
        /// it.
        /// </summary>
        private static readonly BlockingCollection<Action<Control>> uiWork = new BlockingCollection<Action<Control>>();
        private static Thread uiThread;

        /// <summary>
        /// Runs action on the one STA thread that all tests share (Mono's Windows Forms
        /// synchronization context belongs to the first thread that makes one), with its created
        /// Control and WindowsFormsSynchronizationContext, rethrowing what it throws.
        /// </summary>
        public static void OnUiThread(Action<Control> action)
        {
            // The lock ensures that concurrent first calls start only one thread.
            lock (uiWork)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(() =>
                    {
                        Control owner = new Control();
                        owner.CreateControl();
                        // Reading Handle forces the window to be created before any work runs.
                        IntPtr handle = owner.Handle;
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        // Blocks until work arrives. Adding is never completed, so the loop runs
                        // until the process ends, and IsBackground keeps it from holding the
                        // process open.
                        foreach (Action<Control> work in uiWork.GetConsumingEnumerable())
                        {
                            work(owner);
                        }
                    });
                    uiThread.IsBackground = true;
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                }
            }
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            uiWork.Add(owner =>
            {
                // Catching here keeps the UI thread alive after a failing test, and done always
                // releases the caller.
                try { action(owner); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            // After a timeout the action keeps running on the UI thread, and every later queued
            // action waits behind it.
            if (!done.WaitOne(180000)) throw new TimeoutException("UI thread did not finish");
            if (error != null) throw new Exception("On the UI thread: " + error.Message, error);
        }

        public static void OnUiThread(Action action)
        {
            OnUiThread(c => action());
        }
    }

    public class BlockingQueue<T>
    {
        private readonly BlockingCollection<T> items = new BlockingCollection<T>();

        public void Add(T item) { items.Add(item); }

        public T Take(int milliseconds = 10000)
        {
            T item;
            // Waits up to the given time and throws TimeoutException if nothing was added.
            if (!items.TryTake(out item, milliseconds)) throw new TimeoutException("nothing arrived");
            return item;
        }
    }
}
