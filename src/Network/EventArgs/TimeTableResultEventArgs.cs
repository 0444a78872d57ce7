using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the timetable result event.
    /// </summary>
    public class TimeTableResultEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Every property below reads through to this packet on each access, so it shows the
        /// packet's current values, not values taken at construction.
        /// </summary>
        private Packets.TimeTableResultPacket ttrPacket;

        /// <summary>
        /// A null packet is accepted here, but every property would then throw
        /// NullReferenceException when read.
        /// </summary>
        internal TimeTableResultEventArgs(NetworkManagerConnection sender, Packets.TimeTableResultPacket packet) : base(sender)
        {
            // Set.
            this.ttrPacket = packet;
        }

        /// <summary>
        /// A list of MPListViewItems to load into the Timetable form's List View.
        /// </summary>
        public List<MPListViewItem> Items
        {
            // Returns the packet's own list instance, so a handler that edits it also edits the
            // packet.
            get { return ttrPacket.Items; }
        }
        /// <summary>
        /// A list of orders to load into the Timetable form's Orders For Entire Trip list.
        /// </summary>
        public List<string> Orders
        {
            get { return ttrPacket.Orders; }
        }

        /// <summary>
        /// The length value for the timetable lookup.
        /// </summary>
        public int Length
        {
            get { return ttrPacket.Length; }
        }
        /// <summary>
        /// The starting NX (train ID) for the timetable lookup string.
        /// </summary>
        public string StartNX
        {
            get { return ttrPacket.StartNX; }
        }
        /// <summary>
        /// The ending NX (train ID) for the timetable lookup string.
        /// </summary>
        public string EndNX
        {
            get { return ttrPacket.EndNX; }
        }
        /// <summary>
        /// The maximum tech line allowed for the lookup.
        /// </summary>
        public double MaxTechAllowed
        {
            get { return ttrPacket.MaxTechAllowed; }
        }
        /// <summary>
        /// The last previous UI location detected.
        /// </summary>
        public string LastUILocation
        {
            get { return ttrPacket.LastUILocation; }
        }
        /// <summary>
        /// The train instructions from the conductor.
        /// </summary>
        public string TrainInstructions
        {
            get { return ttrPacket.TrainInstructions; }
        }
    }
}
