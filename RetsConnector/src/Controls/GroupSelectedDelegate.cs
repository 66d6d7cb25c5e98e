namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// A group of fields (not a field) was selected in the field list.
    /// </summary>
    public delegate void GroupSelectedDelegate(object sender, GroupSelectedEventArgs e);
}
