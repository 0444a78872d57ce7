using System.Windows.Forms;

namespace Common.Widgets
{
    /// <summary>
    /// Public subclass of the mousewheel events to support
    /// IntelliSense mouse events
    /// </summary>
    public class ScrollableControlEx : ScrollableControl
    {
        /// <summary>
        /// A mouse wheel event has been detected for this control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }        
    }
}
