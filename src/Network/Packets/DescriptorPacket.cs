/*
 * Carries one indexed pair of strings, an ID and a Value. On the wire it is an int Index followed
 * by the ID and Value strings. The stream constructor and Deserialize both read that order and
 * Serialize writes it, so all three must change together.
 */
using System;
using Common.IO;

namespace Common.Network.Packets
{
    public class DescriptorPacket : INetworkPacket
    {
        /// <summary>
        /// Starts with index 0 and empty strings until Deserialize fills the instance from a
        /// stream.
        /// </summary>
        internal DescriptorPacket()
        {
            this.ID = String.Empty;
            this.Index = 0;
            this.Value = String.Empty;
        }
        internal DescriptorPacket(StreamHelper stream)
        {
            this.Index = stream.ReadInt();
            this.ID = stream.ReadString();
            this.Value = stream.ReadString();
        }
        public DescriptorPacket(int index, string id, string value)
        {
            this.Index = index;
            this.ID = id;
            this.Value = value;
        }

        public int Index { get; protected set; }

        public string ID { get; protected set; }

        public string Value { get; protected set; }

        void INetworkPacket.Deserialize(IO.StreamHelper stream)
        {
            this.Index = stream.ReadInt();
            this.ID = stream.ReadString();
            this.Value = stream.ReadString();
        }

        void INetworkPacket.Serialize(IO.StreamHelper stream)
        {
            stream.Write(this.Index);
            stream.Write(this.ID);
            stream.Write(this.Value);
        }
    }
}
