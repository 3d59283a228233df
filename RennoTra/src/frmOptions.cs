/*
 * Edits the settings listed in Settings, one editor per row: a check box for YesNo, a text box for
 * Number, and a drop-down list for value=text choices. InitializeComponent builds the editors in
 * row order, so editors[i] belongs to Settings[i]. The constructor then loads each stored value,
 * or the row's default, and OK validates every number box before storing any value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RennoTra.AddinInterface;

namespace RennoTra {
	/// <summary>
	/// Tools > Options: the settings the manager and the add-ins read without an add-in. It shows
	/// the current values (or the defaults the readers pass) and OK stores them in the settings.
	/// </summary>
	public class frmOptions : System.Windows.Forms.Form {
		/// <summary>
		/// Name, label, default, and kind: "YesNo", "Number", or the choices as value=text pairs.
		/// </summary>
		private static readonly string[][] Settings = new string[][] {
			new string[] { "MinimizeToTray", "Minimize to the tray", "No", "YesNo" },
			new string[] { "EnableTestingMode", "Offer a practice while minimized", "No", "YesNo" },
			new string[] { "TestInterval", "Practice interval (minutes)", "15", "Number" },
			new string[] { "SequenceLoadingTests", "Practice add-ins in turn", "Random", "InOrder=In order|Random=At random" },
			new string[] { "BeginTestingMode", "Begin a practice", "ShowMessage", "ShowMessage=With a message|StartTesting=At once" },
			new string[] { "MessageCloseDelay", "Message closes after (seconds)", "60", "Number" },
			new string[] { "SaveStatistics", "Keep statistics in", "UserProfile", "UserProfile=User profile|ProgramProfile=Program folder" },
			new string[] { "SaveLogFiles", "Keep log files in", "UserProfile", "UserProfile=User profile|ProgramProfile=Program folder" },
			new string[] { "DeleteLogFiles", "Delete old log files", "Yes", "YesNo" },
			new string[] { "LogFilesDaysCount", "Keep log files for (days)", "15", "Number" },
			new string[] { "PortionCards", "Cards in a portion", "30", "Number" },
			new string[] { "PassingPoints", "Points to memorize a card", "18", "Number" },
			new string[] { "EnableProportioning", "Practice on portions", "Yes", "YesNo" },
			new string[] { "PortionCreating", "Portion creating", "AutomaticPortionCreate",
				"ManualPortionCreate=Manual|AutomaticAddNewCard=Add new cards automatically|AutomaticPortionCreate=Create automatically" },
		};

		/// <summary>
		/// Holds one editor per Settings row at the same index; a ComboBox's Tag holds the stored
		/// values parallel to its displayed items.
		/// </summary>
		private System.Windows.Forms.Control[] editors;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmOptions() {
			InitializeComponent();
			Configuration config = AddinManager.MainInstance.Config;
			for(int i = 0; i < Settings.Length; i++) {
				string value = config.GetSettingValue(Settings[i][0], Settings[i][2]);
				if(editors[i] is CheckBox) {
					((CheckBox)editors[i]).Checked = value == "Yes";
				}
				else if(editors[i] is ComboBox) {
					ComboBox cmb = (ComboBox)editors[i];
					// A stored value that is not among the choices gives IndexOf -1, which
					// Math.Max turns into the first choice; for example, "Random" for
					// SequenceLoadingTests gives index 1, "At random".
					cmb.SelectedIndex = Math.Max(0, Array.IndexOf((string[])cmb.Tag, value));
				}
				else {
					editors[i].Text = value;
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e) {
			int number;
			for(int i = 0; i < Settings.Length; i++) {
				// Every number box is checked before anything is saved, so one bad entry leaves
				// all settings unchanged and puts the focus on that box.
				if(editors[i] is TextBox && !int.TryParse(editors[i].Text, out number)) {
					MessageBox.Show("\"" + Settings[i][1] + "\" must be a whole number.", "Options", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					editors[i].Focus();
					return;
				}
			}
			Configuration config = AddinManager.MainInstance.Config;
			for(int i = 0; i < Settings.Length; i++) {
				string value;
				if(editors[i] is CheckBox) {
					value = ((CheckBox)editors[i]).Checked ? "Yes" : "No";
				}
				else if(editors[i] is ComboBox) {
					value = ((string[])editors[i].Tag)[((ComboBox)editors[i]).SelectedIndex];
				}
				else {
					// int.TryParse above accepts surrounding spaces, so " 15 " passes and is
					// stored trimmed as "15".
					value = editors[i].Text.Trim();
				}
				config.SetSettingValue(Settings[i][0], value);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Each row takes 27 pixels from a top of 12, so the 14 rows end at 390; the buttons sit 8
		/// pixels below that and the client area is 433 high.
		/// </summary>
		private void InitializeComponent() {
			this.editors = new System.Windows.Forms.Control[Settings.Length];
			int top = 12;
			for(int i = 0; i < Settings.Length; i++) {
				string kind = Settings[i][3];
				if(kind == "YesNo") {
					CheckBox chk = new CheckBox();
					chk.Text = Settings[i][1];
					chk.SetBounds(12, top, 420, 22);
					this.editors[i] = chk;
				}
				else {
					Label lbl = new Label();
					lbl.Text = Settings[i][1] + ":";
					lbl.SetBounds(12, top + 3, 200, 20);
					this.Controls.Add(lbl);
					if(kind == "Number") {
						this.editors[i] = new TextBox();
						this.editors[i].SetBounds(216, top, 60, 20);
					}
					else {
						ComboBox cmb = new ComboBox();
						cmb.DropDownStyle = ComboBoxStyle.DropDownList;
						string[] choices = kind.Split('|');
						string[] values = new string[choices.Length];
						for(int j = 0; j < choices.Length; j++) {
							values[j] = choices[j].Split('=')[0];
							cmb.Items.Add(choices[j].Split('=')[1]);
						}
						cmb.Tag = values;
						cmb.SetBounds(216, top, 216, 21);
						this.editors[i] = cmb;
					}
				}
				this.editors[i].Name = Settings[i][0];
				this.Controls.Add(this.editors[i]);
				top += 27;
			}
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk.SetBounds(276, top + 8, 75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.SetBounds(357, top + 8, 75, 23);
			this.btnCancel.Text = "Cancel";
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(444, top + 43);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
		}
	}
}
