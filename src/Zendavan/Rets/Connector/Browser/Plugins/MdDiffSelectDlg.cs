/*
 * Builds a checked list of metadata sources whose entries stay index-aligned with a parallel
 * providers list: servers are added at construction and files through the file dialog. Each check
 * change or file addition recomputes whether OK is enabled. Clicking OK turns the checked
 * providers into top elements before the button's DialogResult closes the form. Until then Items
 * is an empty array, so a cancelled dialog yields no elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Zendavan.Rets.Connector.Browser.Plugins
{
	/// <summary>
	/// Chooses the metadata to compare: the registered servers and any metadata files added
	/// here. OK is enabled once two or more are checked; Items then holds one top element for each
	/// checked entry, in list order.
	/// </summary>
	public class MdDiffSelectDlg : Form
	{
		/// <summary>
		/// The RetsServerInfo or FileInfo behind each entry of lstItems, at the same index.
		/// </summary>
		List<object> providers = new List<object>();
		MdDiffTopElement[] items = new MdDiffTopElement[0];

		private Label lblName;
		private TextBox txtName;
		private Label lblItems;
		private CheckedListBox lstItems;
		private Button btnAddFile;
		private Button btnOK;
		private Button btnCancel;

		public MdDiffSelectDlg()
		{
			InitializeComponent();
			foreach (RetsServerInfo server in RetsServerInfo.List)
				AddItem("Server: " + server.Name, server);
			btnOK.Enabled = false;
		}

		public MdDiffTopElement[] Items
		{
			get { return items; }
		}

		public string ComparisonName
		{
			get { return txtName.Text; }
		}

		/// <summary>
		/// Adds the provider and the list entry in the same call, so the entry's index always
		/// matches its provider's position for btnOK_Click.
		/// </summary>
		void AddItem(string text, object provider)
		{
			providers.Add(provider);
			int index = lstItems.Items.Add(text);
			// An added file is checked at once; the servers are left for the user to check.
			if (provider is FileInfo)
				lstItems.SetItemChecked(index, true);
		}

		private void btnAddFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Xml files|*.xml|All files|*.*";
			dlg.Multiselect = true;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				foreach (string filename in dlg.FileNames)
					AddItem("File: " + Path.GetFileName(filename), new FileInfo(filename));
				// Files come in checked, so adding two files alone is enough to enable OK.
				btnOK.Enabled = lstItems.CheckedIndices.Count >= 2;
			}
		}

		private void lstItems_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// Raised before the check state changes, so the entry being changed is counted here.
			int count = lstItems.CheckedIndices.Count + (e.NewValue == CheckState.Checked ? 1 : 0) - (e.CurrentValue == CheckState.Checked ? 1 : 0);
			// Example: with one entry checked and a second being checked, 1 + 1 - 0 = 2 enables
			// OK; unchecking one of two gives 2 + 0 - 1 = 1 and disables it.
			btnOK.Enabled = count >= 2;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			List<MdDiffTopElement> list = new List<MdDiffTopElement>();
			foreach (int index in lstItems.CheckedIndices)
			{
				// The provider's type picks the constructor overload; every provider that is not a
				// file was added as a server.
				if (providers[index] is FileInfo)
					list.Add(new MdDiffTopElement(providers[index] as FileInfo));
				else
					list.Add(new MdDiffTopElement(providers[index] as RetsServerInfo));
			}
			items = list.ToArray();
		}

		private void InitializeComponent()
		{
			lblName = new Label();
			txtName = new TextBox();
			lblItems = new Label();
			lstItems = new CheckedListBox();
			btnAddFile = new Button();
			btnOK = new Button();
			btnCancel = new Button();
			SuspendLayout();
			// lblName
			lblName.AutoSize = true;
			lblName.Location = new Point(12, 15);
			lblName.Name = "lblName";
			lblName.Text = "Comparison name:";
			// txtName
			txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtName.Location = new Point(130, 12);
			txtName.Name = "txtName";
			txtName.Size = new Size(282, 20);
			txtName.TabIndex = 0;
			txtName.Text = "Metadata Comparison";
			// lblItems
			lblItems.AutoSize = true;
			lblItems.Location = new Point(12, 44);
			lblItems.Name = "lblItems";
			lblItems.Text = "Check two or more metadata to compare:";
			// lstItems
			lstItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstItems.CheckOnClick = true;
			lstItems.IntegralHeight = false;
			lstItems.Location = new Point(12, 62);
			lstItems.Name = "lstItems";
			lstItems.Size = new Size(400, 200);
			lstItems.TabIndex = 1;
			lstItems.ItemCheck += lstItems_ItemCheck;
			// btnAddFile
			btnAddFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnAddFile.Location = new Point(12, 272);
			btnAddFile.Name = "btnAddFile";
			btnAddFile.Size = new Size(90, 23);
			btnAddFile.TabIndex = 2;
			btnAddFile.Text = "Add File...";
			btnAddFile.Click += btnAddFile_Click;
			// btnOK
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(256, 272);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.TabIndex = 3;
			btnOK.Text = "OK";
			btnOK.Click += btnOK_Click;
			// btnCancel
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(337, 272);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 4;
			btnCancel.Text = "Cancel";
			// MdDiffSelectDlg
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(424, 307);
			Controls.Add(lblName);
			Controls.Add(txtName);
			Controls.Add(lblItems);
			Controls.Add(lstItems);
			Controls.Add(btnAddFile);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			MinimizeBox = false;
			MaximizeBox = false;
			Name = "MdDiffSelectDlg";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Compare Metadata";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
