namespace Common.Network.Connection
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// This class provides TCP Connection functionality
    /// using async operations.
    /// </summary>
    public partial class TCPAsyncConnection : BaseConnection
    {
        /// <summary>
        /// Occurs when accepting. Side: Server.
        /// </summary>
        public event EventHandler<AcceptEventArgs> Accepting;

        /// <summary>
        /// Occurs on connected. Side: Client.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Connected;

        /// <summary>
        /// Occurs on message received. Side: Client and Server.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> DataReceived;

        /// <summary>
        /// Occurs on message sent. Side: Client and Server.
        /// </summary>
        public event EventHandler<DataSentEventArgs> DataSent;

        /// <summary>
        /// Occurs on connection lost. Side: Client and Server.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Disconnected;

        /// <summary>
        /// Occurs when stateChanged. Side: Client and Server.
        /// </summary>
        public event EventHandler<TCPStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Only ChangeState and TryChangeState write this field under lock (this). The getter reads
        /// it without a lock, so IsConnected and its siblings can see a value that changes right
        /// after the read.
        /// </summary>
        private TCPConnectionState csState = TCPConnectionState.Disconnected;
        /// <summary>
        /// Defaults to 4096 bytes for each receive. The overloaded constructor can replace it with
        /// any value of zero or more, so a zero-sized receive buffer is accepted as given.
        /// </summary>
        private readonly Int32 iReceiveBufferSize = 4096;
    }

    public partial class TCPAsyncConnection : BaseConnection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TCPAsyncConnection"/> class.
        /// </summary>
        public TCPAsyncConnection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TCPAsyncConnection"/> class using the
        /// specified receivebuffersize.
        /// </summary>
        /// <param name="receivebuffersize">
        /// The receive buffer size.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The out of range exception
        /// thrown if receivebuffersize is less than zero.
        /// </exception>
        public TCPAsyncConnection(Int32 receivebuffersize)
        {
            // Zero passes this check, so only negative sizes are rejected.
            if (receivebuffersize < 0)
            {
                throw new ArgumentOutOfRangeException("receivebuffersize");
            }
            this.iReceiveBufferSize = receivebuffersize;
        }

        /// <summary>
        /// Accepts the specified handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>
        /// bool
        /// This returns false if accepting a connection fails.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if the handle argument is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// This argument-out-of-range exception
        /// is thrown if the handle is not a TCP-Socket.
        /// </exception>
        public override Boolean Accept(Socket handle)
        {
            if (handle == null)
            {
                throw new ArgumentNullException("handle");
            }
            if (handle.ProtocolType != ProtocolType.Tcp)
            {
                throw new ArgumentOutOfRangeException("handle");
            }

            // The move from Disconnected to Accepting is the guard. A second Accept, or an Accept
            // while connecting or listening, finds a state other than Disconnected and returns
            // false without touching the handle.
            if (this.TryChangeState(TCPConnectionState.Disconnected,
                TCPConnectionState.Accepting))
            {
                // The handle is stored before the receive is posted, so a later Close or Dispose
                // reaches this socket.
                this.Handle = handle;

                try
                {
                    AsyncNetworkState s = new AsyncNetworkState(
                        this.Handle, this.iReceiveBufferSize);
                    s.Update +=
                        new EventHandler(this.OnReceivingStateUpdate);
                    // The first receive is posted before the state becomes Connected. Each
                    // completion re-posts itself from ReceiveCallback, so this single call starts
                    // the whole receive loop.
                    s.Handle.BeginReceive(s.Buffer, 0, s.BufferSize,
                        SocketFlags.None, TCPConnectionCallbacks.ReceiveCallback, s);

                    // If the receive completes with zero bytes before this line runs, the
                    // Disconnected transition comes first. The move from Accepting then fails, so
                    // a dead connection is not marked as Connected.
                    this.TryChangeState(TCPConnectionState.Accepting,
                        TCPConnectionState.Connected);

                    return true;
                }
                catch (Exception ex)
                {
                    // Handle is cleared before the state returns to Disconnected. The State setter
                    // therefore does not close a socket that the caller passed in and still owns.
                    this.Handle = null;

                    this.RaiseErrorEvent(ex);
                    this.ChangeState(
                        TCPConnectionState.Disconnected);
                }
            }

            return false;
        }

        /// <summary>
        /// Changes the state.
        /// </summary>
        /// <param name="newstate">The new state.</param>
        protected virtual void ChangeState(TCPConnectionState newstate)
        {
            TCPConnectionState oldstate;
            // The lock covers only the compare and the write. StateChanged is raised outside it so
            // that handlers, or a BeginInvoke in the form variant, never run while holding this
            // lock.
            lock (this)
            {
                oldstate = this.State;
                if (oldstate != newstate)
                {
                    this.State = newstate;
                }
                else
                {
                    // Setting the same state twice raises no event, so repeated Disconnected
                    // transitions from several callbacks are reported only once.
                    return;
                }
            }
            this.RaiseStateChangedEvent(newstate, oldstate);
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public override void Close()
        {
            Socket s = this.Handle;
            if (s != null)
            {
                // Shutdown is tried only while the socket reports Connected. A failed Shutdown is
                // swallowed so that Close below still runs.
                if (s.Connected)
                {
                    try
                    {
                        s.Shutdown(SocketShutdown.Both);
                    }
                    catch { }
                }
                // Close leaves the state unchanged. The pending receive or accept then completes
                // with an error, and its callback drives the state back to Disconnected.
                s.Close();
            }
        }

        /// <summary>
        /// Connects this instance to the server.
        /// </summary>
        /// <returns>
        /// The bool.
        /// This returns false if connecting failed.
        /// </returns>
        public override Boolean Connect()
        {
            if (this.TryChangeState(TCPConnectionState.Disconnected,
                TCPConnectionState.Connecting))
            {
                // Counters are reset only when a client connect actually starts. An accepted
                // connection keeps whatever totals were there before.
                this.BytesReceived = 0;
                this.BytesSent = 0;

                try
                {
                    // IPAddress.Parse and an InterNetwork socket restrict this side to IPv4.
                    // ValidateAddress enforces the same dotted-quad form.
                    IPEndPoint endpoint = new IPEndPoint(
                        IPAddress.Parse(this.Address), this.Port);
                    this.Handle = new Socket(AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);

                    // A buffer size of 0 is used because a connect operation reads no data. The
                    // receive loop gets its own state object once the connect succeeds.
                    AsyncNetworkState s = new AsyncNetworkState(this.Handle, 0);
                    s.Update += new EventHandler(this.OnConnectingStateUpdate);
                    s.Handle.BeginConnect(endpoint, TCPConnectionCallbacks.ConnectCallback, s);

                    // True means only that the connect was started. Success or failure arrives
                    // later through the Connected event, whose args carry any error.
                    return true;
                }
                catch (Exception ex)
                {
                    // A failure here can happen before Handle is assigned (for example, a bad
                    // address), so the handle is closed only if it exists.
                    if (this.Handle != null)
                    {
                        this.Handle.Close();
                        this.Handle = null;
                    }

                    this.RaiseErrorEvent(ex);
                    this.ChangeState(TCPConnectionState.Disconnected);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <b>True</b> if connected otherwise <b>false</b>.
        /// </value>
        public override Boolean IsConnected
        {
            get
            {
                return this.State == TCPConnectionState.Connected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bound.
        /// </summary>
        /// <value>
        /// <b>True</b> if bound otherwise <b>false</b>.
        /// </value>
        public override Boolean IsBound
        {
            get
            {
                TCPConnectionState state = this.State;
                return state == TCPConnectionState.Bound ||
                    state == TCPConnectionState.Listening;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is closed.
        /// </summary>
        /// <value>
        /// <b>True</b> if closed otherwise <b>false</b>.
        /// </value>
        public override Boolean IsClosed
        {
            get
            {
                return this.State == TCPConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is listening.
        /// </summary>
        /// <value>
        /// <b>True</b> if listening otherwise <b>false</b>.
        /// </value>
        public override Boolean IsListening
        {
            get
            {
                return this.State == TCPConnectionState.Listening;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="BaseConnection"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> if disposing otherwise <b>false</b>.
        /// </param>
        /// <remarks>
        /// This method will remove all event-handlers
        /// from registed events and
        /// will close the associated handle.
        /// To prevent subscriber to be kept alive
        /// it is strongly recommended to call this method.
        /// </remarks>
        protected override void Dispose(Boolean disposing)
        {
            // The handle is captured before base.Dispose runs, so the socket can still be closed
            // afterward even if base disposal clears Handle.
            Socket s = this.Handle;
            base.Dispose(disposing);

            if (disposing)
            {
                // Clearing every event drops references to subscribers, so a long-lived connection
                // object does not keep forms alive.
                this.Connected = null;
                this.DataReceived = null;
                this.DataSent = null;
                this.Disconnected = null;
                this.Accepting = null;
                this.StateChanged = null;
                if (s != null)
                {
                    s.Close();
                }
            }
        }

        /// <summary>
        /// Listens this instance's handle.
        /// </summary>
        /// <returns>
        /// This returns false if listening failed.
        /// </returns>
        public override Boolean Listen()
        {
            // The parameterless overload always uses a backlog of 5.
            return this.Listen(5);
        }

        /// <summary>
        /// Listens on this instance's handle with the specified backlog.
        /// </summary>
        /// <param name="backlog">The backlog.</param>
        /// <returns>
        /// This returns false if listening failed.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// This argument-out-of-range exception
        /// is thrown if the backlog is less or equal zero.
        /// </exception>
        public virtual Boolean Listen(Int32 backlog)
        {
            // Zero is rejected here as well, so the backlog is always at least 1.
            if (backlog <= 0)
            {
                throw new ArgumentOutOfRangeException("backlog");
            }
            if (this.TryChangeState(TCPConnectionState.Disconnected,
                TCPConnectionState.Binding))
            {
                try
                {
                    IPEndPoint endpoint = new IPEndPoint(
                        IPAddress.Parse(this.Address), this.Port);
                    this.Handle = new Socket(AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);
                    this.Handle.Bind(endpoint);

                    // The state passes through Bound before Listening. A StateChanged subscriber
                    // therefore sees Binding, Bound and Listening in order.
                    this.ChangeState(TCPConnectionState.Bound);
                    this.Handle.Listen(backlog);

                    this.ChangeState(TCPConnectionState.Listening);
                    // One state object serves every accept. AcceptCallback resets it and re-posts
                    // BeginAccept on the same listening socket.
                    AsyncNetworkState s = new AsyncNetworkState(this.Handle, 0);
                    s.Update += new EventHandler(this.OnAcceptingStateUpdate);
                    s.Handle.BeginAccept(TCPConnectionCallbacks.AcceptCallback, s);

                    return true;
                }
                catch (Exception ex)
                {
                    if (this.Handle != null)
                    {
                        this.Handle.Close();
                        this.Handle = null;
                    }

                    this.RaiseErrorEvent(ex);
                    this.ChangeState(
                        TCPConnectionState.Disconnected);
                }
            }

            return false;
        }

        /// <summary>
        /// Called when accepting state updates.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        protected virtual void OnAcceptingStateUpdate(Object sender, EventArgs e)
        {
            AsyncNetworkState s = (AsyncNetworkState)sender;
            // Accepting is raised even when the accept failed. Handlers must check the args for an
            // error before using the incoming socket.
            this.RaiseAcceptingEvent(new AcceptEventArgs(s));

            // After a failed accept the listener stops taking connections, so the whole instance
            // returns to Disconnected.
            if (s.Active == false)
            {
                this.ChangeState(TCPConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// Called when connecting state updates.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        protected virtual void OnConnectingStateUpdate(Object sender, EventArgs e)
        {
            AsyncNetworkState s = (AsyncNetworkState)sender;

            // The connect callback always sets Active to false, so success is detected only
            // through the absence of an error.
            if (s.Error == null)
            {
                try
                {
                    // A separate state object with the real receive buffer size drives receiving.
                    // The connect state object is disposed by ConnectCallback after this handler
                    // returns.
                    AsyncNetworkState ss = new AsyncNetworkState(s.Handle,
                        iReceiveBufferSize);
                    ss.Update += new EventHandler(this.OnReceivingStateUpdate);
                    ss.Handle.BeginReceive(ss.Buffer, 0, ss.BufferSize,
                        SocketFlags.None, TCPConnectionCallbacks.ReceiveCallback, ss);

                    // A receive that already failed has moved the state to Disconnected; it stays.
                    this.TryChangeState(TCPConnectionState.Connecting, TCPConnectionState.Connected);
                }
                catch (Exception ex)
                {
                    s.Handle.Close();
                    // Storing the exception on the connect state lets the Connected event and the
                    // check below treat a failed receive start as a failed connect.
                    s.Error = ex;
                }
            }
            // Connected is raised for both success and failure. Subscribers tell them apart by the
            // error in the args.
            this.RaiseConnectedEvent(new ErrorEventArgs(s));

            if (s.Error != null)
            {
                this.ChangeState(TCPConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// Called when receiving state updates.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        protected virtual void OnReceivingStateUpdate(Object sender, EventArgs e)
        {
            AsyncNetworkState s = (AsyncNetworkState)sender;

            // A Count of 0 means the peer closed or an error occurred. Nothing is added to the
            // counter in that case.
            if (s.Count > 0)
            {
                this.BytesReceived += s.Count;
            }
            if (s.Active)
            {
                this.RaiseDataReceivedEvent(new DataReceivedEventArgs(s));
            }
            else
            {
                // The state changes before Disconnected is raised. The handle is therefore already
                // closed and nulled when subscribers run.
                this.ChangeState(TCPConnectionState.Disconnected);
                this.RaiseDisconnectedEvent(new ErrorEventArgs(s));
            }
        }

        /// <summary>
        /// Called when sending state updates.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance
        /// containing the event data.</param>
        protected virtual void OnSendingStateUpdate(Object sender, EventArgs e)
        {
            AsyncNetworkState s = (AsyncNetworkState)sender;

            // Each completed send adds the bytes the socket reported, which may be fewer than
            // requested.
            if (s.Count > 0)
            {
                this.BytesSent += s.Count;
            }
            this.RaiseDataSentEvent(new DataSentEventArgs(s));
        }

        /// <summary>
        /// Raises the accepting event.
        /// </summary>
        /// <param name="e">The <see cref="AcceptEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseAcceptingEvent(AcceptEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            EventHandler<AcceptEventArgs> handler = this.Accepting;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "Accepting");
                }
            }
            else
            {
                // With no subscriber, the args are passed on as an error so that an accept result
                // is not silently lost.
                this.RaiseErrorEvent(e);
            }
            ((IDisposable)e).Dispose();
        }

        /// <summary>
        /// Raises the connected event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseConnectedEvent(ErrorEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            EventHandler<ErrorEventArgs> handler = this.Connected;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "Connected");
                }
            }
            else
            {
                // With no Connected subscriber, the outcome is forwarded to the error path instead
                // of being dropped.
                this.RaiseErrorEvent(e);
            }
        }

        /// <summary>
        /// Raises the data received event.
        /// </summary>
        /// <param name="e">The <see cref="DataReceivedEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseDataReceivedEvent(DataReceivedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            EventHandler<DataReceivedEventArgs> handler = this.DataReceived;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "DataReceived");
                }
            }
            else
            {
                this.RaiseErrorEvent(e);
            }
        }

        /// <summary>
        /// Raises the data sent event.
        /// </summary>
        /// <param name="e">The <see cref="DataSentEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseDataSentEvent(DataSentEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            EventHandler<DataSentEventArgs> handler = this.DataSent;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "DataSent");
                }
            }
            else
            {
                this.RaiseErrorEvent(e);
            }
        }

        /// <summary>
        /// Raises the disconnected event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseDisconnectedEvent(ErrorEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            EventHandler<ErrorEventArgs> handler = this.Disconnected;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "Disconnected");
                }
            }
            else
            {
                this.RaiseErrorEvent(e);
            }
        }

        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        /// <param name="newstate">The new state.</param>
        /// <param name="oldstate">The old state.</param>
        protected virtual void RaiseStateChangedEvent(TCPConnectionState newstate, TCPConnectionState oldstate)
        {
            // Each transition creates new args carrying both states, so handlers can react to the
            // specific edge.
            this.RaiseStateChangedEvent(new TCPStateChangedEventArgs(newstate, oldstate));
        }

        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        /// <param name="e">The <see cref="TCPStateChangedEventArgs"/> instance
        /// containing the event data.</param>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception
        /// is thrown if e is null.
        /// </exception>
        protected virtual void RaiseStateChangedEvent(TCPStateChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Unlike the other events, StateChanged has no fallback to the error path when nobody
            // subscribes.
            EventHandler<TCPStateChangedEventArgs> handler = this.StateChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    this.RaiseBackgroundErrorEvent(ex, "StateChanged");
                }
            }
        }

        /// <summary>
        /// Sends the specified buffer to the endpoint.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns>
        /// This returns false if sending the buffer fails.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception is thrown if
        /// the buffer is null.
        /// </exception>
        public override Boolean Send(Byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            Socket s = this.Handle;
            // All three must hold. The socket must exist, the OS must still see it as connected,
            // and the state machine must say Connected.
            if (s != null && s.Connected && this.IsConnected)
            {
                try
                {
                    // Every send gets its own state object, so several sends may be outstanding at
                    // once. Their completion order follows the socket.
                    AsyncNetworkState ss = new AsyncNetworkState(s, 0);
                    ss.Update += new EventHandler(this.OnSendingStateUpdate);
                    ss.Handle.BeginSend(buffer, 0, buffer.Length,
                        SocketFlags.None, TCPConnectionCallbacks.SendCallback, ss);

                    return true;
                }
                catch (Exception ex)
                {
                    this.RaiseErrorEvent(ex);
                    // The state moves to Disconnected only when the exception also left the socket
                    // disconnected. Other send errors keep the connection.
                    if (!s.Connected)
                    {
                        this.ChangeState(
                            TCPConnectionState.Disconnected);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the specified buffer to the endpoint.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns>
        /// This returns false if sending the buffer fails.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// This argument-null exception is thrown if
        /// the buffer is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// This argument-out-of-range exception is thrown if
        /// the specified offset and/or count is less than zero or
        /// greater than the length of the buffer.
        /// </exception>
        public override Boolean Send(Byte[] buffer, Int32 offset, Int32 count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            // For example, with a 10-byte buffer, offset 8 and count 4 pass this check. They fail
            // the next one because 8 + 4 = 12, which is more than 10.
            if (count > buffer.Length || count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (offset + count > buffer.Length || offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            // The slice is copied because the one-argument Send transmits a whole array. The
            // caller may reuse its buffer once this returns.
            Byte[] datagram = new Byte[count];
            Array.Copy(buffer, offset, datagram, 0, count);

            return this.Send(datagram);
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public TCPConnectionState State
        {
            get
            {
                return this.csState;
            }
            protected set
            {
                this.csState = value;
                // Entering Disconnected always closes and forgets the socket. This is the single
                // place where every disconnect path releases the handle.
                if (value == TCPConnectionState.Disconnected &&
                    this.Handle != null)
                {
                    this.Handle.Close();
                    this.Handle = null;
                }
            }
        }

        /// <summary>
        /// Tries the change state.
        /// </summary>
        /// <param name="checkstate">The check state.</param>
        /// <param name="newstate">The new state.</param>
        /// <returns></returns>
        protected virtual Boolean TryChangeState(TCPConnectionState checkstate,
            TCPConnectionState newstate)
        {
            // After disposal no new transition is allowed, so Connect, Listen and Accept return
            // false.
            if (this.IsDisposed)
            {
                return false;
            }

            lock (this)
            {
                if (this.State != checkstate)
                {
                    return false;
                }
                // The check and the write happen under the same lock that ChangeState uses, so two
                // racing starts cannot both succeed.
                this.State = newstate;
            }
            this.RaiseStateChangedEvent(newstate, checkstate);

            return true;
        }

        /// <summary>
        /// Validates the address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">
        /// This argument-exception is thrown is the address is
        /// not IP v4 conform.<br/>
        /// This means the string does not contain 4 numbers
        /// seperated by a dot every number should be between
        /// 0 and 255 (e.g. 127.0.0.1).
        /// </exception>
        protected override String ValidateAddress(String address)
        {
            Boolean valid = false;
            // A null address would throw NullReferenceException here, not ArgumentException.
            String[] data = address.Split('.');
            if (data.Length == 4)
            {
                valid = true;

                Int32 val;
                foreach (String part in data)
                {
                    // TryParse also accepts leading signs and surrounding spaces, for example " 1"
                    // or "+1". The range test then decides whether the part is valid.
                    if (Int32.TryParse(part, out val))
                    {
                        if (val >= 0 && val <= 255)
                        {
                            continue;
                        }
                        else
                        {
                            valid = false;
                            break;
                        }
                    }
                    else
                    {
                        valid = false;
                        break;
                    }
                }
            }

            if (!valid)
            {
                throw new ArgumentException("address");
            }

            return address;
        }

        /// <summary>
        /// Validates the port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// This argument-out-of-range exception is thrown
        /// if the port is less than 0 or greater than 65535.
        /// </exception>
        protected override Int32 ValidatePort(Int32 port)
        {
            if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                throw new ArgumentOutOfRangeException("port");
            }

            return port;
        }
    }
}
