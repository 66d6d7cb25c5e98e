namespace Zendavan.Rets.Client
{
	/// <summary>
	/// HTTP settings plus the RETS user agent the client names in its User-Agent header and the
	/// password that signs its RETS-UA-Authorization header.
	/// </summary>
	public interface IRetsClientSettings : IHttpClientSettings
	{
		string UserAgent { get; set; }

		string UserAgentPassword { get; set; }
	}
}
