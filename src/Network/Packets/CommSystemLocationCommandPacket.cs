/*
 * Carries one command string, the Pressed value of a location command, written and read as a
 * single string; PacketHelper builds received instances through the stream constructor.
 */
using Common.IO;

namespace Common.Network.Packets {
	public class CommSystemLocationCommandPacket : INetworkPacket {
		public string Command { get; protected set; }
		internal CommSystemLocationCommandPacket(StreamHelper stream) {
			Command = stream.ReadString();
		}
		public CommSystemLocationCommandPacket(Common.Multiplayer.MPTypes.CommSystemLocationCommand update) {
			this.Command = update.Pressed;
		}
		void INetworkPacket.Deserialize(StreamHelper stream) {
			Command = stream.ReadString();
		}
		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(Command);
		}
	}
}
