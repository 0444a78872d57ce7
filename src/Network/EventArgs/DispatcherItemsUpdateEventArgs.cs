/*
 * Carries dispatcher items, their index and their properties from a packet.
 */
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class DispatcherItemsUpdateEventArgs : SpecialNetworkEventArgs
    {
        public DispatcherItemsUpdateEventArgs(NetworkManagerConnection sender, DispatcherItemsPacket packet)
            : base(sender)
        {
            this.Index = packet.Index;
            this.Items = packet.Items;
            // The packet's Props is exposed under the name Properties.
            this.Properties = packet.Props;
        }


        public int Index { get; protected set; }
        public DispatcherItem[] Items { get; protected set; }
        public DispatcherProperties Properties { get; protected set; }
    }
}
