using System;

namespace Zendavan.Rets.UserAuth
{
	/// <summary>
	/// The user's contact details, kept as one code. Setting the code stores it with the
	/// application user, so every program of the machine sees the same details.
	/// </summary>
	public class UserInfo
	{
		private readonly Action<string> store;
		private string code;

		internal UserInfo(string code, Action<string> store)
		{
			this.code = code ?? "";
			this.store = store;
		}

		public string Code
		{
			get { return code; }
			set
			{
				code = value ?? "";
				store?.Invoke(code);
			}
		}

		/// <summary>
		/// Details count as given once the code holds anything.
		/// </summary>
		public bool IsAcceptable
		{
			get { return code.Trim().Length > 0; }
		}
	}
}
