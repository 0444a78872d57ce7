/*
 * Carries a descriptor change: an ID, an index and a new value copied from the packet.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class DescriptorUpdateEventArgs : SpecialNetworkEventArgs
    {
        internal DescriptorUpdateEventArgs(NetworkManagerConnection sender, DescriptorPacket packet)
            : base(sender)
        {
            this.ID = packet.ID;
            this.Index = packet.Index;
            this.Value = packet.Value;
        }


        public int Index { get; protected set; }
        public string ID { get; protected set; }
        public string Value { get; protected set; }
    }
}
