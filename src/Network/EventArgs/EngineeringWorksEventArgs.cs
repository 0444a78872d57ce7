/*
 * Holds the engineering works array from a packet; the array itself is shared with the packet, not
 * copied.
 */
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class EngineeringWorksEventArgs : SpecialNetworkEventArgs
    {
        internal EngineeringWorksEventArgs(NetworkManagerConnection sender, EngineeringWorksPacket packet)
            : base(sender)
        {
            this.EngineeringWorks = packet.EngineeringWorks;
        }


        public Engineering[] EngineeringWorks { get; protected set; }
    }
}
