/*
 * Runs an action under a wait cursor, showing any exception in a message box instead of rethrowing
 * it.
 */
using System;
using System.Windows.Forms;

namespace CYLATRA.Utils
{
    public static class WindowsFormsExtensions
    {
        public static void GUI(this Control me, Action action)
        {
            me.Cursor = Cursors.WaitCursor;
            try { action(); }
            catch (Exception ex) { MessageBox.Show(ex.Info()); }
            me.Cursor = Cursors.Default;
        }
    }
}
