namespace Zendavan.Rets.Connector.Scheduler.Properties
{
	/// <summary>
	/// The Scheduler's settings, read from its configuration file (RetsConnectorScheduler.exe.config):
	/// whether each task run is written to the event log.
	/// </summary>
	public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool WinLog_Run
		{
			get
			{
				return ((bool)(this["WinLog_Run"]));
			}
		}
	}
}
