/*
 * Asks a background service, through a named-pipe broadcast listener, to test connectivity to the
 * home web service, and shows the result as a headline plus an optional details pane. On load and
 * on Check Again, ConnectionCheck first looks at the service controller's state, then connects the
 * listener and writes a request, and disables Check Again until a reply or a pipe abort arrives.
 * Listener callbacks are marshalled onto the UI thread, decoded, and turned into messages by the
 * two ShowConnectionProblem overloads. Detail text carries inline markers such as <<bText>>, which
 * ShowMessage turns into rich-text formatting. When recheckOnResponse is set, the first reply
 * triggers one fresh check.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using CALVOLIX.NamedPipe;
using Zendavan.Rets.Connector.Audit;
using Zendavan.Rets.UserAuth;
using CYLATRA.Utils;

#endregion

namespace Zendavan.Rets.Connector
{
    /// <summary>
    ///     Checks communication of clientApp and home server
    /// </summary>
    public class ConnectionCheckerForm : Form
    {
        /// <summary>
        /// Collapsed form height, taken from the designer's MinimumSize, used when the details pane
        /// is hidden.
        /// </summary>
        private readonly int minHeight;
        private readonly BroadcastListener listener;
        private readonly ServiceController ctrlService;
        /// <summary>
        /// Expanded form height; it is refreshed each time the pane is collapsed, so a size the
        /// user chose while expanded is restored next time.
        /// </summary>
        private int maxHeight;
        /// <summary>
        /// Cleared by AutoRecheck after its first use, so at most one automatic fresh check follows
        /// the first reply.
        /// </summary>
        private bool recheckOnResponse;

        /// <summary>
        ///     Fills form
        /// </summary>
        /// <param name="ctrlService"></param>
        /// <param name="recheckOnResponse">true, if the check should recheck as a result of pipe response</param>
        public ConnectionCheckerForm(ServiceController ctrlService, bool recheckOnResponse)
        {
            InitializeComponent();
            // These must be read after InitializeComponent, because that is where MinimumSize and
            // Size get their values.
            minHeight = MinimumSize.Height;
            maxHeight = Size.Height;

            this.ctrlService = ctrlService;
            this.recheckOnResponse = recheckOnResponse;

            // The listener's Name is sent with every request in ConnectionCheck, and replies come
            // back through the two events subscribed below.
            listener = new BroadcastListener( "RetsConnectorScheduler" );
            listener.InfoAvailable += Listener_InfoAvailable;
            listener.PipeAborted += Listener_PipeAborted;
        }

        #region Members

        private IContainer components;
        private Label lblTopText;
        private Button btnOK;
        private Button btnDetails;
        private Button btnReCheck;
        private RichTextBox txtDetails;
        private BackgroundWorker backgroundWorker1;
        private HelpProvider helper;

        /// <summary>
        /// The placeholder message has no detail, so ShowMessage disables Details. The first
        /// request reuses a stored result ("C+"), which lets the form answer quickly; AutoRecheck
        /// can then ask for a fresh one.
        /// </summary>
        public void ConnectionCheckerForm_Load( object sender, EventArgs e )
        {
            helper.HelpNamespace = Program.HelpFileLocation;
            helper.SetHelpNavigator( this, HelpNavigator.Topic );
            ShowMessage( "Click the Check Again button", "" );
            ConnectionCheck( true );
        }

        /// <summary>
        /// Toggles the details pane. ShowMessage also calls this with null event args to collapse
        /// the pane when there is no detail to show.
        /// </summary>
        private void btnDetails_Click( object sender, EventArgs e )
        {
            if( !txtDetails.Visible )
            {
                btnDetails.Text = "Hide Details";
                Height = maxHeight;
                txtDetails.Visible = true;
                return;
            }

            btnDetails.Text = "Show Details";
            // The current height is saved before shrinking, so expanding again restores the height
            // the user last used.
            maxHeight = Height;
            Height = minHeight;
            txtDetails.Visible = false;
        }

        private void btnReCheck_Click( object sender, EventArgs e )
        {
            ConnectionCheck( false );
        }

        private void btnOK_Click( object sender, EventArgs e )
        {
            Close();
        }

        /// <summary>
        /// The null-conditional guards the case where the form closes before the listener exists.
        /// </summary>
        private void ConnectionCheckerForm_FormClosed( object sender, FormClosedEventArgs e )
        {
            listener?.Close();
        }

        /// <summary>
        /// Pipe events can arrive on a non-UI thread. Invoke re-enters this method synchronously on
        /// the UI thread before any control is touched.
        /// </summary>
        private void Listener_InfoAvailable( object sender, Pipe.PipeEventArgs e )
        {
            if( InvokeRequired )
                Invoke( new EventHandler<Pipe.PipeEventArgs>( Listener_InfoAvailable ), sender, e );
            else
                try
                {
                    // The decoded message is an array of fields, and the first field selects the
                    // kind of reply.
                    var info = Pipe.Decode( e.message );
                    switch( info[ 0 ] )
                    {
                        case "FLG":
                            // Only "FLG" replies whose second field is "Checked" carry a result,
                            // and that result's fields start at index 2. Other flag replies are
                            // ignored and leave Check Again disabled.
                            if( info[ 1 ] == "Checked" )
                            {
                                ShowConnectionProblem( new ConnectionError( info, 2 ) );
                                btnReCheck.Enabled = true;
                                AutoRecheck();
                            }
                            break;
                        case "CCR":
                            // A "CCR" reply holds a full checker result whose fields start at
                            // index 1.
                            ShowConnectionProblem( new ConnectionChecker( info, 1 ) );
                            btnReCheck.Enabled = true;
                            AutoRecheck();
                            break;
                    }
                }
                catch( Exception ex )
                {
                    // Failures while decoding or showing a reply are traced and swallowed, so a
                    // malformed message neither escapes into the listener nor closes the form.
                    CYLATRA.Utils.Diagnostics.Trace( GetType(), ex );
                }
        }

        /// <summary>
        /// Marshalled onto the UI thread the same way as Listener_InfoAvailable.
        /// </summary>
        private void Listener_PipeAborted( object sender, Pipe.PipeAbortedArgs e )
        {
            if( InvokeRequired )
                Invoke( new Pipe.PipeAbortedHandler( Listener_PipeAborted ), sender, e );
            else
            {
                // An enabled Check Again means no request is pending, so an abort at that point is
                // not reported.
                if( btnReCheck.Enabled )
                    return;

                btnReCheck.Enabled = true;
                ShowMessage( "RETS Connector Connectivity cannot be checked.",
                             "Communication with the service has been broken." );
            }
        }

        /// <summary>
        /// The flag is cleared before ConnectionCheck runs, so the reply to this second request
        /// does not start a third one.
        /// </summary>
        private void AutoRecheck()
        {
            if( recheckOnResponse )
            {
                recheckOnResponse = false;
                ConnectionCheck( false );
            }
        }

        /// <summary>
        /// Read on every use, so each message shows the current user's home-call address.
        /// </summary>
        private static string HomeCallUrl => AppUser.Current.HomeCallAddress;

        // Mono's ServiceController implements no member, and a service that is not installed has
        // no controller; the Scheduler's service name stands in.
        private string ServiceName
        {
            get
            {
                try { if( ctrlService != null ) return ctrlService.ServiceName; }
                catch( NotImplementedException ) { }
                return "RETS Connector Scheduler";
            }
        }

        /// <summary>
        /// Works in three stages, and each stage that fails shows a message and returns: the
        /// service must be installed, it must be running, and the pipe write must succeed. Only
        /// after all three does the form wait for a reply. useOldResult picks between a stored
        /// result and a fresh check.
        /// </summary>
        private void ConnectionCheck( bool useOldResult )
        {
            if( ctrlService == null )
            {
                // {3} is the service name and {0} a line break, as set up by FormatMessage.
                ShowMessage( FormatMessage( "{3} service is not installed. {0}Please try to reinstall Rets Connector. " ),
                             "" );
                return;
            }

            try
            {
                if( ctrlService.Status != ServiceControllerStatus.Running )
                {
                    // The current status goes in as {10}; for example, a stopped service gives the
                    // detail "The <name> service is in Stopped status."
                    ShowMessage( FormatMessage(
                                     "{3} service is not running. {0}Please go to your Windows Services administration and make sure the service is started. It's a good idea to have the Startup Type set to Automatic. You may need administrative privileges to make these changes. " ),
                                 FormatMessage( "The {3} service is in {10} status.", ctrlService.Status ) );
                    return;
                }
            }
            catch( NotImplementedException )
            {
                // Mono's ServiceController sees no service (mono-service runs it): the pipe below tells.
            }
            catch( InvalidOperationException ex )
            {
                ShowMessage( FormatMessage(
                                 "The RETSConnector application cannot communicate with {3} service.   {0}Please make sure the service is installed and running. You may need to reinstall Rets Connector. " ),
                             ex.Message );
                return;
            }
            catch( Exception ex )
            {
                ShowMessage( FormatMessage(
                                 "The RETSConnector application cannot communicate with {3} service.   {0}Please make sure the service is correctly installed and running. You may need to reinstall Rets Connector. " ),
                             ex.Message );
                return;
            }

            try
            {
                // The connection is opened lazily and then reused for later checks.
                if( !listener.IsConnected )
                    listener.Connect();
                // The request is "C+" (reuse the last result) or "C!" (check anew), then a tab,
                // then the listener's name, so reusing the stored result for a listener named N
                // sends "C+\tN".
                listener.Write( ( useOldResult ? "C+" : "C!" ) + "\t" + listener.Name );
            }
            catch( Exception ex )
            {
                ShowMessage( FormatMessage(
                                 "The RETSConnector application cannot communicate with {3} service. {0}Please make sure the service is correctly installed and running. You may need to reinstall Rets Connector. If that does not help, check your system's security settings for {1} and {2}. " ),
                             ex.Message );
                return;
            }

            // Only reached after a successful write. Check Again stays disabled until
            // Listener_InfoAvailable or Listener_PipeAborted enables it again.
            btnReCheck.Enabled = false;
            lblTopText.Text = "Checking connectivity to the homecall.example service." + "\r\n" + "Please wait";
        }

        /// <summary>
        /// Handles "FLG" results: Ok shows success with no details, ServiceFailed names the service
        /// account (err.Principal as {10}), and every other status gets a generic try-again
        /// message.
        /// </summary>
        private void ShowConnectionProblem( ConnectionError err )
        {
            switch( err.Status )
            {
                case ConnectionError.Result.Ok:
                    ShowMessage(
                        FormatMessage( "Communication with the " + HomeCallUrl + " web service succeeded." ),
                        "" );
                    break;
                case ConnectionError.Result.ServiceFailed:
                    ShowMessage(
                        FormatMessage( "Communication with the " + HomeCallUrl + " web service failed. {0}" +
                                       " Please make sure that your system's security settings, including firewall, allow access to the " + HomeCallUrl + " for the {10} account, which is used by the {3} service. ",
                                       err.Principal ),
                        AddRichText( new StringBuilder(), "Service call", err ).ToString() );
                    break;
                default:
                    ShowMessage( FormatMessage( "Communication with the " + HomeCallUrl + " web service failed. {0}" +
                                                " Please try again later. If the problem persists, notify the RETS Connector Support. " ),
                                 AddRichText( new StringBuilder(), "Service call", err ).ToString() );
                    break;
            }
        }

        /// <summary>
        /// Builds the headline in message and the rich-text details in sb. clientError holds the
        /// outcome of the desktop's own probe of the site, which is made only when the service
        /// failed and the service did not report the site as reachable.
        /// </summary>
        private void ShowConnectionProblem( ConnectionChecker serviceChecker )
        {
            var sb = new StringBuilder();
            var message = "";
            ConnectionError clientError = null;

            try
            {
                // A null checker returns without changing what is shown.
                if( serviceChecker == null )
                    return;

                var stateOk = serviceChecker.AppUserOk;
                // With no service error, the headline depends only on the configuration state, and
                // details appear only if that state is bad.
                if( serviceChecker.ServiceError == null )
                {
                    message = stateOk ? "Connection to the service is working correctly" :
                              "Configuration system failing. See details for more info.";
                }
                else
                {
                    // text becomes the Error line in the details. It is set to null in the Ok case
                    // so that no Error line is written.
                    var text = serviceChecker.ServiceError.Text;
                    switch( serviceChecker.ServiceError.Status )
                    {
                        case ConnectionError.Result.Ok:
                            if( stateOk )
                            {
                                text = null;
                                message = "Connection to the service is working correctly.";
                            }
                            else
                            {
                                text = null;
                                message = "Configuration system failing. See details for more info.";
                            }
                            break;

                        case ConnectionError.Result.NotResponsive:
                            message = FormatMessage(
                                "The {2} cannot be contacted because of outdated or corrupted URL. Please consider reinstalling {1}" );
                            break;

                        case ConnectionError.Result.NotResponsiveBut:
                            message = FormatMessage(
                                "The connection to the {2} seems to be OK, but it returned unexpected result. Please try again later. If the problem persists, notify the {1} Support. " );
                            break;

                        case ConnectionError.Result.NoReturn:
                            message = FormatMessage(
                                "The connection to the {2} seems to be OK, but it returned no result. Please try again later. If the problem persists, notify the {1} Support. " );
                            break;

                        case ConnectionError.Result.ServiceFailed:
                            // SiteOk means the service itself reached the site, so only the web
                            // service is at fault and no local probe is needed.
                            if( serviceChecker.SiteOk )
                            {
                                message = FormatMessage(
                                    "The connection to " + HomeCallUrl + " seems to be OK, but the Rets Connector Web Service failed to respond. " +
                                    "Please try again later. If the problem persists, notify the {1} Support. " );
                            }
                            else
                                try
                                {
                                    // A synchronous request made from the desktop process tells
                                    // the service's account apart from the machine's network: if
                                    // the site responds here, the service's account is the likely
                                    // cause. The using block disposes the response.
                                    using( WebResponse siteResponse = WebRequest.Create( serviceChecker.SiteUrl ).GetResponse() )
                                    if( siteResponse == null )
                                    {
                                        clientError = new ConnectionError( ConnectionError.Result.NoReturn,
                                                                           HomeCallUrl + " failed to return a response." );
                                        message = FormatMessage(
                                            "The {2} cannot be contacted from the RetsConnectorScheduler service. Please make sure that your computer's security allows access to {11} for the {10} account.",
                                            serviceChecker.ServiceError.Principal, serviceChecker.SiteUrl );
                                    }
                                    else
                                    {
                                        // When the desktop reached the site, the site error
                                        // reported by the service is shown instead of the service
                                        // error.
                                        text = serviceChecker.SiteError.Text;
                                        message = FormatMessage(
                                            "The {2} cannot be contacted from the RetsConnectorScheduler service, but it succeeded when contacted from the desktop. Please make sure that your computer's security allows access to {11} for the {10} account.",
                                            serviceChecker.ServiceError.Principal, serviceChecker.SiteUrl );
                                    }
                                }
                                catch( Exception ex )
                                {
                                    // An exception means the desktop cannot reach the site either,
                                    // so the message points to network settings, with the site URL
                                    // as {10}.
                                    text = ex.Message;
                                    clientError = new ConnectionError( ConnectionError.Result.ServiceFailed, ex.Message );
                                    message = FormatMessage(
                                        "Your network settings do not allow communication with {10}. " +
                                        "Please check that you are connected to the Internet. " +
                                        "Make sure your network security and firewall settings do not block access to " + HomeCallUrl + ". " +
                                        "\r\n" +
                                        "If necessary, contact your system administrator to correct connectivity problems.",
                                        serviceChecker.SiteUrl );
                                }
                            break;
                    }
                    // The order is the service URL, the optional Error line, a blank gap, then up
                    // to three sections. AddRichText skips any error that is null.
                    sb.Append( "<<bService URL:>> " ).Append( serviceChecker.SiteUrl ).Append( "\r\n" );
                    if( text != null )
                        sb.Append( "<<bError:>> " ).Append( text ).Append( "\r\n" );
                    sb.Append( "\r\n\r\n" );
                    AddRichText( sb, "Service call", serviceChecker.ServiceError );
                    AddRichText( sb, "Web site call", serviceChecker.SiteError );
                    AddRichText( sb, "Web site call", clientError );
                }

                // The configuration advice is added whether or not there was a service error.
                if( !stateOk )
                {
                    sb.Append( "\r\n\r\n<<bConfiguration problem:>> " +
                               "\r\n" +
                               "Your machine tries to use an incorrect folder to store configuration data. " +
                               "Please look for a folder '%Users%\\<your-name>\\AppData\\Local\\VirtualStore" +
                               "\\ProgramData\\Zendavan\\RetsConnector', or for a file '%Users%\\" +
                               "<your-name>\\AppData\\Local\\VirtualStore\\AppUser.cod'. If such a folder or file exists, close the RETS Connector, " +
                               "remove the folder or file, then restart the RetsConnectorScheduler service, and the start the RETS Connector " +
                               "\r\nNote: You may need administrator privileges to see the folder. You will also have to " +
                               "make sure that it is not hidden from you. If in doubt, contact your system administrator." );
                }
                ShowMessage( message, sb.ToString() );
            }
            catch( Exception ex )
            {
                // If building the report throws, the headline built so far moves to the top of the
                // details, and the exception text becomes the headline.
                sb.Insert( 0, "\r\n\r\n" ).Insert( 0, message );
                message = ExceptionHandler.ExceptionInfo( ex );
                ShowMessage( message, sb.ToString() );
            }
        }

        /// <summary>
        /// Fixed placeholders: {0} newline, {1} product name, {2} web service name, {3} service
        /// name. Slots 4 to 9 stay null, which String.Format renders as empty. Caller arguments
        /// start at {10}, so FormatMessage("{3} is in {10} status.", x) puts x at index 10.
        /// </summary>
        private string FormatMessage( string format, params object[] args )
        {
            var pars = new object[ 10 + args.Length ];
            pars[0] = Environment.NewLine;
            pars[1] = "RETS Connector";
            pars[2] = "Rets Connector" + " Web Service";
            pars[3] = ServiceName;

            var i = 10;
            foreach( var o in args )
                pars[ i++ ] = o;

            return String.Format( format, pars );
        }

        /// <summary>
        /// A null error returns sb unchanged, so callers can pass optional errors without checking.
        /// The returned builder allows chaining.
        /// </summary>
        private static StringBuilder AddRichText( StringBuilder sb, string title, ConnectionError err )
        {
            if( err == null )
                return sb;

            // The marker covers the title together with " succeeded." or " failed.", so the whole
            // heading turns bold. For a failure with title "Service call" the text is "<<bService
            // call failed.>>", then a line with err.Text.
            sb.Append( "<<b" ).Append( title );
            if( err.Status == ConnectionError.Result.Ok )
                sb.Append( " succeeded." ).Append( ">>" ).Append( "\r\n" );
            else
                sb.Append( " failed." ).Append( ">>" ).Append( "\r\n" ).Append( err.Text ).Append( "\r\n" );
            sb.Append( "<<bRun time:>> " ).Append( err.Date ).Append( "\r\n" );
            sb.Append( "<<bUser Account:>>" ).Append( err.Principal ).Append( "\r\n" );
            sb.Append( "\r\n" );
            return sb;
        }

        /// <summary>
        /// Sets the headline and detail text, then turns every &lt;&lt;Xtext&gt;&gt; marker into
        /// formatted text. X is b (bold), i (italic), R/B/G/K (red/blue/green/black); any other
        /// code just has its markers removed.
        /// </summary>
        private void ShowMessage( string message, string detail )
        {
            try
            {
                // The whole box is reset to regular black first, so formatting from an earlier
                // result does not carry over.
                txtDetails.Font = new Font( txtDetails.Font, FontStyle.Regular );
                txtDetails.ForeColor = Color.Black;
                lblTopText.Text = message;
                txtDetails.Text = detail;

                int position;
                // Each pass finds the first ">>" and the nearest "<<" before it. For "<<bError:>>
                // x", ">>" is at 9 and "<<" at 0, so 11 characters are selected, the code is 'b',
                // and "Error:" replaces them. The loop stops if ">>" is at index 0 or has no "<<"
                // before it.
                while( (position = txtDetails.Text.IndexOf( ">>", StringComparison.Ordinal )) > 0 )
                {
                    var start = txtDetails.Text.Substring( 0, position ).LastIndexOf( "<<", StringComparison.Ordinal );
                    if( start < 0 )
                        break;

                    txtDetails.SelectionStart = start;
                    txtDetails.SelectionLength = position - start + 2;
                    var format = txtDetails.SelectedText[ 2 ];
                    var unFormattedText = txtDetails.SelectedText.Substring( 3, position - start - 3 );
                    txtDetails.SelectedText = unFormattedText;
                    // The replacement text is selected again so the formatting applies only to it.
                    txtDetails.SelectionStart = start;
                    txtDetails.SelectionLength = unFormattedText.Length;

                    switch( format )
                    {
                        case 'b':
                            txtDetails.SelectionFont = new Font( txtDetails.SelectionFont, FontStyle.Bold );
                            break;
                        case 'i':
                            txtDetails.SelectionFont = new Font( txtDetails.SelectionFont, FontStyle.Italic );
                            break;

                        case 'R':
                            txtDetails.SelectionColor = Color.Red;
                            break;
                        case 'B':
                            txtDetails.SelectionColor = Color.Blue;
                            break;
                        case 'G':
                            txtDetails.SelectionColor = Color.Green;
                            break;
                        case 'K':
                            txtDetails.SelectionColor = Color.Black;
                            break;
                    }
                }

                // Clears the selection so no text stays highlighted after formatting.
                txtDetails.SelectionStart = txtDetails.SelectionLength = 0;
                // With no detail, an open pane is collapsed (which also saves its height) and
                // Details is disabled.
                if( txtDetails.Text.Length == 0 )
                {
                    if( txtDetails.Visible )
                        btnDetails_Click( this, null );

                    btnDetails.Enabled = false;
                }
                else
                {
                    btnDetails.Enabled = true;
                }
            }
            catch( Exception ex )
            {
                // Rendering failures are shown in a message box instead of being thrown from the
                // event handlers that call this method.
                MessageBox.Show( "Error while showing the checker results: \r\n" +
                                 ExceptionHandler.ExceptionInfo( ex ) );
            }
        }

        #endregion

        #region Windows Form Designer support thingy bob.

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases the designer's component container only when disposing from managed code.
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager( typeof( ConnectionCheckerForm ) );
            lblTopText = new Label();
            btnOK = new Button();
            btnDetails = new Button();
            btnReCheck = new Button();
            txtDetails = new RichTextBox();
            backgroundWorker1 = new BackgroundWorker();
            helper = new HelpProvider();
            SuspendLayout();
            // 
            // lblTopText
            // 
            lblTopText.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Left )
                                                    | AnchorStyles.Right ) ) );
            lblTopText.Location = new Point( 13, -1 );
            lblTopText.Name = "lblTopText";
            lblTopText.Size = new Size( 492, 81 );
            lblTopText.TabIndex = 0;
            lblTopText.Text = "Checking connectivity to the homecall.example service.";
            lblTopText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnOK
            // 
            btnOK.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Bottom | AnchorStyles.Left )
                                               | AnchorStyles.Right ) ) );
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point( 422, 338 );
            btnOK.Name = "btnOK";
            btnOK.Size = new Size( 83, 23 );
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnDetails
            // 
            btnDetails.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Bottom | AnchorStyles.Left )
                                                    | AnchorStyles.Right ) ) );
            btnDetails.Enabled = false;
            btnDetails.Location = new Point( 16, 338 );
            btnDetails.Name = "btnDetails";
            btnDetails.Size = new Size( 89, 23 );
            btnDetails.TabIndex = 2;
            btnDetails.Text = "Show Details";
            btnDetails.UseVisualStyleBackColor = true;
            btnDetails.Click += btnDetails_Click;
            // 
            // btnReCheck
            // 
            btnReCheck.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Bottom | AnchorStyles.Left )
                                                    | AnchorStyles.Right ) ) );
            btnReCheck.Location = new Point( 208, 338 );
            btnReCheck.Name = "btnReCheck";
            btnReCheck.Size = new Size( 107, 23 );
            btnReCheck.TabIndex = 3;
            btnReCheck.Text = "Check Again";
            btnReCheck.UseVisualStyleBackColor = true;
            btnReCheck.Click += btnReCheck_Click;
            // 
            // txtDetails
            // 
            txtDetails.Anchor = ( (AnchorStyles)( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
                                                      | AnchorStyles.Left )
                                                    | AnchorStyles.Right ) ) );
            txtDetails.Location = new Point( 12, 83 );
            txtDetails.Name = "txtDetails";
            txtDetails.ReadOnly = true;
            txtDetails.Size = new Size( 493, 249 );
            txtDetails.TabIndex = 4;
            txtDetails.Text = "";
            // 
            // ConnectionCheckerForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size( 517, 373 );
            Controls.Add( txtDetails );
            Controls.Add( btnReCheck );
            Controls.Add( btnDetails );
            Controls.Add( btnOK );
            Controls.Add( lblTopText );
            helper.SetHelpKeyword( this, "61_ConnectionChecker.htm" );
            helper.SetHelpNavigator( this, HelpNavigator.Topic );
            Icon = ( (Icon)( resources.GetObject( "$this.Icon" ) ) );
            MaximumSize = new Size( 525, 600 );
            MinimumSize = new Size( 525, 150 );
            Name = "ConnectionCheckerForm";
            helper.SetShowHelp( this, true );
            Text = "RETS Connector - Connection Checker";
            Load += ConnectionCheckerForm_Load;
            FormClosed += ConnectionCheckerForm_FormClosed;
            ResumeLayout( false );
        }

        #endregion
    }
}
