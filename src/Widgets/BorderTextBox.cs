using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Common.Widgets
{
    /// <summary>
    /// Programmable border textbox control that will be implemented
    /// </summary>
    public class BorderTextBox : TextBox
    {
        /// <summary>
        /// Enumeration of border types required by Win98 windows type style
        /// </summary>
        [Flags]
        public enum Borders { None = 0x0, Top = 0x1, Left = 0x2, Bottom = 0x4, Right = 0x8, All = (Top | Left | Bottom | Right) };
        // Internal variable to save type
        private Borders borders;
        public BorderTextBox()
        {
        }
        [System.ComponentModel.Description("Borders for this control.")]
        [System.ComponentModel.Category("Appearance")]
        public Borders ControlBorders
        {
            get
            {
                return this.borders;
            }
            set
            {
                if (this.borders == value)
                    return;
                this.borders = value;
                this.Invalidate();
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // A TextBox paints itself without raising OnPaint, so OnPaint draws the borders after
            // each WM_PAINT.
            if (m.Msg == 0x000F)
                using (Graphics g = this.CreateGraphics())
                    this.OnPaint(new PaintEventArgs(g, this.ClientRectangle));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if ((this.ControlBorders & Borders.Top) == Borders.Top)
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, this.Width - 1, 0);
            if ((this.ControlBorders & Borders.Bottom) == Borders.Bottom)
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, this.Height - 1,
                    this.Width - 1, this.Height - 1);
            if ((this.ControlBorders & Borders.Left) == Borders.Left)
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, this.Height - 1);
            if ((this.ControlBorders & Borders.Right) == Borders.Right)
                e.Graphics.DrawLine(SystemPens.ControlDark, this.Width - 1, 0,
                    this.Width - 1, this.Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            if ((this.ControlBorders & Borders.Top) == Borders.Top)
                pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, this.Width - 1, 0);
            if ((this.ControlBorders & Borders.Bottom) == Borders.Bottom)
                pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, this.Height - 1,
                    this.Width - 1, this.Height - 1);
            if ((this.ControlBorders & Borders.Left) == Borders.Left)
                pevent.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, this.Height - 1);
            if ((this.ControlBorders & Borders.Right) == Borders.Right)
                pevent.Graphics.DrawLine(SystemPens.ControlDark, this.Width - 1, 0,
                    this.Width - 1, this.Height - 1);
        }
    }
}
