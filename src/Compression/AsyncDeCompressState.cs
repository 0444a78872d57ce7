/*
 * Carries one asynchronous compress or decompress request, holding either a byte buffer or a pair
 * of streams, plus the direction flag, the caller's callback and user state. StartThread queues
 * the request on the thread pool, and the worker only invokes the callback with this object. The
 * callback is then expected to hand it back to EndCompress or EndDecompress. Those check Compress
 * and whether Buffer or From/To is set, and do the actual work synchronously on that pool thread.
 */
using System;

namespace Common.Compression
{
    internal class AsyncDeCompressState : IAsyncDeCompressState
    {
        bool bCompress;
        byte[] byBuffer;
        DeCompressCallback dcCallback;
        System.IO.Stream strFrom;
        System.IO.Stream strTo;
        object objUserState;

        public AsyncDeCompressState(byte[] buffer, bool compress, DeCompressCallback callback, object userstate)
        {
            bCompress = compress;
            byBuffer = buffer;
            dcCallback = callback;
            strFrom = null;
            strTo = null;
            objUserState = userstate;
        }
        public AsyncDeCompressState(System.IO.Stream from, System.IO.Stream to, bool compress, DeCompressCallback callback, object userstate)
        {
            bCompress = compress;
            byBuffer = null;
            dcCallback = callback;
            strFrom = from;
            strTo = to;
            objUserState = userstate;
        }

        #region Properties

        public object AsyncState
        {
            get
            {
                return objUserState;
            }
        }

        public byte[] Buffer
        {
            get
            {
                return byBuffer;
            }
        }
        public DeCompressCallback Callback
        {
            get
            {
                return dcCallback;
            }
        }
        public bool Compress
        {
            get
            {
                return bCompress;
            }
        }
        public System.IO.Stream From
        {
            get
            {
                return strFrom;
            }
        }

        #endregion

        /// <summary>
        /// Returns whether the thread pool accepted the work item; the object passes itself as the
        /// state so WorkerThread can recover it.
        /// </summary>
        public bool StartThread()
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(WorkerThread), this);
        }
        public System.IO.Stream To
        {
            get
            {
                return strTo;
            }
        }

        protected void WorkerThread(object state)
        {
            AsyncDeCompressState adcs = state as AsyncDeCompressState;
            adcs.Callback.Invoke(adcs);
        }
    }
}
