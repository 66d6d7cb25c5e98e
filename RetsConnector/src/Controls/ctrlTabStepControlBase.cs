/*
 * A wizard panel that shows a step list with a metadata status box on the left and hosts a given
 * step editor on the right. MdGetter, Task and reading Step are passed straight through to the
 * hosted editor. Setting Step goes to the step list instead, and the list's StepChanged event
 * hands the chosen step on to the editor. Add and delete clicks in the list are raised again to
 * this control's own subscribers. The metadata button raises MetadataActionRequested, using its
 * current caption, which ShowMdGetterStatus sets, as the action name.
 */
using System;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector.Controls
{
	/// <summary>
	/// Args to hang onto steps
	/// </summary>
	public class StepEventArgs : EventArgs
	{
		private TaskStep _Step;
		public TaskStep Step
		{
			get{return _Step;}
			set{_Step = value;}
		}

		public StepEventArgs(TaskStep step)
		{
			_Step = step;
		}
	}

	/// <summary>
	/// This is the wizard-style base for one part of a task
	/// </summary>
	public class ctrlTabStepControlBase : ctrlWizardControlBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private ctrlSteps ctlStepsControl;
		private System.Windows.Forms.GroupBox grpMetadata;
		private ctrlWizardControlBase ctrlStepControl;
		private Label lblInfo;
		private Button btnMetadata;

		public ctrlTabStepControlBase()
		{
			// Unlike the other constructor, this one does not subscribe to the list's add or
			// delete events, so AddStepClicked and DeleteStepClicked are not forwarded for this
			// instance.
			InitializeComponent( new ctrlWizardControlBase() );
		}
		public ctrlTabStepControlBase( ctrlWizardControlBase stepControl )
		{
			InitializeComponent( stepControl );
			stepControl.BorderStyle = BorderStyle.None;
			this.ctlStepsControl.AddStepClicked+=new AddStepClickedDelegate( ctlStepsControl_AddStepClicked );
			this.ctlStepsControl.DeleteStepClicked+=new DeleteStepClickedDelegate( ctlStepsControl_DeleteStepClicked );
		}

		//----- Forwaring Steps control args
		public event DeleteStepClickedDelegate DeleteStepClicked;
		private void ctlStepsControl_DeleteStepClicked(object sender, StepEventArgs args )
		{
			// Raised again with the step list as sender, not this control.
			if ( DeleteStepClicked != null )
				DeleteStepClicked( this.ctlStepsControl, args );
		}
		public event AddStepClickedDelegate AddStepClicked;
		private void ctlStepsControl_AddStepClicked(object sender, EventArgs args )
		{
			if ( this.AddStepClicked != null )
				this.AddStepClicked( this.ctlStepsControl, args );
		}
		//-------------

		public override IMetadataGetter MdGetter 
		{
			get{ return this.ctrlStepControl.MdGetter; }
			// The cast gives null for any getter that is not a MetadataGetter, and the panel then
			// shows "No metadata getter available".
			set{ this.ctrlStepControl.MdGetter = value; ShowMdGetterStatus(value as MetadataGetter ); }
		}

		public override Task Task
		{
			get{ return this.ctrlStepControl.Task; }
			set{ this.ctrlStepControl.Task = value; }
		}
		public override TaskStep Step
		{
			get{ return this.ctrlStepControl.Step; }
			set
			{
				// The editor's Step is set only in ctlStepsControl_StepChanged, not here. The
				// metadata box is shown only while the step has no metadata. A null value leaves
				// its visibility as it was.
				this.ctlStepsControl.Step = value;
				if ( value != null ) 
					this.grpMetadata.Visible = ( value.Metadata == null );
			}

		}

		public override bool BeforeNext()
		{
			return this.ctrlStepControl.BeforeNext();
		}

		private delegate void ShowMdGetterStatusDelegate(MetadataGetter mdg);
		public void ShowMdGetterStatus(MetadataGetter mdg )
		{
			// When called from another thread, this runs itself again on the label's thread
			// through a blocking Invoke and returns, so the controls are changed only on that
			// thread.
			if ( lblInfo.InvokeRequired )
			{
				lblInfo.Invoke( new ShowMdGetterStatusDelegate( ShowMdGetterStatus ), new object[]{mdg} );
				return;
			}

			if ( mdg == null )
			{
				this.lblInfo.Text = "No metadata getter available";
				this.btnMetadata.Text = "";
			}
			else 
			{
				// Each case sets the button caption, and that caption is later sent as the
				// requested action. An empty caption means there is no action to offer.
				switch( mdg.Status )
				{
					case MetadataGetterStatus.Failed:
						lblInfo.Text = "Metadata is not available.\r\n\r\n" + mdg.LastProgressMessage;
						if ( mdg.Error != null )
						{
							Exception exception = mdg.Error;
							// The loop starts at the first inner exception, so the message of
							// Error itself is not added. For Error→A→B, only the A and B messages
							// are appended, one line each.
							while ( ( exception = exception.InnerException ) != null )
							{
								this.lblInfo.Text += "\r\n" + exception.Message;
							}
						}
						this.btnMetadata.Text = "Try again";
						break;
					case MetadataGetterStatus.Finished:
						// A finished retrieval shows "No Search available" only when a task is set
						// and its Count is 0.
						if ( this.task != null && task.Count == 0 )
						{
							this.lblInfo.Text = "No Search available.";
							this.btnMetadata.Text = "";
						}
						else
						{
							this.lblInfo.Text = "New metadata is available";
							this.btnMetadata.Text = "Attach to this task";
						}
						break;
					case MetadataGetterStatus.NotStarted:
						lblInfo.Text = "Metadata retrieval has not yet started";
						this.btnMetadata.Text = "Load metadata";
						break;
					case MetadataGetterStatus.Retrieving:
						lblInfo.Text = "Loading metadata.\r\n\r\n" + mdg.LastProgressMessage;
						this.btnMetadata.Text = "Cancel";
						break;
					default:
						lblInfo.Text = "Unexpected MD status.\r\n" + mdg.LastProgressMessage + "\r\n" + mdg.Status.ToString();
						this.btnMetadata.Text = "";
						break;
				}
			}
		}
		/// <summary>
		/// Write-only. The next call to ShowMdGetterStatus replaces this text.
		/// </summary>
		public string MetadataMessage{set{lblInfo.Text = value;}}

		public event MetadataActionRequestedDelegate MetadataActionRequested;
		public void RefreshStepList()
		{
			this.ctlStepsControl.RefreshList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( ctrlWizardControlBase stepControl )
		{
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.grpMetadata = new System.Windows.Forms.GroupBox();
			this.ctrlStepControl = stepControl;
			this.ctlStepsControl = new ctrlSteps();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnMetadata = new System.Windows.Forms.Button();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.ctlStepsControl);
			this.splitContainer2.Panel1.Controls.Add(this.grpMetadata);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.ctrlStepControl);
			this.splitContainer2.Size = new System.Drawing.Size(484, 391);
			this.splitContainer2.SplitterDistance = 165;
			this.splitContainer2.TabIndex = 0;
			// 
			// grpMetadata
			// 
			this.grpMetadata.Dock = System.Windows.Forms.DockStyle.Top;
			this.grpMetadata.Location = new System.Drawing.Point(0, 0);
			this.grpMetadata.Name = "grpMetadata";
			this.grpMetadata.Size = new System.Drawing.Size(189, 100);
			this.grpMetadata.TabIndex = 0;
			this.grpMetadata.TabStop = false;
			this.grpMetadata.Text = "Metadata not available";
			this.grpMetadata.Controls.Add( this.btnMetadata );
			this.grpMetadata.Controls.Add( this.lblInfo );
			// 
			// btnMetadata
			// 
			btnMetadata.Location = new System.Drawing.Point( 4, 76 );
			btnMetadata.Size = new System.Drawing.Size( 181, 20 );
			btnMetadata.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			btnMetadata.Text = "";
			btnMetadata.Name = "btnMetadata";
			btnMetadata.Click += new System.EventHandler( this.btnMetadata_Click );
			//
			// lblInfo
			// 
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblInfo.Location = new System.Drawing.Point(0, 0);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.TabIndex = 0;
			lblInfo.AutoSize = false;
			lblInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			lblInfo.Size = new System.Drawing.Size( 190, 120 );
			lblInfo.Text = "Metadata not yet available";
			// 
			// ctrlStepControl
			// 
			this.ctrlStepControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrlStepControl.Location = new System.Drawing.Point(0, 0);
			this.ctrlStepControl.MdGetter = null;
			this.ctrlStepControl.Name = "ctrlStepControl";
			this.ctrlStepControl.Size = new System.Drawing.Size(291, 391);
			this.ctrlStepControl.Step = null;
			this.ctrlStepControl.TabIndex = 0;
			this.ctrlStepControl.Task = null;
			// 
			// ctlStepsControl
			// 
			this.ctlStepsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctlStepsControl.Location = new System.Drawing.Point(0, 100);
			this.ctlStepsControl.Name = "ctlStepsControl";
			this.ctlStepsControl.Size = new System.Drawing.Size(189, 291);
			this.ctlStepsControl.Step = null;
			this.ctlStepsControl.TabIndex = 1;
			this.ctlStepsControl.StepChanged += new StepChangedDelegate(this.ctlStepsControl_StepChanged);
			// 
			// ctrlTabStepControlBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.splitContainer2);
			this.Name = "ctrlTabStepControlBase";
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.ResumeLayout( false );
		}
		#endregion

		private void btnMetadata_Click( object sender, EventArgs e )
		{
			if ( this.MetadataActionRequested != null )
				MetadataActionRequested( this, new MetadataActionRequestedEventArgs( btnMetadata.Text, MdGetter, this.Task ) );
		}

		private void ctlStepsControl_StepChanged(object sender, StepEventArgs e)
		{
			// A null selection is ignored, and the editor keeps its previous step.
			if ( e.Step != null )
				ctrlStepControl.Step = e.Step;
		}
	}
	/// <summary>
	/// A plain data holder that does not derive from EventArgs. Its fields are set once from the
	/// constructor arguments.
	/// </summary>
	public class MetadataActionRequestedEventArgs
	{
		public string Action;
		public Task Task;
		public IMetadataGetter Getter;
		public MetadataActionRequestedEventArgs(string action, IMetadataGetter getter, Task task )
		{
			this.Action = action;
			this.Getter = getter;
			this.Task = task;
		}
	}
}
