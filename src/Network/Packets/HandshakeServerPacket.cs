/*
 * Carries the server-side view of a handshake: the client type and the application name, password,
 * user name and version. On the wire it is an int client type followed by four strings. The public
 * constructor copies the strings from a HandshakeEventArgs. Serialize and Deserialize share the
 * field order.
 */
using Common.IO;

namespace Common.Network.Packets
{
    class HandshakeServerPacket : INetworkPacket
    {
        internal HandshakeServerPacket()
        {
            this.AppName = string.Empty;
            this.ClientType = ClientTypes.Unknown;
            this.Password = string.Empty;
            this.Username = string.Empty;
            this.Version = string.Empty;
        }
        /// <summary>
        /// Takes the four strings from handshakedata at construction time, so later changes to that
        /// object are not seen.
        /// </summary>
        public HandshakeServerPacket(ClientTypes clienttype, Common.Network.EventArgs.HandshakeEventArgs handshakedata)
        {
            this.ClientType = clienttype;
            this.AppName = handshakedata.AppName;
            this.Password = handshakedata.Password;
            this.Username = handshakedata.Username;
            this.Version = handshakedata.Version;
        }

        public ClientTypes ClientType { get; protected set; }
        public string AppName { get; protected set; }
        public string Password { get; protected set; }
        public string Username { get; protected set; }
        public string Version { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // ClientType is read as an int and cast back. The string fields follow in the order
            // AppName, Password, Username, Version.
            this.ClientType = (ClientTypes)stream.ReadInt();
            this.AppName = stream.ReadString();
            this.Password = stream.ReadString();
            this.Username = stream.ReadString();
            this.Version = stream.ReadString();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write((int)this.ClientType);
            stream.Write(this.AppName);
            stream.Write(this.Password);
            stream.Write(this.Username);
            stream.Write(this.Version);
        }
    }
}
