/*
 * Key-down delegate declared in System.Windows.Forms, taking sender and KeyEventArgs.
 */
namespace System.Windows.Forms
{
    public delegate void OnKeyDown(object sender, KeyEventArgs e);
}
