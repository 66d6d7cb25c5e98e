namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Reply codes the client writes into its own error documents when the server gave no usable
	/// RETS reply. They are below zero, apart from the server's codes (0 and 20000 up).
	/// </summary>
	public enum RetsApiResult
	{
		General_Error = -1,
		Request_Failed = -2,
		Invalid_Response = -3,
		Malformed_Response = -4,
	}
}
