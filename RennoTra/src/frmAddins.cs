/*
 * Lets the user attach or detach each add-in in AddinManager.Addins and choose whether it loads at
 * startup. The list rows, the startup array and AddinManager.Addins share one index, so row i
 * describes add-in i. Startup choices are edited only in the array and, like the check boxes, take
 * effect only when OK runs; Cancel closes without touching any add-in or setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RennoTra.AddinInterface;

namespace RennoTra {
	/// <summary>
	/// Add-ins > Add-In Manager: each loaded add-in, whether it is attached (its check box) and
	/// whether it starts with the program. OK attaches or detaches each as set and stores the
	/// startup choices (section "Startup", key the add-in's Name, "yes" or "no").
	/// </summary>
	public class frmAddins : System.Windows.Forms.Form {
		private Configuration mConfig;
		/// <summary>
		/// Holds the pending startup choice per add-in, read from the settings with "yes" as the
		/// default when none is stored.
		/// </summary>
		private bool[] startup;
		private System.Windows.Forms.ListView lsvAddins;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colStartup;
		private System.Windows.Forms.CheckBox chkStartup;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmAddins(Configuration config) {
			mConfig = config;
			InitializeComponent();
			startup = new bool[AddinManager.Addins.Count];
			for(int i = 0; i < AddinManager.Addins.Count; i++) {
				IAddin addin = AddinManager.Addins[i];
				startup[i] = mConfig.GetSettingValue("Startup", addin.Name, "yes") == "yes";
				ListViewItem item = new ListViewItem(new string[] { addin.Name, startup[i] ? "Yes" : "No" });
				item.Checked = addin.IsAttached;
				lsvAddins.Items.Add(item);
			}
			if(lsvAddins.Items.Count > 0) {
				lsvAddins.Items[0].Selected = true;
			}
			ShowStartup();
		}

		private void ShowStartup() {
			chkStartup.Enabled = lsvAddins.SelectedIndices.Count > 0;
			// The && keeps SelectedIndices[0] from being read when nothing is selected; setting
			// Checked raises chkStartup_CheckedChanged, which writes the same value back.
			chkStartup.Checked = chkStartup.Enabled && startup[lsvAddins.SelectedIndices[0]];
		}

		private void lsvAddins_SelectedIndexChanged(object sender, EventArgs e) {
			ShowStartup();
		}

		private void chkStartup_CheckedChanged(object sender, EventArgs e) {
			if(lsvAddins.SelectedIndices.Count > 0) {
				int i = lsvAddins.SelectedIndices[0];
				startup[i] = chkStartup.Checked;
				lsvAddins.Items[i].SubItems[1].Text = startup[i] ? "Yes" : "No";
			}
		}

		private void btnOk_Click(object sender, EventArgs e) {
			for(int i = 0; i < lsvAddins.Items.Count; i++) {
				IAddin addin = AddinManager.Addins[i];
				// Attach or Detach runs only when the check box differs from the add-in's current
				// state.
				if(lsvAddins.Items[i].Checked && !addin.IsAttached) {
					addin.Attach();
				}
				else if(!lsvAddins.Items[i].Checked && addin.IsAttached) {
					addin.Detach();
				}
				mConfig.SetSettingValue("Startup", addin.Name, startup[i] ? "yes" : "no");
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent() {
			this.lsvAddins = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colStartup = new System.Windows.Forms.ColumnHeader();
			this.chkStartup = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.colName.Text = "Add-In (checked: loaded)";
			this.colName.Width = 220;
			this.colStartup.Text = "Startup";
			this.colStartup.Width = 70;
			this.lsvAddins.CheckBoxes = true;
			this.lsvAddins.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colStartup });
			this.lsvAddins.FullRowSelect = true;
			this.lsvAddins.HideSelection = false;
			this.lsvAddins.MultiSelect = false;
			this.lsvAddins.Name = "lsvAddins";
			this.lsvAddins.SetBounds(12, 12, 316, 140);
			this.lsvAddins.View = System.Windows.Forms.View.Details;
			this.lsvAddins.SelectedIndexChanged += new System.EventHandler(this.lsvAddins_SelectedIndexChanged);
			this.chkStartup.Name = "chkStartup";
			this.chkStartup.SetBounds(12, 158, 200, 22);
			this.chkStartup.Text = "Load on &startup";
			this.chkStartup.CheckedChanged += new System.EventHandler(this.chkStartup_CheckedChanged);
			this.btnOk.SetBounds(172, 190, 75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.SetBounds(253, 190, 75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(340, 225);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lsvAddins, this.chkStartup, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddins";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add-In Manager";
		}
	}
}
