/*
 * Carries the UI state of a tile: two lists of button names and five route-related flags. On the
 * wire it is a count and strings for the tile buttons, a count and strings for the group buttons,
 * and then the five bools. Both the stream constructor and Deserialize go through FromStream, so
 * there is one reader to keep in step with Serialize.
 */
using Common.IO;

namespace Common.Network.Packets
{
    public class TileUIPacket : INetworkPacket
    {
        /// <summary>
        /// The lists are stored by reference, so the caller's later changes to them show up when
        /// the packet is serialized.
        /// </summary>
        public TileUIPacket(System.Collections.Generic.List<string> TileButtons, System.Collections.Generic.List<string> GroupButtons, bool RouteReleaseActivated, bool RouteRevokeActivated, bool AllowedToCatenaryLessTrack, bool ViaRouteActivated, bool OverlapRouteReleaseActivated)
        {
            this.TileButtons = TileButtons;
            this.GroupButtons = GroupButtons;
            this.RouteRevokeActivated = RouteRevokeActivated;
            this.RouteReleaseActivated = RouteReleaseActivated;
            this.ViaRouteActivated = ViaRouteActivated;
            this.AllowedToCatenaryLessTrack = AllowedToCatenaryLessTrack;
            this.OverlapRouteReleaseActivated = OverlapRouteReleaseActivated;
        }

        public TileUIPacket(StreamHelper stream)
        {
            FromStream(stream);
        }

        /// <summary>
        /// Replaces both lists with fresh ones before reading, so a reused instance never keeps old
        /// entries.
        /// </summary>
        private void FromStream(StreamHelper stream)
        {
            TileButtons = new System.Collections.Generic.List<string>();
            GroupButtons = new System.Collections.Generic.List<string>();

            // A negative count makes the loop run zero times and gives an empty list.
            int count = stream.ReadInt();
            for (int i = 0; i < count; i++)
            {
                TileButtons.Add(stream.ReadString());
            }

            count = stream.ReadInt();
            for (int i = 0; i < count; i++)
            {
                GroupButtons.Add(stream.ReadString());
            }

            // The flags are read in a fixed wire order that differs from the constructor's
            // parameter order. Serialize writes them in this same order.
            AllowedToCatenaryLessTrack = stream.ReadBool();
            ViaRouteActivated = stream.ReadBool();
            RouteReleaseActivated = stream.ReadBool();
            RouteRevokeActivated = stream.ReadBool();
            OverlapRouteReleaseActivated = stream.ReadBool();
        }

        public System.Collections.Generic.List<string> TileButtons { get; protected set; }

        public System.Collections.Generic.List<string> GroupButtons { get; protected set; }

        public bool RouteReleaseActivated { get; protected set; }
        public bool RouteRevokeActivated { get; protected set; }
        public bool AllowedToCatenaryLessTrack { get; protected set; }
        public bool ViaRouteActivated { get; protected set; }
        public bool OverlapRouteReleaseActivated { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            FromStream(stream);
        }
        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(TileButtons.Count);
            foreach (string tb in TileButtons)
            {
                stream.Write(tb);
            }

            stream.Write(GroupButtons.Count);
            foreach (string gb in GroupButtons)
            {
                stream.Write(gb);
            }

            stream.Write(AllowedToCatenaryLessTrack);
            stream.Write(ViaRouteActivated);
            stream.Write(RouteReleaseActivated);
            stream.Write(RouteRevokeActivated);
            stream.Write(OverlapRouteReleaseActivated);
        }
    }
}
