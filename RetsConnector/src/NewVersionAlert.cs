using System;
using System.Windows.Forms;
using Zendavan.Rets.UserAuth;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Tells the user about a newer version of RETS Connector, as the home-call service last
	/// announced it for this machine (AppUser.AvailableVersion).
	/// </summary>
	public static class NewVersionAlert
	{
		/// <summary>
		/// Alerts when a newer version is available. With always set, it also says when there is
		/// none, or when the home-call service has announced nothing yet.
		/// </summary>
		public static void Alert(bool always)
		{
			string available = AppUser.Current.AvailableVersion;
			Version offered;
			// The four-part installer version, so an announced "1.3.8000" is not newer than
			// the running 1.3.8000.1.
			Version running = new Version(ProductVersion.InstallerVersion);
			if (Version.TryParse(available, out offered) && offered > running)
			{
				MessageBox.Show("A new version of RETS Connector is available: " + available +
					".\r\nYou are running version " + ProductVersion.InstallerVersion + ".",
					"New version of RETS Connector", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else if (always)
			{
				MessageBox.Show(string.IsNullOrEmpty(available)
						? "No new version has been announced: the registration service has not answered this machine yet."
						: "You are running the latest version of RETS Connector, " + ProductVersion.InstallerVersion + ".",
					"New versions of RETS Connector", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
