/*
 * Carries a timed-out request to its handlers. Retry starts false; handlers can set it along with
 * a new Timeout or RequestName, while OriginalTimeout and PreviousTimeoutsCount stay read-only.
 */
namespace Zendavan.Rets.Connector
{
	public class RequestTimedOutEventArgs : System.EventArgs
	{
		public RequestTimedOutEventArgs(string name, int timeout, int originalTimeout, int prevCount)
		{
			this.RequestName = name;
			this.Timeout = timeout;
			this.OriginalTimeout = originalTimeout;
			this.PreviousTimeoutsCount = prevCount;
			this.Retry = false;
		}

		public string RequestName { get; set; }

		public int Timeout { get; set; }

		public int OriginalTimeout { get; }

		public int PreviousTimeoutsCount { get; }

		public bool Retry { get; set; }
	}
}
