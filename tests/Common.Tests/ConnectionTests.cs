/*
 * Loopback integration tests for the network layer. They cover NetworkManagerServer and
 * NetworkManagerClient with their handshake, the packets they exchange and their connect and
 * disconnect events, and also the lower TCPPacketConnection with its framing and byte counters.
 * Each test runs inside TestUtil.OnUiThread with an owner control that the managers and
 * connections take. Tests never block on a socket: they pump with TestUtil.PumpUntil until a
 * condition holds and assert its result. Every test ends by closing everything and pumping a
 * little more, so callbacks still in flight finish while the owner exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common.IO;
using Common.Multiplayer;
using Common.Network;
using Common.Network.Connection;
using Common.Network.EventArgs;
using Common.Network.Packaging;
using Common.Network.Packets;
using Xunit;
using RejectReason = Common.Network.EventArgs.ConfirmHandshakeEventArgs.RejectReason;

namespace Common.Tests
{
    // NetworkManager's constructor registers the packet types in a static list; the classes that
    // build managers run one after the other.
    [CollectionDefinition("NetworkManagers")]
    public class NetworkManagersCollection { }

    /// <summary>
    /// Joining the collection keeps these tests from running in parallel with other classes that
    /// join it.
    /// </summary>
    [Collection("NetworkManagers")]
    public class ConnectionTests
    {
        /// <summary>A server on a free loopback port that accepts every user but "bad".</summary>
        private static NetworkManagerServer StartServer(Control owner, uint maxClients)
        {
            // FreePort avoids clashes between runs. MaxClients caps how many users the server
            // accepts, and the first test uses 1 to provoke MaxClientsReached.
            NetworkManagerServer server = new NetworkManagerServer(owner) { Address = "127.0.0.1", Port = TestUtil.FreePort(), AppName = "app", MaxClients = maxClients };
            // This handler settles every handshake. Tests may add further ConfirmClientHandshake
            // handlers, which see the same event after this one.
            server.ConfirmClientHandshake += (s, e) =>
            {
                if (e.Username == "bad") e.Reject(RejectReason.UserBanned);
                else e.Accept();
            };
            server.Listen();
            Assert.True(server.IsListening);
            return server;
        }

        private static NetworkManagerClient NewClient(Control owner, NetworkManagerServer server, string user)
        {
            NetworkManagerClient client = new NetworkManagerClient(owner, ClientTypes.FarUser) { IPAddress = "127.0.0.1", Port = server.Port };
            // The user name given here is the one the server matches in IsClientConnected and
            // reports in its events.
            client.HandshakeNeeded += (s, e) => e.Username = user;
            return client;
        }

        /// <summary>Connects the client and waits until both ends have finished the handshake.</summary>
        private static NetworkManagerConnection Join(NetworkManagerServer server, NetworkManagerClient client, string user)
        {
            NetworkManagerConnection connection = null;
            bool done = false;
            client.HandshakeDone += (s, e) => done = true;
            client.Connect();
            // The two ends finish the handshake at different moments, so the wait needs both the
            // client's HandshakeDone and the server finding the user. The server's connection
            // comes back through the ref argument.
            Assert.True(TestUtil.PumpUntil(() => done && server.IsClientConnected(user, ref connection)), user + " did not join");
            return connection;
        }

        private static RejectReason? Rejected(NetworkManagerClient client)
        {
            RejectReason? reason = null;
            client.HandshakeRejected += (s, e) => reason = e.Reason;
            client.Connect();
            // The PumpUntil result is ignored on purpose. A client that is never rejected returns
            // null, and the caller's Assert.Equal then fails.
            TestUtil.PumpUntil(() => reason != null);
            return reason;
        }

        /// <summary>
        /// Closes the managers and pumps until they are idle: a socket callback waits for the owner
        /// to run its event, and would wait for ever once the owner is gone.
        /// </summary>
        private static void CloseAll(NetworkManagerServer server, params NetworkManagerClient[] clients)
        {
            foreach (NetworkManagerClient client in clients) client.Close();
            server.CloseAll();
            // The clients close first, then the server drops its side. The wait lasts until no
            // manager reports IsActive.
            Assert.True(TestUtil.PumpUntil(() => !server.IsActive && clients.All(c => !c.IsActive)));
            // A short extra pump lets callbacks that were already queued run while the owner is
            // still alive.
            TestUtil.Pump(100);
        }

        [Fact]
        public void ServerAcceptsHandshakeAndRejectsBeyondMaxClientsOrWhenRefused()
        {
            TestUtil.OnUiThread(owner =>
            {
                using (NetworkManagerServer server = StartServer(owner, 1))
                using (NetworkManagerClient alice = NewClient(owner, server, "alice"))
                using (NetworkManagerClient bob = NewClient(owner, server, "bob"))
                using (NetworkManagerClient bad = NewClient(owner, server, "bad"))
                {
                    // seen records the order of the handshake events across both ends.
                    List<string> seen = new List<string>();
                    alice.HandshakeNeeded += (s, e) => seen.Add("needed " + e.ServerAppName);
                    server.ConfirmClientHandshake += (s, e) => seen.Add("confirm " + e.Username + " " + e.ClientTyp);
                    alice.HandshakeDone += (s, e) => seen.Add("done");
                    server.ClientHandshakeDone += (s, e) => seen.Add("client done " + e.Username);
                    alice.Connect();
                    Assert.True(TestUtil.PumpUntil(() => seen.Count == 4), string.Join(", ", seen));
                    // In order: the client is asked for its name and sees the server's AppName
                    // "app", the server confirms with the user and client type, the client's done
                    // event fires, then the server's.
                    Assert.Equal(new[] { "needed app", "confirm alice FarUser", "done", "client done alice" }, seen);
                    Assert.Equal("alice", server.Clients.Single().Username);

                    // With MaxClients 1 and alice connected, bob is refused for capacity. After
                    // the cap is raised to 2 there is room, so bad's refusal comes from the
                    // handler's UserBanned.
                    Assert.Equal(RejectReason.MaxClientsReached, Rejected(bob));
                    server.MaxClients = 2;
                    Assert.Equal(RejectReason.UserBanned, Rejected(bad));
                    // Neither refused client was added to Clients.
                    Assert.Equal("alice", server.Clients.Single().Username);
                    // bob and bad never joined but are closed as well, so none of their sockets
                    // outlives the owner.
                    CloseAll(server, alice, bob, bad);
                }
            });
        }

        [Fact]
        public void PacketsTravelBothWaysAfterHandshake()
        {
            TestUtil.OnUiThread(owner =>
            {
                using (NetworkManagerServer server = StartServer(owner, 3))
                using (NetworkManagerClient a = NewClient(owner, server, "a"))
                using (NetworkManagerClient b = NewClient(owner, server, "b"))
                {
                    // toA is the server-side connection for a, which SendTo needs to address a
                    // alone.
                    NetworkManagerConnection toA = Join(server, a, "a");
                    Join(server, b, "b");
                    List<string> got = new List<string>();
                    server.Message += (s, e) => got.Add("server: " + e.User + " " + e.Message);
                    server.TelerailCommand += (s, e) => got.Add("server: telerail " + e.Command.Pressed + " from " + e.Username);
                    server.TrainChosen += (s, e) => got.Add("server: chosen " + e.ButtonID + " " + e.Guid);
                    a.Message += (s, e) => got.Add("a: " + e.User + " " + e.Message);
                    a.Ping += (s, e) => got.Add("a: pong");
                    a.SimTime += (s, e) => got.Add("a: simtime " + e.SimTime.ToString("yyyy-MM-dd HH:mm") + " x" + e.SpeedMultiplier + " " + e.Paused);
                    a.TrainsCurrent += (s, e) => got.Add("a: trains " + e.TrainsCurrent.Single().trainID);
                    b.TrainsCurrent += (s, e) => got.Add("b: trains " + e.TrainsCurrent.Single().trainID);

                    // These four go from a to the server. a's Ping event fires once the ping has
                    // gone round.
                    a.Send(new MessagePacket("a", "hi"));
                    a.Send(new PingPacket());
                    a.Send(new TelerailCommandPacket(new MPTypes.CommSystemCommand(MPTypes.CommElements.Phone)));
                    a.Send(new TrainChosenPacket("button1", "guid1"));
                    server.SendTo(toA, new MessagePacket("host", "hello"));
                    server.SendTo(toA, new SimTimePacket(new DateTime(2021, 3, 4, 5, 6, 0), 2.5, true));
                    // SendToAll reaches both clients, so the trains line is expected once from a
                    // and once from b.
                    server.SendToAll(new TrainsCurrentPacket(new List<MPTypes.TrainCurrent> { new MPTypes.TrainCurrent("IC 1", "IC", "X", "NBD", "Y", "Z", 3, true) }));

                    // The two directions and two clients deliver in no fixed order, so the
                    // expected lines are listed in ordinal order and got is sorted the same way.
                    string[] expected =
                    {
                        "a: host hello", "a: pong", "a: simtime 2021-03-04 05:06 x2.5 True", "a: trains IC 1", "b: trains IC 1",
                        "server: a hi", "server: chosen button1 guid1", "server: telerail Phone from a",
                    };
                    // The 200 ms pump after reaching the count lets any extra or duplicated event
                    // land in got and break the equality.
                    Assert.True(TestUtil.PumpUntil(() => got.Count >= expected.Length), string.Join(", ", got));
                    TestUtil.Pump(200);
                    Assert.Equal(expected, got.OrderBy(x => x, StringComparer.Ordinal));
                    CloseAll(server, a, b);
                }
            });
        }

        [Fact]
        public void ClientConnectsByHostNameOrAddressAndReportsFailureAndDisconnects()
        {
            TestUtil.OnUiThread(owner =>
            {
                using (NetworkManagerServer server = StartServer(owner, 3))
                using (NetworkManagerClient byName = NewClient(owner, server, "n"))
                using (NetworkManagerClient byAddress = NewClient(owner, server, "i"))
                using (NetworkManagerClient nowhere = new NetworkManagerClient(owner, ClientTypes.FarUser) { IPAddress = "127.0.0.1", Port = TestUtil.FreePort() })
                {
                    List<string> got = new List<string>();
                    server.ClientDisconnected += (s, e) => got.Add("server lost " + e.ClientName);
                    byName.Disconnected += (s, e) => got.Add("n disconnected");
                    byAddress.Disconnected += (s, e) => got.Add("i disconnected");
                    nowhere.ConnectingFailed += (s, e) => got.Add("connecting failed");

                    // A host name goes into Address, and the assertion after Join checks that
                    // IPAddress was filled in with the loopback address.
                    byName.Address = "localhost";
                    Join(server, byName, "n");
                    Assert.Equal("127.0.0.1", byName.IPAddress);
                    Join(server, byAddress, "i");

                    nowhere.Connect();
                    Assert.True(TestUtil.PumpUntil(() => got.Contains("connecting failed")));

                    // A close on the client side raises the client's Disconnected and the server's
                    // ClientDisconnected with the user's name.
                    byName.Close();
                    Assert.True(TestUtil.PumpUntil(() => got.Contains("n disconnected") && got.Contains("server lost n")), string.Join(", ", got));
                    // Closing from the server side disconnects the remaining client i.
                    server.CloseAll();
                    Assert.True(TestUtil.PumpUntil(() => got.Contains("i disconnected") && got.Contains("server lost i")), string.Join(", ", got));
                    // Afterwards the server lists no clients, and i's manager is no longer active.
                    Assert.Empty(server.Clients);
                    Assert.False(byAddress.IsActive);
                    CloseAll(server, byName, byAddress, nowhere);
                }
            });
        }

        [Fact]
        public void PacketConnectionsCarryPacketsAndCountBytes()
        {
            // No NetworkManager is built here, so the packet types are registered directly for
            // serialization.
            PacketHelper.RegisterPacketTypes(typeof(MessagePacket).Assembly);
            TestUtil.OnUiThread(owner =>
            {
                int port = TestUtil.FreePort();
                // listener only accepts sockets. server starts unconnected and takes over one
                // accepted socket. client connects to the listener's port.
                using (TCPPacketConnection listener = new TCPPacketConnection(owner) { Address = "127.0.0.1", Port = port })
                using (TCPPacketConnection server = new TCPPacketConnection(owner))
                using (TCPPacketConnection client = new TCPPacketConnection(owner) { Address = "127.0.0.1", Port = port })
                {
                    List<PacketReceivedEventArgs> atServer = new List<PacketReceivedEventArgs>(), atClient = new List<PacketReceivedEventArgs>();
                    bool connected = false;
                    // Only while server is still closed does the handler hand it the socket, so
                    // later sockets are taken by no handler.
                    listener.Accepting += (s, e) => { if (e.CanAccept && server.IsClosed) server.Accept(e.Accept()); };
                    server.PacketReceived += (s, e) => atServer.Add(e);
                    client.PacketReceived += (s, e) => atClient.Add(e);
                    client.Connected += (s, e) => connected = !e.HasError;

                    Assert.True(listener.Listen());
                    Assert.True(client.Connect());
                    Assert.True(TestUtil.PumpUntil(() => connected && server.IsConnected));

                    // A packet bigger than the receive buffer, then two small ones sent at once.
                    string big = new string('x', 10000);
                    Assert.True(client.Send(new MessagePacket("c", big)));
                    Assert.True(client.Send(new MessagePacket("c", "one")));
                    Assert.True(client.Send(new MessagePacket("c", "two")));
                    Assert.True(server.Send(new MessagePacket("s", "back")));
                    // The check on server.BytesSent waits until the server's own send has been
                    // counted before the counters are compared.
                    Assert.True(TestUtil.PumpUntil(() => atServer.Count == 3 && atClient.Count == 1 && server.BytesSent > 0));
                    // The extra pump gives duplicated or late packets a chance to show up in the
                    // lists.
                    TestUtil.Pump(200);

                    Assert.Equal(new[] { big, "one", "two" }, atServer.Select(e => ((MessagePacket)e.Packet).Message));
                    Assert.Equal("back", ((MessagePacket)atClient[0].Packet).Message);
                    Assert.True(atServer.All(e => !e.HasError));
                    // The per-packet sizes add up to the client's BytesSent, and in each direction
                    // the bytes one end sent equal what the other end received.
                    Assert.Equal(client.BytesSent, atServer.Sum(e => (long)e.PacketSize));
                    Assert.Equal(client.BytesSent, server.BytesReceived);
                    Assert.Equal(server.BytesSent, client.BytesReceived);

                    // A frame cut short and an intact packet in one send: only the cut one has the error.
                    byte[] good = PacketHelper.Serialize(new MessagePacket("c", "after"));
                    using (StreamHelper frames = new StreamHelper())
                    {
                        // The first frame announces and carries good.Length - 1 bytes, so its
                        // packet lacks its last byte. The second frame is whole and follows
                        // directly.
                        frames.Write(good.Length - 1);
                        frames.Write(good.Take(good.Length - 1).ToArray());
                        frames.Write(good.Length);
                        frames.Write(good);
                        // InternalSend is non-public and is reached by reflection to put these raw
                        // frames on the wire in one send.
                        typeof(TCPPacketConnection).GetMethod("InternalSend", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, new object[] { frames.ToArray() });
                    }
                    Assert.True(TestUtil.PumpUntil(() => atServer.Count == 5));
                    // Indices 3 and 4 follow the three earlier packets. The broken packet is
                    // reported with HasError, and the next one still parses.
                    Assert.True(atServer[3].HasError);
                    Assert.False(atServer[4].HasError);
                    Assert.Equal("after", ((MessagePacket)atServer[4].Packet).Message);

                    // A socket that no Accepting handler takes is closed.
                    using (TCPPacketConnection extra = new TCPPacketConnection(owner) { Address = "127.0.0.1", Port = port })
                    {
                        bool dropped = false;
                        extra.Disconnected += (s, e) => dropped = true;
                        extra.Connect();
                        // server is no longer closed, so the Accepting handler leaves this socket
                        // alone and extra sees Disconnected.
                        Assert.True(TestUtil.PumpUntil(() => dropped));
                    }
                    foreach (TCPPacketConnection c in new[] { client, server, listener }) c.Close();
                    Assert.True(TestUtil.PumpUntil(() => client.IsClosed && server.IsClosed && listener.IsClosed));
                    // A last pump lets pending socket callbacks finish before the owner is
                    // disposed.
                    TestUtil.Pump(100);
                }
            });
        }
    }
}
