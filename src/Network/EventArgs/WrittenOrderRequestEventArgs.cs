using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the written order request received.
    /// </summary>
    public class WrittenOrderRequestEventArgs : NetworkEventArgs
    {
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public WrittenOrderRequestEventArgs(NetworkManagerConnection sender, WrittenOrderRequestPacket packet) : base(sender)
        {
            // Set.
            this.Data = packet;
        }

        /// <summary>
        /// The written order request packet.
        /// </summary>
        public WrittenOrderRequestPacket Data
        {
            // Holds the whole packet rather than copies of its fields. Unlike most arguments here,
            // the constructor is public.
            get; protected set;
        }
    }
}
