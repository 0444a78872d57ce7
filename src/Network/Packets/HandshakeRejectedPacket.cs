/*
 * Carries the reason a handshake was turned down, as one int. An instance built without a reason
 * starts as Unknown.
 */
using Common.IO;

namespace Common.Network.Packets
{
    class HandshakeRejectedPacket : INetworkPacket
    {
        internal HandshakeRejectedPacket()
        {
            this.Reason = Common.Network.EventArgs.ConfirmHandshakeEventArgs.RejectReason.Unknown;
        }

        internal HandshakeRejectedPacket(EventArgs.ConfirmHandshakeEventArgs.RejectReason reason)
        {
            this.Reason = reason;
        }

        public EventArgs.ConfirmHandshakeEventArgs.RejectReason Reason { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // The int is cast straight to RejectReason, so a number with no named member is kept
            // as that raw value.
            this.Reason = (EventArgs.ConfirmHandshakeEventArgs.RejectReason)stream.ReadInt();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write((int)this.Reason);
        }
    }
}
