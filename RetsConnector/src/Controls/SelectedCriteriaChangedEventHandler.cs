namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Another criterion was selected in the criteria summary.
    /// </summary>
    public delegate void SelectedCriteriaChangedEventHandler(object sender, SelectedCriteriaChangedEventArgs e);
}
