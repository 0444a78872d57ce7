using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class SuperPanelUpdatePacket : INetworkPacket
    {
        internal SuperPanelUpdatePacket()
        {
            PanelUpdates = null;
        }

        public SuperPanelUpdatePacket(PanelUpdate[] panelupdates)
        {
            PanelUpdates = panelupdates;
        }

        public SuperPanelUpdatePacket(List<PanelUpdate> panelupdates)
        {
            PanelUpdates = panelupdates.ToArray();
        }

        public SuperPanelUpdatePacket(List<PanelUpdatePacket> panelupdates)
        {
            List< PanelUpdate> list = new List<PanelUpdate>();
            foreach (PanelUpdatePacket packet in panelupdates)
                list.Add(packet.PanelUpdate);
            PanelUpdates = list.ToArray();
        }

        public PanelUpdate[] PanelUpdates { get; protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            int length = stream.ReadInt();
            if (length > 0)
            {
                List<PanelUpdate> _updates = new List<PanelUpdate>();
                for (int index = 0; index < length; index++)
                {
                    PanelUpdate _update = new PanelUpdate();
                    _update._params = PanelUpdatePacket.ReadParams(stream);
                    _update.Location = stream.ReadPoint();
                    _update.treeName = stream.ReadString();
                    _update.erase = stream.ReadBool();
                    _update.eraseOnly = stream.ReadBool();
                    _update.eraseRect = stream.ReadRectangle();
                    _updates.Add(_update);
                }
                PanelUpdates = _updates.ToArray();
                _updates.Clear();
            }
            else PanelUpdates = new PanelUpdate[0];
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(PanelUpdates.Length);
            foreach (PanelUpdate update in PanelUpdates)
            {
                PanelUpdatePacket.WriteParams(update._params, stream);
                stream.Write(update.Location);
                stream.Write(update.treeName);
                stream.Write(update.erase);
                stream.Write(update.eraseOnly);
                stream.Write(update.eraseRect);
            }
        }

        #endregion
    }
}
