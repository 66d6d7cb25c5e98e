/*
 * Exposes three user-scoped settings through one shared instance; each property reads or writes
 * the base class's indexer under its own name and casts the stored value. When the user has no
 * stored value, the attributes supply the defaults: false, an empty folder and an empty list of
 * strings.
 */
namespace Zendavan.Rets.Connector.Properties
{
	/// <summary>
	/// The user's settings of the connector programs: whether they were taken over from an earlier
	/// version, the folder for results, and the user's own server definitions.
	/// </summary>
	public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that its members can be used from several threads;
		/// every caller shares this one object through Default.
		/// </summary>
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool Upgraded
		{
			get
			{
				return ((bool)(this["Upgraded"]));
			}
			set
			{
				this["Upgraded"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string BaseFolder
		{
			get
			{
				return ((string)(this["BaseFolder"]));
			}
			set
			{
				this["BaseFolder"] = value;
			}
		}

		/// <summary>
		/// The default is an XML-serialized empty string array, so Servers starts as an empty
		/// collection rather than null.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
		public global::System.Collections.Specialized.StringCollection Servers
		{
			get
			{
				return ((global::System.Collections.Specialized.StringCollection)(this["Servers"]));
			}
			set
			{
				this["Servers"] = value;
			}
		}
	}
}
