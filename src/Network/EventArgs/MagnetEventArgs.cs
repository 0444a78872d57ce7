/*
 * Exposes the magnet list from a packet; the list is the packet's own list, not a copy.
 */
using System;
using Common.Network.Packets;
using static Common.Multiplayer.MPTypes;
using System.Collections.Generic;

namespace Common.Network.EventArgs
{
    public class MagnetEventArgs : SpecialNetworkEventArgs
    {
        private MagnetPacket packet;

        internal MagnetEventArgs(NetworkManagerConnection sender, MagnetPacket packet)
            : base(sender)
        {
            this.packet = packet;
        }

        public List<MPMagnet> Magnets
        {
            get { return this.packet.Magnets; }
        }
    }
}
