/*
 * Tests the socket wrappers over loopback: the plain IxrefenSocket and its network-manager
 * subclass, the broadcast binary-formatted and command-formatted sockets, and ImageTransmitter.
 * Each test starts a listening wrapper whose OnSessionAvailable hands the accepted Socket to a
 * second wrapper through Accept, then connects a client and watches events. The plain sockets
 * raise events on other threads, so those tests collect results in concurrent queues and poll with
 * WaitUntil. The broadcast sockets are built with the shared owner control, so those tests run on
 * the UI thread and poll with PumpUntil. The aliases keep apart the two IxrefenSocketState enums,
 * with BState for the broadcast one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Common.Debug;
using Common.Network;
using Common.Network.Broadcast;
using Common.Network.Sockets;
using Xunit;
using IxrefenSocket = Common.Network.Sockets.IxrefenSocket;
using IxrefenSocketState = Common.Network.Sockets.IxrefenSocketState;
using BState = Common.Network.Broadcast.IxrefenSocketState;

namespace Common.Tests
{
    public class SocketTests
    {
        [Fact]
        public void SocketsFramedBuffersArriveWholeAndCloseIsReported()
        {
            int port = TestUtil.FreePort();
            var errors = new ConcurrentQueue<Exception>();
            var received = new ConcurrentQueue<byte[]>();
            var changes = new ConcurrentQueue<string>();
            // A blocking queue lets Take wait for OnSessionClosed, which fires on another thread.
            var closed = new BlockingQueue<bool>();
            var atClient = new ConcurrentQueue<byte[]>();
            // Keeps the raw accepted Socket so the test can shut down its send side later.
            Socket accepted = null;
            using (var listener = new IxrefenSocket())
            using (var server = new IxrefenSocket())
            using (var client = new IxrefenNetworkManagerSocket())
            {
                // The network-manager socket fits in the IxrefenSocket array, so all three get the
                // same error recorder. The check after the first close accepts only
                // ObjectDisposedException.
                foreach (IxrefenSocket s in new[] { listener, server, client })
                    s.OnError += (o, e) => errors.Enqueue(e.Exception);
                // The assignment inside the call both stores the raw Socket and hands it to the
                // server wrapper.
                listener.OnSessionAvailable += (o, e) => server.Accept(accepted = e.Socket);
                // Receive returns one whole framed buffer per call, or null when none is complete.
                // The loop therefore drains every finished message on each event, however the
                // bytes were split.
                server.OnDataReceived += (o, e) =>
                {
                    byte[] b;
                    while ((b = server.Receive()) != null) received.Enqueue(b);
                };
                // IsError false means the peer closed in an orderly way.
                server.OnSessionClosed += (o, e) => closed.Add(e.IsError);
                client.OnDataReceived += (o, e) =>
                {
                    byte[] b;
                    while ((b = client.Receive()) != null) atClient.Enqueue(b);
                };
                // Records each transition as "Old>New" so the asserts can test with Contains.
                client.OnStateChanged += (o, e) => changes.Enqueue(e.OldState + ">" + e.NewState);

                listener.Listen("127.0.0.1", port);
                Assert.Equal(IxrefenSocketState.Listening, listener.State);
                client.Connect("127.0.0.1", port);
                Assert.True(TestUtil.WaitUntil(() => client.IsConnected && server.IsConnected));

                // The bytes cycle through 0..255, so misordered or lost chunks would fail the
                // equality check below.
                byte[] big = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
                Assert.True(client.Send(big));
                client.Send(new byte[] { 1, 2, 3 });
                client.Send(new byte[] { 9 });
                Assert.True(TestUtil.WaitUntil(() => received.Count == 3));
                // Sorting by length, 1, 3 and 10000, makes the checks independent of the order the
                // messages arrive in.
                var got = received.OrderBy(b => b.Length).ToList();
                Assert.Equal(new byte[] { 9 }, got[0]);
                Assert.Equal(new byte[] { 1, 2, 3 }, got[1]);
                Assert.Equal(big, got[2]);

                client.Close();
                // Take blocks for up to 10 seconds, so a missing close report fails with a
                // TimeoutException rather than hanging.
                Assert.False(closed.Take());
                Assert.True(TestUtil.WaitUntil(() => client.State == IxrefenSocketState.Closed && server.State == IxrefenSocketState.Closed));
                Assert.True(TestUtil.WaitUntil(() => changes.Contains("Connected>Closed")));
                Assert.Contains("Connecting>Connected", changes);
                Assert.DoesNotContain(errors, e => !(e is ObjectDisposedException));

                // After a send that failed, a socket that connects again sends again.
                client.Connect("127.0.0.1", port);
                Assert.True(TestUtil.WaitUntil(() => client.IsConnected && server.IsConnected));
                int errorCount = errors.Count;
                // Shutting down the send side of the server's raw socket makes the next
                // server.Send fail. The snapshot of errorCount lets the wait detect the new
                // OnError.
                accepted.Shutdown(SocketShutdown.Send);
                server.Send(new byte[] { 7 }, 0, 1);
                Assert.True(TestUtil.WaitUntil(() => errors.Count > errorCount));
                // The server wrapper is closed after its failed send and then accepts the
                // reconnect again through the same OnSessionAvailable handler.
                server.Close();
                Assert.True(TestUtil.WaitUntil(() => client.State == IxrefenSocketState.Closed && server.State == IxrefenSocketState.Closed));
                client.Connect("127.0.0.1", port);
                Assert.True(TestUtil.WaitUntil(() => client.IsConnected && server.IsConnected));
                // Checks that the earlier failure leaves no state that blocks sends on the new
                // session.
                Assert.True(server.Send(new byte[] { 1, 2, 3 }, 0, 3), "Send after connecting again");
                Assert.True(TestUtil.WaitUntil(() => atClient.Count == 1));
                Assert.Equal(new byte[] { 1, 2, 3 }, atClient.Single());

                for (int i = 1; i <= 12; i++) client.AddPing(TimeSpan.FromMilliseconds(i * 10));
                // The last ten (30..120 ms) are kept: (0.001 + 750) / 10 ms.
                Assert.Equal(75.0, client.GetAveragePing().TotalMilliseconds, 2);
            }
        }

        [Fact]
        public void SocketsFailuresLeaveNoHangNorStuckState()
        {
            // Sockets are disposed only after their checks: Dispose waits for Closed.
            int port = TestUtil.FreePort();
            // These are not in using blocks, so the test controls the order of Dispose, which
            // waits for Closed.
            var listener = new IxrefenSocket();
            var server = new IxrefenSocket();
            // gate holds the server's close handler open; closing signals that the handler has
            // started.
            var gate = new System.Threading.ManualResetEventSlim();
            var closing = new System.Threading.ManualResetEventSlim();
            var seen = new ConcurrentQueue<IxrefenSocketState>();
            listener.OnSessionAvailable += (o, e) => server.Accept(e.Socket);
            // While the handler waits on gate, the server is in the middle of reporting its close,
            // which is the window the send below runs in.
            server.OnSessionClosed += (o, e) => { closing.Set(); gate.Wait(10000); };
            // Records the state the server reports at each error. Exactly one error is expected
            // later.
            server.OnError += (o, e) => seen.Enqueue(server.State);
            listener.Listen("127.0.0.1", port);

            // A second Listen on the same port throws without an OnError handler and is Closed again.
            var second = new IxrefenSocket();
            Assert.ThrowsAny<SocketException>(() => second.Listen("127.0.0.1", port));
            // Because Dispose waits for Closed, this assert also guards the Dispose just below
            // from hanging.
            Assert.Equal(IxrefenSocketState.Closed, second.State);
            second.Dispose();

            // Dispose while the host name resolves neither throws nor waits for the connect.
            var resolving = new IxrefenSocket();
            // A host name rather than an address sends the connect through name resolution, and
            // Dispose comes straight after it.
            resolving.Connect("localhost", port);
            resolving.Dispose();

            // A send failing while the close is still reported: the error handler reads State.
            var client = new IxrefenSocket();
            // An empty handler makes failures arrive through OnError; without one, a failed Listen
            // was seen to throw above.
            client.OnError += (o, e) => { };
            client.Connect("127.0.0.1", port);
            Assert.True(TestUtil.WaitUntil(() => client.IsConnected && server.IsConnected));
            server.Close();
            // Confirms the close handler has been entered and is now blocked on gate.
            Assert.True(closing.Wait(10000));
            // Runs Send on another thread, so a deadlock with the blocked close handler shows up
            // as a failed assert after 10 seconds rather than a hung test.
            var send = System.Threading.Tasks.Task.Run(() => server.Send(new byte[] { 1 }, 0, 1));
            Assert.True(send.Wait(10000), "Send returns");
            Assert.False(send.Result);
            // A single error was raised, and State still read Connected while the close was being
            // reported.
            Assert.Equal(IxrefenSocketState.Connected, seen.Single());
            // Releases the close handler, so each Dispose below can reach Closed.
            gate.Set();
            foreach (var s in new[] { client, server, listener }) s.Dispose();
        }

        [Fact]
        public void ImageTransmitterSendsImageAndKillToBinaryFormattedSocket()
        {
            TestUtil.OnUiThread(owner =>
            {
                int port = TestUtil.FreePort();
                var got = new List<object>();
                // Both wrappers are tied to the owner control on the UI thread. The empty OnError
                // handlers keep errors from being thrown.
                var listener = new IxrefenBinaryFormattedSocket(owner);
                var server = new IxrefenBinaryFormattedSocket(owner);
                foreach (var s in new[] { listener, server })
                    s.OnError += (o, e) => { };
                // Only sessions that carry a Socket are accepted.
                listener.OnSessionAvailable += (o, e) => { if (e.IsSocket) server.Accept(e.Socket); };
                // ReceiveSerialized returns one deserialized object per call until none is left.
                server.OnDataReceived += (o, e) =>
                {
                    object x;
                    while ((x = server.ReceiveSerialized()) != null) got.Add(x);
                };
                listener.Listen("127.0.0.1", port);

                var log = new DebugConsole();
                // The transmitter writes its state changes and connect attempts into log, and the
                // asserts below read them as text.
                var tx = new ImageTransmitter(owner, "127.0.0.1", port, log);
                tx.Kill("early"); // fails: not connected yet
                tx.Connect();
                Assert.True(TestUtil.PumpUntil(() => tx.Connected && server.IsConnected));

                // Two pixels are set so the comparison can tell the image from a blank one. copy
                // is made before Send because a sent Image is disposed.
                Bitmap bmp = new Bitmap(4, 3);
                bmp.SetPixel(0, 0, Color.Red);
                bmp.SetPixel(3, 2, Color.FromArgb(255, 10, 20, 30));
                Bitmap copy = new Bitmap(bmp);
                // The Tag travels with the image as its name.
                bmp.Tag = "cam1";
                tx.Send(bmp);
                tx.Kill("cam1");
                Assert.True(TestUtil.PumpUntil(() => got.Count == 2), "got " + got.Count);

                // The image arrives as an object array holding the tag first and the Bitmap
                // second, and the Kill arrives as the bare name string.
                object[] data = Assert.IsType<object[]>(got[0]);
                Assert.Equal("cam1", data[0]);
                Bitmap arrived = Assert.IsType<Bitmap>(data[1]);
                Assert.Equal(copy.Size, arrived.Size);
                // Compares every pixel as ARGB, so a change in any channel fails.
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 3; y++)
                        Assert.Equal(copy.GetPixel(x, y).ToArgb(), arrived.GetPixel(x, y).ToArgb());
                Assert.Equal("cam1", got[1]);
                Assert.Contains("was Connecting and is now Connected", log.ToString());
                Assert.Contains("Connect to 127.0.0.1:" + port + ".", log.ToString());

                Bitmap back = new Bitmap(2, 2);
                Assert.True(server.SendSerialized(back));
                Assert.Throws<ArgumentException>(() => back.Width); // a sent Image is disposed

                tx.Close();
                listener.Close();
                Assert.True(TestUtil.PumpUntil(() => !tx.Connected && server.State == BState.Closed && listener.State == BState.Closed));

                var nowhere = new DebugConsole();
                // Nothing listens on the fresh port, so the connect ends with the log line for
                // Connecting to Closed.
                var tx2 = new ImageTransmitter(owner, "127.0.0.1", TestUtil.FreePort(), nowhere);
                tx2.Connect();
                Assert.True(TestUtil.PumpUntil(() => nowhere.ToString().Contains("was Connecting and is now Closed")), nowhere.ToString());
                Assert.False(tx2.Connected);
                // The .invalid suffix never resolves, so this attempt fails during name resolution
                // instead.
                tx2.TargetAddress = "no-such-host.invalid";
                tx2.Connect();
                Assert.True(TestUtil.PumpUntil(() => nowhere.ToString().Contains("was DNSResolving and is now Closed")), nowhere.ToString());
                // Gives pending callbacks time to run before the shared UI thread moves on to the
                // next test.
                TestUtil.Pump(200);
            });
        }

        [Fact]
        public void BinaryFormattedSocketRefusesOtherTypesAndANegativeLengthClosesTheSession()
        {
            TestUtil.OnUiThread(owner =>
            {
                int port = TestUtil.FreePort();
                var got = new List<object>();
                var errors = new List<Exception>();
                var listener = new IxrefenBinaryFormattedSocket(owner);
                var server = new IxrefenBinaryFormattedSocket(owner);
                var client = new IxrefenBinaryFormattedSocket(owner);
                foreach (var s in new[] { listener, server, client })
                    s.OnError += (o, e) => errors.Add(e.Exception);
                listener.OnSessionAvailable += (o, e) => { if (e.IsSocket) server.Accept(e.Socket); };
                server.OnDataReceived += (o, e) =>
                {
                    object x;
                    while ((x = server.ReceiveSerialized()) != null) got.Add(x);
                };
                listener.Listen("127.0.0.1", port);
                client.Connect("127.0.0.1", port);
                Assert.True(TestUtil.PumpUntil(() => client.IsConnected && server.IsConnected));

                // A type the messages don't carry is not read; the next message still is.
                Assert.True(client.SendSerialized(new System.Collections.ArrayList { 1 }));
                // The refused type is reported through OnError as a SerializationException rather
                // than delivered as an object.
                Assert.True(TestUtil.PumpUntil(() => errors.Any(e => e is System.Runtime.Serialization.SerializationException)));
                Assert.True(client.SendSerialized("after"));
                Assert.True(TestUtil.PumpUntil(() => got.Count > 0));
                // Only "after" arrived, so the stream stayed aligned on message boundaries after
                // the refused one.
                Assert.Equal(new object[] { "after" }, got);

                // A length header with the high bit set closes the session.
                client.Close();
                Assert.True(TestUtil.PumpUntil(() => server.State == BState.Closed));
                // The raw client goes through the listener, whose handler hands it to the same
                // server wrapper again.
                using (TcpClient raw = new TcpClient("127.0.0.1", port))
                {
                    Assert.True(TestUtil.PumpUntil(() => server.IsConnected));
                    raw.GetStream().Write(new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 1 }, 0, 9);
                    // The server closes the session instead of waiting for a body of that length.
                    Assert.True(TestUtil.PumpUntil(() => server.State == BState.Closed));
                }
                listener.Close();
                Assert.True(TestUtil.PumpUntil(() => listener.State == BState.Closed));
                TestUtil.Pump(200);
            });
        }

        [Fact]
        public void CommandFormattedSocketDeliversCommands()
        {
            TestUtil.OnUiThread(owner =>
            {
                int port = TestUtil.FreePort();
                var got = new List<IxrefenCommandEventArgs>();
                var listener = new IxrefenCommandFormattedSocket(owner);
                var server = new IxrefenCommandFormattedSocket(owner);
                var client = new IxrefenCommandFormattedSocket(owner);
                var all = new[] { listener, server, client };
                foreach (var s in all)
                    s.OnError += (o, e) => { };
                listener.OnSessionAvailable += (o, e) => { if (e.IsSocket) server.Accept(e.Socket); };
                // Each event carries one command's name and its byte buffer.
                server.OnCommandReceived += (o, e) => got.Add(e);
                listener.Listen("127.0.0.1", port);
                client.Connect("127.0.0.1", port);
                // Not pumped yet, so the server accepts only after all three are sent: they
                // arrive together in one read.
                Assert.True(TestUtil.WaitUntil(() => client.IsConnected));
                Assert.True(client.SendCmd("HELLO", new byte[] { 1, 2, 3 }));
                client.SendCmd("ONE", new byte[] { 4 });
                client.SendCmd("TWO", new byte[] { 5, 6 });
                // The UI thread sleeps without pumping, so all three sends reach the server side
                // before its accept runs.
                System.Threading.Thread.Sleep(200);
                Assert.True(TestUtil.PumpUntil(() => got.Count == 3), "got " + got.Count);
                // The three commands split out of a single read come out in send order.
                Assert.Equal(new[] { "HELLO", "ONE", "TWO" }, got.Select(c => c.Command));
                Assert.Equal(new byte[] { 1, 2, 3 }, got[0].Buffer);
                Assert.Equal(new byte[] { 4 }, got[1].Buffer);
                Assert.Equal(new byte[] { 5, 6 }, got[2].Buffer);

                client.Close();
                listener.Close();
                // Closing the client and the listener must bring all three wrappers, including the
                // server, to Closed.
                Assert.True(TestUtil.PumpUntil(() => all.All(s => s.State == BState.Closed)));
                TestUtil.Pump(200);
            });
        }
    }
}
