/*
 * Exposes the setup packet: engineering works, hit point rectangles, panel image, trains,
 * descriptors, dispatcher items, known train IDs, simulation time, speed, pause state and two
 * communication system states. Every getter reads the stored packet when it is called.
 */
using System;
using System.Drawing;
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class SetupDataEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Read by every property, so arrays and the image come straight from the packet.
        /// </summary>
        private readonly SetupDataPacket suPacket;

        internal SetupDataEventArgs(NetworkManagerConnection client, SetupDataPacket packet)
            : base(client)
        {
            this.suPacket = packet;
        }

        public Engineering[] EngineeringWorks { get { return this.suPacket.EngineeringWorks; } }
        /// <summary>
        /// Hit areas as rectangles; they are shown next to PanelImage.
        /// </summary>
        public Rectangle[] HitPointRectangles { get { return this.suPacket.HitPointRectangles; } }
        public Image PanelImage { get { return this.suPacket.PanelImage; } }
        public TrainCurrent[] TrainsCurrent { get { return this.suPacket.TrainsCurrent; } }
        public TrainUpcoming[] TrainsUpcoming { get { return this.suPacket.TrainsUpcoming; } }
        public TrainDescriptors[] Descriptors { get { return this.suPacket.Descriptors; } }
        public DispatcherItem[] DispatcherItems { get { return this.suPacket.DispatcherItems; } }
        public DispatcherAdditional[] DispatcherAdditionalItems { get { return this.suPacket.DispatcherAdditionalItems; } }
        public string[] KnownTrainIDs { get { return this.suPacket.KnownTrainIDs; } }
        public DateTime SimDateTime { get { return this.suPacket.SimDateTime; } }
        public float SpeedMultiplier { get { return this.suPacket.SpeedMultiplier; } }
        /// <summary>
        /// Two separate communication system states, TelerailState and CPZState, taken from the
        /// packet.
        /// </summary>
        public CommSystemUpdate TelerailState { get { return this.suPacket.TelerailState; } }
        public CommSystemLocationUpdate CPZState { get { return this.suPacket.CPZState; } }
        public bool SimPauseState { get { return this.suPacket.PauseState; } }
    }
}
