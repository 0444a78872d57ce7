/*
 * Carries an array of block IDs, shared with the packet rather than copied.
 */
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class VectorBlockIDEventArgs : SpecialNetworkEventArgs
    {
        internal VectorBlockIDEventArgs(NetworkManagerConnection sender, VectorBlockIDPacket packet)
            : base(sender)
        {
            this.BlockIDs = packet.BlockIDs;
        }


        public BlockVectorID[] BlockIDs { get; protected set; }
    }
}
