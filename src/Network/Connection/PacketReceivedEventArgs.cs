namespace Common.Network.Connection
{
    using System;

    /// <summary>
    /// Reports a received packet and its size on the wire (length prefix included).
    /// </summary>
    public class PacketReceivedEventArgs : ErrorEventArgs
    {
        internal PacketReceivedEventArgs(Exception error, INetworkPacket packet, Int32 size)
            : base(error)
        {
            this.Packet = packet;
            this.PacketSize = size;
        }

        public INetworkPacket Packet { get; private set; }

        public Int32 PacketSize { get; private set; }
    }
}
