/*
 * Carries one communication item as six fields in a fixed order: channel, color, top color,
 * sender, text and the generic flag.
 */
using Common.IO;

namespace Common.Network.Packets {
	public class CommunicationPacket : INetworkPacket {
		public Common.Multiplayer.MPTypes.Communication CommunicationItem { get; protected set; }

		/// <summary>
		/// PacketHelper uses this constructor for received packets; its reads duplicate
		/// Deserialize, and both must follow the write order in Serialize.
		/// </summary>
		internal CommunicationPacket(StreamHelper stream) {
			var comm = new Common.Multiplayer.MPTypes.Communication();
			comm.channel = stream.ReadString();
			comm.color = stream.ReadInt();
			comm.topColor = stream.ReadInt();
			comm.sender = stream.ReadString();
			comm.text = stream.ReadString();
			comm.generic = stream.ReadBool();
			CommunicationItem = comm;
		}
		public CommunicationPacket(Common.Multiplayer.MPTypes.Communication communicationitem) {
			CommunicationItem = communicationitem;
		}

		void INetworkPacket.Deserialize(StreamHelper stream) {
			var comm = new Common.Multiplayer.MPTypes.Communication();
			comm.channel = stream.ReadString();
			comm.color = stream.ReadInt();
			comm.topColor = stream.ReadInt();
			comm.sender = stream.ReadString();
			comm.text = stream.ReadString();
			comm.generic = stream.ReadBool();
			CommunicationItem = comm;
		}

		/// <summary>
		/// Any change to field order or type here needs the same change in the stream constructor
		/// and Deserialize, or every later field is misread.
		/// </summary>
		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(CommunicationItem.channel);
			stream.Write(CommunicationItem.color);
			stream.Write(CommunicationItem.topColor);
			stream.Write(CommunicationItem.sender);
			stream.Write(CommunicationItem.text);
			stream.Write(CommunicationItem.generic);
		}
	}
}
