/*
 * Batches several PanelUpdate values into one packet: an int count, then for each update its
 * parameters, location, tree name, erase flag, erase-only flag and erase rectangle. Deserialize
 * reads the same order back.
 */
using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class SuperPanelUpdatePacket : INetworkPacket
    {
        internal SuperPanelUpdatePacket()
        {
            // Left null until Deserialize sets it; Serialize reads its Length and so needs an
            // array.
            PanelUpdates = null;
        }

        /// <summary>
        /// Keeps the caller's array itself rather than a copy, so later changes to its elements
        /// show up in what Serialize writes.
        /// </summary>
        public SuperPanelUpdatePacket(PanelUpdate[] panelupdates)
        {
            PanelUpdates = panelupdates;
        }

        public SuperPanelUpdatePacket(List<PanelUpdate> panelupdates)
        {
            PanelUpdates = panelupdates.ToArray();
        }

        /// <summary>
        /// Unwraps each packet to its PanelUpdate, keeping the list order.
        /// </summary>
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
            // A count of 0 or below gives an empty array rather than null.
            if (length > 0)
            {
                List<PanelUpdate> updates = new List<PanelUpdate>();
                for (int index = 0; index < length; index++)
                {
                    PanelUpdate update = new PanelUpdate();
                    update._params = PanelUpdatePacket.ReadParams(stream);
                    update.Location = stream.ReadPoint();
                    update.treeName = stream.ReadString();
                    update.erase = stream.ReadBool();
                    update.eraseOnly = stream.ReadBool();
                    update.eraseRect = stream.ReadRectangle();
                    updates.Add(update);
                }
                PanelUpdates = updates.ToArray();
                // Clearing the list does not touch PanelUpdates, since ToArray made a separate
                // array.
                updates.Clear();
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
