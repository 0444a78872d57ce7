/*
 * Carries a list of track magnets as a count followed by each magnet's own Write output;
 * FromStream reads them back with each magnet's Read.
 */
#define debug

using System;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets {
	/// <summary>
	/// This is a packet containing Track Magnet data.
	///</summary>
	public class MagnetPacket : INetworkPacket {

		public System.Collections.Generic.List<MPMagnet> Magnets;

		internal MagnetPacket() {
			Magnets = new System.Collections.Generic.List<MPMagnet>();
		}
		internal MagnetPacket(StreamHelper stream) {
			FromStream(stream);
		}
		/// <summary>
		/// Keeps the caller's list itself, so it must be non-null and later changes to it are
		/// serialized.
		/// </summary>
		public MagnetPacket(System.Collections.Generic.List<MPMagnet> magnets) {
			Magnets = magnets;
		}

		void INetworkPacket.Deserialize(StreamHelper stream) {
			FromStream(stream);
		}

		/// <summary>
		/// Starts a new list each time, dropping earlier contents; a count of zero or below yields
		/// an empty list.
		/// </summary>
		private void FromStream(StreamHelper stream) {
			Magnets = new System.Collections.Generic.List<MPMagnet>();

			int length = stream.ReadInt();
			for (int i = 0; i < length; ++i) {
				MPMagnet magnet = new MPMagnet();
				magnet.Read(stream);
				Magnets.Add(magnet);
			}
		}

		void INetworkPacket.Serialize(StreamHelper stream) {
			stream.Write(Magnets.Count);
			foreach (MPMagnet magnet in Magnets) {
				magnet.Write(stream);
			}
		}


	}
}
