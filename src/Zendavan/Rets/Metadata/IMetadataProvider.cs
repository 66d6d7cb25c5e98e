using Zendavan.Rets.Client;

namespace Zendavan.Rets.Metadata
{
	/// <summary>
	/// Where a RetsClient gets the metadata of its server.
	/// </summary>
	public interface IMetadataProvider
	{
		METADATA GetMetadata(IRetsClient client);

		/// <summary>
		/// Forgets what is held for the client's server, so the next GetMetadata loads it anew.
		/// </summary>
		void Refresh(IRetsClient client);
	}
}
