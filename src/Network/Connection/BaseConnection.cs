/*
 * The Address and Port setters store whatever ValidateAddress and ValidatePort return, so each
 * subclass decides the accepted form. Subclasses report failures through RaiseErrorEvent, and a
 * handler exception goes through RaiseBackgroundErrorEvent, which wraps it with the handler's
 * name. The base Dispose marks the object disposed and drops the Error subscribers and the Handle
 * reference, but closes no socket itself.
 */
namespace Common.Network.Connection
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// The base of the connection classes: the socket handle, the address and port checked
    /// through ValidateAddress/ValidatePort, the byte counters and the Error event.
    /// </summary>
    public abstract class BaseConnection : IDisposable
    {
        /// <summary>
        /// The default is assigned to the field directly, so it never passes through
        /// ValidateAddress.
        /// </summary>
        private String sAddress = "0.0.0.0";
        private Int32 iPort;

        /// <summary>
        /// Occurs when an operation fails, or when an event has no subscriber of its own.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        public String Address
        {
            get { return this.sAddress; }
            set { this.sAddress = this.ValidateAddress(value); }
        }

        public Int32 Port
        {
            get { return this.iPort; }
            set { this.iPort = this.ValidatePort(value); }
        }

        public Int64 BytesReceived { get; protected set; }

        public Int64 BytesSent { get; protected set; }

        public Socket Handle { get; protected set; }

        public Boolean IsDisposed { get; private set; }

        /// <summary>
        /// With no handle, an unconnected socket or a closed socket, this gives an empty string,
        /// and RemotePort gives 0.
        /// </summary>
        public String RemoteAddress
        {
            get
            {
                IPEndPoint ep = this.RemoteEndPoint;
                return ep != null ? ep.Address.ToString() : String.Empty;
            }
        }

        public Int32 RemotePort
        {
            get
            {
                IPEndPoint ep = this.RemoteEndPoint;
                return ep != null ? ep.Port : 0;
            }
        }

        private IPEndPoint RemoteEndPoint
        {
            get
            {
                Socket s = this.Handle;
                try
                {
                    // Socket.RemoteEndPoint throws SocketException when the socket is not
                    // connected and ObjectDisposedException after Close. Both become null here, so
                    // callers get "" and 0 instead of an exception.
                    return s != null ? s.RemoteEndPoint as IPEndPoint : null;
                }
                catch (SocketException)
                {
                    return null;
                }
                catch (ObjectDisposedException)
                {
                    return null;
                }
            }
        }

        public abstract Boolean IsConnected { get; }
        public abstract Boolean IsBound { get; }
        public abstract Boolean IsClosed { get; }
        public abstract Boolean IsListening { get; }

        public abstract Boolean Accept(Socket handle);
        public abstract void Close();
        public abstract Boolean Connect();
        public abstract Boolean Listen();
        public abstract Boolean Send(Byte[] buffer);
        public abstract Boolean Send(Byte[] buffer, Int32 offset, Int32 count);

        protected abstract String ValidateAddress(String address);
        protected abstract Int32 ValidatePort(Int32 port);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does anything. The socket object is released by reference only
        /// and is not closed here.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                this.IsDisposed = true;
                this.Error = null;
                this.Handle = null;
            }
        }

        /// <summary>
        /// Raises the Error event for an exception that an event handler threw.
        /// </summary>
        protected void RaiseBackgroundErrorEvent(Exception exception, String eventname)
        {
            // For example, eventname "DataReceived" and message "x" give "The DataReceived handler
            // failed: x", with the original exception kept as InnerException.
            this.RaiseErrorEvent(new Exception(String.Format(
                "The {0} handler failed: {1}", eventname, exception.Message), exception));
        }

        protected void RaiseErrorEvent(Exception exception)
        {
            this.RaiseErrorEvent(new ErrorEventArgs(exception));
        }

        protected virtual void RaiseErrorEvent(ErrorEventArgs e)
        {
            // Copying the delegate first keeps a subscriber removed on another thread from causing
            // a null call.
            EventHandler<ErrorEventArgs> handler = this.Error;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
