/*
 * Handler signature for progress events: a sender plus ProgressReportEventArgs.
 */
namespace Zendavan.Rets.Connector
{
	public delegate void ProgressReportDelegate(object sender, ProgressReportEventArgs e);
}
