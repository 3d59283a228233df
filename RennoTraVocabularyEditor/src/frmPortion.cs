/*
 * A dialog for building the active language's study portion by moving direct cards between an
 * "available" list and a "portion" list, with buttons, double-clicks or drag-and-drop. OnLoad
 * fetches both card sets, chooses fonts and fills the two list views; LoadCards drops cards
 * already passed or already in the portion. m_Cards and m_Portion stay row-aligned with lsvCards
 * and lsvPortion, so every move updates a collection and its list together, and later code uses
 * row indexes directly as card indexes. Closing with OK writes m_Portion back to the vocabulary,
 * adding the matching inverse cards. Auto Create swaps in a generated portion and reloads both
 * lists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using RennoTra.VocabularyData;
using RennoTra.AddinInterface;
using RennoTra.Controls;

namespace RennoTra.VocabularyEditor
{
  public class frmPortion : Form
  {
    #region Private fields
    /// <summary>
    /// Input language active before the find box took focus, restored when it loses focus.
    /// </summary>
    private InputLanguage m_DefLang = null;
    /// <summary>
    /// Font for words of the studied language; CreateListItem and DrawDragImage swap it with tFont
    /// for inverse cards.
    /// </summary>
    private Font cFont;
    private Font tFont;
    private IAddinCommunicate m_Inst;
    private IAddin m_Addin;
    private Configuration m_Config;
    /// <summary>
    /// Working set of direct cards neither passed nor in the portion; after LoadCards its order
    /// matches the rows of lsvCards.
    /// </summary>
    private Cards m_Cards;
    /// <summary>
    /// Working copy of the portion's direct cards, row-aligned with lsvPortion; it reaches the
    /// vocabulary only in SavePortion.
    /// </summary>
    private Cards m_Portion;
    /// <summary>
    /// Score threshold: a card whose "Testing" Bonus sum minus Penalty sum is at least this counts
    /// as passed (default 18).
    /// </summary>
    private int m_PassPoints;
    /// <summary>
    /// Card count handed to CreatePortion by Auto Create (default 30).
    /// </summary>
    private int m_PortionCount;
    /// <summary>
    /// Set by every move and by Auto Create; SavePortion marks the vocabulary modified only when it
    /// is true.
    /// </summary>
    private bool m_Modified;
    private Point mousePos;
    /// <summary>
    /// Holds the image list built by DrawDragImage and shows it while an item is dragged.
    /// </summary>
    private ImageListDrag imgListDrag;
    #endregion

    #region Controls and Components
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Panel pnlLists;
    private System.Windows.Forms.Panel pnlCards;
    private System.Windows.Forms.Panel pnlCardsLabel;
    private System.Windows.Forms.Label lblCards;
    private System.Windows.Forms.ListView lsvCards;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.Panel pnlLeftBtns;
    private System.Windows.Forms.Button btnAddCards;
    private System.Windows.Forms.Button btnAddCard;
    private System.Windows.Forms.Label lblLeftInd;
    private System.Windows.Forms.TextBox txtFindCard;
    private System.Windows.Forms.Panel pnlPortion;
    private System.Windows.Forms.Panel pnlRightBtns;
    private System.Windows.Forms.Button btnDelCards;
    private System.Windows.Forms.Label lblRigthInd;
    private System.Windows.Forms.Button btnDelCard;
    private System.Windows.Forms.ListView lsvPortion;
    private System.Windows.Forms.Panel pnlPortionLabel;
    private System.Windows.Forms.Label lblPortion;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.ColumnHeader columnHeader5;
    private System.Windows.Forms.ColumnHeader columnHeader6;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.GroupBox gbLine;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Label lblTopInd;
    private System.Windows.Forms.Label lblOkCancelInd;
    private System.Windows.Forms.Label lblAutoInd;
    private System.Windows.Forms.Button btnAutoCreate;
    private System.Windows.Forms.Panel pnlButtons;
    private System.Windows.Forms.Label lblFPortionCount;
    private System.Windows.Forms.Label lblFCardsCount;
    #endregion

    #region .ctor
    /// <summary>
    /// Reads both numeric settings once; a value that is not an integer string makes
    /// Convert.ToInt32 throw, so the form cannot be built.
    /// </summary>
    public frmPortion()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      imgListDrag = new ImageListDrag();
      m_Inst = AddinManager.MainInstance;
      m_Addin = AddinManager.AddinInstance;
      m_Config = m_Inst.Config;
      m_PassPoints = Convert.ToInt32(m_Config.GetSettingValue("PassingPoints", "18"));
      m_PortionCount = Convert.ToInt32(m_Config.GetSettingValue("PortionCards", "30"));
      m_Modified = false;
    }
    #endregion

    #region Protected methods
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Saves only when the dialog result is OK, which btnOk sets; Cancel or the window's close box
    /// leaves the vocabulary's portion as it was.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      if (DialogResult == DialogResult.OK)
      {
        SavePortion();
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // With no active language both lists stay empty, m_Cards and m_Portion stay null and Auto
      // Create stays disabled as the designer left it.
      if (m_Inst.ActiveLanguage == null)
        return;

      btnAutoCreate.Enabled = true;
      m_Cards = m_Inst.ActiveLanguage.Cards.GetCards(TranslationDirections.Direct);
      m_Portion = m_Inst.ActiveLanguage.Cards.Portion.GetCards(TranslationDirections.Direct);
      cFont = m_Inst.ActiveLanguage.Font;
      tFont = m_Inst.ActiveVocabulary.NativeLanguage.Font;
      // When vocabulary fonts are turned off, each font is rebuilt from add-in settings whose
      // defaults are the current font's values, so a missing setting keeps that part; any parse or
      // construction failure is swallowed and leaves the font unchanged.
      if (m_Config.GetSettingValue(m_Addin, "UseVocabularyFonts", "Yes") == "No")
      {
        try
        {
          cFont = new Font(m_Config.GetSettingValue(m_Addin, "CardsFontFamily", cFont.Name),
                           Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "CardsFontSize", cFont.Size.ToString())),
                           (FontStyle)Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "CardsFontStyle",
                                                          ((int)cFont.Style).ToString())));
        }
        catch { }

        try
        {
          tFont = new Font(m_Config.GetSettingValue(m_Addin, "TranslationsFontFamily", tFont.Name),
                           Convert.ToSingle(m_Config.GetSettingValue(m_Addin, "TranslationsFontSize", tFont.Size.ToString())),
                           (FontStyle)Convert.ToInt32(m_Config.GetSettingValue(m_Addin, "TranslationsFontStyle",
                                                          ((int)tFont.Style).ToString())));
        }
        catch { }
      }

      // Both lists take the size of the taller card font, keeping their own family, so rows are
      // tall enough; e.g. a 14pt card font over a 9.75pt list font gives the list its family at
      // 14pt.
      Font tmpFont = tFont;
      if (cFont.Height > tFont.Height)
      {
        tmpFont = cFont;
      }

      if (tmpFont.Height > lsvCards.Font.Height)
        lsvCards.Font = new Font(lsvCards.Font.FontFamily, tmpFont.Size);

      if (tmpFont.Height > lsvPortion.Font.Height)
        lsvPortion.Font = new Font(lsvPortion.Font.FontFamily, tmpFont.Size);

      LoadCards();
      LoadPortion();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// A card is listed when it has no statistics or scores below m_PassPoints and is not in the
    /// portion; e.g. Bonus 20, Penalty 3 gives 17, shown at threshold 18. The other cards are
    /// gathered and removed after the loop, since m_Cards cannot change while it is enumerated;
    /// what remains matches the rows.
    /// </summary>
    private void LoadCards()
    {
      lsvCards.BeginUpdate();
      lsvCards.Items.Clear();
      Cards passedCards = new Cards(false);
      StatItems stats;
      foreach (Card c in m_Cards)
      {
        stats = m_Inst.LogStatistics[m_Inst.ActiveLanguage, c];
        if (stats != null && stats.Sum("Testing", "Bonus") - stats.Sum("Testing", "Penalty") >= m_PassPoints)
        {
          passedCards.Add(c);
        }
        else if (m_Portion.GetCard(c) < 0)
          lsvCards.Items.Add(CreateListItem(c));
        else
          passedCards.Add(c);
      }
      foreach (Card c in passedCards)
      {
        m_Cards.Remove(c);
      }
      // Selects the first row and enables both add buttons; an empty list disables them.
      if (lsvCards.Items.Count > 0)
      {
        lsvCards.Items[0].Selected = true;
        lsvCards.Items[0].Focused = true;
        lblFCardsCount.Text = lsvCards.Items.Count.ToString();
        btnAddCard.Enabled = true;
        btnAddCards.Enabled = true;
      }
      else
      {
        lblFCardsCount.Text = "0";
        btnAddCard.Enabled = false;
        btnAddCards.Enabled = false;
      }
      lsvCards.EndUpdate();
    }

    /// <summary>
    /// Fills the portion list from m_Portion in its own order, then sets the count and delete
    /// buttons the same way LoadCards does.
    /// </summary>
    private void LoadPortion()
    {
      lsvPortion.BeginUpdate();
      lsvPortion.Items.Clear();
      foreach (Card c in m_Portion)
      {
        lsvPortion.Items.Add(CreateListItem(c));
      }
      if (lsvPortion.Items.Count > 0)
      {
        lsvPortion.Items[0].Selected = true;
        lsvPortion.Items[0].Focused = true;
        lblFPortionCount.Text = lsvPortion.Items.Count.ToString();
        btnDelCard.Enabled = true;
        btnDelCards.Enabled = true;
      }
      else
      {
        lblFPortionCount.Text = "0";
        btnDelCard.Enabled = false;
        btnDelCards.Enabled = false;
      }
      lsvPortion.EndUpdate();
    }

    /// <summary>
    /// Builds the three-column row: word, numbered translations, points. Two translations "cat" and
    /// "kitten" give "1) cat; 2) kitten; ", and the last two characters are cut to "1) cat; 2)
    /// kitten"; with none the column stays null. Points stay blank without statistics.
    /// </summary>
    private ListViewItem CreateListItem(Card card)
    {
      string[] lsvi = new string[3];
      lsvi[0] = card.Word; // Cards
      // Translations
      for (int i = 0; i < card.Translations.Count; i++)
      {
        lsvi[1] += Convert.ToString(i + 1) + ") " + card.Translations[i].Text + "; ";
      }
      if (card.Translations.Count > 0)
      {
        lsvi[1] = lsvi[1].Remove(lsvi[1].Length - 2, 2);
      }

      StatItems stats;
      // Inverse cards have their statistics kept under the native language, so the lookup key
      // depends on the direction.
      if (card.Direction == TranslationDirections.Direct)
        stats = m_Inst.LogStatistics[m_Inst.ActiveLanguage, card];
      else
        stats = m_Inst.LogStatistics[m_Inst.ActiveVocabulary.NativeLanguage, card];

      if (stats != null)
        // Points
        lsvi[2] = Convert.ToString(stats.Sum("Testing", "Bonus") - stats.Sum("Testing", "Penalty"));

      ListViewItem item = new ListViewItem(lsvi);
      // Needed so the per-column fonts set below take effect; inverse cards swap fonts because
      // their word is in the native language.
      item.UseItemStyleForSubItems = false;
      if (card.Direction == TranslationDirections.Direct)
      {
        item.SubItems[0].Font = cFont;
        item.SubItems[1].Font = tFont;
      }
      else
      {
        item.SubItems[0].Font = tFont;
        item.SubItems[1].Font = cFont;
      }
      return item;
    }

    /// <summary>
    /// Replaces the vocabulary's portion with m_Portion and, for each translation of each card,
    /// adds the inverse card whose word is that translation text, if the full card set has one and
    /// the portion lacks it. E.g. a direct card translated "cat" pulls in an inverse card "cat".
    /// </summary>
    private void SavePortion()
    {
      if (m_Inst.ActiveLanguage == null)
        return;

      Cards cards = m_Inst.ActiveLanguage.Cards;
      Cards portion = cards.Portion;
      portion.Clear();
      foreach (Card c in m_Portion)
      {
        portion.Add(c);

        foreach (Translation t in c.Translations)
        {
          // Probe card used only as a lookup key by direction and word; it is never added itself.
          Card reverseCard = new Card(TranslationDirections.Inverse, t.Text);
          if (portion.GetCard(reverseCard) < 0)
          {
            int cardIndex = cards.GetCard(reverseCard);
            if (cardIndex >= 0)
            {
              portion.Add(cards[cardIndex]);
            }
          }
        }
      }
      // The vocabulary is marked modified only after a user move or add, or Auto Create.
      if (m_Modified)
      {
        m_Inst.ActiveVocabulary.Modified = true;
      }
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPortion));
      this.pnlLists = new System.Windows.Forms.Panel();
      this.pnlPortion = new System.Windows.Forms.Panel();
      this.lsvPortion = new System.Windows.Forms.ListView();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
      this.pnlRightBtns = new System.Windows.Forms.Panel();
      this.btnDelCard = new System.Windows.Forms.Button();
      this.lblRigthInd = new System.Windows.Forms.Label();
      this.btnDelCards = new System.Windows.Forms.Button();
      this.pnlPortionLabel = new System.Windows.Forms.Panel();
      this.lblFPortionCount = new System.Windows.Forms.Label();
      this.lblPortion = new System.Windows.Forms.Label();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.pnlCards = new System.Windows.Forms.Panel();
      this.lsvCards = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.txtFindCard = new System.Windows.Forms.TextBox();
      this.pnlLeftBtns = new System.Windows.Forms.Panel();
      this.btnAddCard = new System.Windows.Forms.Button();
      this.lblLeftInd = new System.Windows.Forms.Label();
      this.btnAddCards = new System.Windows.Forms.Button();
      this.pnlCardsLabel = new System.Windows.Forms.Panel();
      this.lblFCardsCount = new System.Windows.Forms.Label();
      this.lblCards = new System.Windows.Forms.Label();
      this.pnlButtons = new System.Windows.Forms.Panel();
      this.btnAutoCreate = new System.Windows.Forms.Button();
      this.lblAutoInd = new System.Windows.Forms.Label();
      this.btnOk = new System.Windows.Forms.Button();
      this.lblOkCancelInd = new System.Windows.Forms.Label();
      this.btnCancel = new System.Windows.Forms.Button();
      this.lblTopInd = new System.Windows.Forms.Label();
      this.gbLine = new System.Windows.Forms.GroupBox();
      this.pnlLists.SuspendLayout();
      this.pnlPortion.SuspendLayout();
      this.pnlRightBtns.SuspendLayout();
      this.pnlPortionLabel.SuspendLayout();
      this.pnlCards.SuspendLayout();
      this.pnlLeftBtns.SuspendLayout();
      this.pnlCardsLabel.SuspendLayout();
      this.pnlButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlLists
      // 
      this.pnlLists.Controls.Add(this.pnlPortion);
      this.pnlLists.Controls.Add(this.splitter1);
      this.pnlLists.Controls.Add(this.pnlCards);
      this.pnlLists.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlLists.DockPadding.Left = 8;
      this.pnlLists.DockPadding.Right = 8;
      this.pnlLists.DockPadding.Top = 8;
      this.pnlLists.Location = new System.Drawing.Point(0, 0);
      this.pnlLists.Name = "pnlLists";
      this.pnlLists.Size = new System.Drawing.Size(608, 374);
      this.pnlLists.TabIndex = 0;
      // 
      // pnlPortion
      // 
      this.pnlPortion.Controls.Add(this.lsvPortion);
      this.pnlPortion.Controls.Add(this.pnlRightBtns);
      this.pnlPortion.Controls.Add(this.pnlPortionLabel);
      this.pnlPortion.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlPortion.Location = new System.Drawing.Point(299, 8);
      this.pnlPortion.Name = "pnlPortion";
      this.pnlPortion.Size = new System.Drawing.Size(301, 366);
      this.pnlPortion.TabIndex = 2;
      // 
      // lsvPortion
      // 
      this.lsvPortion.AllowColumnReorder = true;
      this.lsvPortion.AllowDrop = true;
      this.lsvPortion.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
      this.lsvPortion.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lsvPortion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.lsvPortion.FullRowSelect = true;
      this.lsvPortion.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.lsvPortion.HideSelection = false;
      this.lsvPortion.Location = new System.Drawing.Point(0, 26);
      this.lsvPortion.Name = "lsvPortion";
      this.lsvPortion.Size = new System.Drawing.Size(301, 300);
      this.lsvPortion.TabIndex = 1;
      this.lsvPortion.View = System.Windows.Forms.View.Details;
      this.lsvPortion.DoubleClick += new System.EventHandler(this.lsvPortion_DoubleClick);
      this.lsvPortion.DragOver += new System.Windows.Forms.DragEventHandler(this.ListView_DragOver);
      this.lsvPortion.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListView_DragDrop);
      this.lsvPortion.DragEnter += new System.Windows.Forms.DragEventHandler(this.ListView_DragEnter);
      this.lsvPortion.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListView_ItemDrag);
      this.lsvPortion.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ListView_GiveFeedback);
      this.lsvPortion.SelectedIndexChanged += new System.EventHandler(this.lsvPortion_SelectedIndexChanged);
      // 
      // columnHeader4
      // 
      this.columnHeader4.Text = "Words";
      this.columnHeader4.Width = 87;
      // 
      // columnHeader5
      // 
      this.columnHeader5.Text = "Translations";
      this.columnHeader5.Width = 145;
      // 
      // columnHeader6
      // 
      this.columnHeader6.Text = "Points";
      // 
      // pnlRightBtns
      // 
      this.pnlRightBtns.Controls.Add(this.btnDelCard);
      this.pnlRightBtns.Controls.Add(this.lblRigthInd);
      this.pnlRightBtns.Controls.Add(this.btnDelCards);
      this.pnlRightBtns.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlRightBtns.DockPadding.Bottom = 8;
      this.pnlRightBtns.DockPadding.Left = 8;
      this.pnlRightBtns.DockPadding.Top = 8;
      this.pnlRightBtns.Location = new System.Drawing.Point(0, 326);
      this.pnlRightBtns.Name = "pnlRightBtns";
      this.pnlRightBtns.Size = new System.Drawing.Size(301, 40);
      this.pnlRightBtns.TabIndex = 2;
      // 
      // btnDelCard
      // 
      this.btnDelCard.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnDelCard.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnDelCard.Location = new System.Drawing.Point(197, 8);
      this.btnDelCard.Name = "btnDelCard";
      this.btnDelCard.Size = new System.Drawing.Size(48, 24);
      this.btnDelCard.TabIndex = 0;
      this.btnDelCard.Text = "<";
      this.btnDelCard.Click += new System.EventHandler(this.btnDelCard_Click);
      // 
      // lblRigthInd
      // 
      this.lblRigthInd.AllowDrop = true;
      this.lblRigthInd.Dock = System.Windows.Forms.DockStyle.Right;
      this.lblRigthInd.Location = new System.Drawing.Point(245, 8);
      this.lblRigthInd.Name = "lblRigthInd";
      this.lblRigthInd.Size = new System.Drawing.Size(8, 24);
      this.lblRigthInd.TabIndex = 1;
      // 
      // btnDelCards
      // 
      this.btnDelCards.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnDelCards.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnDelCards.Location = new System.Drawing.Point(253, 8);
      this.btnDelCards.Name = "btnDelCards";
      this.btnDelCards.Size = new System.Drawing.Size(48, 24);
      this.btnDelCards.TabIndex = 2;
      this.btnDelCards.Text = "<<";
      this.btnDelCards.Click += new System.EventHandler(this.btnDelCards_Click);
      // 
      // pnlPortionLabel
      // 
      this.pnlPortionLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pnlPortionLabel.Controls.Add(this.lblFPortionCount);
      this.pnlPortionLabel.Controls.Add(this.lblPortion);
      this.pnlPortionLabel.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlPortionLabel.DockPadding.Top = 3;
      this.pnlPortionLabel.Location = new System.Drawing.Point(0, 0);
      this.pnlPortionLabel.Name = "pnlPortionLabel";
      this.pnlPortionLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.pnlPortionLabel.Size = new System.Drawing.Size(301, 26);
      this.pnlPortionLabel.TabIndex = 0;
      // 
      // lblFPortionCount
      // 
      this.lblFPortionCount.AutoSize = true;
      this.lblFPortionCount.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblFPortionCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.lblFPortionCount.Location = new System.Drawing.Point(76, 3);
      this.lblFPortionCount.Name = "lblFPortionCount";
      this.lblFPortionCount.Size = new System.Drawing.Size(11, 16);
      this.lblFPortionCount.TabIndex = 1;
      this.lblFPortionCount.Text = "0";
      this.lblFPortionCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // lblPortion
      // 
      this.lblPortion.AutoSize = true;
      this.lblPortion.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblPortion.Location = new System.Drawing.Point(0, 3);
      this.lblPortion.Name = "lblPortion";
      this.lblPortion.Size = new System.Drawing.Size(76, 16);
      this.lblPortion.TabIndex = 0;
      this.lblPortion.Text = "Portion Cards:";
      this.lblPortion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // splitter1
      // 
      this.splitter1.Location = new System.Drawing.Point(296, 8);
      this.splitter1.MinExtra = 120;
      this.splitter1.MinSize = 120;
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size(3, 366);
      this.splitter1.TabIndex = 1;
      this.splitter1.TabStop = false;
      // 
      // pnlCards
      // 
      this.pnlCards.Controls.Add(this.lsvCards);
      this.pnlCards.Controls.Add(this.txtFindCard);
      this.pnlCards.Controls.Add(this.pnlLeftBtns);
      this.pnlCards.Controls.Add(this.pnlCardsLabel);
      this.pnlCards.Dock = System.Windows.Forms.DockStyle.Left;
      this.pnlCards.Location = new System.Drawing.Point(8, 8);
      this.pnlCards.Name = "pnlCards";
      this.pnlCards.Size = new System.Drawing.Size(288, 366);
      this.pnlCards.TabIndex = 0;
      // 
      // lsvCards
      // 
      this.lsvCards.AllowColumnReorder = true;
      this.lsvCards.AllowDrop = true;
      this.lsvCards.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
      this.lsvCards.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lsvCards.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.lsvCards.FullRowSelect = true;
      this.lsvCards.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.lsvCards.HideSelection = false;
      this.lsvCards.Location = new System.Drawing.Point(0, 26);
      this.lsvCards.Name = "lsvCards";
      this.lsvCards.Size = new System.Drawing.Size(288, 280);
      this.lsvCards.TabIndex = 1;
      this.lsvCards.View = System.Windows.Forms.View.Details;
      this.lsvCards.DoubleClick += new System.EventHandler(this.lsvCards_DoubleClick);
      this.lsvCards.DragOver += new System.Windows.Forms.DragEventHandler(this.ListView_DragOver);
      this.lsvCards.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListView_DragDrop);
      this.lsvCards.DragEnter += new System.Windows.Forms.DragEventHandler(this.ListView_DragEnter);
      this.lsvCards.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListView_ItemDrag);
      this.lsvCards.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ListView_GiveFeedback);
      this.lsvCards.SelectedIndexChanged += new System.EventHandler(this.lsvCards_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Words";
      this.columnHeader1.Width = 83;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Translations";
      this.columnHeader2.Width = 139;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Points";
      // 
      // txtFindCard
      // 
      this.txtFindCard.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.txtFindCard.Location = new System.Drawing.Point(0, 306);
      this.txtFindCard.Name = "txtFindCard";
      this.txtFindCard.Size = new System.Drawing.Size(288, 20);
      this.txtFindCard.TabIndex = 2;
      this.txtFindCard.Text = "";
      this.txtFindCard.TextChanged += new System.EventHandler(this.txtFindCard_TextChanged);
      this.txtFindCard.Leave += new System.EventHandler(this.txtFindCard_Leave);
      this.txtFindCard.Enter += new System.EventHandler(this.txtFindCard_Enter);
      // 
      // pnlLeftBtns
      // 
      this.pnlLeftBtns.Controls.Add(this.btnAddCard);
      this.pnlLeftBtns.Controls.Add(this.lblLeftInd);
      this.pnlLeftBtns.Controls.Add(this.btnAddCards);
      this.pnlLeftBtns.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlLeftBtns.DockPadding.Bottom = 8;
      this.pnlLeftBtns.DockPadding.Right = 8;
      this.pnlLeftBtns.DockPadding.Top = 8;
      this.pnlLeftBtns.Location = new System.Drawing.Point(0, 326);
      this.pnlLeftBtns.Name = "pnlLeftBtns";
      this.pnlLeftBtns.Size = new System.Drawing.Size(288, 40);
      this.pnlLeftBtns.TabIndex = 2;
      // 
      // btnAddCard
      // 
      this.btnAddCard.Dock = System.Windows.Forms.DockStyle.Left;
      this.btnAddCard.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnAddCard.Location = new System.Drawing.Point(56, 8);
      this.btnAddCard.Name = "btnAddCard";
      this.btnAddCard.Size = new System.Drawing.Size(48, 24);
      this.btnAddCard.TabIndex = 0;
      this.btnAddCard.Text = ">";
      this.btnAddCard.Click += new System.EventHandler(this.btnAddCard_Click);
      // 
      // lblLeftInd
      // 
      this.lblLeftInd.AllowDrop = true;
      this.lblLeftInd.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblLeftInd.Location = new System.Drawing.Point(48, 8);
      this.lblLeftInd.Name = "lblLeftInd";
      this.lblLeftInd.Size = new System.Drawing.Size(8, 24);
      this.lblLeftInd.TabIndex = 2;
      // 
      // btnAddCards
      // 
      this.btnAddCards.Dock = System.Windows.Forms.DockStyle.Left;
      this.btnAddCards.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnAddCards.Location = new System.Drawing.Point(0, 8);
      this.btnAddCards.Name = "btnAddCards";
      this.btnAddCards.Size = new System.Drawing.Size(48, 24);
      this.btnAddCards.TabIndex = 1;
      this.btnAddCards.Text = ">>";
      this.btnAddCards.Click += new System.EventHandler(this.btnAddCards_Click);
      // 
      // pnlCardsLabel
      // 
      this.pnlCardsLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pnlCardsLabel.Controls.Add(this.lblFCardsCount);
      this.pnlCardsLabel.Controls.Add(this.lblCards);
      this.pnlCardsLabel.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlCardsLabel.DockPadding.Top = 3;
      this.pnlCardsLabel.Location = new System.Drawing.Point(0, 0);
      this.pnlCardsLabel.Name = "pnlCardsLabel";
      this.pnlCardsLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.pnlCardsLabel.Size = new System.Drawing.Size(288, 26);
      this.pnlCardsLabel.TabIndex = 0;
      // 
      // lblFCardsCount
      // 
      this.lblFCardsCount.AutoSize = true;
      this.lblFCardsCount.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblFCardsCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.lblFCardsCount.Location = new System.Drawing.Point(87, 3);
      this.lblFCardsCount.Name = "lblFCardsCount";
      this.lblFCardsCount.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.lblFCardsCount.Size = new System.Drawing.Size(11, 16);
      this.lblFCardsCount.TabIndex = 1;
      this.lblFCardsCount.Text = "0";
      this.lblFCardsCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // lblCards
      // 
      this.lblCards.AutoSize = true;
      this.lblCards.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblCards.Location = new System.Drawing.Point(0, 3);
      this.lblCards.Name = "lblCards";
      this.lblCards.Size = new System.Drawing.Size(87, 16);
      this.lblCards.TabIndex = 0;
      this.lblCards.Text = "Available Cards:";
      this.lblCards.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // pnlButtons
      // 
      this.pnlButtons.Controls.Add(this.btnAutoCreate);
      this.pnlButtons.Controls.Add(this.lblAutoInd);
      this.pnlButtons.Controls.Add(this.btnOk);
      this.pnlButtons.Controls.Add(this.lblOkCancelInd);
      this.pnlButtons.Controls.Add(this.btnCancel);
      this.pnlButtons.Controls.Add(this.lblTopInd);
      this.pnlButtons.Controls.Add(this.gbLine);
      this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnlButtons.DockPadding.Bottom = 8;
      this.pnlButtons.DockPadding.Left = 8;
      this.pnlButtons.DockPadding.Right = 8;
      this.pnlButtons.Location = new System.Drawing.Point(0, 374);
      this.pnlButtons.Name = "pnlButtons";
      this.pnlButtons.Size = new System.Drawing.Size(608, 40);
      this.pnlButtons.TabIndex = 2;
      // 
      // btnAutoCreate
      // 
      this.btnAutoCreate.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnAutoCreate.Enabled = false;
      this.btnAutoCreate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnAutoCreate.Location = new System.Drawing.Point(304, 8);
      this.btnAutoCreate.Name = "btnAutoCreate";
      this.btnAutoCreate.Size = new System.Drawing.Size(112, 24);
      this.btnAutoCreate.TabIndex = 2;
      this.btnAutoCreate.Text = "&Auto Create";
      this.btnAutoCreate.Click += new System.EventHandler(this.btnAutoCreate_Click);
      // 
      // lblAutoInd
      // 
      this.lblAutoInd.Dock = System.Windows.Forms.DockStyle.Right;
      this.lblAutoInd.Location = new System.Drawing.Point(416, 8);
      this.lblAutoInd.Name = "lblAutoInd";
      this.lblAutoInd.Size = new System.Drawing.Size(16, 24);
      this.lblAutoInd.TabIndex = 8;
      // 
      // btnOk
      // 
      this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOk.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnOk.Location = new System.Drawing.Point(432, 8);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(80, 24);
      this.btnOk.TabIndex = 3;
      this.btnOk.Text = "&OK";
      // 
      // lblOkCancelInd
      // 
      this.lblOkCancelInd.Dock = System.Windows.Forms.DockStyle.Right;
      this.lblOkCancelInd.Location = new System.Drawing.Point(512, 8);
      this.lblOkCancelInd.Name = "lblOkCancelInd";
      this.lblOkCancelInd.Size = new System.Drawing.Size(8, 24);
      this.lblOkCancelInd.TabIndex = 7;
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnCancel.Location = new System.Drawing.Point(520, 8);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(80, 24);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "&Cancel";
      // 
      // lblTopInd
      // 
      this.lblTopInd.Dock = System.Windows.Forms.DockStyle.Top;
      this.lblTopInd.Location = new System.Drawing.Point(8, 2);
      this.lblTopInd.Name = "lblTopInd";
      this.lblTopInd.Size = new System.Drawing.Size(592, 6);
      this.lblTopInd.TabIndex = 1;
      // 
      // gbLine
      // 
      this.gbLine.Dock = System.Windows.Forms.DockStyle.Top;
      this.gbLine.Location = new System.Drawing.Point(8, 0);
      this.gbLine.Name = "gbLine";
      this.gbLine.Size = new System.Drawing.Size(592, 2);
      this.gbLine.TabIndex = 0;
      this.gbLine.TabStop = false;
      // 
      // frmPortion
      // 
      this.AcceptButton = this.btnOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(608, 414);
      this.Controls.Add(this.pnlLists);
      this.Controls.Add(this.pnlButtons);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(616, 448);
      this.Name = "frmPortion";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Portion Editor";
      this.pnlLists.ResumeLayout(false);
      this.pnlPortion.ResumeLayout(false);
      this.pnlRightBtns.ResumeLayout(false);
      this.pnlPortionLabel.ResumeLayout(false);
      this.pnlCards.ResumeLayout(false);
      this.pnlLeftBtns.ResumeLayout(false);
      this.pnlCardsLabel.ResumeLayout(false);
      this.pnlButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    #region DragDrop stuff
    /// <summary>
    /// The ListView itself is the drag payload. DoDragDrop blocks until drop or cancel, so
    /// CompleteDrag after it ends the drag image either way.
    /// </summary>
    private void ListView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
    {      
      DrawDragImage((ListView)sender);

      imgListDrag.StartDrag(0, imgListDrag.Imagelist.ImageSize.Width / 2, 0);
      ((ListView)sender).DoDragDrop(((ListView)sender), DragDropEffects.Move);
      imgListDrag.CompleteDrag();
    }

    /// <summary>
    /// Only a ListView payload gets the Move effect; any other data keeps the default effect and
    /// cannot be dropped.
    /// </summary>
    private void ListView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
    {
      if (e.Data.GetDataPresent((((ListView)sender).GetType())))
      {
        e.Effect = DragDropEffects.Move;
      }
    }

    /// <summary>
    /// Dropping back onto the list the drag came from is refused by setting None; from the other
    /// list the effect is left as it is.
    /// </summary>
    private void ListView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
    {
      if (e.Data.GetDataPresent((((ListView)sender).GetType())) &&
        ((ListView)e.Data.GetData("System.Windows.Forms.ListView")).Equals(sender))
      {
        e.Effect = DragDropEffects.None;
        return;
      }
    }

    /// <summary>
    /// Only Move drops act; the drag image is ended before the lists change.
    /// </summary>
    private void ListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
    {
      if (e.Effect == DragDropEffects.Move)
      {
        imgListDrag.CompleteDrag();
        MoveFromListToList((ListView)e.Data.GetData("System.Windows.Forms.ListView"), (ListView)sender, true);
      }
    }

    /// <summary>
    /// Lets imgListDrag update the drag image on each feedback event.
    /// </summary>
    private void ListView_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
    {
      imgListDrag.DragDrop();
    }
    
    /// <summary>
    /// Chooses the direction by the source list's name; only the source's selected rows move.
    /// </summary>
    private void MoveFromListToList(ListView source, ListView destination, bool remove)
    {      
      if (source.Name == "lsvCards")
      {
        AddCardsToPortion(false);
        return;
      }
      if (source.Name == "lsvPortion")
      {
        DeleteCardsFromPortion(false);
        return;
      }
    }

    /// <summary>
    /// Moves the selected cards, or all when AllCards is true, into the portion. m_Portion.Add
    /// returns the position the card takes, and the new row is inserted at that same index so list
    /// and collection stay aligned.
    /// </summary>
    private void AddCardsToPortion(bool AllCards)
    {
      lsvCards.BeginUpdate();
      lsvPortion.BeginUpdate();

      // Cleared so that afterwards only the moved rows are selected, and the first of them gets
      // focus.
      lsvPortion.SelectedItems.Clear();
      int index;
      // Rows are removed on the way, so each list is walked over a copy and a row's place is
      // looked up afresh (Mono's ListViewItem.Index goes stale inside BeginUpdate).
      if(!AllCards)
      {
        index = 0;
        foreach (ListViewItem item in new System.Collections.ArrayList(lsvCards.SelectedItems))
        {
          index = m_Portion.Add(m_Cards[lsvCards.Items.IndexOf(item)]);
          lsvPortion.Items.Insert(index, CreateListItem(m_Portion[index]));
          lsvPortion.Items[index].Selected = true;
          index = lsvCards.Items.IndexOf(item);
          m_Cards.RemoveAt(index);
          lsvCards.Items.RemoveAt(index);
        }
        
        // index is the row of the last card removed; the row that slid into it is selected, or the
        // one above when the last row went. E.g. removing row 4 of 5 leaves 4 rows, so row 3 is
        // selected.
        if(index < lsvCards.Items.Count)
        {
          lsvCards.Items[index].Selected = true;
        }
        else if(lsvCards.Items.Count>0)
        {
          lsvCards.Items[index-1].Selected = true;  
        }
      }
      else
      {
        foreach (ListViewItem item in new System.Collections.ArrayList(lsvCards.Items))
        {
          index = m_Portion.Add(m_Cards[lsvCards.Items.IndexOf(item)]);
          lsvPortion.Items.Insert(index, CreateListItem(m_Portion[index]));
         
          lsvPortion.Items[index].Selected = true;
          m_Cards.RemoveAt(lsvCards.Items.IndexOf(item));
          lsvCards.Items.RemoveAt(lsvCards.Items.IndexOf(item));
        }
        
      }

      if(lsvPortion.SelectedItems.Count > 0)
      {
        lsvPortion.SelectedItems[0].Focused = true;
      }

      lsvPortion.EndUpdate();
      lsvCards.EndUpdate();

      // The add buttons are disabled only when nothing is left; selection changes govern ">"
      // otherwise.
      if(lsvCards.Items.Count == 0)
      {
        btnAddCard.Enabled = false;
        btnAddCards.Enabled = false;
      }
      
      if(lsvPortion.Items.Count > 0)
      {
        btnDelCard.Enabled = true;
        btnDelCards.Enabled = true;
      }

      lblFCardsCount.Text = lsvCards.Items.Count.ToString();
      lblFPortionCount.Text = lsvPortion.Items.Count.ToString();
      m_Modified = true;
    }

    /// <summary>
    /// Mirror of AddCardsToPortion: cards return to m_Cards at the position its Add returns, with
    /// the same reselection and button rules.
    /// </summary>
    private void DeleteCardsFromPortion(bool AllCards)
    {
      lsvCards.BeginUpdate();
      lsvPortion.BeginUpdate();

      lsvCards.SelectedItems.Clear();
      int index;
      if (!AllCards)
      {
        index = 0;
        foreach (ListViewItem item in new System.Collections.ArrayList(lsvPortion.SelectedItems))
        {
          index = m_Cards.Add(m_Portion[lsvPortion.Items.IndexOf(item)]);
          lsvCards.Items.Insert(index,CreateListItem(m_Cards[index]));
          lsvCards.Items[index].Selected = true;
          index = lsvPortion.Items.IndexOf(item);
          m_Portion.RemoveAt(index);
          lsvPortion.Items.RemoveAt(index);
        }
        if (index < lsvPortion.Items.Count)
        {
          lsvPortion.Items[index].Selected = true;
        }
        else if (lsvPortion.Items.Count > 0)
        {
          lsvPortion.Items[index - 1].Selected = true;
        }
      }
      else
      {
        foreach (ListViewItem item in new System.Collections.ArrayList(lsvPortion.Items))
        {
          index = m_Cards.Add(m_Portion[lsvPortion.Items.IndexOf(item)]);
          lsvCards.Items.Insert(index, CreateListItem(m_Cards[index]));
          lsvCards.Items[index].Selected = true;
          m_Portion.RemoveAt(lsvPortion.Items.IndexOf(item));
          lsvPortion.Items.RemoveAt(lsvPortion.Items.IndexOf(item));
        }
      }

      if (lsvCards.SelectedItems.Count > 0)
      {
        lsvCards.SelectedItems[0].Focused = true;
      }

      lsvPortion.EndUpdate();
      lsvCards.EndUpdate();

      if (lsvPortion.Items.Count == 0)
      {
        btnDelCard.Enabled = false;
        btnDelCards.Enabled = false;
      }

      if (lsvCards.Items.Count > 0)
      {
        btnAddCard.Enabled = true;
        btnAddCards.Enabled = true;
      }

      lblFCardsCount.Text = lsvCards.Items.Count.ToString();
      lblFPortionCount.Text = lsvPortion.Items.Count.ToString();
      m_Modified = true;
    }

    /// <summary>
    /// Draws the selected cards onto one highlighted bitmap of at most 256 by 256 pixels, made the
    /// only image of a fresh ImageList that replaces and disposes the previous one. Height is
    /// selected count times row height, capped: 5 cards at 20 px give 100 px.
    /// </summary>
    private void DrawDragImage(ListView lsv)
    {
      if (lsv.SelectedItems.Count == 0)
        return;

      ImageList lstImage = new ImageList();
      int iWdt = 256;
      int iHgt = 256;
      if (lsv.Bounds.Width < 256)
      {
        iWdt = lsv.Bounds.Width;
      }
      if (lsv.SelectedItems.Count * lsv.GetItemRect(0).Height < 256)
      {
        iHgt = lsv.SelectedItems.Count * lsv.GetItemRect(0).Height;
      }
      lstImage.ImageSize = new Size(iWdt, iHgt);
      if (imgListDrag.Imagelist != null)
        imgListDrag.Imagelist.Dispose();
      imgListDrag.Imagelist = lstImage;

      Bitmap myBitmap = new Bitmap(lstImage.ImageSize.Width, lstImage.ImageSize.Height);
      Graphics myGraphics = Graphics.FromImage(myBitmap);

      lstImage.Images.Clear();
      myGraphics.FillRectangle(SystemBrushes.Highlight, 0, 0, myBitmap.Width, myBitmap.Height);

      float y = 0;
      Brush brush = SystemBrushes.HighlightText;

      //Create selected items list
      Cards cs = new Cards(false);
      // Cards are taken by row index, which works because the collections are row-aligned with
      // their lists.
      if (lsv.Name == "lsvCards")
        foreach (ListViewItem lsvi in lsv.SelectedItems)
          cs.Add(m_Cards[lsvi.Index]);
      if (lsv.Name == "lsvPortion")
        foreach (ListViewItem lsvi in lsv.SelectedItems)
          cs.Add(m_Portion[lsvi.Index]);


      Font wordFont = cFont;
      Font translationFont = tFont;

      for (int i = 0; i < cs.Count; i++)
      {
        Card c = cs[i];

        float x = 0;


        if (c.Direction == TranslationDirections.Direct)
        {
          wordFont = cFont;
          translationFont = tFont;
        }
        else
        {
          wordFont = tFont;
          translationFont = cFont;
        }

        x += gDrawString(myGraphics, c.Word, wordFont, brush, x, y);
        x += gDrawString(myGraphics, " - ", lsv.Font, brush, x, y);

        int j = 1;
        foreach (Translation t in c.Translations)
        {
          x += gDrawString(myGraphics, j.ToString() + ") ", lsv.Font, brush, x, y);
          x += gDrawString(myGraphics, t.Text, translationFont, brush, x, y);
          x += gDrawString(myGraphics, "  ", lsv.Font, brush, x, y);
          j++;
        }

        // When three more rows would reach 256 px and cards remain, a "......... N cards" line is
        // drawn and i jumps to Count-2 so only the last card follows. E.g. 20 cards at 20 px:
        // after i=10, y=220 and 280>=256, so 20-10-2=8 cards are skipped and card 19 is drawn.
        if (lsv.Items.Count > 0)
        {
          y += lsv.GetItemRect(0).Height;
          if (y + 3 * lsv.GetItemRect(0).Height >= 256 && i < cs.Count - 1)
          {
            x = 0;
            x += gDrawString(myGraphics, "......... " + Convert.ToString(cs.Count - i-2) + " cards", lsv.Font, brush, x, y);
            y += lsv.GetItemRect(0).Height;
            i = cs.Count - 2;
          }
        }
      }

      myGraphics.Dispose();
      // Black is passed as the transparent colour, so black pixels of the bitmap do not show in
      // the drag image.
      lstImage.Images.Add(myBitmap, Color.Black);
    }

    /// <summary>
    /// Draws text at x,y and returns the width used, so callers add it to x. Text that ends under
    /// 256 px is drawn whole; if x is already past 255 nothing is drawn and 0 returned. Otherwise
    /// characters are added one at a time while they and "..." still fit within 255, then the
    /// shortened text and "..." are drawn.
    /// </summary>
    private float gDrawString(Graphics grph, string text, Font fnt, Brush brush, float x, float y)
    {
      float strWidth = grph.MeasureString(text, fnt).Width;
      if (strWidth + x < 256)
      {
        grph.DrawString(text, fnt, brush, x, y);
        return strWidth;
      }

      if (x > 255)
        return 0;

      strWidth = grph.MeasureString("...", fnt).Width;
      string txt = string.Empty;
      for (int i = 0; i < text.Length; i++)
      {
        if (x + grph.MeasureString(txt + text[i].ToString(), fnt).Width > 255 - strWidth)
          break;

        txt += text[i].ToString();
      }
      grph.DrawString(txt, fnt, brush, x, y);
      strWidth = grph.MeasureString(txt, fnt).Width;
      grph.DrawString("...", fnt, brush, strWidth + x, y);

      return strWidth + grph.MeasureString("...", fnt).Width;
    }
    #endregion

    #region eventhandlers
   
    private void btnAddCards_Click(object sender, System.EventArgs e)
    {
      AddCardsToPortion(true);
    }
    
    private void btnAddCard_Click(object sender, System.EventArgs e)
    {
      AddCardsToPortion(false);
    }

    private void btnDelCard_Click(object sender, System.EventArgs e)
    {
      DeleteCardsFromPortion(false);
    }

    private void btnDelCards_Click(object sender, System.EventArgs e)
    {
      DeleteCardsFromPortion(true);
    }

    /// <summary>
    /// Only "&gt;" follows the selection; "&gt;&gt;" depends just on whether the list has rows.
    /// </summary>
    private void lsvCards_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if(lsvCards.SelectedItems.Count > 0)
      {
        btnAddCard.Enabled = true;
        return;
      }

      btnAddCard.Enabled = false;
    }

    private void lsvPortion_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if(lsvPortion.SelectedItems.Count > 0)
      {
        btnDelCard.Enabled = true;
        return;
      }

      btnDelCard.Enabled = false;
    }

    /// <summary>
    /// m_Cards is null before OnLoad fills it or when no language is active. The index from GetCard
    /// is used directly as a row; a negative or out-of-range result selects the last row instead.
    /// </summary>
    private void txtFindCard_TextChanged(object sender, System.EventArgs e)
    {
      if (m_Cards != null)
      {
        lsvCards.SelectedItems.Clear();
        if (lsvCards.FocusedItem != null)
        {
          lsvCards.FocusedItem.Focused = false;
        }
        int index = m_Cards.GetCard(txtFindCard.Text, TranslationDirections.Direct);
        if (index < lsvCards.Items.Count && index >= 0)
        {
          lsvCards.Items[index].Selected = true;
          lsvCards.Items[index].Focused = true;
          lsvCards.EnsureVisible(index);
        }
        else
        {
          if (lsvCards.Items.Count > 0)
          {
            lsvCards.Items[lsvCards.Items.Count - 1].Selected = true;
            lsvCards.Items[lsvCards.Items.Count - 1].Focused = true;
            lsvCards.EnsureVisible(lsvCards.Items.Count - 1);
          }
        }
      }
    }

    /// <summary>
    /// When AutoSwitchKeyboard is "Yes" (the default), switches to the installed input language
    /// whose culture English name equals the language's Keyboard value; with no match the input
    /// language is unchanged.
    /// </summary>
    private void txtFindCard_Enter(object sender, System.EventArgs e)
    {
      m_DefLang = InputLanguage.CurrentInputLanguage;
      if (m_Config.GetSettingValue(m_Addin, "AutoSwitchKeyboard", "Yes") == "Yes")
      {
        Language lang = m_Inst.ActiveLanguage;
        if (lang != null)
        {
          InputLanguage il = null;
          foreach (InputLanguage item in InputLanguage.InstalledInputLanguages)
          {
            if (item.Culture.EnglishName == lang.Keyboard)
            {
              il = item;
              break;
            }
          }
          if (il != null)
          {
            InputLanguage.CurrentInputLanguage = il;
          }
        }
      }
    }

    private void txtFindCard_Leave(object sender, System.EventArgs e)
    {
      InputLanguage.CurrentInputLanguage = m_DefLang;
    }

    /// <summary>
    /// m_Portion must be set before LoadCards, which filters against it; m_Cards is fetched again
    /// because LoadCards removed cards from the old set.
    /// </summary>
    private void btnAutoCreate_Click(object sender, System.EventArgs e)
    {
      m_Portion = m_Inst.ActiveLanguage.Cards.CreatePortion(m_Inst.ActiveLanguage, m_Inst.LogStatistics, m_PortionCount, m_PassPoints).GetCards(TranslationDirections.Direct);
      m_Cards = m_Inst.ActiveLanguage.Cards.GetCards(TranslationDirections.Direct);
      LoadCards();
      LoadPortion();
      m_Modified = true;
    }

    /// <summary>
    /// Double-clicking a row moves the current selection, like "&gt;".
    /// </summary>
    private void lsvCards_DoubleClick(object sender, System.EventArgs e)
    {
      AddCardsToPortion(false);
    }

    private void lsvPortion_DoubleClick(object sender, System.EventArgs e)
    {
      DeleteCardsFromPortion(false);
    }    
    #endregion
  }
}
