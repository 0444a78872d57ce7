/*
 * Holds the Guid of a clicked button, taken from the packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class ConvoButtonClickedEventArgs : SpecialNetworkEventArgs
    {
        internal ConvoButtonClickedEventArgs(NetworkManagerConnection client, ConvoButtonClickedPacket packet)
            : base(client)
        {
            this.ID = packet.ID;
        }


        public Guid ID { get; protected set; }
    }
}
