namespace Common.Controls
{
    using System.Windows.Forms;
    using System.Drawing;

    public class RoundedPanel : ContainerControl
    {
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The corners outside the rounded rectangle show the parent's colour.
            e.Graphics.Clear(Parent == null ? BackColor : Parent.BackColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Fill in panel area with background color
            using (SolidBrush bg = new SolidBrush(BackColor))
            {
                e.Graphics.FillRoundRectangle(bg, ClientRectangle, 10);
            }
            // Raises Paint, so handlers draw over the panel
            base.OnPaint(e);
        }
    }
}
