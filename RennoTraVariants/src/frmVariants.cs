/*
 * Runs a multiple-choice vocabulary practice. Each question shows one card's word with a panel of
 * answer variants. In one mode a radio button stands for a card's whole set of translations; in
 * the other, a check box stands for each single translation. Answers are scored into per-card
 * statistics, and a card leaves the portion once its bonus-minus-penalty total reaches the passing
 * points. PreparePractice reads the settings, gets or builds the portion and opens a statistics
 * entry, then calls GetTestVariants, which draws a question and rebuilds the variant panel. The
 * Check, Skip and Memorized handlers record an outcome and call GetTestVariants again. m_PTest,
 * lblWord.Tag and m_StItemChild carry the current question between these calls. The form runs
 * either standalone or embedded in a host, and the host can switch mode, restart the practice or
 * ask for icons through PreProcessMessage.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoTra.VocabularyData;
using RennoTra.AddinInterface;
using RennoTra.Controls;

namespace RennoTra.Variants
{
	/// <summary>
	/// Practice form; one instance keeps its state across questions and practices, because closing
	/// only hides it.
	/// </summary>
	public class frmVariants : System.Windows.Forms.Form
	{	
		/// <summary>
		/// toEmbed must be stored before InitializeCommandbar, which does nothing unless the form
		/// is embedded. InitializeComponent must run before the host objects are read, since the
		/// command bar code and PreparePractice touch stLog, splt and the buttons.
		/// </summary>
		public frmVariants(bool toEmbed)
		{
			isEmbeded = toEmbed;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// m_Config and m_Stat are taken from the main instance, so AddinManager must already
			// hold both instances when the form is constructed.
			m_Addin = AddinManager.AddinInstance;
			m_Inst = AddinManager.MainInstance;
			m_Config = m_Inst.Config;
			m_Stat = m_Inst.LogStatistics;

			// On the embedded path this sets the initial visibility of the statistics log from the
			// ShowStatistics setting.
			InitializeCommandbar();

			if (isEmbeded)
			{
				this.btnFinish.Visible = false;
				this.lblFinish.Visible = false;
			}

			// Only a standalone form restores its own window state here; the log control's state
			// is restored in both modes.
			if (!isEmbeded)
				m_Inst.LoadControlState(m_Addin, this);

			m_Inst.LoadControlState(m_Addin, this.stLog);

			// Last step, because it needs the configuration, the host instance and the controls
			// set up above.
			PreparePractice();
		}

		/// <summary>
		/// StatLogChk is created only on this path, so it stays null for a form built standalone
		/// until the host embeds it.
		/// </summary>
		private void InitializeCommandbar()
		{
			// A standalone form returns here, so its command bar item is created only when
			// SHOW_AS_EMBEDED_FORM arrives later.
			if (!isEmbeded)
				return;

			this.StatLogChk = new CommandBarItem("Statistics Log");
			this.StatLogChk.Visible = false;
			this.StatLogChk.Click += new System.EventHandler(this.StatLogChk_Click);
			// Any stored value other than exactly "Yes" hides the log and its splitter; a missing
			// setting falls back to "Yes", so the log is shown.
			if (m_Config.GetSettingValue(m_Addin, "ShowStatistics", "Yes") == "Yes") 
			{
				this.StatLogChk.Checked = true;
				this.stLog.Visible = true;
				this.splt.Visible = true;
			}
			else 
			{
				this.StatLogChk.Checked = false;
				this.stLog.Visible = false;
				this.splt.Visible = false;
			}
			// Controls.Add returns the index of the new AddinControl, which is used to fetch that
			// control and insert it at position 1 of the host's View menu.
			m_Inst.InsertControl(1, m_Addin.Controls[m_Addin.Controls.Add(new AddinControl(AddinControlPlace.MainMenu_View, AddinControlStyle.MenuItem, this.StatLogChk))]);
		}

		/// <summary>
		/// Toggles the check mark and the visibility of the log and splitter together so they never
		/// disagree; OnVisibleChanged later writes Checked back into ShowStatistics.
		/// </summary>
		private void StatLogChk_Click(object sender, System.EventArgs e)
		{
			if (this.StatLogChk.Checked)
			{
				this.stLog.Visible = false;
				this.splt.Visible = false;
				this.StatLogChk.Checked = false;
			}
			else
			{
				this.stLog.Visible = true;
				this.splt.Visible = true;
				this.StatLogChk.Checked = true;
			}
		}

		/// <summary>
		/// The form is minimized and hidden in every case. A standalone form also cancels the
		/// close, so the instance and its practice state survive and can be shown again. An
		/// embedded form lets the close go ahead.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);

			this.WindowState = FormWindowState.Minimized;
			this.Hide();
			if (!isEmbeded)
				e.Cancel = true;
		}

		#region Private Fields
		private const int DIRECTION_DIRECT	=	0;
		private const int DIRECTION_INVERSE	=	1;
		private const int DIRECTION_BOTH	=	2;

		/// <summary>
		/// Can change after construction through the SHOW_AS_SINGLE_FORM and SHOW_AS_EMBEDED_FORM
		/// messages.
		/// </summary>
		private bool				isEmbeded;

		private Configuration		m_Config;
		private Statistics			m_Stat;

		/// <summary>
		/// Cards drawn for the current question. lblWord.Tag and every variant control's Tag hold
		/// indexes into this collection, so it must not be replaced between drawing a question and
		/// handling its answer.
		/// </summary>
		private Cards				m_PTest;

		private int					m_VCount;				//	Number of variants for question
		private int					m_Bonus;				//	Bonus points for right answer
		private int					m_Penalty;				//	Penalty points for wrong answer
		/// <summary>
		/// When true, a wrong choice also penalises the card behind the chosen variant, not only
		/// the question card.
		/// </summary>
		private bool				m_DoublePenalty;

		/// <summary>
		/// Practice-level statistics entry created by PreparePractice; each question's "Show Card"
		/// item is added beneath it.
		/// </summary>
		private StatItem			m_StItem;
		/// <summary>
		/// "Show Card" item of the current question; the Skip, Check and Memorized handlers attach
		/// their outcome items to its children.
		/// </summary>
		private StatItem			m_StItemChild;

		private string				m_TestingMode;			//	AllTranslations or OneOfTranslations
		/// <summary>
		/// Compared with a card's Bonus sum minus its Penalty sum; reaching it removes the card
		/// from the portion.
		/// </summary>
		private int					m_PassPoints;			//	Accept point for one portion of cards

		/// <summary>
		/// Recomputed for each question; wrong-answer hint labels are placed to its right, so they
		/// start clear of every variant and its transcription.
		/// </summary>
		private int					m_MaxAnswerWidth;		//	Container for maximal width of Answer Variants

		private IAddin				m_Addin;
		private IAddinCommunicate	m_Inst;
 
		private System.Drawing.Font cFont;					//	Font for Cards Language words
		private System.Drawing.Font tFont;					//	Font for Translation Language words
		private System.Drawing.Font trFont;					//	Font for Transcriptions

		private Cards				m_Cards;				//	Cards, connected with Addin
		/// <summary>
		/// Usually the same object as m_Cards.Portion. When proportioning is disabled, it is a
		/// portion created for this practice and not stored in m_Cards, while the handlers remove
		/// memorized cards from m_Cards.Portion.
		/// </summary>
		private Cards				m_Portion;				//	Cards, connected with Addin
		#endregion

		#region Windows Form Controls

		/// <summary>
		/// Stays null until the form is embedded; OnVisibleChanged dereferences it on the embedded
		/// path.
		/// </summary>
		private CommandBarItem	StatLogChk;

		private System.Windows.Forms.GroupBox gbWord;
		private System.Windows.Forms.GroupBox gbVariants;
		private System.Windows.Forms.Panel pnlVariants;
		private System.Windows.Forms.Label lblWord;
		private System.Windows.Forms.Label lblTranscription;
		private System.Windows.Forms.Splitter splt;
		private System.Windows.Forms.ImageList imgListSmall;
		private System.Windows.Forms.ImageList imgListMidl;
		private System.Windows.Forms.Panel pnlScores;
		private System.Windows.Forms.Label lblScores;
		private System.Windows.Forms.Label lblFScores;
		private System.Windows.Forms.Button btnPractice;
        private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnCheck;
		private System.Windows.Forms.Button btnSkip;
		private System.Windows.Forms.Button btnMemorize;
		private System.Windows.Forms.Panel pnlBtns;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNewPractice;
		private System.Windows.Forms.Label lblMemorized;
		private System.Windows.Forms.Label lblSkip;
		private RennoTra.Controls.StatisticsLog stLog;
		private System.Windows.Forms.Label lblLeftBracket;
		private System.Windows.Forms.Label lblRightBracket;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblFTranses;
		private System.Windows.Forms.Label lblTranses;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Component Designer generated code
		
		#region PreProcessMessages
		/// <summary>
		/// Returns the same message object. Icon queries put their result in ObjectRef, and IDs not
		/// listed here pass through unchanged.
		/// </summary>
		public AddinMessage PreProcessMessage (AddinMessage aMessage)
		{
			switch(aMessage.ID)
			{
					#region LOG_CLEAR
				case	"LOG_CLEAR"	:
				{
					this.stLog.ClearLog();

					break;
				}
					#endregion
				
					#region GET_ICON
				case	"GET_ICON"	:
				{
					aMessage.ObjectRef = this.Icon;

					break;
				}
					#endregion

					#region GET_SMALL_ICON
				case	"GET_SMALL_ICON"	:
				{
					// Both icon queries return the first image of their image list.
					aMessage.ObjectRef = this.imgListSmall.Images[0];

					break;
				}
					#endregion

					#region GET_MIDL_ICON
				case	"GET_MIDL_ICON"	:
				{
					aMessage.ObjectRef = this.imgListMidl.Images[0];

					break;
				}
					#endregion

					#region RUN_TEST_MODE
				// Falls through, so starting test mode and changing language both rebuild the
				// practice from scratch and reset the log counters.
				case	"RUN_TEST_MODE"	:
					#endregion
					#region LANGUAGE_CHANGED
				case	"LANGUAGE_CHANGED"	:
				{
					PreparePractice();

					break;
				}
					#endregion

					#region SHOW_AS_SINGLE_FORM
				// Only restores the Close button; the command bar item, if one exists, is left in
				// place.
				case	"SHOW_AS_SINGLE_FORM"	:
				{
					this.btnFinish.Visible = true;
					this.lblFinish.Visible = true;
					this.isEmbeded = false;
					break;
				}
					#endregion
				
					#region SHOW_AS_EMBEDED_FORM
				case	"SHOW_AS_EMBEDED_FORM"	:
				{
					this.btnFinish.Visible = false;
					this.lblFinish.Visible = false;
					this.isEmbeded = true;
					// Creates the menu item only once, including for a form that was built
					// standalone and embedded later.
					if (this.StatLogChk == null)
						InitializeCommandbar();
					break;
				}
					#endregion
			}

			return aMessage;
		}

		/// <summary>
		/// Runs in order: gets the active cards, reads scoring settings, resets the log, picks
		/// fonts, obtains the portion, opens the practice statistics entry, then draws the first
		/// question. It returns early, with the answer buttons disabled, when there are no cards or
		/// the portion is empty.
		/// </summary>
		private void PreparePractice()
		{
			// With no active language there are no cards, so the form shows a message and disables
			// the answer buttons.
			if (m_Inst.ActiveLanguage != null)
				this.m_Cards = m_Inst.ActiveLanguage.Cards;
			else
				this.m_Cards = null;

			if (this.m_Cards == null)
			{
				ResetControls();
				ShowPracticeSummary("Don't have Cards for Testing Practices", false);
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;

				return;
			}

			// PortionCards and PassingPoints are read without the add-in argument, unlike the
			// settings below that are keyed by m_Addin. Convert.ToInt32 throws on a non-numeric
			// stored value.
			int PCount = System.Convert.ToInt32(m_Config.GetSettingValue("PortionCards", "30"));
			m_PassPoints = System.Convert.ToInt32(m_Config.GetSettingValue("PassingPoints", "18"));
			m_VCount = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "VariantsCount", "5"));
			m_TestingMode = m_Config.GetSettingValue(m_Addin, "TestingMode", "AllTranslations");
			// A mode other than the two handled ones leaves bonus, penalty and the translation
			// counter labels as they were.
			switch(m_TestingMode)
			{
				case "AllTranslations":
					m_Bonus = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "BonusByCards", "6"));
					m_Penalty = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "PenaltyByCards", "4"));

					// Only the check-box mode shows the counter of translations still to tick.
					this.lblTranses.Visible = false;
					this.lblFTranses.Visible = false;

					break;
				case "OneOfTranslations":
					m_Bonus = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "BonusByTransls", "10"));
					m_Penalty = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "PenaltyByTransls", "2"));

					this.lblTranses.Visible = true;
					this.lblFTranses.Visible = true;

					break;
			}
			if (m_Config.GetSettingValue(m_Addin, "DoublePenalty", "No") == "Yes")
				m_DoublePenalty = true;
			else
				m_DoublePenalty = false;

			// CurrentVariant starts at 1, so skipped cards in ShowPracticeSummary come out as
			// CurrentVariant - 1 - ProcessedVariants; PlannedVariants is the question count from
			// TestingCards, 15 by default.
			this.stLog.ClearStatistics();
			this.stLog.CurrentVariant = 1;
			this.stLog.PlannedVariants = System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "TestingCards", "15"));

			// cFont is used for card-language words, tFont for native-language words and trFont
			// for transcriptions; these vocabulary fonts are the defaults.
			cFont = m_Inst.ActiveLanguage.Font;
			tFont = m_Inst.ActiveVocabulary.NativeLanguage.Font;
			trFont = m_Inst.ActiveVocabulary.FontTranscription;

			// Each font is rebuilt inside its own try block, so a bad family, size or style keeps
			// the vocabulary font for that one font only. The current font's values are the
			// fallback for any missing setting.
			if (m_Config.GetSettingValue(m_Addin, "UseVocabularyFonts", "Yes") == "No")
			{
				try
				{
					cFont = new Font(m_Config.GetSettingValue(m_Addin, "CardsFontFamily", cFont.Name), 
							System.Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "CardsFontSize", cFont.Size.ToString())),
							(FontStyle)System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "CardsFontStyle", ((int)cFont.Style).ToString())));
				}
				catch{}
				try
				{
					tFont = new Font(m_Config.GetSettingValue(m_Addin, "TranslationsFontFamily", tFont.Name), 
						System.Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "TranslationsFontSize", tFont.Size.ToString())),
						(FontStyle)System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "TranslationsFontStyle", ((int)tFont.Style).ToString())));
				}
				catch{}
				try
				{
					trFont = new Font(m_Config.GetSettingValue(m_Addin, "TranscriptionsFontFamily", trFont.Name), 
						System.Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "TranscriptionsFontSize", trFont.Size.ToString())),
						(FontStyle)System.Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "TranscriptionsFontStyle", ((int)trFont.Style).ToString())));
				}
				catch{}
			}
			this.lblTranscription.Font = trFont;
			// The brackets keep their own family but take the transcription's size and style, so
			// they match its height.
			this.lblLeftBracket.Font = new Font(this.lblLeftBracket.Font.FontFamily, trFont.Size, trFont.Style);
			this.lblRightBracket.Font = new Font(this.lblRightBracket.Font.FontFamily, trFont.Size, trFont.Style);

			// A setting other than exactly "Yes" skips the portion logic and builds a one-off
			// portion below.
			if (m_Config.GetSettingValue("EnableProportioning", "Yes") == "Yes")
			{
				switch (this.m_Config.GetSettingValue("PortionCreating", "AutomaticPortionCreate"))
				{
					// Manual mode uses whatever portion already exists, even an empty one.
					case "ManualPortionCreate":
						//	Control only for Memorized Cards
						this.m_Portion = m_Cards.Portion;
						break;
					// Rebuilds the stored portion from the statistics, using PCount and the
					// passing points, before it is used.
					case "AutomaticAddNewCard":
						//	Restore previous state
						this.m_Cards.RestorePortion(m_Inst.ActiveLanguage, m_Cards.Portion, 
							this.m_Stat, PCount, this.m_PassPoints);
						this.m_Portion = m_Cards.Portion;
						break;
					// A new portion is built only when the stored one has no Direct cards left;
					// otherwise the previous portion carries on.
					case "AutomaticPortionCreate":
						if (this.m_Cards.Portion.GetCards(TranslationDirections.Direct).Count == 0)
							m_Cards.Portion = m_Cards.CreatePortion(m_Inst.ActiveLanguage, 
								this.m_Stat, PCount, this.m_PassPoints);
						this.m_Portion = m_Cards.Portion;
						break;
				}
			}
			else
			{
				// The portion is sized to the whole practice: with 5 variants and 15 questions it
				// asks for 75 cards.
				this.m_Portion = m_Cards.CreatePortion(m_Inst.ActiveLanguage, 
					this.m_Stat, m_VCount * stLog.PlannedVariants, this.m_PassPoints);
			}

			// Manual mode is left out here so that GetTestVariants shows its own "create new
			// portion" message for an empty manual portion.
			if ((this.m_Portion.GetCards(TranslationDirections.Direct).Count == 0) && (m_Config.GetSettingValue("PortionCreating", "AutomaticPortionCreate") != "ManualPortionCreate"))
			{
				ResetControls();
				ShowPracticeSummary("You are Memorized all Cards for " + m_Inst.ActiveLanguage.Name + " language in this Vocabulary!", false);
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;
				return;
			}

			// Each practice parameter is stored on the entry and written to the text log in the
			// same step, so the log header mirrors the saved values.
			this.m_StItem = new StatItem("Begin practice: Variants");
			stLog.AddTextLog(m_StItem.Action + "\n", FontStyle.Bold);
			this.m_StItem.Values.Add("Date", System.DateTime.Now);
			this.stLog.TextLogReset();
			stLog.AddTextLog("\tDate: " + this.m_StItem.Values["Date"].ToString() + "  ");
			this.m_StItem.Values.Add("Variants Count", this.m_VCount);
			stLog.AddTextLog("Variants Count: " + this.m_StItem.Values["Variants Count"].ToString() + "  ");
			this.m_StItem.Values.Add("Number of Questions", this.stLog.PlannedVariants);
			stLog.AddTextLog("Number of Questions: " + this.m_StItem.Values["Number of Questions"].ToString() + "  ");
			this.m_StItem.Values.Add("Test Direction", m_Inst.GetParameter("DIRECTION", "Both"));
			stLog.AddTextLog("Test Direction: " + this.m_StItem.Values["Test Direction"].ToString() + "\n");
			
			this.m_StItem.Values.Add("Passed Points", this.m_PassPoints);
			stLog.AddTextLog("\tPassed Points: " + this.m_StItem.Values["Passed Points"].ToString() + "  ");
			this.m_StItem.Values.Add("Bonus for Right Answer", this.m_Bonus);
			stLog.AddTextLog("Bonus for Right Answer: " + this.m_StItem.Values["Bonus for Right Answer"].ToString() + "  ");
			this.m_StItem.Values.Add("Penalty for Wrong Answer", this.m_Penalty);
			stLog.AddTextLog("Penalty for Wrong Answer: " + this.m_StItem.Values["Penalty for Wrong Answer"].ToString() + "  ");
			this.m_StItem.Values.Add("Double Penalty", this.m_DoublePenalty);
			stLog.AddTextLog("Double Penalty: " + this.m_StItem.Values["Double Penalty"].ToString() + "\n");

			// The child list must exist before GetTestVariants adds the first "Show Card" item to
			// it.
			this.m_Stat.Stats.Add(m_StItem);
			this.m_StItem.ChildStatItems = new StatItems();

			GetTestVariants();
		}

		/// <summary>
		/// Clears the word, transcription and counters between questions and before messages; the
		/// variant panel is not touched.
		/// </summary>
		private void ResetControls()
		{
			this.lblWord.Text = string.Empty;
			this.lblTranscription.Text = string.Empty;
			this.lblFScores.Text = "0";
			this.lblFTranses.Text = "0";
			this.lblFTranses.ForeColor = System.Drawing.Color.FromKnownColor(KnownColor.ControlText);
			this.lblFScores.ForeColor = System.Drawing.Color.Black;

			this.lblLeftBracket.Visible = false;
			this.lblRightBracket.Visible = false;
			this.lblTranscription.Visible = false;
		}

		/// <summary>
		/// Checks in turn for no cards, an empty portion and no remaining questions, and stops with
		/// a message if any applies. Otherwise it draws the test cards, picks the question, lays
		/// out the variants for the current mode and logs the question. It ends with m_StItemChild
		/// set for the button handlers.
		/// </summary>
		private void GetTestVariants()
		{
			ResetControls();

			if ((this.m_Cards == null) || (this.m_Cards.Count == 0))
			{
				ShowPracticeSummary("Don't have Cards for Testing Practices", false);
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;

				return;
			}
			// An empty portion ends the practice. In the automatic modes m_Portion is re-read from
			// m_Cards.Portion, so a later New Practice starts from the current stored portion.
			if (this.m_Portion.GetCards(TranslationDirections.Direct).Count == 0)
			{
				switch (this.m_Config.GetSettingValue("PortionCreating", "AutomaticPortionCreate"))
				{
					case "ManualPortionCreate":
						ShowPracticeSummary("You have memorized all Cards in this Portion. Create new Portion and try again!", true);
						break;
					case "AutomaticAddNewCard":
						ShowPracticeSummary("You have memorized all Cards in this Portion. Begin new Pracice for creating new Portion!", true);
						this.m_Portion = m_Cards.Portion;
						break;
					case "AutomaticPortionCreate":
						ShowPracticeSummary("You have memorized all Cards in this Portion. Begin new Pracice for creating new Portion!", true);
						this.m_Portion = m_Cards.Portion;
						break;
				}
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;

				return;
			}
			// Stops once the log reports no questions remaining out of the planned count.
			if (stLog.RemainingVariants <= 0)
			{
				ShowPracticeSummary("You have finished Practice Successfully!", true);
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;

				return;
			}

			// One generator serves the direction, the question pick, the preselected radio and the
			// check-box shuffle for this question.
			System.Random rand = new System.Random(System.DateTime.Now.Millisecond);

			string testingDirection = (string)m_Inst.GetParameter("DIRECTION", "Both");

			switch (testingDirection)
			{
				case "Direct":
					m_PTest = m_Cards.GetTestingVariants(this.m_Portion, TranslationDirections.Direct, m_VCount);
					break;
				case "Inverse":
					m_PTest = m_Cards.GetTestingVariants(this.m_Portion, TranslationDirections.Inverse, m_VCount);
					break;
				case "Both":
					// A random 0 or 1 is cast to TranslationDirections, so in "Both" the direction
					// is chosen afresh for every question.
					m_PTest = m_Cards.GetTestingVariants(this.m_Portion, (TranslationDirections)rand.Next(2), m_VCount);
					break;
			}
			// An empty draw stops the practice with a message instead of showing a question with
			// no answers.
			if (m_PTest.Count == 0)
			{
				ShowPracticeSummary("Can't prepare practice variants!", true);
				this.btnCheck.Enabled = false;
				this.btnSkip.Enabled = false;
				this.btnMemorize.Enabled = false;

				return;
			}
			this.btnCheck.Enabled = true;
			this.btnSkip.Enabled = true;
			this.btnMemorize.Enabled = true;

			// Disposing removes a control from the panel, so the loop runs backwards to keep the
			// remaining indexes valid.
			for (int i = this.pnlVariants.Controls.Count - 1; i >= 0; i--)
				this.pnlVariants.Controls[i].Dispose();
			this.pnlVariants.Controls.Clear();

			this.lblWord.Text = string.Empty;
			this.lblWord.Tag = -1;

			// The question is a random card of the drawn set. Its index is stored in lblWord.Tag,
			// which the Check and Memorized handlers read back.
			int curTestWord = rand.Next(0, m_PTest.Count);
			this.lblWord.Text = m_PTest[curTestWord].Word;
			this.lblWord.Tag = curTestWord;
			this.lblTranscription.Text = m_PTest[curTestWord].Transcription;
			if (this.lblTranscription.Text.Length > 0)
			{
				// The brackets and transcription start 8 px after the word and are bottom-aligned
				// with it; the transcription sits 2 px lower. For a word at x 16 and 60 px wide,
				// the left bracket goes to x 84.
				this.lblLeftBracket.Location = new Point(8 + this.lblWord.Left + this.lblWord.Width, this.lblWord.Top + this.lblWord.Height - this.lblLeftBracket.Height);
				this.lblTranscription.Location = new Point(8 + this.lblWord.Left + this.lblWord.Width + this.lblLeftBracket.Width, this.lblWord.Top + this.lblWord.Height - this.lblTranscription.Height + 2);
				this.lblRightBracket.Location = new Point(8 + this.lblWord.Left + this.lblWord.Width + this.lblLeftBracket.Width + this.lblTranscription.Width, this.lblWord.Top + this.lblWord.Height - this.lblRightBracket.Height);

				this.lblLeftBracket.Visible = true;
				this.lblTranscription.Visible = true;
				this.lblRightBracket.Visible = true;
			}

			// The question's direction decides the fonts and the answer direction. A Direct
			// question shows the word in the card font and its answers in the translation font,
			// and the answers are treated as Inverse cards.
			TranslationDirections testingWordDirection = m_PTest[curTestWord].Direction;

			int points = 0;
			Font font = null;
			TranslationDirections ansdir;
			if (testingWordDirection == TranslationDirections.Direct)
			{
				this.lblWord.Font = this.cFont;
				font = this.tFont;
				ansdir = TranslationDirections.Inverse;

				// Points are the card's Testing Bonus sum minus its Penalty sum, or 0 with no
				// statistics; for example, bonuses 6 + 6 and one penalty of 4 give 8, shown in
				// green.
				if (this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]] != null)
					points = this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]].Sum("Testing", "Bonus") -
						this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]].Sum("Testing", "Penalty");
			}
			else
			{
				this.lblWord.Font = this.tFont;
				font = this.cFont;
				ansdir = TranslationDirections.Direct;
				
				if (this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]] != null)
					points = this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]].Sum("Testing", "Bonus") -
						this.m_Stat[this.m_Inst.ActiveLanguage, m_PTest[curTestWord]].Sum("Testing", "Penalty");
			}
			this.lblFScores.Text = points.ToString();
			this.lblFScores.ForeColor = System.Drawing.Color.Black;
			if (points < 0)
				this.lblFScores.ForeColor = System.Drawing.Color.Red;
			else if (points > 0)
				this.lblFScores.ForeColor = System.Drawing.Color.Green;

			// lhgt is taken from the first radio button after it is placed, so the first variant
			// sits at y 0 and each later one one row lower.
			int lhgt = 0;
			int top = 0;

			// Never added to the form; it only measures each variant's text so that PreferredWidth
			// + 30 leaves room for the button glyph.
			Label lbl = new Label();
			lbl.AutoSize = true;

			// Holds the answer texts already shown, so identical answers from different cards
			// appear only once.
			Cards cardsContainer = new Cards(false);		//	For checking unique Cards in one answer
			m_MaxAnswerWidth = 0;
			switch(m_TestingMode)
			{
				#region AllTranslations
				case "AllTranslations":
					// The correct answer as one string, such as "a, b", built the same way as each
					// radio button's text so they can be compared.
					string toAnswer = string.Empty;
					foreach (Translation tr in m_PTest[curTestWord].Translations)
					{
						if (toAnswer.Length > 0)
							toAnswer += ", " + tr.Text;
						else
							toAnswer = tr.Text;
					}

					for (int i = 0; i < m_PTest.Count; i++)
					{
						Card card = m_PTest[i];
						RadioButton rb = new RadioButton();
						rb.Location = new Point(8, top * lhgt);
						lhgt = rb.Size.Height;

						foreach (Translation tr in card.Translations)
							if (rb.Text.Length > 0)
								rb.Text += ", " + tr.Text;
							else
								rb.Text = tr.Text;
						rb.Font = font;

						// The question card is always added. Another card is added only if its
						// joined translations differ from the correct answer and have not been
						// shown yet, so no variant repeats the right one.
						if ((i == curTestWord) || ((rb.Text != toAnswer) && (cardsContainer.GetCard(new Card(ansdir, rb.Text)) < 0)))
						{
							cardsContainer.Add(new Card(ansdir, rb.Text));
							lbl.Font = rb.Font.Clone() as Font;
							lbl.Text = rb.Text;
							rb.Size = new Size(lbl.PreferredWidth + 30, rb.Size.Height);
							if (rb.Width + 8 > m_MaxAnswerWidth)
								m_MaxAnswerWidth = rb.Width + 8;
							rb.TabIndex = top;
							// Tag holds the card's index in m_PTest; btnCheck compares it with
							// lblWord.Tag to decide right or wrong.
							rb.Tag = this.m_PTest.IndexOf(card);
							this.pnlVariants.Controls.Add(rb);

							// A transcription is shown only for single-translation Inverse
							// cards. It is looked up as a Direct card with the same text.
							if ((m_PTest[(int)rb.Tag].Direction == TranslationDirections.Inverse) && (m_PTest[(int)rb.Tag].Translations.Count == 1))
							{
								int pos = this.m_Cards.GetCard(rb.Text, TranslationDirections.Direct);
								if (pos >= 0)
								{
									if (m_Cards[pos].Transcription.Length > 0)
									{
										// The returned width covers the opening bracket and the
										// transcription. For a 100 px button and a 40 px result,
										// the widest row becomes at least 100 + 40 + 12 = 152.
										int left = AddTranscriptionToContainer(this.pnlVariants, rb.Width + 8, top * lhgt, this.m_Cards[pos].Transcription);

										if (rb.Width + left + 12 > m_MaxAnswerWidth)
											m_MaxAnswerWidth = rb.Width + left + 12;
									}
								}
							}
							// Counts the variants actually added; it drives their vertical
							// position and tab order.
							top++;
						}
					}

					// One of the added variants is preselected at random. The second loop counts
					// radio buttons only, because transcription labels are interleaved with them
					// in the panel.
					int activeVariant = rand.Next(0, top);

					top = 0;
					foreach (Control ctrl in this.pnlVariants.Controls)
					{
						if (ctrl is RadioButton)
						{
							if (top == activeVariant)
							{
								ctrl.TabStop = true;
								((RadioButton)ctrl).Checked = true;
								ctrl.Focus();
								break;
							}
							top++;
						}
					}
					
					break;
				#endregion

				#region OneOfTranslations
				case "OneOfTranslations":
					ArrayList chList = new ArrayList();

					// Holds the correct translations as answer-direction cards, so other cards'
					// identical translations are not offered as wrong choices.
					Cards cards = new Cards();		//	For marking right answer
					foreach (Translation trans in m_PTest[curTestWord].Translations)
						cards.Add(new Card(ansdir, trans.Text));

					// Shows how many translations are still to be ticked; chkAnswer_CheckedChanged
					// counts it down and enables Check only at zero.
					this.lblFTranses.Text = m_PTest[curTestWord].Translations.Count.ToString();
					if (m_PTest[curTestWord].Translations.Count > 0)
						this.lblFTranses.ForeColor = System.Drawing.Color.Green;

					this.btnCheck.Enabled = false;
					
					for (int i = 0; i < m_PTest.Count; i++)
					{
						Card card = m_PTest[i];

						// Each translation becomes one check box. The question card's translations
						// are always added, and another card's translation only if it is neither a
						// correct answer nor already shown. Tag holds the owning card's m_PTest
						// index.
						foreach (Translation tr in card.Translations)
							if ((i == curTestWord) || ((cards.GetCard(new Card(ansdir, tr.Text)) < 0) &&
								(cardsContainer.GetCard(new Card(ansdir, tr.Text)) < 0)))
							{
								cardsContainer.Add(new Card(ansdir, tr.Text));

								CheckBox chk = new CheckBox();
								chk.Text = tr.Text;
								chk.Font = font;
								lbl.Font = chk.Font.Clone() as Font;
								lbl.Text = chk.Text;
								chk.Size = new Size(lbl.PreferredWidth + 30, chk.Size.Height);
								chk.Tag = i;
								chk.TabStop = true;
								chk.CheckedChanged += new EventHandler(this.chkAnswer_CheckedChanged);

								chList.Add(chk);
							}
					}
					// Each pass removes a random box and reinserts it at a random position, so the
					// correct boxes do not stay grouped in front.
					for (int i = 0; i < chList.Count; i++)
					{
						CheckBox chk = (CheckBox)chList[rand.Next(0, chList.Count)];
						chList.Remove(chk);
						chList.Insert(rand.Next(0, chList.Count), chk);
					}
					for (int i = 0; i < chList.Count; i++)
					{
						CheckBox chk = (CheckBox)chList[i];
						chk.TabIndex = i;
						if (chk.Width + 8 > m_MaxAnswerWidth)
								m_MaxAnswerWidth = chk.Width + 8;
						// Positions follow the shuffled order, one box height per row.
						chk.Location = new Point(8, i * chk.Height);
						this.pnlVariants.Controls.Add(chk);
						// Unlike the radio-button mode, a transcription is added for an Inverse
						// card whatever its number of translations.
						if (m_PTest[(int)chk.Tag].Direction == TranslationDirections.Inverse)
						{
							int pos = this.m_Cards.GetCard(chk.Text, TranslationDirections.Direct);
							if (pos >= 0)
							{
								if (m_Cards[pos].Transcription.Length > 0)
								{
									int left = AddTranscriptionToContainer(this.pnlVariants, chk.Width + 8, i * chk.Height, this.m_Cards[pos].Transcription);

									if (chk.Width + left + 12 > m_MaxAnswerWidth)
										m_MaxAnswerWidth = chk.Width + left + 12;
								}
							}
						}
					}
					chList.Clear();
					if (this.pnlVariants.Controls.Count > 0)
						this.pnlVariants.Controls[0].Focus();

					break;
				#endregion
			}
			//-------------------------------------------------------------
			StatItem stNewCardItem = new StatItem("Show Card");
			stNewCardItem.Values.Add("Card", m_PTest[curTestWord].Word);
			stNewCardItem.Values.Add("Answer Variants", string.Empty);
			foreach (Control ctrl in this.pnlVariants.Controls)
			{
				if ((ctrl is CheckBox) || (ctrl is RadioButton))
				{
					stNewCardItem.Values["Answer Variants"] = ((string)stNewCardItem.Values["Answer Variants"]) + ctrl.Text + ";";
				}
			}

			stLog.TextLogReset();
			stLog.AddTextLog("Show Card:", FontStyle.Underline);
			if (testingWordDirection == TranslationDirections.Direct)
				stLog.AddTextLog(" " + m_PTest[curTestWord].Word, cFont);
			else
				stLog.AddTextLog(" " + m_PTest[curTestWord].Word, tFont);
			stLog.AddTextLog("   Answer Variants: ");

			// The trailing ";" leaves an empty last element, hence Length - 1: "a;b;" splits into
			// "a", "b" and "" and logs two variants.
			string[] vars = ((string)stNewCardItem.Values["Answer Variants"]).Split(';');
			Font varFont = null;
			// Variants are in the language opposite to the question word, so the font is the
			// opposite one too.
			if (testingWordDirection == TranslationDirections.Inverse)
				varFont = cFont;
			else
				varFont = tFont;

			for (int i = 0; i < vars.Length - 1; i++)
			{
				stLog.AddTextLog(System.Convert.ToString(i + 1) + ") ");
				stLog.AddTextLog(vars[i] + " ", varFont);
			}
			stLog.AddTextLog("\n");

			// The child list and m_StItemChild must both be set here, because every answer handler
			// adds its outcome item to them.
			stNewCardItem.ChildStatItems = new StatItems();
			this.m_StItem.ChildStatItems.Add(stNewCardItem);
			m_StItemChild = stNewCardItem;
		}	//	private void GetTestVariants()

		/// <summary>
		/// Adds a bracketed transcription as three labels at the given spot. The returned width
		/// covers "[" and the transcription but not "]": with 5 px and 30 px it returns 35 and puts
		/// "]" at left + 35.
		/// </summary>
		private int AddTranscriptionToContainer(Control container, int left, int top, string transcription)
		{
			int width = 0;
			Label lbl = new Label();
			// The brackets keep the default family at the transcription's size and style; the text
			// label is set 3 px lower to line up with them.
			lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
			lbl.AutoSize = true;
			lbl.Text = "[";
			lbl.Location = new Point(left, top);
			width += lbl.PreferredWidth;
			container.Controls.Add(lbl);

			lbl = new Label();
			lbl.Font = this.trFont;
			lbl.AutoSize = true;
			lbl.Text = transcription;
			lbl.Location = new Point(left + width, top + 3);
			width += lbl.PreferredWidth;
			container.Controls.Add(lbl);

			lbl = new Label();
			lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
			lbl.AutoSize = true;
			lbl.Text = "]";
			lbl.Location = new Point(left + width, top);
			container.Controls.Add(lbl);

			return width;
		}

		/// <summary>
		/// When hidden, saves the form state (only with a non-zero size) and the log state; when
		/// shown, reloads the form state. Embedded forms then store the log toggle, show the menu
		/// item only while visible, and raise the parent's minimum size.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			if (!Visible)
			{
				if ((this.Width != 0) && (this.Height != 0))
					m_Inst.SaveControlState(m_Addin, this);
				this.m_Inst.SaveControlState(m_Addin, this.stLog);
			}
			else
				m_Inst.LoadControlState(m_Addin, this);

			if (!isEmbeded)
				return;

			if (this.StatLogChk.Checked)
				this.m_Config.SetSettingValue(this.m_Addin, "ShowStatistics", "Yes");
			else
				this.m_Config.SetSettingValue(this.m_Addin, "ShowStatistics", "No");

			if (this.Visible)
				this.StatLogChk.Visible = true;
			else
				this.StatLogChk.Visible = false;

			int ctrlsHeight = 0;
			// Sums the heights of the parent's other visible controls, telling this form apart by
			// hash code. With a 640x400 minimum and 30 px and 20 px bars visible, the parent
			// minimum becomes 640x450; hiding resets it to 0x0.
			for (int i = 0; i < ParentForm.Controls.Count; i++)
				if ((ParentForm.Controls[i].Visible == true) && (ParentForm.Controls[i].GetHashCode() != this.GetHashCode()))
					ctrlsHeight += ParentForm.Controls[i].Height;
			if (this.Visible)
				ParentForm.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + ctrlsHeight);
			else
				ParentForm.MinimumSize = new Size(0, 0);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the fixed layout. Check, Skip and Memorized start disabled until GetTestVariants
		/// enables them, Enter triggers Check and Escape triggers Close.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmVariants));
			this.gbWord = new System.Windows.Forms.GroupBox();
			this.lblRightBracket = new System.Windows.Forms.Label();
			this.lblLeftBracket = new System.Windows.Forms.Label();
			this.pnlScores = new System.Windows.Forms.Panel();
			this.lblTranses = new System.Windows.Forms.Label();
			this.lblFTranses = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblScores = new System.Windows.Forms.Label();
			this.lblFScores = new System.Windows.Forms.Label();
			this.lblTranscription = new System.Windows.Forms.Label();
			this.lblWord = new System.Windows.Forms.Label();
			this.gbVariants = new System.Windows.Forms.GroupBox();
			this.pnlVariants = new System.Windows.Forms.Panel();
			this.splt = new System.Windows.Forms.Splitter();
			this.imgListSmall = new System.Windows.Forms.ImageList(this.components);
			this.imgListMidl = new System.Windows.Forms.ImageList(this.components);
			this.pnlBtns = new System.Windows.Forms.Panel();
			this.btnCheck = new System.Windows.Forms.Button();
			this.lblSkip = new System.Windows.Forms.Label();
			this.btnSkip = new System.Windows.Forms.Button();
			this.lblMemorized = new System.Windows.Forms.Label();
			this.btnMemorize = new System.Windows.Forms.Button();
			this.lblNewPractice = new System.Windows.Forms.Label();
			this.btnPractice = new System.Windows.Forms.Button();
			this.lblFinish = new System.Windows.Forms.Label();
			this.btnFinish = new System.Windows.Forms.Button();
			this.stLog = new RennoTra.Controls.StatisticsLog();
			this.gbWord.SuspendLayout();
			this.pnlScores.SuspendLayout();
			this.gbVariants.SuspendLayout();
			this.pnlBtns.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbWord
			// 
			this.gbWord.Controls.Add(this.lblRightBracket);
			this.gbWord.Controls.Add(this.lblLeftBracket);
			this.gbWord.Controls.Add(this.pnlScores);
			this.gbWord.Controls.Add(this.lblTranscription);
			this.gbWord.Controls.Add(this.lblWord);
			this.gbWord.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbWord.Location = new System.Drawing.Point(8, 8);
			this.gbWord.Name = "gbWord";
			this.gbWord.Size = new System.Drawing.Size(616, 56);
			this.gbWord.TabIndex = 0;
			this.gbWord.TabStop = false;
			this.gbWord.Text = "Word";
			// 
			// lblRightBracket
			// 
			this.lblRightBracket.AutoSize = true;
			this.lblRightBracket.Location = new System.Drawing.Point(128, 24);
			this.lblRightBracket.Name = "lblRightBracket";
			this.lblRightBracket.Size = new System.Drawing.Size(7, 16);
			this.lblRightBracket.TabIndex = 3;
			this.lblRightBracket.Text = "]";
			this.lblRightBracket.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblRightBracket.Visible = false;
			// 
			// lblLeftBracket
			// 
			this.lblLeftBracket.AutoSize = true;
			this.lblLeftBracket.Location = new System.Drawing.Point(56, 24);
			this.lblLeftBracket.Name = "lblLeftBracket";
			this.lblLeftBracket.Size = new System.Drawing.Size(7, 16);
			this.lblLeftBracket.TabIndex = 1;
			this.lblLeftBracket.Text = "[";
			this.lblLeftBracket.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblLeftBracket.Visible = false;
			// 
			// pnlScores
			// 
			this.pnlScores.Controls.Add(this.lblTranses);
			this.pnlScores.Controls.Add(this.lblFTranses);
			this.pnlScores.Controls.Add(this.label1);
			this.pnlScores.Controls.Add(this.lblScores);
			this.pnlScores.Controls.Add(this.lblFScores);
			this.pnlScores.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlScores.DockPadding.Bottom = 8;
			this.pnlScores.DockPadding.Right = 8;
			this.pnlScores.Location = new System.Drawing.Point(317, 16);
			this.pnlScores.Name = "pnlScores";
			this.pnlScores.Size = new System.Drawing.Size(296, 37);
			this.pnlScores.TabIndex = 4;
			// 
			// lblTranses
			// 
			this.lblTranses.AutoSize = true;
			this.lblTranses.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblTranses.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblTranses.Location = new System.Drawing.Point(46, 0);
			this.lblTranses.Name = "lblTranses";
			this.lblTranses.Size = new System.Drawing.Size(119, 25);
			this.lblTranses.TabIndex = 0;
			this.lblTranses.Text = "Translations:";
			this.lblTranses.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblTranses.Visible = false;
			// 
			// lblFTranses
			// 
			this.lblFTranses.AutoSize = true;
			this.lblFTranses.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFTranses.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblFTranses.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblFTranses.Location = new System.Drawing.Point(165, 0);
			this.lblFTranses.Name = "lblFTranses";
			this.lblFTranses.Size = new System.Drawing.Size(20, 28);
			this.lblFTranses.TabIndex = 1;
			this.lblFTranses.Text = "0";
			this.lblFTranses.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblFTranses.Visible = false;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Right;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(185, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 29);
			this.label1.TabIndex = 2;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblScores
			// 
			this.lblScores.AutoSize = true;
			this.lblScores.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblScores.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblScores.Location = new System.Drawing.Point(201, 0);
			this.lblScores.Name = "lblScores";
			this.lblScores.Size = new System.Drawing.Size(67, 25);
			this.lblScores.TabIndex = 3;
			this.lblScores.Text = "Points:";
			this.lblScores.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblFScores
			// 
			this.lblFScores.AutoSize = true;
			this.lblFScores.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFScores.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblFScores.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblFScores.Location = new System.Drawing.Point(268, 0);
			this.lblFScores.Name = "lblFScores";
			this.lblFScores.Size = new System.Drawing.Size(20, 28);
			this.lblFScores.TabIndex = 4;
			this.lblFScores.Text = "0";
			this.lblFScores.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblTranscription
			// 
			this.lblTranscription.AutoSize = true;
			this.lblTranscription.Location = new System.Drawing.Point(64, 24);
			this.lblTranscription.Name = "lblTranscription";
			this.lblTranscription.Size = new System.Drawing.Size(0, 16);
			this.lblTranscription.TabIndex = 2;
			this.lblTranscription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblTranscription.Visible = false;
			// 
			// lblWord
			// 
			this.lblWord.AutoSize = true;
			this.lblWord.Location = new System.Drawing.Point(16, 24);
			this.lblWord.Name = "lblWord";
			this.lblWord.Size = new System.Drawing.Size(0, 16);
			this.lblWord.TabIndex = 0;
			this.lblWord.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gbVariants
			// 
			this.gbVariants.Controls.Add(this.pnlVariants);
			this.gbVariants.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbVariants.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbVariants.Location = new System.Drawing.Point(8, 64);
			this.gbVariants.Name = "gbVariants";
			this.gbVariants.Size = new System.Drawing.Size(616, 115);
			this.gbVariants.TabIndex = 1;
			this.gbVariants.TabStop = false;
			this.gbVariants.Text = "Answer Variants";
			// 
			// pnlVariants
			// 
			this.pnlVariants.AutoScroll = true;
			this.pnlVariants.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlVariants.Location = new System.Drawing.Point(3, 16);
			this.pnlVariants.Name = "pnlVariants";
			this.pnlVariants.Size = new System.Drawing.Size(610, 96);
			this.pnlVariants.TabIndex = 0;
			// 
			// splt
			// 
			this.splt.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splt.Location = new System.Drawing.Point(8, 179);
			this.splt.MinExtra = 100;
			this.splt.MinSize = 100;
			this.splt.Name = "splt";
			this.splt.Size = new System.Drawing.Size(616, 3);
			this.splt.TabIndex = 11;
			this.splt.TabStop = false;
			// 
			// imgListSmall
			// 
			this.imgListSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imgListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListSmall.ImageStream")));
			this.imgListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imgListMidl
			// 
			this.imgListMidl.ImageSize = new System.Drawing.Size(24, 24);
			this.imgListMidl.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListMidl.ImageStream")));
			this.imgListMidl.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlBtns
			// 
			this.pnlBtns.Controls.Add(this.btnCheck);
			this.pnlBtns.Controls.Add(this.lblSkip);
			this.pnlBtns.Controls.Add(this.btnSkip);
			this.pnlBtns.Controls.Add(this.lblMemorized);
			this.pnlBtns.Controls.Add(this.btnMemorize);
			this.pnlBtns.Controls.Add(this.lblNewPractice);
			this.pnlBtns.Controls.Add(this.btnPractice);
			this.pnlBtns.Controls.Add(this.lblFinish);
			this.pnlBtns.Controls.Add(this.btnFinish);
			this.pnlBtns.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBtns.DockPadding.Bottom = 8;
			this.pnlBtns.DockPadding.Left = 8;
			this.pnlBtns.DockPadding.Top = 8;
			this.pnlBtns.Location = new System.Drawing.Point(8, 326);
			this.pnlBtns.Name = "pnlBtns";
			this.pnlBtns.Size = new System.Drawing.Size(616, 40);
			this.pnlBtns.TabIndex = 3;
			// 
			// btnCheck
			// 
			this.btnCheck.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnCheck.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnCheck.Enabled = false;
			this.btnCheck.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCheck.Location = new System.Drawing.Point(168, 8);
			this.btnCheck.Name = "btnCheck";
			this.btnCheck.Size = new System.Drawing.Size(80, 24);
			this.btnCheck.TabIndex = 0;
			this.btnCheck.Text = "&Check";
			this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
			// 
			// lblSkip
			// 
			this.lblSkip.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblSkip.Location = new System.Drawing.Point(248, 8);
			this.lblSkip.Name = "lblSkip";
			this.lblSkip.Size = new System.Drawing.Size(8, 24);
			this.lblSkip.TabIndex = 5;
			// 
			// btnSkip
			// 
			this.btnSkip.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.btnSkip.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnSkip.Enabled = false;
			this.btnSkip.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSkip.Location = new System.Drawing.Point(256, 8);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.Size = new System.Drawing.Size(80, 24);
			this.btnSkip.TabIndex = 1;
			this.btnSkip.Text = "&Skip";
			this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
			// 
			// lblMemorized
			// 
			this.lblMemorized.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblMemorized.Location = new System.Drawing.Point(336, 8);
			this.lblMemorized.Name = "lblMemorized";
			this.lblMemorized.Size = new System.Drawing.Size(8, 24);
			this.lblMemorized.TabIndex = 6;
			// 
			// btnMemorize
			// 
			this.btnMemorize.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnMemorize.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnMemorize.Enabled = false;
			this.btnMemorize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnMemorize.Location = new System.Drawing.Point(344, 8);
			this.btnMemorize.Name = "btnMemorize";
			this.btnMemorize.Size = new System.Drawing.Size(80, 24);
			this.btnMemorize.TabIndex = 2;
			this.btnMemorize.Text = "&Memorized";
			this.btnMemorize.Click += new System.EventHandler(this.btnMemorize_Click);
			// 
			// lblNewPractice
			// 
			this.lblNewPractice.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblNewPractice.Location = new System.Drawing.Point(424, 8);
			this.lblNewPractice.Name = "lblNewPractice";
			this.lblNewPractice.Size = new System.Drawing.Size(8, 24);
			this.lblNewPractice.TabIndex = 7;
			// 
			// btnPractice
			// 
			this.btnPractice.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnPractice.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnPractice.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPractice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.btnPractice.Location = new System.Drawing.Point(432, 8);
			this.btnPractice.Name = "btnPractice";
			this.btnPractice.Size = new System.Drawing.Size(96, 24);
			this.btnPractice.TabIndex = 3;
			this.btnPractice.Text = "New &Practice";
			this.btnPractice.Click += new System.EventHandler(this.btnPractice_Click);
			// 
			// lblFinish
			// 
			this.lblFinish.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblFinish.Location = new System.Drawing.Point(528, 8);
			this.lblFinish.Name = "lblFinish";
			this.lblFinish.Size = new System.Drawing.Size(8, 24);
			this.lblFinish.TabIndex = 8;
			// 
			// btnFinish
			// 
			this.btnFinish.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnFinish.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.btnFinish.Location = new System.Drawing.Point(536, 8);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(80, 24);
			this.btnFinish.TabIndex = 4;
			this.btnFinish.Text = "Cl&ose";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// stLog
			// 
			this.stLog.CurrentVariant = 0;
			this.stLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.stLog.Location = new System.Drawing.Point(8, 182);
			this.stLog.MemorizedVariants = 0;
			this.stLog.Name = "stLog";
			this.stLog.PlannedVariants = 0;
			this.stLog.ProcessedVariants = 0;
			this.stLog.RightAnswers = 0;
			this.stLog.Size = new System.Drawing.Size(616, 144);
			this.stLog.TabIndex = 2;
			this.stLog.TabStop = false;
			this.stLog.WrongAnswers = 0;
			// 
			// frmVariants
			// 
			this.AcceptButton = this.btnCheck;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnFinish;
			this.ClientSize = new System.Drawing.Size(632, 366);
			this.Controls.Add(this.gbVariants);
			this.Controls.Add(this.splt);
			this.Controls.Add(this.gbWord);
			this.Controls.Add(this.stLog);
			this.Controls.Add(this.pnlBtns);
			this.DockPadding.Left = 8;
			this.DockPadding.Right = 8;
			this.DockPadding.Top = 8;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(640, 400);
			this.Name = "frmVariants";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MemoPump - Variants";
			this.gbWord.ResumeLayout(false);
			this.pnlScores.ResumeLayout(false);
			this.gbVariants.ResumeLayout(false);
			this.pnlBtns.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region ButtonPressHandlers

		/// <summary>
		/// Advances CurrentVariant without touching ProcessedVariants, so the summary counts this
		/// card as skipped; no points change.
		/// </summary>
		private void btnSkip_Click(object sender, System.EventArgs e)
		{
			this.m_StItemChild.ChildStatItems.Add(new StatItem("Skipped"));

			stLog.CurrentVariant += 1;
			stLog.AddTextLog("\t");
			stLog.AddTextLog("Skipped", FontStyle.Underline);
			stLog.AddTextLog("\n");

			GetTestVariants();
		}

		/// <summary>
		/// In radio-button mode only the checked button counts. A right answer adds a bonus; a
		/// wrong one penalises the question card, strikes out the choice and moves the selection.
		/// In check-box mode the ticked boxes are collected first and scored after the loop. Right
		/// answers lead to the next question, and cards whose statistics changed are reported to
		/// the host.
		/// </summary>
		private void btnCheck_Click(object sender, System.EventArgs e)
		{
			// lblWord.Tag was set by GetTestVariants; this handler needs a drawn question.
			TranslationDirections testingWordDirection = m_PTest[(int)this.lblWord.Tag].Direction;

			bool rightAnswer = false;
			bool isFocused = false;
			int shiftPos = 0;

			// Collects the cards whose statistics this check changed, sent at the end with
			// "UpdateCardsInfo".
			Cards rightCards = new Cards(false);

			ArrayList chList = new ArrayList();

			foreach (Control ctrl in pnlVariants.Controls)
			{
				//	Only RadioButtons and CheckBoxes needed
				if ((ctrl is RadioButton) || (ctrl is CheckBox))
				{
					switch(m_TestingMode)
					{
							#region AllTranslations
						case "AllTranslations":
							StatItem stItem = new StatItem();
							#region Comparing the ctrl with the testing word
							int position = (int)ctrl.Tag;
							Font font = null;
							Language usedLanguage = m_Inst.ActiveLanguage;
							string addMessage = string.Empty;
							int points = 0;
							RadioButton rb = ctrl as RadioButton;
							// The outer type test already skipped labels, and every variant in
							// this mode is a radio button, so the cast succeeds.
							if ((rb.Checked == true) && (position == (int)this.lblWord.Tag))
							{
								rightCards.Add(this.m_PTest[position]);

								if (testingWordDirection == TranslationDirections.Inverse)
								{
									// The card gets the bonus, and each of its translations is
									// credited as a Direct card of the same text, so both
									// directions of the pair advance together.
									this.m_Stat.Add(usedLanguage, this.m_PTest[position]).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));
									// Points are read after the bonus is added: with 12 bonus and
									// 4 penalty before and a bonus of 6, the result is 14.
									points = this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Bonus") -
										this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Penalty");

									foreach (Translation tr in this.m_PTest[position].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));

									font = cFont;
								}
								else
								{
									this.m_Stat.Add(usedLanguage, this.m_PTest[position]).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));
									points = this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Bonus") -
										this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Penalty");

									foreach (Translation tr in this.m_PTest[position].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));

									font = tFont;
								}
								stItem.Action = "Right Answer";
								stItem.Values.Add("Answer", rb.Text);
								//	Statistics messages
								this.stLog.ProcessedVariants += 1;
								this.stLog.CurrentVariant += 1;
								this.stLog.RightAnswers += 1;
								rightAnswer = true;
								stLog.AddTextLog("\tRight Answer: ");
								stLog.AddTextLog(rb.Text, font, System.Drawing.Color.Green);
								stLog.AddTextLog("  Points: " + points.ToString());
								//	Testing a word for memorized
								if (points >= this.m_PassPoints)
								{
									Card memCard = this.m_PTest[position];
									TranslationDirections memCardDir;
									if (memCard.Direction == TranslationDirections.Direct)
										memCardDir = TranslationDirections.Inverse;
									else
										memCardDir = TranslationDirections.Direct;
									foreach (Translation tr in memCard.Translations)
									{
										int tPos = this.m_Cards.Portion.GetCard(new Card(memCardDir, tr.Text));
										if (tPos >= 0)
											this.m_Cards.Portion.RemoveAt(tPos);
									}
									//	This code for older compatibility
									if (this.m_Cards.Portion.GetCard(memCard) >= 0)
										this.m_Cards.Portion.Remove(memCard);

									this.stLog.MemorizedVariants += 1;
									stLog.AddTextLog("   ");
									stLog.AddTextLog("Memorized", FontStyle.Underline);
								}
								//	For control in Folder Statistics
								stLog.AddTextLog("\n");
								m_StItemChild.ChildStatItems.Add(stItem);
								// Skips the wrong-answer branch; the remaining controls are
								// unchecked radios or labels and add nothing.
								continue;
							}
							else if (rb.Checked == true)
							{
								//	Here the right translation
								int rightAns = (int)this.lblWord.Tag;
								rightCards.Add(this.m_PTest[rightAns]);
								rightCards.Add(this.m_PTest[position]);

								if (testingWordDirection == TranslationDirections.Inverse)
								{
									//	The testing word
									this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
									points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
										this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

									foreach (Translation tr in this.m_PTest[rightAns].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
									//	The random word
									font = cFont;
								}
								else
								{
									//	The testing word
									this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
									points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
										this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

									foreach (Translation tr in this.m_PTest[rightAns].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
									//	The random word
									font = tFont;
								}
								stItem.Action = "Wrong Answer";
								stItem.Values.Add("Answer", rb.Text);
								stItem.Values.Add("Card", this.m_PTest[position].Word);
								//	Statistics messages
								this.stLog.WrongAnswers += 1;
								stLog.AddTextLog("\tWrong Answer: ");
								stLog.AddTextLog(rb.Text, font, System.Drawing.Color.Red);
								stLog.AddTextLog(" - ");

								int answerPoints = 0;	//	for Double Panalty

								//	Backward borrowed cards
								if (testingWordDirection != m_PTest[position].Direction)
								{
									// answerPoints is used only in the log line, next to the
									// question card's points.
									if (this.m_DoublePenalty)
									{
										// Only with double penalty is the chosen card penalised as
										// well.
										this.m_Stat.Add(usedLanguage, this.m_PTest[position]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
										answerPoints = this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Bonus") -
											this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Penalty");
									}

									foreach (Translation tr in this.m_PTest[position].Translations)
									{
										if (this.m_DoublePenalty)
											this.m_Stat.Add(usedLanguage, testingWordDirection, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
										if (addMessage.Length > 0)
											addMessage += ", " + tr.Text;
										else
											addMessage = tr.Text;
									}
									stLog.AddTextLog(addMessage, this.lblWord.Font);
									if (this.m_Config.GetSettingValue(this.m_Addin, "ShowTranslationForWrongAnswer", "Yes") == "Yes")
									{
										Label lbl = new Label();
										lbl.Font = this.lblWord.Font;
										lbl.AutoSize = true;
										lbl.Text = addMessage;
										// The hint label sits to the right of the widest variant,
										// on the same row as the wrong choice.
										lbl.Location = new Point(this.m_MaxAnswerWidth + 8, rb.Top);
										this.pnlVariants.Controls.Add(lbl);
									}
								}
								else
								{
									if (this.m_DoublePenalty)
									{
										this.m_Stat.Add(usedLanguage, this.m_PTest[position]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
										answerPoints = this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Bonus") -
											this.m_Stat[usedLanguage, this.m_PTest[position]].Sum("Testing", "Penalty");

										if (testingWordDirection == TranslationDirections.Direct)
											foreach (Translation tr in this.m_PTest[position].Translations)
												this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
										else
											foreach (Translation tr in this.m_PTest[position].Translations)
												this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
									}
									//	Original borrowed cards
									stLog.AddTextLog(this.m_PTest[position].Word, this.lblWord.Font);

									if (this.m_Config.GetSettingValue(this.m_Addin, "ShowTranslationForWrongAnswer", "Yes") == "Yes")
									{
										Label lbl = new Label();
										lbl.Font = this.lblWord.Font;
										lbl.AutoSize = true;
										lbl.Text = this.m_PTest[position].Word;
										lbl.Location = new Point(this.m_MaxAnswerWidth + 8, rb.Top);
										// The transcription starts 8 px after the hint word, which
										// itself starts 8 px after the widest variant.
										int left = this.m_MaxAnswerWidth + 16 + lbl.PreferredWidth;
										this.pnlVariants.Controls.Add(lbl);

										//	Show transcription of native word
										if (this.m_PTest[position].Transcription.Length > 0)
										{
											lbl = new Label();
											lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
											lbl.AutoSize = true;
											lbl.Text = "[";
											lbl.Location = new Point(left, rb.Top);
											left += lbl.PreferredWidth;
											this.pnlVariants.Controls.Add(lbl);

											lbl = new Label();
											lbl.Font = this.trFont;
											lbl.AutoSize = true;
											lbl.Text = this.m_PTest[position].Transcription;
											lbl.Location = new Point(left, rb.Top + 3);
											left += lbl.PreferredWidth;
											this.pnlVariants.Controls.Add(lbl);

											lbl = new Label();
											lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
											lbl.AutoSize = true;
											lbl.Text = "]";
											lbl.Location = new Point(left, rb.Top);
											this.pnlVariants.Controls.Add(lbl);
										}
									}
								}

								//	Show Points on panel
								this.lblFScores.Text = points.ToString();
								this.lblFScores.ForeColor = System.Drawing.Color.Black;
								if (points > 0)
									this.lblFScores.ForeColor = System.Drawing.Color.Green;
								else if (points < 0)
									this.lblFScores.ForeColor = System.Drawing.Color.Red;

								//	Copy selected label to position
								Label lblTmp = new Label();
								lblTmp.AutoSize = true;
								lblTmp.Text = rb.Text;
								lblTmp.Location = new Point(rb.Left, rb.Top);
								lblTmp.Font = new Font(rb.Font, FontStyle.Strikeout);
								lblTmp.ForeColor = System.Drawing.Color.Red;
								this.pnlVariants.Controls.Add(lblTmp);

								isFocused = rb.Focused;

								rb.Visible = false;

								// The hidden button's panel index, used after the loop to find the
								// next button to select.
								shiftPos = this.pnlVariants.Controls.IndexOf(rb);

								if (this.m_DoublePenalty)
									stLog.AddTextLog("  Card Points: " + points.ToString() + "  Answer Points: " + answerPoints.ToString());
								else
									stLog.AddTextLog("  Card Points: " + points.ToString());
								stLog.AddTextLog("\n");
								m_StItemChild.ChildStatItems.Add(stItem);
								continue;
							}
							#endregion
							break;
							#endregion
						// Ticked boxes are only gathered here; scoring needs all of them at once.
						case "OneOfTranslations":
							//	All translations saved in array
							CheckBox chk = ctrl as CheckBox;
							if (chk.Checked)
								chList.Add(chk);
							break;
					}
				}	//	if (ctrl is RadioButton) || (ctrl is CheckBox)
			}	//	foreach (Control ctrl in pnlVariants.Controls)

			#region OneOfTranslations
			if (m_TestingMode == "OneOfTranslations")
			{
				Font font = null;
				Language usedLanguage = m_Inst.ActiveLanguage;
				string addMessage = string.Empty;
				int points = 0;

				// Assumed right until a ticked box belongs to a card other than the question card.
				rightAnswer = true;
				int rightAns = (int)this.lblWord.Tag;
				rightCards.Add(this.m_PTest[rightAns]);

				//	Calc awards for not unchecked translations
				for (int i = 0; i < chList.Count; i++)
				{
					CheckBox chk = chList[i] as CheckBox;
					int pos = (int)chk.Tag;
					// A box owned by another card is wrong. The question card is penalised, and
					// the ticked text is penalised as an opposite-direction card.
					if (pos != rightAns)
					{
						rightCards.Add(this.m_PTest[pos]);
						StatItem stItem = new StatItem();

						rightAnswer = false;

						// Unticking fires chkAnswer_CheckedChanged, which raises the counter and
						// disables Check until another box is ticked.
						chk.Checked = false;
						chk.Visible = false;

						Label lblTmp = new Label();
						lblTmp.AutoSize = true;
						lblTmp.Text = chk.Text;
						lblTmp.Location = new Point(chk.Left, chk.Top);
						lblTmp.Font = new Font(chk.Font, FontStyle.Strikeout);
						lblTmp.ForeColor = System.Drawing.Color.Red;
						this.pnlVariants.Controls.Add(lblTmp);

						//	Wrong answers
						if (testingWordDirection == TranslationDirections.Inverse)
						{
							this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
							points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
								this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

							this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, chk.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));

							font = cFont;
						}
						else
						{
							this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
							points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
								this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

							this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, chk.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));

							font = tFont;
						}
						stItem.Action = "Wrong Answer";
						stItem.Values.Add("Answer", chk.Text);
						stItem.Values.Add("Card", this.m_PTest[pos].Word);

						this.stLog.WrongAnswers += 1;
						stLog.AddTextLog("\tWrong Answer: ");
						stLog.AddTextLog(chk.Text, font, System.Drawing.Color.Red);
						stLog.AddTextLog(" - ");

						//	Backward borrowed cards
						if (testingWordDirection != m_PTest[pos].Direction)
						{
							addMessage = string.Empty;
							if (this.m_DoublePenalty)
							{
								this.m_Stat.Add(usedLanguage, this.m_PTest[pos]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
								int answerPoints = this.m_Stat[usedLanguage, this.m_PTest[pos]].Sum("Testing", "Bonus") -
									this.m_Stat[usedLanguage, this.m_PTest[pos]].Sum("Testing", "Penalty");
							}

							foreach (Translation tr in this.m_PTest[pos].Translations)
							{
								if (this.m_DoublePenalty)
									this.m_Stat.Add(usedLanguage, testingWordDirection, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
								if (addMessage.Length > 0)
									addMessage += ", " + tr.Text;
								else
									addMessage = tr.Text;
							}

							stLog.AddTextLog(addMessage, this.lblWord.Font);

							if (this.m_Config.GetSettingValue(this.m_Addin, "ShowTranslationForWrongAnswer", "Yes") == "Yes")
							{
								Label lbl = new Label();
								lbl.Font = this.lblWord.Font;
								lbl.AutoSize = true;
								lbl.Text = addMessage;
								lbl.Location = new Point(this.m_MaxAnswerWidth + 8, chk.Top);
								this.pnlVariants.Controls.Add(lbl);
							}
						}
						else
						{
							if (this.m_DoublePenalty)
							{
								this.m_Stat.Add(usedLanguage, this.m_PTest[pos]).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
								int answerPoints = this.m_Stat[usedLanguage, this.m_PTest[pos]].Sum("Testing", "Bonus") -
									this.m_Stat[usedLanguage, this.m_PTest[pos]].Sum("Testing", "Penalty");

								if (testingWordDirection == TranslationDirections.Direct)
									foreach (Translation tr in this.m_PTest[pos].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
								else
									foreach (Translation tr in this.m_PTest[pos].Translations)
										this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Penalty", this.m_Penalty));
							}

							stLog.AddTextLog(this.m_PTest[pos].Word, this.lblWord.Font);
							stLog.AddTextLog(" Points: " + points.ToString());

							stLog.AddTextLog("\n");

							//	Show word if it won't translations like tis word
							if (this.m_Config.GetSettingValue(this.m_Addin, "ShowTranslationForWrongAnswer", "Yes") == "Yes")
							{
								Label lbl = new Label();
								lbl.Font = this.lblWord.Font;
								lbl.AutoSize = true;
								lbl.Text = this.m_PTest[pos].Word;
								lbl.Location = new Point(this.m_MaxAnswerWidth + 8, chk.Top);
								int left = this.m_MaxAnswerWidth + 16 + lbl.PreferredWidth;
								this.pnlVariants.Controls.Add(lbl);

								//	Show transcription of native word
								if (this.m_PTest[pos].Transcription.Length > 0)
								{
									lbl = new Label();
									lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
									lbl.AutoSize = true;
									lbl.Text = "[";
									lbl.Location = new Point(left, chk.Top);
									left += lbl.PreferredWidth;
									this.pnlVariants.Controls.Add(lbl);

									lbl = new Label();
									lbl.Font = this.trFont;
									lbl.AutoSize = true;
									lbl.Text = this.m_PTest[pos].Transcription;
									lbl.Location = new Point(left, chk.Top + 3);
									left += lbl.PreferredWidth;
									this.pnlVariants.Controls.Add(lbl);

									lbl = new Label();
									lbl.Font = new Font(lbl.Font.FontFamily, this.trFont.Size, this.trFont.Style);
									lbl.AutoSize = true;
									lbl.Text = "]";
									lbl.Location = new Point(left, chk.Top);
									this.pnlVariants.Controls.Add(lbl);
								}
							}
						}

						m_StItemChild.ChildStatItems.Add(stItem);
					}	//	END if (pos != rightAns)
				}	//	END for chList.Count

				//	Recalc of right answers
				if (rightAnswer)
				{
					StatItem stItem = new StatItem();
					if (testingWordDirection == TranslationDirections.Inverse)
					{
						this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));
						points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
							this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

						foreach (Translation tr in this.m_PTest[rightAns].Translations)
							this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));

						font = cFont;
					}
					else
					{
						this.m_Stat.Add(usedLanguage, this.m_PTest[rightAns]).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));
						points = this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Bonus") -
							this.m_Stat[usedLanguage, this.m_PTest[rightAns]].Sum("Testing", "Penalty");

						foreach (Translation tr in this.m_PTest[rightAns].Translations)
							this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_Bonus));

						font = tFont;
					}
					foreach (Translation tr in this.m_PTest[rightAns].Translations)
					{
						if (addMessage.Length > 0)
							addMessage += ", " + tr.Text;
						else
							addMessage = tr.Text;
					}
					stItem.Action = "Right Answer";
					stItem.Values.Add("Answer", addMessage);
					//	Statistics messages
					this.stLog.ProcessedVariants += 1;
					this.stLog.CurrentVariant += 1;
					this.stLog.RightAnswers += 1;
					stLog.AddTextLog("\tRight Answer: ");
					stLog.AddTextLog(addMessage, font, System.Drawing.Color.Green);
					stLog.AddTextLog("  Points: " + points.ToString());
					//	Testing a word for memorized
					if (points >= this.m_PassPoints)
					{
						Card memCard = this.m_PTest[rightAns];
						TranslationDirections memCardDir;
						if (memCard.Direction == TranslationDirections.Direct)
							memCardDir = TranslationDirections.Inverse;
						else
							memCardDir = TranslationDirections.Direct;
						foreach (Translation tr in memCard.Translations)
						{
							int pos = this.m_Cards.Portion.GetCard(new Card(memCardDir, tr.Text));
							if (pos >= 0)
								this.m_Cards.Portion.RemoveAt(pos);
						}
						//	This code for older compatibility
						if (this.m_Cards.Portion.GetCard(memCard) >= 0)
							this.m_Cards.Portion.Remove(memCard);
						this.stLog.MemorizedVariants += 1;
						stLog.AddTextLog("   ");
						stLog.AddTextLog("Memorized", FontStyle.Underline);
					}
					stLog.AddTextLog("\n");
					m_StItemChild.ChildStatItems.Add(stItem);
				}
				else	//	Recalc of brorrowed wrong answers
				{
					// After a wrong check the score shows the question card's points after the
					// last penalty applied in the loop; the question stays for another try.
					this.lblFScores.Text = points.ToString();
					this.lblFScores.ForeColor = System.Drawing.Color.Black;
					if (points > 0)
						this.lblFScores.ForeColor = System.Drawing.Color.Green;
					else if (points < 0)
						this.lblFScores.ForeColor = System.Drawing.Color.Red;
				}
				chList.Clear();
			}	//	if (m_TestingMode == "OneOfTranslations")
			#endregion

			// After a right answer the next question is drawn. After a wrong radio-button answer
			// the selection moves to the next visible button, or searches backward if none is
			// found: from a hidden button at index 4, the search starts at 5, then at 3.
			if (rightAnswer)
				GetTestVariants();
			else if (m_TestingMode == "AllTranslations")
			{
				bool foundRBNext = false;
				shiftPos++;
				for (int i = shiftPos; i < this.pnlVariants.Controls.Count; i++)
				{
					Control ctrl = this.pnlVariants.Controls[i];
					if (ctrl is RadioButton && ctrl.Visible)
					{
						ctrl.TabStop = true;
						((RadioButton)ctrl).Checked = true;

						if (isFocused) ctrl.Focus();

						foundRBNext = true;
						break;
					}
				}
				if (!foundRBNext)
				{
					shiftPos -= 2;
					for (int i = shiftPos; i >= 0; i--)
					{
						Control ctrl = this.pnlVariants.Controls[i];
						if (ctrl is RadioButton && ctrl.Visible)
						{
							ctrl.TabStop = true;
							((RadioButton)ctrl).Checked = true;

							if (isFocused) ctrl.Focus();

							foundRBNext = true;
							break;
						}
					}
				}
			}

			// Sent after every check, right or wrong, with the cards whose statistics changed.
			this.m_Inst.RaiseMessage(new AddinMessage("UpdateCardsInfo", rightCards));
		}

		/// <summary>
		/// Credits the question card and each of its translations with a bonus equal to the passing
		/// points. It removes the opposite-direction cards and the card itself from m_Cards.Portion
		/// and counts the card as processed.
		/// </summary>
		private void btnMemorize_Click(object sender, System.EventArgs e)
		{
			Card memCard = m_PTest[(int)this.lblWord.Tag];
			Language usedLanguage = m_Inst.ActiveLanguage;

			if (memCard.Direction == TranslationDirections.Inverse)
			{
				this.m_Stat.Add(usedLanguage, memCard).Add(new StatItem("Testing", true, "Bonus", this.m_PassPoints));
				foreach (Translation tr in memCard.Translations)
				{
					this.m_Stat.Add(usedLanguage, TranslationDirections.Direct, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_PassPoints));

					int pos = this.m_Cards.Portion.GetCard(new Card(TranslationDirections.Direct, tr.Text));
					if (pos >= 0)
						m_Cards.Portion.RemoveAt(pos);
				}
			}
			else
			{
				this.m_Stat.Add(usedLanguage, memCard).Add(new StatItem("Testing", true, "Bonus", this.m_PassPoints));
				foreach (Translation tr in memCard.Translations)
				{
					this.m_Stat.Add(usedLanguage, TranslationDirections.Inverse, tr.Text).Add(new StatItem("Testing", true, "Bonus", this.m_PassPoints));

					int pos = this.m_Cards.Portion.GetCard(new Card(TranslationDirections.Inverse, tr.Text));
					if (pos >= 0)
						m_Cards.Portion.RemoveAt(pos);
				}
			}

			// Removed directly, without the position check the Check handler uses.
			this.m_Cards.Portion.Remove(memCard);

			this.stLog.MemorizedVariants += 1;
			this.stLog.ProcessedVariants += 1;
			this.stLog.CurrentVariant += 1;
			stLog.AddTextLog("\t");
			stLog.AddTextLog("Memorized", FontStyle.Underline);
			stLog.AddTextLog("\n");
			this.m_StItemChild.ChildStatItems.Add(new StatItem("Memorized"));

			// memCard was taken before this call replaces m_PTest.
			GetTestVariants();

			// The host is told about the memorized card after the next question is already on
			// screen.
			Cards memCards = new Cards(false);
			memCards.Add(memCard);
			this.m_Inst.RaiseMessage(new AddinMessage("UpdateCardsInfo", memCards));
			
		}

		/// <summary>
		/// Restarts from settings, which resets the log counters and opens a new practice
		/// statistics entry.
		/// </summary>
		private void btnPractice_Click(object sender, System.EventArgs e)
		{
			//	Prepare new practice
			PreparePractice();
		}

		/// <summary>
		/// Replaces the answer area with a read-only box. Each SelectedText segment takes the
		/// SelectionFont set just before it. CurrentVariant counts from 1, so skipped cards are
		/// CurrentVariant - 1 minus ProcessedVariants.
		/// </summary>
		private void ShowPracticeSummary(string message, bool ShowSummary)
		{
			// Disposes in reverse for the same reason as in GetTestVariants, so the message
			// replaces all variants.
			for (int i = this.pnlVariants.Controls.Count - 1; i >= 0; i--)
				this.pnlVariants.Controls[i].Dispose();
			this.pnlVariants.Controls.Clear();

			RichTextBox rtb = new RichTextBox();
			rtb.BackColor = System.Drawing.SystemColors.Control;
			rtb.BorderStyle = System.Windows.Forms.BorderStyle.None;
			rtb.Cursor = System.Windows.Forms.Cursors.Default;
			rtb.Dock = System.Windows.Forms.DockStyle.Fill;
			rtb.Location = new System.Drawing.Point(8, 0);
			rtb.ReadOnly = true;
			rtb.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			rtb.Size = new System.Drawing.Size(594, 32);
			rtb.TabIndex = 0;
			rtb.TabStop = false;
			rtb.Text = "";

			rtb.SelectionFont = new Font(rtb.Font.FontFamily, 14, FontStyle.Bold);

			rtb.SelectedText = message;

			this.pnlVariants.Controls.Add(rtb);

			// Without a summary only the headline is shown.
			if (!ShowSummary)
				return;

			rtb.SelectionFont = rtb.Font.Clone() as Font;
			rtb.SelectedText = "\n\t";
			rtb.SelectionFont = new Font(rtb.Font.FontFamily, 12, FontStyle.Underline);
			rtb.SelectedText = "Practice Summary:";
			rtb.SelectionFont = rtb.Font.Clone() as Font;
			rtb.SelectedText = "\n\t\t";
			rtb.SelectedText = "Cards Processed: " + this.stLog.ProcessedVariants.ToString();
			rtb.SelectedText = "\n\t\t";
			// With CurrentVariant 11 and 7 processed, 11 - 1 - 7 = 3 cards were skipped.
			rtb.SelectedText = "Cards Skipped: " + System.Convert.ToString(this.stLog.CurrentVariant - 1 - this.stLog.ProcessedVariants);
			rtb.SelectedText = "\n\t\t";
			rtb.SelectedText = "Right Answers: " + this.stLog.RightAnswers.ToString();
			rtb.SelectedText = "\n\t\t";
			rtb.SelectedText = "Wrong Answers: " + this.stLog.WrongAnswers.ToString();
			rtb.SelectedText = "\n\t\t";
			rtb.SelectedText = "Memorized Cards: " + this.stLog.MemorizedVariants.ToString();
			rtb.SelectedText = "\n\t\t";
		}

		/// <summary>
		/// Saves state first, then only minimizes and hides, so the form and its practice can be
		/// shown again.
		/// </summary>
		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			m_Inst.SaveControlState(m_Addin, this);

			this.WindowState = FormWindowState.Minimized;
			this.Hide();
		}
		#endregion

		#region CheckBoxEventHandlers
		/// <summary>
		/// Uses lblFTranses as the counter: a tick lowers it, an untick raises it, and Check is
		/// enabled only at exactly zero. With two translations, one tick gives 1 (green, disabled),
		/// two give 0 (enabled), and three give -1 (red, disabled).
		/// </summary>
		private void chkAnswer_CheckedChanged(object sender, System.EventArgs e)
		{
			int answers = System.Convert.ToInt32(this.lblFTranses.Text);
			if (((CheckBox)sender).Checked)
				this.lblFTranses.Text = System.Convert.ToString(answers -= 1);
			else
				this.lblFTranses.Text = System.Convert.ToString(answers += 1);

			if (answers == 0)
			{
				this.lblFTranses.ForeColor = System.Drawing.Color.FromKnownColor(KnownColor.ControlText);
				this.btnCheck.Enabled = true;
			}
			else if (answers > 0)
			{
				this.lblFTranses.ForeColor = System.Drawing.Color.Green;
				this.btnCheck.Enabled = false;
			}
			else if (answers < 0)
			{
				this.lblFTranses.ForeColor = System.Drawing.Color.Red;
				this.btnCheck.Enabled = false;
			}
		}
		#endregion
		#endregion
	}
}
