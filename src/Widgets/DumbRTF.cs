using System.Windows.Forms;

namespace Common.Widgets
{
    /// <summary>
    /// A RichTextBox that, with AllowUI false, takes no mouse or keyboard input from the user.
    /// </summary>
    public class DumbRTF : RichTextBox
    {
        public bool AllowUI { get; set; } = true;

        protected override void WndProc(ref Message m)
        {
            bool key = m.Msg >= 0x0100 && m.Msg <= 0x0109;
            bool mouse = m.Msg >= 0x0200 && m.Msg <= 0x020E;
            if (!AllowUI && (key || mouse))
            {
                return;
            }
            base.WndProc(ref m);
        }
    }
}
