using System;

namespace Zendavan.Rets.Connector.Controls
{
    /// <summary>
    /// "New Search Wizard" was clicked on the search list.
    /// </summary>
    public delegate void AddStepClickedDelegate(object sender, EventArgs args);
}
