/*
 * Carries a tick count as a single long; the constructor that takes a ping copies its Ticks
 * unchanged, while the parameterless one starts at 0, the ticks of a default DateTime.
 */
using System;
using Common.IO;

namespace Common.Network.Packets
{
    class PongPacket : INetworkPacket
    {
        internal PongPacket()
        {
            Ticks = new DateTime().Ticks;
        }

        internal PongPacket(PingPacket pingpacket)
        {
            Ticks = pingpacket.Ticks;
        }

        public long Ticks { get; protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            Ticks = stream.ReadLong();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(Ticks);
        }

        #endregion
    }
}
