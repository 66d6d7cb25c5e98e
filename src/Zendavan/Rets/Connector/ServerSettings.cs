/*
 * Edits one RETS server definition. SetServerInfo copies a RetsServerInfo into the controls and
 * records its URL, user name, user agent, RETS version and payload, which callers can read back
 * through the Old* properties. GetServerInfo writes the edited values into a RetsServerInfo once
 * the dialog returns OK. Edit handlers set a local changed flag, and Changed combines it with the
 * settings control's own flag. The payload label can be swapped for a combo box filled from the
 * server on request; the validation handlers for the URL, user name, user agent and version swap
 * it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
    public partial class ServerSettings : Form
    {
        /// <summary>
        /// Set by the form's own edit handlers and cleared at the end of SetServerInfo; Changed ORs
        /// it with settings.Changed.
        /// </summary>
        private bool changed = false;
        /// <summary>
        /// Label text meaning no alternate payload; it is stored as an empty Payload, and an empty
        /// or null Payload is shown as this text.
        /// </summary>
        const string DefaultPayload = "RETS Standard Names";

        /// <summary>
        /// Lets btnOK_Click accept an unchanged name without treating it as a duplicate; it stays
        /// empty for a new definition, so any name already in RetsServerInfo.List is rejected.
        /// </summary>
        string originalName = "";
        /// <summary>
        /// Snapshot of the loaded values, set only by SetServerInfo and exposed through the Old*
        /// properties.
        /// </summary>
        string oldUrl;
        string oldUserName;
        string oldUserAgent;
        string oldRetsVersion;
        string oldPayload;
        decimal version;
        bool uaChanged;

        #region Public Members
        public ServerSettings()
        {
            InitializeComponent();
            // Mono closes a modal form as soon as a button's DialogResult is set, before its Click
            // handler could keep it open; btnOK_Click sets OK itself once the input is complete.
            btnOK.DialogResult = DialogResult.None;
            // Gives the settings control a function that maps a user agent name through
            // ClientUserAgent.MakeCurrent.
            settings.FixUserAgent = name => ClientUserAgent.MakeCurrent(name);
            // Captures the designer default ("RETS/1.5") so ServerSettings_Load has a version to
            // restore even if SetServerInfo is never called.
            oldRetsVersion = cmbRetsVersion.Text;
            version = RetsServerInfo.DefaultVersion;
        }

        /// <summary>
        /// Call before the form is shown; ServerSettings_Load then re-applies oldRetsVersion to the
        /// combo.
        /// </summary>
        public void SetServerInfo(RetsServerInfo info)
        {
            originalName = info.Name;
            txtServerName.Text = info.Name;

            // Server Settings
            settings.Set(info.Url, info, info.UserAgentPassword);
            var userAgent = new ClientUserAgent(info.UserAgent, info.UserAgentPassword);

            cmbRetsVersion.Text = info.RetsVersion;
            lblPayloadName.Text = string.IsNullOrEmpty(info.Payload) ? DefaultPayload : info.Payload;
            chkOffset.Checked = info.Offset;
            chkDmql.Checked = info.FullDmql;

            // Save old values to see if they change
            oldUrl = info.Url;
            oldUserName = info.UserName;
            oldUserAgent = info.UserAgent;
            oldRetsVersion = info.RetsVersion;
            oldPayload = info.Payload;

            // Assigning Text and Checked above fires TextChanged and CheckStateChanged handlers
            // that set changed, so it is reset once loading is done.
            changed = false;

            // A definition saved with another Version is flagged as changed even if nothing is
            // edited, because GetServerInfo always stamps DefaultVersion. Only these definitions
            // get the offer to replace an old user agent.
            if (info.Version != RetsServerInfo.DefaultVersion)
            {
                // if the latest UA is not being used
                if (!userAgent.IsCurrent() && userAgent.IsOld())
                {
                    if (MessageBox.Show(@"
This server uses an old UserAgent. 
While it may be necessary to keep using this info to be able to connect to the server,
it is recommended that a new UserAgent is used if the server is ready to process it.

Do you want to switch to the new UserAgent?
", "User Agent", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Answering Yes replaces the name and password in the settings control
                        // with those of a new default ClientUserAgent.
                        userAgent = new ClientUserAgent();
                        settings.UserAgent = userAgent.Name;
                        settings.UserAgentPassword = userAgent.Password;
                    }
                }
                changed = true;
            }
        }

        public void GetServerInfo(RetsServerInfo info)
        {
            info.Name = txtServerName.Text;

            // Server Settings
            info.CopyFrom(settings);
            // The URL comes from the settings control's LoginUrl, and the user agent password is
            // copied explicitly after CopyFrom.
            info.Url = settings.LoginUrl;
            info.UserAgentPassword = settings.UserAgentPassword;

            info.RetsVersion = cmbRetsVersion.Text;
            info.Offset = chkOffset.Checked;
            info.FullDmql = chkDmql.Checked;

            // Stamping the current version means a later SetServerInfo on this info skips the
            // upgrade prompt and the forced changed flag.
            info.Version = RetsServerInfo.DefaultVersion;
            // Reverses the mapping in SetServerInfo: a label reading "RETS Standard Names" is
            // stored as "", and any other label text is stored as is.
            info.Payload = lblPayloadName.Text == DefaultPayload ? "" : lblPayloadName.Text;
        }
        public string OldUrl { get { return oldUrl; } }
        public string OldUserName { get { return oldUserName; } }
        public string OldUserAgent { get { return oldUserAgent; } }
        public string OldRetsVersion { get { return oldRetsVersion; } }
        public string OldPayload { get { return oldPayload; } }

        public bool Changed
        {
            get { return changed || settings.Changed; }
        }
        #endregion

        #region Generic EventHandlers
        private void btnMoreOptions_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // The button text doubles as the toggle state: "More Options" means the extra
                // options are hidden, so a click shows them and ShowOptions switches the text to
                // "Hide Options".
                ShowOptions(btnMoreOptions.Text == "More Options");
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
            Cursor = Cursors.Default;
        }

        private void ShowOptions(bool show)
        {
            btnMoreOptions.Text = show ? "Hide Options" : "More Options";
            chkDmql.Visible = 
            chkOffset.Visible = lblExtraOptions.Visible = show;
        }

        private void ServerSettings_Load(object sender, EventArgs e)
        {
            // Restores the version from SetServerInfo, or the designer default, and starts with
            // the extra options collapsed.
            cmbRetsVersion.Text = oldRetsVersion;
            ShowOptions(false);
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Checks the Login URL and closes any payload list before the connection test,
                // which uses the values currently entered rather than the saved ones.
                this.txtUrl_Validate(sender, e);

                string resultMessage;
                string testResult;
                RetsServerInfo.TestConnection(settings.LoginUrl, settings,
                    new ClientUserAgent(settings.UserAgent, settings.UserAgentPassword), cmbRetsVersion.Text,
                    out resultMessage, out testResult);
                RichTextForm.ShowDialog(testResult.ToString(), "Connection Check on " + settings.LoginUrl, resultMessage);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
            Cursor = Cursors.Default;
        }

        private void txtUrl_Validate(object sender, EventArgs e)
        {
            try
            {
                // Constructing a Uri is only a format check; a malformed or empty LoginUrl throws
                // UriFormatException.
                new Uri(settings.LoginUrl);
                HidePayloads();
            }
            catch (UriFormatException x)
            {
                Diagnostics.Trace(GetType(), "Incorrect Login URL: {0}", x.Message);
                MessageBox.Show("Please enter a valid URL for Login URL.");
                // Resetting it to None keeps the form open if this runs while the dialog is closing.
                this.DialogResult = DialogResult.None;
            }
        }

        private void txtServerName_TextChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
        }

        private void txtUrl_TextChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            UpdateUserAgent();
        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            UpdateUserAgent();
        }

        private void txtUserName_Validated(object sender, EventArgs e)
        {
            HidePayloads();
        }

        private void chkOffset_CheckStateChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            UpdateUserAgent();
        }

        private void chkDmql_CheckStateChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            UpdateUserAgent();
        }

        private void numQueryTimeOffset_ValueChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            UpdateUserAgent();
        }

        private void cmbRetsVersion_Validated(object sender, EventArgs e)
        {
            MarkAsChanged();
            HidePayloads();
        }

        private void cmbRetsVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            MarkAsChanged();
            HidePayloads();
        }

        private void txtUserAgent_Validated(object sender, EventArgs e)
        {
            // The user agent is refreshed only when uaChanged has been set, and the flag is
            // cleared afterwards so the next validation skips it.
            if (uaChanged)
            {
                UpdateUserAgent();
                uaChanged = false;
            }
            HidePayloads();
        }

        #endregion

        #region Private Helper Methods
        private void MarkAsChanged()
        {
            changed = true;
        }

        /// <summary>
        /// Public so callers can ask the settings control to recompute its user agent.
        /// </summary>
        public void UpdateUserAgent()
        {
            settings.UpdateUserAgent();
        }


        /// <summary>
        /// Closes with OK only when the input is complete. The missing-field check runs after the
        /// duplicate-name check, so its message wins: with an empty Login URL and a name that is
        /// already taken, the user sees "Missing data". The duplicate check is skipped when the
        /// server name is empty and uses exact, case-sensitive comparison.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string resultMessage = null;
            string title = "";

            var missingInput = new List<string>();
            if (string.IsNullOrEmpty(settings.LoginUrl)) missingInput.Add("Login URL");
            if (string.IsNullOrEmpty(settings.UserName)) missingInput.Add("User Name");
            if (string.IsNullOrEmpty(txtServerName.Text))
                missingInput.Add("Server Name");
            else if (txtServerName.Text != originalName && RetsServerInfo.List.Any(x => x.Name == txtServerName.Text))
            {
                resultMessage = "Server definition with the same name already exists. Please change the RETS Server Name";
                title = "Duplicate Name";
            }
            if (missingInput.Count > 0)
            {

                resultMessage = "The following fields are required: " + string.Join(", ", missingInput.ToArray());
                title = "Missing data";
            }

            if (resultMessage != null)
            {
                DialogResult = DialogResult.None; // don't quit
                MessageBox.Show(resultMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        #region Payloads
        /// <summary>
        /// Used by ShowPayloads to re-enter itself on the UI thread through Invoke.
        /// </summary>
        private delegate void ShowPayloadsDelegate(List<string> payloads);

        private void chkShowPwd_CheckStateChanged(object sender, EventArgs e)
        {
            settings.ShowPasswords = chkShowPwd.Checked;
        }

        private void cmbPayload_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means nothing is selected and maps to DefaultPayload.
            string payloadName = cmbPayload.SelectedIndex >= 0
                ? cmbPayload.SelectedItem.ToString()
                : DefaultPayload;
            // Only a different name marks the form as changed, so re-selecting the current
            // payload, as ShowPayloads does, leaves the flag alone.
            if (payloadName != lblPayloadName.Text)
            {
                changed = true;
                lblPayloadName.Text = payloadName;
            }
        }

        /// <summary>
        /// On failure the list filled by GetPayloads is shown as the message text. With the default
        /// payload the user is only informed and the list closes; with a custom payload the user
        /// chooses, and No reverts the label to DefaultPayload.
        /// </summary>
        private void GetPayloadNames(string url, string username, string password, ClientUserAgent ua, string retsVersion)
        {
            var payloads = new List<string>();
            var success = RetsServerInfo.GetPayloads(url, username, password, ua, retsVersion, payloads);
            if (success)
                ShowPayloads(payloads);
            else
            {
                if (lblPayloadName.Text == DefaultPayload)
                {
                    MessageBox.Show(this, String.Join("\r\n", payloads.ToArray()), "Alternate payloads not available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    HidePayloads();
                }
                else if (MessageBox.Show(this, String.Join("\r\n", payloads.ToArray()) +
                    "\r\n\r\nDo you want to keep the current payload names?", "Alternate payloads not available"
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
                {
                    lblPayloadName.Text = DefaultPayload;
                }
            }
        }

        private void ShowPayloads(List<string> payloads)
        {
            // Lets this run from a non-UI thread by re-invoking itself on the form's thread.
            if (InvokeRequired)
            {
                Invoke(new ShowPayloadsDelegate(ShowPayloads), new object[] { payloads });
            }
            else
            {
                // Null means closing the list (label and Change button visible). Otherwise the
                // combo lists DefaultPayload first, then the server's names, and selects the entry
                // matching the current label case-insensitively; selecting fires
                // cmbPayload_SelectedIndexChanged.
                if (payloads != null)
                {
                    lblPayloadName.Visible = false;
                    btnChangePayload.Visible = false;
                    cmbPayload.Visible = true; cmbPayload.Items.Clear();
                    cmbPayload.Items.Add(DefaultPayload);
                    foreach (var p in payloads)
                    {
                        cmbPayload.Items.Add(p);
                    }
                    foreach (var item in cmbPayload.Items)
                    {
                        if (lblPayloadName.Text.Equals(item.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            cmbPayload.SelectedItem = item;
                            break;
                        }
                    }
                    // With no match, for example a label of "Foo" against a server list of "A" and
                    // "B", it falls back to index 0, the default payload.
                    if (cmbPayload.SelectedIndex < 0) cmbPayload.SelectedIndex = 0;
                }
                else
                {
                    cmbPayload.Visible = false; btnChangePayload.Visible = true; lblPayloadName.Visible = true;
                }
            }
        }

        private void HidePayloads()
        {
            ShowPayloads(null);
        }

        private void btnChangePayload_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Queries the server with the values currently entered in the form, not the saved
                // definition.
                GetPayloadNames(settings.LoginUrl, settings.UserName, settings.Password,
                    new ClientUserAgent(settings.UserAgent, settings.UserAgentPassword),
                    cmbRetsVersion.Text);
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "Unable to discover available payloads:\r\n" + x.Message,
                    "Payload discovery failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor = Cursors.Default;
        }
        #endregion
        #endregion
    }
}
