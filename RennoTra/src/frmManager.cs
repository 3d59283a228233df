/*
 * Runs the main window of a program that hosts add-ins. The constructor loads the user's
 * configuration, statistics and last vocabulary, builds the menus, toolbars and tray menu, then
 * loads add-in assemblies from the Addins folder and attaches them. Add-ins talk back through the
 * IAddinCommunicate members: these place their menu and toolbar items, embed their forms, share
 * values in a common parameter table and route AddinMessage objects, either answering them here or
 * forwarding them to one add-in or all of them. A one-minute timer, when testing mode is on and
 * the window is minimized, picks an add-in that supports testing and starts or offers its test.
 * Closing saves the vocabulary if asked, records the visible add-in, detaches all add-ins, then
 * writes layout, settings, statistics and logs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using RennoTra.AddinInterface;
using RennoTra.VocabularyData;
using RennoTra.Controls;

namespace RennoTra {
	public class frmManager : System.Windows.Forms.Form, IAddinCommunicate {

		/// <summary>
		/// Indexes into chkDirection; in this order they map to the setting and DIRECTION parameter
		/// values Direct, Inverse and Both, both when the choice changes and when it is stored on
		/// closing.
		/// </summary>
		private const int DIRECTION_DIRECT = 0;
		private const int DIRECTION_INVERSE = 1;
		private const int DIRECTION_BOTH = 2;

		private Vocabulary mVocabulary;
		private Language mLanguage;
		private Configuration mConfig;
		private Statistics mStat;
		/// <summary>
		/// Name-to-value table behind GetParameter and SetParameter, shared by the manager and the
		/// add-ins; the manager itself keeps the translation direction here under DIRECTION.
		/// </summary>
		private Hashtable mCommonParams;

		private System.ComponentModel.IContainer components;

		private ReBar commandBarManager;

		private CommandBar menuBar;
		private CommandBar addinsToolbar;
		private CommandBar generalToolbar;

		private CommandBarItem fileMenu;
		private CommandBarItem editMenu;
		private CommandBarItem viewMenu;
		private CommandBarItem toolsMenu;
		private CommandBarItem toolbarsMenu;
		private CommandBarItem addinsMenu;
		private CommandBarItem helpMenu;

		private CommandContextMenu trayMenu;
		private CommandBarItem chkAddinsToolbar, chkGeneralToolbar, chkStatusbar;

		/// <summary>
		/// Language radio items of the View menu: slot 0 holds a separator and slot i+1 the item
		/// for language i of the active vocabulary, so n languages give n+1 slots, and a vocabulary
		/// with no languages gives an empty array.
		/// </summary>
		private CommandBarItem[] chkLangs;
		/// <summary>
		/// Three radio items indexed by the DIRECTION_ constants; after any click exactly one of
		/// them is checked.
		/// </summary>
		private CommandBarItem[] chkDirection;
		private NotifyIconEx mNIcon;

		/// <summary>
		/// Maps each add-in form that SHOW_AS_SINGLE_FORM turned into its own window to the add-in
		/// that owns it, so RestoreManagerForm can embed it again and notify that add-in.
		/// </summary>
		private Hashtable sForms;

		/// <summary>
		/// Count of one-minute timer ticks seen while minimized in testing mode; reset to zero each
		/// time a test becomes due.
		/// </summary>
		private int timeCounter;
		/// <summary>
		/// Index into AddinManager.Addins of the add-in last chosen for a test; the InOrder
		/// sequence resumes after it, and a balloon click runs the test of the add-in it points to.
		/// </summary>
		private int lastIndex;

		private System.Windows.Forms.StatusBarPanel stbAddinName;
		private System.Windows.Forms.StatusBarPanel stbLanguage;
		private System.Windows.Forms.StatusBarPanel stbWordsCount;
		private System.Windows.Forms.StatusBarPanel stbWordStudied;
		private System.Windows.Forms.ImageList imgListSmall;
		private System.Windows.Forms.ImageList imgListMidl;
		/// <summary>
		/// Ticks every 60000 ms, raises Elapsed on this form's thread, and is enabled only while
		/// testing mode is on.
		/// </summary>
		private System.Timers.Timer timer;
		private System.Windows.Forms.StatusBar statusBar;

		/// <summary>
		/// The steps run in a needed order: designer parts first, because the command bar takes
		/// images from their image lists; then the parameter table and configuration, because
		/// InitializeCommandbar reads settings and stores DIRECTION; then the vocabulary before the
		/// language bar; and the add-ins only once every menu and toolbar exists, so that items
		/// added through AddControl have their containers.
		/// </summary>
		public frmManager() {
			// Published before anything else, so the manager can be reached through AddinManager
			// while the rest is set up and the add-ins are loaded.
			AddinManager.MainInstance = this;
			InitializeComponent();

			timeCounter = 0;
			lastIndex = 0;
			sForms = new Hashtable();

			mCommonParams = new Hashtable();
			mConfig = new Configuration();
			mConfig.LoadSettings(ConfigPlace.UserProfile);
			InitializeCommandbar();

			mStat = new Statistics();
			// Statistics come from the user's profile or the program's profile, as SaveStatistics
			// names; any other value loads nothing and leaves the new Statistics as constructed.
			switch (mConfig.GetSettingValue("SaveStatistics","UserProfile")) {
				case "UserProfile":
					mStat.LoadStatistics(StatPlaces.UserProfile);
					break;
				case "ProgramProfile":
					mStat.LoadStatistics(StatPlaces.ProgramProfile);
					break;
			}

			// The last vocabulary is reopened from its stored path. A .xml extension, compared
			// without regard to case, is read as XML, and any other extension as binary.
			if(mConfig.GetSettingValue("LastVocabulary","").Length > 0) {
				if (Path.GetExtension(mConfig.GetSettingValue("LastVocabulary","")).ToLower() == ".xml") {
					ActiveVocabulary = Vocabulary.LoadXml(mConfig.GetSettingValue("LastVocabulary",""));
				}
				else {
					ActiveVocabulary = Vocabulary.LoadBinary(mConfig.GetSettingValue("LastVocabulary",""));
				}
			}
			// A failed load, or no stored path, leaves ActiveVocabulary null at this point, so an
			// empty vocabulary takes its place; later code such as SaveChanges and OnClosing reads
			// it without a null check.
			if(ActiveVocabulary==null) {
				ActiveVocabulary = new Vocabulary();
				ActiveVocabulary.Name = "New Vocabulary";
			}
			// Starts with the first language, or none; the setter broadcasts LANGUAGE_CHANGED only
			// when this differs from the current language.
			if (ActiveVocabulary.Languages.Count > 0) {
				ActiveLanguage = ActiveVocabulary.Languages[0];
			}
			else {
				ActiveLanguage = null;
			}
			// Rebuilds the language items against the language just chosen. Items left by the
			// rebuild inside the ActiveVocabulary setter are removed first, so no language is
			// listed twice.
			InitializeLanguageBar();

			if(mConfig.GetSettingValue("StatusbarVisible","Yes")=="Yes") {
				chkStatusbar.Checked = true;
				this.StatusBar.Visible = true;
			}
			else {
				chkStatusbar.Checked = false;
				this.StatusBar.Visible = false;
			}

			// Loaded only after the menus, toolbars and vocabulary exist. The Add-Ins entry under
			// View > Toolbars shows only when the add-ins toolbar received items, and the toolbar
			// itself shows only when that entry is both visible and checked.
			LoadAddins();
			if(addinsToolbar.Items.Count > 0) {
				chkAddinsToolbar.Visible = true;
			}
			else {
				chkAddinsToolbar.Visible = false;
			}
			if(mConfig.GetSettingValue("AddinsToolbarVisible","Yes")=="Yes") {
				chkAddinsToolbar.Checked = true;
			}
			else {
				chkAddinsToolbar.Checked = false;
			}
			if(chkAddinsToolbar.Visible && chkAddinsToolbar.Checked) {
				addinsToolbar.Visible = true;
			}
			else {
				addinsToolbar.Visible = false;
			}

			if(generalToolbar.Items.Count > 0) {
				chkGeneralToolbar.Visible = true;
			}
			else {
				chkGeneralToolbar.Visible = true;
			}
			// The general toolbar follows the same rule: its stored visibility counts only while
			// its menu entry is visible.
			if(mConfig.GetSettingValue("GeneralToolbarVisible","Yes")=="Yes") {
				chkGeneralToolbar.Checked = true;
			}
			else {
				chkGeneralToolbar.Checked = false;
			}
			if(chkGeneralToolbar.Visible && chkGeneralToolbar.Checked) {
				generalToolbar.Visible = true;
			}
			else {
				generalToolbar.Visible = false;
			}

			// The tray icon and its menu are created only when minimizing to the tray is set;
			// Options_Click creates or disposes them if the setting changes later.
			if(mConfig.GetSettingValue("MinimizeToTray","No") == "Yes") {
				InitializeTrayMenu();
			}

			// The test timer runs only in testing mode; timer_Elapsed checks the setting again on
			// each tick.
			if(mConfig.GetSettingValue("EnableTestingMode","No")=="Yes") {
				timer.Enabled = true;
			}
			else {
				timer.Enabled = false;
			}
		}

		// The stored bounds are restored once the form's auto-scaling, applied at load, is done.
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Reads the manager's own bounds and window state, stored with no add-in under the
			// form's name.
			LoadControlState(this);
		}

		/// <summary>
		/// Closing goes in this order: unsaved changes, registration, statistics, add-in shutdown,
		/// then settings and logs. Cancelling the save prompt stops the close before anything is
		/// written.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing (e);

			if(SaveChanges()==DialogResult.Cancel) {
				e.Cancel = true;
				return;
			}

			// When no code or serial number is stored, or IsRegistered answers the stored pair
			// with an empty string, the registration dialog is shown again.
			if(mConfig.GetSettingValue("Code",string.Empty) == string.Empty || mConfig.GetSettingValue("SerialNo",string.Empty) == string.Empty) {
				Registration_Click(null,null);
			}
			else {
				if(AddinManager.IsRegistered(mConfig.GetSettingValue("SerialNo",string.Empty),
											 mConfig.GetSettingValue("Code",string.Empty))==string.Empty)
					Registration_Click(null,null);
			}

			// Statistics are written only when the stored code and serial number are both present
			// and IsRegistered returns a non-empty string for them; otherwise they are not saved
			// on this close.
			if(mConfig.GetSettingValue("Code",string.Empty).Length > 0 
			&& mConfig.GetSettingValue("SerialNo",string.Empty).Length > 0
			&& AddinManager.IsRegistered(mConfig.GetSettingValue("SerialNo",string.Empty),
				mConfig.GetSettingValue("Code",string.Empty)).Length > 0) {
				
				switch (mConfig.GetSettingValue("SaveStatistics","UserProfile")) {
					case "UserProfile":
						mStat.SaveStatistics(StatPlaces.UserProfile);
						break;
					case "ProgramProfile":
						mStat.SaveStatistics(StatPlaces.ProgramProfile);
						break;
				}
			}
					
			// Each add-in is asked for its visible state before Detach, so the one that answers
			// VISIBLE is stored as VisibleAddin and shown first by LoadAddins at the next start.
			// If none answers so, the stored name stays as it was. The list is emptied afterwards.
			sForms.Clear();
			AddinMessage msg;
			foreach(IAddin addin in AddinManager.Addins) {
				msg = new AddinMessage("GET_VISIBLE_STATE");
				addin.ProcessMessage(msg);
				if(msg.Body=="VISIBLE") {
					mConfig.SetSettingValue("VisibleAddin",addin.Name);
				}
				addin.Detach();
			}
			AddinManager.Addins.Clear();
			// The layout is stored after the add-ins are gone, while the form still has its final
			// bounds; a Normal window saves its bounds, and any other window saves only its state.
			SaveControlState(this);
			mConfig.SetSettingValue("LastVocabulary",mVocabulary.FileName);

			// The first checked direction item is stored as Direct, Inverse or Both; if none is
			// checked, the stored value stays as it was.
			for(int i=0; i < chkDirection.Length; i++) {
				if(chkDirection[i].Checked) {
					switch (i) {
						case DIRECTION_DIRECT:
							mConfig.SetSettingValue("TranslationDirection","Direct");
							break;
						case DIRECTION_INVERSE:
							mConfig.SetSettingValue("TranslationDirection","Inverse");
							break;
						case DIRECTION_BOTH:
							mConfig.SetSettingValue("TranslationDirection","Both");
							break;
					}
					break;
				}
			}
			if(chkStatusbar.Checked) {
				mConfig.SetSettingValue("StatusbarVisible","Yes");
			}
			else {
				mConfig.SetSettingValue("StatusbarVisible","No");
			}
			if(chkAddinsToolbar.Checked) {
				mConfig.SetSettingValue("AddinsToolbarVisible","Yes");
			}
			else {
				mConfig.SetSettingValue("AddinsToolbarVisible","No");
			}
			if(chkGeneralToolbar.Checked) {
				mConfig.SetSettingValue("GeneralToolbarVisible","Yes");
			}
			else {
				mConfig.SetSettingValue("GeneralToolbarVisible","No");
			}
			// Written once, after every SetSettingValue above, so all of this close's changes
			// reach the user profile together.
			mConfig.SaveSettings(ConfigPlace.UserProfile);

			// The log goes to the place SaveLogFiles names; the same setting picks the folder that
			// DeleteLogFiles cleans.
			switch (mConfig.GetSettingValue("SaveLogFiles","UserProfile")) {
				case "UserProfile":
					mStat.SaveLog(StatPlaces.UserProfile);
					break;
				case "ProgramProfile":
					mStat.SaveLog(StatPlaces.ProgramProfile);
					break;
			}
			if(mConfig.GetSettingValue("DeleteLogFiles","Yes") == "Yes") {
				// LogFilesDaysCount must parse as an integer, as Convert.ToInt32 throws on other
				// text.
				this.DeleteLogFiles(System.Convert.ToInt32(mConfig.GetSettingValue("LogFilesDaysCount","15")));
			}
		}

		/// <summary>
		/// Deletes log files whose names begin with a date stamp at or before DaysCount days ago.
		/// The folder follows SaveLogFiles: either the local application data folder or a per-user
		/// folder under Profiles in the current directory. Any other value deletes nothing.
		/// </summary>
		private void DeleteLogFiles(int DaysCount) {
			DirectoryInfo di = null;
			switch (mConfig.GetSettingValue("SaveLogFiles","UserProfile")) {
				case "UserProfile":
					di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\RennoTra");
					break;
				case "ProgramProfile":
					di = new DirectoryInfo(Environment.CurrentDirectory + @"\Profiles\" + @"\"
						+ Environment.UserDomainName + "." + Environment.UserName);
					break;
			}
			if(di == null) {
				return;
			}
			FileInfo[] files = di.GetFiles();
			try {
				// Stamps in yyyyMMdd form compare as text in date order, so CompareTo acts as a
				// date comparison. With DaysCount 15, a file whose first eight characters equal
				// the stamp of fifteen days ago, or any earlier stamp, is removed. The first error
				// ends the whole pass with one warning, and files already deleted stay deleted.
				string cutoffDate = DateTime.Now.AddDays(-DaysCount).ToString("yyyyMMdd");
				for(int i = 0; i < files.Length; i++) {
					if(files[i].Name.Substring(0,8).CompareTo(cutoffDate) <= 0) {
						files[i].Delete();
					}
				}
			}
			catch {
				MessageBox.Show("Can't delete Log Files!","Delete Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}

		}
		
		/// <summary>
		/// Needs trayMenu, which InitializeCommandbar builds, and the form's icon and title, so it
		/// runs only after both exist. A double-click restores the window; a balloon click or close
		/// puts back the form's icon after a test prompt has changed it.
		/// </summary>
		private void InitializeTrayMenu() {
			mNIcon = new NotifyIconEx();
			mNIcon.Icon = this.Icon;
			mNIcon.Text = this.Text;
			mNIcon.DoubleClick += new EventHandler(this.mNIcon_DoubleClick);
			mNIcon.BalloonClick += new EventHandler(this.mNIcon_BalloonClick);
			mNIcon.BalloonClose += new EventHandler(this.mNIcon_BalloonClose);
				
			trayMenu.Items = trayMenu.Items;
			mNIcon.ContextMenu = trayMenu;
			mNIcon.Visible = true;
		}


		/// <summary>
		/// Builds the menu bar, the general and add-ins toolbars and the tray menu, all hosted in
		/// one ReBar. It reads TranslationDirection and the registration settings, so mConfig must
		/// be loaded first, and it stores DIRECTION, so mCommonParams must already exist. Images
		/// are taken by index from imgListSmall (16 px) and imgListMidl (24 px).
		/// </summary>
		private void InitializeCommandbar() {
			chkDirection = new CommandBarItem[3];

			this.commandBarManager = new ReBar();
			this.menuBar = new CommandBar(CommandBarStyle.Menu);
			this.addinsToolbar = new CommandBar(CommandBarStyle.ToolBar);
			// Both toolbars start hidden; the constructor decides their visibility once the
			// add-ins and settings are known.
			this.addinsToolbar.Visible = false;
			this.generalToolbar = new CommandBar(CommandBarStyle.ToolBar);
			this.generalToolbar.Visible = false;

			this.fileMenu = new CommandBarItem("&File");
			this.editMenu = new CommandBarItem("&Edit");
			this.viewMenu = new CommandBarItem("&View");
			this.toolsMenu = new CommandBarItem("&Tools");
			this.toolbarsMenu = new CommandBarItem("&Toolbars");
			this.addinsMenu = new CommandBarItem("&Addins");
			this.helpMenu = new CommandBarItem("&Help");

			this.menuBar.Items.Add(this.fileMenu);
				this.fileMenu.Items.Add(new CommandBarItem(imgListSmall.Images[1], "&New Vocabulary", new EventHandler(this.New_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
				this.fileMenu.Items.Add(new CommandBarItem(imgListSmall.Images[2], "&Open Vocabulary...", new EventHandler(this.Open_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
				this.fileMenu.Items.Add(new CommandBarItem(imgListSmall.Images[3], "&Save Vocabulary", new EventHandler(this.Save_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
				this.fileMenu.Items.Add(new CommandBarItem("Save Vocabulary &As...", new EventHandler(this.SaveAs_Click)));
				this.fileMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				// Kept in a local because the same item also closes the program from the tray
				// menu.
				CommandBarItem exitCommand = new CommandBarItem(imgListSmall.Images[4],"E&xit",new EventHandler(this.Exit_Click));
				this.fileMenu.Items.Add(exitCommand);

			// The toolbar buttons run the same handlers and carry the same shortcuts as the File
			// menu entries.
			this.generalToolbar.Items.Add(new CommandBarItem(imgListMidl.Images[0],"&New Vocabulary",new EventHandler(this.New_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
			this.generalToolbar.Items.Add(new CommandBarItem(imgListMidl.Images[1],"&Open Vocabulary",new EventHandler(this.Open_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
			this.generalToolbar.Items.Add(new CommandBarItem(imgListMidl.Images[2],"&Save Vocabulary",new EventHandler(this.Save_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));

			// Hidden while empty; AddControl and InsertControl show it when the first add-in item
			// arrives, and RemoveControl hides it again once it is empty.
			this.editMenu.Visible = false;
			this.menuBar.Items.Add(this.editMenu);
			this.menuBar.Items.Add(this.viewMenu);
				this.viewMenu.Items.Add(this.toolbarsMenu);
					// Both toolbar entries start hidden; the constructor shows the Add-Ins entry
					// only when that toolbar has items.
					chkGeneralToolbar = new CommandBarItem("&General");
					this.toolbarsMenu.Items.Add(chkGeneralToolbar);
					this.chkGeneralToolbar.Click += new EventHandler(chkGeneralToolbar_Click);
					this.chkGeneralToolbar.Visible = false;
					chkAddinsToolbar = new CommandBarItem("&Add-Ins");
					this.toolbarsMenu.Items.Add(chkAddinsToolbar);
					this.chkAddinsToolbar.Click += new EventHandler(chkAddinsToolbar_Click);
					this.chkAddinsToolbar.Visible = false;
				chkStatusbar = new CommandBarItem("&Statusbar");
				this.viewMenu.Items.Add(chkStatusbar);
				this.chkStatusbar.Click += new EventHandler(chkStatusbar_Click);
				// All three direction items share DirectionChange_Click, which finds the clicked
				// one by its checked state.
				chkDirection[DIRECTION_DIRECT] = new CommandBarItem("Direct Translation");
				chkDirection[DIRECTION_DIRECT].RadioCheck= true;
				chkDirection[DIRECTION_DIRECT].Click += new EventHandler(DirectionChange_Click);
				chkDirection[DIRECTION_INVERSE] = new CommandBarItem("Inverse Translation");
				chkDirection[DIRECTION_INVERSE].RadioCheck = true;
				chkDirection[DIRECTION_INVERSE].Click += new EventHandler(DirectionChange_Click);
				chkDirection[DIRECTION_BOTH] = new CommandBarItem("Both Translations");
				chkDirection[DIRECTION_BOTH].RadioCheck = true;
				chkDirection[DIRECTION_BOTH].Click += new EventHandler(DirectionChange_Click);
				// The stored direction, Both by default, checks its item and seeds the DIRECTION
				// parameter; a stored value that is none of the three checks nothing and leaves
				// DIRECTION unset.
				switch(mConfig.GetSettingValue("TranslationDirection","Both")) {
					case "Direct":
						chkDirection[DIRECTION_DIRECT].Checked = true;
						SetParameter("DIRECTION","Direct");
						break;
					case "Inverse":
						chkDirection[DIRECTION_INVERSE].Checked = true;
						SetParameter("DIRECTION","Inverse");
						break;
					case "Both":
						chkDirection[DIRECTION_BOTH].Checked = true;
						SetParameter("DIRECTION","Both");
						break;
				}
				this.viewMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				for(int i=0; i < chkDirection.Length; i++) {
					this.viewMenu.Items.Add(chkDirection[i]);
				}

			this.menuBar.Items.Add(this.toolsMenu);
				// Kept in a local because the same item is added to the tray menu below.
				CommandBarItem optionsCommand = new CommandBarItem(imgListSmall.Images[0],"&Options...",new EventHandler(this.Options_Click));
				this.toolsMenu.Items.Add(optionsCommand);
				this.toolsMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				this.toolsMenu.Items.Add(new CommandBarItem("Clear All &Statistics",new EventHandler(this.ClearStatistics_Click)));
				this.toolsMenu.Items.Add(new CommandBarItem("Clear &Logs...",new EventHandler(this.ClearLogs_Click)));
			// The Add-ins menu holds the Add-In Manager entry and a separator; add-in items placed
			// at MainMenu_Tools are appended after them.
			this.menuBar.Items.Add(this.addinsMenu);
				this.addinsMenu.Items.Add(new CommandBarItem("Add-In &Manager...",new EventHandler(this.AddinManager_Click))); 
				this.addinsMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.menuBar.Items.Add(this.helpMenu);
				this.helpMenu.Items.Add(new CommandBarItem("&About MemoPump...",new EventHandler(this.AboutRennoTra_Click)));
				// The Registration entry follows About, at index 1, only while registration is
				// missing or IsRegistered returns an empty string; in that case all three stored
				// registration values are cleared first. Registration_Click removes that index
				// after a successful registration.
				if(mConfig.GetSettingValue("Code",string.Empty) == string.Empty || mConfig.GetSettingValue("SerialNo",string.Empty) == string.Empty) {
					mConfig.SetSettingValue("UserName",  string.Empty);
					mConfig.SetSettingValue("SerialNo",  string.Empty);
					mConfig.SetSettingValue("Code",      string.Empty);
					this.helpMenu.Items.Add(new CommandBarItem("&Registration...",new EventHandler(this.Registration_Click)));
				}
				else {
					if(AddinManager.IsRegistered(mConfig.GetSettingValue("SerialNo",string.Empty),
												 mConfig.GetSettingValue("Code",string.Empty))==string.Empty) {
						mConfig.SetSettingValue("UserName",  string.Empty);
						mConfig.SetSettingValue("SerialNo",  string.Empty);
						mConfig.SetSettingValue("Code",      string.Empty);
						this.helpMenu.Items.Add(new CommandBarItem("&Registration...",new EventHandler(this.Registration_Click)));
					}
				}


			// Bands are added in this order: menu, general toolbar, add-ins toolbar; bands added
			// through AddControl come after them.
			this.commandBarManager.Bands.Add(this.menuBar);

			this.commandBarManager.Bands.Add(this.generalToolbar);

			this.commandBarManager.Bands.Add(this.addinsToolbar);

			this.Controls.Add(this.commandBarManager);

			// The tray menu reuses optionsCommand and exitCommand, so Options and Exit behave the
			// same from the tray as from the menus.
			this.trayMenu = new CommandContextMenu();
			this.trayMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.trayMenu.Items.Add(new CommandBarItem("&Open Manager",new EventHandler(this.OpenManager_Click)));
			this.trayMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.trayMenu.Items.Add(optionsCommand);
			this.trayMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.trayMenu.Items.Add(exitCommand);
		}
		
		/// <summary>
		/// Replaces the language items at the end of the View menu with one radio item per language
		/// of the active vocabulary and checks the active language. When the active language is not
		/// in this vocabulary, the first language is checked and made active; with no languages,
		/// the active language becomes null. It runs from the ActiveVocabulary setter and for
		/// VOCABULARY_CHANGED, so items from an earlier vocabulary may still be in the menu.
		/// </summary>
		private void InitializeLanguageBar() {
			Languages langs = ActiveVocabulary.Languages;
			Language lang = this.ActiveLanguage;
			bool isSelect = false;

			// Old items, separator included, come out first, so repeated calls never pile up
			// items.
			if(chkLangs != null) {
				for(int i=0; i < chkLangs.Length; i++) {
					this.viewMenu.Items.Remove(chkLangs[i]);
				}
			}
			if(langs.Count > 0) {
				chkLangs = new CommandBarItem[langs.Count + 1];
				chkLangs[0] = new CommandBarItem(CommandBarItemStyle.Separator);
				this.viewMenu.Items.Add(chkLangs[0]);
			}
			else {
				chkLangs = new CommandBarItem[0];
			}

			CommandBarItem cmd;
			foreach(Language language in langs) {
				cmd = new CommandBarItem(language.Name);
				cmd.RadioCheck = true;
				cmd.Click += new EventHandler(LanguageChange_Click);
				if(language==lang) {
					cmd.Checked = true;
					isSelect = true;
				}
				// The slot is the language's position plus one, because slot 0 is the separator;
				// for example, the third language goes into chkLangs[3].
				chkLangs[langs.IndexOf(language)+1] = cmd;
				this.viewMenu.Items.Add(cmd);
			}
			if(chkLangs != null && !isSelect) {
				if(chkLangs.Length > 0) {
					// With languages present, chkLangs[1] is the item for the first language.
					chkLangs[1].Checked = true;
					this.ActiveLanguage = langs[0];
				}
				else {
					this.ActiveLanguage = null;
				}
			}
		}

		/// <summary>
		/// Unchecks every language item, checks the clicked one, then makes the matching language
		/// active. The item in slot j stands for language j-1; for example, clicking the item in
		/// slot 2 selects langs[1].
		/// </summary>
		private void LanguageChange_Click(object sender, EventArgs e) {
			Languages langs = this.ActiveVocabulary.Languages;
			Language lang = this.ActiveLanguage;
			CommandBarItem cmd = (CommandBarItem)sender;
			int i = 0;
			for(int j=1; j < this.chkLangs.Length; j++) {
				if(this.chkLangs[j].Equals(cmd)) {
					i = j-1;
				}
				this.chkLangs[j].Checked = false;
			}
			cmd.Checked = true;
			if(langs.Count > 0) {
				this.ActiveLanguage = langs[i];
			}
			else {
				this.ActiveLanguage = null;
			}
		}

		/// <summary>
		/// The three items act as a radio group: all are unchecked and the clicked one is checked.
		/// Its index then becomes the DIRECTION parameter before DIRECTION_CHANGED goes to every
		/// add-in, since the message names no add-in.
		/// </summary>
		private void DirectionChange_Click(object sender, EventArgs e) {
			for(int i=0; i < chkDirection.Length; i++) {
				chkDirection[i].Checked = false;
			}
			((CommandBarItem)sender).Checked = true;
			for(int i=0; i < chkDirection.Length; i++) {
				if(chkDirection[i].Checked) {
					switch (i) {
						case DIRECTION_DIRECT:
							SetParameter("DIRECTION","Direct");
							break;
						case DIRECTION_INVERSE:
							SetParameter("DIRECTION","Inverse");
							break;
						case DIRECTION_BOTH:
							SetParameter("DIRECTION","Both");
							break;
					}
					this.RaiseMessage(new AddinMessage("DIRECTION_CHANGED"));
					break;
				}
			}
		}

		/// <summary>
		/// Loads each .dll in the Addins folder under the current directory; an assembly carrying
		/// RennoTraAddinAttribute registers its add-ins through LoadAddin. Every add-in whose
		/// Startup setting is yes, the default, is then attached, and one attached add-in is asked
		/// to show its main form.
		/// </summary>
		private void LoadAddins() {
			try {
				DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory + @"\Addins");
				FileInfo[] files = di.GetFiles();
				Assembly asm;
				object[] attr;
				for(int i=0; i < files.Length; i++) {
					if(files[i].Extension.ToLower() == ".dll") {
						asm = Assembly.LoadFrom(files[i].FullName);
						attr = asm.GetCustomAttributes(typeof(RennoTraAddinAttribute),false);

						// Only assemblies marked with RennoTraAddinAttribute register add-ins.
						// Other DLLs in the Addins folder are loaded but otherwise ignored.
						if(attr.Length > 0) {
							((RennoTraAddinAttribute)attr[0]).LoadAddin();
						}
					}
				}
			}
			catch {
				// Any failure ends the scan with one message; add-ins registered before the
				// failure stay in the list and are still attached below.
				MessageBox.Show("Can't load Addins list","Load Addins Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			foreach(IAddin addin in AddinManager.Addins) {
				if(mConfig.GetSettingValue("Startup",addin.Name,"yes") == "yes") {
					addin.Attach();
				}
			}
			// Shows the attached add-in named by VisibleAddin. With no stored name, the first
			// attached add-in is shown instead; with a stored name that matches no attached
			// add-in, none is shown.
			foreach(IAddin addin in AddinManager.Addins) {
				if(mConfig.GetSettingValue("VisibleAddin",string.Empty) == addin.Name && addin.IsAttached) {
					// Windows Forms docks controls starting from the back of the z-order, so
					// sending the status bar back lets it take its edge before the add-in's
					// fill-docked form takes the rest.
					statusBar.SendToBack();
					addin.ProcessMessage(new AddinMessage("ShowMainForm"));
					break;
				}
				else {
					if(mConfig.GetSettingValue("VisibleAddin",string.Empty) == string.Empty && addin.IsAttached) {
						addin.ProcessMessage(new AddinMessage("ShowMainForm"));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread, for example for the
		/// common dialogs.
		/// </summary>
		[STAThread]
		static void Main() {
			// Run returns when the manager form closes, after OnClosing has stored the settings
			// and detached the add-ins.
			Application.Run(new frmManager());
		}

		/// <summary>
		/// Disposes the designer container, which owns both image lists.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer-built parts: the four status bar panels, the two image lists and the test
		/// timer. The timer's SynchronizingObject makes Elapsed run on this form's thread, so
		/// timer_Elapsed can touch controls directly. The manual start position lets
		/// LoadControlState decide where the form opens.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmManager));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.stbAddinName = new System.Windows.Forms.StatusBarPanel();
			this.stbLanguage = new System.Windows.Forms.StatusBarPanel();
			this.stbWordsCount = new System.Windows.Forms.StatusBarPanel();
			this.stbWordStudied = new System.Windows.Forms.StatusBarPanel();
			this.imgListSmall = new System.Windows.Forms.ImageList(components);
			this.imgListMidl = new System.Windows.Forms.ImageList(components);
			this.timer = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.stbAddinName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stbLanguage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stbWordsCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stbWordStudied)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 392);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.stbAddinName,
																						 this.stbLanguage,
																						 this.stbWordsCount,
																						 this.stbWordStudied});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(472, 22);
			this.statusBar.TabIndex = 0;
			// 
			// stbAddinName
			// 
			this.stbAddinName.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.stbAddinName.Width = 426;
			// 
			// stbLanguage
			// 
			this.stbLanguage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.stbLanguage.Width = 10;
			// 
			// stbWordsCount
			// 
			this.stbWordsCount.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.stbWordsCount.Width = 10;
			// 
			// stbWordStudied
			// 
			this.stbWordStudied.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.stbWordStudied.Width = 10;
			// 
			// imgListSmall
			// 
			this.imgListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imgListSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imgListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListSmall.ImageStream")));
			this.imgListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imgListMidl
			// 
			this.imgListMidl.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imgListMidl.ImageSize = new System.Drawing.Size(24, 24);
			this.imgListMidl.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListMidl.ImageStream")));
			this.imgListMidl.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timer
			// 
			this.timer.Interval = 60000;
			this.timer.SynchronizingObject = this;
			this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
			// 
			// frmManager
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 414);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MemoPump Manager";
			this.Activated += new System.EventHandler(this.frmManager_Activated);
			this.Deactivate += new System.EventHandler(this.frmManager_Deactivate);
			((System.ComponentModel.ISupportInitialize)(this.stbAddinName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stbLanguage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stbWordsCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stbWordStudied)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
			this.ResumeLayout(false);

		}

		#region IAddinCommunicate Implementation

		#region Interface control functions

		/// <summary>
		/// Adding of new control to the manager
		/// </summary>
		/// <param name="control">Control description, init class AddinControl for fill this parameter.</param>
		/// <remarks>
		/// You must fill this describe before call this method.
		/// This method allow to add your control or menu/toolbar item to the one of manager containers.
		/// You must specify RefControl property for this purpose. If you want the manager just 
		/// create a menu bar item for you, specify null reference. In other way you specify here reference 
		/// for your control type of System.Windows.Forms.MenuItem or RennoTra.Controls.CommandBarItem.
		/// <p>
		/// The index in container container may be attached too. In some cases may also be specified Style, Checked, Text, 
		/// Image and ShortCut properties.</p>
		/// </remarks>
		//Adding new control (or menu/toolbar item) to one of manager's containers.
		public void AddControl(AddinControl control) {
			// Each place names one container. With a supplied RefControl, the item is added as it
			// is, and SetAddinControlState copies its state and index back into the description.
			// With a null RefControl, CreateBarItem builds the item from the description and
			// stores it as RefControl, and the index is the last one in the container.
			switch(control.Place) {
				//Адукацыйная форма
				case AddinControlPlace.MainMenu_Window:
					// MainMenu_Window embeds an add-in Form inside the manager as a borderless
					// child that fills the client area. BringToFront puts it on top of the
					// z-order, so it docks last, inside the space the bars and status bar leave.
					Form form = (Form)control.RefControl;
					form.TopLevel = false;
					form.FormBorderStyle = FormBorderStyle.None; 
					form.Dock = DockStyle.Fill;
					this.Controls.Add(form);
					form.BringToFront();
					break;
				case AddinControlPlace.AddinsToolbar:
					if(control.RefControl != null) {
						addinsToolbar.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						addinsToolbar.Items.Add(CreateBarItem(control));
						control.IndexInContainer = addinsToolbar.Items.Count-1;
					}
					break;
				case AddinControlPlace.GeneralToolbar:
					if(control.RefControl != null) {
						generalToolbar.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						generalToolbar.Items.Add(CreateBarItem(control));
						control.IndexInContainer = generalToolbar.Items.Count-1;
					}
					break;
				case AddinControlPlace.CommandBarManagerBand:
					// Bands.Add returns the new band's index, which goes straight into the
					// description.
					control.IndexInContainer = this.commandBarManager.Bands.Add((CommandBar)control.RefControl);
					break;
				case AddinControlPlace.MainMenu_File:
					if(control.RefControl != null) {
						this.fileMenu.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.fileMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.fileMenu.Items.Count-1;
					}
					break;
				case AddinControlPlace.MainMenu_Edit:
					if(control.RefControl != null) {
						this.editMenu.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.editMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.editMenu.Items.Count-1;
					}
					if(!this.editMenu.Visible && this.editMenu.Items.Count > 0) {
						this.editMenu.Visible = true;
					}
					break;
				case AddinControlPlace.MainMenu_View:
					if(control.RefControl != null) {
						this.viewMenu.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.viewMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.viewMenu.Items.Count-1;
					}
					break;
				case AddinControlPlace.MainMenu_Tools:
					if(control.RefControl != null) {
						// MainMenu_Tools items go into addinsMenu, after its Add-In Manager entry
						// and separator.
						this.addinsMenu.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.addinsMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.addinsMenu.Items.Count-1;
					}
					break;
				case AddinControlPlace.MainMenu_Toolbars:
					if(control.RefControl != null) {
						this.toolbarsMenu.Items.Add((CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.toolbarsMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.toolbarsMenu.Items.Count-1;
					}
					break;
				case AddinControlPlace.TrayMenu:
					if(control.RefControl != null) {
						// A supplied tray control goes into MenuItems as a MenuItem, while a built
						// one goes into Items as a CommandBarItem; RemoveControl takes each from
						// the same collection it went into.
						this.trayMenu.MenuItems.Add((MenuItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.trayMenu.Items.Add(CreateBarItem(control));
						control.IndexInContainer = this.trayMenu.Items.Count-1;
					}
					break;
			}
		}

		/// <summary>
		/// Adding of new control to the manager
		/// </summary>
		/// <param name="control">Control description, init class AddinControl for fill this parameter.</param>
		/// <remarks>
		/// You must fill this describe before call this method.
		/// This method allow to insert your control or menu/toolbar item to container at specified position.
		/// You must specify RefControl property for this purpose. If you want the manager just 
		/// create a menu bar item for you, specify null reference. In other way you specify here reference 
		/// for your control type of System.Windows.Forms.MenuItem or RennoTra.Controls.CommandBarItem.
		/// <p>
		/// The index in container container may be attached too. In some cases may also be specified Style, Checked, Text, 
		/// Image and ShortCut properties.</p>
		/// </remarks>
		//Adding new control (or menu/toolbar item) to one of manager's containers.
		public void InsertControl(int index, AddinControl control) {
			// Works like AddControl but inserts at the given index of the container.
			// MainMenu_Window and CommandBarManagerBand are not handled here, and only the
			// supplied-control path refreshes IndexInContainer, through SetAddinControlState.
			switch(control.Place) {
				case AddinControlPlace.AddinsToolbar:
					if(control.RefControl != null) {
						addinsToolbar.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						addinsToolbar.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.GeneralToolbar:
					if(control.RefControl != null) {
						generalToolbar.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						generalToolbar.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.MainMenu_File:
					if(control.RefControl != null) {
						this.fileMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.fileMenu.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.MainMenu_Edit:
					if(control.RefControl != null) {
						this.editMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.editMenu.Items.Insert(index, CreateBarItem(control));
					}
					if(!this.editMenu.Visible && this.editMenu.Items.Count > 0) {
						this.editMenu.Visible = true;
					}
					break;
				case AddinControlPlace.MainMenu_View:
					if(control.RefControl != null) {
						this.viewMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.viewMenu.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.MainMenu_Tools:
					if(control.RefControl != null) {
						this.addinsMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.addinsMenu.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.MainMenu_Toolbars:
					if(control.RefControl != null) {
						this.toolbarsMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.toolbarsMenu.Items.Insert(index, CreateBarItem(control));
					}
					break;
				case AddinControlPlace.TrayMenu:
					if(control.RefControl != null) {
						// Here a supplied tray control is inserted into Items as a CommandBarItem.
						this.trayMenu.Items.Insert(index, (CommandBarItem)control.RefControl);
						this.SetAddinControlState(control);
					}
					else {
						this.trayMenu.Items.Insert(index, CreateBarItem(control));
					}
					break;
			}
		}

		/// <summary>
		/// Requests of manager for a state changes of control.
		/// </summary>
		/// <param name="control">State description, assign its properies before call this method.</param>
		/// <remarks>
		/// This method allow to change one control property in the manager container (or Toolbar button or Menu Bar item).
		/// Just change state of required control and call this method for updating corresponding properties in the manager container.
		/// Remember that If the addin attached with manager, it is must be use this mechanism to synchronize 
		/// state of the Menu and Toolbar controls.
		/// </remarks>
		//Request for state change of manager's container (toolbar or menu item).
		public void SetAddinControlState(AddinControl control) {
			// Copies the item's current state into the description, the reverse of
			// SetControlState, then records where the item now sits. The properties read depend on
			// the style: only CheckBoxMenuItem reads Checked from a CommandBarItem, and
			// MenuItemWithShortCut also accepts a MenuItem and takes its Index.
			switch(control.Style) {
				case AddinControlStyle.MenuItem:
					CommandBarItem cbItem1 = control.RefControl as CommandBarItem;
					control.Image = cbItem1.Image;
					control.Enabled = cbItem1.Enabled;
					control.Visible = cbItem1.Visible;
					control.Text = cbItem1.Text;
					break;
				case AddinControlStyle.MenuItemWithShortCut:
					if(control.RefControl is CommandBarItem) {
						CommandBarItem cbItem2 = control.RefControl as CommandBarItem;
						control.Image = cbItem2.Image;
						control.Enabled = cbItem2.Enabled;
						control.Visible = cbItem2.Visible;
						control.Text = cbItem2.Text;
						control.ShortCut = (int)cbItem2.Shortcut;
					}
					else {
						if(control.RefControl is MenuItem) {
							MenuItem mItem = control.RefControl as MenuItem;
							control.Checked = mItem.Checked;
							control.Enabled = mItem.Enabled;
							control.Visible = mItem.Visible;
							control.Text = mItem.Text;
							control.IndexInContainer = mItem.Index;
						}
					}
					break;
				case AddinControlStyle.CheckBoxMenuItem:
					CommandBarItem cbItem3 = control.RefControl as CommandBarItem;
					control.Image = cbItem3.Image;
					control.Checked = cbItem3.Checked;
					control.Visible = cbItem3.Visible;
					control.ShortCut = (int)cbItem3.Shortcut;
					control.Text = cbItem3.Text;
					break;
				case AddinControlStyle.ToolbarButton:
					CommandBarItem cbItem4 = control.RefControl as CommandBarItem;
					control.Image = cbItem4.Image;
					control.Enabled = cbItem4.Enabled;
					control.Visible = cbItem4.Visible;
					control.Text = cbItem4.Text;
					break;
			}
			// IndexInContainer is the item's position in the container the place names; for
			// TrayMenu it is left as it is.
			switch(control.Place) {
				case AddinControlPlace.AddinsToolbar:
					control.IndexInContainer = this.addinsToolbar.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.GeneralToolbar:
					control.IndexInContainer = this.generalToolbar.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.CommandBarManagerBand:
					control.IndexInContainer = this.commandBarManager.Bands.IndexOf(control.RefControl as CommandBar);
					break;
				case AddinControlPlace.MainMenu_File:
					control.IndexInContainer = this.fileMenu.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.MainMenu_Edit:
					control.IndexInContainer = this.editMenu.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.MainMenu_View:
					control.IndexInContainer = this.viewMenu.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.MainMenu_Tools:
					control.IndexInContainer = this.addinsMenu.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.MainMenu_Toolbars:
					control.IndexInContainer = this.toolbarsMenu.Items.IndexOf(control.RefControl as CommandBarItem);
					break;
				case AddinControlPlace.TrayMenu:
					break;
			}
		}
		#endregion

		#region Creation of new control

		//Creation of menu or toolbar item
		private CommandBarItem CreateBarItem(AddinControl control) {
			// Builds a CommandBarItem from the description according to its style and stores it
			// back as RefControl, so later RemoveControl and SetControlState calls act on this
			// same item. A separator takes no text, image or handler, and MenuItemWithShortCut
			// gets no image.
			CommandBarItem cbItem = null;
			switch(control.Style) {
				case AddinControlStyle.MenuItem:
					cbItem = new CommandBarItem(control.Image,control.Text,control.Click);
					cbItem.Shortcut = (Keys)control.ShortCut;
					cbItem.Enabled = control.Enabled;
					cbItem.Visible = control.Visible;
					break;
				case AddinControlStyle.MenuItemWithShortCut:
					cbItem = new CommandBarItem(control.Text);
					cbItem.Click += control.Click;
					cbItem.Shortcut = (Keys)control.ShortCut;
					cbItem.Enabled = control.Enabled;
					cbItem.Visible = control.Visible;
					break;
				case AddinControlStyle.CheckBoxMenuItem:
					cbItem = new CommandBarItem(control.Image,control.Text,control.Click);
					cbItem.Shortcut = (Keys)control.ShortCut;
					cbItem.Enabled = control.Enabled;
					cbItem.Visible = control.Visible;
					cbItem.Checked = control.Checked;
					break;
				case AddinControlStyle.MenuSeparator:
					cbItem = new CommandBarItem(CommandBarItemStyle.Separator);
					break;
				case AddinControlStyle.ToolbarButton:
					break;
			}
			control.RefControl = cbItem;
			return cbItem;
		}
		#endregion

		/// <summary>
		/// Returns the stored value whenever the key exists, even a stored null; Default is
		/// returned only for an absent key and is not stored.
		/// </summary>
		public object GetParameter(string Parameter, object Default) {
			if(this.mCommonParams.ContainsKey(Parameter)) {
				return this.mCommonParams[Parameter];
			}
			return Default;
		}

		/// <summary>
		/// Hashtable.Add throws on a key that is already present, so an existing key is overwritten
		/// through the indexer instead.
		/// </summary>
		public void SetParameter(string Parameter, object Value) {
			if(this.mCommonParams.ContainsKey(Parameter)) {
				this.mCommonParams[Parameter] = Value;
			}
			else {
				this.mCommonParams.Add(Parameter,Value);
			}
		}

		/// <summary>
		/// Handles manager-level requests here and answers them by filling ObjectRef on the same
		/// message object, which the caller reads once the call returns. Any other ID goes to the
		/// add-in named by message.Addin, or to every add-in when that is null.
		/// </summary>
		public void RaiseMessage(AddinMessage message) {
			switch(message.ID) {
				case "GET_DIRECTION_MENU":
					// Hands out the live item arrays, not copies, so an add-in that changes their
					// Checked state changes the manager's own menus.
					message.ObjectRef = chkDirection;
					break;
				case "GET_FILE_MENU":
					break;
				case "GET_LANGUAGE_MENU":
					message.ObjectRef = chkLangs;
					break;
				case "VOCABULARY_CHANGED":
					// Rebuilds the language items after an add-in has changed the languages of the
					// active vocabulary.
					this.InitializeLanguageBar();
					break;
				case "GET_MAIN_WINDOWSTATE":
					message.ObjectRef = this.WindowState;
					break;
				case "SELECT_MAIN_WINDOW":
					this.Select();
					break;
				case "GET_TRAYMENU_ITEMSCOUNT":
					message.ObjectRef = this.trayMenu.Items.Count;
					break;
				case "SHOW_AS_SINGLE_FORM":
					Form f = (Form)message.ObjectRef;
					// First case: the manager is minimized with tray mode on. The add-in's
					// embedded form leaves the manager and shows as its own resizable window, and
					// it is kept in sForms with its add-in until RestoreManagerForm takes it back.
					// A form already in sForms is only shown again.
					if(this.WindowState == FormWindowState.Minimized 
					&& mConfig.GetSettingValue("MinimizeToTray","No") == "Yes"
					&& f!=null) {
						message.Addin.ProcessMessage(new AddinMessage("SHOW_AS_SINGLE_FORM"));
						if(!this.sForms.ContainsKey(f)) {
							this.Controls.Remove(f);
							f.TopLevel = true;
							f.FormBorderStyle = FormBorderStyle.Sizable; 
							f.Dock = DockStyle.None;
							// Mono keeps the window it made for the embedded form out of sight; a
							// changed ShowInTaskbar makes it anew as a window of its own.
							Control[] controls = TakeControls(f);
							f.ShowInTaskbar = !f.ShowInTaskbar;
							f.ShowInTaskbar = !f.ShowInTaskbar;
							f.Controls.AddRange(controls);
							this.sForms.Add(f,message.Addin);
						}
						// Shown, restored if minimized, and activated each time, so a repeated
						// request brings it to the front.
						f.Show();
						if(f.WindowState == FormWindowState.Minimized) {
							f.WindowState = FormWindowState.Normal;	
						}
						f.Activate();
					}
					else {
						// Second case: the manager is restored and the requesting add-in's form is
						// shown inside it. HideMainForm goes to every add-in, the requester
						// included, before ShowMainForm goes to the requester alone, so the
						// requester ends up as the only one shown.
						if(this.WindowState == FormWindowState.Minimized) {
							this.WindowState = FormWindowState.Normal;
						}
						this.RaiseMessage(new AddinMessage("HideMainForm"));
						message.Addin.ProcessMessage(new AddinMessage("ShowMainForm"));
						this.Activate();
					}
					break;
				default:
					// A null Addin means a broadcast: the same message object passes through every
					// add-in in list order, so a reply written by one add-in is seen by the next.
					if(message.Addin == null) {
						foreach(IAddin addin in AddinManager.Addins) {
							addin.ProcessMessage(message);
						}
					}
					else {
						message.Addin.ProcessMessage(message);
					}
					break;
			}
		}
			
		/// <summary>
		/// Removes the control that was attach to the manager.
		/// </summary>
		/// <param name="control">The control for deletion.</param>
		/// <remarks>
		/// The manager will restrict a control from an interface but will not delete it.
		/// The control itself will produced in addin.
		/// </remarks>
		//Removing of control (toolbar or menu item)
		public void RemoveControl(AddinControl control) {
			// For MainMenu_Window, the form is turned back into a sizable, undocked top-level
			// window, the reverse of what AddControl set.
			switch(control.Place) {
				case AddinControlPlace.MainMenu_Window:
					Form frm = (Form)control.RefControl;
					this.Controls.Remove(frm);
					frm.TopLevel = true;
					frm.FormBorderStyle = FormBorderStyle.Sizable;
					frm.Dock = DockStyle.None;
					break;
				case AddinControlPlace.AddinsToolbar:
					this.addinsToolbar.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.GeneralToolbar:
					this.generalToolbar.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.CommandBarManagerBand:
					this.commandBarManager.Bands.Remove((CommandBar)control.RefControl);
					break;
				case AddinControlPlace.MainMenu_File:
					this.fileMenu.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.MainMenu_Edit:
					this.editMenu.Items.Remove((CommandBarItem)control.RefControl);
					// The Edit menu hides again once its last add-in item is gone.
					if(this.editMenu.Visible && this.editMenu.Items.Count== 0) {
						this.editMenu.Visible = false;
					}
					break;
				case AddinControlPlace.MainMenu_View:
					this.viewMenu.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.MainMenu_Tools:
					this.addinsMenu.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.MainMenu_Toolbars:
					this.toolbarsMenu.Items.Remove((CommandBarItem)control.RefControl);
					break;
				case AddinControlPlace.TrayMenu:
					// A supplied tray control is a MenuItem, as AddControl takes it.
					if(control.RefControl is MenuItem) {
						this.trayMenu.MenuItems.Remove((MenuItem)control.RefControl);
					}
					else {
						this.trayMenu.Items.Remove((CommandBarItem)control.RefControl);
					}
					break;
			}
		}

		/// <summary>
		/// Sets the state control.
		/// </summary>
		/// <param name="control">The curent state of the control.</param>
		/// <remarks>
		/// Use to change the container state control. Adding is absent.
		/// </remarks>
		//Change container state of control (toolbar or menu item)
		public void SetControlState(AddinControl control) {
			// Pushes the description's state onto the item it names, the reverse of
			// SetAddinControlState, and RefControl must already be a CommandBarItem.
			// CheckBoxMenuItem sets Checked but not Enabled, ToolbarButton sets no shortcut, and a
			// separator is left alone.
			switch(control.Style) {
				case AddinControlStyle.MenuItemWithShortCut:
					CommandBarItem cbItem1 = (CommandBarItem)control.RefControl;
					cbItem1.Image = control.Image; 
					cbItem1.Enabled = control.Enabled; 
					cbItem1.Visible = control.Visible; 
					cbItem1.Text = control.Text;
					cbItem1.Shortcut = (Keys)control.ShortCut;
					break;
				case AddinControlStyle.MenuItem:
					CommandBarItem cbItem2 = (CommandBarItem)control.RefControl;
					cbItem2.Image = control.Image; 
					cbItem2.Enabled = control.Enabled; 
					cbItem2.Visible = control.Visible; 
					cbItem2.Text = control.Text;
					cbItem2.Shortcut = (Keys)control.ShortCut;
					break;
				case AddinControlStyle.CheckBoxMenuItem:
					CommandBarItem cbItem3 = (CommandBarItem)control.RefControl;
					cbItem3.Image = control.Image; 
					cbItem3.Checked = control.Checked; 
					cbItem3.Visible = control.Visible; 
					cbItem3.Shortcut = (Keys)control.ShortCut;
					cbItem3.Text = control.Text;
					break;
				case AddinControlStyle.ToolbarButton:
					CommandBarItem cbItem4 = (CommandBarItem)control.RefControl;
					cbItem4.Image = control.Image; 
					cbItem4.Enabled = control.Enabled; 
					cbItem4.Visible = control.Visible; 
					cbItem4.Text = control.Text;
					break;
			}
		}
		#endregion		

		//Translate of control's text
		public string TranslateText(string keyword) {
			// Returns the keyword unchanged.
			return keyword;
		}

		public string TranslateText(IAddin addin, string keyword) {
			return keyword;
		}

		public void TranslateControl(object control) {
		}

		public void TranslateControl(IAddin addin, object control) {
		}


		#region Control State and Config functions

		public void LoadControlState(object control) {
			// Loads with no add-in, so values are looked up under the control's own name or path
			// alone.
			this.LoadControlState(null,control);
		}

		/// <summary>
		/// Restores a form's size, window state and position, a ListView's size and column widths,
		/// or any other control's size, from values SaveControlState stored under the same add-in
		/// and name. Stored values must parse as integers. A null control does nothing.
		/// </summary>
		public void LoadControlState(IAddin addin, object control) {

			if(control == null) {
				return;
			}
			if(control is Form) {
				Form frm = (Form)control;
				int left = Convert.ToInt32(mConfig.GetSettingValue(addin, frm.Name , "Left", frm.Left.ToString()));
				int top = Convert.ToInt32(mConfig.GetSettingValue(addin, frm.Name , "Top", frm.Top.ToString()));
				int width = Convert.ToInt32(mConfig.GetSettingValue(addin, frm.Name , "Width", frm.Width.ToString()));
				int height = Convert.ToInt32(mConfig.GetSettingValue(addin, frm.Name , "Height", frm.Height.ToString()));
				// A stored zero or negative width or height keeps the current size.
				if(width > 0 && height > 0) {
					frm.Size = new Size(width,height);
				}
				// A window saved as minimized opens as Normal, so the form never starts minimized;
				// an unknown value keeps the current state.
				switch (mConfig.GetSettingValue(addin, frm.Name , "WindowState","Normal")) {
					case "Normal":
						frm.WindowState = FormWindowState.Normal;
						break;
					case "Minimized":
						frm.WindowState = FormWindowState.Normal;
						break;
					case "Maximized":
						frm.WindowState = FormWindowState.Maximized;
						break;
				}	

				// Zero for either coordinate centres the form in the primary screen's working
				// area; for example, a 1024 by 738 area and a 472 by 414 form give (276, 162).
				if(left == 0 || top == 0) {
					Rectangle rc = Screen.PrimaryScreen.WorkingArea;
					frm.Location = new Point((rc.Width-frm.Width)/2,(rc.Height-frm.Height)/2);
				}
				else {
					frm.Location = new Point(left,top);
				}
			}
			else if(control is ListView) {
				ListView lv = (ListView)control;
				// A ListView, like any other non-form control, is keyed by its dotted path from
				// the owning form, which GetTreeName builds.
				string treeName = GetTreeName(lv);
				int width = Convert.ToInt32(mConfig.GetSettingValue(addin, treeName, "Width", lv.Width.ToString()));
				int height = Convert.ToInt32(mConfig.GetSettingValue(addin, treeName, "Height", lv.Height.ToString()));
				lv.Size = new Size(width, height);
				// Widths are stored joined by semicolons, as in 100;80. An empty value splits into
				// one empty string and restores no column, and columns beyond the stored widths
				// keep their own.
				string[] colWidths = mConfig.GetSettingValue(addin, treeName, "ColumnWidths", string.Empty).Split(';');
				if(colWidths[0].Length == 0) {
					return;
				}
				foreach(ColumnHeader col in lv.Columns) {
					if(col.Index >= colWidths.Length) {
						break;
					}
					col.Width = Convert.ToInt32(colWidths[col.Index]);
				}
			}
			else {
				Control ctrl = (Control)control;
				string treeName = GetTreeName(ctrl);
				int width = Convert.ToInt32(mConfig.GetSettingValue(addin, treeName, "Width", ctrl.Width.ToString()));
				int height = Convert.ToInt32(mConfig.GetSettingValue(addin, treeName, "Height", ctrl.Height.ToString()));
				ctrl.Size = new Size(width, height);
			}
		}

		/// <summary>
		/// Walks the parent chain up to the first Form and joins the names with dots; for example,
		/// a control lvWords in panel pnlMain on form frmEdit gives frmEdit.pnlMain.lvWords. The
		/// control must sit on a form, as the walk has no other stopping point.
		/// </summary>
		private string GetTreeName(Control control) {
			if(!(control is Form)) {
				return GetTreeName(control.Parent) + "." + control.Name;
			}
			return control.Name;
		}

		public void SaveControlState(object control) {
			this.SaveControlState(null,control);
		}

		/// <summary>
		/// Writes what LoadControlState reads, under the same add-in and name or path.
		/// </summary>
		public void SaveControlState(IAddin addin, object control) {
			if(control == null) {
				return;
			}
			if(control is Form) {
				Form frm = (Form)control;
				// Bounds are stored only in the Normal state, so a maximized or minimized window
				// keeps its earlier stored bounds and is restored to them.
				if(frm.WindowState == FormWindowState.Normal) {
					mConfig.SetSettingValue(addin, frm.Name , "Left", frm.Left.ToString());
					mConfig.SetSettingValue(addin, frm.Name , "Top", frm.Top.ToString());
					mConfig.SetSettingValue(addin, frm.Name , "Width", frm.Width.ToString());
					mConfig.SetSettingValue(addin, frm.Name , "Height", frm.Height.ToString());
				}
				mConfig.SetSettingValue(addin, frm.Name , "WindowState",frm.WindowState.ToString());
			}
			else {
				if(control is ListView) {
					ListView lv = (ListView)control;
					string treeName = GetTreeName(lv);
					string colWidths = string.Empty;
					foreach(ColumnHeader col in lv.Columns) {
						colWidths += col.Width.ToString() + ";";
					}
					// Drops the last semicolon, so widths 100 and 80 give 100;80; with no columns,
					// the stored value is the empty string.
					if(colWidths.Length > 0) {
						colWidths = colWidths.Remove(colWidths.Length-1,1);
					}
					mConfig.SetSettingValue(addin, treeName, "ColumnWidths",colWidths);
					mConfig.SetSettingValue(addin, treeName, "Width", lv.Width.ToString());
					mConfig.SetSettingValue(addin, treeName, "Height", lv.Height.ToString());
				}
				else {
					Control ctrl = (Control)control;
					string treeName = GetTreeName(ctrl);
					mConfig.SetSettingValue(addin, treeName, "Width", ctrl.Width.ToString());
					mConfig.SetSettingValue(addin, treeName, "Height",ctrl.Height.ToString());
				}
			}
		}
		#endregion

		public Vocabulary ActiveVocabulary {
			get {
				return this.mVocabulary;
			}
			set {
				// A null vocabulary only clears the field and leaves the title and language items
				// unchanged.
				if(value == null) {
					this.mVocabulary = null;
				}
				else {
					// Saving assigns the same vocabulary again: its language items stay, as the
					// add-ins hold them.
					bool sameVocabulary = value == this.mVocabulary;
					this.mVocabulary = value;
					// A vocabulary that has never been saved has no file name, so the title uses
					// its own name.
					if(mVocabulary.FileName.Length == 0) {
						this.Text = mVocabulary.Name + " - MemoPump Manager";
					}
					else {
						// The title shows only the file name, by the platform's own separators. For
						// example, a vocabulary saved as a full path ending in "words.mpv" shows
						// as "words.mpv - MemoPump Manager".
						this.Text = Path.GetFileName(mVocabulary.FileName) + " - MemoPump Manager";
					}
					if(!sameVocabulary) {
						InitializeLanguageBar();
					}
				}
			}
		}

		public Language ActiveLanguage {
			get {
				return this.mLanguage;
			}
			set {
				// Only a real change is announced; LANGUAGE_CHANGED names no add-in, so
				// RaiseMessage sends it to all of them.
				if(this.mLanguage != value) {
					this.mLanguage = value;
					RaiseMessage(new AddinMessage("LANGUAGE_CHANGED"));
				}
			}
		}

		/// <summary>
		/// Exposes the form's own status bar, and below it the configuration and statistics, to
		/// callers such as add-ins.
		/// </summary>
		public StatusBar StatusBar {
			get {
				return this.statusBar;
			}
		}

		public Configuration Config {
			get {
				return this.mConfig;
			}
		}

		public Statistics LogStatistics {
			get {
				return this.mStat;
			}
		}

		#region Toolbars and menu events handlers


		/// <summary>
		/// Each toggle flips its check mark and the matching bar together, keeping them in step;
		/// OnClosing stores the check state.
		/// </summary>
		private void chkAddinsToolbar_Click(object sender, System.EventArgs e) {
			if(!chkAddinsToolbar.Checked) {
				chkAddinsToolbar.Checked = true;
				addinsToolbar.Visible = true;
			}
			else {
				chkAddinsToolbar.Checked = false;
				addinsToolbar.Visible = false;
			}
		}

		private void chkGeneralToolbar_Click(object sender, System.EventArgs e) {
			if(!chkGeneralToolbar.Checked) {
				chkGeneralToolbar.Checked = true;
				generalToolbar.Visible = true;
			}
			else {
				chkGeneralToolbar.Checked = false;
				generalToolbar.Visible = false;
			}
		}


		
		private void chkStatusbar_Click(object sender, System.EventArgs e) {
			if(!chkStatusbar.Checked) {
				chkStatusbar.Checked = true;
				this.StatusBar.Visible = true;
			}
			else {
				chkStatusbar.Checked = false;
				this.StatusBar.Visible = false;
			}
		}

		/// <summary>
		/// Close goes through OnClosing, where cancelling the save prompt keeps the program
		/// running.
		/// </summary>
		private void Exit_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void AboutRennoTra_Click(object sender, System.EventArgs e) {
			Form frm = new frmAbout();
			frm.ShowDialog();
		}

		/// <summary>
		/// Also called with null arguments from OnClosing and on first activation. After a
		/// successful registration, the Registration entry at index 1 of the Help menu, right after
		/// About, is removed; the dialog is disposed either way.
		/// </summary>
		private void Registration_Click(object sender, EventArgs e) {
			Form frm = new frmRegistration();
			frm.ShowDialog();
			if(frm.DialogResult == DialogResult.OK) {
				MessageBox.Show("Registration completed successfully!\n\nThank you for using MemoPump."
					,"Registration Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
				if(helpMenu.Items.Count > 1) {
					this.helpMenu.Items.RemoveAt(1);
				}
			}
			frm.Dispose();
		}

		/// <summary>
		/// When the manager is minimized, the dialog gets its own taskbar button, a prefixed title
		/// and a screen-centred position, so it can be found without the manager window. Afterwards
		/// the tray icon and test timer are set up again, as the dialog may have changed
		/// MinimizeToTray or EnableTestingMode.
		/// </summary>
		private void Options_Click(object sender, System.EventArgs e) {
			Form frm = new frmOptions();

			if(this.WindowState == FormWindowState.Minimized) {
				frm.StartPosition = FormStartPosition.CenterScreen;
				frm.Text = "MemoPump - " + frm.Text;
				frm.ShowInTaskbar = true;
			}
			else {
				this.Select();
			}
			frm.ShowDialog();	
			frm.Dispose();

			if(mConfig.GetSettingValue("MinimizeToTray","No") == "Yes") {
				if(mNIcon == null) {
					this.InitializeTrayMenu();
				}
			}
			else {
				if(this.mNIcon != null) {
					this.mNIcon.Dispose();
					this.mNIcon = null;
				}
			}

			if(mConfig.GetSettingValue("EnableTestingMode","No")=="Yes") {
				timer.Enabled = true;
			}
			else {
				timer.Enabled = false;
			}
		}

		private void ClearStatistics_Click(object sender, System.EventArgs e) {
			// No is the default button, so pressing Enter does not clear anything. Add-ins are
			// told through a broadcast after the statistics are cleared.
			if(MessageBox.Show("Are you sure you want to Clear Statistics?","Confirm Action",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				this.mStat.Clear();
				RaiseMessage(new AddinMessage("STATISTICS_CLEARED"));
            }
		}

		private void ClearLogs_Click(object sender, System.EventArgs e) {
			Form frm = new frmClearLogs();
			frm.ShowDialog();
			frm.Dispose();
		}

		/// <summary>
		/// The dialog may attach or detach add-ins and so change the toolbars' items. An empty
		/// toolbar hides its View entry, and a non-empty one shows the entry again only if it was
		/// checked. Each toolbar then shows only while its entry is visible and checked.
		/// </summary>
		private void AddinManager_Click(object sender, EventArgs e) {
			Form frm = new frmAddins(mConfig);
			frm.ShowDialog(this);
			if(addinsToolbar.Items.Count == 0) {
				chkAddinsToolbar.Visible = false;
			}
			else {
				if(chkAddinsToolbar.Checked) {
					chkAddinsToolbar.Visible = true;
				}
			}
			if(generalToolbar.Items.Count == 0) {
				chkGeneralToolbar.Visible = false;
			}
			else {
				if(chkGeneralToolbar.Checked) {
					chkGeneralToolbar.Visible = true;
				}
			}
			if(chkAddinsToolbar.Visible && chkAddinsToolbar.Checked) {
				addinsToolbar.Visible = true;
			}
			else {
				addinsToolbar.Visible = false;
			}
			if(chkGeneralToolbar.Visible && chkGeneralToolbar.Checked) {
				this.generalToolbar.Visible = true;
			}
			else {
				this.generalToolbar.Visible = false;
			}
		}
		#endregion

		#region File operations

		/// <summary>
		/// Pending changes are offered for saving first, and Cancel keeps the current vocabulary.
		/// The new vocabulary is a different object, so the setter rebuilds the language items, and
		/// then add-ins are asked to show the properties form.
		/// </summary>
		private void New_Click(object sender, System.EventArgs e) {
			if(this.SaveChanges() == DialogResult.Cancel) {
				return;
			}

			this.ActiveVocabulary = new Vocabulary();
			RaiseMessage(new AddinMessage("SHOW_VOCABULARYPROPERTIES_FORM"));
		}

		private void Open_Click(object sender, System.EventArgs e) {
			// Starts as the current vocabulary, so closing the dialog without a file shows no
			// error; it becomes null only when a load fails.
			Vocabulary vocabulary = ActiveVocabulary;
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.AddExtension = true;
			openFileDialog.DefaultExt = "mpv";
			openFileDialog.Filter = "MemoPump Vocabulary (*.mpv)|*.mpv|XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
			openFileDialog.FilterIndex = 1;
			openFileDialog.Title = "Open Vocabulary";

			if(openFileDialog.ShowDialog(this) == DialogResult.OK) {
				if(openFileDialog.FileName.Length > 0) {
					// Asked only after a file is chosen, so cancelling the open dialog never
					// prompts to save.
					if(this.SaveChanges() == DialogResult.Cancel) {
						return;
					}

					if (Path.GetExtension(openFileDialog.FileName).ToLower() == ".xml") {
						vocabulary = Vocabulary.LoadXml(openFileDialog.FileName);
					}
					else {
						vocabulary = Vocabulary.LoadBinary(openFileDialog.FileName);
					}
				}
				if(vocabulary!=null) {
					// The path is set on the loaded vocabulary before it becomes active, so the
					// title shows the file's name.
					vocabulary.FileName = openFileDialog.FileName;
					ActiveVocabulary = vocabulary;
				}
			}

			if(vocabulary == null) {
				MessageBox.Show("Can't open selected Vocabualry " + openFileDialog.FileName + "."
					,"Vocabulary Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Returns OK when nothing changed, No when the user declines, Cancel when the user
		/// cancels, and the save's own result after Yes. Callers stop only on Cancel; for example,
		/// Yes followed by a cancelled save dialog gives Cancel and leaves everything as it was.
		/// </summary>
		private DialogResult SaveChanges() {
			DialogResult result = DialogResult.OK;
			if(ActiveVocabulary.Modified) {
				string fileName = string.Empty;
				if(mVocabulary.FileName.Length == 0) {
					fileName = ActiveVocabulary.Name;
				}
				else {
					fileName = Path.GetFileName(ActiveVocabulary.FileName);
				}
				result = MessageBox.Show("Save changes to " + fileName,"MemoPump",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				if(result == DialogResult.Yes) {
					result = this.SaveVocabulary();
				}
			}
			return result;
		}
		/// <summary>
		/// Saves to the vocabulary's own file, or asks for a file when it has none; the extension
		/// picks XML for .xml and binary for any other. Returns Cancel when saving fails and the
		/// dialog's result otherwise, so a cancelled dialog also gives Cancel, but without an error
		/// message.
		/// </summary>
		private DialogResult SaveVocabulary() {
			bool Success = true;
			DialogResult result = DialogResult.OK;
			Vocabulary vocabulary = ActiveVocabulary;
			if(vocabulary.FileName.Length == 0) {
				SaveFileDialog saveFileDialog = new SaveFileDialog();

				saveFileDialog.AddExtension = true;
				saveFileDialog.DefaultExt = "mpv";
				saveFileDialog.Filter = "MemoPump Vocabulary (*.mpv)|*.mpv|XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
				saveFileDialog.FilterIndex = 1;
				if(vocabulary.Name.Length > 0) {
					saveFileDialog.FileName = vocabulary.Name;
				}
				else {
					saveFileDialog.FileName = "Vocabulary Name";
				}
				saveFileDialog.Title = "Save Vocabulary";

				result = saveFileDialog.ShowDialog();
				if(result == DialogResult.OK) {
					if(saveFileDialog.FileName.Length > 0) {

						if (Path.GetExtension(saveFileDialog.FileName).ToLower() == ".xml") {
							Success = vocabulary.SaveXml(saveFileDialog.FileName);
						}
						else {
							Success = vocabulary.SaveBinary(saveFileDialog.FileName);
						}

						if(Success) {
							// Reassigning the same object keeps the language items, because the
							// setter skips their rebuild, but refreshes the title from FileName.
							ActiveVocabulary = vocabulary;
						}
					}
					else {
						Success = false;
					}
				}
			}
			else {
				if (Path.GetExtension(vocabulary.FileName).ToLower() == ".xml") {
					Success = vocabulary.SaveXml();
				}
				else {
					Success = vocabulary.SaveBinary();
				}
			}

			if(!Success) {
				MessageBox.Show("Can't save Vocabualry " + vocabulary.FileName + "."
					,"Vocabulary Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				result = DialogResult.Cancel;
			}

			return result;
		}

		private void Save_Click(object sender, System.EventArgs e) {
			this.SaveVocabulary();
		}

		/// <summary>
		/// Always asks for a file. A cancelled dialog leaves Success true and only reassigns the
		/// active vocabulary; a failed save shows a message and returns.
		/// </summary>
		private void SaveAs_Click(object sender, EventArgs e) {
			bool Success = true;
			Vocabulary vocabulary = ActiveVocabulary;
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.AddExtension = true;
			saveFileDialog.DefaultExt = "mpv";
			saveFileDialog.Filter = "MemoPump Vocabulary (*.mpv)|*.mpv|XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
			saveFileDialog.FilterIndex = 1;
			if(vocabulary.FileName.Length > 0) {
				saveFileDialog.FileName = vocabulary.Name;
			}
			else {
				if(vocabulary.Name.Length > 0) {
					saveFileDialog.FileName = vocabulary.Name;
				}
				else {
					saveFileDialog.FileName = "Vocabulary Name";
				}
			}
			saveFileDialog.Title = "Save Vocabulary As";
			if(saveFileDialog.ShowDialog() == DialogResult.OK) {
				if(saveFileDialog.FileName.Length > 0) {

					if (Path.GetExtension(saveFileDialog.FileName).ToLower() == ".xml") {
						Success = vocabulary.SaveXml(saveFileDialog.FileName);
					}
					else {
						Success = vocabulary.SaveBinary(saveFileDialog.FileName);
					}

					if(Success) {
						ActiveVocabulary = vocabulary;					
					}
				}
				else {
					Success = false;
				}
			}
			
			if(!Success) {
				MessageBox.Show("Can't save Vocabualry " + vocabulary.FileName + "."
					,"Vocabulary Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			ActiveVocabulary = vocabulary;
		}
		#endregion		

		private void frmManager_Activated(object sender, System.EventArgs e) {
			// Unsubscribes itself at once, so this runs on the first activation only. It repeats
			// the registration prompt when registration is missing or not confirmed, and asks
			// add-ins for the vocabulary properties form when the active vocabulary has no
			// languages yet.
			this.Activated -= new EventHandler(this.frmManager_Activated);
			if(mConfig.GetSettingValue("Code",string.Empty) == string.Empty || mConfig.GetSettingValue("SerialNo",string.Empty) == string.Empty) {
				Registration_Click(null,null);
			}
			else {
				if(AddinManager.IsRegistered(mConfig.GetSettingValue("SerialNo",string.Empty),
					mConfig.GetSettingValue("Code",string.Empty))==string.Empty)
					Registration_Click(null,null);
			}
			if(ActiveVocabulary.Languages.Count==0) {
				RaiseMessage(new AddinMessage("SHOW_VOCABULARYPROPERTIES_FORM"));
			}
		}
		

		private void mNIcon_DoubleClick(Object Sender, EventArgs e) {
			// Double-click and Open Manager restore only a minimized manager; otherwise they do
			// nothing.
			if(this.WindowState == FormWindowState.Minimized) {
				this.RestoreManagerForm();
			}			
		}

		private void OpenManager_Click(Object Sender, EventArgs e) {
			if(this.WindowState == FormWindowState.Minimized) {
				this.RestoreManagerForm();
			}
		}

		/// <summary>
		/// Shows the hidden manager again and takes back every form that SHOW_AS_SINGLE_FORM turned
		/// into its own window. Each form is embedded as in AddControl, with its controls taken out
		/// and put back around the reparenting, and its add-in is told SHOW_AS_EMBEDED_FORM. A form
		/// that was visible becomes the one shown: all add-ins hide their main forms, then its own
		/// add-in shows it.
		/// </summary>
		private void RestoreManagerForm() {
			this.Visible = true;
			this.WindowState = FormWindowState.Normal;
			foreach(DictionaryEntry entry in this.sForms) {
				Form f = (Form)entry.Key;
				bool vis = f.Visible;
				IAddin addin = (IAddin)entry.Value;
				
				f.TopLevel = false;
				f.FormBorderStyle = FormBorderStyle.None; 
				f.Dock = DockStyle.Fill;
				Control[] controls = TakeControls(f);
				this.Controls.Add(f);
				f.Controls.AddRange(controls);
				f.BringToFront();
				addin.ProcessMessage(new AddinMessage("SHOW_AS_EMBEDED_FORM"));
				if(vis) {
					this.RaiseMessage(new AddinMessage("HideMainForm"));
					addin.ProcessMessage(new AddinMessage("ShowMainForm"));
				}
			}
			// Emptied only after the loop, because a Hashtable may not change while it is being
			// enumerated.
			this.sForms.Clear();
		}

		/// <summary>
		/// Takes the form's controls out while Mono makes its window anew, on going into the manager
		/// or out of it; else Mono leaves their old windows in the new one, drawn over its content.
		/// </summary>
		private static Control[] TakeControls(Form f) {
			// Copies the child controls into an array before clearing them, so the caller can add
			// them back in the same order with AddRange.
			Control[] controls = new Control[f.Controls.Count];
			f.Controls.CopyTo(controls, 0);
			f.Controls.Clear();
			return controls;
		}

		private void frmManager_Deactivate(object sender, System.EventArgs e) {
			// With tray mode on, a minimized manager is hidden, leaving only the tray icon;
			// RestoreManagerForm makes it visible again.
			if(mConfig.GetSettingValue("MinimizeToTray","No") == "Yes" && this.WindowState == FormWindowState.Minimized) {
				this.Visible = false;
			}
		}

		/// <summary>
		/// Runs each minute but acts only while minimized in testing mode. Every TestInterval
		/// ticks, 15 by default and so about every fifteen minutes, it picks an add-in that answers
		/// OK to IsSupportTestingMode and either prompts with a balloon or starts that add-in's
		/// test at once.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if(this.WindowState != FormWindowState.Minimized) {
				return;
			}
			if(this.mConfig.GetSettingValue("EnableTestingMode","No") != "Yes") {
				return;
			}
			this.timeCounter++;
			int timeToStart = Convert.ToInt32(this.mConfig.GetSettingValue("TestInterval","15"));
			if(this.timeCounter < timeToStart) {
				return;
			}
			this.timeCounter = 0;
			IAddin testAddin = null;
			switch (mConfig.GetSettingValue("SequenceLoadingTests","Random")) {
				// InOrder steps lastIndex by one, wrapping to 0 past the end, then looks for a
				// supporting add-in from there to the end and, failing that, from 0 up to just
				// before lastIndex. For example, with three add-ins and lastIndex 1, index 2 is
				// tried first, then 0 and 1.
				case "InOrder":
					if(lastIndex + 1 < AddinManager.Addins.Count) {
						lastIndex ++;
					}
					else {
						lastIndex = 0;
					}
					bool nextTestFind = false;
					for(int i = lastIndex; i < AddinManager.Addins.Count; i++) {
						AddinMessage msg = new AddinMessage("RUN_TEST_MODE","IsSupportTestingMode");
						AddinManager.Addins[i].ProcessMessage(msg);
						if(msg.Body=="OK") {
							lastIndex = i;
							nextTestFind = true;
							testAddin = AddinManager.Addins[i];
							break;
						}
					}
					if(!nextTestFind) {
						if(lastIndex > 0) {
							for(int i = 0; i < lastIndex; i++) {
								AddinMessage msg = new AddinMessage("RUN_TEST_MODE","IsSupportTestingMode");
								AddinManager.Addins[i].ProcessMessage(msg);
								if(msg.Body=="OK") {
									lastIndex = i;
									testAddin = AddinManager.Addins[i];
									break;
								}
							}
						}
					}
					break;
				// Random collects every supporting add-in and takes one of them with equal chance;
				// when none supports testing, no test is offered this time.
				case "Random":
					Addins aSet = new Addins();
					foreach(IAddin addin in AddinManager.Addins) {
						AddinMessage msg = new AddinMessage("RUN_TEST_MODE","IsSupportTestingMode");
						addin.ProcessMessage(msg);
						if(msg.Body=="OK") {
							aSet.Add(addin);
						}
					}
					if(aSet.Count > 0) {
						Random rnd = new Random();
						testAddin = aSet[rnd.Next(0,aSet.Count)];
					}
					aSet.Clear();
					break;
			}
			if(testAddin != null) {
				switch (mConfig.GetSettingValue("BeginTestingMode","ShowMessage")) {
					case "ShowMessage":
						// MessageCloseDelay is in seconds, 60 by default, which gives a balloon
						// timeout of 60000 ms. Without a tray icon, the manager window is
						// activated instead.
						int time = int.Parse(mConfig.GetSettingValue("MessageCloseDelay","60")) * 1000;
						if(this.mNIcon != null) {
							this.mNIcon.ShowBalloon("MemoPump - " + testAddin.Name,"Click here for begin training!",NotifyIconEx.NotifyInfoFlags.Info,time);
							AddinMessage msg = new AddinMessage("GET_ICON");
							testAddin.ProcessMessage(msg);
							// The balloon shows the add-in's own icon when it supplies one;
							// BalloonClick and BalloonClose put back the form's icon.
							if(msg.ObjectRef != null) {
								this.mNIcon.Icon = (Icon)msg.ObjectRef;
							}
						}
						else {
							this.Activate();
						}
						// Records the chosen add-in so that a balloon click runs its test.
						lastIndex = AddinManager.Addins.IndexOf(testAddin);
						break;
					default:
						// Any other BeginTestingMode value starts the test without asking.
						testAddin.ProcessMessage(new AddinMessage("RUN_TEST_MODE"));
						break;
				}
			}
		}
		private void mNIcon_BalloonClick(object sender, EventArgs e) {
			// Runs the test of the add-in last chosen by timer_Elapsed, first checking that the
			// index is still within the list.
			if(lastIndex >= 0 && lastIndex < AddinManager.Addins.Count) {
				AddinManager.Addins[lastIndex].ProcessMessage(new AddinMessage("RUN_TEST_MODE"));
			}
			if(this.mNIcon != null) {
				this.mNIcon.Icon = this.Icon;
			}
		}

		private void mNIcon_BalloonClose(object sender, EventArgs e) {
			mNIcon.Icon = this.Icon;
		}
	}
}
