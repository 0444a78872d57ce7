using Common.IO;
using Common.Network.Packets;

namespace Common.Network.Packets {
	/// <summary>
	/// Packet used to describe ZNP801 panel state. Value can be empty string
	/// </summary>
	public class ZNP801Packet : INetworkPacket {
		/// <summary>
		/// Empty string is a valid value, and null is turned into an empty string on both
		/// construction and send.
		/// </summary>
		internal string value = string.Empty;

		internal bool blink;

		public ZNP801Packet(string value, bool blink) {
			this.value = value ?? string.Empty;
			this.blink = blink;
		}

		public ZNP801Packet(StreamHelper stream) {
			FromStream(stream);
		}

		// INetworkPacket implementation
		void INetworkPacket.Deserialize(StreamHelper stream) {
			FromStream(stream);
		}

		private void FromStream(StreamHelper stream) {
			value = stream.ReadString();
			blink = stream.ReadBool();
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(value ?? string.Empty);
			stream.Write(blink);
		}
	}
}
