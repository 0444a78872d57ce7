namespace Common.Network.Connection
{
    using System;
    using System.Net.Sockets;

    /// <summary>
    /// The state of one asynchronous socket operation (accept, connect, receive or send),
    /// handed to the callbacks and reported through Update.
    /// </summary>
    internal class AsyncNetworkState : IDisposable
    {
        internal AsyncNetworkState(Socket handle, Int32 buffersize)
        {
            this.Handle = handle;
            this.Buffer = new Byte[buffersize];
            this.Active = true;
        }

        /// <summary>
        /// Occurs when the operation completed.
        /// </summary>
        public event EventHandler Update;

        /// <summary>
        /// Gets whether the operation goes on (it is posted again after the update).
        /// </summary>
        public Boolean Active { get; internal set; }

        public Byte[] Buffer { get; private set; }

        public Int32 BufferSize
        {
            get { return this.Buffer != null ? this.Buffer.Length : 0; }
        }

        /// <summary>
        /// Gets the number of bytes the operation moved.
        /// </summary>
        public Int32 Count { get; internal set; }

        public Exception Error { get; internal set; }

        public Socket Handle { get; private set; }

        /// <summary>
        /// Gets the socket an accept operation took in.
        /// </summary>
        public Socket IncomingHandle { get; internal set; }

        internal void RaiseUpdateEvent()
        {
            EventHandler handler = this.Update;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the results of the last operation before the next one is posted.
        /// </summary>
        internal void Reset()
        {
            this.Count = 0;
            this.Error = null;
            this.IncomingHandle = null;
        }

        /// <summary>
        /// Releases the state; the socket stays open, it belongs to the connection.
        /// </summary>
        public void Dispose()
        {
            this.Update = null;
            this.Buffer = null;
            this.Handle = null;
            this.IncomingHandle = null;
        }
    }
}
