/*
 * Fills the About box once, at construction: the program name and version come from the form's own
 * assembly, and the registration line comes from the manager's UserName setting in Config.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using RennoTra.AddinInterface;

namespace RennoTra {
	/// <summary>
	/// Help > About: the program's name and version, and who it is registered to.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form {
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblRegistered;
		private System.Windows.Forms.Button btnOk;

		public frmAbout() {
			InitializeComponent();
			AssemblyName name = typeof(frmAbout).Assembly.GetName();
			lblName.Text = name.Name + " vocabulary trainer";
			lblVersion.Text = "Version " + name.Version.ToString();
			// With no UserName stored, the empty default selects the unregistered text;
			// frmRegistration is what stores this value.
			string user = AddinManager.MainInstance.Config.GetSettingValue("UserName", string.Empty);
			if(user.Length > 0) {
				lblRegistered.Text = "Registered to " + user;
			}
			else {
				lblRegistered.Text = "This copy is unregistered.";
			}
		}

		private void InitializeComponent() {
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblRegistered = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.lblName.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.lblName.SetBounds(12, 12, 296, 20);
			this.lblVersion.SetBounds(12, 36, 296, 20);
			this.lblRegistered.SetBounds(12, 60, 296, 20);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.SetBounds(233, 92, 75, 23);
			this.btnOk.Text = "OK";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(320, 127);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblName, this.lblVersion, this.lblRegistered, this.btnOk });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
		}
	}
}
