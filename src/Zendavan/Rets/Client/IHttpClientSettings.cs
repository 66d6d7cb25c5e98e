using System.Net;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// What HttpClient needs to authenticate its requests: the credentials, how they are sent,
	/// and whether the user may be asked again when the server refuses them.
	/// </summary>
	public interface IHttpClientSettings
	{
		string UserName { get; set; }

		/// <summary>
		/// The user's password; with OAuth2 it is sent as the client secret.
		/// </summary>
		string Password { get; set; }

		AuthenticationTypes AuthType { get; set; }

		/// <summary>
		/// The token endpoint asked for a bearer token when AuthType is OAuth2.
		/// </summary>
		string OAuthUrl { get; set; }

		string OAuthScope { get; set; }

		bool CanShowDialog { get; set; }

		/// <summary>
		/// Asks the user for better settings after the request failed with the exception; true
		/// when the request should be sent again.
		/// </summary>
		bool ShowDialog(IHttpRequest request, WebException ex);

		bool PreferPost { get; set; }
	}
}
