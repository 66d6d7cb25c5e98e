/*
 * Shows a RETS client's settings as a two-column table of labelled boxes, and exposes the contents
 * of those boxes as the IRetsClientSettings properties. Set fills the boxes with the loading flag
 * raised, so the change handlers do not count its own assignments as edits. After that, any text
 * or selection change sets Changed. The authentication choice enables the OAuth boxes only for
 * OAuth2, and leaving the user agent box runs its text through FixUserAgent. UserAgentPasswordHash
 * is derived on each read from the current user agent and password.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace Zendavan.Rets.Client
{
    /// <summary>
    /// Edits a RETS server's client settings: login URL, credentials, authentication, and the user
    /// agent with its password. Set fills it and clears Changed; any edit by the user sets Changed.
    /// </summary>
    public class RetsClientSettingsControl : UserControl, IRetsClientSettings
    {
        private readonly TextBox txtLoginUrl = new TextBox();
        private readonly TextBox txtUserName = new TextBox();
        private readonly TextBox txtPassword = new TextBox();
        private readonly ComboBox cmbAuthType = new ComboBox();
        private readonly TextBox txtOAuthUrl = new TextBox();
        private readonly TextBox txtOAuthScope = new TextBox();
        private readonly TextBox txtUserAgent = new TextBox();
        private readonly TextBox txtUserAgentPassword = new TextBox();
        /// <summary>
        /// Raised by Set while it writes the boxes, so MarkChanged ignores the change events those
        /// writes raise.
        /// </summary>
        private bool loading;

        public RetsClientSettingsControl()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // DropDownList limits the choice to the two entries: index 0 is Standard and index 1
            // is OAuth2, the mapping that AuthType reads and writes.
            cmbAuthType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbAuthType.Items.AddRange(new object[] { "Standard", "OAuth2" });
            // This selection is made before any handler is attached to the combo box, so it never
            // marks a change.
            cmbAuthType.SelectedIndex = 0;
            AddRow(table, "Login URL", txtLoginUrl);
            AddRow(table, "User Name", txtUserName);
            AddRow(table, "Password", txtPassword);
            AddRow(table, "Authentication", cmbAuthType);
            AddRow(table, "OAuth URL", txtOAuthUrl);
            AddRow(table, "OAuth Scope", txtOAuthScope);
            AddRow(table, "User Agent", txtUserAgent);
            AddRow(table, "User Agent Password", txtUserAgentPassword);
            Controls.Add(table);
            // Masks both password boxes with '*' until ShowPasswords is set to true.
            ShowPasswords = false;
            // A change of authentication type both toggles the OAuth boxes and counts as an edit.
            cmbAuthType.SelectedIndexChanged += (s, e) => { EnableOAuth(); MarkChanged(); };
            txtUserAgent.Leave += (s, e) => UpdateUserAgent();
            EnableOAuth();
        }

        private void AddRow(TableLayoutPanel table, string label, Control editor)
        {
            editor.Dock = DockStyle.Fill;
            // Each editor reports its text changes, so every row added here takes part in Changed.
            editor.TextChanged += (s, e) => MarkChanged();
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(editor);
        }

        /// <summary>
        /// Scales the minimum size along with the control, as .NET's Control does; Mono keeps it,
        /// which would hold the control at its designed height over the controls below it.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // MinimumSize is cleared first so it cannot hold the control while the base class
            // scales it. It is then scaled and rounded by hand: for example, 200x100 at a factor
            // of 1.5x2 becomes 300x200.
            Size min = MinimumSize;
            MinimumSize = Size.Empty;
            base.ScaleControl(factor, specified);
            MinimumSize = new Size((int)Math.Round(min.Width * factor.Width), (int)Math.Round(min.Height * factor.Height));
        }

        private void MarkChanged()
        {
            if (!loading)
                Changed = true;
        }

        private void EnableOAuth()
        {
            // Both OAuth boxes are enabled together, and only when OAuth2 is the selected type.
            txtOAuthUrl.Enabled = txtOAuthScope.Enabled = AuthType == AuthenticationTypes.OAuth2;
        }

        /// <summary>
        /// True once the user has edited anything since Set.
        /// </summary>
        public bool Changed { get; private set; }

        /// <summary>
        /// Turns a user agent name into the one the application accepts; applied when the user agent
        /// box is left and by UpdateUserAgent.
        /// </summary>
        public Func<string, string> FixUserAgent { get; set; }

        public void Set(string url, IRetsClientSettings cfg, string uaPassword)
        {
            // If an assignment throws, the finally block still clears loading, but Changed keeps
            // its earlier value because the reset below is skipped.
            loading = true;
            try
            {
                LoginUrl = url;
                UserName = cfg.UserName;
                Password = cfg.Password;
                AuthType = cfg.AuthType;
                OAuthUrl = cfg.OAuthUrl;
                OAuthScope = cfg.OAuthScope;
                PreferPost = cfg.PreferPost;
                UserAgent = cfg.UserAgent;
                // The user agent password comes from the separate argument, not from cfg.
                UserAgentPassword = uaPassword;
            }
            finally
            {
                loading = false;
            }
            // Clears any edit flag left from before the load, so Changed again means edited since
            // Set.
            Changed = false;
        }

        public void UpdateUserAgent()
        {
            if (FixUserAgent != null)
            {
                // The box is written only when the fixed name differs from the current text; when
                // FixUserAgent is null, nothing happens.
                string fixedName = FixUserAgent(UserAgent);
                if (fixedName != UserAgent)
                    UserAgent = fixedName;
            }
        }

        public bool CanModifyUrl
        {
            get { return !txtLoginUrl.ReadOnly; }
            set { txtLoginUrl.ReadOnly = !value; }
        }

        public bool ShowPasswords
        {
            // '\0' means no masking. The getter reads only the main password box, while the setter
            // sets both boxes.
            get { return txtPassword.PasswordChar == '\0'; }
            set { txtPassword.PasswordChar = txtUserAgentPassword.PasswordChar = value ? '\0' : '*'; }
        }

        public string LoginUrl
        {
            get { return txtLoginUrl.Text; }
            // A null value is stored as "", so the getters return the box text rather than null.
            set { txtLoginUrl.Text = value ?? ""; }
        }

        public string UserName
        {
            get { return txtUserName.Text; }
            set { txtUserName.Text = value ?? ""; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value ?? ""; }
        }

        public AuthenticationTypes AuthType
        {
            // Any index other than 1 reads as Standard.
            get { return cmbAuthType.SelectedIndex == 1 ? AuthenticationTypes.OAuth2 : AuthenticationTypes.Standard; }
            set { cmbAuthType.SelectedIndex = value == AuthenticationTypes.OAuth2 ? 1 : 0; }
        }

        public string OAuthUrl
        {
            get { return txtOAuthUrl.Text; }
            set { txtOAuthUrl.Text = value ?? ""; }
        }

        public string OAuthScope
        {
            get { return txtOAuthScope.Text; }
            set { txtOAuthScope.Text = value ?? ""; }
        }

        public string UserAgent
        {
            get { return txtUserAgent.Text; }
            set { txtUserAgent.Text = value ?? ""; }
        }

        public string UserAgentPassword
        {
            get { return txtUserAgentPassword.Text; }
            set { txtUserAgentPassword.Text = value ?? ""; }
        }

        /// <summary>
        /// The RETS-UA-Authorization secret of the current user agent and password; set is ignored.
        /// </summary>
        public string UserAgentPasswordHash
        {
            // An empty user agent gives "" rather than the hash of ":password". The value is
            // recomputed on every read, which is why set has no effect.
            get { return UserAgent.Length == 0 ? "" : UserAgentAuthentication.PasswordHash(UserAgent, UserAgentPassword); }
            set { }
        }

        public bool CanShowDialog { get; set; }

        public bool PreferPost { get; set; }

        /// <summary>
        /// The control itself asks nothing: the form holding it does.
        /// </summary>
        public bool ShowDialog(IHttpRequest request, WebException ex)
        {
            return false;
        }
    }
}
