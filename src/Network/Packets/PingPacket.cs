/*
 * Carries a tick count as one long, set from local DateTime.Now when the packet is created and
 * replaced by the received value on Deserialize.
 */
using System;
using Common.IO;

namespace Common.Network.Packets
{
    public class PingPacket : INetworkPacket
    {
        public PingPacket()
        {
            Ticks = DateTime.Now.Ticks;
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
