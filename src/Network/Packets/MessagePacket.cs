/*
 * Carries a chat-style text message and the user it is attributed to. On the wire it is two
 * strings, Message first and then User.
 */
using Common.IO;

namespace Common.Network.Packets
{
    public class MessagePacket : INetworkPacket
    {
        internal MessagePacket()
        {
            this.Message = string.Empty;
            this.User = string.Empty;
        }

        internal MessagePacket(StreamHelper stream)
        {
            // Message is read before User, while the public constructor takes user first. The byte
            // order is what must match Serialize.
            this.Message = stream.ReadString();
            this.User = stream.ReadString();
        }

        public MessagePacket(string user, string message)
        {
            this.Message = message;
            this.User = user;
        }

        public string Message { get; protected set; }

        public string User { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            this.Message = stream.ReadString();
            this.User = stream.ReadString();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(this.Message);
            stream.Write(this.User);
        }
    }
}
