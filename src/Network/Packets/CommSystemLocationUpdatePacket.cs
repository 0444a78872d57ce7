/*
 * Carries two string arrays, the active and the blinking entries of a location update. The layout
 * puts both counts first, then the active strings, then the blinking strings, and the stream
 * constructor and Deserialize both read in that order.
 */
using Common.IO;

namespace Common.Network.Packets {
	public class CommSystemLocationUpdatePacket : INetworkPacket {
		public string[] Active { get; protected set; }
		public string[] Blinking { get; protected set; }
		internal CommSystemLocationUpdatePacket(StreamHelper stream) {
			int activeCount = stream.ReadInt();
			int blinkingCount = stream.ReadInt();
			this.Active = ReadStrings(stream, activeCount);
			this.Blinking = ReadStrings(stream, blinkingCount);
		}
		/// <summary>
		/// A count of zero or below returns an empty array.
		/// </summary>
		private static string[] ReadStrings(StreamHelper stream, int count) {
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			for (int i = 0; i < count; i++) {
				string s;
				stream.Read(out s);
				list.Add(s);
			}
			return list.ToArray();
		}
		public CommSystemLocationUpdatePacket(Common.Multiplayer.MPTypes.CommSystemLocationUpdate update) {
			this.Active = update.Active;
			this.Blinking = update.Blinking;
		}
		void INetworkPacket.Deserialize(StreamHelper stream) {
			int activeCount = stream.ReadInt();
			int blinkingCount = stream.ReadInt();
			this.Active = ReadStrings(stream, activeCount);
			this.Blinking = ReadStrings(stream, blinkingCount);
		}
		/// <summary>
		/// Both arrays must be non-null. Example: two active strings and no blinking ones write 2,
		/// 0, then the two active strings.
		/// </summary>
		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(this.Active.Length);
			stream.Write(this.Blinking.Length);
			foreach (string s in this.Active) {
				stream.Write(s);
			}
			foreach (string s in this.Blinking) {
				stream.Write(s);
			}
		}
	}
}
