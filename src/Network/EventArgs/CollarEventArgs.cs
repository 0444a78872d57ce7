/*
 * Passes a received CollarPacket to handlers unchanged, along with its connection.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class CollarEventArgs : SpecialNetworkEventArgs
    {
        internal CollarEventArgs(NetworkManagerConnection sender, CollarPacket packet)
            : base(sender)
        {
            this.Data = packet;
        }


        public CollarPacket Data { get; protected set; }
    }
}
