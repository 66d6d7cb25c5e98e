namespace Zendavan.Rets.Client
{
	/// <summary>
	/// How HttpClient authenticates. The standard login (0) sends the user name and password to
	/// whichever HTTP scheme the server asks for, Digest or Basic, so Basic and All name it too;
	/// OAuth2 fetches a bearer token with the user name and password as client id and secret.
	/// </summary>
	public enum AuthenticationTypes
	{
		Standard = 0,
		OAuth2 = 1,
		Basic = Standard,
		All = Standard,
		OAuth2_0 = OAuth2,
	}
}
