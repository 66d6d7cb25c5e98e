namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Counts a client's traffic: each request and response, and the bytes sent and received.
	/// </summary>
	public interface IStats
	{
		void RegisterRequest(IHttpRequest request);

		void RegisterRequestData(byte[] data, int offset, int length);

		/// <summary>
		/// The response may be null when a request failed without one.
		/// </summary>
		void RegisterResponse(IHttpResponse response);

		/// <summary>
		/// The data may be null when only the count is known.
		/// </summary>
		void RegisterResponseData(byte[] data, int offset, int length);
	}
}
