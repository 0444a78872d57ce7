using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the written order result received.
    /// </summary>
    public class WrittenOrderResultEventArgs : NetworkEventArgs
    {
        /// <summary>
        /// Wraps the whole packet, and handlers read its fields through Data.
        /// </summary>
        internal WrittenOrderResultEventArgs(NetworkManagerConnection sender, WrittenOrderResultPacket packet) : base(sender)
        {
            // Set.
            this.Data = packet;
        }

        /// <summary>
        /// The written order result packet.
        /// </summary>
        public WrittenOrderResultPacket Data
        {
            get;
            protected set;
        }
    }
}
