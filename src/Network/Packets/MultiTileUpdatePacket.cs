/*
 * Carries an opaque byte block with an int length prefix.
 */
using Common.IO;

namespace Common.Network.Packets
{
    public class MultiTileUpdatePacket : INetworkPacket
    {
        public MultiTileUpdatePacket(byte[] data)
        {
            this.data = data;
        }

        public MultiTileUpdatePacket(StreamHelper stream)
        {
            int count = stream.ReadInt();
            // A negative length becomes zero and gives an empty data array. The array is allocated
            // at the given size and then filled by stream.Read.
            if (count < 0)
                count = 0;
            data = new byte[count];
            stream.Read(data);
        }

        public byte[] data { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            int count = stream.ReadInt();
            if (count < 0)
                count = 0;
            data = new byte[count];
            stream.Read(data);
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(data.Length);
            stream.Write(data);
        }
    }
}
