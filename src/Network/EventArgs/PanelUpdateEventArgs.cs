/*
 * Presents one panel update or a batch of them through the same properties.
 */
using System;
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class PanelUpdateEventArgs : SpecialNetworkEventArgs
    {
        private readonly PanelUpdate[] panelUpdates;

        public PanelUpdateEventArgs(NetworkManagerConnection sender, PanelUpdatePacket packet)
            : base(sender)
        {
            // A single update is wrapped in a one-element array, so PanelUpdates works the same
            // for both packet types.
            this.panelUpdates = new PanelUpdate[] { packet.PanelUpdate };
        }
        public PanelUpdateEventArgs(NetworkManagerConnection sender, SuperPanelUpdatePacket packet)
            : base(sender)
        {
            this.panelUpdates = packet.PanelUpdates;
        }

        /// <summary>
        /// True only for more than one update; a super packet that holds a single update reports
        /// false.
        /// </summary>
        public bool IsSuperPanelUpdate { get { return this.panelUpdates.Length > 1; } }
        /// <summary>
        /// The first update; an empty super packet would make this index out of range.
        /// </summary>
        public PanelUpdate PanelUpdate { get { return this.panelUpdates[0]; } }
        public PanelUpdate[] PanelUpdates { get { return this.panelUpdates; } }
    }
}
