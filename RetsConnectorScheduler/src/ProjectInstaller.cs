/*
 * Registers the scheduler as a Windows service that runs under LocalSystem and starts
 * automatically, with "RETS Connector Scheduler" as both its service and display name. The process
 * installer goes into Installers ahead of the service installer, and each of them writes an
 * event-log entry before and after it installs. Once the service installer finishes, the service
 * is started by name. If that start fails, the error is logged and passed on.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Zendavan.Rets.Connector.Scheduler
{
	/// <summary>
	/// The attribute lets install tools find this class and run its Installers collection.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private System.ComponentModel.IContainer components;
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
		private System.ServiceProcess.ServiceInstaller serviceInstaller1;

		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.serviceProcessInstaller1 = new ServiceProcessInstaller();
			this.serviceInstaller1 = new ServiceInstaller();

			// serviceProcessInstaller1
			this.serviceProcessInstaller1.Account		= ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password		= null;
			this.serviceProcessInstaller1.Username		= null;
			this.serviceProcessInstaller1.AfterInstall  += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
			this.serviceProcessInstaller1.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_BeforeInstall);

			// serviceInstaller1
			this.serviceInstaller1.Description			   = "Executes tasks for the Rets Connector application.";
			this.serviceInstaller1.DisplayName			   = "RETS Connector Scheduler";
			this.serviceInstaller1.ServiceName			   = "RETS Connector Scheduler";
			this.serviceInstaller1.StartType				= ServiceStartMode.Automatic;
			this.serviceInstaller1.AfterInstall			+= new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
			this.serviceInstaller1.BeforeInstall			+= new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeInstall);

			// ProjectInstaller
			this.Installers.AddRange(new Installer[] {this.serviceProcessInstaller1,
				this.serviceInstaller1});

		}

		#endregion

		/// <summary>
		/// The name handed to ServiceController must match the ServiceName set in
		/// InitializeComponent, or the start fails.
		/// </summary>
		private void serviceInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			// Write a message in the event log.
			CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", "Installed");

			try
			{
				// Create a new instance of the ServiceController class.
				ServiceController sc = new ServiceController("RETS Connector Scheduler");
				// Start the service.
				sc.Start();
			}
			catch(Exception ex)
			{
				// Write a message in the event log.
				CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", ex.ToString());
				// Rethrows after logging, so the caller running the install sees the failed start
				// instead of a silent success.
				throw;
			}
		}

		private void serviceInstaller1_BeforeInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", "Preparing to install");
		}

		private void serviceProcessInstaller1_BeforeInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", "Preparing to install process");
		}

		private void serviceProcessInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector Scheduler", "Process Installed");
		}
	}
}
