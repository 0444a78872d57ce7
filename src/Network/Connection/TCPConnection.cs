namespace Common.Network.Connection
{
    using System;
    using System.Net.Sockets;
    using System.Windows.Forms;

    /// <summary>
    /// This class provides TCPAsyncConnection functionality
    /// using methods thread safe for Windows.Forms.Control elements.
    /// </summary>
    public partial class TCPConnection : TCPAsyncConnection
    {
    }

    /// <summary>
    /// Initialize new instance
    /// </summary>
    public partial class TCPConnection : TCPAsyncConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TCPConnection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public TCPConnection(Control owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.Owner = owner;
            // Destroying the owner's window handle disposes this connection, which prevents later
            // BeginInvoke calls on a dead control.
            this.Owner.HandleDestroyed += new EventHandler(this.OnOwnerHandleDestroyed);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TCPConnection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="receivebuffersize">The receivebuffersize.</param>
        public TCPConnection(Control owner, Int32 receivebuffersize)
            : base(receivebuffersize)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.Owner = owner;
            this.Owner.HandleDestroyed += new EventHandler(this.OnOwnerHandleDestroyed);
        }
    }

    /// <summary>
    /// Client methods
    /// </summary>
    public partial class TCPConnection : TCPAsyncConnection
    {
        /// <summary>
        /// Connects this instance's owners handle to the server.
        /// </summary>
        /// <returns>
        /// This returns false if connecting failed.
        /// </returns>
        /// <exception cref="ObjectDisposedException">
        /// This object-disposed exception
        /// is thrown if this instance is disposed.
        /// </exception>
        public override Boolean Connect()
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            Control owner = this.Owner;
            // Events are marshalled through the owner's handle. Without a created handle every
            // notification would be silently dropped, so starting is refused.
            if (owner != null && !owner.IsHandleCreated)
            {
                throw new ArgumentException("Owner handle not created!");
            }

            return base.Connect();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="TCPConnection"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> if disposing otherwise <b>false</b>.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            if (disposing && this.Owner != null)
            {
                // Unsubscribing by a new delegate works because delegate equality compares the
                // target and the method.
                this.Owner.HandleDestroyed -= new EventHandler(
                    this.OnOwnerHandleDestroyed);
                this.Owner = null;
            }
        }

        /// <summary>
        /// Listens on this instance's owners handle with the specified backlog.
        /// </summary>
        /// <param name="backlog">The backlog.</param>
        /// <returns>
        /// This returns false if listening failed.
        /// </returns>
        /// <exception cref="ObjectDisposedException">
        /// This object-disposed exception
        /// is thrown if this instance is disposed.
        /// </exception>
        public override Boolean Listen(Int32 backlog)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            Control owner = this.Owner;
            if (owner != null && !owner.IsHandleCreated)
            {
                throw new ArgumentException("Owner handle not created!");
            }

            return base.Listen(backlog);
        }
    }

    /// <summary>
    /// Service methods
    /// </summary>
    public partial class TCPConnection : TCPAsyncConnection
    {
        /// <summary>
        /// Called when owners handle destroyed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        protected virtual void OnOwnerHandleDestroyed(Object sender, EventArgs e)
        {
            // Dispose closes the socket and clears all subscribers, so late callbacks have nothing
            // left to invoke.
            this.Dispose();
        }
    }

    /// <summary>
    /// Thread safe methods
    /// </summary>
    public partial class TCPConnection : TCPAsyncConnection
    {
        /// <summary>
        /// Gets or sets the owner.
        /// This must be a Windows.Forms.Control.
        /// The owning control provides the SynchroniseInvoke method.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public Control Owner
        {
            get;
            protected set;
        }

        /// <summary>
        /// Raises the accepting event.
        /// </summary>
        /// <param name="e">The <see cref="AcceptEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseAcceptingEvent(AcceptEventArgs e)
        {
            this.RaiseAcceptingEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the accepting event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="AcceptEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseAcceptingEvent(Object owner, AcceptEventArgs e)
        {
            // If there is no owner, or its handle does not exist, the event is dropped completely.
            // It is not raised on the calling thread.
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    // The two-argument overload is re-entered on the UI thread. There
                    // InvokeRequired is false, so the base raise runs.
                    EventHandler<AcceptEventArgs> d =
                        new EventHandler<AcceptEventArgs>(
                            this.RaiseAcceptingEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    // The background thread blocks until the UI thread has run the handlers. The
                    // base method disposes the args afterward, so they must stay valid until then.
                    if (ar != null && !ar.IsCompleted)
                    {
                        // If the UI thread is itself waiting on this connection, this wait never
                        // ends.
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseAcceptingEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises the connected event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseConnectedEvent(ErrorEventArgs e)
        {
            this.RaiseConnectedEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the connected event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseConnectedEvent(Object owner, ErrorEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<ErrorEventArgs> d =
                        new EventHandler<ErrorEventArgs>(
                            this.RaiseConnectedEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    if (ar != null && !ar.IsCompleted)
                    {
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseConnectedEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises the data received event.
        /// </summary>
        /// <param name="e">The <see cref="DataReceivedEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseDataReceivedEvent(DataReceivedEventArgs e)
        {
            this.RaiseDataReceivedEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the data received event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="DataReceivedEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseDataReceivedEvent(Object owner, DataReceivedEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<DataReceivedEventArgs> d =
                        new EventHandler<DataReceivedEventArgs>(
                            this.RaiseDataReceivedEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    // Waiting keeps receive events in order. The next receive is not posted until
                    // the UI has handled this one.
                    if (ar != null && !ar.IsCompleted)
                    {
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseDataReceivedEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises the data sent event.
        /// </summary>
        /// <param name="e">The <see cref="DataSentEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseDataSentEvent(DataSentEventArgs e)
        {
            this.RaiseDataSentEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the data sent event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="DataSentEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseDataSentEvent(Object owner, DataSentEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<DataSentEventArgs> d =
                        new EventHandler<DataSentEventArgs>(
                            this.RaiseDataSentEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    if (ar != null && !ar.IsCompleted)
                    {
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseDataSentEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises the disconnected event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseDisconnectedEvent(ErrorEventArgs e)
        {
            this.RaiseDisconnectedEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the disconnected event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseDisconnectedEvent(Object owner, ErrorEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<ErrorEventArgs> d =
                        new EventHandler<ErrorEventArgs>(
                            this.RaiseDisconnectedEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    if (ar != null && !ar.IsCompleted)
                    {
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseDisconnectedEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises an error event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseErrorEvent(ErrorEventArgs e)
        {
            this.RaiseErrorEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the error event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseErrorEvent(Object owner, ErrorEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<ErrorEventArgs> d =
                        new EventHandler<ErrorEventArgs>(
                            this.RaiseErrorEvent);
                    IAsyncResult ar = (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                    if (ar != null && !ar.IsCompleted)
                    {
                        ar.AsyncWaitHandle.WaitOne();
                    }
                }
                else
                {
                    base.RaiseErrorEvent(e);
                }
            }
        }

        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        /// <param name="e">The <see cref="TCPStateChangedEventArgs"/> instance
        /// containing the event data.</param>
        protected override void RaiseStateChangedEvent(TCPStateChangedEventArgs e)
        {
            this.RaiseStateChangedEvent(this.Owner, e);
        }

        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="e">The <see cref="TCPStateChangedEventArgs"/> instance
        /// containing the event data.</param>
        protected void RaiseStateChangedEvent(Object owner, TCPStateChangedEventArgs e)
        {
            if (owner != null && owner is Control &&
                (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    EventHandler<TCPStateChangedEventArgs> d =
                        new EventHandler<TCPStateChangedEventArgs>(
                            this.RaiseStateChangedEvent);
                    (owner as Control).BeginInvoke(d,
                        new Object[] { owner, e });
                }
                else
                {
                    base.RaiseStateChangedEvent(e);
                }
            }
        }
    }
}
