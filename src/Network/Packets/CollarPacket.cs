/*
 * Sends a button name together with a collar kind, written as a string followed by the kind as one
 * byte.
 */
using Common.IO;
using Common.Network.Packets;
using Common.TileTypes;


namespace Common.Network.Packets {
	public class CollarPacket : INetworkPacket {
		private string button;

		public string Button {
			get { return button; }
		}

		private CollarKind kind;

		public CollarKind Kind {
			get { return kind; }
		}

		public CollarPacket(string button, CollarKind Kind) {
			this.button = button;
			this.kind = Kind;
		}

		internal CollarPacket(StreamHelper stream) {
			FromStream(stream);
		}

		private void FromStream(StreamHelper stream) {
			this.button = stream.ReadString();
			// The kind travels as a single byte, so this byte is cast back to CollarKind.
			kind = (CollarKind)stream.ReadByte();
		}

		// INetworkPacket implementation
		void INetworkPacket.Deserialize(StreamHelper stream) {
			FromStream(stream);
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			// A null button is written as an empty string, so the string field is always present
			// in the stream.
			stream.Write(button ?? "");
			stream.Write((byte)kind);
		}
	}
}
