namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// A field was selected in the field list.
    /// </summary>
    public delegate void FieldSelectedDelegate(object sender, FieldSelectedEventArgs e);
}
