/*
 * Turns on double buffering for a control by setting the protected DoubleBuffered property through
 * reflection. It skips remote desktop sessions, and any exception is swallowed, leaving the
 * control as it was.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Common.UI
{
    public class DoubleBuffer
    {
        public static void Enable(Control control)
        {
            try
            {
                if (!SystemInformation.TerminalServerSession)
                {
                    PropertyInfo aProp =
                          typeof(Control).GetProperty(
                                "DoubleBuffered",
                                System.Reflection.BindingFlags.NonPublic |
                                System.Reflection.BindingFlags.Instance);

                    aProp.SetValue(control, true, null);
                }
            }
            catch { }
        }
    }
}
