/*
 * Shows a modal dialog for editing one vocabulary translation: its text, optional article and
 * grammatical term, transcription, and a list of phrases. The constructor picks fonts and trims
 * the layout for the translation direction, OnLoad copies the translation into the controls, and
 * OnClosing writes them back only when the dialog closes with OK and the text is not empty. Add,
 * Edit and Delete change m_Transl.Phrases and lsvPhrases together, so position i in the list view
 * always stands for phrase i. The toolbar items and their context-menu copies are enabled and
 * disabled in pairs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoTra.AddinInterface;
using RennoTra.Controls;
using RennoTra.VocabularyData;

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// Translation edit dialog
	/// </summary>
	public class frmTranslation : System.Windows.Forms.Form
	{
		/// <summary>
		/// The translation being edited; phrase changes are applied to it at once, while text,
		/// transcription, article and grammar are written only by SaveTranslation.
		/// </summary>
		private RennoTra.VocabularyData.Translation m_Transl;
		private RennoTra.VocabularyData.TranslationDirections m_Direction;
		/// <summary>
		/// Input language in effect when txtTranslation got focus; txtTranslation_Leave switches
		/// back to it.
		/// </summary>
		private InputLanguage m_DefLang;
		/// <summary>
		/// Fonts for card-language text, native-language text and transcription, chosen in the
		/// constructor and reused for items added later.
		/// </summary>
		private System.Drawing.Font cFont, tFont, trFont;
		
		#region Hosting Application Host-Add-in commmunication interface variable
		/// <summary>
		/// Implements host-Add-in communication interface
		/// </summary>
		IAddinCommunicate m_Inst=null;
		#endregion

		#region Add-in Host application communication interface variable
		/// <summary>
		/// Implements our Add-in Host application communication interface
		/// </summary>
		IAddin m_Addin=null;
		/// <summary>
		/// Implements configuration interface
		/// </summary>
		Configuration m_Config=null;
		#endregion
		#region Form Controls
		private CommandBar tbrPhrases;
		private CommandContextMenu cMenu;
		
		private CommandBarItem btnAdd;
		private CommandBarItem btnEdit;
		private CommandBarItem btnDelete;

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView lsvPhrases;
		private System.Windows.Forms.Panel pnlPhrases;
		private System.Windows.Forms.Label lblPhrases;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox cmbGrammar;
		private System.Windows.Forms.Label lblGrammar;
		private System.Windows.Forms.ComboBox cmbArticle;
		private System.Windows.Forms.Label lblArticle;
		private System.Windows.Forms.TextBox txtTranslation;
		private System.Windows.Forms.Label lblTranslation;
		private System.Windows.Forms.Label lblPhraseTransl;
		private System.Windows.Forms.TextBox txtPhraseTransl;
		private System.Windows.Forms.ImageList imgListSml;
		private System.Windows.Forms.GroupBox gbTranscr;
		private System.Windows.Forms.Label lblKeyBoard;
		private System.Windows.Forms.Panel pnlTrToolbar;
		private System.Windows.Forms.ToolBar tbrTr;
		private System.Windows.Forms.TextBox txtTranscr;
		private System.Windows.Forms.Label lblTranscr;
		private System.Windows.Forms.ToolBarButton tbtnA;
		private System.Windows.Forms.ToolBarButton tbtnC;
		private System.Windows.Forms.ToolBarButton tbtnD;
		private System.Windows.Forms.ToolBarButton tbtnE;
		private System.Windows.Forms.ToolBarButton tbtnF;
		private System.Windows.Forms.ToolBarButton tbtnG;
		private System.Windows.Forms.ToolBarButton tbtnH;
		private System.Windows.Forms.ToolBarButton tbtnJ;
		private System.Windows.Forms.ToolBarButton tbtnL;
		private System.Windows.Forms.ToolBarButton tbtnN;
		private System.Windows.Forms.ToolBarButton tbtnO;
		private System.Windows.Forms.ToolBarButton tbtnP;
		private System.Windows.Forms.ToolBarButton tbtnQ;
		private System.Windows.Forms.ToolBarButton tbtnR;
		private System.Windows.Forms.ToolBarButton tbtnS;
		private System.Windows.Forms.ToolBarButton tbtnT;
		private System.Windows.Forms.ToolBarButton tbtnW;
		private System.Windows.Forms.ToolBarButton tbtnZ;
		private System.Windows.Forms.ToolBarButton tbtnq0;
		private System.Windows.Forms.ToolBarButton tbtnx;
		private System.Windows.Forms.ImageList imgListZero;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Form Constructor - default
		public frmTranslation(RennoTra.VocabularyData.Translation transl, RennoTra.VocabularyData.TranslationDirections direction)
		{
			// Both fields are set before InitializeComponent so they are ready when the form
			// builds its controls.
			m_Transl = transl;
			m_Direction = direction;
			InitializeComponent();
			// Must run after InitializeComponent, because it reads images from imgListSml and adds
			// the toolbar to pnlPhrases.
			InitializeCommandbar();
	
			//
			// Initialize the Add-in Host-Add-in communication Interface class instance
			//
			m_Inst=AddinManager.MainInstance;
			//
			// Initialize our Add-in Application to Host communication Interface class instance
			//
			m_Addin=AddinManager.AddinInstance;
			//
			// Initialize configuration interface class instance
			//
			m_Config = m_Inst.Config;
			//
			// Apply fonts
			//
			cFont = m_Inst.ActiveLanguage.Font;
			// By default the fonts come from the active language and the active vocabulary.
			tFont = m_Inst.ActiveVocabulary.NativeLanguage.Font;
			trFont = m_Inst.ActiveVocabulary.FontTranscription;

			// The stored settings replace the defaults only when vocabulary fonts are turned off.
			if (m_Config.GetSettingValue (m_Addin, "UseVocabularyFonts", "Yes") == "No")
			{
				// Each font is built in its own try block, so a bad stored value, such as a size
				// that is not a number, keeps that one default font and leaves the other two
				// alone.
				try
				{
					// Family, size and style are each read with the current font's value as the
					// fallback; for example a stored size "12" and style "1" give a 12-point bold
					// font in the stored family.
					cFont = new Font(m_Config.GetSettingValue (m_Addin, "CardsFontFamily", cFont.Name), Convert.ToSingle(m_Config.GetSettingValue (m_Addin, "CardsFontSize", cFont.Size.ToString())), (FontStyle) Convert.ToInt32(m_Config.GetSettingValue (m_Addin, "CardsFontStyle", ((int)(cFont.Style)).ToString())));
				}
				catch{}
				try
				{			
					tFont = new Font (m_Config.GetSettingValue (m_Addin, "TranslationsFontFamily", tFont.Name), Convert.ToSingle(m_Config.GetSettingValue (m_Addin, "TranslationsFontSize", tFont.Size.ToString())), (FontStyle) Convert.ToInt32(m_Config.GetSettingValue (m_Addin, "TranslationsFontStyle", ((int)(tFont.Style)).ToString())));
				}
				catch{}
				try
				{
					trFont = new Font (m_Config.GetSettingValue (m_Addin, "TranscriptionsFontFamily", trFont.Name), Convert.ToSingle(m_Config.GetSettingValue (m_Addin, "TranscriptionsFontSize", trFont.Size.ToString())), (FontStyle) Convert.ToInt32(m_Config.GetSettingValue (m_Addin, "TranscriptionsFontStyle", ((int)(trFont.Style)).ToString())));
				}
				catch{}
			}
			txtTranscr.Font = trFont;
			tbrTr.Font = trFont;
			// In the direct direction the translation is typed in the native language, so it uses
			// the native font; otherwise it uses the card-language font.
			if (m_Direction == TranslationDirections.Direct)
				txtTranslation.Font = tFont;
			else
				txtTranslation.Font = cFont;
			// Only enlarges the list font to the card font's size, never shrinks it, so taller
			// card text still fits in each row.
			if (cFont.Height > lsvPhrases.Font.Height)
				lsvPhrases.Font = new Font(lsvPhrases.Font.FontFamily, cFont.Size);
			txtPhraseTransl.Font = tFont;
			//
			// Adjust the form for transcription setting
			//
			if (m_Direction == TranslationDirections.Direct)
			{
				// The direct direction has no transcription, so its group is hidden and everything
				// below it moves up by the group's height.
				gbTranscr.Visible = false;
				
				// With the designer layout the group is 96 high at Top 112, so the panel moves
				// from 216 to 120 and the list from 242 to 146, a shift of 96 like the other
				// controls.
				pnlPhrases.Location = new Point (pnlPhrases.Left, gbTranscr.Top + 8);
				lsvPhrases.Location = new Point (lsvPhrases.Left, lsvPhrases.Top - gbTranscr.Height);
				lblPhraseTransl.Location = new Point (lblPhraseTransl.Left, lblPhraseTransl.Top - gbTranscr.Height);
				txtPhraseTransl.Location = new Point (txtPhraseTransl.Left, txtPhraseTransl.Top - gbTranscr.Height);
				btnOk.Location = new Point (btnOk.Left, btnOk.Top - gbTranscr.Height);
				btnCancel.Location = new Point (btnCancel.Left, btnCancel.Top - gbTranscr.Height);
				Size = new Size (Width, Height - gbTranscr.Height);
			}
			//
			// Initialize controls
			//
			cmbArticle.SelectedIndex = 0;
			cmbGrammar.SelectedIndex = 0;
		}
		#endregion
		
		#region Dispose form
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTranslation));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.lsvPhrases = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.pnlPhrases = new System.Windows.Forms.Panel();
			this.lblPhrases = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbGrammar = new System.Windows.Forms.ComboBox();
			this.lblGrammar = new System.Windows.Forms.Label();
			this.cmbArticle = new System.Windows.Forms.ComboBox();
			this.lblArticle = new System.Windows.Forms.Label();
			this.txtTranslation = new System.Windows.Forms.TextBox();
			this.lblTranslation = new System.Windows.Forms.Label();
			this.lblPhraseTransl = new System.Windows.Forms.Label();
			this.txtPhraseTransl = new System.Windows.Forms.TextBox();
			this.imgListSml = new System.Windows.Forms.ImageList(this.components);
			this.gbTranscr = new System.Windows.Forms.GroupBox();
			this.lblKeyBoard = new System.Windows.Forms.Label();
			this.pnlTrToolbar = new System.Windows.Forms.Panel();
			this.tbrTr = new System.Windows.Forms.ToolBar();
			this.tbtnA = new System.Windows.Forms.ToolBarButton();
			this.tbtnC = new System.Windows.Forms.ToolBarButton();
			this.tbtnD = new System.Windows.Forms.ToolBarButton();
			this.tbtnE = new System.Windows.Forms.ToolBarButton();
			this.tbtnF = new System.Windows.Forms.ToolBarButton();
			this.tbtnG = new System.Windows.Forms.ToolBarButton();
			this.tbtnH = new System.Windows.Forms.ToolBarButton();
			this.tbtnJ = new System.Windows.Forms.ToolBarButton();
			this.tbtnL = new System.Windows.Forms.ToolBarButton();
			this.tbtnN = new System.Windows.Forms.ToolBarButton();
			this.tbtnO = new System.Windows.Forms.ToolBarButton();
			this.tbtnP = new System.Windows.Forms.ToolBarButton();
			this.tbtnQ = new System.Windows.Forms.ToolBarButton();
			this.tbtnR = new System.Windows.Forms.ToolBarButton();
			this.tbtnS = new System.Windows.Forms.ToolBarButton();
			this.tbtnT = new System.Windows.Forms.ToolBarButton();
			this.tbtnW = new System.Windows.Forms.ToolBarButton();
			this.tbtnZ = new System.Windows.Forms.ToolBarButton();
			this.tbtnq0 = new System.Windows.Forms.ToolBarButton();
			this.tbtnx = new System.Windows.Forms.ToolBarButton();
			this.imgListZero = new System.Windows.Forms.ImageList(this.components);
			this.txtTranscr = new System.Windows.Forms.TextBox();
			this.lblTranscr = new System.Windows.Forms.Label();
			this.pnlPhrases.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbTranscr.SuspendLayout();
			this.pnlTrToolbar.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(328, 400);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOk.Location = new System.Drawing.Point(240, 400);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "&OK";
			// 
			// lsvPhrases
			// 
			this.lsvPhrases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader4});
			this.lsvPhrases.FullRowSelect = true;
			this.lsvPhrases.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lsvPhrases.HideSelection = false;
			this.lsvPhrases.Location = new System.Drawing.Point(8, 242);
			this.lsvPhrases.MultiSelect = false;
			this.lsvPhrases.Name = "lsvPhrases";
			this.lsvPhrases.Size = new System.Drawing.Size(400, 80);
			this.lsvPhrases.TabIndex = 3;
			this.lsvPhrases.View = System.Windows.Forms.View.Details;
			this.lsvPhrases.DoubleClick += new System.EventHandler(this.btnEdit_Click);
			this.lsvPhrases.SelectedIndexChanged += new System.EventHandler(this.lsvPhrases_SelectedIndexChanged);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Phrase";
			this.columnHeader4.Width = 370;
			// 
			// pnlPhrases
			// 
			this.pnlPhrases.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlPhrases.Controls.Add(this.lblPhrases);
			this.pnlPhrases.Location = new System.Drawing.Point(8, 216);
			this.pnlPhrases.Name = "pnlPhrases";
			this.pnlPhrases.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.pnlPhrases.Size = new System.Drawing.Size(400, 26);
			this.pnlPhrases.TabIndex = 2;
			// 
			// lblPhrases
			// 
			this.lblPhrases.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblPhrases.Location = new System.Drawing.Point(0, 0);
			this.lblPhrases.Name = "lblPhrases";
			this.lblPhrases.Size = new System.Drawing.Size(396, 22);
			this.lblPhrases.TabIndex = 0;
			this.lblPhrases.Text = "Available phrases";
			this.lblPhrases.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cmbGrammar);
			this.groupBox1.Controls.Add(this.lblGrammar);
			this.groupBox1.Controls.Add(this.cmbArticle);
			this.groupBox1.Controls.Add(this.lblArticle);
			this.groupBox1.Controls.Add(this.txtTranslation);
			this.groupBox1.Controls.Add(this.lblTranslation);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox1.Location = new System.Drawing.Point(8, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 112);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// cmbGrammar
			// 
			this.cmbGrammar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGrammar.Items.AddRange(new object[] {
															"<none>"});
			this.cmbGrammar.Location = new System.Drawing.Point(112, 80);
			this.cmbGrammar.Name = "cmbGrammar";
			this.cmbGrammar.Size = new System.Drawing.Size(280, 21);
			this.cmbGrammar.TabIndex = 5;
			// 
			// lblGrammar
			// 
			this.lblGrammar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblGrammar.Location = new System.Drawing.Point(8, 80);
			this.lblGrammar.Name = "lblGrammar";
			this.lblGrammar.Size = new System.Drawing.Size(104, 20);
			this.lblGrammar.TabIndex = 4;
			this.lblGrammar.Text = "Grammar:";
			this.lblGrammar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbArticle
			// 
			this.cmbArticle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbArticle.Items.AddRange(new object[] {
															"<none>"});
			this.cmbArticle.Location = new System.Drawing.Point(112, 48);
			this.cmbArticle.Name = "cmbArticle";
			this.cmbArticle.Size = new System.Drawing.Size(280, 21);
			this.cmbArticle.TabIndex = 3;
			// 
			// lblArticle
			// 
			this.lblArticle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblArticle.Location = new System.Drawing.Point(8, 48);
			this.lblArticle.Name = "lblArticle";
			this.lblArticle.Size = new System.Drawing.Size(104, 20);
			this.lblArticle.TabIndex = 2;
			this.lblArticle.Text = "Article:";
			this.lblArticle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtTranslation
			// 
			this.txtTranslation.Location = new System.Drawing.Point(112, 16);
			this.txtTranslation.Name = "txtTranslation";
			this.txtTranslation.Size = new System.Drawing.Size(280, 20);
			this.txtTranslation.TabIndex = 1;
			this.txtTranslation.Text = "";
			this.txtTranslation.Leave += new System.EventHandler(this.txtTranslation_Leave);
			this.txtTranslation.Enter += new System.EventHandler(this.txtTranslation_Enter);
			// 
			// lblTranslation
			// 
			this.lblTranslation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblTranslation.Location = new System.Drawing.Point(8, 16);
			this.lblTranslation.Name = "lblTranslation";
			this.lblTranslation.Size = new System.Drawing.Size(96, 20);
			this.lblTranslation.TabIndex = 0;
			this.lblTranslation.Text = "Translation:";
			this.lblTranslation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblPhraseTransl
			// 
			this.lblPhraseTransl.Location = new System.Drawing.Point(8, 328);
			this.lblPhraseTransl.Name = "lblPhraseTransl";
			this.lblPhraseTransl.Size = new System.Drawing.Size(400, 16);
			this.lblPhraseTransl.TabIndex = 4;
			this.lblPhraseTransl.Text = "Phrase Translation:";
			// 
			// txtPhraseTransl
			// 
			this.txtPhraseTransl.Location = new System.Drawing.Point(8, 344);
			this.txtPhraseTransl.Multiline = true;
			this.txtPhraseTransl.Name = "txtPhraseTransl";
			this.txtPhraseTransl.ReadOnly = true;
			this.txtPhraseTransl.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtPhraseTransl.Size = new System.Drawing.Size(400, 48);
			this.txtPhraseTransl.TabIndex = 5;
			this.txtPhraseTransl.TabStop = false;
			this.txtPhraseTransl.Text = "";
			// 
			// imgListSml
			// 
			this.imgListSml.ImageSize = new System.Drawing.Size(16, 16);
			this.imgListSml.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListSml.ImageStream")));
			this.imgListSml.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// gbTranscr
			// 
			this.gbTranscr.Controls.Add(this.lblKeyBoard);
			this.gbTranscr.Controls.Add(this.pnlTrToolbar);
			this.gbTranscr.Controls.Add(this.txtTranscr);
			this.gbTranscr.Controls.Add(this.lblTranscr);
			this.gbTranscr.Location = new System.Drawing.Point(8, 112);
			this.gbTranscr.Name = "gbTranscr";
			this.gbTranscr.Size = new System.Drawing.Size(400, 96);
			this.gbTranscr.TabIndex = 1;
			this.gbTranscr.TabStop = false;
			this.gbTranscr.Text = "Transcription";
			// 
			// lblKeyBoard
			// 
			this.lblKeyBoard.Location = new System.Drawing.Point(8, 16);
			this.lblKeyBoard.Name = "lblKeyBoard";
			this.lblKeyBoard.Size = new System.Drawing.Size(112, 48);
			this.lblKeyBoard.TabIndex = 0;
			this.lblKeyBoard.Text = "Keyboard layout:";
			this.lblKeyBoard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlTrToolbar
			// 
			this.pnlTrToolbar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlTrToolbar.Controls.Add(this.tbrTr);
			this.pnlTrToolbar.Location = new System.Drawing.Point(120, 16);
			this.pnlTrToolbar.Name = "pnlTrToolbar";
			this.pnlTrToolbar.Size = new System.Drawing.Size(272, 48);
			this.pnlTrToolbar.TabIndex = 1;
			// 
			// tbrTr
			// 
			this.tbrTr.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbrTr.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					 this.tbtnA,
																					 this.tbtnC,
																					 this.tbtnD,
																					 this.tbtnE,
																					 this.tbtnF,
																					 this.tbtnG,
																					 this.tbtnH,
																					 this.tbtnJ,
																					 this.tbtnL,
																					 this.tbtnN,
																					 this.tbtnO,
																					 this.tbtnP,
																					 this.tbtnQ,
																					 this.tbtnR,
																					 this.tbtnS,
																					 this.tbtnT,
																					 this.tbtnW,
																					 this.tbtnZ,
																					 this.tbtnq0,
																					 this.tbtnx});
			this.tbrTr.Divider = false;
			this.tbrTr.Dock = System.Windows.Forms.DockStyle.Top;
			this.tbrTr.DropDownArrows = true;
			this.tbrTr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbrTr.ImageList = this.imgListZero;
			this.tbrTr.Location = new System.Drawing.Point(0, 0);
			this.tbrTr.Name = "tbrTr";
			this.tbrTr.ShowToolTips = true;
			this.tbrTr.Size = new System.Drawing.Size(268, 48);
			this.tbrTr.TabIndex = 0;
			this.tbrTr.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.tbrTr.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbrTr_ButtonClick);
			// 
			// tbtnA
			// 
			this.tbtnA.Text = "A";
			this.tbtnA.ToolTipText = "A - capital letter";
			// 
			// tbtnC
			// 
			this.tbtnC.Text = "C";
			this.tbtnC.ToolTipText = "C - capital letter";
			// 
			// tbtnD
			// 
			this.tbtnD.Text = "D";
			this.tbtnD.ToolTipText = "D - capital letter";
			// 
			// tbtnE
			// 
			this.tbtnE.Text = "E";
			this.tbtnE.ToolTipText = "E - capital letter";
			// 
			// tbtnF
			// 
			this.tbtnF.Text = "F";
			this.tbtnF.ToolTipText = "F - capital letter";
			// 
			// tbtnG
			// 
			this.tbtnG.Text = "G";
			this.tbtnG.ToolTipText = "G - capital letter";
			// 
			// tbtnH
			// 
			this.tbtnH.Text = "H";
			this.tbtnH.ToolTipText = "H - capital letter";
			// 
			// tbtnJ
			// 
			this.tbtnJ.Text = "J";
			this.tbtnJ.ToolTipText = "J - capital letter";
			// 
			// tbtnL
			// 
			this.tbtnL.Text = "L";
			this.tbtnL.ToolTipText = "L - capital letter";
			// 
			// tbtnN
			// 
			this.tbtnN.Text = "N";
			this.tbtnN.ToolTipText = "N - capital letter";
			// 
			// tbtnO
			// 
			this.tbtnO.Text = "O";
			this.tbtnO.ToolTipText = "O - capital letter";
			// 
			// tbtnP
			// 
			this.tbtnP.Text = "P";
			this.tbtnP.ToolTipText = "P - capital letter";
			// 
			// tbtnQ
			// 
			this.tbtnQ.Text = "Q";
			this.tbtnQ.ToolTipText = "Q - capital letter";
			// 
			// tbtnR
			// 
			this.tbtnR.Text = "R";
			this.tbtnR.ToolTipText = "R - capital letter";
			// 
			// tbtnS
			// 
			this.tbtnS.Text = "S";
			this.tbtnS.ToolTipText = "S - capital letter";
			// 
			// tbtnT
			// 
			this.tbtnT.Text = "T";
			this.tbtnT.ToolTipText = "T - capital letter";
			// 
			// tbtnW
			// 
			this.tbtnW.Text = "W";
			this.tbtnW.ToolTipText = "W - capital letter";
			// 
			// tbtnZ
			// 
			this.tbtnZ.Text = "Z";
			this.tbtnZ.ToolTipText = "Z - capital letter";
			// 
			// tbtnq0
			// 
			this.tbtnq0.Text = "q";
			this.tbtnq0.ToolTipText = "q - small letter";
			// 
			// tbtnx
			// 
			this.tbtnx.Text = "x";
			this.tbtnx.ToolTipText = "x - small letter";
			// 
			// imgListZero
			// 
			this.imgListZero.ImageSize = new System.Drawing.Size(1, 16);
			this.imgListZero.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// txtTranscr
			// 
			this.txtTranscr.Location = new System.Drawing.Point(120, 64);
			this.txtTranscr.Name = "txtTranscr";
			this.txtTranscr.Size = new System.Drawing.Size(272, 20);
			this.txtTranscr.TabIndex = 3;
			this.txtTranscr.Text = "";
			// 
			// lblTranscr
			// 
			this.lblTranscr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblTranscr.Location = new System.Drawing.Point(8, 64);
			this.lblTranscr.Name = "lblTranscr";
			this.lblTranscr.Size = new System.Drawing.Size(112, 20);
			this.lblTranscr.TabIndex = 2;
			this.lblTranscr.Text = "Transcription:";
			this.lblTranscr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// frmTranslation
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(418, 432);
			this.Controls.Add(this.lsvPhrases);
			this.Controls.Add(this.gbTranscr);
			this.Controls.Add(this.lblPhraseTransl);
			this.Controls.Add(this.txtPhraseTransl);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pnlPhrases);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTranslation";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Translation";
			this.pnlPhrases.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.gbTranscr.ResumeLayout(false);
			this.pnlTrToolbar.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Initalize Commandbar
		/// <summary>
		/// Initializes command bar and context menu for phrases list
		/// </summary>
		private void InitializeCommandbar(){
			//
			// Toolbar
			//
			tbrPhrases = new CommandBar(CommandBarStyle.ToolBar);
			//
			// Don't forget to specify object that will hande menus synchronization
			//
			cMenu = new CommandContextMenu();
		
			// Define CommandBarItems

			this.btnAdd = new CommandBarItem(imgListSml.Images[0], "Add Phrase", new System.EventHandler(this.btnAdd_Click), System.Windows.Forms.Keys.Insert);
			// Each item has an image from imgListSml by position and a shortcut key.
			this.btnEdit = new CommandBarItem(imgListSml.Images[1], "Edit Phrase", new System.EventHandler(this.btnEdit_Click), System.Windows.Forms.Keys.Enter);
			this.btnDelete = new CommandBarItem(imgListSml.Images[2], "Delete Phrase", new System.EventHandler(this.btnDelete_Click), System.Windows.Forms.Keys.Delete);

			// Add Items to the Command Bar

			tbrPhrases.Items.Add(btnAdd);
			tbrPhrases.Items.Add(btnEdit);
			tbrPhrases.Items.Add(btnDelete);
		
			// Add Toolbar to Panel

			tbrPhrases.Dock = DockStyle.None;
			// The toolbar sits inside the phrase header panel, next to its label.
			pnlPhrases.Controls.Add(tbrPhrases);

			// Move Label to Back of control collection

			lblPhrases.SendToBack();

			// Position ToolBar

			tbrPhrases.Location = new System.Drawing.Point(pnlPhrases.ClientSize.Width - tbrPhrases.Right, 0);

			// Assign CommandBarItems to context menu

			cMenu.Items.Add(btnAdd);
			// The same items are added to the context menu, which makes its own copies;
			// DependentMenuBarItem returns those copies, so they have to be enabled apart from the
			// toolbar items.
			cMenu.Items.Add(btnEdit);
			cMenu.Items.Add(btnDelete);
			
			// Synchronize mirrored items
			cMenu.Items = this.cMenu.Items;
			
			// Attach context menu to phrases list

			lsvPhrases.ContextMenu = cMenu;
		}
		#endregion

		#region Event Handlers
		#region OnLoad
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// The controls are filled at load time rather than in the constructor, so the title
			// and combo items are added once the form exists.
			LoadTranslation();
		}

		/// <summary>
		/// Loads data from Translation
		/// </summary>
		private void LoadTranslation(){
			txtTranslation.Text=m_Transl.Text;
			// Only the inverse direction shows the transcription box, so only that direction loads
			// it.
			if (m_Direction == TranslationDirections.Inverse)
			{
				// Append active language to the text
				if (m_Inst.ActiveLanguage.Name.Length>0)
					this.Text=this.Text + " - " + m_Inst.ActiveLanguage.Name;
				txtTranscr.Text=m_Transl.Transcription;
			}
			else
			{
				// Append native language to the text
				if (m_Inst.ActiveVocabulary.NativeLanguage.Name.Length>0)
					this.Text=this.Text + " - " + m_Inst.ActiveVocabulary.NativeLanguage.Name;
			}
			Articles articles=m_Inst.ActiveVocabulary.Articles;
		
			int index;
			foreach (Article article in articles)
			{
				index=this.cmbArticle.Items.Add(article.Name);
				if (m_Transl.Article==article)
					this.cmbArticle.SelectedIndex=index;
			}

			// Grammatical terms are matched the same way.
			Grammar grammar=m_Inst.ActiveVocabulary.Grammar;
			int grammarIndex;
			foreach (GrammaticalTerm term in grammar)
			{
				grammarIndex=this.cmbGrammar.Items.Add(term.Name);
				if (m_Transl.GrammaticalTerm==term)
					this.cmbGrammar.SelectedIndex=grammarIndex;
			}
			
			// Load phrases
			
			btnEdit.Enabled = false;
			// Edit and Delete start disabled and are enabled only when at least one phrase was
			// loaded.
			btnDelete.Enabled = false;
			cMenu.DependentMenuBarItem(btnEdit).Enabled = false;
			cMenu.DependentMenuBarItem(btnDelete).Enabled = false;
			if (m_Transl.Phrases!=null)
			{
				foreach (Phrase phrase in m_Transl.Phrases)
				{
					ListViewItem item=new ListViewItem(phrase.Text);
					item.Font=cFont;
					lsvPhrases.Items.Add(item);
				}
				if (lsvPhrases.Items.Count>0)
				{
					lsvPhrases.Items[0].Selected=true;
					// Shows the first phrase's translation to match the first item, which is
					// selected here.
					txtPhraseTransl.Text=m_Transl.Phrases[0].Translation;
				
					btnEdit.Enabled = true;
					btnDelete.Enabled = true;
					cMenu.DependentMenuBarItem(btnEdit).Enabled = true;
					cMenu.DependentMenuBarItem(btnDelete).Enabled = true;

				}
			}

		}
		#endregion

		#region OnClosing
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			// Saving happens only on an OK close; if SaveTranslation rejects the data, setting
			// Cancel keeps the dialog open so the user can correct it.
			if (this.DialogResult == DialogResult.OK)
				if (!SaveTranslation())
					e.Cancel=true;
		}

		/// <summary>
		/// Saves data to the translation
		/// </summary>
		private bool SaveTranslation(){
			// An empty translation is refused, and nothing is written to m_Transl in that case.
			if (txtTranslation.Text.Length==0)
			{
				MessageBox.Show("Please, enter Translation for card!", "Incorrect Data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			m_Transl.Text=txtTranslation.Text;
			// The transcription box is loaded only in the add-in-to-host direction.
			if (m_Direction == TranslationDirections.Inverse)
				m_Transl.Transcription = txtTranscr.Text;

			if (cmbArticle.SelectedIndex<=0)
				m_Transl.Article=null;
			else
				m_Transl.Article=m_Inst.ActiveVocabulary.Articles[cmbArticle.SelectedIndex-1];

			// The grammar combo uses the same offset mapping.
			if (cmbGrammar.SelectedIndex<=0)
				m_Transl.GrammaticalTerm=null;
			else
				m_Transl.GrammaticalTerm=m_Inst.ActiveVocabulary.Grammar[cmbGrammar.SelectedIndex-1];
			
			return true;
		}
		#endregion

		#region Manage Phrases
		/// <summary>
		/// Handles Add button click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			Phrase phrase=new Phrase();
			// The new phrase is edited in its own dialog and joins the translation only if that
			// dialog returns OK.
			Form frmPhrase=new frmPhrase (phrase);
			frmPhrase.Text = "Add new Phrase";
			//
			// Show Edit form dialog
			//
			if (frmPhrase.ShowDialog()==DialogResult.OK)
			{
				//
				// Add phrase to the collection of Phrases
				//
				if (m_Transl.Phrases==null)
					m_Transl.Phrases = new Phrases();
				// The collection is created on first use, since Delete sets it to null when the
				// last phrase goes; the index Add returns is reused as the list view position
				// because both lists are kept in step.
				int index = m_Transl.Phrases.Add(phrase);

				ListViewItem item=new ListViewItem(phrase.Text);
				
				//
				// Deselect all selected items.
				//
				for (int i=0; i<lsvPhrases.SelectedItems.Count; i++){
					// Clears the old selection so that only the new item ends up selected and
					// focused.
					lsvPhrases.SelectedItems[i].Focused=false;
					lsvPhrases.SelectedItems[i].Selected=false;
				}
				
				//
				// Add new item
				//
				lsvPhrases.Items.Add(item);
				item.Font=cFont;
				
				//
				// Select new item
				//
				lsvPhrases.Items[index].Focused=true;
				lsvPhrases.Items[index].Selected=true;
				//
				// Ensure new item is visible
				//
				lsvPhrases.EnsureVisible(index);
				// Shows the new phrase's translation right away, since the selection was changed
				// in code.
				txtPhraseTransl.Text=phrase.Translation;

				if (m_Transl.Phrases.Count>0){
					btnEdit.Enabled = true;
					btnDelete.Enabled = true;
					cMenu.DependentMenuBarItem(btnEdit).Enabled = true;
					cMenu.DependentMenuBarItem(btnDelete).Enabled = true;
				}						
			}
			frmPhrase.Dispose();
		}

		/// <summary>
		/// Handles Edit button click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnEdit_Click(object sender, EventArgs e)
		{
			if (lsvPhrases.FocusedItem!=null)
			{
				// Clone the focused phrase
				int index=lsvPhrases.FocusedItem.Index;
				// A clone is edited so that cancelling the dialog leaves the stored phrase
				// unchanged; on OK, Synchronize copies the edits back.
				Phrase phrase=(Phrase)m_Transl.Phrases[index].Clone();
				Form frmPhrase=new frmPhrase (phrase);
				frmPhrase.Text = "Edit existing Phrase";
				//
				// Show Edit form dialog
				//
				if (frmPhrase.ShowDialog()==DialogResult.OK)
				{
					m_Transl.Phrases[index].Synchronize(phrase);
					// Only the visible text and the translation box need refreshing after the
					// copy.
					lsvPhrases.Items[index].SubItems[0].Text=phrase.Text;
					txtPhraseTransl.Text=phrase.Translation;
				}
				frmPhrase.Dispose();
			}
		}

		/// <summary>
		/// Handles Delete button click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			// Removal is confirmed first, and No is the default button.
			if (lsvPhrases.FocusedItem!=null)
				if (MessageBox.Show ("Are you sure you want to delete Phrase?", "Confirm Action", MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					int indexToRemove = lsvPhrases.FocusedItem.Index;
					// The phrase and its list item are removed at the same index to keep the two
					// lists aligned.
					m_Transl.Phrases.RemoveAt(indexToRemove);

					//
					// Remove item
					//
					lsvPhrases.Items.RemoveAt(indexToRemove);
					//
					// Set focus to the next item, or the last one
					//
					if (indexToRemove<lsvPhrases.Items.Count){
						// After a removal the item that moved into the freed slot becomes current;
						// if the last item was removed, the new last item is chosen, and if the
						// list is empty the translation box is cleared.
						lsvPhrases.Items[indexToRemove].Focused=true;
						lsvPhrases.Items[indexToRemove].Selected=true;
					}else
						if (lsvPhrases.Items.Count>0){
						lsvPhrases.Items[lsvPhrases.Items.Count-1].Selected=true;
						lsvPhrases.Items[lsvPhrases.Items.Count-1].Focused=true;
					}
					else
						txtPhraseTransl.Clear();
					
					if (lsvPhrases.Items.Count==0){
						// An empty phrase list is stored as null, which LoadTranslation and
						// btnAdd_Click both handle.
						m_Transl.Phrases=null;					
						btnEdit.Enabled = false;
						btnDelete.Enabled = false;
						cMenu.DependentMenuBarItem(btnEdit).Enabled = false;
						cMenu.DependentMenuBarItem(btnDelete).Enabled = false;
					}
			}
		}

		/// <summary>
		/// Handles SelectedIndexChanged event of lsvPhrases
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lsvPhrases_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected item's index maps straight to the phrase; if a click clears the
			// selection, the focused item is selected again so the translation box always has a
			// current phrase.
			if (lsvPhrases.SelectedItems.Count>0)
				txtPhraseTransl.Text=m_Transl.Phrases[lsvPhrases.SelectedItems[0].Index].Translation;
			else 
				if (lsvPhrases.FocusedItem!=null)
				lsvPhrases.FocusedItem.Selected=true;

		}
		#endregion

		#region Manage Typing
		private void txtTranslation_Enter(object sender, System.EventArgs e)
		{
			m_DefLang = InputLanguage.CurrentInputLanguage;
			// Unless the setting turns it off, the keyboard is switched to the language the
			// translation is written in.
			if (m_Config.GetSettingValue (m_Addin, "AutoSwitchKeyboard", "Yes") == "Yes")
			{
				Language curLanguage = null;
				switch (m_Direction)
				{
					case TranslationDirections.Direct:
						curLanguage = AddinManager.MainInstance.ActiveVocabulary.NativeLanguage;
						break;
					case TranslationDirections.Inverse:
						curLanguage = AddinManager.MainInstance.ActiveLanguage;
						break;
				}

				if (curLanguage != null)
				{
					InputLanguage newLang=null;
					foreach (InputLanguage lang in InputLanguage.InstalledInputLanguages)
					{	
						// A layout is picked when its culture's English name equals the language's
						// Keyboard string; the first match wins, and if none matches the current
						// layout stays as it is.
						if (lang.Culture.EnglishName == curLanguage.Keyboard)
						{
							newLang = lang;
							break;
						}
					}

					if (newLang != null)
						InputLanguage.CurrentInputLanguage = newLang;
				}
			}
		}
		
		private void txtTranslation_Leave(object sender, System.EventArgs e)
		{
			// Restores the layout saved on entry, whether or not it was switched.
			InputLanguage.CurrentInputLanguage = m_DefLang;
		}

		private void tbrTr_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The caret is saved first, because assigning Text moves it.
			int selectionStart = txtTranscr.SelectionStart;
			// The button's own letter is inserted at the caret; for example with text "ab", caret
			// 1 and button "q", the result is "aqb" with the caret at 2.
			txtTranscr.Text = txtTranscr.Text.Insert(txtTranscr.SelectionStart, e.Button.Text);
			txtTranscr.SelectionStart = selectionStart + 1;
		}

		#endregion
		#endregion
	}
}
