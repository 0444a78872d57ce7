/*
 * Exposes the setup packet variant named DE: engineering works, train data, magnets, group
 * buttons, simulation time, speed, pause state and the tile grid. Every getter reads the stored
 * packet when it is called.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class SetupDataDEEventArgs : SpecialNetworkEventArgs
    {
        /// <summary>
        /// Kept so that each property reads the packet directly rather than copying its values.
        /// </summary>
        private readonly SetupDataPacketDE suPacket;

        internal SetupDataDEEventArgs(NetworkManagerConnection client, SetupDataPacketDE packet)
            : base(client)
        {
            this.suPacket = packet;
        }

        public Engineering[] EngineeringWorks { get { return this.suPacket.EngineeringWorks; } }
        public TrainVectorID[] VectorTrainIDs { get { return this.suPacket.VectorTrainIDs; } }
        public TrainCurrent[] TrainsCurrent { get { return this.suPacket.TrainsCurrent; } }
        public TrainUpcoming[] TrainsUpcoming { get { return this.suPacket.TrainsUpcoming; } }
        public List<MPMagnet> Magnets { get { return this.suPacket.Magnets; } }
        /// <summary>
        /// A single group button state, not a list.
        /// </summary>
        public GroupButtonUpdate GroupButtons { get { return this.suPacket.GroupButtonState; } }
        public string[] KnownTrainIDs { get { return this.suPacket.KnownTrainIDs; } }
        public DateTime SimDateTime { get { return this.suPacket.SimDateTime; } }
        public float SpeedMultiplier { get { return this.suPacket.SpeedMultiplier; } }
        public CommSystemLocationUpdate CPZState { get { return this.suPacket.CPZState; } }
        /// <summary>
        /// A tile grid that the SetupDataEventArgs variant does not have; that variant has a panel
        /// image and hit rectangles instead.
        /// </summary>
        public MPTileGrid TileGrid { get { return this.suPacket.TileGrid; } }
        public bool SimPauseState { get { return this.suPacket.PauseState; } }
    }
}
