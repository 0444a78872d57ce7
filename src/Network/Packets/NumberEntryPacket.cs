/*
 * Sends a list of keypad command strings as a count followed by each string.
 */
using Common.IO;
using Common.Network.Packets;

namespace Common.Network.Packets {
	/// <summary>
	/// Packet used to create dynamic keypad. It contains the keypad commands.
	/// </summary>
	public class NumberEntryPacket : INetworkPacket {
		private string[] commands;

		public string[] Commands {
			get { return commands; }
		}

		public NumberEntryPacket(params string[] commands) {
			this.commands = commands;
		}

		internal NumberEntryPacket(StreamHelper stream) {
			FromStream(stream);
		}

		private void FromStream(StreamHelper stream) {
			int count = stream.ReadInt();
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			for (int i = 0; i < count; i++) list.Add(stream.ReadString());
			commands = list.ToArray();
		}

		// INetworkPacket implementation
		void INetworkPacket.Deserialize(StreamHelper stream) {
			FromStream(stream);
		}

		/// <summary>
		/// A null array is written as count 0 and null entries as empty strings, so the receiver
		/// gets an empty array or empty strings in their place. Example: commands "1" and null
		/// write 2, "1", "".
		/// </summary>
		void INetworkPacket.Serialize(StreamHelper stream) {
			if (commands != null) {
				stream.Write(commands.Length);
				foreach (var command in commands) stream.Write(command ?? "");
			} else stream.Write(0);
		}
	}
}
