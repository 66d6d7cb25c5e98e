/*
 * A read-only PanText with a light grey background, black text and a single border, so it keeps
 * the content-based height.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CYLATRA.Utils.Forms
{
    public class PanLabel : PanText
    {
        public PanLabel(string text)
        {
            this.Text = text;
            this.ReadOnly = true;
            this.BackColor = Color.WhiteSmoke;
            this.ForeColor = Color.Black;
            this.BorderStyle = BorderStyle.FixedSingle;
        }
    }
}
