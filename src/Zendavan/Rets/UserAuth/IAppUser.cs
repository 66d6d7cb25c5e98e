using System;

namespace Zendavan.Rets.UserAuth
{
	/// <summary>
	/// What the server list asks of the application user: its privileges, the upgrade request and
	/// the news that the machine-wide server list changed.
	/// </summary>
	public interface IAppUser
	{
		bool IsAllowed(UserPrivilege privilege);

		void RequestFeatureUpgrade();

		event EventHandler ServersChanged;
	}
}
