/*
 * Edits a phrase's text and translation in a modal dialog. The constructor fills both boxes from
 * the phrase, and OnClosing writes them back only when the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using RennoTra.VocabularyData;

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// Phrase edit dialog: the phrase's text (required) and its translation, written to the given
	/// phrase on OK.
	/// </summary>
	public class frmPhrase : System.Windows.Forms.Form
	{
		private Phrase m_Phrase;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.TextBox txtText;
		private System.Windows.Forms.Label lblTranslation;
		private System.Windows.Forms.TextBox txtTranslation;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmPhrase(Phrase phrase)
		{
			m_Phrase = phrase;
			InitializeComponent();
			txtText.Text = phrase.Text;
			txtTranslation.Text = phrase.Translation;
		}

		/// <summary>
		/// For an OK close with empty text, a warning is shown and the close is cancelled, so the
		/// dialog stays open and the phrase is unchanged.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (this.DialogResult != DialogResult.OK)
				return;
			if (txtText.Text.Length == 0)
			{
				MessageBox.Show("Please, enter Phrase!", "Incorrect Data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				return;
			}
			m_Phrase.Text = txtText.Text;
			m_Phrase.Translation = txtTranslation.Text;
		}

		private void InitializeComponent()
		{
			this.lblText = new System.Windows.Forms.Label();
			this.txtText = new System.Windows.Forms.TextBox();
			this.lblTranslation = new System.Windows.Forms.Label();
			this.txtTranslation = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblText.SetBounds(8, 11, 80, 20);
			this.lblText.Text = "Phrase:";
			this.txtText.Name = "txtText";
			this.txtText.SetBounds(88, 8, 320, 20);
			this.lblTranslation.SetBounds(8, 39, 80, 20);
			this.lblTranslation.Text = "Translation:";
			this.txtTranslation.Name = "txtTranslation";
			this.txtTranslation.SetBounds(88, 36, 320, 20);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.SetBounds(240, 68, 80, 24);
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.SetBounds(328, 68, 80, 24);
			this.btnCancel.Text = "&Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 100);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblText, this.txtText, this.lblTranslation, this.txtTranslation, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPhrase";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Phrase";
		}
	}
}
