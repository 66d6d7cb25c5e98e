namespace Zendavan.Rets.Client
{
	/// <summary>
	/// A capability the server named at login (Login, Search, GetMetadata, ...) and its URL.
	/// </summary>
	public class Transaction
	{
		private readonly string name;
		private readonly string url;

		public Transaction(string name, string url)
		{
			this.name = name;
			this.url = url;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The name in upper case, as the client looks transactions up.
		/// </summary>
		public string NameCaps
		{
			get { return name == null ? null : name.ToUpperInvariant(); }
		}

		public string Url
		{
			get { return url; }
		}
	}
}
