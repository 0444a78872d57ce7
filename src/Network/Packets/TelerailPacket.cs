/*
 * Carries the communication system state: the left and right train IDs, the state flags as a long,
 * two channels as ints, and the seeking and incoming-alarm flags. Serialize writes them in that
 * order, and both the stream constructor and Deserialize read the same sequence.
 */
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class TelerailPacket : INetworkPacket
    {
        /// <summary>
        /// Reads the fields directly rather than through Deserialize; the two read the same layout
        /// and must be changed together. This type has no parameterless constructor.
        /// </summary>
        internal TelerailPacket(StreamHelper stream)
        {
            TrainIDLeft = stream.ReadString();
            TrainIDRight = stream.ReadString();
            State = (CommElements)stream.ReadLong();
            // Channels are ints here, while SetupDataPacket reads its channels as shorts, so the
            // two layouts differ in width.
            ChannelLeft = stream.ReadInt();
            ChannelRight = stream.ReadInt();
            BlinkingSeeking = stream.ReadBool();
            IncomingAlarm = stream.ReadBool();
        }

        public TelerailPacket(CommSystemUpdate data)
        {
            BlinkingSeeking = data.BlinkingSeeking;
            ChannelLeft = data.ChannelLeft;
            ChannelRight = data.ChannelRight;
            // The BlinkingIncomingAlarm value is kept under the shorter name IncomingAlarm.
            IncomingAlarm = data.BlinkingIncomingAlarm;
            State = data.State;
            TrainIDLeft = data.TrainIDLeft;
            TrainIDRight = data.TrainIDRight;
        }

        public bool BlinkingSeeking { get; protected set; }

        public int ChannelLeft { get; protected set; }

        public int ChannelRight { get; protected set; }

        public bool IncomingAlarm { get; protected set; }

        public CommElements State { get; protected set; }

        public string TrainIDLeft { get; protected set; }

        public string TrainIDRight { get;  protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            TrainIDLeft = stream.ReadString();
            TrainIDRight = stream.ReadString();
            State = (CommElements)stream.ReadLong();
            ChannelLeft = stream.ReadInt();
            ChannelRight = stream.ReadInt();
            BlinkingSeeking = stream.ReadBool();
            IncomingAlarm = stream.ReadBool();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(TrainIDLeft);
            stream.Write(TrainIDRight);
            stream.Write((long)State);
            stream.Write(ChannelLeft);
            stream.Write(ChannelRight);
            stream.Write(BlinkingSeeking);
            stream.Write(IncomingAlarm);
        }

        #endregion
    }
}
