/*
 * Turns a raw TCP byte stream into whole packets and back, using a 4-byte length prefix before
 * each serialized packet. On receive, each chunk is appended to a shared buffer, and every
 * complete frame is deserialized and raised through PacketReceived on the owner control's thread.
 * Any partial frame left over is moved to the front of the buffer so the next chunk can complete
 * it. An inactive receive state disposes that buffer and moves the connection to Disconnected. The
 * public byte-array Send overloads throw, so callers send packets and framing is added for them.
 */
using System;
using Common.Network.Packaging;
using Common.IO;
using System.Windows.Forms;

namespace Common.Network.Connection
{
    public class TCPPacketConnection : TCPConnection
    {
        /// <summary>
        /// Holds received bytes that have not yet been consumed. It is created on the first active
        /// chunk and set back to null on disconnect. After each packet is handled, the unread bytes
        /// are moved so they start at position 0.
        /// </summary>
        private StreamHelper shReceiveStream;

        public event EventHandler<PacketReceivedEventArgs> PacketReceived;

        public TCPPacketConnection(Control owner)
            : base(owner)
        {
        }
        public TCPPacketConnection(Control owner, int receivebuffersize)
            : base(owner, receivebuffersize)
        {
        }


        /// <summary>
        /// Hook that turns one frame body (without its length prefix) into a packet. Exceptions
        /// thrown here are caught by the receive loop and passed on in the event args.
        /// </summary>
        protected virtual INetworkPacket OnDeserializePacket(byte[] buffer)
        {
            return PacketHelper.Deserialize(buffer);
        }
        /// <summary>
        /// Called for each receive completion, with the AsyncNetworkState passed as sender; an
        /// inactive state means the connection has ended.
        /// </summary>
        protected sealed override void OnReceivingStateUpdate(object sender, System.EventArgs e)
        {
            AsyncNetworkState state = (AsyncNetworkState)sender;
            // Counted before the Active check, so bytes from the final chunk are included too.
            this.BytesReceived += state.Count;
            if (state.Active)
            {
                if (shReceiveStream == null)
                    shReceiveStream = new StreamHelper();
                // Appends at the end, then rewinds to 0 so parsing always starts at the oldest
                // unconsumed byte, including a length prefix that was read earlier but not used.
                shReceiveStream.Position = shReceiveStream.Length;
                shReceiveStream.Write(state.Buffer, 0, state.Count);
                shReceiveStream.Position = 0;

                // Four bytes are needed for the prefix. Example: 10 bytes buffered with a prefix
                // of 6 leaves 6 bytes after it, so the packet is complete.
                while (shReceiveStream.Length - shReceiveStream.Position >= 4)
                {
                    int paksize = shReceiveStream.ReadInt();
                    // A zero or negative prefix throws out of the handler instead of being
                    // skipped.
                    if (paksize > 0)
                    {
                        // Body incomplete: stop and leave the bytes in place; the next call
                        // rewinds to 0 and reads this prefix again.
                        if (paksize > shReceiveStream.Length - shReceiveStream.Position)
                            break;
                        INetworkPacket paket = null;
                        Exception error = null;
                        // A deserialization failure does not stop the loop; the exception goes
                        // into the event with a null packet.
                        try
                        {
                            byte[] buffer = new byte[paksize];
                            shReceiveStream.Read(buffer);
                            paket = this.OnDeserializePacket(buffer);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        // Position here equals 4 plus the body length, because parsing starts at 0
                        // after each compaction. For example, a 20-byte body reports 24.
                        this.RaisePacketReceivedEvent(paket, (int)shReceiveStream.Position, error);

                        // All bytes have been used, so the buffer is emptied instead of copied.
                        if (shReceiveStream.Position == shReceiveStream.Length)
                            shReceiveStream.Length = 0;
                        else
                        {
                            // Moves the remaining bytes to the front in 512-byte steps,
                            // alternating between read and write positions. Example: Length 30 and
                            // Position 24 copies 6 bytes to offset 0, sets Length to 6 and
                            // Position to 0, and the while loop then parses the next frame.
                            long readedPosition = shReceiveStream.Position;
                            long writedPosition = 0;
                            const int bufferSize = 512;
                            byte[] buffer = new byte[bufferSize];
                            while (readedPosition != shReceiveStream.Length)
                            {
                                int count = shReceiveStream.Read(buffer, 0, buffer.Length);
                                readedPosition = shReceiveStream.Position;

                                shReceiveStream.Position = writedPosition;
                                shReceiveStream.Write(buffer, 0, count);
                                writedPosition = shReceiveStream.Position;
                                shReceiveStream.Position = readedPosition;
                            }
                            shReceiveStream.Length = writedPosition;
                            shReceiveStream.Position = 0;
                        }
                    }
                    else
                        throw new Exception("Received packet size is out of range!");
                }
                // Returning here skips the teardown below, which runs only for an inactive state.
                return;
            }
            // Drops any partial frame so a later connection starts with an empty buffer.
            if (shReceiveStream != null)
            {
                shReceiveStream.Dispose();
                shReceiveStream = null;
            }
            this.ChangeState(TCPConnectionState.Disconnected);
            this.RaiseDisconnectedEvent(new ErrorEventArgs(state));
        }

        /// <summary>
        /// Hook that produces the frame body; Send adds the length prefix itself.
        /// </summary>
        protected virtual byte[] OnSerializePacket(INetworkPacket networkpacket)
        {
            return PacketHelper.Serialize(networkpacket);
        }
        /// <summary>
        /// Uses the connection's Owner as the control whose thread runs the handlers.
        /// </summary>
        protected void RaisePacketReceivedEvent(INetworkPacket packet, int size, Exception error)
        {
            this.RaisePacketReceivedEvent(this.Owner, new PacketReceivedEventArgs(error, packet, size));
        }
        /// <summary>
        /// Raises the event only when the owner is a Control whose handle exists; otherwise the
        /// event is not raised. From another thread, it re-enters itself through BeginInvoke and
        /// then waits on the wait handle, so the receive loop continues only after the UI thread
        /// has run the handlers.
        /// </summary>
        protected void RaisePacketReceivedEvent(object owner, PacketReceivedEventArgs e)
        {
            if (owner != null && owner is Control && (owner as Control).IsHandleCreated)
            {
                if ((owner as Control).InvokeRequired)
                {
                    // The method's (object, PacketReceivedEventArgs) signature matches
                    // EventHandler, so it can be marshalled as a delegate.
                    EventHandler<PacketReceivedEventArgs> d = this.RaisePacketReceivedEvent;
                    IAsyncResult ires = (owner as Control).BeginInvoke(d, new object[] { owner, e });
                    if (ires != null && !ires.IsCompleted)
                        ires.AsyncWaitHandle.WaitOne();
                }
                else
                {
                    // Copied to a local so a concurrent unsubscribe cannot null it between the
                    // check and the call.
                    EventHandler<PacketReceivedEventArgs> evt = this.PacketReceived;
                    // With no subscriber, the args go to RaiseErrorEvent instead.
                    if (evt != null)
                    {
                        try
                        {
                            evt(this, e);
                        }
                        catch (Exception ex)
                        {
                            // A handler exception is reported as a background error tagged
                            // "PacketReceived" and does not reach the receive path.
                            this.RaiseBackgroundErrorEvent(ex, "PacketReceived");
                        }
                    }
                    else
                        this.RaiseErrorEvent(e);
                }
            }
        }

        /// <summary>
        /// Frames a packet for sending. Example: a 100-byte serialized body is sent as 104 bytes,
        /// the 4-byte length first. Returns false, after raising an error event, when serialization
        /// or sending throws; a null packet throws instead.
        /// </summary>
        public virtual bool Send(INetworkPacket packet)
        {
            if (packet == null)
                throw new ArgumentNullException("packet");
            try
            {
                using (StreamHelper stream = new StreamHelper())
                {
                    byte[] buffer = this.OnSerializePacket(packet);
                    // The length comes first because the receive side reads an int prefix before
                    // the body.
                    stream.Write(buffer.Length);
                    stream.Write(buffer);
                    return base.Send(stream.ToArray());
                }
            }
            catch (Exception ex)
            {
                RaiseErrorEvent(ex);
            }
            return false;
        }

        /// <summary>
        /// Blocked so that no unframed bytes can be sent through the public API.
        /// </summary>
        public sealed override bool Send(byte[] buffer)
        {
            throw new NotSupportedException();
        }
        public sealed override bool Send(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Sends bytes to the base connection without adding a length prefix.
        /// </summary>
        protected virtual bool InternalSend(byte[] buffer)
        {
            return base.Send(buffer);
        }
    }
}
