namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// The metadata button of a task tab was clicked; e.Action is the button's caption.
    /// </summary>
    public delegate void MetadataActionRequestedDelegate(object sender, MetadataActionRequestedEventArgs e);
}
