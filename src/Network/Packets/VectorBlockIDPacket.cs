/*
 * Carries a list of block IDs, each sent as its number string, X and Y (read back as shorts) and a
 * blink flag, after a leading count.
 */
using Common.IO;

namespace Common.Network.Packets {
	using static Common.Multiplayer.MPTypes;
	/// <summary>
	/// This is a packet containining numeric values to be place on vector blocks.
	/// </summary>
	public class VectorBlockIDPacket : INetworkPacket {
		public BlockVectorID[] BlockIDs { get; protected set; }
		internal VectorBlockIDPacket(StreamHelper stream) {
			this.BlockIDs = ReadBlockIDs(stream);
		}

		/// <summary>
		/// A negative count is treated as zero, giving an empty array; fields are read in the same
		/// order Serialize writes them.
		/// </summary>
		private static BlockVectorID[] ReadBlockIDs(StreamHelper stream) {
			int length = stream.ReadInt();
			if (length < 0) length = 0;
			System.Collections.Generic.List<BlockVectorID> list = new System.Collections.Generic.List<BlockVectorID>();
			for (int i = 0; i < length; ++i) {
				BlockVectorID b = new BlockVectorID();
				b.number = stream.ReadString();
				b.X = stream.ReadShort();
				b.Y = stream.ReadShort();
				b.blink = stream.ReadBool();
				list.Add(b);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Copies the list into a new array, so later changes to the list do not affect the packet.
		/// </summary>
		public VectorBlockIDPacket(System.Collections.Generic.List<BlockVectorID> BlockIDs) {			
			this.BlockIDs = BlockIDs.ToArray();
		}

		void INetworkPacket.Deserialize(StreamHelper stream) {
			this.BlockIDs = ReadBlockIDs(stream);
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(this.BlockIDs.Length);
			foreach (BlockVectorID b in this.BlockIDs) {
				// A null number is written as an empty string, so every entry still has its string
				// field in the stream.
				stream.Write(b.number ?? "");
				stream.Write(b.X);
				stream.Write(b.Y);
				stream.Write(b.blink);
			}
		}
	}
}
