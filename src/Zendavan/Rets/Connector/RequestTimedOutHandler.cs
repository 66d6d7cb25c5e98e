/*
 * Handler signature for request time-out events, receiving RequestTimedOutEventArgs.
 */
namespace Zendavan.Rets.Connector
{
	public delegate void RequestTimedOutHandler(object sender, RequestTimedOutEventArgs e);
}
