/*
 * Copies mouse input from a hit point packet when the args are created: buttons, modifier flags,
 * direction, label info and location.
 */
using System.Drawing;
using System.Windows.Forms;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class HitPointEventArgs : SpecialNetworkEventArgs
    {
        internal HitPointEventArgs(NetworkManagerConnection sender, HitPointPacket packet)
            : base(sender)
        {
            // Each value is copied once, so later changes to the packet are not seen here.
            this.Buttons = packet.Buttons;
            this.Control = packet.Control;
            this.Direction = packet.Direction;
            this.LabelInfo = packet.LabelInfo;
            this.Location = packet.Location;
            this.Shift = packet.Shift;
        }


        public MouseButtons Buttons { get; protected set; }
        public bool Control { get; protected set; }
        public bool Shift { get; protected set; }
        public HitPointPacket.ButtonDirection Direction { get; protected set; }
        public Point Location { get; protected set; }
        public HitPointPacket.DangerLabels LabelInfo { get; protected set; }
        /// <summary>
        /// X and Y are shortcuts to the copied Location.
        /// </summary>
        public int X { get { return this.Location.X; } }
        public int Y { get { return this.Location.Y; } }
    }
}
