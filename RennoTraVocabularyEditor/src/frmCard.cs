/*
 * Shows a card's word, transcription and translations for editing and writes them back only when
 * the dialog closes with OK. The constructor clones the card's translation list, and Add, Edit and
 * Delete change only that clone through frmTranslation, reloading the list view from it after each
 * change. OnClosing checks that a word was entered, then copies the word, the transcription and
 * the clone into the card.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using RennoTra.AddinInterface;
using RennoTra.VocabularyData;

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// Card edit dialog: the word (required), its transcription (Direct cards) and its
	/// translations, edited through frmTranslation. The translations are edited as a clone, so
	/// only OK changes the given card.
	/// </summary>
	public class frmCard : System.Windows.Forms.Form
	{
		private Card m_Card;
		private Translations m_Translations;
		private System.Windows.Forms.Label lblWord;
		private System.Windows.Forms.TextBox txtWord;
		private System.Windows.Forms.Label lblTranscription;
		private System.Windows.Forms.TextBox txtTranscription;
		private System.Windows.Forms.ListView lsvTranslations;
		private System.Windows.Forms.ColumnHeader colText;
		private System.Windows.Forms.ColumnHeader colArticle;
		private System.Windows.Forms.ColumnHeader colTerm;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmCard(Card card)
		{
			m_Card = card;
			m_Translations = (Translations)card.Translations.Clone();
			InitializeComponent();
			IAddinCommunicate inst = AddinManager.MainInstance;
			bool direct = card.Direction == TranslationDirections.Direct;
			// For a Direct card the word is in the active language and its translations are in the
			// native language. For other cards the fonts are swapped.
			txtWord.Font = direct ? inst.ActiveLanguage.Font : inst.ActiveVocabulary.NativeLanguage.Font;
			lsvTranslations.Font = direct ? inst.ActiveVocabulary.NativeLanguage.Font : inst.ActiveLanguage.Font;
			txtTranscription.Font = inst.ActiveVocabulary.FontTranscription;
			// Only Direct cards show a transcription row, and OnClosing writes the transcription
			// back only for them.
			lblTranscription.Visible = txtTranscription.Visible = direct;
			txtWord.Text = card.Word;
			txtTranscription.Text = card.Transcription;
			LoadTranslations(0);
		}

		/// <summary>
		/// Rebuilds every row from m_Translations, so row i always matches m_Translations[i], which
		/// Current and the buttons rely on. A selected index out of range, such as -1 or any index
		/// on an empty list, leaves nothing selected. A null article or term shows as an empty
		/// cell.
		/// </summary>
		private void LoadTranslations(int selected)
		{
			lsvTranslations.Items.Clear();
			foreach (Translation tr in m_Translations)
			{
				lsvTranslations.Items.Add(new ListViewItem(new string[] { tr.Text,
					tr.Article == null ? string.Empty : tr.Article.Name,
					tr.GrammaticalTerm == null ? string.Empty : tr.GrammaticalTerm.Name }));
			}
			if (selected >= 0 && selected < lsvTranslations.Items.Count)
			{
				lsvTranslations.Items[selected].Selected = true;
				lsvTranslations.Items[selected].Focused = true;
			}
			btnEdit.Enabled = btnDelete.Enabled = lsvTranslations.Items.Count > 0;
		}

		/// <summary>
		/// MultiSelect is off, so this is the single selected row, or -1 when none is selected.
		/// </summary>
		private int Current
		{
			get { return lsvTranslations.SelectedIndices.Count > 0 ? lsvTranslations.SelectedIndices[0] : -1; }
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			Translation tr = new Translation();
			Form frmEdit = new frmTranslation(tr, m_Card.Direction);
			frmEdit.Text = "Add new Translation";
			if (frmEdit.ShowDialog() == DialogResult.OK)
				LoadTranslations(m_Translations.Add(tr));
			frmEdit.Dispose();
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			int index = Current;
			if (index < 0)
				return;
			Form frmEdit = new frmTranslation(m_Translations[index], m_Card.Direction);
			frmEdit.Text = "Edit existing Translation";
			frmEdit.ShowDialog();
			frmEdit.Dispose();
			// Reloads so the edited row shows its new text, article and term and stays selected.
			LoadTranslations(index);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			int index = Current;
			if (index < 0)
				return;
			m_Translations.RemoveAt(index);
			// Deleting index 2 of three rows leaves two, so row 1 is selected. Deleting the only
			// row gives Math.Min(0, -1) = -1, which selects nothing and disables Edit and Delete.
			LoadTranslations(Math.Min(index, m_Translations.Count - 1));
		}

		/// <summary>
		/// Runs on every close, but only an OK close is checked and applied. An empty word cancels
		/// the close, so the dialog stays open with the edits and the card is unchanged.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (this.DialogResult != DialogResult.OK)
				return;
			if (txtWord.Text.Length == 0)
			{
				MessageBox.Show("Please, enter Word for card!", "Incorrect Data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				return;
			}
			m_Card.Word = txtWord.Text;
			if (m_Card.Direction == TranslationDirections.Direct)
				m_Card.Transcription = txtTranscription.Text;
			m_Card.Translations.Synchronize(m_Translations);
		}

		/// <summary>
		/// OK and Cancel carry DialogResult values, so clicking either sets the form's result and
		/// starts the close that OnClosing handles. Double-clicking a row goes to the Edit handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblWord = new System.Windows.Forms.Label();
			this.txtWord = new System.Windows.Forms.TextBox();
			this.lblTranscription = new System.Windows.Forms.Label();
			this.txtTranscription = new System.Windows.Forms.TextBox();
			this.lsvTranslations = new System.Windows.Forms.ListView();
			this.colText = new System.Windows.Forms.ColumnHeader();
			this.colArticle = new System.Windows.Forms.ColumnHeader();
			this.colTerm = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblWord.SetBounds(8, 11, 96, 20);
			this.lblWord.Text = "Word:";
			this.txtWord.Name = "txtWord";
			this.txtWord.SetBounds(104, 8, 304, 20);
			this.lblTranscription.SetBounds(8, 39, 96, 20);
			this.lblTranscription.Text = "Transcription:";
			this.txtTranscription.Name = "txtTranscription";
			this.txtTranscription.SetBounds(104, 36, 304, 20);
			this.colText.Text = "Translation";
			this.colText.Width = 160;
			this.colArticle.Text = "Article";
			this.colArticle.Width = 70;
			this.colTerm.Text = "Grammar";
			this.colTerm.Width = 70;
			this.lsvTranslations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colText, this.colArticle, this.colTerm });
			this.lsvTranslations.FullRowSelect = true;
			this.lsvTranslations.HideSelection = false;
			this.lsvTranslations.MultiSelect = false;
			this.lsvTranslations.Name = "lsvTranslations";
			this.lsvTranslations.SetBounds(8, 64, 312, 160);
			this.lsvTranslations.View = System.Windows.Forms.View.Details;
			this.lsvTranslations.DoubleClick += new System.EventHandler(this.btnEdit_Click);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.SetBounds(328, 64, 80, 24);
			this.btnAdd.Text = "&Add...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.SetBounds(328, 96, 80, 24);
			this.btnEdit.Text = "&Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.SetBounds(328, 128, 80, 24);
			this.btnDelete.Text = "&Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.SetBounds(240, 236, 80, 24);
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.SetBounds(328, 236, 80, 24);
			this.btnCancel.Text = "&Cancel";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 268);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblWord, this.txtWord, this.lblTranscription, this.txtTranscription, this.lsvTranslations,
				this.btnAdd, this.btnEdit, this.btnDelete, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Card";
		}
	}
}
