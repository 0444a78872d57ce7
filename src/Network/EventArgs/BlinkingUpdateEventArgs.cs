/*
 * Gives handlers the fields of a blinking-update packet and its connection. Every property reads
 * the stored packet when it is called.
 */
using Common.Network.Packets;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    public class BlinkingUpdateEventArgs : SpecialNetworkEventArgs
    {
        private readonly BlinkingUpdatePacket buPacket;

        public BlinkingUpdateEventArgs(NetworkManagerConnection client, BlinkingUpdatePacket packet)
            : base(client)
        {
            this.buPacket = packet;
        }


        public bool Blinking { get { return buPacket.Blinking; } }
        public string Guid { get { return buPacket.Guid; } }
        public bool IsPanelUpdate { get { return buPacket.IsPanelUpdate; } }
        /// <summary>
        /// An off-state and an on-state panel update, used together with IsPanelUpdate.
        /// </summary>
        public PanelUpdate PanelUpdateOffState { get { return buPacket.PanelUpdateOff; } }
        public PanelUpdate PanelUpdateOnState { get { return buPacket.PanelUpdateOn; } }
    }
}
