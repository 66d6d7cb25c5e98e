/*
 * Edits a task's schedule, download mode and resume options on a wizard page. Assigning Task fills
 * every control from the task before storing it, and from then on each change handler copies its
 * control's value back into the task. Schedule edits pass through the time field:
 * cmbFrequency_SelectedIndexChanged rebuilds the day list, the day handler moves time to the
 * chosen day, and both the day and time handlers store time as schedule entry 0. FrequencyShow
 * pairs each Frequency value with its display text for the frequency combo box.
 */
namespace Zendavan.Rets.Connector.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ctrlScheduleSettings : ctrlWizardControlBase
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox chkEnableScheduling;
		private System.Windows.Forms.ComboBox cmbDay;
		private System.Windows.Forms.ComboBox cmbFrequency;
		private System.Windows.Forms.DateTimePicker pickTime;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rdDownloadSince;
		private System.Windows.Forms.RadioButton rdDownloadIncremental;
		private System.Windows.Forms.RadioButton rdDownloadFull;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblLastSuccessTime;
		private System.Windows.Forms.Label lblLastRunTime;
		private System.Windows.Forms.DateTimePicker pickIncrementSince;
		private System.Windows.Forms.Label lblLastSuccessTime1;
		private System.Windows.Forms.TextBox txtRescheduleMinutes;
		private System.Windows.Forms.RadioButton rdResumeManualOnly;
		private System.Windows.Forms.CheckBox chkReschedule;
		private System.Windows.Forms.RadioButton rdResumeInScheduler;
		private System.Windows.Forms.CheckBox chkAllowResume;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown numIncrementalOffset;
		/// <summary>
		/// Working copy of the first schedule entry's time. The day handler shifts it to the chosen
		/// day, the time picker overwrites it, and both push it into the task.
		/// </summary>
		private System.DateTime time = System.DateTime.Now;

		public ctrlScheduleSettings()
		{
			InitializeComponent();
			// The items are added in this order, so the index at 51 picks the second item, a10min.
			// Yearly has a FrequencyShow instance but is not offered here.
			this.cmbFrequency.Items.Add( FrequencyShow.a5min );
			this.cmbFrequency.Items.Add( FrequencyShow.a10min );
			this.cmbFrequency.Items.Add( FrequencyShow.a15min );
			this.cmbFrequency.Items.Add( FrequencyShow.a20min );
			this.cmbFrequency.Items.Add( FrequencyShow.a30min );
			this.cmbFrequency.Items.Add( FrequencyShow.hourly );
			this.cmbFrequency.Items.Add( FrequencyShow.a3hrs );
			this.cmbFrequency.Items.Add( FrequencyShow.a6hrs );
			this.cmbFrequency.Items.Add( FrequencyShow.a12hrs );
			this.cmbFrequency.Items.Add( FrequencyShow.daily );
			this.cmbFrequency.Items.Add( FrequencyShow.weekly );
			this.cmbFrequency.Items.Add( FrequencyShow.monthly );
			this.cmbFrequency.SelectedIndex = 1; // every 10 minutes
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// The setter loads every control from the new task before storing it. The getter returns
		/// the base value unchanged.
		/// </summary>
		public override Zendavan.Rets.Connector.Task Task
		{
			get
			{ 
				return base.Task;
			}
			set
			{
                base.Task = null; // clear it until we've done setting up...
                this.pickIncrementSince.Value = DateTime.Now;
                // The task is set only after the controls below are loaded, so the handlers they
                // fire do not write back into it.
                // Reset to now so a task with no schedule does not inherit the time of the
                // previously shown task; a scheduled task overwrites it with its first entry's
                // time.
                time = System.DateTime.Now;
                if (value != null)
				{
					// A task with an empty schedule shows scheduling as off, with daily
					// preselected.
					if (value.Schedule.Count == 0)
					{
						chkEnableScheduling.Checked = false;
						cmbFrequency.SelectedItem = FrequencyShow.daily;
					}
					else
					{
						chkEnableScheduling.Checked = value.Enabled;
						// Only entry 0 is shown or edited by this page.
						time = value.Schedule[0].Time;
						// Compares each item's Frequency, obtained through the implicit
						// conversion, with entry 0's. If nothing matches, the combo keeps its
						// previous selection.
						foreach( FrequencyShow fs in cmbFrequency.Items)
							if ((Frequency)fs == value.Schedule[0].Frequency)
							{
								cmbFrequency.SelectedItem = fs;
								// Called explicitly to rebuild the day list from the time just
								// loaded at 87, in case the selection index did not change and no
								// event fired.
								cmbFrequency_SelectedIndexChanged( null, null );
							}
					}
					// A DateTimePicker throws when given a value below its MinDate. An unset
					// IncrementalSince therefore leaves the picker at the current time set at 70.
					if (value.IncrementalSince > pickIncrementSince.MinDate)
						pickIncrementSince.Value = value.IncrementalSince;
					
					// Three task flags map onto the three download radio buttons. Incremental off
					// always means Full, whatever IncrementalUseSince holds.
					if (!value.Incremental)
						rdDownloadFull.Checked = true;
					else if (value.IncrementalUseSince)
						rdDownloadSince.Checked = true;
					else
						rdDownloadIncremental.Checked = true;

					// NumericUpDown throws when the value falls outside Minimum and Maximum, which
					// are 0 and 1440 here.
					numIncrementalOffset.Value = value.IncrementalOffset;
					lblLastRunTime.Text = this.TimeString( value.LastRun );
					lblLastSuccessTime.Text = value.LastServerSuccessTime;
					lblLastSuccessTime1.Text = this.TimeString(value.LastFoundModification);
					chkAllowResume.Checked = value.AllowResume;
					if (value.ResumeInScheduler)
						rdResumeInScheduler.Checked = true;
					else
						rdResumeManualOnly.Checked = true;

					chkReschedule.Checked = value.RescheduleForResume;
					txtRescheduleMinutes.Text = value.RescheduleForResumeTime.ToString();
				}
				else
				{
					chkEnableScheduling.Checked = false;
					cmbFrequency.SelectedItem = FrequencyShow.daily;
				}
				// Stored last, so the handlers fired above found no task to write into.
				base.Task = value;
			}
		}
		/// <summary>
		/// Re-reads the three run-result labels from the current task after a run, then defers to
		/// the base class.
		/// </summary>
		public override bool RefreshRunResults()
		{
			if (task != null)
			{
				lblLastRunTime.Text = this.TimeString( task.LastRun );
				lblLastSuccessTime.Text = task.LastServerSuccessTime;
				lblLastSuccessTime1.Text = this.TimeString(task.LastFoundModification);
			}
			return base.RefreshRunResults ();
		}
		/// <summary>
		/// DateTime.MinValue stands for a missing time and shows as "Never". Other values show as
		/// the month name, two-digit day, year, then a 12-hour time with AM/PM.
		/// </summary>
		private string TimeString( DateTime time )
		{
			if (time == DateTime.MinValue)
				return "Never";
			else
				return time.ToString( "MMMM dd, yyyy 'at' hh:mmtt" );
		}
		/// <summary>
		/// The constructor is private, so only the static instances exist. Combo selections such as
		/// SelectedItem = FrequencyShow.daily therefore match by reference. ToString supplies the
		/// combo's display text.
		/// </summary>
		private class FrequencyShow
		{
			private Frequency freq;
			private string show;
			private FrequencyShow( Frequency freq, string show )
			{
				this.freq = freq;
				this.show = show;
			}
			public override string ToString()
			{
				return show;
			}
			/// <summary>
			/// Lets handlers cast SelectedItem straight to Frequency. A null selection reads as
			/// daily.
			/// </summary>
			public static implicit operator Frequency(FrequencyShow fs)
			{
				if (fs == null)
					return Frequency.daily;
				return fs.freq;
			}
			public static FrequencyShow a5min = new FrequencyShow( Frequency.a5min, "Every 5 min");
			public static FrequencyShow a10min = new FrequencyShow( Frequency.a10min, "Every 10 min");
			public static FrequencyShow a15min = new FrequencyShow( Frequency.a15min, "Every 15 min");
			public static FrequencyShow a20min = new FrequencyShow( Frequency.a20min, "Every 20 min");
			public static FrequencyShow a30min = new FrequencyShow( Frequency.a30min, "Every half hour");
			public static FrequencyShow hourly = new FrequencyShow( Frequency.hourly, "hourly");
			public static FrequencyShow a3hrs = new FrequencyShow( Frequency.a3hrs, "Every 3 hours");
			public static FrequencyShow a6hrs = new FrequencyShow( Frequency.a6hrs, "Every 6 hours");
			public static FrequencyShow a12hrs = new FrequencyShow( Frequency.a12hrs, "twice a day");
			public static FrequencyShow daily = new FrequencyShow( Frequency.daily, "daily");
			public static FrequencyShow weekly = new FrequencyShow( Frequency.weekly, "weekly");
			public static FrequencyShow monthly = new FrequencyShow( Frequency.monthly, "monthly");
			public static FrequencyShow yearly = new FrequencyShow( Frequency.yearly, "yearly");
		}

		#region Component Designer generated code
		/// <summary>
		/// Wires every change handler. chkEnableScheduling, chkAllowResume, rdResumeInScheduler and
		/// chkReschedule start checked.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.GroupBox groupBox1;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.GroupBox groupBox3;
			System.Windows.Forms.Label label6;
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cmbDay = new System.Windows.Forms.ComboBox();
			this.cmbFrequency = new System.Windows.Forms.ComboBox();
			this.lblLastSuccessTime = new System.Windows.Forms.Label();
			this.pickTime = new System.Windows.Forms.DateTimePicker();
			this.lblLastRunTime = new System.Windows.Forms.Label();
			this.chkEnableScheduling = new System.Windows.Forms.CheckBox();
			this.txtRescheduleMinutes = new System.Windows.Forms.TextBox();
			this.rdResumeManualOnly = new System.Windows.Forms.RadioButton();
			this.chkReschedule = new System.Windows.Forms.CheckBox();
			this.rdResumeInScheduler = new System.Windows.Forms.RadioButton();
			this.chkAllowResume = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pickIncrementSince = new System.Windows.Forms.DateTimePicker();
			this.rdDownloadSince = new System.Windows.Forms.RadioButton();
			this.rdDownloadIncremental = new System.Windows.Forms.RadioButton();
			this.lblLastSuccessTime1 = new System.Windows.Forms.Label();
			this.rdDownloadFull = new System.Windows.Forms.RadioButton();
			this.numIncrementalOffset = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			groupBox1 = new System.Windows.Forms.GroupBox();
			label3 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			groupBox3 = new System.Windows.Forms.GroupBox();
			label6 = new System.Windows.Forms.Label();
			groupBox1.SuspendLayout();
			groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numIncrementalOffset)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			groupBox1.Controls.Add(this.label5);
			groupBox1.Controls.Add(this.label4);
			groupBox1.Controls.Add(this.cmbDay);
			groupBox1.Controls.Add(this.cmbFrequency);
			groupBox1.Controls.Add(this.lblLastSuccessTime);
			groupBox1.Controls.Add(this.pickTime);
			groupBox1.Controls.Add(this.lblLastRunTime);
			groupBox1.Controls.Add(label3);
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(label1);
			groupBox1.Controls.Add(this.chkEnableScheduling);
			groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
			groupBox1.Location = new System.Drawing.Point(3, 3);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(510, 139);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			groupBox1.Text = "Download Scheduling";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.AutoSize = true;
			this.label5.ForeColor = System.Drawing.Color.Blue;
			this.label5.Location = new System.Drawing.Point(21, 115);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(99, 13);
			this.label5.TabIndex = 4;
			this.label5.Text = "Successfull (server)";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.AutoSize = true;
			this.label4.ForeColor = System.Drawing.Color.Blue;
			this.label4.Location = new System.Drawing.Point(21, 93);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(79, 13);
			this.label4.TabIndex = 4;
			this.label4.Text = "Last run (client)";
			// 
			// cmbDay
			// 
			this.cmbDay.FormattingEnabled = true;
			this.cmbDay.Location = new System.Drawing.Point(135, 56);
			this.cmbDay.Name = "cmbDay";
			this.cmbDay.Size = new System.Drawing.Size(79, 21);
			this.cmbDay.TabIndex = 3;
			this.cmbDay.SelectedIndexChanged += new System.EventHandler(this.cmbDay_SelectedIndexChanged);
			// 
			// cmbFrequency
			// 
			this.cmbFrequency.FormattingEnabled = true;
			this.cmbFrequency.Location = new System.Drawing.Point(50, 56);
			this.cmbFrequency.Name = "cmbFrequency";
			this.cmbFrequency.Size = new System.Drawing.Size(79, 21);
			this.cmbFrequency.TabIndex = 3;
			this.cmbFrequency.SelectedIndexChanged += new System.EventHandler(this.cmbFrequency_SelectedIndexChanged);
			// 
			// lblLastSuccessTime
			// 
			this.lblLastSuccessTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLastSuccessTime.Location = new System.Drawing.Point(126, 115);
			this.lblLastSuccessTime.Name = "lblLastSuccessTime";
			this.lblLastSuccessTime.Size = new System.Drawing.Size(377, 13);
			this.lblLastSuccessTime.TabIndex = 4;
			this.lblLastSuccessTime.Text = "Never";
			// 
			// pickTime
			// 
			this.pickTime.CustomFormat = " hh/mm/tt";
			this.pickTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.pickTime.Location = new System.Drawing.Point(219, 56);
			this.pickTime.Name = "pickTime";
			this.pickTime.ShowUpDown = true;
			this.pickTime.Size = new System.Drawing.Size(98, 20);
			this.pickTime.TabIndex = 2;
			this.pickTime.ValueChanged += new System.EventHandler(this.pickTime_ValueChanged);
			// 
			// lblLastRunTime
			// 
			this.lblLastRunTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLastRunTime.Location = new System.Drawing.Point(125, 93);
			this.lblLastRunTime.Name = "lblLastRunTime";
			this.lblLastRunTime.Size = new System.Drawing.Size(377, 13);
			this.lblLastRunTime.TabIndex = 4;
			this.lblLastRunTime.Text = "Never";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(132, 39);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(29, 13);
			label3.TabIndex = 1;
			label3.Text = "Day:";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(217, 39);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(58, 13);
			label2.TabIndex = 1;
			label2.Text = "Start Time:";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(47, 39);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(82, 13);
			label1.TabIndex = 1;
			label1.Text = "Schedule Task:";
			// 
			// chkEnableScheduling
			// 
			this.chkEnableScheduling.AutoSize = true;
			this.chkEnableScheduling.Checked = true;
			this.chkEnableScheduling.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkEnableScheduling.Location = new System.Drawing.Point(24, 19);
			this.chkEnableScheduling.Name = "chkEnableScheduling";
			this.chkEnableScheduling.Size = new System.Drawing.Size(115, 17);
			this.chkEnableScheduling.TabIndex = 0;
			this.chkEnableScheduling.Text = "Enable Scheduling";
			this.chkEnableScheduling.UseVisualStyleBackColor = true;
			this.chkEnableScheduling.CheckedChanged += new System.EventHandler(this.chkEnableScheduling_CheckedChanged);
			// 
			// groupBox3
			// 
			groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			groupBox3.Controls.Add(label6);
			groupBox3.Controls.Add(this.txtRescheduleMinutes);
			groupBox3.Controls.Add(this.rdResumeManualOnly);
			groupBox3.Controls.Add(this.chkReschedule);
			groupBox3.Controls.Add(this.rdResumeInScheduler);
			groupBox3.Controls.Add(this.chkAllowResume);
			groupBox3.Location = new System.Drawing.Point(3, 286);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(509, 124);
			groupBox3.TabIndex = 2;
			groupBox3.TabStop = false;
			groupBox3.Text = "Resume options";
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(342, 68);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(43, 13);
			label6.TabIndex = 5;
			label6.Text = "minutes";
			// 
			// txtRescheduleMinutes
			// 
			this.txtRescheduleMinutes.Location = new System.Drawing.Point(312, 65);
			this.txtRescheduleMinutes.Name = "txtRescheduleMinutes";
			this.txtRescheduleMinutes.Size = new System.Drawing.Size(32, 20);
			this.txtRescheduleMinutes.TabIndex = 4;
			this.txtRescheduleMinutes.Validated += new System.EventHandler(this.txtRescheduleMinutes_Validated);
			// 
			// rdResumeManualOnly
			// 
			this.rdResumeManualOnly.AutoSize = true;
			this.rdResumeManualOnly.Location = new System.Drawing.Point(50, 90);
			this.rdResumeManualOnly.Name = "rdResumeManualOnly";
			this.rdResumeManualOnly.Size = new System.Drawing.Size(146, 17);
			this.rdResumeManualOnly.TabIndex = 3;
			this.rdResumeManualOnly.Text = "Allow manual resume only";
			this.rdResumeManualOnly.UseVisualStyleBackColor = true;
			this.rdResumeManualOnly.CheckedChanged += new System.EventHandler(this.rdResumeInScheduler_CheckedChanged);
			// 
			// chkReschedule
			// 
			this.chkReschedule.AutoSize = true;
			this.chkReschedule.Checked = true;
			this.chkReschedule.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkReschedule.Location = new System.Drawing.Point(76, 67);
			this.chkReschedule.Name = "chkReschedule";
			this.chkReschedule.Size = new System.Drawing.Size(241, 17);
			this.chkReschedule.TabIndex = 2;
			this.chkReschedule.Text = "If failed in scheduler, reschedule to resume in ";
			this.chkReschedule.UseVisualStyleBackColor = true;
			this.chkReschedule.CheckedChanged += new System.EventHandler(this.chkReschedule_CheckedChanged);
			// 
			// rdResumeInScheduler
			// 
			this.rdResumeInScheduler.AutoSize = true;
			this.rdResumeInScheduler.Checked = true;
			this.rdResumeInScheduler.Location = new System.Drawing.Point(50, 43);
			this.rdResumeInScheduler.Name = "rdResumeInScheduler";
			this.rdResumeInScheduler.Size = new System.Drawing.Size(176, 17);
			this.rdResumeInScheduler.TabIndex = 1;
			this.rdResumeInScheduler.TabStop = true;
			this.rdResumeInScheduler.Text = "Resume on next scheduled time";
			this.rdResumeInScheduler.UseVisualStyleBackColor = true;
			this.rdResumeInScheduler.CheckedChanged += new System.EventHandler(this.rdResumeInScheduler_CheckedChanged);
			// 
			// chkAllowResume
			// 
			this.chkAllowResume.AutoSize = true;
			this.chkAllowResume.Checked = true;
			this.chkAllowResume.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAllowResume.Location = new System.Drawing.Point(24, 19);
			this.chkAllowResume.Name = "chkAllowResume";
			this.chkAllowResume.Size = new System.Drawing.Size(308, 17);
			this.chkAllowResume.TabIndex = 0;
			this.chkAllowResume.Text = "After a failure, mark task as Interrupted and allow for resume";
			this.chkAllowResume.UseVisualStyleBackColor = true;
			this.chkAllowResume.CheckedChanged += new System.EventHandler(this.chkAllowResume_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.numIncrementalOffset);
			this.groupBox2.Controls.Add(this.pickIncrementSince);
			this.groupBox2.Controls.Add(this.rdDownloadSince);
			this.groupBox2.Controls.Add(this.rdDownloadIncremental);
			this.groupBox2.Controls.Add(this.lblLastSuccessTime1);
			this.groupBox2.Controls.Add(this.rdDownloadFull);
			this.groupBox2.Location = new System.Drawing.Point(3, 148);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(509, 132);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Download Options";
			// 
			// pickIncrementSince
			// 
			this.pickIncrementSince.CustomFormat = "MMMM dd, yyyy 'at' hh:mmtt";
			this.pickIncrementSince.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.pickIncrementSince.Location = new System.Drawing.Point(185, 107);
			this.pickIncrementSince.Name = "pickIncrementSince";
			this.pickIncrementSince.Size = new System.Drawing.Size(200, 20);
			this.pickIncrementSince.TabIndex = 5;
			this.pickIncrementSince.ValueChanged += new System.EventHandler(this.pickIncrementSince_ValueChanged);
			// 
			// rdDownloadSince
			// 
			this.rdDownloadSince.AutoSize = true;
			this.rdDownloadSince.Location = new System.Drawing.Point(24, 109);
			this.rdDownloadSince.Name = "rdDownloadSince";
			this.rdDownloadSince.Size = new System.Drawing.Size(163, 17);
			this.rdDownloadSince.TabIndex = 0;
			this.rdDownloadSince.TabStop = true;
			this.rdDownloadSince.Text = "Incremental download since: ";
			this.rdDownloadSince.UseVisualStyleBackColor = true;
			this.rdDownloadSince.CheckedChanged += new System.EventHandler(this.rdDownloadSince_CheckedChanged);
			// 
			// rdDownloadIncremental
			// 
			this.rdDownloadIncremental.AutoSize = true;
			this.rdDownloadIncremental.Location = new System.Drawing.Point(24, 47);
			this.rdDownloadIncremental.Name = "rdDownloadIncremental";
			this.rdDownloadIncremental.Size = new System.Drawing.Size(291, 17);
			this.rdDownloadIncremental.TabIndex = 0;
			this.rdDownloadIncremental.TabStop = true;
			this.rdDownloadIncremental.Text = "Incremental download since last loaded modification on: ";
			this.rdDownloadIncremental.UseVisualStyleBackColor = true;
			this.rdDownloadIncremental.CheckedChanged += new System.EventHandler(this.rdDownloadIncremental_CheckedChanged);
			// 
			// lblLastSuccessTime1
			// 
			this.lblLastSuccessTime1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLastSuccessTime1.ForeColor = System.Drawing.Color.Blue;
			this.lblLastSuccessTime1.Location = new System.Drawing.Point(318, 49);
			this.lblLastSuccessTime1.Name = "lblLastSuccessTime1";
			this.lblLastSuccessTime1.Size = new System.Drawing.Size(185, 13);
			this.lblLastSuccessTime1.TabIndex = 4;
			this.lblLastSuccessTime1.Text = "Never";
			// 
			// rdDownloadFull
			// 
			this.rdDownloadFull.AutoSize = true;
			this.rdDownloadFull.Location = new System.Drawing.Point(24, 24);
			this.rdDownloadFull.Name = "rdDownloadFull";
			this.rdDownloadFull.Size = new System.Drawing.Size(92, 17);
			this.rdDownloadFull.TabIndex = 0;
			this.rdDownloadFull.TabStop = true;
			this.rdDownloadFull.Text = "Full Download";
			this.rdDownloadFull.UseVisualStyleBackColor = true;
			this.rdDownloadFull.CheckedChanged += new System.EventHandler(this.rdDownloadFull_CheckedChanged);
			// 
			// numIncrementalOffset
			// 
			this.numIncrementalOffset.Location = new System.Drawing.Point(185, 69);
			this.numIncrementalOffset.Maximum = new decimal(new int[] {
			1440,
			0,
			0,
			0});
			this.numIncrementalOffset.Name = "numIncrementalOffset";
			this.numIncrementalOffset.Size = new System.Drawing.Size(64, 20);
			this.numIncrementalOffset.TabIndex = 7;
			this.numIncrementalOffset.ValueChanged += new System.EventHandler(this.numIncrementalOffset_ValueChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(255, 71);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(43, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "minutes";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(76, 71);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 13);
			this.label8.TabIndex = 9;
			this.label8.Text = "Allow for overlap of ";
			// 
			// ctrlScheduleSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(groupBox1);
			this.Name = "ctrlScheduleSettings";
			this.Size = new System.Drawing.Size(520, 422);
			this.Load += new System.EventHandler(this.ctrlScheduleSettings_Load);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numIncrementalOffset)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		private void ctrlScheduleSettings_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Rebuilds the day choices and the time picker's display format for the chosen frequency.
		/// Setting cmbDay.SelectedIndex raises cmbDay_SelectedIndexChanged, which then writes
		/// schedule entry 0.
		/// </summary>
		private void cmbFrequency_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.cmbDay.Items.Clear();
			// Takes the day from the task's existing entry 0 if there is one, otherwise from the
			// working time.
			DateTime time = this.time;
			if (this.task != null && this.task.Schedule.Count > 0)
				time = this.task.Schedule[0].Time;

			switch( (Frequency)(FrequencyShow)this.cmbFrequency.SelectedItem )
			{
				case Frequency.a5min:
				case Frequency.a10min:
				case Frequency.a15min:
				case Frequency.a20min:
				case Frequency.a30min:
				case Frequency.hourly:
					this.pickTime.CustomFormat = "mm 'Min of Hour'";
					cmbDay.Items.Add( "(each)" );
					cmbDay.SelectedIndex = 0;
					break;
				case Frequency.daily:
					this.pickTime.CustomFormat = "hh:mm tt";
					cmbDay.Items.Add( "(each)" );
					cmbDay.SelectedIndex = 0;
					break;
				case Frequency.a3hrs:
				case Frequency.a6hrs:
				case Frequency.a12hrs:
					this.pickTime.CustomFormat = "hh:mm";
					cmbDay.Items.Add( "(each)" );
					cmbDay.SelectedIndex = 0;
					break;
				case Frequency.weekly:
					this.pickTime.CustomFormat = "hh:mm tt";
					cmbDay.Items.AddRange( "Sunday,Monday,Tuesday,Wednesday,Thursday,Friday,Saturday".Split( ',' ) );
					// DayOfWeek numbers Sunday as 0, matching the list order. A Tuesday time
					// therefore selects index 2.
					cmbDay.SelectedIndex = (int)time.DayOfWeek;
					break;
				case Frequency.monthly:
					this.pickTime.CustomFormat = "hh:mm tt";
					for( int i = 1; i <= 31; i++ )
						cmbDay.Items.Add( i );
					// Day 31 selects index 30. The clamp keeps the index inside the 31 entries.
					int day = time.Day;
					if (day > cmbDay.Items.Count)
						day = cmbDay.Items.Count;
					cmbDay.SelectedIndex = day-1;
					break;
			}

		}

		private void cmbDay_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch( (Frequency)(FrequencyShow)this.cmbFrequency.SelectedItem )
			{
				case Frequency.weekly:
					// Moves time by the difference in days. For example, a Wednesday (3) with
					// Friday selected (5) adds 2 days; Friday with Monday selected (1) subtracts
					// 4.
					time += new TimeSpan( cmbDay.SelectedIndex - (int)time.DayOfWeek, 0, 0, 0 );
					break;
				case Frequency.monthly:
					// A 15th with index 19 (day 20) selected adds 5 days. Other frequencies leave
					// time unchanged.
					time += new TimeSpan( cmbDay.SelectedIndex+1 - time.Day, 0, 0, 0 );
					break;
			}
			// Assigning the picker may also raise pickTime_ValueChanged, which writes the same
			// entry again.
			this.pickTime.Value = this.time;
			if (task != null)
				task.SetScheduledTime( 0, (Frequency)(FrequencyShow)this.cmbFrequency.SelectedItem, this.time, ScheduleTime.DefaultSlate( (Frequency)(FrequencyShow)this.cmbFrequency.SelectedItem ));
		}

		private void pickTime_ValueChanged(object sender, System.EventArgs e)
		{
			this.time = this.pickTime.Value;
			if (task != null)
			{
				Frequency f = (Frequency)(FrequencyShow)this.cmbFrequency.SelectedItem;
				task.SetScheduledTime( 0, f, this.time, ScheduleTime.DefaultSlate( f ));
			}
		}

		private void chkEnableScheduling_CheckedChanged(object sender, System.EventArgs e)
		{
			// The three schedule inputs follow the checkbox even before a task is assigned.
			this.cmbFrequency.Enabled = this.cmbDay.Enabled = this.pickTime.Enabled = this.chkEnableScheduling.Checked;
			if (task != null)
			{
				task.Enabled = this.chkEnableScheduling.Checked;
				// Enabling a task that has no schedule runs the frequency handler. That writes
				// entry 0 from the current combo selections, so an enabled task is not left
				// without an entry.
				if (task.Enabled && task.Schedule.Count == 0)
					this.cmbFrequency_SelectedIndexChanged( sender, e );

			}
		}

		private void rdDownloadFull_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.rdDownloadFull.Checked && task != null)
				task.Incremental = false;
		}

		private void rdDownloadIncremental_CheckedChanged(object sender, System.EventArgs e)
		{
			// The && order makes CheckModFields run only when this button is checked and a task
			// exists. If it fails, it switches the page back to full download.
			if (this.rdDownloadIncremental.Checked && task != null && this.CheckModFields())
			{
				task.Incremental = true;
				task.IncrementalUseSince = false;
			}
			// The overlap minutes apply only to this mode, so the control is enabled only while
			// this button is checked.
			this.numIncrementalOffset.Enabled = this.rdDownloadIncremental.Checked;
		}

		private void rdDownloadSince_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.rdDownloadSince.Checked && task != null && this.CheckModFields())
			{
				task.Incremental = true;
				task.IncrementalUseSince = true;
				// Copies the picker's current value, because pickIncrementSince_ValueChanged
				// stores it only when the picker changes.
				task.IncrementalSince = this.pickIncrementSince.Value;
			}
		}

		private void numIncrementalOffset_ValueChanged(object sender, System.EventArgs e)
		{
			if (task != null)
				task.IncrementalOffset = (int) numIncrementalOffset.Value;
		}

		/// <summary>
		/// Requires task to be non-null, which both callers guarantee. The first step with no
		/// ModificationField triggers the message and checks rdDownloadFull. That checkbox change
		/// runs rdDownloadFull_CheckedChanged, which sets Incremental to false.
		/// </summary>
		private bool CheckModFields()
		{
			foreach( TaskStep ts in task)
				if (ts.ModificationField == null)
				{
					MessageBox.Show( "To run in incremental mode, all steps within this task must have the Incremental Modification Field set. Go to the General tab and set the field for all steps", "Unable to run in incremental mode" );
					this.rdDownloadFull.Checked = true;
					return false;
				}
			return true;

		}

		private void pickIncrementSince_ValueChanged(object sender, System.EventArgs e)
		{
			if (task != null)
				task.IncrementalSince = this.pickIncrementSince.Value;
		}

		private void chkAllowResume_CheckedChanged(object sender, System.EventArgs e)
		{
			if (task != null)
				task.AllowResume = this.chkAllowResume.Checked;
			SetResumeAvailability();
		}

		private void rdResumeInScheduler_CheckedChanged(object sender, System.EventArgs e)
		{
			if (task != null)
				task.ResumeInScheduler = this.rdResumeInScheduler.Checked;
			SetResumeAvailability();
		}

		private void chkReschedule_CheckedChanged(object sender, System.EventArgs e)
		{
			if (task != null)
				task.RescheduleForResume = this.chkReschedule.Checked;
			SetResumeAvailability();		
		}

		private void txtRescheduleMinutes_Validated(object sender, System.EventArgs e)
		{
			int v;
			// Accepts only a whole number above zero, so "0" or "abc" is rejected. After a
			// rejection, focus returns to the box with its text selected, and the task keeps its
			// old value.
			if (Int32.TryParse( txtRescheduleMinutes.Text, out v ) && v > 0)
			{
				if (task != null)
					task.RescheduleForResumeTime = v;
			}
			else
			{
				MessageBox.Show( "Time to reschedule must be a positive integer" );
				txtRescheduleMinutes.Focus();
				txtRescheduleMinutes.SelectAll();
			}
		}
		#endregion
		/// <summary>
		/// Enables each resume option only if every option above it allows it. Allow resume unlocks
		/// the two radio buttons, resume in scheduler unlocks the reschedule checkbox, and that
		/// checkbox unlocks the minutes box.
		/// </summary>
		private void SetResumeAvailability()
		{
			if (!chkAllowResume.Checked)
				rdResumeManualOnly.Enabled = rdResumeInScheduler.Enabled = chkReschedule.Enabled = txtRescheduleMinutes.Enabled = false;
			else
			{
				rdResumeManualOnly.Enabled = rdResumeInScheduler.Enabled = true;
				if (!rdResumeInScheduler.Checked)
					chkReschedule.Enabled = txtRescheduleMinutes.Enabled = false;
				else
				{
					chkReschedule.Enabled = true;
					txtRescheduleMinutes.Enabled = chkReschedule.Checked;
				}
			}
		}
	}
}
