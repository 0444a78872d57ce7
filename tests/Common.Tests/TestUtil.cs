using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Common.Tests
{
    /// <summary>
    /// Runs code on a thread with a Windows Forms message loop, and pumps it while waiting.
    /// </summary>
    public static class TestUtil
    {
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
            PumpUntil(() => false, milliseconds);
        }

        /// <summary>
        /// Runs action on a new STA thread that has a WindowsFormsSynchronizationContext and a
        /// created Control, rethrowing what it throws.
        /// </summary>
        public static void OnUiThread(Action<Control> action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Control owner = new Control())
                    {
                        owner.CreateControl();
                        IntPtr handle = owner.Handle;
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        action(owner);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(120000)) throw new TimeoutException("UI thread did not finish");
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
            if (!items.TryTake(out item, milliseconds)) throw new TimeoutException("nothing arrived");
            return item;
        }
    }
}
