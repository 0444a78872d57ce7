/*
 * Carries a mouse hit on a point: the buttons, press direction, location, modifier keys and a
 * label action. On the wire it is an int for the buttons, a Point, the Control and Shift bools,
 * and then one byte each for Direction and LabelInfo. Serialize and Deserialize must keep that
 * order.
 */
using System.Drawing;
using System.Windows.Forms;
using Common.IO;

namespace Common.Network.Packets
{
    public class HitPointPacket : INetworkPacket
    {
        internal HitPointPacket()
        {
            Buttons = MouseButtons.None;
            Control = false;
            Direction = ButtonDirection.Up;
            LabelInfo = DangerLabels.None;
            Location = Point.Empty;
            Shift = false;
        }
        public HitPointPacket(MouseButtons buttons, ButtonDirection direction, Point location, bool shift, bool control, DangerLabels labelInfo)
        {
            this.Buttons = buttons;
            this.Location = location;
            this.Control = control;
            this.Shift = shift;
            this.Direction = direction;
            this.LabelInfo = labelInfo;
        }

        public MouseButtons Buttons { get; protected set; }
        public ButtonDirection Direction { get; protected set; }
        public bool Control { get; protected set; }
        public Point Location { get; protected set; }
        public bool Shift { get; protected set; }
        public DangerLabels LabelInfo { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // MouseButtons is sent as an int and cast back, so combined button flags survive the
            // round trip.
            Buttons = (MouseButtons)stream.ReadInt();
            Location = stream.ReadPoint();
            // Control precedes Shift on the wire, the reverse of the constructor's parameter
            // order.
            Control = stream.ReadBool();
            Shift = stream.ReadBool();
            // Both enums are declared with byte as their underlying type, so the single-byte cast
            // loses no values.
            Direction = (ButtonDirection)stream.ReadByte();
            LabelInfo = (DangerLabels)stream.ReadByte();
        }
        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write((int)Buttons);
            stream.Write(Location);
            stream.Write(Control);
            stream.Write(Shift);
            stream.Write((byte)Direction);
            stream.Write((byte)LabelInfo);
        }

        public enum ButtonDirection : byte
        {
            Up,
            Down,
        }

        /// <summary>
        /// The label action sent with a hit. None means the hit applies no label or hook change.
        /// </summary>
        public enum DangerLabels : byte
        {
            None,
            LabelApply,
            LabelRemove,
            HookApply,
            HookRemove
        }
    }
}
