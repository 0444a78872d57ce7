/*
 * Carries many simulation-object states in one message: lists of tracks, switches, signals,
 * distant signals and railroad crossings. Serialize writes five sections, each a count followed by
 * that many items in the items' own Write format, and FromStream reads them back in the same order
 * with each item's Read. PacketHelper.Deserialize looks for a StreamHelper constructor before a
 * parameterless one, so it uses the public stream constructor here; the explicit Deserialize runs
 * the same FromStream.
 */
using System;
using System.Collections.Generic;

using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets {
        public class BulkSimObjPacket : INetworkPacket {

            public List<MPTrack> BulkUpdateTracks;
            public List<MPSwitch> BulkUpdateSwitches;
            public List<MPSignal> BulkUpdateSignals;
            public List<MPDistantSignal> BulkUpdateDistantSignals;
			public List<MPRRCrossing> BulkUpdateRRCrossings;

            /// <summary>
            /// Stores the caller's lists as given, with no copy, so later changes to them show up
            /// in the packet; every list must be non-null before Serialize, which reads each Count.
            /// </summary>
            public BulkSimObjPacket(List<MPTrack> BulkUpdateTracks, List<MPSwitch> BulkUpdateSwitches,
				List<MPSignal> BulkUpdateSignals, List<MPDistantSignal> BulkUpdateDistantSignals,
				List<MPRRCrossing> BulkUpdateRRCrossings) {
					this.BulkUpdateTracks = BulkUpdateTracks;
					this.BulkUpdateSwitches = BulkUpdateSwitches;
					this.BulkUpdateSignals = BulkUpdateSignals;
					this.BulkUpdateDistantSignals = BulkUpdateDistantSignals;
					this.BulkUpdateRRCrossings = BulkUpdateRRCrossings;
            }
            public BulkSimObjPacket(StreamHelper stream) {
                FromStream(stream);
            }
            /// <summary>
            /// Replaces all five lists with new ones before reading, so calling it on a populated
            /// instance drops the old contents. A count of zero or below reads nothing and leaves
            /// that list empty.
            /// </summary>
            private void FromStream(StreamHelper stream){
                BulkUpdateTracks = new List<MPTrack>();
                BulkUpdateSwitches = new List<MPSwitch>();
                BulkUpdateSignals = new List<MPSignal>();
                BulkUpdateDistantSignals = new List<MPDistantSignal>();
				BulkUpdateRRCrossings = new List<MPRRCrossing>();

                int length = stream.ReadInt();
                for (int i = 0; i < length; ++i) {
                    MPTrack u = new MPTrack();
                    u.Read(stream);
                    BulkUpdateTracks.Add(u);
                }

                length = stream.ReadInt();
                for (int i = 0; i < length; ++i) {
                    MPSwitch u = new MPSwitch();
                    u.Read(stream);
                    BulkUpdateSwitches.Add(u);
                }

                length = stream.ReadInt();
                for (int i = 0; i < length; ++i) {
                    MPSignal u = new MPSignal();
                    u.Read(stream);
                    BulkUpdateSignals.Add(u);
                }

                length = stream.ReadInt();
                for (int i = 0; i < length; ++i) {
                    MPDistantSignal u = new MPDistantSignal();
                    u.Read(stream);
                    BulkUpdateDistantSignals.Add(u);
                }

				length = stream.ReadInt();
				for (int i = 0; i < length; ++i) {
					MPRRCrossing u = new MPRRCrossing();
					u.Read(stream);
					BulkUpdateRRCrossings.Add(u);
				}
            }
            #region INetworkPacket Members

            void INetworkPacket.Deserialize(StreamHelper stream) {
                 FromStream(stream);
            }

            /// <summary>
            /// The section order here must match FromStream exactly, because nothing marks where
            /// one section ends and the next begins. Example: two tracks and nothing else write 2,
            /// track, track, then four zero counts.
            /// </summary>
            void INetworkPacket.Serialize(StreamHelper stream) {
                stream.Write(BulkUpdateTracks.Count);
                foreach (var i in BulkUpdateTracks) {

                    i.Write(stream);
                }
                stream.Write(BulkUpdateSwitches.Count);
                foreach (var i in BulkUpdateSwitches) {
                    i.Write(stream);
                }

                stream.Write(BulkUpdateSignals.Count);
                foreach (var i in BulkUpdateSignals) {
                    i.Write(stream);
                }

                stream.Write(BulkUpdateDistantSignals.Count);
                foreach (var i in BulkUpdateDistantSignals) {
                    i.Write(stream);
                }

				stream.Write(BulkUpdateRRCrossings.Count);
				foreach(var i in BulkUpdateRRCrossings) {
					i.Write(stream);
				}
            }

            #endregion
        }
    }
