/*
 * Runs a caller-supplied render delegate on a BackgroundWorker and reports each Bitmap it returns
 * through onRenderComplete, tagged with the pipeline's ID. Render keeps a one-slot queue: it
 * discards any request still waiting, stores the newest argument set and starts the worker if it
 * is idle. DoWork takes that argument set under the queue's lock and invokes the delegate. On
 * completion the next waiting request is started before subscribers are told, so at most one
 * render runs at a time and only the latest pending request survives.
 */
using System;
using System.Web;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Common.Threading;

namespace Common.Helpers
{
    public class RenderPipeline : IDisposable
    {
        // Events
        public event RenderComplete onRenderComplete
        {
            // Synchronized add and remove lock on this instance, so subscribing from several
            // threads cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { renderComplete += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { renderComplete -= value; }
        }
                
        RenderComplete renderComplete = null;

        BackgroundWorker renderWorker;
        ThreadSafeQueue<object[]> renderArgs;
        
        /// <summary>
        /// Called through DynamicInvoke, so its parameters must match the queued object[] in count
        /// and type, and it must return a Bitmap or null for the cast on completion.
        /// </summary>
        Delegate renderMethod;

        System.Drawing.Size renderSize;

        int id;

        // Properties
        BackgroundWorker RenderWorker { get { if (renderWorker == null) { renderWorker = new BackgroundWorker(); } return renderWorker; } }
        ThreadSafeQueue<object[]> RenderArgs { get { if (renderArgs == null) { renderArgs = new ThreadSafeQueue<object[]>(); } return renderArgs; } }
        Delegate RenderMethod { get { return renderMethod; } set { renderMethod = value; } }

        // Public
        public System.Drawing.Size RenderSize { get { return renderSize; } set { renderSize = value; } }
        public int ID { get { return id; } set { id = value; } }
        
        // Constructor
        public RenderPipeline(Delegate RenderMethod, System.Drawing.Size renderSize, int id)
        {
            this.RenderMethod = RenderMethod;

            this.RenderSize = renderSize;
            this.ID = id;

            this.RenderWorker.DoWork += new DoWorkEventHandler(RenderWorker_DoWork);
            this.RenderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RenderWorker_RunWorkerCompleted);
        }

        public RenderPipeline(Delegate RenderMethod, System.Drawing.Size renderSize, int id, object lockObject)
        {
            this.RenderMethod = RenderMethod;

            this.RenderSize = renderSize;
            this.ID = id;

            this.RenderWorker.DoWork += new DoWorkEventHandler(RenderWorker_DoWork);
            this.RenderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RenderWorker_RunWorkerCompleted);
        }

        public void Render(object[] args)
        {
            // When the queue cannot be locked, the request is dropped without being queued.
            if (RenderArgs.CanLock)
            {
                RenderArgs.Lock();

                // Clearing before enqueueing keeps at most one waiting request: three rapid calls
                // while the worker is busy leave only the third to run next.
                if (RenderArgs.Count > 0)
                {
                    RenderArgs.Clear();
                }

                RenderArgs.Enqueue(args);

                if (!RenderWorker.IsBusy)
                {
                    RenderWorker.RunWorkerAsync();
                }

                RenderArgs.Unlock();
            }
        }

        // Private
        void NotifyComplete(System.Drawing.Bitmap bitmap)
        {
            // Invoke the event to let everyone know the rendering is done
            if (renderComplete != null)
            {
                renderComplete(ID, bitmap);
            }
        }

        void RenderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result throws when the work threw, so it is read only on this branch; a failed
            // render still lets the next request start.
            if (e.Error == null)
            {
                System.Drawing.Bitmap render = (System.Drawing.Bitmap)e.Result;

                // Do next one in queue
                DoNext();

                // Send the rendering back to the user
                NotifyComplete(render);
            }
            else
            {
                // Do next one in queue
                DoNext();
            }
        }

        /// <summary>
        /// BackgroundWorker reports IsBusy as false by the time RunWorkerCompleted runs, so this
        /// can restart the worker for a request queued during the last render.
        /// </summary>
        void DoNext()
        {
            // Make sure there is more rendering to do
            if (RenderArgs.Count > 0 && !RenderWorker.IsBusy)
            {
                // Render the next one in the queue
                RenderWorker.RunWorkerAsync();
            }
        }

        void RenderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Thread safe way to access to the render queue
            object[] args = null;

            if (RenderArgs.CanLock)
            {
                RenderArgs.Lock();
                if (RenderArgs.Count > 0)
                {
                    args = RenderArgs.Dequeue();
                }
                RenderArgs.Unlock();
            }

            // With an empty queue args stays null, Result stays null, and subscribers receive a
            // null bitmap.
            if (args != null)
            {
                e.Result = RenderMethod.DynamicInvoke(args);
            }
        }

        // IDisposable Methods
        public void Dispose()
        {
            this.RenderWorker.DoWork -= new DoWorkEventHandler(RenderWorker_DoWork);
            this.RenderWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(RenderWorker_RunWorkerCompleted);

            this.RenderWorker.Dispose();
        }

        /// <summary>
        /// Handlers receive the pipeline's ID so one handler can tell several pipelines apart.
        /// </summary>
        public delegate void RenderComplete(int id, System.Drawing.Bitmap render);
    }
}
