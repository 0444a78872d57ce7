using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments that should be used from all unknown packet events.
    /// </summary>
    public class UnknownPacketEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Carries a packet that no handler recognised. RefuseClient closes the whole connection,
        /// not just this one packet.
        /// </summary>
        internal UnknownPacketEventArgs(NetworkManagerConnection client, INetworkPacket unknownpacket) : base (client)
        {
            //Set.
            this.Packet = unknownpacket;
        }

        /// <summary>
        /// The packet that was of an unknown type.
        /// </summary>
        public INetworkPacket Packet
        {
            get;
            protected set;
        }
        /// <summary>
        /// Calling this function will close the client connection.
        /// Use this when you receive an unknown packet type and decide not to handle it.
        /// </summary>
        public void RefuseClient()
        {
            // Use the client to close the connection.
            this.Connection.Close();
        }
    }
}
