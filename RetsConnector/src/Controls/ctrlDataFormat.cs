/*
 * A wizard page that shows and edits a TaskStep's output settings: XML or delimited format,
 * delimiter and header options, record limit, batching by key index or offset, and the output file
 * name and write mode. The Step setter copies the step's values into the controls, and each
 * control's event handler writes its value back into the step as soon as it changes.
 * SetBatchSizeEnabled recomputes which batching controls are usable from the step's format and
 * flags, and runs after every format or batching change. BeforeNext keeps the user on the page
 * when data loading is on but no file name is set, unless they agree to turn loading off.
 */
using System;

namespace Zendavan.Rets.Connector.Controls
{
	public partial class ctrlDataFormat : ctrlWizardControlBase
	{
		public ctrlDataFormat()
		{
			InitializeComponent();
			cmbDataDelimiter.SelectedIndex = 0;

			// The designer's string items are replaced with FieldNameOption values, so
			// SelectedItem can be cast back in the handler and matched to
			// step.TextOutputHeaderOption; the Contains check keeps one entry when two enum names
			// share a value.
			cmbHeaderFieldSelection.Items.Clear();
			foreach (FieldNameOption fno in Enum.GetValues(typeof(FieldNameOption)))
                if (!cmbHeaderFieldSelection.Items.Contains(fno)) cmbHeaderFieldSelection.Items.Add(fno);
			cmbHeaderFieldSelection.SelectedIndex = 0;
		}
        public override TaskStep Step
        {
		    get
            { return base.Step; }
		    set
            {
                base.Step = value;
                if (step != null)
                {
                    // A BatchSize of 0 is shown as "automatic", the same form
                    // txtBatchSize_Validated writes back.
                    txtBatchSize.Text = step.BatchSize == 0 ? "automatic" : step.BatchSize.ToString();
                    SetBatchSizeEnabled();
                    // Checking a format radio fires its CheckedChanged handler, which writes the
                    // same format back to the step and updates which controls are enabled; an XML
                    // case also checks rdDataXml through that handler.
                    switch (step.OutFormat)
                    {
                        case SearchOutputFormat.XMLstd:
                            rdDataXmlStd.Checked = true;
                            break;
                        case SearchOutputFormat.XMLcompact:
                            rdDataXmlCompact.Checked = true;
                            break;
                        case SearchOutputFormat.XMLdecoded:
                            rdDataXmlDecoded.Checked = true;
                            break;
                        case SearchOutputFormat.Delimited:
                            rdDataDelimited.Checked = true;
                            break;
                    }
                    // Setting SelectedIndex fires the delimiter handler, which stores the same
                    // index again; a value outside 0–2 makes the ComboBox throw
                    // ArgumentOutOfRangeException.
                    cmbDataDelimiter.SelectedIndex = step.DataDelimiter;
                    chkDataDecoded.Checked      = step.TextOutputDecoded;
                    chkDataWithHeaders.Checked  = step.TextOutputWithHeaders;
                    chkDataWithCount.Checked    = step.OutputWithCount;
                    cmbHeaderFieldSelection.SelectedItem = step.TextOutputHeaderOption;
                    // Limit is encoded as -2 for "ALL", any other negative number for an empty
                    // box, and otherwise the count itself, e.g. 500 shows as "500".
                    txtLimit.Text = (step.Limit == -2) ? "ALL" : (step.Limit < 0) ? "" : step.Limit.ToString();
                    fsOutputFile.textbox.Text = step.DataFileName;
                    fsOutputFile.InitialDirectory = step.Task.BaseFolder;
                    // A DataFileOptions value other than Overwrite or MultipleFiles leaves both
                    // radios unchecked.
                    rdDataFileOverwrite.Checked = (step.DataFileOptions == FileWriteOptions.Overwrite);
                    rdDataFileUnique.Checked = (step.DataFileOptions == FileWriteOptions.MultipleFiles);
                    rdDataXml.Enabled = true;
                }
            }
        }
        public override bool BeforeNext()
        {
            // Answering Yes turns off LoadData and carries on to the base check; answering No
            // returns false and keeps the user on this page.
            if (step != null && step.LoadData && String.IsNullOrEmpty(step.DataFileName))
                if (System.Windows.Forms.MessageBox.Show("You have not specified a file name for storing the downloaded data.\r\n"+
                    "Do you wish to disable the data download?", "Output File Name Missing", System.Windows.Forms.MessageBoxButtons.YesNo)
                    == System.Windows.Forms.DialogResult.Yes) 
                    step.LoadData = false;
                else return false;
            return base.BeforeNext();
        }

		/// <summary>
		/// rdDataXml sits alone in panel1, so it is not grouped with rdDataDelimited and the three
		/// XML sub-radios; these handlers keep the two groups in step by hand.
		/// </summary>
		private void rdDataXml_CheckedChanged(object sender, EventArgs e)
		{
            if (rdDataXml.Checked)
            {
                // The step's current XML sub-format is selected again; coming from Delimited, the
                // default case picks Standard.
                switch (step.OutFormat)
                {
                    case SearchOutputFormat.XMLstd:
                        rdDataXmlStd.Checked = true; break;
                    case SearchOutputFormat.XMLcompact:
                        rdDataXmlCompact.Checked = true; break;
                    case SearchOutputFormat.XMLdecoded:
                        rdDataXmlDecoded.Checked = true; break;
                    default:
                        rdDataXmlStd.Checked = true; break;
                }
                // Check if MediaUrls are specified for fetching
                foreach(MediaSelection ms in step.Media)
                    if (ms.Storage == MediaSelection.StorageType.Url)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            "Some of the media in this step require to store locations in data file, which is not possible in XML format.\r\n" + 
                            "Go to the 'Media' tab and let all media be downloaded as files. ");
                        // Only one warning is shown, however many media entries are stored as
                        // URLs.
                        break;
                    }
            }
            // The sub-format radios can be used only while XML is chosen.
            rdDataXmlStd.Enabled = rdDataXmlCompact.Enabled = rdDataXmlDecoded.Enabled = rdDataXml.Checked;
        }

        private void rdDataXmlStd_CheckedChanged(object sender, EventArgs e)
        {
            if (rdDataXmlStd.Checked)
            {
                // Checking this sub-radio already unchecks rdDataDelimited, since both sit in
                // groupBox10; this line sets the XML radio in its separate panel.
                rdDataXml.Checked = true;
                if (step != null)
                {
                    step.OutFormat = SearchOutputFormat.XMLstd;
                    SetBatchSizeEnabled();
                }
            }
        }

        private void rdDataXmlCompact_CheckedChanged(object sender, EventArgs e)
        {
            if (rdDataXmlCompact.Checked)
            {
                rdDataXml.Checked = true;
                if (step != null)
                {
                    step.OutFormat = SearchOutputFormat.XMLcompact;
                    SetBatchSizeEnabled();
                }
            }
        }

        private void rdDataXmlDecoded_CheckedChanged(object sender, EventArgs e)
        {
            if (rdDataXmlDecoded.Checked)
            {
                rdDataXml.Checked = true;
                if (step != null)
                {
                    step.OutFormat = SearchOutputFormat.XMLdecoded;
                    SetBatchSizeEnabled();
                }
            }
        }

        private void rdDataDelimited_CheckedChanged(object sender, EventArgs e)
        {
            if (rdDataDelimited.Checked)
            {
                // Unchecking the XML radio makes its handler disable the three sub-format radios.
                rdDataXml.Checked = false;
                if (step != null)
                {
                    step.OutFormat = SearchOutputFormat.Delimited;
                    SetBatchSizeEnabled();
                }
            }
            // FilterIndex is 1-based into dlgSaveFile.Filter: 1 is Text files, 2 is Xml files, 3
            // is All files.
            dlgSaveFile.FilterIndex = rdDataDelimited.Checked ? 1 : rdDataXml.Checked ? 2 : 3;
            // The header, decoding and delimiter options apply only to delimited output. Batching
            // options are set by SetBatchSizeEnabled.
            cmbHeaderFieldSelection.Enabled = chkDataDecoded.Enabled = chkDataWithHeaders.Enabled = cmbDataDelimiter.Enabled = rdDataDelimited.Checked;
        }

		private void chkDataDecoded_CheckedChanged(object sender, EventArgs e)
		{
            if (step != null)
                step.TextOutputDecoded = chkDataDecoded.Checked;
		}

		private void chkDataWithHeaders_CheckedChanged(object sender, EventArgs e)
		{
            if (step != null)
                step.TextOutputWithHeaders = chkDataWithHeaders.Checked;
		}

		private void chkDataWithCount_CheckedChanged(object sender, EventArgs e)
		{
            if (step != null)
                step.OutputWithCount = chkDataWithCount.Checked;
        }

		private void cmbHeaderFieldSelection_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (step != null)
                step.TextOutputHeaderOption = (FieldNameOption)cmbHeaderFieldSelection.SelectedItem;
		}

		private void cmbDataDelimiter_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (step != null)
                step.DataDelimiter = cmbDataDelimiter.SelectedIndex;
		}

		private void txtLimit_Validated(object sender, EventArgs e)
		{
            // The empty check runs on the untrimmed text, so a box of only spaces passes it, fails
            // the "all" test and the parse, and gets the error message.
            if (txtLimit.Text.Length == 0)
            {
                step.Limit = -1; return;
            }
            if (txtLimit.Text.Trim().ToLower() == "all")
            {
                step.Limit = -2; return;
            }
            int I;
            if (Int32.TryParse(txtLimit.Text, out I))
            {
                step.Limit = I; return;
            }
            // On bad input step.Limit keeps its earlier value, and focus returns to the box with
            // its text selected.
            System.Windows.Forms.MessageBox.Show("Limit must be a number or ALL", "Format error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            txtLimit.SelectAll(); txtLimit.Focus();
		}

		private void rdDataFileOverwrite_CheckedChanged(object sender, EventArgs e)
		{
		    if (step != null && rdDataFileOverwrite.Checked)
               step.DataFileOptions = FileWriteOptions.Overwrite;
		}

		private void rdDataFileUnique_CheckedChanged(object sender, EventArgs e)
		{
			if (step != null && rdDataFileUnique.Checked)
                step.DataFileOptions = FileWriteOptions.MultipleFiles;
		}

        private void chkUseIndex_CheckedChanged(object sender, EventArgs e)
        {
            step.UseKeyIndex = chkUseIndex.Checked;
            // Index and offset batching are mutually exclusive in the UI: while the index is
            // checked, offset cannot be chosen.
            chkUseOffset.Enabled = !chkUseIndex.Checked;
            SetBatchSizeEnabled();
        }

        private void chkUseOffset_CheckedChanged(object sender, EventArgs e)
        {
            step.UseOffset = chkUseOffset.Checked;
            SetBatchSizeEnabled();
        }

        /// <summary>
        /// Example: Delimited output, KeyIndexAvailable true and UseKeyIndex true leave the index
        /// box enabled and checked, the offset box disabled and the batch size editable; any XML
        /// format disables all three. Setting Checked here can fire the checkbox handlers, which
        /// call this method again, but the second pass sets the same values, so no further events
        /// fire.
        /// </summary>
        void SetBatchSizeEnabled()
        {
            chkUseIndex.Enabled = step.KeyIndexAvailable && step.OutFormat == SearchOutputFormat.Delimited;
            chkUseIndex.Checked = step.UseKeyIndex;
            chkUseOffset.Enabled = step.OutFormat == SearchOutputFormat.Delimited && (!chkUseIndex.Enabled || !chkUseIndex.Checked);
            chkUseOffset.Checked = step.UseOffset;
            txtBatchSize.Enabled = (chkUseIndex.Enabled && chkUseIndex.Checked) || (chkUseOffset.Enabled && chkUseOffset.Checked);
        }

        private void fsOutputFile_Validated(object sender, EventArgs e)
        {
            step.DataFileName = fsOutputFile.FileName;
            // Reading the value back from the step makes the selector show the name as the step
            // holds it.
            fsOutputFile.FileName = step.DataFileName;
        }

        private void txtBatchSize_Validated(object sender, EventArgs e)
        {
            uint I = 0;
            uint.TryParse(txtBatchSize.Text, out I);
            step.BatchSize = I;
            String s = step.BatchSize == 0 ? "automatic" : step.BatchSize.ToString();
            // The box is rewritten only when its trimmed, lower-cased text differs from the
            // normalized value, so " 250 " and "Automatic" stay as typed.
            if (s != txtBatchSize.Text.Trim().ToLower())
                txtBatchSize.Text = s;
        }
	}
}
