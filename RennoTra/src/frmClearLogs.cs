/*
 * Deletes practice logs whose 14-character names parse as a number: either all of them, or those
 * whose first eight characters, a yyyyMMdd date, fall on or before today minus the entered days.
 * The folder follows the SaveLogFiles setting. After the attempt the add-ins get LOG_CLEAR, even
 * when a deletion failed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RennoTra.AddinInterface;

namespace RennoTra {
	/// <summary>
	/// Tools > Clear Logs: deletes the practice logs (yyyyMMddHHmmss.log) from the folder that
	/// SaveLogFiles names, all of them or those dated a number of days ago or earlier, and tells
	/// the add-ins with LOG_CLEAR.
	/// </summary>
	public class frmClearLogs : System.Windows.Forms.Form {
		private System.Windows.Forms.RadioButton rbAll;
		private System.Windows.Forms.RadioButton rbOlder;
		private System.Windows.Forms.TextBox txtDays;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmClearLogs() {
			InitializeComponent();
		}

		private void btnOk_Click(object sender, EventArgs e) {
			int days = 0;
			// Days are parsed only for the older-than choice; with Delete all, days stays 0 and
			// the date test is skipped.
			if(rbOlder.Checked && !int.TryParse(txtDays.Text, out days)) {
				MessageBox.Show("The number of days must be a whole number.", "Clear Logs", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			IAddinCommunicate inst = AddinManager.MainInstance;
			DirectoryInfo di;
			if(inst.Config.GetSettingValue("SaveLogFiles","UserProfile") == "ProgramProfile") {
				di = new DirectoryInfo(Environment.CurrentDirectory + @"\Profiles\" + @"\"
					+ Environment.UserDomainName + "." + Environment.UserName);
			}
			else {
				di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\RennoTra");
			}
			// Fixed-width yyyyMMdd strings sort like dates, so the ordinal test below includes the
			// cut-off day: with 15 days, a log from 15 days ago is deleted and one from 14 days
			// ago is kept.
			string date = DateTime.Now.AddDays(-days).ToString("yyyyMMdd");
			long stamp;
			// One failing delete ends the loop, so later files are left in place and a single
			// warning is shown.
			try {
				if(di.Exists) {
					foreach(FileInfo file in di.GetFiles("*.log")) {
						string name = Path.GetFileNameWithoutExtension(file.Name);
						if(name.Length == 14 && long.TryParse(name, out stamp)
						&& (rbAll.Checked || string.CompareOrdinal(name.Substring(0,8), date) <= 0)) {
							file.Delete();
						}
					}
				}
			}
			catch {
				MessageBox.Show("Can't delete Log Files!","Delete Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			inst.RaiseMessage(new AddinMessage("LOG_CLEAR"));
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent() {
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.rbOlder = new System.Windows.Forms.RadioButton();
			this.txtDays = new System.Windows.Forms.TextBox();
			this.lblDays = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.rbAll.Checked = true;
			this.rbAll.Name = "rbAll";
			this.rbAll.SetBounds(12, 12, 260, 22);
			this.rbAll.Text = "Delete &all log files";
			this.rbOlder.Name = "rbOlder";
			this.rbOlder.SetBounds(12, 40, 160, 22);
			this.rbOlder.Text = "Delete logs &older than";
			this.txtDays.Name = "txtDays";
			this.txtDays.SetBounds(176, 40, 40, 20);
			this.txtDays.Text = "15";
			this.lblDays.SetBounds(222, 43, 50, 20);
			this.lblDays.Text = "days";
			this.btnOk.SetBounds(116, 76, 75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.SetBounds(197, 76, 75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 111);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.rbAll, this.rbOlder, this.txtDays, this.lblDays, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmClearLogs";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Clear Logs";
		}
	}
}
