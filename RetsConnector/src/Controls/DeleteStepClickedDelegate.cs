namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// "Delete Search" was clicked on the search list; args.Step is the search to remove.
    /// </summary>
    public delegate void DeleteStepClickedDelegate(object sender, StepEventArgs args);
}
