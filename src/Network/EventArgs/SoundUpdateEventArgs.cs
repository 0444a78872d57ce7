/*
 * Copies a sound's name, pan, volume and update type from a sound packet when the args are
 * created.
 */
using Common.Network.Packets;
using Common.Wrappers;

namespace Common.Network.EventArgs
{
    public class SoundUpdateEventArgs : SpecialNetworkEventArgs
    {
        internal SoundUpdateEventArgs(NetworkManagerConnection sender,
            SoundUpdatePacket packet)
            : base(sender)
        {
            this.Pan = packet.Pan;
            this.SoundName = packet.SoundName;
            this.UpdateType = packet.UpdateType;
            this.Volume = packet.Volume;
        }


        public string SoundName { get; protected set; }
        public double Pan { get; protected set; }
        public double Volume { get; protected set; }
        /// <summary>
        /// Uses the event type enum defined on SoundManager.
        /// </summary>
        public SoundManager.SoundUpdateEventType UpdateType { get; protected set; }
    }
}
