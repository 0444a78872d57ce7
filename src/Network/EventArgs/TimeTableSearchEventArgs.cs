using System;

namespace Common.Network.EventArgs
{
    /// <summary>
    /// Arguments for the timetable search event.
    /// </summary>
    public class TimeTableSearchEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// TrainID is copied when the arguments are built, so later changes to the packet do not
        /// reach it.
        /// </summary>
        internal TimeTableSearchEventArgs(NetworkManagerConnection sender, Packets.TimeTableSearchPacket packet) : base(sender)
        {
            //Set.
            this.TrainID = packet.TrainID;
        }

        /// <summary>
        /// The train ID to search the timetable for.
        /// </summary>
        public string TrainID
        {
            get;
            protected set;
        }
    }
}
