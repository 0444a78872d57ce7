#define debug

using System;
using Common.IO;

namespace Common.Network.Packets {
	using static Common.Multiplayer.MPTypes;
	/// <summary>
	/// This is a packet containining blinking control information.
	///</summary>
	public class BlinkingUpdatePacket : INetworkPacket {
		/// <summary>
		/// Holds one entry for a steady state or two for an off/on pair; null means the packet
		/// carries no panel update.
		/// </summary>
		protected PanelUpdate[] PanelUpdates { get; set;}
		/// <summary>
		///	Contains if controls are to range from Off -> On -> Off or just between those states.
		/// </summary>
		public bool Blinking { get; protected set; }
		/// <summary>
		/// Unique identifier for client-server communications.
		/// </summary>
		public string Guid { get; protected set; }

		public bool IsPanelUpdate { get { return PanelUpdates != null; } }

		/// <summary>
		/// Throws when PanelUpdates is null, so check IsPanelUpdate first.
		/// </summary>
		public PanelUpdate PanelUpdateOff { get { return PanelUpdates[0]; } }

		/// <summary>
		/// Needs two entries; the one-update constructor leaves only index 0.
		/// </summary>
		public PanelUpdate PanelUpdateOn { get { return PanelUpdates[1]; } }
		/// <summary>
		/// Used by the reflective deserializer, which fills the fields afterwards.
		/// </summary>
		internal BlinkingUpdatePacket() {
			Blinking = false;
			Guid = string.Empty;
			PanelUpdates = null;
		}
		public BlinkingUpdatePacket(string guid) {
			Blinking = false;
			Guid = guid;
			PanelUpdates = null;
		}
		/// <param name="panelupdate">The state when off</param>
		public BlinkingUpdatePacket(string guid, PanelUpdate panelupdate) {
			Blinking = false;
			Guid = guid;
			PanelUpdates = new PanelUpdate[] { panelupdate };
		}
		/// <param name="panelupdateoff">The state when off</param>
		/// <param name="panelupdateon">The state when on</param>
		public BlinkingUpdatePacket(string guid, PanelUpdate panelupdateoff, PanelUpdate panelupdateon) {
			Blinking = true;
			Guid = guid;
			PanelUpdates = new PanelUpdate[] { panelupdateoff, panelupdateon };
		}

		void INetworkPacket.Deserialize(StreamHelper stream) {
			Guid = stream.ReadString();
			Blinking = stream.ReadBool();
			int length = stream.ReadInt();
			// A count of zero or a negative count leaves PanelUpdates null, matching the way
			// Serialize writes 0 for null.
			if (length > 0) {
				System.Collections.Generic.List<PanelUpdate> list = new System.Collections.Generic.List<PanelUpdate>();
				for (int i = 0; i < length; ++i) {
					PanelUpdate p = new PanelUpdate();
					// The field order must mirror Serialize: params, location, then tree name.
					p._params = PanelUpdatePacket.ReadParams(stream);
					p.Location = stream.ReadPoint();
					p.treeName = stream.ReadString();
					list.Add(p);
				}
				PanelUpdates = list.ToArray();
				list.Clear();
			} else PanelUpdates = null;
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(Guid);
			stream.Write(Blinking);
			if (PanelUpdates != null) {
				stream.Write(PanelUpdates.Length);
				foreach (PanelUpdate p in PanelUpdates) {
					PanelUpdatePacket.WriteParams(p._params, stream);
					stream.Write(p.Location);
					stream.Write(p.treeName);
				}
			} else stream.Write(0);
		}
	}
}
