using System;
using CYLATRA;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// A logged-in RETS session as the metadata cache and the simple client use it: the members
	/// of RetsClient they call.
	/// </summary>
	public interface IRetsClient
	{
		IRetsClientSettings Settings { get; }

		string LoginUrl { get; }

		bool LoggedIn { get; }

		/// <summary>
		/// Logs in again at the login URL of the last login.
		/// </summary>
		string LogIn();

		string LoginInfo(string infoName);

		string RetsVersion { get; set; }

		string RetsVersionNumber { get; }

		string PayloadName { get; set; }

		METADATA Metadata { get; set; }

		IStatusView Status { get; }

		IStats Statistics { get; set; }

		/// <summary>
		/// Seconds a request may take.
		/// </summary>
		int Timeout { get; set; }

		string LastUrl { get; }

		Exception ResponseError { get; }

		RetsResponseStream GetResponseStream(string action, string parameters);
	}
}
