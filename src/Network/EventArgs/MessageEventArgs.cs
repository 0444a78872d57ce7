/*
 * Carries a chat message text and its user name, copied from the packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class MessageEventArgs : SpecialNetworkEventArgs
    {
        internal MessageEventArgs(NetworkManagerConnection sender, MessagePacket packet)
            : base(sender)
        {
            this.Message = packet.Message;
            this.User = packet.User;
        }


        public string Message { get; protected set; }
        public string User { get; protected set; }
    }
}
