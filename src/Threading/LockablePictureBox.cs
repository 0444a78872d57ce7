/*
 * Paints only while holding LockObject, so code that locks the same object keeps painting out of
 * its updates.
 */
using System.Windows.Forms;

namespace Common.Threading
{
	public class LockablePictureBox : PictureBox
	{
		private object lockObject = new object();

		public object LockObject
		{
			get { return lockObject; }
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			lock(lockObject)
			{
				base.OnPaint (pe);
			}
		}
	}
}
