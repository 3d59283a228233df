/*
 * Edits the active vocabulary's details in a tabbed dialog. The constructor clones the native
 * language and the three lists and keeps the transcription font in a field. List pages,
 * LanguageFields and text-change handlers write edits into those clones, and FillList and ListOf
 * keep row i of each ListBox bound to item i of its clone. Only btnOk_Click copies everything onto
 * the vocabulary, while Cancel closes without touching it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using RennoTra.AddinInterface;
using RennoTra.VocabularyData;

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// Vocabulary properties: the active vocabulary's own fields and transcription font, its native
	/// language, and its languages, articles and grammatical terms. The lists are edited as clones
	/// and applied with Synchronize on OK, which marks the vocabulary modified.
	/// </summary>
	public class frmProperties : System.Windows.Forms.Form
	{
		/// <summary>
		/// Captured at construction, and btnOk_Click writes to this object.
		/// </summary>
		private Vocabulary		m_Vocabulary;
		private Language		m_Native;
		private Languages		m_Languages;
		private Articles		m_Articles;
		private Grammar			m_Grammar;
		/// <summary>
		/// Starts as the vocabulary's font and is replaced only when a FontDialog returns OK.
		/// </summary>
		private Font			m_TranscriptionFont;

		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TextBox txtName, txtAuthor, txtCompany, txtEmail, txtHomepage, txtDescription;
		private System.Windows.Forms.Button btnTranscriptionFont;
		private LanguageFields nativeFields, languageFields;
		private System.Windows.Forms.ListBox lstLanguages, lstArticles, lstGrammar;
		private System.Windows.Forms.TextBox txtArticleName, txtArticleDescription, txtTermName, txtTermDescription;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmProperties()
		{
			m_Vocabulary = AddinManager.MainInstance.ActiveVocabulary;
			m_Native = (Language)m_Vocabulary.NativeLanguage.Clone();
			m_Languages = (Languages)m_Vocabulary.Languages.Clone();
			m_Articles = (Articles)m_Vocabulary.Articles.Clone();
			m_Grammar = (Grammar)m_Vocabulary.Grammar.Clone();
			m_TranscriptionFont = m_Vocabulary.FontTranscription;
			InitializeComponent();

			txtName.Text = m_Vocabulary.Name;
			txtAuthor.Text = m_Vocabulary.Author;
			txtCompany.Text = m_Vocabulary.Company;
			txtEmail.Text = m_Vocabulary.Email;
			txtHomepage.Text = m_Vocabulary.Homepage;
			txtDescription.Text = m_Vocabulary.Description;
			// FillList moves each selection from -1 to 0 when its list has items. That change
			// raises SelectedIndexChanged, so the detail fields show the first item at once.
			ShowFont(btnTranscriptionFont, m_TranscriptionFont);
			nativeFields.Show(m_Native);
			FillList(lstLanguages, m_Languages);
			FillList(lstArticles, m_Articles);
			FillList(lstGrammar, m_Grammar);
		}

		/// <summary>
		/// A 10-point Arial font, for example, reads "Arial, 10pt...".
		/// </summary>
		private static void ShowFont(Button button, Font font)
		{
			button.Text = font.Name + ", " + font.SizeInPoints + "pt...";
		}

		/// <summary>
		/// Returns the given font unless the dialog ends with OK. The button caption is refreshed
		/// either way.
		/// </summary>
		private static Font ChooseFont(Button button, Font font)
		{
			using (FontDialog dialog = new FontDialog())
			{
				dialog.Font = font;
				if (dialog.ShowDialog() == DialogResult.OK)
					font = dialog.Font;
			}
			ShowFont(button, font);
			return font;
		}

		/// <summary>
		/// Items must be Language, Article or GrammaticalTerm. Anything else falls through to the
		/// final cast.
		/// </summary>
		private static string NameOf(object item)
		{
			if (item is Language)
				return ((Language)item).Name;
			if (item is Article)
				return ((Article)item).Name;
			return ((GrammaticalTerm)item).Name;
		}

		/// <summary>
		/// The old selection is read before Clear resets it, then clamped into range. A selection
		/// of 4 on a refilled three-item list becomes 2, -1 becomes 0, and an empty list stays at
		/// -1.
		/// </summary>
		private static void FillList(ListBox list, IList items)
		{
			int selected = list.SelectedIndex;
			list.Items.Clear();
			foreach (object item in items)
				list.Items.Add(NameOf(item));
			list.SelectedIndex = Math.Min(Math.Max(selected, 0), list.Items.Count - 1);
		}

		private void lstLanguages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With no selection, Show gets null and disables the language fields.
			languageFields.Show(lstLanguages.SelectedIndex < 0 ? null : m_Languages[lstLanguages.SelectedIndex]);
		}

		private void lstArticles_SelectedIndexChanged(object sender, EventArgs e)
		{
			Article article = lstArticles.SelectedIndex < 0 ? null : m_Articles[lstArticles.SelectedIndex];
			// The text assignments below raise TextChanged. Article_TextChanged then writes back
			// only the box that raised it.
			txtArticleName.Enabled = txtArticleDescription.Enabled = article != null;
			txtArticleName.Text = article == null ? string.Empty : article.Name;
			txtArticleDescription.Text = article == null ? string.Empty : article.Description;
		}

		private void lstGrammar_SelectedIndexChanged(object sender, EventArgs e)
		{
			GrammaticalTerm term = lstGrammar.SelectedIndex < 0 ? null : m_Grammar[lstGrammar.SelectedIndex];
			txtTermName.Enabled = txtTermDescription.Enabled = term != null;
			txtTermName.Text = term == null ? string.Empty : term.Name;
			txtTermDescription.Text = term == null ? string.Empty : term.Description;
		}

		private void Article_TextChanged(object sender, EventArgs e)
		{
			if (lstArticles.SelectedIndex < 0)
				return;
			Article article = m_Articles[lstArticles.SelectedIndex];
			// Only the box that changed is written: selecting an item fills both boxes in turn.
			if (sender == txtArticleName)
				article.Name = txtArticleName.Text;
			else
				article.Description = txtArticleDescription.Text;
			// Rewrites the row's caption so a rename shows in the list at once.
			lstArticles.Items[lstArticles.SelectedIndex] = article.Name;
		}

		private void Term_TextChanged(object sender, EventArgs e)
		{
			if (lstGrammar.SelectedIndex < 0)
				return;
			GrammaticalTerm term = m_Grammar[lstGrammar.SelectedIndex];
			// Only the box that changed is written: selecting an item fills both boxes in turn.
			if (sender == txtTermName)
				term.Name = txtTermName.Text;
			else
				term.Description = txtTermDescription.Text;
			lstGrammar.Items[lstGrammar.SelectedIndex] = term.Name;
		}

		/// <summary>
		/// The button's Tag holds its ListBox, set in ListPage, so one handler serves all three
		/// pages. A placeholder item is appended to the matching clone and the list is refilled.
		/// </summary>
		private void Add_Click(object sender, EventArgs e)
		{
			ListBox list = (ListBox)((Control)sender).Tag;
			if (list == lstLanguages)
				m_Languages.Add(new Language("New Language"));
			else if (list == lstArticles)
				m_Articles.Add(new Article("New Article", string.Empty));
			else
				m_Grammar.Add(new GrammaticalTerm("New Term", string.Empty));
			FillList(list, ListOf(list));
			// Selecting the new last row loads it into the detail fields for renaming.
			list.SelectedIndex = list.Items.Count - 1;
		}

		private void Remove_Click(object sender, EventArgs e)
		{
			ListBox list = (ListBox)((Control)sender).Tag;
			if (list.SelectedIndex < 0)
				return;
			// The selection is still valid here, since FillList runs only afterwards. Removing row
			// 2 of three leaves row 1 selected, and removing row 0 selects the new row 0.
			ListOf(list).RemoveAt(list.SelectedIndex);
			FillList(list, ListOf(list));
			if (list.Items.Count == 0)
				list.SelectedIndex = -1;
		}

		/// <summary>
		/// Maps a ListBox to its clone, and any list other than languages or articles maps to
		/// grammar.
		/// </summary>
		private IList ListOf(ListBox list)
		{
			if (list == lstLanguages)
				return m_Languages;
			if (list == lstArticles)
				return m_Articles;
			return m_Grammar;
		}

		/// <summary>
		/// The OK button has no DialogResult of its own, so this handler sets the result and
		/// closes. None of the fields are validated.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			m_Vocabulary.Name = txtName.Text;
			m_Vocabulary.Author = txtAuthor.Text;
			m_Vocabulary.Company = txtCompany.Text;
			m_Vocabulary.Email = txtEmail.Text;
			m_Vocabulary.Homepage = txtHomepage.Text;
			m_Vocabulary.Description = txtDescription.Text;
			m_Vocabulary.FontTranscription = m_TranscriptionFont;
			m_Vocabulary.NativeLanguage.Synchronize(m_Native);
			m_Vocabulary.Languages.Synchronize(m_Languages);
			m_Vocabulary.Articles.Synchronize(m_Articles);
			m_Vocabulary.Grammar.Synchronize(m_Grammar);
			// Set on every OK, even when nothing was changed.
			m_Vocabulary.Modified = true;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>A language's name, keyboard layout, font and reading direction, edited in place.</summary>
		private class LanguageFields
		{
			/// <summary>
			/// Held at null while Show fills the controls, so Changed ignores the TextChanged
			/// events that those assignments raise.
			/// </summary>
			private Language language;
			private Font font;
			private readonly TextBox txtName = new TextBox();
			private readonly ComboBox cmbKeyboard = new ComboBox();
			private readonly Button btnFont = new Button();
			private readonly CheckBox chkRightToLeft = new CheckBox();

			/// <summary>
			/// Labels go in 28-pixel rows, so top 8 puts them at y 11, 39 and 67, with the controls
			/// 64 pixels to the right. The keyboard list offers the installed input languages'
			/// English names, but any text can be typed.
			/// </summary>
			public LanguageFields(Control parent, int left, int top)
			{
				string[] captions = { "Name:", "Keyboard:", "Font:" };
				for (int i = 0; i < captions.Length; i++)
				{
					Label lbl = new Label();
					lbl.Text = captions[i];
					lbl.SetBounds(left, top + 3 + i * 28, 64, 20);
					parent.Controls.Add(lbl);
				}
				txtName.Name = "txtLanguageName";
				txtName.SetBounds(left + 64, top, 180, 20);
				cmbKeyboard.SetBounds(left + 64, top + 28, 180, 21);
				foreach (InputLanguage layout in InputLanguage.InstalledInputLanguages)
					cmbKeyboard.Items.Add(layout.Culture.EnglishName);
				btnFont.SetBounds(left + 64, top + 56, 180, 23);
				chkRightToLeft.Text = "Right to left";
				chkRightToLeft.SetBounds(left + 64, top + 84, 180, 22);
				parent.Controls.AddRange(new Control[] { txtName, cmbKeyboard, btnFont, chkRightToLeft });
				txtName.TextChanged += new EventHandler(Changed);
				cmbKeyboard.TextChanged += new EventHandler(Changed);
				chkRightToLeft.CheckedChanged += new EventHandler(Changed);
				// After a font is chosen, Changed copies all four values into the language.
				btnFont.Click += delegate { font = ChooseFont(btnFont, font); Changed(null, null); };
			}

			/// <summary>
			/// Raised after every write in Changed, not only after a rename.
			/// </summary>
			public event EventHandler NameChanged;

			public void Show(Language value)
			{
				language = null;
				txtName.Enabled = cmbKeyboard.Enabled = btnFont.Enabled = chkRightToLeft.Enabled = value != null;
				txtName.Text = value == null ? string.Empty : value.Name;
				cmbKeyboard.Text = value == null ? string.Empty : value.Keyboard;
				chkRightToLeft.Checked = value != null && value.RightToLeft;
				font = value == null ? SystemFonts.DefaultFont : value.Font;
				ShowFont(btnFont, font);
				// Set last, so the assignments above cannot write into either the previous
				// language or this one.
				language = value;
			}

			/// <summary>
			/// Copies every field from the controls at once, so a change to any one control
			/// rewrites the whole language.
			/// </summary>
			private void Changed(object sender, EventArgs e)
			{
				if (language == null)
					return;
				language.Name = txtName.Text;
				language.Keyboard = cmbKeyboard.Text;
				language.RightToLeft = chkRightToLeft.Checked;
				language.Font = font;
				if (NameChanged != null)
					NameChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Both buttons carry the list in Tag for Add_Click and Remove_Click.
		/// </summary>
		private TabPage ListPage(string text, ListBox list, EventHandler selected)
		{
			TabPage page = new TabPage(text);
			list.SetBounds(8, 8, 150, 230);
			list.SelectedIndexChanged += selected;
			Button add = new Button();
			add.Text = "&Add";
			add.Tag = list;
			add.SetBounds(8, 244, 72, 23);
			add.Click += new EventHandler(Add_Click);
			Button remove = new Button();
			remove.Text = "&Remove";
			remove.Tag = list;
			remove.SetBounds(86, 244, 72, 23);
			remove.Click += new EventHandler(Remove_Click);
			page.Controls.AddRange(new Control[] { list, add, remove });
			return page;
		}

		/// <summary>
		/// Puts an 80-pixel label at left and the returned TextBox beside it.
		/// </summary>
		private static TextBox Field(Control parent, string caption, int left, int top, int width)
		{
			Label lbl = new Label();
			lbl.Text = caption;
			lbl.SetBounds(left, top + 3, 80, 20);
			TextBox txt = new TextBox();
			txt.SetBounds(left + 80, top, width, 20);
			parent.Controls.Add(lbl);
			parent.Controls.Add(txt);
			return txt;
		}

		/// <summary>
		/// Only the Languages page subscribes to NameChanged, to refresh its row caption. The
		/// native language has no list to update.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabs = new System.Windows.Forms.TabControl();
			this.tabs.SetBounds(8, 8, 432, 300);

			TabPage general = new TabPage("Vocabulary");
			this.txtName = Field(general, "Name:", 8, 8, 320);
			this.txtName.Name = "txtName";
			this.txtAuthor = Field(general, "Author:", 8, 36, 320);
			this.txtCompany = Field(general, "Company:", 8, 64, 320);
			this.txtEmail = Field(general, "E-mail:", 8, 92, 320);
			this.txtHomepage = Field(general, "Homepage:", 8, 120, 320);
			this.txtDescription = Field(general, "Description:", 8, 148, 320);
			this.txtDescription.Multiline = true;
			this.txtDescription.Height = 60;
			Label lblFont = new Label();
			lblFont.Text = "Transcription:";
			lblFont.SetBounds(8, 219, 80, 20);
			this.btnTranscriptionFont = new System.Windows.Forms.Button();
			this.btnTranscriptionFont.SetBounds(88, 216, 320, 23);
			this.btnTranscriptionFont.Click += delegate { m_TranscriptionFont = ChooseFont(btnTranscriptionFont, m_TranscriptionFont); };
			general.Controls.Add(lblFont);
			general.Controls.Add(this.btnTranscriptionFont);

			TabPage native = new TabPage("Native Language");
			this.nativeFields = new LanguageFields(native, 8, 8);

			this.lstLanguages = new System.Windows.Forms.ListBox();
			this.lstLanguages.Name = "lstLanguages";
			TabPage languages = ListPage("Languages", this.lstLanguages, new EventHandler(this.lstLanguages_SelectedIndexChanged));
			this.languageFields = new LanguageFields(languages, 166, 8);
			this.languageFields.NameChanged += delegate
			{
				if (lstLanguages.SelectedIndex >= 0)
					lstLanguages.Items[lstLanguages.SelectedIndex] = m_Languages[lstLanguages.SelectedIndex].Name;
			};

			this.lstArticles = new System.Windows.Forms.ListBox();
			this.lstArticles.Name = "lstArticles";
			TabPage articles = ListPage("Articles", this.lstArticles, new EventHandler(this.lstArticles_SelectedIndexChanged));
			this.txtArticleName = Field(articles, "Name:", 166, 8, 170);
			this.txtArticleDescription = Field(articles, "Description:", 166, 36, 170);
			this.txtArticleName.TextChanged += new EventHandler(this.Article_TextChanged);
			this.txtArticleDescription.TextChanged += new EventHandler(this.Article_TextChanged);

			this.lstGrammar = new System.Windows.Forms.ListBox();
			this.lstGrammar.Name = "lstGrammar";
			TabPage grammar = ListPage("Grammar", this.lstGrammar, new EventHandler(this.lstGrammar_SelectedIndexChanged));
			this.txtTermName = Field(grammar, "Name:", 166, 8, 170);
			this.txtTermDescription = Field(grammar, "Description:", 166, 36, 170);
			this.txtTermName.TextChanged += new EventHandler(this.Term_TextChanged);
			this.txtTermDescription.TextChanged += new EventHandler(this.Term_TextChanged);

			this.tabs.TabPages.AddRange(new TabPage[] { general, native, languages, articles, grammar });

			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk.Name = "btnOk";
			this.btnOk.SetBounds(272, 316, 80, 24);
			this.btnOk.Text = "&OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.SetBounds(360, 316, 80, 24);
			this.btnCancel.Text = "&Cancel";
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(448, 348);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.tabs, this.btnOk, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Vocabulary Properties";
		}
	}
}
