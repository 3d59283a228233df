/*
 * Checks the entered serial number and code with AddinManager.IsRegistered. When it answers with a
 * non-empty string, the form stores the user name, serial number and code as manager settings, and
 * frmAbout later shows the stored user name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RennoTra.AddinInterface;

namespace RennoTra {
	/// <summary>
	/// Help > Registration: the user name, serial number and code. OK stores them only when
	/// AddinManager.IsRegistered accepts the serial number and code.
	/// </summary>
	public class frmRegistration : System.Windows.Forms.Form {
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Label lblSerialNo;
		private System.Windows.Forms.Label lblCode;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtSerialNo;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmRegistration() {
			InitializeComponent();
		}

		private void btnOk_Click(object sender, EventArgs e) {
			// An empty answer means refusal: the warning shows, the dialog stays open and nothing
			// is stored. The user name plays no part in the check.
			if(AddinManager.IsRegistered(txtSerialNo.Text, txtCode.Text) == string.Empty) {
				MessageBox.Show("The registration data were not accepted.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			Configuration config = AddinManager.MainInstance.Config;
			config.SetSettingValue("UserName", txtUserName.Text);
			config.SetSettingValue("SerialNo", txtSerialNo.Text);
			config.SetSettingValue("Code", txtCode.Text);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent() {
			this.lblUserName = new System.Windows.Forms.Label();
			this.lblSerialNo = new System.Windows.Forms.Label();
			this.lblCode = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.txtSerialNo = new System.Windows.Forms.TextBox();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblUserName.SetBounds(12, 15, 90, 20);
			this.lblUserName.Text = "&User Name:";
			this.txtUserName.SetBounds(104, 12, 204, 20);
			this.txtUserName.Name = "txtUserName";
			this.lblSerialNo.SetBounds(12, 41, 90, 20);
			this.lblSerialNo.Text = "&Serial Number:";
			this.txtSerialNo.SetBounds(104, 38, 204, 20);
			this.txtSerialNo.Name = "txtSerialNo";
			this.lblCode.SetBounds(12, 67, 90, 20);
			this.lblCode.Text = "&Code:";
			this.txtCode.SetBounds(104, 64, 204, 20);
			this.txtCode.Name = "txtCode";
			this.btnOk.SetBounds(152, 98, 75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.SetBounds(233, 98, 75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 133);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblUserName, this.txtUserName, this.lblSerialNo, this.txtSerialNo,
				this.lblCode, this.txtCode, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRegistration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Registration";
		}
	}
}
