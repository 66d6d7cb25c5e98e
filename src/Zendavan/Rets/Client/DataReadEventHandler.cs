/*
 * Handler signature for each chunk of a server response, given as DataReadEventargs.
 */
namespace Zendavan.Rets.Client
{
	public delegate void DataReadEventHandler(object sender, DataReadEventargs e);
}
