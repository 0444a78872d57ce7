using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Helpers;
using Common.Network.Connection;
using Common.Network.EventArgs;
using Common.Network.Packaging;
using Common.Network.Packets;

namespace Common.Network
{
    /// <summary>
    /// Implementation of a NetworkManager for server that supports multiple clients.
    /// </summary>
    public class NetworkManagerServer : NetworkManager
    {
        #region Properties

        /// <summary>
        /// Gets or sets the IP Address to be listened on.
        /// </summary>
        /// <value>The IP Address to be listened on.</value>
        public override string Address { get; set; }

        /// <summary>
        /// Gets or sets the application name used during the client-server handshake.
        /// </summary>
        /// <value>The application name used during the client-server handshake.</value>
        public string AppName { get; set; }

        /// <summary>
        /// Gets an array of connected clients.
        /// </summary>
        /// <value>Array of connected clients.</value>
        public ClientInfo[] Clients
        {
            get
            {
                List<ClientInfo> clients = new List<ClientInfo>();
                // Lists only connections that are connected and authenticated, so it can be
                // shorter than ClientCount. It returns an empty array, never null.
                if (ClientConnections != null && ClientConnections.Count > 0)
                {
                    NetworkManagerConnection[] connections = ClientConnections.ToArray();
                    foreach (NetworkManagerConnection con in connections)
                    {
                        if (con != null && con.IsConnected && con.Authenticated)
                        {
                            clients.Add(new ClientInfo(con));
                        }
                    }
                }
                return clients.ToArray();
            }
        }

        /// <summary>
        /// Gets connected clients connections.
        /// </summary>
        /// <value>List of connected clients connections.</value>
        protected List<NetworkManagerConnection> ClientConnections { get; set; }
        /// <summary>
        /// Gets an alternate username, when one already is in use.
        /// </summary>
        /// <param name="possibleDuplicate">Username that might be in use.</param>
        /// <returns>When username is in use an alternate username will be returned, otherwise the original will be sent back.</returns>
        private string GetNonDuplicateUserName(string possibleDuplicate)
        {
            // Returns the requested name unchanged when no authenticated connection, nor one
            // accepted and still finishing its handshake, uses it. Null and empty names are
            // compared like any other name.
            string username = possibleDuplicate;
            List<string> usernames = new List<string>();
            // The loop works on a snapshot, so connections that are added or removed during the
            // scan do not break enumeration.
            NetworkManagerConnection[] connections = ClientConnections.ToArray();
            foreach (NetworkManagerConnection con in connections)
            {
                if (con != null && (con.Authenticated || !string.IsNullOrEmpty(con.Username)))
                {
                    usernames.Add(con.Username);
                }
            }

            // The loop is capped at 1000 retries, so a name that keeps colliding is returned as it
            // stands and may then be a duplicate. For example "Driver" may become "Driver_"
            // followed by four random characters.
            int passes = 0;
            while (usernames.Contains(username))
            {
                username = possibleDuplicate + "_" + StringHelper.Random(4);
                passes++;
                if (passes > 1000)
                {
                    break;
                }
            }
            return username;
        }

        /// <summary>
        /// Gets the number of clients.
        /// </summary>
        /// <value>Number of clients.</value>
        public int ClientCount
        {
            // Counts every tracked connection, including ones still mid-handshake. It throws after
            // Dispose, because ClientConnections is then null.
            get { return ClientConnections.Count; }
        }

        /// <summary>
        /// Disposes the network manager.
        /// </summary>
        public override void Close()
        {
            if (Listner != null && !Listner.IsClosed)
            {
                Listner.Close();
            }
        }

        /// <summary>
        /// Disposes the network manager and kicks out all the clients.
        /// </summary>
        public virtual void CloseAll()
        {
            // The listener is closed first so that no new client is accepted while the existing
            // ones are being kicked.
            Close();
            KickAll();
        }

        /// <summary>
        /// Creates a new client connection.
        /// </summary>
        /// <returns>Returns a client connection.</returns>
        protected NetworkManagerConnection CreateClientConnection()
        {
            // The connection is created with the same owner, so its events are marshalled the way
            // the manager's are. Every connection shares the handlers below.
            NetworkManagerConnection client = new NetworkManagerConnection(Owner);
            client.DataSent += OnConnectionClient_DataSent;
            client.Disconnected += OnConnectionClient_Disconnected;
            client.Error += OnConnection_Error;
            client.PacketReceived += OnConnectionClient_PacketReceived;
            client.StateChanged += OnConnection_StateChanged;
            return client;
        }

        /// <summary>
        /// Releases all unmanaged and managed resources used by the object.
        /// </summary>
        /// <param name="disposing">Indication whether to release managed/unmanaged (false) resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Event handlers are cleared before the base disposes, so teardown triggered by the
            // base raises no events to subscribers. The handlers MagnetUpdate, CollarUpdate,
            // ZNP801Update and NumberEntryUpdate are not cleared here.
            if (disposing)
            {
                ClientConnected = null;
                ClientDisconnected = null;
                ClientHandshakeDone = null;
                ConfirmClientHandshake = null;
                CommSystemLocationCommand = null;
                ConvoButtonClicked = null;
                ConvoButtons = null;
                Hitpoint = null;
                TelerailCommand = null;
                TimeTableSearch = null;
                TrainChosen = null;
                UnknownPacket = null;
                WrittenOrderResult = null;
                TileUICommand = null;
                PlaceDescriptor = null;
            }
            base.Dispose(disposing);
            if (disposing)
            {
                if (ClientConnections != null)
                {
                    // The list is copied and set to null before each connection is disposed, so
                    // Disconnected callbacks raised during Dispose find ClientConnections null and
                    // skip the removal.
                    NetworkManagerConnection[] connections = ClientConnections.ToArray();
                    ClientConnections.Clear();
                    ClientConnections = null;
                    foreach (NetworkManagerConnection client in connections)
                    {
                        if (client != null && !client.IsDisposed)
                        {
                            client.Dispose();
                        }
                    }
                }
                Address = null;
                AppName = null;
                MaxClients = 0;
                Port = 0;
                Version = null;
            }
        }

        /// <summary>
        /// Invokes the ClientConnected event.
        /// </summary>
        /// <param name="e">A NetworkManager.ClientConnectedEventArgs object that contains the event data.</param>
        protected void InvokeClientConnectedEvent(ClientConnectedEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ClientConnectedEventArgs> clientconnected = ClientConnected;
                if (clientconnected != null)
                {
                    clientconnected(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ClientDisconnected event.
        /// </summary>
        /// <param name="e">A NetworkManager.ClientDisconnectedEventArgs object that contains the event data.</param>
        protected void InvokeClientDisconnectedEvent(ClientDisconnectedEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ClientDisconnectedEventArgs> clientdisconnected = ClientDisconnected;
                if (clientdisconnected != null)
                {
                    clientdisconnected(this, e);
                }
            }
        }

        /// <summary>
        /// Invoke the ClientHandshakeDone event.
        /// </summary>
        /// <param name="e">A NetworkManager.HandshakeDoneEventArgs object that contains the event data.</param>
        protected void InvokeClientHandshakeDoneEvent(HandshakeDoneEventArgs e)
        {
            if (e != null)
            {
                EventHandler<HandshakeDoneEventArgs> clienthandshakedone = ClientHandshakeDone;
                if (clienthandshakedone != null)
                {
                    clienthandshakedone(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ConfirmClientHandshake event.
        /// </summary>
        /// <param name="e">A NetworkManager.ConfirmClientHandshakeEventArgs object that contains the event data.</param>
        protected void InvokeConfirmClientHandshakeEvent(ConfirmHandshakeEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConfirmHandshakeEventArgs> confirmclienthandshake = ConfirmClientHandshake;
                if (confirmclienthandshake != null)
                {
                    confirmclienthandshake(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the Ping event.
        /// </summary>
        /// <param name="e">A NetworkManager.PingEventArgs object that contains the event data.</param>
        protected override void InvokePingEvent(PingEventArgs e)
        {
            // The round-trip time is recorded on the client before the base raises the event, so
            // handlers see updated ping statistics.
            if (e != null && e.Client != null)
            {
                e.Client.AddPing(e.TimeSpan);
            }
            base.InvokePingEvent(e);
        }

        /// <summary>
        /// Invokes the CommSystemLocationCommand event.
        /// </summary>
        /// <param name="e">A CommSystemLocationCommandEventArgs object that contains the event data.</param>
        protected void InvokeCommSystemLocationCommandEvent(CommSystemLocationCommandEventArgs e)
        {
            if (e != null)
            {
                EventHandler<CommSystemLocationCommandEventArgs> commsystemlocationcmd = CommSystemLocationCommand;
                if (commsystemlocationcmd != null)
                {
                    commsystemlocationcmd(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ConvoButtons event.
        /// </summary>
        /// <param name="e">A NetworkManager.ConvoButtonsEventArgs object that contains the event data.</param>
        protected void InvokeConvoButtonsEvent(ConvoButtonsEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConvoButtonsEventArgs> convobuttons = ConvoButtons;
                if (convobuttons != null)
                {
                    convobuttons(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the TileUI event.
        /// </summary>
        /// <param name="e">A NetworkManager.TileUIEventArgs object that contains the event data.</param>
        protected void InvokeTileUIEvent(TileUIEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TileUIEventArgs> tileUI = TileUICommand;
                if (tileUI != null)
                {
                    tileUI(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ConvoButtonClicked event.
        /// </summary>
        /// <param name="e">A NetworkManager.ConvoButtonClickedEventArgs object that contains the event data.</param>
        protected void InvokeConvoButtonClickedEvent(ConvoButtonClickedEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConvoButtonClickedEventArgs> convobuttonclicked = ConvoButtonClicked;
                if (convobuttonclicked != null)
                {
                    convobuttonclicked(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the Hitpoint event.
        /// </summary>
        /// <param name="e">A NetworkManager.HitpointEventArgs object that contains the event data.</param>
        protected void InvokeHitpointEvent(HitPointEventArgs e)
        {
            if (e != null)
            {
                EventHandler<HitPointEventArgs> hitpoint = Hitpoint;
                if (hitpoint != null)
                {
                    hitpoint(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ZNP801 event.
        /// </summary>
        /// <param name="e">A NetworkManager.ZNP801EventArgs object that contains the event data.</param>
        protected void InvokeZNP801Event(ZNP801EventArgs e)
        {
            if (e != null)
            {
                EventHandler<ZNP801EventArgs> znp801 = ZNP801Update;
                if (znp801 != null)
                {
                    znp801(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ClientPlacesDescriptor event.
        /// </summary>
        /// <param name="e">A NetworkManager.ClientPlacesDescriptorEventArgs object that contains the event data.</param>
        protected void InvokeClientPlacesDescriptorEvent(ClientPlacesDescriptorEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ClientPlacesDescriptorEventArgs> placedescriptor = PlaceDescriptor;
                if (placedescriptor != null)
                {
                    placedescriptor(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the Magnet event.
        /// </summary>
        /// <param name="e">A NetworkManager.MagnetEventArgs object that contains the event data.</param>
        private void InvokeMagnetEvent(MagnetEventArgs e)
        {
            if (e != null)
            {
                EventHandler<MagnetEventArgs> magnet = MagnetUpdate;
                if (magnet != null)
                {
                    magnet(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the NumberEntry event.
        /// </summary>
        /// <param name="e">A NetworkManager.NumberEntryEventArgs object that contains the event data.</param>
        private void InvokeNumberEntryEvent(NumberEntryEventArgs e)
        {
            if (e != null)
            {
                EventHandler<NumberEntryEventArgs> numberData = NumberEntryUpdate;
                if (numberData != null)
                {
                    numberData(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the TelerailCommand event.
        /// </summary>
        /// <param name="e">A NetworkManager.TelerailCommandEventArgs object that contains the event data.</param>
        protected void InvokeTelerailCommandEvent(TelerailCommandEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TelerailCommandEventArgs> telerailcmd = TelerailCommand;
                if (telerailcmd != null)
                {
                    telerailcmd(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the Collar event.
        /// </summary>
        /// <param name="e">A NetworkManager.CollarEventArgs object that contains the event data.</param>
        protected void InvokeCollarEvent(CollarEventArgs e)
        {
            if (e != null)
            {
                EventHandler<CollarEventArgs> collarData = CollarUpdate;
                if (collarData != null)
                {
                    collarData(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the TimeTableSearch event.
        /// </summary>
        /// <param name="e">A NetworkManager.TimeTableSearchEventArgs object that contains the event data.</param>
        protected void InvokeTimeTableSearchEvent(TimeTableSearchEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TimeTableSearchEventArgs> timetablesearch = TimeTableSearch;
                if (timetablesearch != null)
                {
                    timetablesearch(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the TrainChosen event.
        /// </summary>
        /// <param name="e">A NetworkManager.TrainChosenEventArgs object that contains the event data.</param>
        protected void InvokeTrainChosenEvent(TrainChosenEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TrainChosenEventArgs> trainchosen = TrainChosen;
                if (trainchosen != null)
                {
                    trainchosen(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the UnknownPacket event.
        /// </summary>
        /// <param name="e">A NetworkManager.UnknownPacketEventArgs object that contains the event data.</param>
        protected void InvokeUnknownPacketEvent(UnknownPacketEventArgs e)
        {
            if (e != null)
            {
                EventHandler<UnknownPacketEventArgs> unknownpacket = UnknownPacket;
                if (unknownpacket != null)
                {
                    unknownpacket(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the WrittenOrderResult event.
        /// </summary>
        /// <param name="e">A NetworkManager.WrittenOrderResultEventArgs object that contains the event data.</param>
        protected void InvokeWrittenOrderResultEvent(WrittenOrderResultEventArgs e)
        {
            if (e != null)
            {
                EventHandler<WrittenOrderResultEventArgs> writtenorderresult = WrittenOrderResult;
                if (writtenorderresult != null)
                {
                    writtenorderresult(this, e);
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the network manager is active.
        /// </summary>
        /// <value>true if the network manager is listening or has clients, false if it is not.</value>
        public override bool IsActive
        {
            get
            {
                if (IsListening || ClientCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the socket is closed.
        /// </summary>
        /// <value>true if the socket is closed, false if it is not.</value>
        public bool IsClosed
        {
            get { return Listner.IsClosed; }
        }

        /// <summary>
        /// Gets a value called client that indicates whether a client is connected or not.
        /// </summary>
        /// <param name="username">Username of the client.</param>
        /// <param name="client">The connected client.</param>
        /// <returns>
        /// Returns true if a client is connected, false if it is not.
        /// </returns>
        public bool IsClientConnected(string username, ref NetworkManagerConnection client)
        {
            if (ClientConnections != null && ClientConnections.Count > 0)
            {
                NetworkManagerConnection[] connections = ClientConnections.ToArray();
                foreach (NetworkManagerConnection con in connections)
                {
                    // Only authenticated, connected clients match, and user names are compared
                    // case-sensitively. The ref argument is left untouched when nothing matches.
                    if (con != null && con.IsConnected && con.Authenticated)
                    {
                        if (con.Username == username)
                        {
                            client = con;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a value that indicates whether the network manager is listening.
        /// </summary>
        /// <value>true if the network manager is listening, false if it is not.</value>
        public bool IsListening
        {
            get { return Listner.IsListening; }
        }

        /// <summary>
        /// Kick out all the clients or close all connections.
        /// </summary>
        public void KickAll()
        {
            if (ClientConnections != null)
            {
                NetworkManagerConnection[] connections = ClientConnections.ToArray();
                if (connections != null && connections.Length > 0)
                {
                    foreach (NetworkManagerConnection client in connections)
                    {
                        if (client != null)
                        {
                            // Connections that are already closed are removed and disposed here.
                            // Open ones are only closed, and their Disconnected handler then
                            // removes and disposes them.
                            if (client.IsClosed)
                            {
                                ClientConnections.Remove(client);
                                client.Dispose();
                            }
                            else
                            {
                                client.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the listening manager.
        /// </summary>
        public void Listen()
        {
            // Listening starts only from the closed state, so calling it again while it is
            // listening does nothing. Address and Port are copied in at this point, so changes
            // take effect on the next Listen. StartTime is set only if Listen succeeds.
            if (Listner != null && Listner.IsClosed)
            {
                Listner.Address = Address;
                Listner.Port = Port;
                // The argument 2 is passed straight to TCPConnection.Listen.
                if (Listner.Listen(2))
                {
                    StartTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Listner connection.
        /// </summary>
        /// <value>The Listner connection.</value>
        protected TCPConnection Listner { get; set; }

        /// <summary>
        /// Gets or sets the maximal number of clients.
        /// </summary>
        /// <value>Maximal number of clients.</value>
        public uint MaxClients { get; set; }

        /// <summary>
        /// Is invoked when the Listner has an error.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.ErrorEventArgs object that contains the event data.</param>
        protected virtual void OnConnection_Error(object sender, Common.Network.Connection.ErrorEventArgs e)
        {
            if (e.HasError)
            {
                // A code of -1 marks errors that are not logged. Positive codes are logged
                // together with their number, and zero or other negative codes are logged with the
                // message only.
                if (e.SocketErrorCode != -1)
                {
                    string message;
                    if (e.SocketErrorCode > 0)
                    {
                        message = string.Format("Error Code: {0} Message: {1}", e.SocketErrorCode, e.Message);
                    }
                    else
                    {
                        message = "Error Message: " + e.Message;
                    }
                    this.InvokeLogEvent(message);
                }
            }
        }

        /// <summary>
        /// Occurs when the Listner connection's state is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.StateChangedEventArgs object that contains the event data.</param>
        protected virtual void OnConnection_StateChanged(object sender, TCPStateChangedEventArgs e)
        {
            TCPConnection client = (TCPConnection)sender;
            string state = string.Empty;
            switch (e.NewState)
            {
                case TCPConnectionState.Connected:
                    // Once connected, the local Address and Port are overwritten with the remote
                    // endpoint, so later log lines show the client's address.
                    client.Address = client.RemoteAddress;
                    client.Port = client.RemotePort;
                    state = string.Format("Client ({0}) has connected.", client.Address);
                    break;
                case TCPConnectionState.Disconnected:
                    // Only a Listening-to-Disconnected change means the listener stopped, and it
                    // resets StartTime. Other disconnects leave the state text empty, and the
                    // empty text is still passed to the log.
                    if (e.OldState == TCPConnectionState.Listening)
                    {
                        state = string.Format("Listening for new clients on {0}:{1} stopped.", client.Address, client.Port);
                        StartTime = DateTime.MinValue;
                    }
                    break;
                case TCPConnectionState.Listening:
                    state = string.Format("Listening for new clients on {0}:{1} started.", client.Address, client.Port);
                    break;
                case TCPConnectionState.Connecting:

                default:
                    break;
            }

            this.InvokeLogEvent(state);
        }

        /// <summary>
        /// Occurs when the client connection is sending data.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.DataSentEventArgs object that contains the event data.</param>
        protected virtual void OnConnectionClient_DataSent(object sender, DataSentEventArgs e)
        {
            // The sent-byte total is a ulong and adds up across all clients for the life of the
            // manager.
            TotalBytesSended += (ulong)e.Count;
        }

        /// <summary>
        /// Occurs when the client connection has disconnected.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.ErrorEventArgs object that contains the event data.</param>
        protected virtual void OnConnectionClient_Disconnected(object sender, Common.Network.Connection.ErrorEventArgs e)
        {
            // Removal comes before the ClientDisconnected event, so handlers already see
            // ClientCount and Clients without this client. Disposal comes last, so handlers can
            // still read the connection.
            NetworkManagerConnection client = (NetworkManagerConnection)sender;
            if (ClientConnections != null && ClientConnections.Contains(client))
            {
                ClientConnections.Remove(client);
            }
            string msg = string.Format("Client ({0}) has disconnected", client.Address);
            // Socket error 10054 (connection reset by peer) is treated as an ordinary disconnect,
            // so it is not logged as an error. A code of -1 also means no code is logged.
            if (e.HasError && e.SocketErrorCode != -1 && e.SocketErrorCode != (int)System.Net.Sockets.SocketError.ConnectionReset)
            {
                msg += string.Format(", Error Code: {0} Message: {1}", e.SocketErrorCode, e.Message);
            }
            else
            {
                msg += ".";
            }
            this.InvokeLogEvent(msg);
            this.InvokeClientDisconnectedEvent(new ClientDisconnectedEventArgs(client));
            client.Dispose();
        }

        /// <summary>
        /// Occurs when the client connection has received a packet.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.PacketReceivedEventArgs object that contains the event data.</param>
        protected virtual void OnConnectionClient_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            // Received bytes are counted even for packets that fail to decode. Only error-free,
            // non-null packets are dispatched.
            if (e.PacketSize > 0)
            {
                this.TotalBytesReceived += (ulong)e.PacketSize;
            }
            if (!e.HasError && e.Packet != null)
            {
                NetworkManagerConnection client = (NetworkManagerConnection)sender;
                ProcessIncomingPacket(client, e.Packet);
            }
        }

        /// <summary>
        /// Occurs when the Listner connection has tried to accept a new client.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A NetworkManager.AcceptingEventArgs object that contains the event data.</param>
        protected virtual void OnConnectionListner_Accepting(object sender, Common.Network.Connection.AcceptEventArgs e)
        {
            // Errors on accept are routed to the shared error logger, and no connection is
            // created.
            if (e.HasError)
            {
                this.OnConnection_Error(sender, e);
                return;
            }
            if (e.CanAccept)
            {
                // ClientCount also counts connections that have not finished the handshake, so
                // clients that are mid-handshake take up slots. With MaxClients = 3, a fourth
                // socket is refused even if none of the first three is authenticated yet.
                if (this.ClientCount < this.MaxClients)
                {
                    NetworkManagerConnection client = CreateClientConnection();
                    // The server opens the handshake: the connection is added to the list first
                    // and then sent HandshakeClientPacket, so a reply that arrives early finds the
                    // connection already tracked.
                    if (client.Accept(e.Accept()))
                    {
                        if (ClientConnections != null)
                        {
                            ClientConnections.Add(client);
                        }
                        client.Send(new HandshakeClientPacket(AppName, Version, false));
                        this.InvokeClientConnectedEvent(new ClientConnectedEventArgs(client));
                    }
                    else
                    {
                        // The rejection packet tells the remote station why it was refused. This
                        // happens before any NetworkManagerConnection is added to the list.
                        e.Refuse(new HandshakeRejectedPacket(ConfirmHandshakeEventArgs.RejectReason.Unknown));
                        this.InvokeLogEvent(string.Format("Client ({0}) was refused, accepting failed.", e.RemoteAddress));
                    }
                }
                else
                {
                    e.Refuse(new HandshakeRejectedPacket(ConfirmHandshakeEventArgs.RejectReason.MaxClientsReached));
                    this.InvokeLogEvent(string.Format("Client ({0}) was refused, max client count was reached.", e.RemoteAddress));
                }
            }
        }

        /// <summary>
        /// Gets or sets the port to be used.
        /// </summary>
        /// <value>The port to be used.</value>
        public override int Port { get; set; }

        /// <summary>
        /// Processes an incoming packet.
        /// </summary>
        /// <param name="sender">The sender of the packet.</param>
        /// <param name="packet">The packet being processed.</param>
        /// <returns>
        /// Returns true if the packet got processed, false if it did not.
        /// </returns>
        protected override bool ProcessIncomingPacket(NetworkManagerConnection sender, INetworkPacket packet)
        {
            try
            {
                // The base class gets the first chance at every packet; only packets it reports as
                // unhandled fall through to the server-specific dispatch below.
                if (!base.ProcessIncomingPacket(sender, packet))
                {
                    // Until HandshakeDone has set Authenticated, a client may only send the three
                    // handshake packets; any other packet is logged and dropped, and the method
                    // returns false.
                    if (!sender.Authenticated && !(packet is HandshakeDonePacket || packet is HandshakeServerPacket || packet is HandshakeRejectedPacket))
                    {
                        this.InvokeLogEvent(string.Format("Packet from client ({0}) ignored, handshake not completed.", sender.Address));
                        return false;
                    }
                    if (packet is CommSystemLocationCommandPacket)
                    {
                        InvokeCommSystemLocationCommandEvent(new CommSystemLocationCommandEventArgs(sender, (CommSystemLocationCommandPacket)packet));
                    }
                    else if (packet is ConvoButtonClickedPacket)
                    {
                        InvokeConvoButtonClickedEvent(new ConvoButtonClickedEventArgs(sender, (ConvoButtonClickedPacket)packet));
                    }
                    else if (packet is TileUIPacket)
                    {
                        InvokeTileUIEvent(new TileUIEventArgs(sender, (TileUIPacket)packet));
                    }
                    else if (packet is ConvoButtonsPacket)
                    {
                        InvokeConvoButtonsEvent(new ConvoButtonsEventArgs(sender, (ConvoButtonsPacket)packet));
                    }
                    else if (packet is HitPointPacket)
                    {
                        InvokeHitpointEvent(new HitPointEventArgs(sender, (HitPointPacket)packet));
                    }
                    else if (packet is ZNP801Packet)
                    {
                        InvokeZNP801Event(new ZNP801EventArgs(sender, (ZNP801Packet)packet));
                    }
                    else if (packet is TelerailCommandPacket)
                    {
                        InvokeTelerailCommandEvent(new TelerailCommandEventArgs(sender, (TelerailCommandPacket)packet));
                    }
                    else if (packet is ClientPlacesDescriptorPacket)
                    {
                        InvokeClientPlacesDescriptorEvent(new ClientPlacesDescriptorEventArgs(sender, (ClientPlacesDescriptorPacket)packet));
                    }
                    else if (packet is TimeTableSearchPacket)
                    {
                        InvokeTimeTableSearchEvent(new TimeTableSearchEventArgs(sender, (TimeTableSearchPacket)packet));
                    }
                    else if (packet is MagnetPacket)
                    {
                        InvokeMagnetEvent(new MagnetEventArgs(sender, (MagnetPacket)packet));
                    }
                    else if (packet is NumberEntryPacket)
                    {
                        InvokeNumberEntryEvent(new NumberEntryEventArgs(sender, (NumberEntryPacket)packet));
                    }
                    else if (packet is CollarPacket)
                    {
                        InvokeCollarEvent(new CollarEventArgs(sender, (CollarPacket)packet));
                    }
                    else if (packet is TrainChosenPacket)
                    {
                        InvokeTrainChosenEvent(new TrainChosenEventArgs(sender, (TrainChosenPacket)packet));
                    }
                    else if (packet is WrittenOrderResultPacket)
                    {
                        InvokeWrittenOrderResultEvent(new WrittenOrderResultEventArgs(sender, (WrittenOrderResultPacket)packet));
                    }
                    else if (packet is HandshakeDonePacket)
                    {
                        // Authentication needs both a client type and a user name, and these are
                        // only set when ConfirmClientHandshake accepted the handshake. A
                        // HandshakeDone without them closes the connection rather than trusting
                        // it.
                        if (sender.ClientType != ClientTypes.Unknown && !string.IsNullOrEmpty(sender.Username))
                        {
                            sender.Authenticated = true;
                            InvokeClientHandshakeDoneEvent(new HandshakeDoneEventArgs(sender));
                        }
                        else
                        {
                            sender.Close();
                        }
                    }
                    else if (packet is HandshakeServerPacket)
                    {
                        // The host decides acceptance inside the ConfirmClientHandshake handler by
                        // setting IsAccepted, ClientTyp and Username on the event args. If no
                        // handler is attached, the default outcome of the args decides.
                        ConfirmHandshakeEventArgs e = new ConfirmHandshakeEventArgs(sender, (HandshakeServerPacket)packet);
                        this.InvokeConfirmClientHandshakeEvent(e);
                        if (e.IsAccepted)
                        {
                            sender.ClientType = e.ClientTyp;
                            // Two accepted clients asking for the same name get distinct user
                            // names, also while the first has not yet finished its handshake.
                            sender.Username = this.GetNonDuplicateUserName(e.Username);
                            // The client becomes Authenticated only after it echoes HandshakeDone
                            // back, so no broadcast reaches it between acceptance and that reply.
                            this.SendTo(sender, new HandshakeDonePacket());
                        }
                        else
                        {
                            this.SendTo(sender, new HandshakeRejectedPacket(e.ReasonForRejection));
                        }
                    }
                    else if (packet is HandshakeRejectedPacket)
                    {
                        sender.Close();
                    }
                    else
                    {
                        InvokeUnknownPacketEvent(new UnknownPacketEventArgs(sender, packet));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by event handlers are caught here as well, so a faulty
                // subscriber only produces a log line and the connection keeps running.
                this.InvokeLogEvent("Processing packet error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a packet to a specific client.
        /// </summary>
        /// <param name="client">The client to send the packet to.</param>
        /// <param name="networkpacket">The packet being sent.</param>
        public virtual void SendTo(NetworkManagerConnection client, INetworkPacket networkpacket)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (networkpacket == null)
            {
                throw new ArgumentNullException("networkpacket");
            }

            // Unlike SendToAll, this also sends to connections that are not yet authenticated,
            // which the handshake packets depend on.
            if (!client.IsDisposed && client.IsConnected)
            {
                try
                {
                    byte[] data = PacketHelper.Serialize(networkpacket);
                    // Payloads of 4 bytes or less are silently not sent; a serialised packet must
                    // be longer than that to be sent.
                    if (data != null && data.Length > 4)
                    {
                        client.SendPacketBuffer(data);
                    }
                }
                catch (Exception ex)
                {
                    this.InvokeLogEvent("Sending packet error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends a packet to all clients.
        /// </summary>
        /// <param name="networkpacket">Packet being sent.</param>
        public virtual void SendToAll(INetworkPacket networkpacket)
        {
            if (networkpacket == null)
            {
                throw new ArgumentNullException("networkpacket");
            }
            List<NetworkManagerConnection> clients = ClientConnections;
            if (clients != null)
            {
                NetworkManagerConnection[] conn = clients.ToArray();
                if (conn != null && conn.Length > 0)
                {
                    try
                    {
                        // The packet is serialised once and the same buffer goes to every
                        // recipient. A serialisation error logs once and nothing is sent.
                        byte[] data = PacketHelper.Serialize(networkpacket);
                        if (data != null && data.Length > 4)
                        {
                            foreach (NetworkManagerConnection client in conn)
                            {
                                // Only authenticated, connected and undisposed clients receive
                                // broadcasts.
                                if (client != null && (!client.IsDisposed && client.IsConnected && client.Authenticated))
                                {
                                    client.SendPacketBuffer(data);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.InvokeLogEvent("Sending packet error: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a packet to all clients matching a client type.
        /// </summary>
        /// <param name="networkpacket">Packet being sent.</param>
        /// <param name="clienttype">Client type.</param>
        public virtual void SendToAll(INetworkPacket networkpacket, ClientTypes clienttype)
        {
            if (networkpacket == null)
            {
                throw new ArgumentNullException("networkpacket");
            }
            List<NetworkManagerConnection> clients = ClientConnections;
            if (clients != null)
            {
                NetworkManagerConnection[] conn = clients.ToArray();
                if (conn != null && conn.Length > 0)
                {
                    try
                    {
                        byte[] data = PacketHelper.Serialize(networkpacket);
                        if (data != null && data.Length > 4)
                        {
                            foreach (NetworkManagerConnection client in conn)
                            {
                                // Same as SendToAll, but it also filters on the ClientType that
                                // was assigned at handshake acceptance.
                                if (client != null && (!client.IsDisposed && client.IsConnected && client.Authenticated && client.ClientType == clienttype))
                                {
                                    client.SendPacketBuffer(data);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.InvokeLogEvent("Sending packet error: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the client connected event handler.
        /// </summary>
        /// <value>The client connected event.</value>
        public event EventHandler<ClientConnectedEventArgs> ClientConnected;

        /// <summary>
        /// Gets or sets the client disconnected event handler.
        /// </summary>
        /// <value>The client disconnected event.</value>
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnected;

        /// <summary>
        /// Gets or sets the client handshake done event handler.
        /// </summary>
        /// <value>The client handshake event.</value>
        public event EventHandler<HandshakeDoneEventArgs> ClientHandshakeDone;

        /// <summary>
        /// Gets or sets the confirm client handshake event handler.
        /// </summary>
        /// <value>The confirm client handshake event.</value>
        public event EventHandler<ConfirmHandshakeEventArgs> ConfirmClientHandshake;

        /// <summary>
        /// Gets or sets the convo buttons event handler.
        /// </summary>
        /// <value>The convo buttons event.</value>
        public event EventHandler<ConvoButtonsEventArgs> ConvoButtons;

        /// <summary>
        ///  Gets or sets the convo button clicked event handler.
        /// </summary>
        /// <value>The convo button clicked event.</value>
        public event EventHandler<ConvoButtonClickedEventArgs> ConvoButtonClicked;

        /// <summary>
        /// Gets or sets the hitpoint event handler.
        /// </summary>
        /// <value>The hitpoint event.</value>
        public event EventHandler<HitPointEventArgs> Hitpoint;

        /// <summary>
        /// Gets or sets the telerail command event handler.
        /// </summary>
        /// <value>The telerail command event.</value>
        public event EventHandler<TelerailCommandEventArgs> TelerailCommand;

        /// <summary>
        /// Gets or sets the unknown packet event handler.
        /// </summary>
        /// <value>The unknown packet event.</value>
        public event EventHandler<UnknownPacketEventArgs> UnknownPacket;

        /// <summary>
        /// Gets or sets the commsystem location command event handler.
        /// </summary>
        /// <value>The commsystem location command event.</value>
        public event EventHandler<CommSystemLocationCommandEventArgs> CommSystemLocationCommand;

        /// <summary>
        /// Gets or sets the timetable search event.
        /// </summary>
        /// <value>The timetable search event.</value>
        public event EventHandler<TimeTableSearchEventArgs> TimeTableSearch;

        /// <summary>
        /// Gets or sets the train chosen event.
        /// </summary>
        /// <value>The train chosen event.</value>
        public event EventHandler<TrainChosenEventArgs> TrainChosen;

        /// <summary>
        /// Gets or sets the Write Order Result event.
        /// </summary>
        /// <value>The write order event.</value>
        public event EventHandler<WrittenOrderResultEventArgs> WrittenOrderResult;

        /// <summary>
        /// Gets or sets the Tile UI event.
        /// </summary>
        /// <value>The write tile ui event.</value>
        public event EventHandler<TileUIEventArgs> TileUICommand;

        /// <summary>
        /// Gets or sets the client descriptor event.
        /// </summary>
        /// <value>The client descriptor event.</value>
        public event EventHandler<ClientPlacesDescriptorEventArgs> PlaceDescriptor;

        /// <summary>
        /// Gets or sets the magnet event.
        /// </summary>
        /// <value>The magnet event.</value>
        public event EventHandler<MagnetEventArgs> MagnetUpdate;

        /// <summary>
        /// Gets or sets the collar event.
        /// </summary>
        /// <value>The collar event.</value>
        public event EventHandler<CollarEventArgs> CollarUpdate;

        /// <summary>
        /// Gets or sets the ZNP801 event.
        /// </summary>
        /// <value>The ZNP801 event.</value>
        public event EventHandler<ZNP801EventArgs> ZNP801Update;

        /// <summary>
        /// Gets or sets the Number Entry event.
        /// </summary>
        /// <value>The Number Entry event.</value>
        public event EventHandler<NumberEntryEventArgs> NumberEntryUpdate;

        /// <summary>
        /// Gets or sets the date and time the server has been started.
        /// </summary>
        /// <value>The date and time the server has been started.</value>
        public DateTime StartTime { get; protected set; }

        /// <summary>
        /// Gets or sets the version used during client-server handshake.
        /// </summary>
        /// <value>The version used during client-server handshake.</value>
        public string Version { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NetworkManagerServer class.
        /// </summary>
        /// <param name="owner">Owner of the manager. All events will get invoked via the invoke method of the owner.</param>
        public NetworkManagerServer(Control owner) : base(owner)
        {
            // Listens on all interfaces, on port 55386, and allows 3 clients by default; all of
            // these can be changed before Listen.
            Address = "0.0.0.0";
            AppName = string.Empty;
            ClientConnections = new List<NetworkManagerConnection>();
            Port = 55386;
            Listner = new TCPConnection(Owner);
            Listner.Accepting += OnConnectionListner_Accepting;
            Listner.Error += OnConnection_Error;
            Listner.StateChanged += OnConnection_StateChanged;
            MaxClients = 3;
            StartTime = DateTime.MinValue;
            Version = string.Empty;
        }

        #endregion Constructors
    }
}
