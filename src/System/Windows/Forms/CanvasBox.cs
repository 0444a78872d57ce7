using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace System.Windows.Forms
{
    public class CanvasBox : PictureBox
    {
        #region Key Bindings
        // Key down constants for process command key
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        /// <summary>
        /// A simple delegate for sending keyboard messages to a form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        public delegate void OnKeyDownHandler(object sender, KeyEventArgs keyData);
        /// <summary>
        /// Occurs when the parent class needs to notify the child of a key bound event
        /// </summary>
        public event OnKeyDownHandler onKeyDown;

        /// <summary>
        /// During the KeyDown event for the control, override to pass key arguments to the form so 
        /// that it can act appropriately.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {   
            this.KeyIsDown(e);
        }

        /// <summary>
        /// When a process commands key is called, this is the preferred 
        /// way of setting up keyboard commands for the user interface
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == CanvasBox.WM_KEYDOWN || msg.Msg == CanvasBox.WM_SYSKEYDOWN)
            {

                Keys key = keyData;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Basically overrides the tab and escape events of focus, we always want the control to own the focus
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        /// <summary>
        /// Low level access for windows messages
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
        #endregion

        /// <summary>
        /// A key down action occurred on the controls eye, notify form
        /// </summary>
        /// <param name="e"></param>
        protected void KeyIsDown(KeyEventArgs e)
        {
            if (this.onKeyDown != null)
                this.onKeyDown(this, e);
        }
    }
}
