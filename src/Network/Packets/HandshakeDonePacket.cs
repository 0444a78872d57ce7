/*
 * Marks the end of the handshake and carries no payload: both constructors, Serialize and
 * Deserialize leave the stream untouched.
 */
using Common.IO;

namespace Common.Network.Packets
{
    class HandshakeDonePacket : INetworkPacket
    {
        internal HandshakeDonePacket() { }

        internal HandshakeDonePacket(StreamHelper stream) { }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(IO.StreamHelper stream) { }

        void INetworkPacket.Serialize(IO.StreamHelper stream) { }

        #endregion
    }
}
