/*
 * Carries the client's handshake: whether compression is wanted, the application name and the
 * version. On the wire it is a bool and then two strings. The stream constructor and Deserialize
 * read that order and Serialize writes it.
 */
using System;
using Common.IO;

namespace Common.Network.Packets
{
    class HandshakeClientPacket : INetworkPacket
    {
        internal HandshakeClientPacket()
        {
            this.AppName = String.Empty;
            this.Compression = false;
            this.Version = String.Empty;
        }
        internal HandshakeClientPacket(StreamHelper stream)
        {
            // Compression is read first even though the constructor takes it last. The order of
            // the bytes, not the order of the parameters, decides what goes where.
            this.Compression = stream.ReadBool();
            this.AppName = stream.ReadString();
            this.Version = stream.ReadString();
        }
        internal HandshakeClientPacket(string appname, string version, bool compression)
        {
            this.AppName = appname;
            this.Compression = compression;
            this.Version = version;
        }

        public string AppName { get; protected set; }
        public bool Compression { get; protected set; }
        public string Version { get; protected set; }

        void INetworkPacket.Deserialize(IO.StreamHelper stream)
        {
            this.Compression = stream.ReadBool();
            this.AppName = stream.ReadString();
            this.Version = stream.ReadString();
        }

        void INetworkPacket.Serialize(IO.StreamHelper stream)
        {
            stream.Write(this.Compression);
            stream.Write(this.AppName);
            stream.Write(this.Version);
        }
    }
}
