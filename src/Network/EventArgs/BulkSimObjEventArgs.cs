/*
 * Exposes one bulk update packet as typed lists of tracks, switches, signals, distant signals and
 * crossings, together with the sending connection.
 */
using Common.Network.Packets;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// A Bulk Simulation Object Update
    /// </summary>
    public class BulkSimObjEventArgs : SpecialNetworkEventArgs
    {
        private BulkSimObjPacket packet;
        internal BulkSimObjEventArgs(NetworkManagerConnection client, BulkSimObjPacket packet)
            : base(client)
        {
            this.packet = packet;
        }

        /// <summary>
        /// Each getter returns the packet's own list, so changes made by one handler are seen by
        /// every other reader of this packet.
        /// </summary>
        public List<MPTrack> Tracks { get { return this.packet.BulkUpdateTracks; } }
        public List<MPSwitch> Switches { get { return this.packet.BulkUpdateSwitches; } }
        public List<MPSignal> Signals { get { return this.packet.BulkUpdateSignals; } }
        public List<MPDistantSignal> DistantSignals { get { return this.packet.BulkUpdateDistantSignals; } }
        public List<MPRRCrossing> RRCrossings { get { return this.packet.BulkUpdateRRCrossings; } }

    }
}
