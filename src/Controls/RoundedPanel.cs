namespace Common.Controls
{
    using System.Windows.Forms;
    using System.Drawing;

    public class RoundedPanel : ContainerControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            // Fill in panel area with background color
            using (SolidBrush bg = new SolidBrush(BackColor))
            {
                // Fills only the clip rectangle, so partial repaints round the corners of the
                // invalidated area rather than the panel's bounds.
                e.Graphics.FillRoundRectangle(bg, e.ClipRectangle, 10);
            }
        }
    }
}
