/*
 * Turns one client-side TCP connection into typed events for the rest of the program. The
 * constructor wires the connection's callbacks and the DNS helper's callback to handlers in this
 * class. Connect first resolves a host name set through Address, stores the first IPv4 result
 * through IPAddress, and then opens the connection. Received packets go to ProcessIncomingPacket,
 * which lets the base class try them first and otherwise raises the event for the packet's type,
 * answering handshake packets itself. Three DNS flags, shared by Connect, Close, IsActive and the
 * resolve callback, track whether a lookup is needed, running or aborted; Send passes packets on
 * only after the handshake has authenticated the connection.
 */
using System;
using System.Windows.Forms;
using Common;
using Common.Network.Connection;
using Common.Network.EventArgs;
using Common.Network.Packets;

namespace Common.Network
{
    /// <summary>
    /// This class represents a base network manager client which manages a client connection.
    /// </summary>
    public class NetworkManagerClient : NetworkManager
    {
        #region Events

        /// <summary>
        /// Connection lifecycle and handshake events. Connected, ConnectingFailed and Disconnected
        /// are raised from the connection callbacks below with a ConnectionInfoEventArgs wrapping
        /// the connection. The handshake events are raised from ProcessIncomingPacket while it
        /// answers handshake packets.
        /// </summary>
        public event EventHandler<ConnectionInfoEventArgs> Connected;
        public event EventHandler<ConnectionInfoEventArgs> ConnectingFailed;
        public event EventHandler<ConnectionInfoEventArgs> Disconnected;
        public event EventHandler<HandshakeDoneEventArgs> HandshakeDone;
        public event EventHandler<HandshakeEventArgs> HandshakeNeeded;
        public event EventHandler<HandshakeRejectedEventArgs> HandshakeRejected;

        /// <summary>
        /// Each of these is raised from ProcessIncomingPacket when the base class does not consume
        /// an incoming packet and that packet matches the corresponding type. PanelUpdate serves
        /// two packet types, and UnknownPacket receives whatever matches none. Handlers run inside
        /// that call chain, and ProcessIncomingPacket catches and logs any exception they throw.
        /// </summary>
        public event EventHandler<BlinkingUpdateEventArgs> BlinkingUpdate;
        public event EventHandler<CommunicationEventArgs> CommunicationItem;
        public event EventHandler<EngineeringWorksEventArgs> EngineeringWorks;
        public event EventHandler<PanelUpdateEventArgs> PanelUpdate;
        public event EventHandler<SetupDataEventArgs> SetupData;
        public event EventHandler<SetupDataDEEventArgs> SetupDataDE;
        public event EventHandler<SimTimeEventArgs> SimTime;
        public event EventHandler<SoundUpdateEventArgs> SoundUpdate;
        public event EventHandler<TrainsCurrentEventArgs> TrainsCurrent;
        public event EventHandler<TrainsUpcomingEventArgs> TrainsUpcoming;
        public event EventHandler<DescriptorUpdateEventArgs> DescriptorUpdate;
        public event EventHandler<DispatcherItemsUpdateEventArgs> DispatcherItemsUpdate;
        public event EventHandler<UnknownPacketEventArgs> UnknownPacket;
        public event EventHandler<TelerailEventArgs> TelerailCommand;
        public event EventHandler<GroupButtonUpdateEventArgs> GroupButtonUpdateEvent;
        public event EventHandler<TimeTableResultEventArgs> TimeTableResult;
        public event EventHandler<TrainIDListUpdateEventArgs> TrainIDListUpdate;
        public event EventHandler<ConvoButtonsEventArgs> ConvoButtons;
        public event EventHandler<WrittenOrderRequestEventArgs> WrittenOrderRequest;
        public event EventHandler<TrainChoicesEventArgs> TrainChoices;
        public event EventHandler<CommSystemLocationUpdateEventArgs> CommSystemLocationUpdate;
        public event EventHandler<ZNP801EventArgs> ZNP801Update;
        public event EventHandler<VectorTrainIDEventArgs> VectorTrainIDUpdate;
        public event EventHandler<VectorBlockIDEventArgs> VectorBlockIDUpdate;
        public event EventHandler<TileUpdateEventArgs> TileUpdate;
        public event EventHandler<MultiTileUpdateEventArgs> MultiTileUpdate;
        public event EventHandler<MagnetEventArgs> MagnetUpdate;
        public event EventHandler<CollarEventArgs> CollarUpdate;
        public event EventHandler<SimObjectUpdateEventArgs> SimObjUpdate;
        public event EventHandler<BulkSimObjEventArgs> SimObjBulkUpdate;

        #endregion

        /// <summary>
        /// Host name or address text exactly as the caller supplied it. The address actually
        /// dialled lives in Connection.Address and is replaced only once a lookup of this text
        /// succeeds.
        /// </summary>
        private String sAddress = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkManagerClient"/> class.
        /// </summary>
        /// <param name="owner">The owner control.</param>
        /// <param name="type">The type.</param>
        public NetworkManagerClient(Control owner, ClientTypes type)
            : base(owner)
        {
            // Create a new "network manager connection" instance.
            Connection = new NetworkManagerConnection(Owner);
            // The client type goes into the HandshakeServerPacket reply built in
            // ProcessIncomingPacket and is exposed read-only through ClientType.
            Connection.ClientType = type;
            // The default target is the loopback address. DNSResolvingNeeded starts false, so a
            // fresh instance dials this address directly unless Address or IPAddress is set before
            // Connect.
            Connection.Address = "127.0.0.1";
            // The Port setter changes this later only while the connection is closed.
            Connection.Port = 55386;
            // Every connection callback is routed to a handler in this class. No handler is
            // removed anywhere in this class; Dispose instead disposes the connection and drops
            // the reference.
            Connection.Connected += new EventHandler<Common.Network.Connection.ErrorEventArgs>(OnConnection_Connected);
            Connection.DataSent += new EventHandler<Common.Network.Connection.DataSentEventArgs>(OnConnection_DataSent);
            Connection.Disconnected += new EventHandler<Common.Network.Connection.ErrorEventArgs>(OnConnection_Disconnected);
            Connection.Error += new EventHandler<Common.Network.Connection.ErrorEventArgs>(OnConnection_Error);
            Connection.PacketReceived += new EventHandler<Common.Network.Connection.PacketReceivedEventArgs>(OnConnection_PacketReceived);
            Connection.StateChanged += new EventHandler<Common.Network.Connection.TCPStateChangedEventArgs>(OnConnection_StateChanged);


            // The helper reports each lookup result through HostResolved, and that handler decides
            // whether to continue into Connect.
            DNSHelper = new DNSResolveHelper(Owner);
            DNSHelper.HostResolved += new EventHandler<DNSHostResolvedEventArgs>(OnDNSHelper_HostResolved);
            // All three flags start cleared: no lookup is pending, running or cancelled until the
            // Address setter asks for one.
            DNSResolvingAborted = false;
            DNSResolvingActive = false;
            DNSResolvingNeeded = false;
        }

        /// <summary>
        /// Gets or sets the IP address of the communication partner.
        /// </summary>
        /// <value>The IP address.</value>
        public override String Address
        {
            // Returns the stored host text, not the address the connection dials. After a
            // successful lookup of a name, this text and IPAddress differ.
            get
            {
                return sAddress;
            }
            set
            {
                // Any assignment, even of the current value, marks a lookup as needed. For
                // example, after setting "localhost", Connect starts a lookup and returns, and the
                // connection is opened only from the lookup callback.
                sAddress = value;
                DNSResolvingNeeded = true;
            }
        }

        /// <summary>
        /// Gets the average ping.
        /// </summary>
        /// <value>The average ping.</value>
        public TimeSpan AveragePing
        {
            get
            {
                // Averages the ping samples that InvokePingEvent adds to the connection. Connect
                // resets them, so the value covers only the samples taken since the last Connect.
                return Connection.GetAveragePing();
            }
        }

        /// <summary>
        /// Gets the type of the client.
        /// </summary>
        /// <value>The type of the client.</value>
        public ClientTypes ClientType
        {
            get
            {
                // The value is set once in the constructor and is not changed anywhere in this
                // class.
                return Connection.ClientType;
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // The running lookup is left to finish. The abort flag makes the resolve callback log
            // the lookup as aborted and skip Connect when its result arrives.
            if (DNSResolvingActive)
            {
                DNSResolvingAborted = true;
            }
            
            // An already closed connection is left alone. Close does not touch DNSResolvingNeeded,
            // so a later Connect still resolves a pending address first.
            if (Connection != null && !Connection.IsClosed)
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Connects to the specified address and port.
        /// </summary>
        public void Connect()
        {
            
            // A pending lookup takes priority: Connect starts it and returns. The HostResolved
            // callback then sets IPAddress, which clears this flag, and calls Connect again.
            if (DNSResolvingNeeded)
            {
                // A second Connect while a lookup is running does nothing. The return value of
                // ResolveHost becomes the active flag, so if no lookup was started the flag stays
                // false and nothing happens until Connect is called again.
                if (DNSHelper != null && !DNSResolvingActive)
                {
                    DNSResolvingActive = DNSHelper.ResolveHost(Address);
                }
                return;
            }
            
            // IsActive is also true while a lookup runs, so this guard blocks a duplicate connect
            // during the lookup as well as while the connection is open.
            if (Connection != null && !IsActive)
            {
                // Authentication and ping statistics belong to one connection. Send refuses
                // packets until a HandshakeDonePacket sets Authenticated again, and AveragePing
                // restarts with no samples.
                Connection.Authenticated = false;
                Connection.ResetAveragePing();
                Connection.Connect();
            }
        }

        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>The connection.</value>
        protected NetworkManagerConnection Connection { get; set; }

        /// <summary>
        /// Removes the event handlers and releases the connection and the DNS helper.
        /// </summary>
        /// <param name="disposing">True, if this instance is disposing.</param>
        protected override void Dispose(Boolean disposing)
        {
            // Every public event is cleared first, so any event raised through this instance from
            // here on, whether during base disposal or while the connection is torn down below,
            // reaches no subscriber.
            if (disposing)
            {
                Connected = null;
                ConnectingFailed = null;
                Disconnected = null;
                HandshakeDone = null;
                HandshakeNeeded = null;
                HandshakeRejected = null;

                BlinkingUpdate = null;
                CommunicationItem = null;
                EngineeringWorks = null;
                PanelUpdate = null;
                SetupData = null;
                SimTime = null;
                SoundUpdate = null;
                TrainsCurrent = null;
                TrainsUpcoming = null;
                CommSystemLocationUpdate = null;
                ConvoButtons = null;
                DescriptorUpdate = null;
                DispatcherItemsUpdate = null;
                TelerailCommand = null;
                TimeTableResult = null;
                TrainChoices = null;
                TrainIDListUpdate = null;
                UnknownPacket = null;
                WrittenOrderRequest = null;
                VectorTrainIDUpdate = null;
                SetupDataDE = null;
                TileUpdate = null;
                MultiTileUpdate = null;
                SimObjUpdate = null;
                GroupButtonUpdateEvent = null;
                VectorBlockIDUpdate = null;
                ZNP801Update = null;
                MagnetUpdate = null;
                CollarUpdate = null;
                SimObjBulkUpdate = null;
            }

            // The base class is disposed between the two blocks, while Connection and DNSHelper
            // still exist.
            base.Dispose(disposing);

            if (disposing)
            {
                // The flags are reset so that a late HostResolved callback, which acts only while
                // DNSResolvingActive is true, does nothing.
                DNSResolvingAborted = false;
                DNSResolvingActive = false;
                DNSResolvingNeeded = false;

                // Both references are set to null after disposal. Close, Connect and Send check
                // for null and then do nothing.
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
                if (DNSHelper != null)
                {
                    DNSHelper.Dispose();
                    DNSHelper = null;
                }
            }
        }

        /// <summary>
        /// Created in the constructor and owned by this instance. Dispose disposes it and sets it
        /// to null, after which Connect no longer starts lookups.
        /// </summary>
        protected DNSResolveHelper DNSHelper { get; set; }

        protected void OnDNSHelper_HostResolved(Object sender, DNSHostResolvedEventArgs e)
        {
            // Results are ignored unless a lookup started by Connect is still marked active;
            // Dispose clears that mark.
            if (DNSResolvingActive)
            {
                // The log line is assembled piece by piece. A failure with a positive code N logs
                // "Dns resolving failed, error code: N.", and a failure without a positive code
                // logs "Dns resolving failed.".
                String info = "Dns resolving ";
                // An aborted lookup is reported as aborted whatever its result, so a result that
                // arrives after Close never changes IPAddress.
                if (DNSResolvingAborted)
                {
                    info += "aborted.";
                }
                else
                {
                    if (e.HasError)
                    {
                        info += "failed";

                        if (e.SocketErrorCode > 0)
                        {
                            info += String.Format(", error code: {0}.", e.SocketErrorCode);
                        }
                        else
                        {
                            info += ".";
                        }
                    }
                    else
                    {
                        // Only IPv4 results are used, and the first one wins. Setting IPAddress
                        // writes it into the connection and clears DNSResolvingNeeded, which lets
                        // the Connect call below dial instead of starting another lookup.
                        String[] addresses = e.GetIPv4Addresses();
                        if (addresses != null && addresses.Length > 0)
                        {
                            IPAddress = addresses[0];
                            info += String.Format("successful, \"{0}\" address found.", addresses[0]);
                        }
                        else
                        {
                            // Without an IPv4 result, DNSResolvingNeeded stays true. No connection
                            // is attempted now, and the next Connect call starts a fresh lookup.
                            info += "no ipv4 address found!";
                        }
                    }
                }

                // The active flag must be cleared before Connect runs. IsActive counts a running
                // lookup as active, so Connect would otherwise skip opening the connection.
                DNSResolvingActive = false;
                InvokeLogEvent(info);

                // Connect runs only after a successful lookup that was not aborted. Failures and
                // aborts leave the connection closed, and ConnectingFailed is not raised for them.
                if (!DNSResolvingAborted && !DNSResolvingNeeded)
                {
                    Connect();
                }
                else
                {
                    // Clearing the abort flag readies it for the next lookup. This branch is
                    // reached both for aborted lookups and for failed ones.
                    DNSResolvingAborted = false;
                }
            }
        }

        /// <summary>
        /// Set by Close while a lookup runs, and consumed by the resolve callback, which then skips
        /// Connect.
        /// </summary>
        protected Boolean DNSResolvingAborted { get; set; }

        /// <summary>
        /// True from a lookup that ResolveHost reported as started until the resolve callback
        /// handles its result. IsActive treats this state as active.
        /// </summary>
        protected Boolean DNSResolvingActive { get; set; }

        /// <summary>
        /// Set by the Address setter and cleared by the IPAddress setter and by Dispose. While it
        /// is set, Connect starts a lookup instead of dialling.
        /// </summary>
        protected Boolean DNSResolvingNeeded { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the communication partner.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string IPAddress
        {
            get
            {
                // Reads the connection's dial target. This is the loopback default until a lookup
                // or a caller sets it.
                return Connection.Address;
            }
            set
            {
                // An address set directly counts as already resolved, so Connect dials it without
                // a lookup. If Connection has been disposed, the value is dropped and a pending
                // lookup is still needed.
                if (Connection != null)
                {
                    Connection.Address = value;
                    DNSResolvingNeeded = false;
                }
            }
        }

        /// <summary>
        /// Gets if the network manager is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public override Boolean IsActive
        {
            get
            {
                // Returns true during a lookup even though no connection is open yet, so callers
                // that check this before connecting wait until the lookup is over.
                return !Connection.IsClosed || DNSResolvingActive;
            }
        }

        /// <summary>
        /// Invokes event <see cref="NetworkManagerClient.Connected"/> safely.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        protected void InvokeConnectedEvent(ConnectionInfoEventArgs e)
        {
            // A null argument is dropped silently. The delegate is copied to a local before the
            // null test, so a handler removed between the test and the call cannot leave a null
            // delegate to invoke. Every Invoke method below follows this pattern.
            if (e != null)
            {
                EventHandler<ConnectionInfoEventArgs> handler = Connected;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes event <see cref="NetworkManagerClient.ConnectingFailed"/> safely.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        protected void InvokeConnectingFailedEvent(ConnectionInfoEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConnectionInfoEventArgs> handler = ConnectingFailed;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes event <see cref="NetworkManagerClient.Disconnected"/> safely.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
        protected void InvokeDisconnectedEvent(ConnectionInfoEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConnectionInfoEventArgs> handler = Disconnected;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeHandshakeDoneEvent(HandshakeDoneEventArgs e)
        {
            if (e != null)
            {
                EventHandler<HandshakeDoneEventArgs> handler = HandshakeDone;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Subscribers receive the args synchronously and may mark them aborted.
        /// ProcessIncomingPacket reads IsAborted only after this call returns.
        /// </summary>
        protected void InvokeHandshakeNeededEvent(HandshakeEventArgs e)
        {
            if (e != null)
            {
                EventHandler<HandshakeEventArgs> handler = HandshakeNeeded;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeHandshakeRejectedEvent(HandshakeRejectedEventArgs e)
        {
            if (e != null)
            {
                EventHandler<HandshakeRejectedEventArgs> handler = HandshakeRejected;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeBlinkingUpdateEvent(BlinkingUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<BlinkingUpdateEventArgs> handler = BlinkingUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the communication item event.
        /// </summary>
        /// <param name="e">The CommunicationEventArgs.</param>
        protected void InvokeCommunicationItemEvent(CommunicationEventArgs e)
        {
            if (e != null)
            {
                EventHandler<CommunicationEventArgs> handler = (EventHandler<CommunicationEventArgs>)CommunicationItem;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTileUpdateEvent(TileUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TileUpdateEventArgs> handler = TileUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeSimObjUpdateEvent(SimObjectUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<SimObjectUpdateEventArgs> handler = SimObjUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeBulkSimObjUpdateEvent(BulkSimObjEventArgs e)
        {
            if (e != null)
            {
                EventHandler<BulkSimObjEventArgs> handler = SimObjBulkUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeMultiTileUpdateEvent(MultiTileUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<MultiTileUpdateEventArgs> handler = MultiTileUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeEngineeringWorksEvent(EngineeringWorksEventArgs e)
        {
            if (e != null)
            {
                EventHandler<EngineeringWorksEventArgs> handler = EngineeringWorks;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokePanelUpdateEvent(PanelUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<PanelUpdateEventArgs> handler = PanelUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Invokes the ping event.
        /// </summary>
        /// <param name="e">The <see cref="Common.Network.EventArgs.PingEventArgs"/> instance containing the event data.</param>
        protected override void InvokePingEvent(PingEventArgs e)
        {
            // The sample is recorded on the connection before the base implementation runs, so
            // AveragePing already includes it at that point. A ping without a client is passed on
            // unrecorded.
            if (e != null && e.Client != null)
            {
                e.Client.AddPing(e.TimeSpan);
            }

            base.InvokePingEvent(e);
        }

        /// <summary>
        /// Unlike its siblings this method is private, so derived classes cannot raise MagnetUpdate
        /// through it; within this class it is called from ProcessIncomingPacket.
        /// </summary>
        private void InvokeMagnetEvent(MagnetEventArgs e)
        {
            if (e != null)
            {
                EventHandler<MagnetEventArgs> handler = MagnetUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeSetupDataEvent(SetupDataEventArgs e)
        {
            if (e != null)
            {
                EventHandler<SetupDataEventArgs> handler = SetupData;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeSetupDataDEEvent(SetupDataDEEventArgs e)
        {
            if (e != null)
            {
                EventHandler<SetupDataDEEventArgs> handler = SetupDataDE;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeSimTimeEvent(SimTimeEventArgs e)
        {
            if (e != null)
            {
                EventHandler<SimTimeEventArgs> handler = SimTime;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeSoundUpdateEvent(SoundUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<SoundUpdateEventArgs> handler = SoundUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTrainsCurrentEvent(TrainsCurrentEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TrainsCurrentEventArgs> handler = TrainsCurrent;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
        protected void InvokeZNP801Event(ZNP801EventArgs e)
        {
            if (e != null)
            {
                EventHandler<ZNP801EventArgs> handler = ZNP801Update;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTrainsUpcomingEvent(TrainsUpcomingEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TrainsUpcomingEventArgs> handler = TrainsUpcoming;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeCommSystemLocationUpdateEvent(CommSystemLocationUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<CommSystemLocationUpdateEventArgs> handler = CommSystemLocationUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeConvoButtonsEvent(ConvoButtonsEventArgs e)
        {
            if (e != null)
            {
                EventHandler<ConvoButtonsEventArgs> handler = ConvoButtons;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeCollarEvent(CollarEventArgs e)
        {
            if (e != null)
            {
                EventHandler<CollarEventArgs> handler = CollarUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
        protected void InvokeDiscriptorUpdateEvent(DescriptorUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<DescriptorUpdateEventArgs> handler = DescriptorUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeDispatcherItemsUpdateEvent(DispatcherItemsUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<DispatcherItemsUpdateEventArgs> handler = DispatcherItemsUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTelerailCommandEvent(TelerailEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TelerailEventArgs> handler = TelerailCommand;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeGroupButtonUpdateEvent(GroupButtonUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<GroupButtonUpdateEventArgs> handler = GroupButtonUpdateEvent;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTimeTableResultEvent(TimeTableResultEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TimeTableResultEventArgs> handler = TimeTableResult;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTrainChoicesEvent(TrainChoicesEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TrainChoicesEventArgs> handler = TrainChoices;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeTrainIDListUpdate(TrainIDListUpdateEventArgs e)
        {
            if (e != null)
            {
                EventHandler<TrainIDListUpdateEventArgs> handler = TrainIDListUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeUnknownPacketEvent(UnknownPacketEventArgs e)
        {
            if (e != null)
            {
                EventHandler<UnknownPacketEventArgs> handler = UnknownPacket;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeWrittenOrders(WrittenOrderRequestEventArgs e)
        {
            if (e != null)
            {
                EventHandler<WrittenOrderRequestEventArgs> handler = WrittenOrderRequest;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeVectorTrainIDEvent(VectorTrainIDEventArgs e)
        {
            if (e != null)
            {
                EventHandler<VectorTrainIDEventArgs> handler = VectorTrainIDUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected void InvokeVectorBlockIDEvent(VectorBlockIDEventArgs e)
        {
            if (e != null)
            {
                EventHandler<VectorBlockIDEventArgs> handler = VectorBlockIDUpdate;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Called, when a connection attempt to the server has finished.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.ErrorEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_Connected(Object sender, Common.Network.Connection.ErrorEventArgs e)
        {
            // The cast has no check. This handler is subscribed only to the connection created in
            // the constructor, which is a NetworkManagerConnection.
            NetworkManagerConnection netClient = (NetworkManagerConnection)sender;

            // This callback reports both outcomes of a connect attempt. A failure logs a line and
            // raises ConnectingFailed, never Connected.
            if (e.HasError)
            {
                String info = String.Format("Connecting to \"{0}:{1}\" ", netClient.Address, netClient.Port);

                if (e.SocketErrorCode == (int)System.Net.Sockets.SocketError.ConnectionReset) // An existing connection was forcibly closed by the remote host.
                {
                    info += "was aborted";
                }
                else if (e.SocketErrorCode != -1)
                {
                    info += "has failed, error code: " + e.SocketErrorCode;
                }
                else
                {
                    info += "was closed";
                }

                info += ".";
                InvokeLogEvent(info);

                InvokeConnectingFailedEvent(new ConnectionInfoEventArgs(netClient));
                return;
            }

            // A successful connect does not authenticate the connection: Send still drops packets
            // until a HandshakeDonePacket arrives and HandshakeDone is raised.
            InvokeLogEvent(String.Format("Connection to \"{0}:{1}\" was established.", netClient.Address, netClient.Port));
            InvokeConnectedEvent(new ConnectionInfoEventArgs(netClient));
        }

        /// <summary>
        /// Called, when a packet was sent.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.DataSentEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_DataSent(Object sender, Common.Network.Connection.DataSentEventArgs e)
        {
            // Adds the byte count of each send reported by the connection to the running
            // TotalBytesSended total.
            TotalBytesSended += (UInt64)e.Count;
        }

        /// <summary>
        /// Called, when the connection was closed.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.ErrorEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_Disconnected(Object sender, Common.Network.Connection.ErrorEventArgs e)
        {
            NetworkManagerConnection netClient = (NetworkManagerConnection)sender;

            String info = String.Format("Connection to \"{0}:{1}\" ", netClient.Address, netClient.Port);
            if (e.HasError && (e.SocketErrorCode != (int)System.Net.Sockets.SocketError.ConnectionReset) && (e.SocketErrorCode != -1))
            {
                // 10054: An existing connection was forcibly closed by the remote host.
                info += "was aborted, error code: " + e.SocketErrorCode + ".";
            }
            else
            {
                info += "was closed.";
            }

            InvokeLogEvent(info);
            // Disconnected is raised in every case, after the log line.
            InvokeDisconnectedEvent(new ConnectionInfoEventArgs(netClient));
        }

        /// <summary>
        /// Called, when the connection reported an error.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.ErrorEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_Error(Object sender, Common.Network.Connection.ErrorEventArgs e)
        {
            // Errors without a positive socket code are not logged at all.
            if (e.HasError && e.SocketErrorCode > 0)
            {
                InvokeLogEvent("Error Code: " + e.SocketErrorCode + ".");
            }
        }

        /// <summary>
        /// Called, when a packet was received.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.PacketReceivedEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_PacketReceived(Object sender, Common.Network.Connection.PacketReceivedEventArgs e)
        {
            // Bytes are counted before the error check, so a packet reported with an error still
            // adds its size whenever that size is positive.
            if (e.PacketSize > 0)
            {
                TotalBytesReceived += (UInt64)e.PacketSize;
            }

            // Only error-free packets are dispatched, and the result of ProcessIncomingPacket is
            // not used here.
            if (!e.HasError && e.Packet != null)
            {
                ProcessIncomingPacket((NetworkManagerConnection)sender, e.Packet);
            }
        }

        /// <summary>
        /// Called, when the state of the connection has changed.
        /// </summary>
        /// <param name="sender">The original event sender.</param>
        /// <param name="e">A <see cref="Common.Network.Connection.TCPStateChangedEventArgs"/> object that contains the event data.</param>
        protected void OnConnection_StateChanged(Object sender, Common.Network.Connection.TCPStateChangedEventArgs e)
        {
            String info = String.Empty;

            // Only the Connecting state produces text. For any other new state, info stays empty,
            // and that empty string is still passed to InvokeLogEvent.
            switch (e.NewState)
            {
                case TCPConnectionState.Connecting:
                    // This cast is scoped to the case and reads the address and port that the
                    // connection is about to dial.
                    NetworkManagerConnection netClient = (NetworkManagerConnection)sender;
                    info = String.Format("Connecting to \"{0}:{1}\" ...", netClient.Address, netClient.Port.ToString());
                    break;
            }

            InvokeLogEvent(info);
        }

        /// <summary>
        /// Gets or sets the port of the communication partner.
        /// </summary>
        /// <value>The port.</value>
        public override Int32 Port
        {
            get
            {
                return Connection.Port;
            }
            set
            {
                // Changes are ignored while the connection is open or after disposal, so a new
                // port takes effect only when Connect is next called on a closed connection.
                if (Connection != null && Connection.IsClosed)
                {
                    Connection.Port = value;
                }
            }
        }

        /// <summary>
        /// Processes the incoming packet.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="packet">The packet.</param>
        /// <returns>Always <c>true</c>.</returns>
        protected override Boolean ProcessIncomingPacket(NetworkManagerConnection sender, INetworkPacket packet)
        {
            // Everything runs inside one try block. An exception from the base class, a cast, an
            // args constructor or any subscriber is caught and its message logged, and the packet
            // is still reported as handled.
            try
            {
                // The base class gets the packet first. When it reports the packet as handled,
                // nothing here runs, so a packet type it consumes never reaches these events.
                if (!base.ProcessIncomingPacket(sender, packet))
                {
                    // The first matching type test wins. A packet that matches more than one test,
                    // for example through inheritance, is routed by the earliest branch.
                    if (packet is SimObjUpdatePacket)
                    {
                        InvokeSimObjUpdateEvent(new SimObjectUpdateEventArgs(sender, (SimObjUpdatePacket)packet));
                    }
                    else if (packet is BulkSimObjPacket)
                    {
                        InvokeBulkSimObjUpdateEvent(new BulkSimObjEventArgs(sender, (BulkSimObjPacket)packet));
                    }
                    else if (packet is PanelUpdatePacket)
                    {
                        InvokePanelUpdateEvent(new PanelUpdateEventArgs(sender, (PanelUpdatePacket)packet));
                    }
                    
                    else if (packet is SuperPanelUpdatePacket) 
                    {
                        // SuperPanelUpdatePacket is delivered through the same PanelUpdate event
                        // as PanelUpdatePacket, using a PanelUpdateEventArgs constructor that
                        // takes this type.
                        InvokePanelUpdateEvent(new PanelUpdateEventArgs(sender, (SuperPanelUpdatePacket)packet));
                    }
                    
                    else if (packet is BlinkingUpdatePacket)
                    {
                        InvokeBlinkingUpdateEvent(new BlinkingUpdateEventArgs(sender, (BlinkingUpdatePacket)packet));
                    }
                    else if (packet is SoundUpdatePacket)
                    {
                        InvokeSoundUpdateEvent(new SoundUpdateEventArgs(sender, (SoundUpdatePacket)packet));
                    }
                    else if (packet is ZNP801Packet)
                    {
                        InvokeZNP801Event(new ZNP801EventArgs(sender, (ZNP801Packet)packet));
                    }
                    else if (packet is TrainsCurrentPacket)
                    {
                        InvokeTrainsCurrentEvent(new TrainsCurrentEventArgs(sender, (TrainsCurrentPacket)packet));
                    }
                    else if (packet is TrainsUpcomingPacket)
                    {
                        InvokeTrainsUpcomingEvent(new TrainsUpcomingEventArgs(sender, (TrainsUpcomingPacket)packet));
                    }
                    else if (packet is DescriptorPacket)
                    {
                        InvokeDiscriptorUpdateEvent(new DescriptorUpdateEventArgs(sender, (DescriptorPacket)packet));
                    }
                    else if (packet is DispatcherItemsPacket)
                    {
                        InvokeDispatcherItemsUpdateEvent(new DispatcherItemsUpdateEventArgs(sender, (DispatcherItemsPacket)packet));
                    }
                    else if (packet is CommunicationPacket)
                    {
                        InvokeCommunicationItemEvent(new CommunicationEventArgs(sender, (CommunicationPacket)packet));
                    }
                    else if (packet is TileUpdatePacket)
                    {
                        InvokeTileUpdateEvent(new TileUpdateEventArgs(sender, (TileUpdatePacket)packet));
                    }
                    else if (packet is MultiTileUpdatePacket)
                    {
                        InvokeMultiTileUpdateEvent(new MultiTileUpdateEventArgs(sender, (MultiTileUpdatePacket)packet));
                    }
                    else if (packet is CommSystemLocationUpdatePacket)
                    {
                        InvokeCommSystemLocationUpdateEvent(new CommSystemLocationUpdateEventArgs(sender, (CommSystemLocationUpdatePacket)packet));
                    }
                    else if (packet is ConvoButtonsPacket)
                    {
                        InvokeConvoButtonsEvent(new ConvoButtonsEventArgs(sender, (ConvoButtonsPacket)packet));
                    }
                    else if (packet is TelerailPacket)
                    {
                        InvokeTelerailCommandEvent(new TelerailEventArgs(sender, (TelerailPacket)packet));
                    }
                    else if (packet is GroupButtonUpdatePacket)
                    {
                        InvokeGroupButtonUpdateEvent(new GroupButtonUpdateEventArgs(sender, (GroupButtonUpdatePacket)packet));
                    }
                    else if (packet is TrainChoicesPacket)
                    {
                        InvokeTrainChoicesEvent(new TrainChoicesEventArgs(sender, (TrainChoicesPacket)packet));
                    }
                    else if (packet is TimeTableResultPacket)
                    {
                        InvokeTimeTableResultEvent(new TimeTableResultEventArgs(sender, (TimeTableResultPacket)packet));
                    }
                    else if (packet is TrainIDListUpdatePacket)
                    {
                        InvokeTrainIDListUpdate(new TrainIDListUpdateEventArgs(sender, (TrainIDListUpdatePacket)packet));
                    }
                    else if (packet is SimTimePacket)
                    {
                        InvokeSimTimeEvent(new SimTimeEventArgs(sender, (SimTimePacket)packet));
                    }
                    else if (packet is WrittenOrderRequestPacket)
                    {
                        InvokeWrittenOrders(new WrittenOrderRequestEventArgs(sender, (WrittenOrderRequestPacket)packet));
                    }
                    else if (packet is VectorTrainIDPacket)
                    {
                        InvokeVectorTrainIDEvent(new VectorTrainIDEventArgs(sender, (VectorTrainIDPacket)packet));
                    }
                    else if (packet is VectorBlockIDPacket)
                    {
                        InvokeVectorBlockIDEvent(new VectorBlockIDEventArgs(sender, (VectorBlockIDPacket)packet));
                    }
                    else if (packet is EngineeringWorksPacket)
                    {
                        InvokeEngineeringWorksEvent(new EngineeringWorksEventArgs(sender, (EngineeringWorksPacket)packet));
                    }
                    else if (packet is SetupDataPacket)
                    {
                        InvokeSetupDataEvent(new SetupDataEventArgs(sender, (SetupDataPacket)packet));
                    }
                    else if (packet is SetupDataPacketDE)
                    {
                        InvokeSetupDataDEEvent(new SetupDataDEEventArgs(sender, (SetupDataPacketDE)packet));
                    }
                    else if (packet is MagnetPacket)
                    {
                        InvokeMagnetEvent(new MagnetEventArgs(sender, (MagnetPacket)packet));
                    }
                    else if (packet is CollarPacket)
                    {
                        InvokeCollarEvent(new CollarEventArgs(sender, (CollarPacket)packet));
                    }

                    #region Handshaking and authentication
                    else if (packet is HandshakeClientPacket)
                    {
                        // The reply depends on the subscribers: they see the incoming packet
                        // through HandshakeNeeded and may abort or adjust the args.
                        HandshakeEventArgs args = new HandshakeEventArgs(sender, (HandshakeClientPacket)packet);
                        InvokeHandshakeNeededEvent(args);

                        // If a subscriber aborted, the connection is closed without a reply.
                        // Otherwise a HandshakeServerPacket built from the client type and the
                        // args is sent. Both paths use the connection directly and bypass the
                        // Authenticated check in Send, which lets the reply go out before
                        // authentication.
                        if (args.IsAborted)
                        {
                            sender.Close();
                        }
                        else
                        {
                            sender.Send(new HandshakeServerPacket(sender.ClientType, args));
                        }
                    }
                    else if (packet is HandshakeDonePacket)
                    {
                        // The done packet is echoed back, then Authenticated is set before
                        // HandshakeDone is raised, so subscribers can already call Send from their
                        // handlers.
                        sender.Send(packet);
                        sender.Authenticated = true;
                        InvokeHandshakeDoneEvent(new HandshakeDoneEventArgs(sender));
                    }
                    else if (packet is HandshakeRejectedPacket)
                    {
                        // A rejected packet is echoed back as well, but Authenticated stays false,
                        // so Send keeps dropping packets.
                        sender.Send(packet);
                        InvokeHandshakeRejectedEvent(new HandshakeRejectedEventArgs(sender, (HandshakeRejectedPacket)packet));
                    }

                    #endregion
                    else
                    {
                        // Unknown packet.
                        InvokeUnknownPacketEvent(new UnknownPacketEventArgs(sender, packet));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is not kept, and
                // processing ends with the return below.
                InvokeLogEvent("Processing packet error: " + ex.Message);
            }

            // Returns true whether this method, the base class or the catch block handled the
            // packet.
            return true;
        }

        /// <summary>
        /// Sends a INetworkPacket via TCP.
        /// </summary>
        /// <param name="networkpacket">The network packet.</param>
        public void Send(INetworkPacket networkpacket)
        {
            // A packet is dropped without notice unless the connection exists, is connected and
            // has finished the handshake. Callers cannot tell a dropped packet from a sent one.
            if (Connection != null && Connection.IsConnected && Connection.Authenticated)
            {
                Connection.Send(networkpacket);
            }
        }
    }
}
