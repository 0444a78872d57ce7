/*
 * Passes a received TelerailPacket to handlers unchanged.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class TelerailEventArgs : SpecialNetworkEventArgs
    {
        internal TelerailEventArgs(NetworkManagerConnection sender, TelerailPacket packet)
            : base(sender)
        {
            this.Data = packet;
        }


        public TelerailPacket Data { get; protected set; }
    }
}
