namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// Another search was selected in the search list; e.Step is the selected search.
    /// </summary>
    public delegate void StepChangedDelegate(object sender, StepEventArgs e);
}
