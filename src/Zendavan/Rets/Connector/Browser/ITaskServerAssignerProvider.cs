namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// The form hosting the browser offers the main window's task list through this interface,
	/// so the plug-ins can find the tasks a server change touches.
	/// </summary>
	public interface ITaskServerAssignerProvider
	{
		ITaskServerAssigner TaskServerAssigner {get;}
	}
}
