/*
 * A modal Windows Forms dialog that edits RETS connection credentials and can also drive a login.
 * Credential properties pass straight through to the embedded settings control. LogAndGetMetadata
 * starts ClientLogin on a worker thread and blocks in ShowDialog until the worker or a button sets
 * DialogResult. When credentials are rejected, ShowDialog(request, ex) re-enables the controls and
 * polls flags that the buttons set. Every UI update that may come from the worker goes through
 * Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CYLATRA;
using Zendavan.Rets.Client;

namespace Zendavan.Rets.Connector
{
	public class ClientSettingsForm : Form, IRetsClientSettings, IHttpClientSettings, IStatusView
	{
		/// <summary>
		/// Set only by LogAndGetMetadata; while non-null, the button handlers and
		/// ShowDialog(request, ex) work with the worker instead of closing the dialog.
		/// </summary>
		Thread			threadClient;
		/// <summary>
		/// Written by the button handlers and read by the polling loop in ShowDialog(request, ex),
		/// which clears both before each wait.
		/// </summary>
		bool			clickedOK, clickedCancel;
		/// <summary>
		/// Optional; when null, ShowDialog(request, ex) logs nothing.
		/// </summary>
		StringBuilder	logBuilder;
		ClientUserAgent	ua;

		private IContainer components;
		private Label lblComment;
		private Button btnOK;
		private Button btnCancel;
		private BackgroundWorker backgroundWorker1;
		private RetsClientSettingsControl settings;

		public ClientSettingsForm()
		{
			InitializeComponent();
			// Gives the settings control a callback that passes a user agent through
			// ClientUserAgent.MakeCurrent.
			settings.FixUserAgent = ua => ClientUserAgent.MakeCurrent(ua);
		}
		public ClientSettingsForm(string url, IRetsClientSettings cfg, string uaPassword) : this()
		{
			settings.Set(url, cfg, uaPassword);
			// Runs after settings.Set, so the user agent name and password shown come from the new
			// ClientUserAgent object rather than from cfg.
			ClientUserAgent = new ClientUserAgent(cfg.UserAgent, uaPassword);
		}
		public string LoginUrl
		{
			get { return settings.LoginUrl; }
			set { settings.LoginUrl = value; }
		}
		public StringBuilder LogBuilder
		{
			set { logBuilder = value; }
		}

		public string UserName
		{
			get { return settings.UserName; }
			set { settings.UserName = value; }
		}
		public string Password
		{
			get { return settings.Password; }
			set { settings.Password = value; }
		}
		public AuthenticationTypes AuthType
		{
			get { return settings.AuthType; }
			set { settings.AuthType = value; }
		}
		public string OAuthUrl
		{
			get { return settings.OAuthUrl;  }
		    set { settings.OAuthUrl = value; }
		}

		public string OAuthScope
		{
			get { return settings.OAuthScope; }
			set { settings.OAuthScope = value; }
		}
		/// <summary>
		/// Write-only: keeps the object for txtUserAgent_Validated and copies its Name and Password
		/// into the control.
		/// </summary>
		public ClientUserAgent ClientUserAgent
		{
			set
			{
				ua = value;
				UserAgent = value.Name;
				UserAgentPassword = value.Password;
			}
		}
		public string UserAgent
		{
			get { return settings.UserAgent; }
			set { settings.UserAgent = value; }
		}
		public string UserAgentPassword
		{
			get { return settings.UserAgentPassword; }
			set { settings.UserAgentPassword = value; }
		}
		public string UserAgentPasswordHash
		{
			get { return settings.UserAgentPasswordHash; }
			set { }
		}
		public bool CanShowDialog
		{
			get { return settings.CanShowDialog; }
			set { settings.CanShowDialog = value; }
		}
		/// <summary>
		/// Called when a request fails for credentials; it shows the error, optionally logs the
		/// exchange, then either waits on the login worker or opens the dialog itself.
		/// </summary>
		public bool ShowDialog(IHttpRequest request, WebException ex)
		{
			
			ShowWarningStatus(ex.Message + "\r\n\r\nPlease specify correct credentials.");
			if (logBuilder != null)
			{
				if (request != null)
				{
					logBuilder.Append("-- REQUEST: --\r\n").Append(request.RequestUri).Append("\r\n\r\n");
					if(request.Headers != null)
					{
						// Hides Authorization and Proxy-Authorization values on every line,
						// case-insensitively, so "Authorization: Basic abc" is logged as
						// "Authorization: ***".
						logBuilder.Append(Regex.Replace(request.Headers.ToString(), @"(?im)^((?:Proxy-)?Authorization:)[^\r\n]*", "$1 ***"));
					}
					logBuilder.Append("\r\n");
				}

				if(ex.Response != null)
				{
					logBuilder.Append("-- RESPONSE: --\r\n");
					logBuilder.Append(ex.Message).Append("\r\n\r\n");
					if(ex.Response.Headers != null)
					{
						logBuilder.Append(ex.Response.Headers);
					}
					logBuilder.Append("\r\n");
				}
				logBuilder.Append("\r\n\r\n\r\n");
			}
			if(threadClient != null)
			{
				clickedOK = clickedCancel = false;
				EnableControls(true);
				// Checks every 100 ms and stops when OK or Cancel is clicked or the worker thread
				// ends; only an OK click returns true.
				while(threadClient.IsAlive && (!clickedOK && !clickedCancel))
				{
					Thread.Sleep(100);
				}
				return clickedOK;
			}
			// With no worker running, the ordinary modal dialog decides the result.
			return ShowDialog() == DialogResult.OK;
		}
		public bool PreferPost { get { return false; } set {} }

		void EnableControls(bool enable)
		{
			// May be called from the worker thread, so it re-enters itself on the UI thread.
			if(btnOK.InvokeRequired)
			{
				Invoke(new EnableControlsDelegate(EnableControls), enable);
				return;
			}
			settings.Enabled = btnOK.Enabled = enable;
			if(enable)
				Cursor = Cursors.Default;
			else
				Cursor = Cursors.WaitCursor;
		}

		/// <summary>
		/// Returns true at once when the client is already logged in and has metadata; otherwise
		/// the client reports status to this form until the dialog closes.
		/// </summary>
		public bool LogAndGetMetadata(RetsClient client)
		{
			if(client.LoggedIn && client.HasMetadata)
			{
				return true;
			}

			IStatusView sb = client.Status;
			client.Status = this;

			EnableControls(false);

			threadClient = new Thread(ClientLogin);
			threadClient.Start(client);
			// Blocks until ClientLogin, Failed or a button sets DialogResult.
			bool res = (ShowDialog() == DialogResult.OK);
			
			// Restore Status
			client.Status = sb;
			return res;
		}

		/// <summary>
		/// Runs on the worker thread and ends the dialog with OK only after both login and metadata
		/// succeed.
		/// </summary>
		void ClientLogin(object oclient)
		{
			try
			{
				RetsClient client = oclient as RetsClient;
				if (client == null)
				{
					throw new ArgumentException("Parameter must be a RetsClient", "oclient");
				}
				if (!client.LoggedIn)
				{
					this.ShowStatus("Logging into the server");

					client.LogIn(LoginUrl);
				}

				// LogIn can return without throwing and still leave the client logged out, so the
				// state is checked again here.
				if (!client.LoggedIn)
				{
					if(client.ResponseError != null)
					{
						Failed(client.ResponseError.Message);
					}
					else
					{
						Failed("Unable to connect to the server\r\n" + client.LoginText);
					}
					return;
				}
				ShowStatus("Getting metadata");
				// A null Metadata counts as failure; any other value closes the dialog with OK.
				if (client.Metadata== null)
				{
					Failed("Unable to get metadata.\r\n" + client.ResponseError.Message);
				}
				else
				{
					SetDialogResult(DialogResult.OK);
				}
			}
			catch(ThreadAbortException)
			{
			}
			catch(Exception ex)
			{
				Failed("Unable to get metadata from the server.\r\n" + ex.Message);
			}
		}
		/// <summary>
		/// If Cancel was not clicked, it shows the error and restores the cursor but keeps the
		/// dialog open; if it was, it closes the dialog with Cancel.
		/// </summary>
		void Failed(string message)
		{
			if(!clickedCancel)
			{
				if(lblComment.InvokeRequired)
				{
					this.Invoke(new FailedDelegate(Failed), message);
					return;
				}
				ShowErrorStatus(message);
				this.Cursor = Cursors.Default;
			}
			else
				SetDialogResult(DialogResult.Cancel);
		}

		public void SetDialogResult(DialogResult res)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SetDialogResultDelegate(SetDialogResult), res);
				return;
			}
			DialogResult = res;
		}

		/// <summary>
		/// While the worker exists, it marks the cancel and aborts the thread; ClientLogin catches
		/// the ThreadAbortException without reporting it.
		/// </summary>
		void btnCancel_Click(object sender, EventArgs e)
		{
			if(threadClient != null)
			{
				ShowErrorStatus("Cancelled");
				EnableControls(false);
				clickedCancel = true;
				if(threadClient != null)
					threadClient.Abort();
			}
			else
			{
				clickedCancel = true;
				SetDialogResult(DialogResult.Cancel);
			}
		}

		/// <summary>
		/// While the worker exists, it only raises clickedOK for the polling loop and the dialog
		/// stays open.
		/// </summary>
		void btnOK_Click(object sender, EventArgs e)
		{
			if(threadClient != null)
			{
				ShowStatus("Logging into the server");
				EnableControls(false);
				clickedOK = true;
			}
			else
			{
				clickedOK = true;
				SetDialogResult(DialogResult.OK);
			}
		}
		delegate void EnableControlsDelegate(bool enable);
		delegate void FailedDelegate(string message);
		delegate void SetDialogResultDelegate(DialogResult res);
		delegate void ShowStatusCall(string message, Color color);
		/// <summary>
		/// Black is plain status, Red is an error and Brown is a warning.
		/// </summary>
		void ShowStatus(string message, Color color)
		{
			if(lblComment.InvokeRequired)
			{
				this.Invoke(new ShowStatusCall(ShowStatus), new object[] { message, color });
				return;
			}
			lblComment.Text = message;
			lblComment.ForeColor = color;
		}
		public void ShowStatus(string message)
		{
			ShowStatus(message, Color.Black);
		}
		public void ShowErrorStatus(string message)
		{
			ShowStatus(message, Color.Red);
		}
		public void ShowWarningStatus(string message)
		{
			ShowStatus(message, Color.Brown);
		}

		/// <summary>
		/// If a result is already set when the form loads, it hides rather than showing.
		/// </summary>
		private void ClientSettingsForm_Load(object sender, EventArgs e)
		{
			if(DialogResult != DialogResult.None)
			{
				Hide();
			}
		}

		private void ClientSettingsForm_Activated(object sender, EventArgs e)
		{
			if(DialogResult != DialogResult.None)
			{
				Hide();
			}
			backgroundWorker1.RunWorkerAsync();
		}

		/// <summary>
		/// Sends the typed values through ua and back, so the control shows whatever ua keeps.
		/// </summary>
		private void txtUserAgent_Validated(object sender, EventArgs e)
		{
			ua.Name = settings.UserAgent;
			ua.Password = settings.UserAgentPassword;
			settings.UserAgent = ua.Name;
			settings.UserAgentPassword = ua.Password;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// btnCancel has DialogResult Cancel and is the form's CancelButton, so both a click and
		/// Esc return Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblComment = new Label();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.backgroundWorker1 = new BackgroundWorker();
			this.settings = new RetsClientSettingsControl();
			this.SuspendLayout();
			// 
			// lblComment
			// 
			this.lblComment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblComment.Location = new Point(9, 11);
			this.lblComment.Margin = new Padding(4, 0, 4, 0);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new Size(452, 77);
			this.lblComment.TabIndex = 0;
			this.lblComment.Text = "label1";
			this.lblComment.TextAlign = ContentAlignment.MiddleCenter;
			this.lblComment.UseMnemonic = false;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Location = new Point(361, 458);
			this.btnOK.Margin = new Padding(4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(100, 28);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Cursor = Cursors.Arrow;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(253, 458);
			this.btnCancel.Margin = new Padding(4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(100, 28);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// settings
			// 
			this.settings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.settings.AuthType = default(AuthenticationTypes);
			this.settings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.settings.BackColor = SystemColors.Control;
			this.settings.CanModifyUrl = true;
			this.settings.CanShowDialog = false;
			this.settings.Location = new Point(12, 111);
			this.settings.LoginUrl = "";
			this.settings.MaximumSize = new Size(2048, 332);
			this.settings.MinimumSize = new Size(262, 332);
			this.settings.Name = "settings";
			this.settings.OAuthScope = "";
			this.settings.OAuthUrl = "";
			this.settings.Password = "";
			this.settings.PreferPost = true;
			this.settings.ShowPasswords = false;
			this.settings.Size = new Size(447, 332);
			this.settings.TabIndex = 8;
			this.settings.UserAgent = "";
			this.settings.UserAgentPassword = "";
			this.settings.UserAgentPasswordHash = "";
			this.settings.UserName = "";
			// 
			// ClientSettingsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(477, 490);
			this.ControlBox = false;
			this.Controls.Add(this.settings);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblComment);
			this.Margin = new Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(327, 272);
			this.Name = "ClientSettingsForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Logging into a RETS server";
			this.Activated += new EventHandler(this.ClientSettingsForm_Activated);
			this.Load += new EventHandler(this.ClientSettingsForm_Load);
			this.ResumeLayout(false);
		}
	}
}
