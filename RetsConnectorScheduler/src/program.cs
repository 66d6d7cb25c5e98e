using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Windows;
using CYLATRA.Utils;
using CALVOLIX.NamedPipe;
using Zendavan.Rets;

namespace Zendavan.Rets.Connector.Scheduler
{
	/// <summary>
	/// This is the RetsConnectorScheduler, it runs tasks as they are due.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The main entry point for Scheduler.
		/// </summary>
		public static void Main()
		{
			// Created before ServiceBase.Run so it exists before the service starts; the path is
			// under the all-users data folder.
			var tw = new CYLATRA.Utils.Diagnostics.TraceConfigWatcher(
				Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), "Zendavan\\RetsConnector\\Tracing.cfg" ),
				"Scheduler",
				"Rets Connector Scheduler" );
			// Blocks until the service stops, and only works when the Service Control Manager
			// starts the process.
			ServiceBase.Run( new Service() );
		}
	}
}
