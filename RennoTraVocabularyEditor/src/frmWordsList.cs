/*
 * Shows the active language's vocabulary cards in a list view with each word, its numbered
 * translations and its test points, and lets the user add, edit, delete and clear statistics for
 * cards through dialogs, menus, a toolbar and a context menu. The constructor builds the designer
 * controls, then the command items, then fills the list. That order matters because the commands
 * use the image lists, and filling the list enables or disables those commands. Standalone, the
 * commands sit in the form's own menu bar; embedded, they are wrapped as add-in controls and
 * placed in the host's menus and command bar. Every edit keeps lsvCards' row order matching
 * m_Cards, updates the language's own card list and refreshes the memorized count shown in the
 * host's status bar, while the host triggers reloads and dialogs through string messages handled
 * in PreProcessMessage.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoTra.Controls;
using RennoTra.VocabularyData;
using RennoTra.AddinInterface;

namespace RennoTra.VocabularyEditor
{
	/// <summary>
	/// Summary description for frmWordsList.
	/// </summary>
	public class frmWordsList : System.Windows.Forms.Form
	{
		#region direction constants definition
		/// <summary>
		/// Values of m_Direction, read from the host's "DIRECTION" parameter; they choose which
		/// cards LoadCards shows and which direction a new card gets.
		/// </summary>
		private const int DIRECTION_DIRECT		= 0;
		private const int DIRECTION_INVERSE		= 1;
		private const int DIRECTION_BOTH		= 2;
		#endregion

		/// <summary>
		/// Keyboard layout that was active when txtFindWord got focus; it is put back when the box
		/// loses focus.
		/// </summary>
		private System.Windows.Forms.InputLanguage m_DefLang = null;

		private System.ComponentModel.IContainer components;
		private RennoTra.Controls.ReBar commandBarManager;
		private RennoTra.Controls.CommandBar menuBar;
		private RennoTra.Controls.CommandBar toolBar;
		private RennoTra.Controls.CommandBarItem viewMenu;
		private RennoTra.Controls.CommandContextMenu contextMenu;
		/// <summary>
		/// Both arrays come from the host through the GET_LANGUAGE_MENU and GET_DIRECTION_MENU
		/// messages, and those same item objects are added to this form's menus.
		/// </summary>
		private RennoTra.Controls.CommandBarItem[] chkLangs;
		private RennoTra.Controls.CommandBarItem[] chkDirection;

		/// <summary>
		/// cFont draws the language side of a card and tFont the native side; LoadCards sets both
		/// before any row is built.
		/// </summary>
		private System.Drawing.Font cFont = null;
		private System.Drawing.Font tFont = null;
		/// <summary>
		/// m_PassPoints is the score at which a card counts as memorized. m_Memorized counts rows
		/// marked with state image 11, so code that rebuilds a marked row must first subtract one,
		/// because CreateListItem adds it back.
		/// </summary>
		private int m_PassPoints;
		private int m_Memorized;
		/// <summary>
		/// List font size as the designer set it; LoadCards uses it to shrink the list font back
		/// once a larger card font no longer applies.
		/// </summary>
		private float m_fSize;
		#region code to UI menu/commands
		private RennoTra.Controls.CommandBarItem propsMenu;
		/// <summary>
		/// Holds one of the DIRECTION_ constants; when no case matches, it stays at its default 0,
		/// the direct value.
		/// </summary>
		private int m_Direction;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		/// <summary>
		/// Cards the list shows, with row i being m_Cards[i]. In Both mode it is the language's
		/// Cards list itself; otherwise it is a list built by GetCards for one direction, so
		/// changes must then also be made to the language's list. It is null when no language is
		/// active.
		/// </summary>
		private RennoTra.VocabularyData.Cards m_Cards	=	null;

		/// <summary>Addin Configuration.</summary>
		private Configuration				m_Config;
		/// <summary>Parent Interface.</summary>
		private	IAddinCommunicate			m_Inst;
		/// <summary>Addin Interface.</summary>
		private	IAddin						m_Addin;
		private RennoTra.Controls.CommandBarItem fastgoCheckbox;
		private RennoTra.Controls.CommandBarItem veditorCheckbox;

		/// <summary>
		/// True when the editor is hosted inside the main window; then no menu bar of its own is
		/// built and the commands go into the host's menus.
		/// </summary>
		private bool	isEmbeded = false;
		private System.Windows.Forms.TextBox txtFindWord;
		private System.Windows.Forms.ImageList imgListSmall;
		private System.Windows.Forms.ImageList imgListMidl;
		private System.Windows.Forms.ListView lsvCards;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private RennoTra.Controls.CommandBarItem addMenu;
		private RennoTra.Controls.CommandBarItem updateMenu;
		private RennoTra.Controls.CommandBarItem deleteMenu;
		private RennoTra.Controls.CommandBarItem portionMenu;
		private RennoTra.Controls.CommandBarItem clearstatMenu;
		private RennoTra.Controls.CommandBarItem addButton;
		private RennoTra.Controls.CommandBarItem updateButton;
		private RennoTra.Controls.CommandBarItem deleteButton;
		private RennoTra.Controls.CommandBarItem portionButton;

		#endregion


		#region constructor/destructor
		/// <summary>
		/// toEmbed chooses between the form's own menu bar and the host's menus; the host and
		/// add-in instances are read from AddinManager before anything else.
		/// </summary>
		public frmWordsList(bool toEmbed)
		{
			isEmbeded = toEmbed;

			// Create an interface to main app.
			m_Inst = AddinManager.MainInstance;
			m_Addin = AddinManager.AddinInstance;
			m_Config	=	m_Inst.Config;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs after InitializeComponent because it reads imgListSmall, imgListMidl,
			// txtFindWord and lsvCards, and before LoadCards, which enables and disables the items
			// it creates.
			InitializeCommandBar();

			// items sizes default corrections
			m_fSize = this.lsvCards.Font.Size;

			// Load size / pos for Control from Config.
			if (isEmbeded != true)
				m_Inst.LoadControlState(m_Addin, this);
			// The list's saved state is loaded in both modes; the form's own size and position
			// only apply when standalone.
			m_Inst.LoadControlState(m_Addin, this.lsvCards);

			// First time while initializing program.
			UpdateLanguagesMenu();

			// Depends on m_Direction, which InitializeCommandBar has just read from the host.
			LoadCards();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// Initializes command bar , menu items 
		/// and images list where icons are stored
		/// </summary>
		private void InitializeCommandBar()
		{
			// adjusting toolbar commands
			this.commandBarManager	=	new ReBar();
			// Each command item is built once. Menu items go into the form's menus or the host's
			// menus and also into the context menu, while the toolbar buttons are separate objects
			// sharing the same handlers and shortcut keys.
			this.menuBar			=	new CommandBar(CommandBarStyle.Menu);
			this.toolBar			=	new CommandBar(CommandBarStyle.ToolBar);
			
			#region code to UI menu/commands
			this.propsMenu			=	new CommandBarItem(this.imgListSmall.Images[3], "Vocabulary &Properties...", new EventHandler(Properties_Click));
			// Only placed in a menu when the form is standalone.
			CommandBarItem exitMenu =	new CommandBarItem("E&xit", new EventHandler(Exit_Click));

			if(isEmbeded != true) {
				toolBar.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				CommandBarItem fileMenu = new CommandBarItem("&File");
				
				this.menuBar.Items.Add(fileMenu);

				fileMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				fileMenu.Items.Add(this.propsMenu);
				fileMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				fileMenu.Items.Add(exitMenu);
			}
			else {
				// Each item is first added to the add-in's Controls list, and the index that Add
				// returns is used to hand the stored control to the host. The separator is
				// inserted second, at the same position 4 as the properties item.
				int index;
				AddinControl ctrl;

				// appends controls to add-in controls list and
				// show them in embeded place.
				ctrl = new AddinControl(AddinControlPlace.MainMenu_File, AddinControlStyle.MenuItem, this.propsMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(4, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_File, AddinControlStyle.MenuSeparator, new CommandBarItem(CommandBarItemStyle.Separator));
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(4, m_Addin.Controls[index]);
			}

			// Menu items take their image from imgListSmall and the toolbar buttons theirs from
			// imgListMidl, at the same indexes; both sets call the same handlers.
			this.addMenu			=	new CommandBarItem(this.imgListSmall.Images[4], "&Add Card", new EventHandler(AddCard_Click), Keys.Insert);
			this.updateMenu			=	new CommandBarItem(this.imgListSmall.Images[5], "&Edit Card", new EventHandler(EditCard_Click), Keys.Enter);
			this.deleteMenu			=	new CommandBarItem(this.imgListSmall.Images[6], "&Delete Card", new EventHandler(DeleteCard_Click), Keys.Delete);
			this.portionMenu		=	new CommandBarItem(this.imgListSmall.Images[10], "&Create Portion", new EventHandler(CreatePortion_Click));
			this.clearstatMenu		=	new CommandBarItem(this.imgListSmall.Images[12], "Clear &Statistics", new EventHandler(ClearStatistics_Click));
			#endregion
			
			#region code to UI toolbar
			this.addButton			=	new CommandBarItem(this.imgListMidl.Images[4], "Add Card", new EventHandler(AddCard_Click), Keys.Insert);
			this.updateButton		=	new CommandBarItem(this.imgListMidl.Images[5], "Edit Card", new EventHandler(EditCard_Click), Keys.Enter);
			this.deleteButton		=	new CommandBarItem(this.imgListMidl.Images[6], "Delete Card", new EventHandler(DeleteCard_Click), Keys.Delete);
			this.portionButton		=	new CommandBarItem(this.imgListMidl.Images[10], "&Create Portion", new EventHandler(CreatePortion_Click));

			this.toolBar.Items.Add(this.addButton);
			this.toolBar.Items.Add(this.updateButton);
			this.toolBar.Items.Add(this.deleteButton);
			this.toolBar.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.toolBar.Items.Add(this.portionButton);
			#endregion
			
			#region code to UI menu/commands
			if(isEmbeded != true) {
				CommandBarItem editMenu	=	new CommandBarItem("&Edit");
				this.menuBar.Items.Add(editMenu);

				editMenu.Items.Add(this.addMenu);
				editMenu.Items.Add(this.updateMenu);
				editMenu.Items.Add(this.deleteMenu);
				editMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				editMenu.Items.Add(this.clearstatMenu);
				editMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				editMenu.Items.Add(this.portionMenu);
			}
			else {
				// Every entry goes in at position 0 of the host's Edit menu, so they are added in
				// reverse order. Repeated insertion at the front leaves add, edit, delete,
				// separator, clear statistics, separator, portion, which is the same order as the
				// standalone Edit menu.
				int index;
				AddinControl ctrl;

				// appends controls to add-in controls list and
				// show them in embeded place.
				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuItem, this.portionMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuSeparator, new CommandBarItem(CommandBarItemStyle.Separator));
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuItem, this.clearstatMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuSeparator, new CommandBarItem(CommandBarItemStyle.Separator));
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuItem, this.deleteMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuItem, this.updateMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_Edit, AddinControlStyle.MenuItem, this.addMenu);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(0, m_Addin.Controls[index]);
			}
			#endregion

			#region code to UI Context Menu commands
			// Context Menu here!
			this.contextMenu = new CommandContextMenu();
			// The context menu shares addMenu, updateMenu, deleteMenu and clearstatMenu. Code that
			// enables or disables them therefore also sets the item that
			// contextMenu.DependentMenuBarItem returns for each.
			this.contextMenu.Items.Add(addMenu);
			this.contextMenu.Items.Add(updateMenu);
			this.contextMenu.Items.Add(deleteMenu);
			this.contextMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			this.contextMenu.Items.Add(clearstatMenu);
			this.lsvCards.ContextMenu	=	this.contextMenu;

			#endregion
			
			#region code to UI View menu/commands
			CommandBarItem toolbarMenu	=	new CommandBarItem("Toolbar");
			
			veditorCheckbox = new CommandBarItem("Vocabulary Editor");
			veditorCheckbox.Click += new EventHandler(veditorCheckbox_Click);
			// A missing setting defaults to "Yes"; any stored value other than "Yes" counts as
			// unchecked.
			if(m_Config.GetSettingValue(m_Addin, "ToolbarVisible", "Yes") == "Yes")
				veditorCheckbox.Checked	=	true;
			else
				veditorCheckbox.Checked	=	false;

			fastgoCheckbox = new CommandBarItem("FastGo");
			// Hidden until the form is shown; OnVisibleChanged shows and hides it along with the
			// form.
			fastgoCheckbox.Visible	=	false;
			fastgoCheckbox.Click += new EventHandler(fastgoCheckbox_Click);
			if(m_Config.GetSettingValue(m_Addin, "FastGoVisible", "Yes") == "Yes") {
				fastgoCheckbox.Checked	=	true;
				this.txtFindWord.Visible		=	true;
			}
			else {
				fastgoCheckbox.Checked	=	false;
				this.txtFindWord.Visible		=	false;
			}

			CommandBarItem statusMenu	=	new CommandBarItem("Statusbar");

			// The host fills ObjectRef with its direction check items, and the cast expects a
			// CommandBarItem array.
			AddinMessage aMsg		=	new AddinMessage("GET_DIRECTION_MENU");
			m_Inst.RaiseMessage(aMsg);
			chkDirection			=	(CommandBarItem[])aMsg.ObjectRef;

			// get last translation direction.
			switch((string)m_Inst.GetParameter("DIRECTION", "Both")) {
				case "Direct":
					m_Direction = DIRECTION_DIRECT;
					break;
				case "Inverse":
					m_Direction = DIRECTION_INVERSE;
					break;
				case "Both":
					m_Direction = DIRECTION_BOTH;
					break;
			}

			// Direction items follow a separator in the context menu, and UpdateLanguagesMenu
			// appends the language items after them.
			contextMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			for(int j=0; j<chkDirection.Length; j++)
				contextMenu.Items.Add(chkDirection[j]);
			#endregion

			if(isEmbeded != true) {
				this.viewMenu	=	new CommandBarItem("&View");
				this.menuBar.Items.Add(this.viewMenu);

				this.viewMenu.Items.Add(toolbarMenu);
				this.viewMenu.Items.Add(this.fastgoCheckbox);
				this.viewMenu.Items.Add(statusMenu);
				this.viewMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				for(int j=0; j<chkDirection.Length; j++)
					this.viewMenu.Items.Add(chkDirection[j]);

				#region code to UI HELP
				CommandBarItem helpMenu = new CommandBarItem("&Help");
				this.menuBar.Items.Add(helpMenu);

				helpMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				
				CommandBarItem aboutMenu = new CommandBarItem("&About");
				helpMenu.Items.Add(aboutMenu);
				#endregion

				// The toolbar band is added whether or not it is shown; the Vocabulary Editor
				// check item sets its visibility.
				this.commandBarManager.Bands.Add(this.menuBar);
				if(veditorCheckbox.Checked == true)
					toolBar.Visible			=	true;
				else
					toolBar.Visible			=	false;

				this.commandBarManager.Bands.Add(toolBar);
				
				
				// adding form controlls
				this.Controls.Add(this.commandBarManager);
			}
			else {
				// Embedded, the toolbar check item goes into the host's Toolbars menu, FastGo goes
				// to position 1 of the host's View menu, and the toolbar becomes a band of the
				// host's command bar manager.
				int index;
				AddinControl ctrl;

				// adding controls
				ctrl = new AddinControl(AddinControlPlace.MainMenu_Toolbars, AddinControlStyle.CheckBoxMenuItem, this.veditorCheckbox);
				index = this.m_Addin.Controls.Add(ctrl);
				this.m_Inst.AddControl(m_Addin.Controls[index]);

				ctrl = new AddinControl(AddinControlPlace.MainMenu_View, AddinControlStyle.CheckBoxMenuItem, this.fastgoCheckbox);
				index = this.m_Addin.Controls.Add(ctrl);
				m_Inst.InsertControl(1, m_Addin.Controls[index]);

				if(veditorCheckbox.Checked == true)
					toolBar.Visible			=	true;
				else
					toolBar.Visible			=	false;


				ctrl = new AddinControl(AddinControlPlace.CommandBarManagerBand, AddinControlStyle.CommandBarControl, this.toolBar);
				index = this.m_Addin.Controls.Add(ctrl);
				this.m_Inst.AddControl(m_Addin.Controls[index]);
			}
		}

		/// <summary>
		/// Close raises OnClosing, which saves the form's position when standalone.
		/// </summary>
		private void Exit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Also called with null arguments from PreProcessMessage. After OK, the host is told the
		/// vocabulary changed and the language items are fetched again.
		/// </summary>
		private void Properties_Click(object sender, EventArgs e)
		{
			using(System.Windows.Forms.Form frmProps	=	new frmProperties()) {
				frmProps.ShowDialog();
				if(frmProps.DialogResult == DialogResult.OK) {
					m_Inst.RaiseMessage(new AddinMessage("VOCABULARY_CHANGED"));

					// apply changes to languages menu.
					UpdateLanguagesMenu();
				}
			}
		}

		/// <summary>
		/// A new card's direction follows m_Direction, with Both giving a direct card. If the
		/// dialog is cancelled, nothing is added.
		/// </summary>
		private void AddCard_Click(object sender, EventArgs e)
		{
			RennoTra.VocabularyData.Cards list = m_Inst.ActiveLanguage.Cards;
			RennoTra.VocabularyData.Card card = null;

			switch(m_Direction) {
				case DIRECTION_DIRECT:
					card = new RennoTra.VocabularyData.Card(TranslationDirections.Direct);
					break;
				case DIRECTION_INVERSE:
					card = new RennoTra.VocabularyData.Card(TranslationDirections.Inverse);
					break;
				case DIRECTION_BOTH:
					card = new RennoTra.VocabularyData.Card(TranslationDirections.Direct);
					break;
			}
			Form frmEdit	=	new frmCard(card);
			frmEdit.Text	=	"Add new Card";
			if(frmEdit.ShowDialog() == DialogResult.OK) {
				// The position that m_Cards.Add reports is used as the row index, which keeps row
				// i matching m_Cards[i].
				int index = m_Cards.Add(card);
				// In Both mode m_Cards is the language's own list, so the Add above already stored
				// the card there; otherwise the language's list needs an Add of its own.
				if(m_Direction != DIRECTION_BOTH) {
					list.Add(card);
					lsvCards.Items.Insert(index, CreateListItem(card));
				}
				else {
					// In Both mode the list also holds cards for the translations of other cards,
					// so adding one card can change more than one row. The whole list is rebuilt
					// rather than one row inserted, and its memorized cards counted again.
					lsvCards.BeginUpdate();
					lsvCards.Items.Clear();
					m_Memorized	=	0;
					
					foreach(RennoTra.VocabularyData.Card item in m_Cards)
						lsvCards.Items.Add(CreateListItem(item));
					
					lsvCards.EndUpdate();
				}

				// update status bar information.
				lsvCards.Items[index].Focused	=	true;
				lsvCards.Items[index].Selected	=	true;
				lsvCards.EnsureVisible(index);
				this.lsvCards.Focus();
				m_Inst.StatusBar.Panels[2].Text	=	"Cards: " + m_Cards.Count;

				// Edit commands are enabled here only while the form is visible; when it is shown,
				// OnVisibleChanged enables them.
				if(lsvCards.Items.Count > 0 && this.Visible) {
					this.updateMenu.Enabled		=	true;
					this.deleteMenu.Enabled		=	true;
					this.clearstatMenu.Enabled		=	true;
					this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	true;

					this.updateButton.Enabled	= true;
					this.deleteButton.Enabled	= true;
				}
				m_Inst.ActiveVocabulary.Modified = true;
			}
			frmEdit.Dispose();
		}

		/// <summary>
		/// The score is the bonus sum minus the penalty sum over the card's "Testing" statistics;
		/// for example, 20 bonus and 5 penalty give 15. With no statistics the method returns
		/// -10001, which CreateListItem shows as an empty Points cell.
		/// </summary>
		private int GetCardScores(RennoTra.VocabularyData.Card card)
		{
			// Get statistics for the card
			RennoTra.VocabularyData.StatItems stat = m_Inst.LogStatistics[m_Inst.ActiveLanguage, card];
			if (stat != null)
				return stat.Sum("Testing", "Bonus") - stat.Sum("Testing", "Penalty");
			else
				return -10001;
		}

		/// <summary>
		/// Builds a three-cell row. When the score reaches m_PassPoints, it marks the row with
		/// state image 11 and raises m_Memorized, so any caller replacing a marked row must lower
		/// the count first.
		/// </summary>
		private ListViewItem CreateListItem(RennoTra.VocabularyData.Card card)
		{
			string[] str = new string[3];

			// store word
			str[0] = card.Word;

			// store translations
			for (int n=0; n<card.Translations.Count; n++)
				str[1] += (System.Convert.ToString(n+1) + ") " + card.Translations[n].Text + "; ");
			// Translations are numbered and joined, and the final "; " is cut off, so "cat" and
			// "kitten" become "1) cat; 2) kitten". With no translations the cell stays null.
			if (card.Translations.Count > 0)
				str[1] = str[1].Remove(str[1].Length-2, 2);
			
			// Get scores
			int iScore = GetCardScores(card);
			if (iScore != -10001)
				str[2] = iScore.ToString();
				
			ListViewItem item	=	new ListViewItem(str);
			
			// if card memorized, mark it in list view
			if(iScore >= m_PassPoints && item.StateImageIndex != 11)
			{
				// The state image list is attached only when the first marked row appears;
				// LoadCards and ClearStatistics_Click detach it again.
				lsvCards.StateImageList	=	this.imgListSmall;
				item.StateImageIndex	=	11;
				m_Memorized++;
			}
			
			// Needed so the per-cell fonts set below take effect instead of the row's own style.
			item.UseItemStyleForSubItems = false;
			
			// For a direct card, the word uses the language font and the translations use the
			// native font; for other cards the two fonts swap.
			if(card.Direction == TranslationDirections.Direct) {
				item.SubItems[0].Font	=	this.cFont;
				item.SubItems[1].Font	=	this.tFont;
			}
			else {
				item.SubItems[0].Font	=	this.tFont;
				item.SubItems[1].Font	=	this.cFont;
			}

			return item;
		}
		
		/// <summary>
		/// Edits a clone of the focused card, so a cancelled dialog leaves m_Cards untouched. It
		/// also runs on a double-click in the list and on Enter in txtFindWord.
		/// </summary>
		private void EditCard_Click(object sender, EventArgs e)
		{
	 		// if no items, return!
			if(lsvCards.FocusedItem == null)
				return;
			
			int index = lsvCards.FocusedItem.Index;

			RennoTra.VocabularyData.Cards list = m_Inst.ActiveLanguage.Cards;
			RennoTra.VocabularyData.Card Vcard = (RennoTra.VocabularyData.Card) m_Cards[index].Clone();

			Form frmEdit = new frmCard(Vcard);
			frmEdit.Text = "Edit existing Card";
			if(frmEdit.ShowDialog() == DialogResult.OK)
			{
				// Only a real change marks the vocabulary as modified, but the lists below are
				// updated either way.
				if (m_Cards[index].Equals(Vcard) == false)
					m_Inst.ActiveVocabulary.Modified	= true;
				
				// The language's list holds both directions, so the card has a place of its own
				// there. It is updated first, while the card still holds its old words for the
				// mirrors to be found by.
				if(m_Direction != DIRECTION_BOTH)
					list.Update(list.GetCard(m_Cards[index]), Vcard);

				// Update returns the card's new position, which can differ from index when the
				// edit moves the card within m_Cards; that is why the row is removed and then
				// inserted at newIndex.
				int newIndex = m_Cards.Update(index, Vcard);

				if(m_Direction != DIRECTION_BOTH) {
					// CreateListItem counts this card again if it is still memorized.
					if(lsvCards.Items[index].StateImageIndex == 11)
						m_Memorized--;
					lsvCards.Items.RemoveAt(index);
					lsvCards.Items.Insert(newIndex, CreateListItem(Vcard));
				}
				else {
					// As in AddCard_Click, other rows may change too, so every row is rebuilt and
					// the memorized count starts again from zero.
					lsvCards.BeginUpdate();
					lsvCards.Items.Clear();
					m_Memorized	=	0;
					
					// create new list
					foreach(RennoTra.VocabularyData.Card item in m_Cards)
						lsvCards.Items.Add(CreateListItem(item));
					lsvCards.EndUpdate();
				}

				lsvCards.Items[newIndex].Selected	=	true;
				lsvCards.Items[newIndex].Focused	=	true;
				lsvCards.EnsureVisible(newIndex);
				
				// update status bar.
				m_Inst.StatusBar.Panels[2].Text = "Cards: " + m_Cards.Count;
				m_Inst.StatusBar.Panels[3].Text = "Memorized: " + m_Memorized;

			}
			frmEdit.Dispose();
		}

		/// <summary>
		/// Updates copies of cards in cardslist. Used as external
		/// method for synchronizing with quiz card real-time statistics changes
		/// </summary>
		public void UpdateCardsInfo(RennoTra.VocabularyData.Cards cards)
		{
			// Called with cards whose statistics changed. m_Cards is null when no language is
			// active, and then there is nothing to refresh.
			if(m_Cards == null)
				return;

			// Each given card's row is rebuilt from m_Cards, so its points and mark follow the new
			// statistics; a card that is not found is skipped.
			foreach(RennoTra.VocabularyData.Card card in cards) {
				int index = m_Cards.GetCard(card);
				if(index >= 0) {
					// A memorized row is counted again when it is made anew.
					if(lsvCards.Items[index].StateImageIndex == 11)
						m_Memorized--;
					lsvCards.Items[index] = CreateListItem(m_Cards[index]);
				}

				// update computed card
				foreach(RennoTra.VocabularyData.Translation t in card.Translations) {
					// Each translation names a card of the opposite direction with that text, and
					// that card's row is refreshed too when it is found.
					if(card.Direction == TranslationDirections.Direct)
						index = m_Cards.GetCard(new RennoTra.VocabularyData.Card(TranslationDirections.Inverse, t.Text));
					else
						index = m_Cards.GetCard(new RennoTra.VocabularyData.Card(TranslationDirections.Direct, t.Text));

					if(index >= 0) {
						if(lsvCards.Items[index].StateImageIndex == 11)
							m_Memorized--;
						lsvCards.Items[index] = CreateListItem(m_Cards[index]);
					}
				}
			}
            // Status bar panel 3 holds the memorized count, panel 2 the card count and panel 1 the
            // language name.
            this.m_Inst.StatusBar.Panels[3].Text = "Memorized: " + m_Memorized;
		}

		/// <summary>
		/// Needs a focused row. lsvCards_SelectedIndexChanged keeps that row selected, which the
		/// SelectedItems[0] read below relies on, and the confirmation box defaults to No.
		/// </summary>
		private void DeleteCard_Click(object sender, EventArgs e)
		{
			// if no items, return!
			if(lsvCards.FocusedItem == null)
				return;

			if(MessageBox.Show("Are you sure you want to delete Card?", "Confirm Action",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				RennoTra.VocabularyData.Cards list = m_Inst.ActiveLanguage.Cards;
				RennoTra.VocabularyData.Card card = m_Cards[lsvCards.FocusedItem.Index];
				ArrayList  aTranslations = new ArrayList();
				// Mirror cards have the opposite direction to the deleted card.
				TranslationDirections direction	=	TranslationDirections.Inverse;

				if(card.Direction == TranslationDirections.Inverse)
					direction	=	TranslationDirections.Direct;

				// store similar translations in array 
				foreach(RennoTra.VocabularyData.Translation t in card.Translations) {
					// Only a row that is that card exactly; in a one-direction list there is none.
					int index = m_Cards.GetCard(new RennoTra.VocabularyData.Card(direction, t.Text));
					if(index >= 0)
						aTranslations.Add(lsvCards.Items[index]);
				}
				
				// The memorized count is lowered by the card's score rather than by its row mark;
				// both follow the same m_PassPoints test used in CreateListItem.
				m_Cards.Remove(card);
				if(GetCardScores(card) >= m_PassPoints)
					m_Memorized--;

				if(m_Direction != DIRECTION_BOTH) {
					// In Both mode m_Cards is the language's list, so the Remove above was enough.
					list.Remove(card);
				}

				int listIndex		=	lsvCards.SelectedItems[0].Index;
				lsvCards.Items.Remove(lsvCards.SelectedItems[0]);

				// must delete similar translations
				for(int j=0; j<aTranslations.Count; j++) {
					RennoTra.VocabularyData.Card accompCard = new RennoTra.VocabularyData.Card(direction, ((ListViewItem)aTranslations[j]).SubItems[0].Text);
					if(m_Cards.GetCard(accompCard) < 0) {
						lsvCards.Items.Remove((ListViewItem)aTranslations[j]);
						if(GetCardScores(accompCard) >= m_PassPoints)
							m_Memorized--;
					}
				}

				// select another current item
				if(listIndex < lsvCards.Items.Count) {
					lsvCards.Items[listIndex].Selected	=	true;
					lsvCards.Items[listIndex].Focused	=	true;
				}
				else
				if(lsvCards.Items.Count > 0) {
					lsvCards.Items[lsvCards.Items.Count-1].Selected = true;
					lsvCards.Items[lsvCards.Items.Count-1].Focused = true;
				}
		
				// update status bar information.
				m_Inst.StatusBar.Panels[2].Text	=	"Cards: " + m_Cards.Count;
				m_Inst.StatusBar.Panels[3].Text = "Memorized: " + m_Memorized;

				// With no rows left, the commands that need a card are turned off, while Add stays
				// enabled.
				if(lsvCards.Items.Count == 0) {
					this.updateMenu.Enabled		=	false;
					this.deleteMenu.Enabled		=	false;
					this.clearstatMenu.Enabled		=	false;
					this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	false;
					this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	false;
					this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	false;
					this.updateButton.Enabled	= false;
					this.deleteButton.Enabled	= false;
				}
				m_Inst.ActiveVocabulary.Modified = true;
			}
		}

		/// <summary>
		/// Designer layout: the list fills the form, and the FastGo text box is docked below it. A
		/// double-click in the list opens the card editor, and the two image lists loaded here
		/// supply every command icon.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmWordsList));
			this.imgListSmall = new System.Windows.Forms.ImageList(this.components);
			this.lsvCards = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.txtFindWord = new System.Windows.Forms.TextBox();
			this.imgListMidl = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imgListSmall
			// 
			this.imgListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imgListSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imgListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListSmall.ImageStream")));
			this.imgListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lsvCards
			// 
			this.lsvCards.AllowColumnReorder = true;
			this.lsvCards.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																							 this.columnHeader1,
																																							 this.columnHeader2,
																																							 this.columnHeader3});
			this.lsvCards.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lsvCards.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lsvCards.FullRowSelect = true;
			this.lsvCards.HideSelection = false;
			this.lsvCards.Location = new System.Drawing.Point(0, 0);
			this.lsvCards.MultiSelect = false;
			this.lsvCards.Name = "lsvCards";
			this.lsvCards.Size = new System.Drawing.Size(264, 346);
			this.lsvCards.TabIndex = 0;
			this.lsvCards.View = System.Windows.Forms.View.Details;
			this.lsvCards.DoubleClick += new System.EventHandler(this.EditCard_Click);
			this.lsvCards.SelectedIndexChanged += new System.EventHandler(this.lsvCards_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Words";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Translations";
			this.columnHeader2.Width = 200;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Points";
			// 
			// txtFindWord
			// 
			this.txtFindWord.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.txtFindWord.Location = new System.Drawing.Point(0, 346);
			this.txtFindWord.Name = "txtFindWord";
			this.txtFindWord.Size = new System.Drawing.Size(264, 20);
			this.txtFindWord.TabIndex = 1;
			this.txtFindWord.Text = "";
			this.txtFindWord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFindWord_KeyPress);
			this.txtFindWord.TextChanged += new System.EventHandler(this.txtFindWord_TextChanged);
			this.txtFindWord.Leave += new System.EventHandler(this.txtFindWord_Leave);
			this.txtFindWord.Enter += new System.EventHandler(this.txtFindWord_Enter);
			// 
			// imgListMidl
			// 
			this.imgListMidl.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imgListMidl.ImageSize = new System.Drawing.Size(24, 24);
			this.imgListMidl.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListMidl.ImageStream")));
			this.imgListMidl.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// frmWordsList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(264, 366);
			this.Controls.Add(this.lsvCards);
			this.Controls.Add(this.txtFindWord);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmWordsList";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Vocabulary Editor";
			this.ResumeLayout(false);
		
		}
		
		/// <summary>
		/// Update languages menu for view and context menus
		/// </summary>
		private void UpdateLanguagesMenu()
		{
			// check if menu already created
			if(this.chkLangs	!=	null) {
				// checking if adding
				for(int j=0; j<this.chkLangs.Length; j++)
					this.contextMenu.Items.Remove(this.chkLangs[j]);
				// viewMenu exists only when standalone, so it is cleaned up only then.
				if(isEmbeded != true) {
					for(int j=0; j<this.chkLangs.Length; j++)
						this.viewMenu.Items.Remove(this.chkLangs[j]);
				}
			}

			// Items from the previous call are removed above before the host's new array replaces
			// chkLangs, so that calls made on each language change do not add duplicate items.
			AddinMessage aMsg	=	new AddinMessage("GET_LANGUAGE_MENU");
			m_Inst.RaiseMessage(aMsg);
			chkLangs			=	(CommandBarItem[])aMsg.ObjectRef;

			// create menu
			if(this.chkLangs != null && isEmbeded != true) {
				// Standalone, the language items follow a separator at the end of the View menu.
				this.viewMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				for(int j=0; j<this.chkLangs.Length; j++)
					this.viewMenu.Items.Add(this.chkLangs[j]);
			}
			if(this.chkLangs != null)
				for(int j=0; j<this.chkLangs.Length; j++)
					this.contextMenu.Items.Add(this.chkLangs[j]);
			// Assigning Items to itself runs the Items setter again after the changes above.
			this.contextMenu.Items = this.contextMenu.Items;
		}

		/// <summary>
		/// Load cards from selected language and
		/// show listview
		/// </summary>
		private void LoadCards()
		{
			// Rows and the state image list are dropped first; CreateListItem reattaches the image
			// list when the first memorized row appears.
			lsvCards.Items.Clear();
			lsvCards.StateImageList	=	null;

			// A global setting, unlike the others, which are read with m_Addin; the default pass
			// mark is 18 points.
			this.m_PassPoints = Convert.ToInt32(this.m_Config.GetSettingValue("PassingPoints", "18"));
			m_Memorized			=  0;
			if(m_Inst.ActiveLanguage != null) {
				RennoTra.VocabularyData.Language	lang	=	m_Inst.ActiveLanguage;
				StatusBar statusBar = m_Inst.StatusBar;

				// update cards fonts
				cFont	=	m_Inst.ActiveLanguage.Font;
				tFont	=	m_Inst.ActiveVocabulary.NativeLanguage.Font;

				// if per-language fonts defined, select they
				if(m_Config.GetSettingValue(m_Addin, "UseVocabularyFonts", "Yes") == "No") {
					// Cards-font
					try {
						// When "UseVocabularyFonts" is "No", the fonts come from the add-in's
						// settings, each part falling back to the vocabulary font's own value; if
						// building a font fails, the vocabulary font is kept.
						cFont		=	new Font(m_Config.GetSettingValue(m_Addin, "CardsFontFamily", cFont.Name),
											Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "CardsFontSize", cFont.Size.ToString())),
											(System.Drawing.FontStyle)Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "CardsFontStyle", ((int)cFont.Style).ToString())));
					}
					catch {}

					// Translations-font
					try {
						tFont		=	new Font(m_Config.GetSettingValue(m_Addin, "TranslationsFontFamily", tFont.Name),
											Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "TranslationsFontSize", tFont.Size.ToString())),
											(System.Drawing.FontStyle)Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "TranslationsFontStyle", ((int)tFont.Style).ToString())));
					}
					catch {}
				}


				// In Both mode m_Cards becomes the language's own list, otherwise a per-direction
				// list, which is why the editing code writes to the language list only outside
				// Both mode. Panel 1 names the language and, when filtered, the direction.
				switch(m_Direction) {
					case DIRECTION_DIRECT:
						m_Cards		=	lang.Cards.GetCards(TranslationDirections.Direct);
						statusBar.Panels[1].Text = lang.Name + "-Direct";
						break;
					case DIRECTION_INVERSE:
						m_Cards		=	lang.Cards.GetCards(TranslationDirections.Inverse);
						statusBar.Panels[1].Text = lang.Name + "-Inverse";
						break;
					case DIRECTION_BOTH:
						m_Cards		=	lang.Cards;
						statusBar.Panels[1].Text = lang.Name;
						break;
				}
				statusBar.Panels[2].Text	=	"Cards: " + m_Cards.Count;
				lsvCards.BeginUpdate();
				// The taller of the two card fonts sets the list font size if it is taller than
				// the current list font; otherwise the size returns to m_fSize. For example, a 14
				// pt language font over the 9.75 pt default gives the list 14 pt in its own font
				// family.
				Font fontCP	=	this.tFont;
				if(cFont.Height > tFont.Height)
					fontCP	=	cFont;

				// update listview font size.
				if(fontCP.Height > lsvCards.Font.Height)
					this.lsvCards.Font	=	new System.Drawing.Font(lsvCards.Font.FontFamily,fontCP.Size);
				else
					this.lsvCards.Font	=	new Font(lsvCards.Font.FontFamily,m_fSize);

				foreach(RennoTra.VocabularyData.Card item in m_Cards)
					lsvCards.Items.Add(CreateListItem(item));
				if(lsvCards.Items.Count > 0) {
					lsvCards.Items[0].Selected	=	true;
					lsvCards.Items[0].Focused	=	true;
				}
				lsvCards.EndUpdate();

				statusBar.Panels[3].Text	=	"Memorized: " + m_Memorized;
				this.portionMenu.Enabled	=	true;
				this.portionButton.Enabled	=	true;
				
				// other application commands
				this.addMenu.Enabled	=	true;
				this.addButton.Enabled	=	true;
				this.contextMenu.DependentMenuBarItem(addMenu).Enabled	=	true;
				// Edit, delete and clear-statistics commands need the form to be visible as well
				// as cards to be present.
				if(m_Cards.Count > 0 && this.Visible) {
					lsvCards.Items[0].Focused	=	true;
					lsvCards.Items[0].Selected	=	true;
					this.updateMenu.Enabled	=	true;
					this.deleteMenu.Enabled	=	true;
					this.clearstatMenu.Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	true;
					this.updateButton.Enabled	= true;
					this.deleteButton.Enabled	= true;
				}
				else {
					this.updateMenu.Enabled		=	false;
					this.deleteMenu.Enabled		=	false;
					this.clearstatMenu.Enabled		=	false;
					this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	false;
					this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	false;
					this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	false;
					this.updateButton.Enabled	= false;
					this.deleteButton.Enabled	= false;
				}
			}
			else {
				// With no active language there is nothing to show, and every card command, Add
				// and Create Portion included, is turned off.
				m_Cards	=	null;
				StatusBar statusBar = m_Inst.StatusBar;

				statusBar.Panels[1].Text	=	"Unavailable";
				statusBar.Panels[2].Text	=	"Cards: 0";
				statusBar.Panels[3].Text	=	"Memorized: 0";

				this.addMenu.Enabled	=	false;
				this.updateMenu.Enabled		=	false;
				this.deleteMenu.Enabled		=	false;
				this.clearstatMenu.Enabled		=	false;
				this.contextMenu.DependentMenuBarItem(addMenu).Enabled	=	false;
				this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	false;
				this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	false;
				this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	false;
				this.addButton.Enabled	=	false;
				this.updateButton.Enabled	= false;
				this.deleteButton.Enabled	= false;
				this.portionMenu.Enabled	=	false;
				this.portionButton.Enabled	=	false;
			}
		}

		/// <summary>
		/// FastGo search: selects the row at the index m_Cards.GetCard returns for the typed text,
		/// and selects the last row when that index is negative or past the end.
		/// </summary>
		private void txtFindWord_TextChanged(object sender, EventArgs e)
		{
			if(this.m_Cards != null) {
				if(this.lsvCards.FocusedItem != null)
					this.lsvCards.FocusedItem.Focused	=	false;
				int index = this.m_Cards.GetCard(txtFindWord.Text);
				if(index < lsvCards.Items.Count && index >= 0) {
					lsvCards.Items[index].Selected	=	true;
					lsvCards.Items[index].Focused	=	true;
					this.lsvCards.EnsureVisible(index);
				}
				else if(this.lsvCards.Items.Count > 0) {
					this.lsvCards.Items[this.lsvCards.Items.Count-1].Selected	=	true;
					this.lsvCards.Items[this.lsvCards.Items.Count-1].Focused	=	true;
					this.lsvCards.EnsureVisible(this.lsvCards.Items.Count-1);
				}
			}
		}

		private void txtFindWord_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// editing card by enter hit in txtFind control
			if(e.KeyChar == '\r') {
				// Enter in the search box edits the card the search has just focused, then moves
				// focus to the list.
				this.EditCard_Click(null, null);
				this.lsvCards.Focus();
			}
		}

		private void txtFindWord_Enter(object sender, EventArgs e)
		{
			// change keyboard layout
			m_DefLang	=	InputLanguage.CurrentInputLanguage;
			// The layout is saved whatever the setting, so Leave can always restore it. In Both
			// mode no language is chosen and the layout stays unchanged.
			if(m_Config.GetSettingValue(m_Addin, "AutoSwitchKeyboard", "Yes") == "Yes") {
				RennoTra.VocabularyData.Language ln = null;
				switch(this.m_Direction) {
					case DIRECTION_DIRECT:
						ln	=	m_Inst.ActiveLanguage;
						break;
					case DIRECTION_INVERSE:
						ln	=	m_Inst.ActiveVocabulary.NativeLanguage;
						break;
				}
				if(ln != null) {
					InputLanguage lang = null;
					foreach(InputLanguage l in InputLanguage.InstalledInputLanguages) {
						// The match is an installed layout whose culture English name equals the
						// language's Keyboard text; if none matches, nothing changes.
						if(l.Culture.EnglishName == ln.Keyboard) {
							lang	=	l;
							break;
						}
					}
					if(lang	!=	null)
						InputLanguage.CurrentInputLanguage	=	lang;
				}
				

			}
		}

		private void txtFindWord_Leave(object sender, EventArgs e)
		{
			// restore previous layout
			InputLanguage.CurrentInputLanguage	=	m_DefLang;
		}

		/// <summary>
		/// Each click flips the check state by hand, shows or hides txtFindWord to match, and
		/// stores the state as "Yes" or "No".
		/// </summary>
		private void fastgoCheckbox_Click(object sender, EventArgs e)
		{
			if(fastgoCheckbox.Checked == false) {
				this.fastgoCheckbox.Checked	=	true;
				this.txtFindWord.Visible			=	true;
				m_Config.SetSettingValue(m_Addin, "FastGoVisible", "Yes");
			}
			else {
				this.fastgoCheckbox.Checked	=	false;
				this.txtFindWord.Visible			=	false;
				m_Config.SetSettingValue(m_Addin, "FastGoVisible", "No");
			}
		}

		/// <summary>
		/// Commands that need a card follow the form's visibility, and hiding the form also saves
		/// the list's state to the configuration; Add and Create Portion stay as LoadCards set
		/// them.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			
			if(this.Visible) {
				this.fastgoCheckbox.Visible			=	true;
				if(m_Cards != null && m_Cards.Count > 0) {
					this.updateMenu.Enabled		=	true;
					this.deleteMenu.Enabled		=	true;
					this.clearstatMenu.Enabled		=	true;
					this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	true;
					this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	true;

					this.updateButton.Enabled	= true;
					this.deleteButton.Enabled	= true;
				}
			}
			else {
				this.fastgoCheckbox.Visible			=	false;

				this.updateMenu.Enabled		=	false;
				this.deleteMenu.Enabled		=	false;
				this.clearstatMenu.Enabled		=	false;

				// save size and pos for Control to Config.
				m_Inst.SaveControlState(m_Addin, lsvCards);

				this.updateMenu.Enabled		=	false;
				this.deleteMenu.Enabled		=	false;
				this.contextMenu.DependentMenuBarItem(updateMenu).Enabled	=	false;
				this.contextMenu.DependentMenuBarItem(deleteMenu).Enabled	=	false;
				this.contextMenu.DependentMenuBarItem(clearstatMenu).Enabled	=	false;

				this.updateButton.Enabled	= false;
				this.deleteButton.Enabled	= false;
			}
			
		}

		/// <summary>
		/// Only the standalone form saves its own size and position; the list's state is saved when
		/// the form is hidden.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// save size and pos for Control to Config.
			if(isEmbeded != true)
				m_Inst.SaveControlState(m_Addin, this);

		}


		/// <summary>
		/// Uses the same toggle scheme as fastgoCheckbox_Click, for the toolbar and the
		/// "ToolbarVisible" setting.
		/// </summary>
		private void veditorCheckbox_Click(object sender, EventArgs e)
		{
			if(veditorCheckbox.Checked == false) {
				veditorCheckbox.Checked		=	true;
				toolBar.Visible			=	true;
				m_Config.SetSettingValue(m_Addin, "ToolbarVisible", "Yes");
			}
			else {
				veditorCheckbox.Checked		=	false;
				toolBar.Visible			=	false;
				m_Config.SetSettingValue(m_Addin, "ToolbarVisible", "No");
			}
		}
		/// <summary>
		/// Clicking empty space would leave nothing selected, so the focused row is selected again
		/// and the selection stays on the focused row.
		/// </summary>
		private void lsvCards_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(this.lsvCards.SelectedItems.Count == 0 && this.lsvCards.FocusedItem != null)
				this.lsvCards.FocusedItem.Selected	=	true;
		}

		/// <summary>
		/// A null sender means the call came through the SHOW_PORTION_FORM message rather than a
		/// menu click. If the host window is then minimized, the dialog is centered and given a
		/// taskbar button; otherwise a SELECT_MAIN_WINDOW message goes to the host first.
		/// </summary>
		private void CreatePortion_Click(object sender, EventArgs e)
		{
			Form frmEdit	=	new frmPortion();

			if(sender == null) {
				AddinMessage aState = new AddinMessage("GET_MAIN_WINDOWSTATE");
				m_Inst.RaiseMessage(aState);

				if((FormWindowState)aState.ObjectRef == FormWindowState.Minimized) {
					frmEdit.StartPosition	=	FormStartPosition.CenterScreen;
					frmEdit.Text			=	"MemoPump - " + frmEdit.Text;
					frmEdit.ShowInTaskbar	=	true;
				}
				else
					m_Inst.RaiseMessage(new AddinMessage("SELECT_MAIN_WINDOW"));
			}
			frmEdit.ShowDialog();
			frmEdit.Dispose();
		}

		private void ClearStatistics_Click(object sender, EventArgs e)
		{
			if(this.lsvCards.FocusedItem == null)
				return;

			if(MessageBox.Show("Are you sure you want to Clear Statistics?", "Confirm Action",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				ListViewItem current					=	lsvCards.FocusedItem;

				// clear in local copy of cards list
				
				RennoTra.VocabularyData.Card card	=	m_Cards[current.Index];
				// A row loses its mark only if it has one and its score still reaches the pass
				// mark; when the count reaches zero, the state image list is detached.
				int recScores							=	GetCardScores(card);

				// decrement memorized, if memorized.
				if(recScores >= m_PassPoints && current.StateImageIndex == 11) {
					current.StateImageIndex	=	-1;
					m_Memorized--;
					if(m_Memorized <= 0) {
						m_Memorized	=	0;
						lsvCards.StateImageList	=	null;
					}
				}

				// clear statistic on current card
				RennoTra.VocabularyData.StatItems stat  = m_Inst.LogStatistics[m_Inst.ActiveLanguage, card];
				// Statistics are cleared in the host's log for this language and card, and the
				// Points cell is blanked directly rather than the row being rebuilt.
				if (stat != null)
					stat.Clear();
				
				// clear text from listview
				current.SubItems[2].Text			=	string.Empty;
				
				m_Inst.StatusBar.Panels[3].Text = "Memorized: " + m_Memorized;
			}
		}

		/// <summary>
		/// Host messages arrive here by ID, and the same message object is returned, with ObjectRef
		/// filled in for icon requests; unknown IDs pass through unchanged.
		/// </summary>
		public AddinMessage PreProcessMessage(AddinMessage aMessage)
		{
			switch(aMessage.ID) {
				case "STATISTICS_CLEARED":
					// The selected row index is kept across the reload and selected again if the
					// reloaded list is long enough; otherwise the first row that LoadCards
					// selected stays selected.
					int index = 0;
					if(lsvCards.SelectedItems.Count > 0)
						index = lsvCards.SelectedItems[0].Index;

					this.LoadCards();

					if(index < lsvCards.Items.Count) {
						// select old item from list
						for(int j=0; j<lsvCards.SelectedItems.Count; j++) {
							lsvCards.SelectedItems[j].Focused	= false;
							lsvCards.SelectedItems[j].Selected	= false;
						}
						lsvCards.Items[index].Selected	=	true;
						lsvCards.Items[index].Focused	=	true;
						lsvCards.Items[index].EnsureVisible();
					}
					break;

				case "GET_SMALL_ICON":		// sends SMALL icon
					aMessage.ObjectRef	=	this.imgListSmall.Images[9];
					break;

				case "GET_MIDL_ICON":		// sends MIDL icon
					aMessage.ObjectRef	=	this.imgListMidl.Images[7];
					break;

				case "GET_PORTION_ICON":	// sends Create Portion icon
					aMessage.ObjectRef	=	this.imgListSmall.Images[10];
					break;

				case "SHOW_PORTION_FORM":	// Shows Create Portion
					this.CreatePortion_Click(null, null);
					break;

				case "SHOW_VOCABULARYPROPERTIES_FORM":
					this.Properties_Click(null, null);
					break;
				case "DIRECTION_CHANGED":
					// Unlike the constructor, a missing parameter gives an empty string here,
					// which matches no case and keeps the current direction; the cards are
					// reloaded either way.
					switch((string)m_Inst.GetParameter("DIRECTION", string.Empty)) {
						case "Direct":
							m_Direction = DIRECTION_DIRECT;
							break;
						case "Inverse":
							m_Direction = DIRECTION_INVERSE;
							break;
						case "Both":
							m_Direction = DIRECTION_BOTH;
							break;
					}
					LoadCards();
					break;
				case "LANGUAGE_CHANGED":
					// The language items are rebuilt before the reload.
					this.UpdateLanguagesMenu();
					LoadCards();
					break;
			}
			return aMessage;
		}
	}
}
