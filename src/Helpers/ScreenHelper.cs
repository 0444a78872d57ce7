/*
 * Computes the top-left point that centres a child form on the screen containing the parent.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Common.Helpers
{
    public class ScreenHelper
    {
        public static Point CenterScreen(Form parent, Form child)
        {
            Screen currentScreen = Screen.FromControl(parent);
            Rectangle bounds = currentScreen.Bounds;
            // Example: a 1920-wide screen at Left 1920 and an 800-wide child give X = 560 + 1920 =
            // 2480.
            Point result = new Point(((bounds.Width - child.Width) / 2) + currentScreen.Bounds.Left, ((currentScreen.Bounds.Height - child.Height) / 2) + currentScreen.Bounds.Top);

            return result;
        }
    }
}
