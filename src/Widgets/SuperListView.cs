/*
 * Declares a ListView subclass with no members of its own, so it behaves as ListView does.
 */
using System.Windows.Forms;

namespace Common.Widgets
{
    public class SuperListView : ListView
    {
    }
}
