/*
 * Exposes the raw byte payload of a multi-tile update packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class MultiTileUpdateEventArgs : SpecialNetworkEventArgs
    {
        MultiTileUpdatePacket packet;

         internal MultiTileUpdateEventArgs(NetworkManagerConnection sender,
            MultiTileUpdatePacket packet)
            : base(sender)
        {
            this.packet = packet;
        }

        /// <summary>
        /// Returns the packet's array itself, so writing to it changes the packet's data.
        /// </summary>
        public byte[] Data{get{return packet.data;}}
    }
}
