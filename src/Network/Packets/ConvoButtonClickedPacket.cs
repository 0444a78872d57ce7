/*
 * Reports which conversation button was chosen by sending its Guid. With only a parameterless
 * constructor, PacketHelper creates it empty and then calls Deserialize to fill ID.
 */
using System;

using Common.IO;

namespace Common.Network.Packets {
	public class ConvoButtonClickedPacket : INetworkPacket {
		public Guid ID { get; protected set; }
		internal ConvoButtonClickedPacket() {
			ID = System.Guid.Empty;
		}
		public ConvoButtonClickedPacket(Common.Multiplayer.MPTypes.ConvoChoice update) {
			this.ID = update.ID;
		}
		void INetworkPacket.Deserialize(StreamHelper stream) {
			ID = stream.ReadGuid();
		}
		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(ID);
		}
	}
}
