/*
 * Copies the command string out of a location command packet when the args are created.
 */
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class CommSystemLocationCommandEventArgs : SpecialNetworkEventArgs
    {
        internal CommSystemLocationCommandEventArgs(NetworkManagerConnection sender, CommSystemLocationCommandPacket packet)
            : base(sender)
        {
            this.Command = packet.Command;
        }


        public string Command { get; protected set; }
    }
}
