/*
 * Panel that turns on double buffering when created, to reduce repaint flicker.
 */
using System.Windows.Forms;

namespace Common.Helpers
{
    public class SuperPanel : Panel
    {
        public SuperPanel()
        {
            this.DoubleBuffered = true;
            this.UpdateStyles();
        }
    }
}
