/*
 * Tests the multiplayer layer end to end and in parts. A master transceiver's events are sent by a
 * loopback server and fed into a slave transceiver on a connected client, so the tests can check
 * what change detection, batching and deduplication let through. Other tests drive the master's
 * panel and blink handling without a network, and the slave's lookups for dispatcher boards, train
 * IDs and level crossings. Further tests cover the ban list file, tile serialization, and the
 * chat, IP and portal forms. UI-bound tests run inside TestUtil.OnUiThread and wait with
 * PumpUntil, and the portal test stands in for the web server with a TcpListener that answers one
 * HTTP request.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Common.Multiplayer;
using Common.Multiplayer.Forms;
using Common.Multiplayer.Renderers;
using Common.Network;
using Common.Network.EventArgs;
using Common.Network.Packets;
using Xunit;
using static Common.Multiplayer.MPTypes;

namespace Common.Tests
{
    /// <summary>
    /// xUnit never runs tests of the same collection in parallel, which keeps these tests from
    /// overlapping with others placed in the NetworkManagers collection.
    /// </summary>
    [Collection("NetworkManagers")]
    public class MultiplayerTests
    {
        /// <summary>
        /// Builds a current-train record that varies only in id and delay, so change detection in
        /// the tests can react only to these two.
        /// </summary>
        private static TrainCurrent Train(string id, int delay)
        {
            return new TrainCurrent(id, "IC", "X", "NBD", "Y", "Z", delay, true);
        }

        /// <summary>
        /// The full path is master event, server SendToAll, client event, slave setter, slave
        /// change event. got records what arrived, so the expected list shows which updates were
        /// sent and which were suppressed.
        /// </summary>
        [Fact]
        public void MasterStateReachesSlaveOverTheNetworkManagersAndUnchangedStateIsNotSentAgain()
        {
            TestUtil.OnUiThread(owner =>
            {
                // FreePort picks the server port and the client is pointed at the same one. The
                // using blocks dispose both managers even if an assertion fails.
                using (NetworkManagerServer server = new NetworkManagerServer(owner) { Address = "127.0.0.1", Port = TestUtil.FreePort(), AppName = "host", MaxClients = 2 })
                using (NetworkManagerClient client = new NetworkManagerClient(owner, ClientTypes.FarUser) { IPAddress = "127.0.0.1", Port = server.Port })
                {
                    // Accepting every handshake and supplying a username lets the connection
                    // complete. The wait ends only once the client reports the handshake and the
                    // server lists the client.
                    server.ConfirmClientHandshake += (s, e) => e.Accept();
                    server.Listen();
                    bool joined = false;
                    client.HandshakeNeeded += (s, e) => e.Username = "far";
                    client.HandshakeDone += (s, e) => joined = true;
                    client.Connect();
                    Assert.True(TestUtil.PumpUntil(() => joined && server.Clients.Length == 1));

                    // The host sends what the master raises; the client program feeds the slave.
                    MasterTransceiver master = new MasterTransceiver(true);
                    // Each master event is forwarded to every connected client as its own packet
                    // type.
                    master.onCurrentTrainsUpdate += list => server.SendToAll(new TrainsCurrentPacket(list));
                    master.onUpdateTrack += track => server.SendToAll(new SimObjUpdatePacket(track));
                    master.onBulkUpdate += (tracks, switches, signals, distant, crossings) => server.SendToAll(new BulkSimObjPacket(tracks, switches, signals, distant, crossings));
                    master.onDispatcherItemsUpdate += (index, items, props) => server.SendToAll(new DispatcherItemsPacket(index, items.ToList(), props));
                    master.onKnownTrainIDChange += (action, ids) => server.SendToAll(new TrainIDListUpdatePacket(action, ids.ToArray()));

                    SlaveTransceiver slave = new SlaveTransceiver();
                    List<string> got = new List<string>();
                    client.TrainsCurrent += (s, e) => slave.SetCurrentTrains(e.TrainsCurrent);
                    client.DispatcherItemsUpdate += (s, e) => slave.SetDispatcherItems(e.Index, e.Items, e.Properties);
                    // Train-ID updates are applied to the slave first, so the entry records the
                    // slave's full known list and not the packet's change.
                    client.TrainIDListUpdate += (s, e) => { slave.ProcessTrainIDUpdate(e); got.Add("ids " + string.Join(",", slave.KnownTrainIDs)); };
                    // Bulk packets are recorded straight from the client event, so an empty bulk
                    // update still leaves an entry.
                    client.SimObjBulkUpdate += (s, e) => got.Add("bulk " + string.Join(",", e.Tracks.Select(t => t.Name + "=" + t.Occupied)));
                    slave.onCurrentTrainsChanged += () => got.Add("trains " + string.Join(",", slave.CurrentTrains.Select(t => t.trainID + "+" + t.delay)));
                    slave.onDispatcherItemsChanged += index => got.Add("board " + index + " " + slave.GetDispatcherItems(index).Single().trainID + " " + slave.DispatcherProps[index].line0);

                    // The second call lists the same trains in another order and sends nothing, so
                    // the comparison ignores order. The third call changes one delay and is sent
                    // in its own order.
                    master.SetCurrentTrains(new[] { Train("IC 1", 0), Train("RE 2", 5) });
                    master.SetCurrentTrains(new[] { Train("RE 2", 5), Train("IC 1", 0) });
                    master.SetCurrentTrains(new[] { Train("RE 2", 7), Train("IC 1", 0) });

                    // Collections nest: the inner EndCollectTileUpdates does not flush, and only
                    // the outer one sends a single bulk packet. In that packet the later T1 update
                    // has replaced the earlier one and comes after T2.
                    master.BeginCollectTileUpdates();
                    master.UpdateSimObj(new MPTrack { Name = "T1", Occupied = true });
                    master.BeginCollectTileUpdates();
                    master.UpdateSimObj(new MPTrack { Name = "T2" });
                    master.EndCollectTileUpdates();
                    master.UpdateSimObj(new MPTrack { Name = "T1", Occupied = false });
                    master.EndCollectTileUpdates();
                    // T2 is unchanged since it was last sent and is left out, yet the batch still
                    // produces a bulk packet, which arrives empty.
                    master.BeginCollectTileUpdates();
                    master.UpdateSimObj(new MPTrack { Name = "T2" });
                    master.EndCollectTileUpdates();

                    // Board index 3 gets one item and its header lines, and the slave's entry
                    // records the index, the item's train and line0.
                    master.SetDispatcherItems(3, new[] { new DispatcherItem(3, DispatcherColumn.Left, "IC 1", "ABC", DateTime.Today, DateTime.Today, 2, "", false) }, 30, 10, "line0", "line1");
                    // Adding an ID that is already known sends nothing, so three additions and one
                    // removal produce three ID updates.
                    master.AddKnownID("IC 1");
                    master.AddKnownID("RE 2");
                    master.AddKnownID("IC 1");
                    master.RemoveKnownID("RE 2");

                    string[] expected =
                    {
                        "trains IC 1+0,RE 2+5", "trains RE 2+7,IC 1+0", "bulk T2=False,T1=False", "bulk ", "board 3 IC 1 line0", "ids IC 1", "ids IC 1,RE 2", "ids IC 1",
                    };
                    // On failure the message lists what arrived. The extra pump after the wait
                    // gives any unexpected late packet time to show up before the exact
                    // comparison.
                    Assert.True(TestUtil.PumpUntil(() => got.Count >= expected.Length), string.Join(" | ", got));
                    TestUtil.Pump(200);
                    Assert.Equal(expected, got);

                    // Both ends are closed and the test waits until neither reports itself active.
                    // It then pumps once more so pending events settle before disposal.
                    client.Close();
                    server.CloseAll();
                    Assert.True(TestUtil.PumpUntil(() => !server.IsActive && !client.IsActive));
                    TestUtil.Pump(100);
                }
            });
        }

        /// <summary>
        /// Uses no network: the master's events are recorded as strings to check how panel draws
        /// are batched, how blinks are handled, and that a master created with false raises
        /// nothing.
        /// </summary>
        [Fact]
        public void MasterCollectsPanelDrawsEndsBlinksByDrawingAndStaysSilentWhenDisabled()
        {
            List<string> got = new List<string>();
            // listen attaches the same recording handlers to any master and returns it, so both
            // masters are observed the same way.
            Func<MasterTransceiver, MasterTransceiver> listen = m =>
            {
                m.onPanelDataUpdate += u => got.Add("panel " + u.treeName);
                m.onSuperPanelDataUpdate += u => got.Add("super " + string.Join(",", u.Select(x => x.treeName)));
                m.onBlinkUpdate += (b, c) => got.Add("blink " + b.id + " " + c + " " + b.treeName);
                m.onCommunicationDataUpdate += c => got.Add("comm");
                m.onTelerailUpdate += t => got.Add("telerail");
                m.onUpcomingTrainsUpdate += t => got.Add("upcoming " + t.Count);
                return m;
            };
            MasterTransceiver master = listen(new MasterTransceiver(true));
            Blinking blink = new Blinking { id = "b1", location = new Point(4, 5) };
            // Two draws in one batch arrive as a single super update listing both tree names,
            // while a batch with one draw arrives as a plain panel update.
            master.BeginCollectPanelUpdates();
            master.Draw(new object[0], new Point(1, 1), "a", false);
            master.Draw(new object[0], new Point(2, 2), "b", false);
            master.EndCollectPanelUpdates();
            master.BeginCollectPanelUpdates();
            master.Draw(new object[0], new Point(1, 1), "c", false);
            master.EndCollectPanelUpdates();
            // Adding the same blink twice raises only one Start event, and its tree name is still
            // empty at that point.
            master.AddBlinking(blink);
            master.AddBlinking(blink);
            // A draw at the blink's location ends the blink with PanelUpdateEnd, carrying that
            // draw's tree name, in place of a panel update. The next draw there is an ordinary
            // panel update.
            master.Draw(new object[0], new Point(4, 5), "d", false);
            master.Draw(new object[0], new Point(4, 5), "e", false);
            master.AddCommunication(new Communication());
            master.SetTelerail(new CommSystemUpdate());
            master.SetUpcomingTrains(new[] { new TrainUpcoming(), new TrainUpcoming() });
            Assert.Equal(new[] { "super a,b", "panel c", "blink b1 Start ", "blink b1 PanelUpdateEnd d", "panel e", "comm", "telerail", "upcoming 2" }, got);

            got.Clear();
            // A master constructed with false raises none of these events for the same calls.
            MasterTransceiver off = listen(new MasterTransceiver(false));
            off.Draw(new object[0], new Point(1, 1), "a", false);
            off.AddBlinking(blink);
            off.AddCommunication(new Communication());
            off.SetTelerail(new CommSystemUpdate());
            off.SetUpcomingTrains(new TrainUpcoming[0]);
            Assert.Empty(got);
        }

        /// <summary>
        /// Items are grouped by their board index, the first constructor argument, and keep their
        /// insertion order within a board.
        /// </summary>
        [Fact]
        public void SlaveKeepsDispatcherItemsKnownIDsAndCrossings()
        {
            SlaveTransceiver slave = new SlaveTransceiver();
            DispatcherItem a = new DispatcherItem(1, DispatcherColumn.Left, "A", "", DateTime.Today, DateTime.Today, 0, "", false);
            DispatcherItem b = new DispatcherItem(1, DispatcherColumn.Right, "B", "", DateTime.Today, DateTime.Today, 0, "", false);
            DispatcherItem c = new DispatcherItem(2, DispatcherColumn.Left, "C", "", DateTime.Today, DateTime.Today, 0, "", false);
            // Board properties come from the DispatcherAdditional list keyed by index, here line0
            // "x" for board 1.
            slave.SetDispatcherItems(new[] { a, b, c }, new[] { new DispatcherAdditional(1, 20, 5, "x", "y") });
            Assert.Equal(new[] { "A", "B" }, slave.GetDispatcherItems(1).Select(i => i.trainID));
            Assert.Equal(new[] { "B" }, slave.GetDispatcherItems(1, DispatcherColumn.Right).Select(i => i.trainID));
            Assert.Equal(new[] { "C" }, slave.GetDispatcherItems(2, DispatcherColumn.Left).Select(i => i.trainID));
            // An index with no items gives an empty sequence rather than failing.
            Assert.Empty(slave.GetDispatcherItems(3));
            Assert.Equal("x", slave.DispatcherProps[1].line0);
            // Setting one board replaces only that board's items, leaving board 1 untouched.
            slave.SetDispatcherItems(2, new DispatcherItem[0], new DispatcherProperties());
            Assert.Empty(slave.GetDispatcherItems(2));
            Assert.Single(slave.GetDispatcherItems(1, DispatcherColumn.Left));

            // Wraps a packet in event args with a null sender so ProcessTrainIDUpdate can be fed
            // directly.
            Action<TrainIDListUpdatePacket.TrainIDListAction, string[]> ids = (action, list) =>
                slave.ProcessTrainIDUpdate(new TrainIDListUpdateEventArgs(null, new TrainIDListUpdatePacket(action, list)));
            // After Add of 1 and 2, Update with 2 and 3, and Remove of 1, the known list is
            // exactly 2 and 3.
            ids(TrainIDListUpdatePacket.TrainIDListAction.Add, new[] { "1", "2" });
            ids(TrainIDListUpdatePacket.TrainIDListAction.Update, new[] { "2", "3" });
            ids(TrainIDListUpdatePacket.TrainIDListAction.Remove, new[] { "1" });
            Assert.Equal(new[] { "2", "3" }, slave.KnownTrainIDs);

            // Crossing groups come from the first XML and box types from the second, matched by
            // group id and entry name.
            slave.SetCrossingData(
                "<Groups><Group id='X1' areaL='A' areaR='B' desc='km 12.3'/><Group id='X2' areaL='A' areaR='' desc='4.5'/><Group id='X3' areaL='' areaR='C' desc='7'/></Groups>",
                "<Boxes><Entry name='X1' type=' aki '/><Entry name='X3' type='unknown'/></Boxes>");
            // Groups keep their document order.
            Assert.Equal(new[] { "X1", "X2", "X3" }, slave.CrossingGroups.Select(g => g.Name));
            // X1 is listed under both its left area A and its right area B. The display name drops
            // a leading "km ", so "km 12.3" shows as "12.3".
            Assert.Equal(new[] { "X1 12.3", "X2 4.5" }, slave.CrossingsByStation["A"].Select(u => u.group + " " + u.displayName));
            Assert.Equal(new[] { "X1" }, slave.CrossingsByStation["B"].Select(u => u.group));
            // The type " aki " is trimmed and matched regardless of case, giving Aki. A group with
            // no box entry or with an unknown type gives Ahob, while a name with no group at all
            // gives Aki.
            Assert.Equal(new[] { CrossingType.Aki, CrossingType.Ahob, CrossingType.Ahob, CrossingType.Aki },
                new[] { "X1", "X2", "X3", "nope" }.Select(slave.CrossingGroupType).ToArray());
        }

        /// <summary>
        /// Saves two bans, appends malformed lines to the file and loads it into a fresh master.
        /// </summary>
        [Fact]
        public void BanListRoundTripsThroughAFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                MasterTransceiver master = new MasterTransceiver(true);
                master.BannedUsers.Add("troll", "10.1.2.3");
                master.BannedUsers.Add("spam", "10.4.5.6");
                master.WriteBanList(path);
                // Loading must skip the malformed lines without aborting and without creating
                // entries from them.
                File.AppendAllText(path, "broken line\n::1:\n");

                MasterTransceiver again = new MasterTransceiver(true);
                again.LoadBanList(path);
                // Loading a path that does not exist must not throw.
                again.LoadBanList(path + ".missing");
                Assert.True(again.BannedUsers.ContainsName("troll") && again.BannedUsers.ContainsName("spam"));
                Assert.True(again.BannedUsers.ContainsAddress("10.4.5.6"));
                // Names match case-sensitively and addresses exactly, so "Troll" and a
                // neighbouring address are not banned.
                Assert.False(again.BannedUsers.ContainsName("Troll") || again.BannedUsers.ContainsAddress("10.1.2.4") || again.BannedUsers.ContainsName("broken line"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TileKeepsBlockDescriptorsAndNamesThroughTheStreamAndTheGridKeepsItsTiles()
        {
            MPTile tile = new MPTile { X = 3, Y = 4, IsBlockDescriptor = true, IsRightBlockDescriptor = true, Graphic = new byte[] { 1, 2 },
                trackAName = "Ta", trackBName = "Tb", switchAName = "Wa", switchBName = "Wb", signalAName = "Sa", signalBName = "Sb",
                distantAName = "Da", distantBName = "Db", rrCrossingName = "X", ExtensionSwitch = "E" };
            using (Common.IO.StreamHelper stream = new Common.IO.StreamHelper())
            {
                tile.Write(stream);
                // The stream is rewound so Read starts at the first byte of the tile that was just
                // written.
                stream.Position = 0;
                MPTile back = MPTile.Read(stream);
                // Both block-descriptor flags, all ten names and the coordinates must survive the
                // round trip. Graphic is not compared.
                Assert.Equal(new object[] { true, true, "Ta", "Tb", "Wa", "Wb", "Sa", "Sb", "Da", "Db", "X", "E", 3, 4 },
                    new object[] { back.IsBlockDescriptor, back.IsRightBlockDescriptor, back.trackAName, back.trackBName, back.switchAName, back.switchBName,
                        back.signalAName, back.signalBName, back.distantAName, back.distantBName, back.rrCrossingName, back.ExtensionSwitch, back.X, back.Y });
            }
            // The grid's Tiles holds the content of the byte array passed as the first constructor
            // argument.
            Assert.Equal(new byte[] { 7 }, new MPTileGrid(new byte[] { 7 }, null, null, null, null, null, null).Tiles);
        }

        /// <summary>
        /// ProcessDialogKey is protected, so this subclass exposes it to simulate pressing Enter.
        /// </summary>
        private class Chat : ChatWindow
        {
            public Chat() : base(SystemIcons.Application) { }
            public void PressEnter() { ProcessDialogKey(Keys.Enter); }
        }

        [Fact]
        public void ChatWindowSendsTheTypedLineOnEnterOrSendAndShowsAddedText()
        {
            TestUtil.OnUiThread(() =>
            {
                using (Chat chat = new Chat())
                {
                    string sent = null;
                    chat.onSendMessage += text => sent = text;
                    chat.Show();
                    // Enter sends the box text trimmed and clears the box.
                    chat.sendBox.Text = "  hello  ";
                    chat.PressEnter();
                    Assert.Equal("hello", sent);
                    Assert.Equal("", chat.sendBox.Text);
                    // The Send button is found by control name and sends the same way as Enter.
                    Button send = (Button)chat.Controls["sendButton"];
                    Assert.Equal("Send", send.Text);
                    chat.sendBox.Text = "again";
                    send.PerformClick();
                    Assert.Equal("again", sent);
                    sent = null;
                    // Text of spaces only sends nothing, leaving sent null.
                    chat.sendBox.Text = "   ";
                    send.PerformClick();
                    Assert.Null(sent);

                    // An entry with a name is written as the name and a colon on its own line,
                    // then the text. A null name writes only the text.
                    chat.AddText("alice", "hi there");
                    chat.AddText(null, "bob joined");
                    Assert.Equal("alice:\nhi there\nbob joined\n", chat.Controls["receiveBox"].Text.Replace("\r\n", "\n"));
                    // Painting the added text must not fail (a failure closes the window).
                    chat.Refresh();
                    // Pumping lets the paint run, and the window must still be visible afterwards.
                    TestUtil.Pump(300);
                    Assert.True(chat.Visible);
                }
            });
        }

        /// <summary>
        /// Builds a minimal SVG template: a DYNAMIC group of text groups named TIME, WINDOW, L0 to
        /// L15, R0 to R15, BOTTOM0 and BOTTOM1, each placed by a translation matrix. The left
        /// column is at x 50 and the right at x 1000, with rows 60 units apart starting at y 200.
        /// </summary>
        private static string DispatcherTemplate()
        {
            StringBuilder svg = new StringBuilder("<svg width='900px' height='560px'><g id='DYNAMIC'>");
            Action<string, int, int> text = (id, x, y) =>
                svg.AppendFormat("<g id='{0}'><text transform='matrix(1 0 0 1 {1} {2})' font-size='40'>?</text></g>", id, x, y);
            text("TIME", 50, 100);
            text("WINDOW", 1000, 100);
            for (int i = 0; i < 16; i++)
            {
                text("L" + i, 50, 200 + i * 60);
                text("R" + i, 1000, 200 + i * 60);
            }
            text("BOTTOM0", 50, 1260);
            text("BOTTOM1", 1000, 1260);
            return svg.Append("</g></svg>").ToString();
        }

        [Fact]
        public void DispatcherScreenRendererDrawsTimeAndItemsAndClearsRowsNoLongerListed()
        {
            // The renderer is built from the template string. Scale is set to DEFAULTSCALE
            // explicitly because the factor k below is derived from the same constant.
            DispatcherScreenRenderer renderer = new DispatcherScreenRenderer(DispatcherTemplate()) { Scale = DispatcherScreenRenderer.DEFAULTSCALE };
            DispatcherItem a = new DispatcherItem(0, DispatcherColumn.Left, "IC 1", "ABC", DateTime.Today, DateTime.Today, 2, "", false);
            DispatcherItem b = new DispatcherItem(0, DispatcherColumn.Right, "RE 2", "XYZ", DateTime.Today, DateTime.Today, 0, "", false);
            // k converts template coordinates into bitmap pixels for the inked checks.
            float k = 8 * DispatcherScreenRenderer.DEFAULTSCALE;
            using (Bitmap bmp = new Bitmap(900, 560))
            {
                // Whether any pixel in the text's line, left of its template position, is lit.
                Func<int, int, bool> inked = (x, y) =>
                {
                    // Scans a strip 80 pixels wide starting at the scaled x, from 14 pixels above
                    // to 2 pixels below the scaled y.
                    for (int px = (int)(x * k); px < (int)(x * k) + 80; px++)
                        for (int py = (int)(y * k) - 14; py <= (int)(y * k) + 2; py++)
                            if (bmp.GetPixel(px, py).ToArgb() != Color.Black.ToArgb()) return true;
                    return false;
                };
                // Render draws into the given bitmap and returns it. Item a listed twice fills
                // rows L0 and L1 and b fills R0. line0 fills BOTTOM0, while the empty second line
                // leaves BOTTOM1 blank.
                Assert.Same(bmp, renderer.Render(bmp, new DateTime(2020, 1, 1, 14, 5, 0), 10, 30, new List<DispatcherItem> { a, a }, new List<DispatcherItem> { b }, "line0", ""));
                Assert.True(inked(50, 100) && inked(1000, 100), "time and window");
                Assert.True(inked(50, 200) && inked(50, 260) && inked(1000, 200), "items");
                // Rows with no item, here R1 and L2, must stay unlit.
                Assert.False(inked(1000, 260) || inked(50, 320), "empty rows");
                Assert.True(inked(50, 1260) && !inked(1000, 1260), "bottom lines");

                // A second render onto the same bitmap with fewer items must clear rows L1 and R0,
                // which were drawn before.
                renderer.Render(bmp, DateTime.Now, 10, 30, new List<DispatcherItem> { a }, new List<DispatcherItem>(), "", "");
                Assert.True(inked(50, 200) && !inked(50, 260) && !inked(1000, 200));
            }
        }

        [Fact]
        public void IPHelpFormListsIPv4AddressesAndReturnsTheChosenOneOrNothing()
        {
            TestUtil.OnUiThread(() =>
            {
                using (IPHelpForm form = new IPHelpForm(SystemIcons.Application, "http://127.0.0.1:1/ip"))
                {
                    form.Show();
                    // Controls are reached by name. The combo box lists only IPv4 addresses and
                    // includes loopback.
                    ComboBox addresses = (ComboBox)form.Controls["comboBox1"];
                    List<string> listed = addresses.Items.Cast<IPAddress>().Select(a => a.ToString()).ToList();
                    Assert.Contains("127.0.0.1", listed);
                    Assert.All(addresses.Items.Cast<IPAddress>(), a => Assert.Equal(AddressFamily.InterNetwork, a.AddressFamily));
                    Assert.Equal("Use LAN", form.Controls["lanUseButton"].Text);
                    Assert.False(form.Controls["wanUseButton"].Enabled);
                    // Choosing loopback and clicking Use LAN returns that address with
                    // DialogResult.OK.
                    addresses.SelectedIndex = listed.IndexOf("127.0.0.1");
                    ((Button)form.Controls["lanUseButton"]).PerformClick();
                    Assert.Equal("127.0.0.1", form.IPAddress);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                using (IPHelpForm form = new IPHelpForm(SystemIcons.Application, "http://127.0.0.1:1/ip"))
                {
                    form.Show();
                    ((Button)form.Controls["cancelButton"]).PerformClick();
                    // Cancel leaves IPAddress empty and sets DialogResult.Cancel.
                    Assert.Equal("", form.IPAddress);
                    Assert.Equal(DialogResult.Cancel, form.DialogResult);
                }
            });
        }

        /// <summary>
        /// A TcpListener bound to port 0 gets a free port from the system and acts as the web
        /// server for exactly one request.
        /// </summary>
        [Fact]
        public void PortalJoinControlQueriesTheURLAndAPIKeySetAfterConstruction()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                TestUtil.OnUiThread(() =>
                {
                    using (PortalJoinControl portal = new PortalJoinControl())
                    {
                        // URL and APIKey are set after construction, and Query must use these
                        // values, appending the key as a query parameter.
                        portal.URL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/servers.php";
                        portal.APIKey = "key-1";
                        portal.Query();
                        // Pending is polled until the control's request arrives.
                        Assert.True(TestUtil.PumpUntil(listener.Pending));
                        using (TcpClient request = listener.AcceptTcpClient())
                        using (StreamReader reader = new StreamReader(request.GetStream()))
                        {
                            // Only the request line is checked: a GET for the path with key=key-1,
                            // over any HTTP/1.x version.
                            Assert.StartsWith("GET /servers.php?key=key-1 HTTP/1.", reader.ReadLine());
                            // A minimal HTTP/1.0 reply whose Content-Length of 10 matches the
                            // ten-character body, with the connection closed afterwards.
                            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 10\r\nConnection: close\r\n\r\n<servers/>");
                            request.GetStream().Write(answer, 0, answer.Length);
                        }
                        // Pumping lets the control handle the reply before it is disposed.
                        TestUtil.Pump(200);
                    }
                });
            }
            finally
            {
                // Stopping the listener in finally frees the port even if the UI part fails.
                listener.Stop();
            }
        }
    }
}
