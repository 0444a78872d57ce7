using System;
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class PanelUpdateEventArgs : SpecialNetworkEventArgs
    {
        private readonly PanelUpdate[] mtPanelUpdates;

        public PanelUpdateEventArgs(NetworkManagerConnection sender, PanelUpdatePacket packet)
            : base(sender)
        {
            this.mtPanelUpdates = new PanelUpdate[] { packet.PanelUpdate };
        }
        public PanelUpdateEventArgs(NetworkManagerConnection sender, SuperPanelUpdatePacket packet)
            : base(sender)
        {
            this.mtPanelUpdates = packet.PanelUpdates;
        }

        public bool IsSuperPanelUpdate { get { return this.mtPanelUpdates.Length > 1; } }
        public PanelUpdate PanelUpdate { get { return this.mtPanelUpdates[0]; } }
        public PanelUpdate[] PanelUpdates { get { return this.mtPanelUpdates; } }
    }
}
