/*
 * Carries a command object taken from a command packet.
 */
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class TelerailCommandEventArgs : SpecialNetworkEventArgs
    {
        public TelerailCommandEventArgs(NetworkManagerConnection sender, TelerailCommandPacket packet)
            : base(sender)
        {
            this.Command = packet.Command;
        }


        public CommSystemCommand Command { get; protected set; }
    }
}
