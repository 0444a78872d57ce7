/*
 * Exposes a tile update packet through a public field that handlers can read or replace.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class TileUpdateEventArgs
    : SpecialNetworkEventArgs
    {
        public TileUpdatePacket packet;
        internal TileUpdateEventArgs(NetworkManagerConnection client, TileUpdatePacket packet)
            : base(client)
        {
            this.packet = packet;
        }
    }
}
