/*
 * A multiline text box whose height follows its content: each text or size change reads the
 * control's line count and sets the height to one more line than that.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace CYLATRA.Utils.Forms
{
    public class PanText : TextBox
    {
        public PanText()
        {
            
                TextChanged += AdjustHeight;
            SizeChanged += AdjustHeight;
            Multiline = true;
        }


        void AdjustHeight(object sender, EventArgs e)
        {
            // get number of lines
            Message m = Message.Create(Handle, 0xBA, IntPtr.Zero, IntPtr.Zero);
            DefWndProc(ref m);
            int nLines = m.Result.ToInt32();

            // Set Height to a multiply of the number of lines
            int newHeight = (int)Math.Ceiling(Font.GetHeight() * (1 + nLines));
            // Setting Height raises SizeChanged and runs this handler again; the check lets that
            // second pass stop. For example, a font height of 15 with 2 lines gives ceil(15 * 3) =
            // 45.
            if (newHeight != Height)
            {
                Height = newHeight;
            }
        }
    }
}
