namespace Common.Network.Connection
{
    using System;
    using System.Net.Sockets;

    /// <summary>
    /// Error information of a connection event.
    /// </summary>
    public class ErrorEventArgs : System.EventArgs
    {
        private readonly Exception eError;

        internal ErrorEventArgs(Exception error)
        {
            this.eError = error;
            this.Message = error != null ? error.Message : String.Empty;
            // Socket failures carry the operating system's socket error code; an operation on a
            // closed (disposed) socket gives -1; other errors give 0.
            if (error is SocketException)
            {
                this.SocketErrorCode = ((SocketException)error).ErrorCode;
            }
            else if (error is ObjectDisposedException)
            {
                this.SocketErrorCode = -1;
            }
        }

        internal ErrorEventArgs(AsyncNetworkState state)
            : this(state.Error)
        {
        }

        public Boolean HasError
        {
            get { return this.eError != null; }
        }

        public String Message { get; private set; }

        public Int32 SocketErrorCode { get; private set; }
    }
}
