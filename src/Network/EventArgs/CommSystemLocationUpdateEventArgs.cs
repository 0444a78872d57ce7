/*
 * Carries the active and blinking identifier lists from a location update packet.
 */
using System;
using System.Collections.Generic;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class CommSystemLocationUpdateEventArgs : SpecialNetworkEventArgs
    {
        internal CommSystemLocationUpdateEventArgs(NetworkManagerConnection sender, CommSystemLocationUpdatePacket packet)
            : base(sender)
        {
            // Both lists are copied, so later changes to the packet's collections do not show up
            // here.
            this.Active = new List<string>(packet.Active);
            this.Blinking = new List<string>(packet.Blinking);
        }


        public List<string> Active { get; protected set; }
        public List<string> Blinking { get; protected set; }
    }
}
