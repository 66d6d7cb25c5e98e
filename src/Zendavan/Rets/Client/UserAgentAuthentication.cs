using System.Security.Cryptography;
using System.Text;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// RETS user agent authentication: the RETS-UA-Authorization digest that proves the client
	/// knows the password the server holds for its user agent.
	/// </summary>
	public static class UserAgentAuthentication
	{
		/// <summary>
		/// The hashed secret A1, MD5 of "user agent:password" in lower-case hex.
		/// </summary>
		public static string PasswordHash(string userAgent, string password)
		{
			return Md5Hex(userAgent + ":" + password);
		}

		/// <summary>
		/// The digest sent after "Digest " in RETS-UA-Authorization: MD5 of
		/// "A1:request id:session id:RETS version" in lower-case hex. A missing request or session
		/// id counts as empty.
		/// </summary>
		public static string Authorization(string userAgent, string password, string requestId, string sessionId, string retsVersion)
		{
			return Md5Hex(PasswordHash(userAgent, password) + ":" + requestId + ":" + sessionId + ":" + retsVersion);
		}

		private static string Md5Hex(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
				StringBuilder hex = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					hex.Append(b.ToString("x2"));
				}
				return hex.ToString();
			}
		}
	}
}
