using System.Windows.Forms;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// The RETS versions a server may be asked for ("RETS/1.5", "RETS/1.7.2", ...). The form holding
    /// it fills the items; a version not listed can be typed in.
    /// </summary>
    public class RetsVersionCombo : ComboBox
    {
    }
}
