/*
 * Carries the state of one simulation object, which may be a signal, switch, track, distant signal
 * or railroad crossing. The payload starts with one byte naming the kind, taken from the nested
 * enum, followed by that object's own Write output; readers switch on the byte and fill only the
 * matching property, leaving the others null. PacketHelper builds received packets through the
 * public stream constructor, whose body matches Deserialize.
 */
using System;

using Common.IO;

using static Common.Multiplayer.MPTypes;


namespace Common.Network.Packets {
	/// <summary>
	/// This is a packet containing simulation object state.
	/// </summary>
	public class SimObjUpdatePacket : INetworkPacket {
		/// <summary>
		/// The implicit numeric values are the wire tags, Signal 0, Switch 1, Track 2,
		/// DistantSignal 3, RRCrossing 4, so reordering or inserting members changes what each byte
		/// means. Inside this class the name Type refers to this enum, not System.Type.
		/// </summary>
		public enum Type : byte {
			Signal,
			Switch,
			Track,
			DistantSignal,
			RRCrossing
		}

		public Type PayloadType { get; set; }

		public MPTrack Track { get; protected set; }
		public MPSwitch Switch { get; protected set; }
		public MPSignal Signal { get; protected set; }

		public MPDistantSignal DistantSignal { get; protected set; }

		public MPRRCrossing RRCrossing { get; protected set; }

		public SimObjUpdatePacket(MPDistantSignal dist) {
			this.PayloadType = Type.DistantSignal;
			this.DistantSignal = dist;
		}
		public SimObjUpdatePacket(MPSignal signal) {
			this.PayloadType = Type.Signal;
			this.Signal = signal;
		}
		public SimObjUpdatePacket(MPSwitch sw) {
			this.PayloadType = Type.Switch;
			this.Switch = sw;
		}
		public SimObjUpdatePacket(MPTrack track) {
			this.PayloadType = Type.Track;
			this.Track = track;
		}
		public SimObjUpdatePacket(MPRRCrossing xing) {
			this.PayloadType = Type.RRCrossing;
			this.RRCrossing = xing;
		}
		/// <summary>
		/// Returns the Name of the payload matching PayloadType; a tag outside the enum, such as 7,
		/// matches no case and yields ???.
		/// </summary>
		public string DebugIdentifier {
			get {
				string res = "???";
				switch (PayloadType) {
					case Type.Signal:
						res = Signal.Name;
						break;
					case Type.Switch:
						res = Switch.Name;
						break;
					case Type.Track:
						res = Track.Name;
						break;
					case Type.DistantSignal:
						res = DistantSignal.Name;
						break;
					case Type.RRCrossing:
						res = RRCrossing.Name;
						break;
				}
				return res;
			}
		}

		public SimObjUpdatePacket(StreamHelper stream) {
			PayloadType = (Type)stream.ReadByte();
			switch (PayloadType) {
				case Type.Signal:
					Signal = new MPSignal();
					Signal.Read(stream);
					break;
				case Type.Switch:
					Switch = new MPSwitch();
					Switch.Read(stream);
					break;
				case Type.Track:
					Track = new MPTrack();
					Track.Read(stream);
					break;
				case Type.DistantSignal:
					DistantSignal = new MPDistantSignal();
					DistantSignal.Read(stream);
					break;
				case Type.RRCrossing:
					RRCrossing = new MPRRCrossing();
					RRCrossing.Read(stream);
					break;
			}
		}



		void INetworkPacket.Deserialize(StreamHelper stream) {
			PayloadType = (Type)stream.ReadByte();
			switch (PayloadType) {
				case Type.Signal:
					Signal = new MPSignal();
					Signal.Read(stream);
					break;
				case Type.Switch:
					Switch = new MPSwitch();
					Switch.Read(stream);
					break;
				case Type.Track:
					Track = new MPTrack();
					Track.Read(stream);
					break;
				case Type.DistantSignal:
					DistantSignal = new MPDistantSignal();
					DistantSignal.Read(stream);
					break;
				case Type.RRCrossing:
					RRCrossing = new MPRRCrossing();
					RRCrossing.Read(stream);
					break;
			}
		}

		/// <summary>
		/// The property matching PayloadType must be set, since only that one is written.
		/// </summary>
		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write((byte)PayloadType);
			switch (PayloadType) {
				case Type.Signal:
					Signal.Write(stream);
					break;
				case Type.Switch:
					Switch.Write(stream);
					break;
				case Type.Track:
					Track.Write(stream);
					break;
				case Type.DistantSignal:
					DistantSignal.Write(stream);
					break;
				case Type.RRCrossing:
					RRCrossing.Write(stream);
					break;
			}
		}
	}
}
