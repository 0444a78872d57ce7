/*
 * Wraps a packet in which a client places a descriptor string at a tile coordinate.
 */
using System.Drawing;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class ClientPlacesDescriptorEventArgs : SpecialNetworkEventArgs
    {
        private ClientPlacesDescriptorPacket packet;
        internal ClientPlacesDescriptorEventArgs(NetworkManagerConnection sender, ClientPlacesDescriptorPacket packet)
            : base(sender)
        {
            this.packet = packet;
        }
        public string Descriptor { get { return this.packet.Descriptor; } }
        /// <summary>
        /// The tile position as a Point, taken from the packet.
        /// </summary>
        public Point Tile { get { return packet.Tile; } }
    }
}
