/*
 * Runs an action under a wait cursor, shows any exception in a message box, then restores the
 * default cursor.
 */
using System;
using System.Windows.Forms;

namespace CYLATRA.Utils {

	public static class WindowsFormsExtensions {

		public static void GUI(this Control me, Action action) {
			me.Cursor = Cursors.WaitCursor;
			try {
				action();
			} catch (Exception ex) {
				MessageBox.Show(ExceptionHandler.Info(ex));
			}
			me.Cursor = Cursors.Default;
		}

	}
}
