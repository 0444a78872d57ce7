/*
 * Describes a change to a named sound, with pan, volume and the kind of update. On the wire the
 * order is name, pan, volume, then the update kind as an int, which is not the constructor's
 * parameter order; Deserialize reads exactly that sequence.
 */
using Common.IO;
using Common.Wrappers;

namespace Common.Network.Packets
{
    public class SoundUpdatePacket : INetworkPacket
    {
        /// <summary>
        /// Starts with an empty name, zero pan and volume, and the Start update type until
        /// Deserialize overwrites them.
        /// </summary>
        internal SoundUpdatePacket()
        {
            Pan = 0;
            SoundName = string.Empty;
            UpdateType = SoundManager.SoundUpdateEventType.Start;
            Volume = 0;
        }

        public SoundUpdatePacket(string soundname, SoundManager.SoundUpdateEventType updateType, double pan, double volume)
        {
            SoundName = soundname;
            UpdateType = updateType;
            Pan = pan;
            Volume = volume;
        }

        public string SoundName { get; protected set; }

        public double Pan { get; protected set; }

        public double Volume { get; protected set; }

        public SoundManager.SoundUpdateEventType UpdateType { get; protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            SoundName = stream.ReadString();
            Pan = stream.ReadDouble();
            Volume = stream.ReadDouble();
            UpdateType = (SoundManager.SoundUpdateEventType)stream.ReadInt();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(SoundName);
            stream.Write(Pan);
            stream.Write(Volume);
            stream.Write((int)UpdateType);
        }

        #endregion
    }
}
