/*
 * Carries the list of conversation buttons as a leading count followed by each button's Guid and
 * text.
 */
#define debug

using System;
using System.Collections.Generic;
using System.Linq;

using Common.IO;
using Common.Network;

namespace Common.Network.Packets {
	public class ConvoButtonsPacket : INetworkPacket {
		public System.Collections.Generic.List<Common.Multiplayer.MPTypes.ConvoButton> Buttons { get; protected set; }
		public bool Empty { get; protected set; }
		internal ConvoButtonsPacket() {
			Buttons = new System.Collections.Generic.List<Common.Multiplayer.MPTypes.ConvoButton>();
			Empty = true;
		}
		/// <summary>
		/// The list constructor copies update.buttons, so later changes to the update's collection
		/// do not reach this packet.
		/// </summary>
		public ConvoButtonsPacket(Common.Multiplayer.MPTypes.ConvoUpdate update) {
			Buttons = new System.Collections.Generic.List<Common.Multiplayer.MPTypes.ConvoButton>(update.buttons);
			Empty = update.Empty;
		}

		void INetworkPacket.Deserialize(StreamHelper stream) {
			int length = stream.ReadInt();
			if (length > 0) {
				Buttons.Clear();
				for (int i = 0; i < length; ++i) {
					Guid id = stream.ReadGuid();
					string text = stream.ReadString();
					Buttons.Add(new Common.Multiplayer.MPTypes.ConvoButton(text, id));
				}
			}
			// Empty is not sent; the receiver derives it from the list. A count of zero skips the
			// clear, so the list keeps whatever it held before, which is empty on an instance from
			// the parameterless constructor.
			Empty = Buttons.Count == 0;
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(Buttons.Count);
			foreach (Common.Multiplayer.MPTypes.ConvoButton b in Buttons) {
				stream.Write(b.ID);
				stream.Write(b.Text);
			}
		}
	}
}
