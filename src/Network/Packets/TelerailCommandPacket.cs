/*
 * Carries one communication system command as a single 64-bit value. Serialize writes
 * Command.Pressed as a long, and the stream constructor and Deserialize cast it back to
 * CommElements and wrap it in a new CommSystemCommand.
 */
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class TelerailCommandPacket : INetworkPacket
    {
        internal TelerailCommandPacket(StreamHelper stream)
        {
            // The long is cast directly to CommElements without a range check before the command
            // is built.
            Command = new Common.Multiplayer.MPTypes.CommSystemCommand((CommElements)stream.ReadLong());
        }
        public TelerailCommandPacket(CommSystemCommand data)
        {
            this.Command = data;
        }
        public CommSystemCommand Command { get; protected set; }
        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            this.Command = new Common.Multiplayer.MPTypes.CommSystemCommand((CommElements)stream.ReadLong());
        }
        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write((long)Command.Pressed);
        }
    }
}
