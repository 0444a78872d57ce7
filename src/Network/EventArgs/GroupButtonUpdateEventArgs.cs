/*
 * Exposes a group button update packet through a public field.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class GroupButtonUpdateEventArgs
    : SpecialNetworkEventArgs
    {
        /// <summary>
        /// A public, writable field, so a handler can replace the packet for readers that come
        /// after it.
        /// </summary>
        public GroupButtonUpdatePacket packet;
        internal GroupButtonUpdateEventArgs(NetworkManagerConnection client, GroupButtonUpdatePacket packet)
            : base(client)
        {
            this.packet = packet;
        }
    }
}
