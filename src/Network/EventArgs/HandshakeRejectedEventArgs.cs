/*
 * Carries the reason the server gave for rejecting a handshake.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class HandshakeRejectedEventArgs : NetworkEventArgs
    {
        internal HandshakeRejectedEventArgs(NetworkManagerConnection sender, HandshakeRejectedPacket packet)
            : base(sender)
        {
            this.Reason = packet.Reason;
        }


        public ConfirmHandshakeEventArgs.RejectReason Reason { get; protected set; }
    }
}
