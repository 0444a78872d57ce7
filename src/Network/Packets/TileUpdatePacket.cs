/*
 * Carries the raw bytes for one tile at grid position X, Y. On the wire it is the two int
 * coordinates, an int byte count, and then the bytes. The stream constructor and Deserialize share
 * the read sequence, including the bounds check on the length.
 */
using System.IO;
using Common.IO;

namespace Common.Network.Packets
{
    public class TileUpdatePacket : INetworkPacket
    {
        public int X { get; set; }
        public int Y { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// The byte array is stored as passed, not copied.
        /// </summary>
        public TileUpdatePacket(int X, int Y, byte[] data)
        {
            this.X = X;
            this.Y = Y;
            this.Data = data;
        }

        public TileUpdatePacket(StreamHelper stream)
        {
            X = stream.ReadInt();
            Y = stream.ReadInt();
            int count = stream.ReadInt();
            // A negative length becomes zero, giving an empty Data array. For example, -4 reads no
            // bytes.
            if (count < 0)
                count = 0;
            // A length past the packet's end is not allocated.
            if (count > stream.Length - stream.Position)
                throw new IOException("Can't read enough bytes!");
            Data = new byte[count];
            stream.Read(Data);
        }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            X = stream.ReadInt();
            Y = stream.ReadInt();
            int count = stream.ReadInt();
            if (count < 0)
                count = 0;
            // A length past the packet's end is not allocated.
            if (count > stream.Length - stream.Position)
                throw new IOException("Can't read enough bytes!");
            Data = new byte[count];
            stream.Read(Data);
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(X);
            stream.Write(Y);
            // The length is written before the bytes so the reader can size Data and compare it
            // against the bytes remaining.
            stream.Write(Data.Length);
            stream.Write(Data);
        }
    }
}
