using Common.IO;
using System.Drawing;

namespace Common.Network.Packets {
	/// <summary>
	/// This is a packet containing AI train data for the Train Descriptor Control.
	///</summary>
	public class ClientPlacesDescriptorPacket : INetworkPacket {
		/// <summary>
		/// The Descriptor
		/// </summary>
		public string Descriptor { get; set; }
		/// <summary>
		/// The Tile
		/// </summary>
		public Point Tile { get; set; }
		internal ClientPlacesDescriptorPacket() {
		}
		/// <summary>
		/// The tile is read as X then Y, followed by the descriptor, which mirrors Serialize.
		/// </summary>
		internal ClientPlacesDescriptorPacket(StreamHelper stream) {
			int x = stream.ReadInt();
			int y = stream.ReadInt();
			this.Tile = new System.Drawing.Point(x,y);
			Descriptor = stream.ReadString();
		}
		public ClientPlacesDescriptorPacket(string Descriptor, Point Tile) {
			this.Descriptor = Descriptor;
			this.Tile = Tile;
		}
		void INetworkPacket.Deserialize(StreamHelper stream) {
			int x = stream.ReadInt();
			int y = stream.ReadInt();
			this.Tile = new System.Drawing.Point(x, y);
			Descriptor = stream.ReadString();
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(this.Tile.X);
			stream.Write(this.Tile.Y);
			stream.Write(Descriptor);
		}
	}
}
