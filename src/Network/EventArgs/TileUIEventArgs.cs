/*
 * Exposes tile and group button lists, plus several route-related flags, from a tile UI packet.
 */
using System;
using Common.Network.Packets;
using System.Collections.Generic;

namespace Common.Network.EventArgs
{
    public class TileUIEventArgs
    : SpecialNetworkEventArgs
    {
        private TileUIPacket packet;
        internal TileUIEventArgs(NetworkManagerConnection client, TileUIPacket packet)
            : base(client)
        {
            this.packet = packet;
        }

        /// <summary>
        /// Both lists are returned as the packet's own references.
        /// </summary>
        public List<string> TileButtons { get { return packet.TileButtons; } }
        public List<string> GroupButtons { get { return packet.GroupButtons; } }
        public bool RouteReleaseActivated { get { return packet.RouteReleaseActivated; } }
        public bool RouteRevokeActivated { get { return packet.RouteRevokeActivated; } }
        public bool AllowedToCatenaryLessTrack { get { return packet.AllowedToCatenaryLessTrack; } }
        public bool ViaRouteActivated { get { return packet.ViaRouteActivated; } }
        public bool OverlapRouteReleaseActivated { get { return packet.OverlapRouteReleaseActivated; } }

    }
}
