/*
 * Tests that drive the Vocabulary Editor add-in through the manager's menus and its modal dialogs,
 * on a saved sample vocabulary. The sample holds five cards: direct cat (koshka, kot) and dog
 * (sobaka), plus their inverse mirrors. StartEditor must run first in every test, because it
 * starts the manager with the given settings and caches the editor form and its card list for
 * Rows, Select and Cards to read. Each UI.Dialogs call runs a menu action and passes each dialog
 * to the next handler in the order the dialogs open. Nested dialogs count too, so a handler list
 * follows the nesting depth-first. The tests then check the list rows, the status bar panels, the
 * card collection and the vocabulary's Modified flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RennoTra.AddinInterface;
using RennoTra.Controls;
using RennoTra.VocabularyData;
using Xunit;

namespace RennoTra.Tests
{
	/// <summary>The Vocabulary Editor as the manager loads it, on the sample vocabulary.</summary>
	public class EditorTests : ManagerHome
	{
		/// <summary>
		/// Set by StartEditor and shared by the helpers below; they are null until it runs.
		/// </summary>
		private frmManager manager;
		private Form editor;
		private ListView list;

		private void StartEditor(params string[] settings)
		{
			// Settings are name/value pairs, and a test's own pairs are appended after the
			// defaults. Here the defaults reopen the saved editor.mpv and show the editor add-in.
			manager = Start(new[] { "LastVocabulary", Saved("editor.mpv"), "VisibleAddin", "Vocabulary Editor" }.Concat(settings).ToArray());
			// Single throws unless exactly one open form has this name, so a missing editor fails
			// here rather than in a later assertion.
			editor = UI.All<Form>(manager).Single(f => f.Name == "frmWordsList");
			list = UI.Find<ListView>(editor, "lsvCards");
		}

		/// <summary>
		/// Read through ActiveLanguage on every access, so after a language switch it returns the
		/// new language's cards.
		/// </summary>
		private Cards Cards { get { return manager.ActiveLanguage.Cards; } }

		private string[] Rows()
		{
			// Each row is "word|translations|points", for example "cat|1) koshka; 2) kot|", where
			// the points column stays blank until statistics arrive.
			return list.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray();
		}

		private void Select(string word)
		{
			// First throws if the word is not among the rows shown in the current direction mode.
			ListViewItem row = list.Items.Cast<ListViewItem>().First(i => i.Text == word);
			row.Focused = true;
			// Clearing before selecting leaves this row as the only selected one, with focus on it
			// as well.
			list.SelectedItems.Clear();
			row.Selected = true;
		}

		/// <summary>
		/// Builds a handler for a dialog that needs one text field filled and one button clicked.
		/// </summary>
		private static Action<Form> Fill(string field, string text, string button)
		{
			return form =>
			{
				UI.Find<TextBox>(form, field).Text = text;
				UI.Button(form, button).PerformClick();
			};
		}

		[Fact]
		public void ListsTheActiveLanguagesCardsInEachDirection()
		{
			StartEditor();
			Assert.True(editor.Visible);
			// With no direction chosen, both directions are listed together in word order, five
			// rows for five cards.
			Assert.Equal(new[] { "cat|1) koshka; 2) kot|", "dog|1) sobaka|", "koshka|1) cat|", "kot|1) cat|", "sobaka|1) dog|" }, Rows());
			Assert.Equal("Cards: 5", manager.StatusBar.Panels[2].Text);
			UI.Click(manager, "View", "Direct Translation");
			// Direct mode keeps only the two direct cards, and inverse mode keeps the three
			// mirrors.
			Assert.Equal(new[] { "cat", "dog" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal("English-Direct", manager.StatusBar.Panels[1].Text);
			UI.Click(manager, "View", "Inverse Translation");
			Assert.Equal(3, list.Items.Count);
		}

		[Fact]
		public void PointsAndMemorizedMarksComeFromTheStatistics()
		{
			// With a passing mark of 5, the 6 bonus points logged for dog count it as memorized.
			StartEditor("PassingPoints", "5");
			manager.LogStatistics.Add(manager.ActiveLanguage, TranslationDirections.Direct, "dog").Add(new StatItem("Testing", true, "Bonus", 6));
			// Only the cards in this collection are sent with UpdateCardsInfo, so only dog's row
			// (Cards[1]) refreshes its points.
			Cards sent = new Cards(false);
			sent.Add(Cards[1]);
			manager.RaiseMessage(new AddinMessage("UpdateCardsInfo", sent));
			Assert.Equal("dog|1) sobaka|6", Rows()[1]);
			Assert.Equal(11, list.Items[1].StateImageIndex);
			Assert.Equal("Memorized: 1", manager.StatusBar.Panels[3].Text);

			Select("dog");
			UI.Dialogs(() => UI.Click(manager, "Edit", "Clear Statistics"), UI.Answer(DialogResult.Yes));
			// After clearing, the points column goes blank and the memorized count drops from 1 to
			// 0.
			Assert.Equal("dog|1) sobaka|", Rows()[1]);
			Assert.Equal("Memorized: 0", manager.StatusBar.Panels[3].Text);
			manager.RaiseMessage(new AddinMessage("LANGUAGE_CHANGED"));
			// A language reload shows the cleared points as 0 rather than blank.
			Assert.Equal("dog|1) sobaka|0", Rows()[1]);
		}

		[Fact]
		public void AddsACardWithATranslationArticleAndPhrase()
		{
			StartEditor();
			// Five dialogs open here. The card form's Add opens the translation form, and its Edit
			// opens the details form. The details form's Add Phrase and Edit Phrase open the last
			// two forms, before that form's OK and then the card form's OK close them.
			bool[] disposed = UI.Dialogs(() => UI.Click(manager, "Edit", "Add Card"),
				form =>
				{
					UI.Find<TextBox>(form, "txtWord").Text = "mouse";
					UI.Find<TextBox>(form, "txtTranscription").Text = "maus";
					UI.Button(form, "Add").PerformClick();
					UI.Button(form, "Edit").PerformClick();
					UI.Button(form, "OK").PerformClick();
				},
				Fill("txtTranslation", "mysh", "OK"),
				form =>
				{
					// Index 1 in both combos selects "the" and "n", as asserted below.
					UI.Find<ComboBox>(form, "cmbArticle").SelectedIndex = 1;
					UI.Find<ComboBox>(form, "cmbGrammar").SelectedIndex = 1;
					UI.Item(form, "Add Phrase").PerformClick();
					UI.Item(form, "Edit Phrase").PerformClick();
					UI.Button(form, "OK").PerformClick();
				},
				form =>
				{
					UI.Find<TextBox>(form, "txtText").Text = "grey mouse";
					UI.Find<TextBox>(form, "txtTranslation").Text = "mysh";
					UI.Button(form, "OK").PerformClick();
				},
				Fill("txtTranslation", "seraya mysh", "OK"));
			// The test expects every one of the five dialogs to be disposed.
			Assert.Equal(Enumerable.Repeat(true, 5), disposed);
			Card mouse = Cards[Cards.GetCard(new Card(TranslationDirections.Direct, "mouse"))];
			Assert.Equal("maus", mouse.Transcription);
			Translation mysh = mouse.Translations.Cast<Translation>().Single();
			Assert.Equal("the", mysh.Article.Name);
			Assert.Equal("n", mysh.GrammaticalTerm.Name);
			Assert.Equal("seraya mysh", mysh.Phrases[0].Translation);
			// Adding the direct card also creates the inverse card "mysh", which carries the
			// transcription of the word it translates.
			Card inverse = Cards[Cards.GetCard(new Card(TranslationDirections.Inverse, "mysh"))];
			Assert.Equal("maus", inverse.Translations[0].Transcription);
			Assert.Contains("mouse|1) mysh|", Rows());
			Assert.True(manager.ActiveVocabulary.Modified);
		}

		[Fact]
		public void AnEmptyWordIsRefusedAndCancelAddsNothing()
		{
			StartEditor();
			List<string> said = new List<string>();
			bool[] disposed = UI.Dialogs(() => UI.Click(manager, "Edit", "Add Card"),
				form =>
				{
					UI.Button(form, "OK").PerformClick();
					// Records whether the card form survived an OK with an empty word.
					said.Add(form.Visible ? "still open" : "closed");
					UI.Button(form, "Cancel").PerformClick();
				}, UI.Answer(DialogResult.OK, said));
			// The error box is answered before the handler records "still open", so its entry
			// comes first.
			Assert.Equal(new[] { "Incorrect Data", "still open" }, said);
			Assert.Equal(new[] { true, true }, disposed);
			Assert.Equal(5, Cards.Count);
			Assert.False(manager.ActiveVocabulary.Modified);
		}

		[Fact]
		public void EditingACardChangesOnlyItAndItsMirrors()
		{
			StartEditor();
			// Marks koshka's transcription so the test can check that editing the card keeps
			// translations it did not touch.
			Cards[0].Translations[0].Transcription = "koshka-tr";
			Select("cat");
			UI.Dialogs(() => UI.Click(manager, "Edit", "Edit Card"),
				form =>
				{
					UI.Find<TextBox>(form, "txtWord").Text = "kitty";
					ListView translations = UI.Find<ListView>(form, "lsvTranslations");
					translations.Items[0].Selected = true;
					// Edit opens the translation form, which the second handler confirms
					// unchanged; Delete then removes kot.
					UI.Button(form, "Edit").PerformClick();
					translations.Items[1].Selected = true;
					UI.Button(form, "Delete").PerformClick();
					UI.Button(form, "OK").PerformClick();
				}, form => UI.Button(form, "OK").PerformClick());
			// Renaming cat and dropping kot leaves kitty with one translation, mirrored by koshka,
			// and removes the kot card.
			Assert.Equal(new[] { "dog|1) sobaka|", "kitty|1) koshka|", "koshka|1) kitty|", "sobaka|1) dog|" }, Rows());
			Assert.Equal(new[] { "D:dog", "D:kitty", "I:koshka", "I:sobaka" }, Sample.Words(Cards));
			Assert.Equal("koshka-tr", Cards[1].Translations[0].Transcription);

			Select("kitty");
			UI.Dialogs(() => UI.Click(manager, "Edit", "Edit Card"), form => UI.Button(form, "Cancel").PerformClick());
			Assert.Equal("kitty", Cards[1].Word);

			UI.Click(manager, "View", "Inverse Translation");
			Select("sobaka");
			// Renaming an inverse card rewrites the matching translation text of the direct card,
			// dog, which now sorts to Cards[0].
			Assert.Equal(new[] { true }, UI.Dialogs(() => UI.Click(manager, "Edit", "Edit Card"), Fill("txtWord", "psina", "OK")));
			Assert.Equal(new[] { "D:dog", "D:kitty", "I:koshka", "I:psina" }, Sample.Words(Cards));
			Assert.Equal("psina", Cards[0].Translations[0].Text);
			Assert.Equal(new[] { "koshka", "psina" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
		}

		[Fact]
		public void DeletingACardRemovesItsMirrorsInEachDirectionMode()
		{
			StartEditor();
			Select("dog");
			UI.Dialogs(() => UI.Click(manager, "Edit", "Delete Card"), UI.Answer(DialogResult.Yes));
			// Deleting dog also removes its mirror sobaka, which leaves three rows.
			Assert.Equal(new[] { "D:cat", "I:koshka", "I:kot" }, Sample.Words(Cards));
			Assert.Equal(3, list.Items.Count);

			UI.Click(manager, "View", "Inverse Translation");
			Select("kot");
			UI.Dialogs(() => UI.Click(manager, "Edit", "Delete Card"), UI.Answer(DialogResult.Yes));
			Assert.Equal(new[] { "D:cat", "I:koshka" }, Sample.Words(Cards));
			// Deleting the mirror kot also strips kot from cat's translations, leaving only
			// koshka.
			Assert.Equal("1) koshka", Cards[0].Translations.Cast<Translation>().Select(t => "1) " + t.Text).Single());

			// Still in inverse view, so the new card "pyos" is inverse, and its translation
			// creates the direct mirror "hound".
			UI.Dialogs(() => UI.Click(manager, "Edit", "Add Card"),
				form =>
				{
					UI.Find<TextBox>(form, "txtWord").Text = "pyos";
					UI.Button(form, "Add").PerformClick();
					UI.Button(form, "OK").PerformClick();
				},
				form =>
				{
					UI.Find<TextBox>(form, "txtTranslation").Text = "hound";
					UI.Find<TextBox>(form, "txtTranscr").Text = "haund";
					UI.Button(form, "OK").PerformClick();
				});
			Assert.Equal(new[] { "D:cat", "D:hound", "I:koshka", "I:pyos" }, Sample.Words(Cards));
			// The transcription typed into the translation form ends up on the direct mirror
			// hound, which is Cards[1] in word order.
			Assert.Equal("haund", Cards[1].Transcription);
			Assert.Equal(new[] { "koshka", "pyos" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
		}

		[Fact]
		public void FastGoFindsAWordAndItsCheckHidesIt()
		{
			StartEditor();
			TextBox find = UI.Find<TextBox>(editor, "txtFindWord");
			// Typing a prefix focuses the first row that matches it, and only sobaka starts with
			// "so".
			find.Text = "so";
			Assert.Equal("sobaka", list.FocusedItem.Text);
			UI.Click(manager, "View", "FastGo");
			Assert.False(find.Visible);
			// Hiding the FastGo box is stored under the editor add-in's own settings section.
			Assert.Equal("No", manager.Config.GetSettingValue(Addin("Vocabulary Editor"), "FastGoVisible", ""));
			UI.Click(manager, "View", "Toolbars", "Vocabulary Editor");
			Assert.Equal(3, UI.All<CommandBar>(manager).Count(b => b.Visible));
		}

		[Fact]
		public void TheListsContextMenuChangesLanguageAndDirection()
		{
			StartEditor();
			manager.ActiveVocabulary.Languages.Add(new Language("German"));
			// Both messages are raised so the manager and the editor pick up the new language.
			manager.RaiseMessage(new AddinMessage("VOCABULARY_CHANGED"));
			manager.RaiseMessage(new AddinMessage("LANGUAGE_CHANGED"));
			UI.Dialogs(() => UI.Click(manager, "File", "Save Vocabulary As"), UI.FileName("languages.mpv"));
			CommandContextMenu menu = (CommandContextMenu)list.ContextMenu;
			menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Direct Translation").PerformClick();
			// DoEvents processes pending window messages before the list is read.
			Application.DoEvents();
			Assert.Equal(2, list.Items.Count);
			menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "German").PerformClick();
			Application.DoEvents();
			Assert.Equal("German", manager.ActiveLanguage.Name);
			Assert.Equal(0, list.Items.Count);
			// Add Card stays enabled for a language that has no cards.
			Assert.False(menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&Add Card").Enabled == false);
			// A language with cards, but none in the direction shown, shows an empty list.
			manager.ActiveLanguage.Cards.Add(new Card(TranslationDirections.Direct, "Hund"));
			menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Inverse Translation").PerformClick();
			Application.DoEvents();
			Assert.Equal(0, list.Items.Count);
		}

		[Fact]
		public void CreatePortionMovesCardsAndOnlyOkStoresThem()
		{
			StartEditor();
			// The practice made a portion of every card when it started.
			Assert.Equal(2, Cards.Portion.GetCards(TranslationDirections.Direct).Count);
			// Empties the portion, then moves the first card into it, so the dialog lists one
			// portion row.
			Action<Form> keepFirst = form =>
			{
				UI.Find<Button>(form, "btnDelCards").PerformClick();
				ListView cards = UI.Find<ListView>(form, "lsvCards");
				cards.SelectedItems.Clear();
				cards.Items[0].Selected = true;
				cards.Items[0].Focused = true;
				UI.Find<Button>(form, "btnAddCard").PerformClick();
				Assert.Equal(1, UI.Find<ListView>(form, "lsvPortion").Items.Count);
			};
			UI.Dialogs(() => UI.Click(manager, "Edit", "Create Portion"), form => { keepFirst(form); UI.Find<Button>(form, "btnCancel").PerformClick(); });
			// Cancel leaves the portion made at start untouched.
			Assert.Equal(2, Cards.Portion.GetCards(TranslationDirections.Direct).Count);
			UI.Dialogs(() => UI.Click(manager, "Edit", "Create Portion"), form => { keepFirst(form); UI.Find<Button>(form, "btnOk").PerformClick(); });
			// After OK the stored portion holds cat together with its two inverse mirrors, even
			// though the dialog listed a single row.
			Assert.Equal(new[] { "D:cat", "I:koshka", "I:kot" }, Sample.Words(Cards.Portion));
			Assert.True(manager.ActiveVocabulary.Modified);

			UI.Dialogs(() => UI.Click(manager, "Edit", "Create Portion"), form =>
			{
				// Auto-create puts both direct cards back into the portion.
				UI.Find<Button>(form, "btnAutoCreate").PerformClick();
				UI.Find<Button>(form, "btnOk").PerformClick();
			});
			Assert.Equal(2, Cards.Portion.GetCards(TranslationDirections.Direct).Count);
		}

		[Fact]
		public void VocabularyPropertiesApplyOnlyOnOk()
		{
			StartEditor();
			UI.Dialogs(() => UI.Click(manager, "File", "Vocabulary Properties"), form =>
			{
				UI.Find<TextBox>(form, "txtName").Text = "Edited";
				TabControl tabs = UI.All<TabControl>(form).Single();
				// Tab 2 holds the languages, and tab 3 holds the articles.
				tabs.SelectedIndex = 2;
				ListBox languages = UI.Find<ListBox>(form, "lstLanguages");
				// Each list's Add and Remove buttons are told apart by their Tag, which references
				// the list they act on.
				UI.All<Button>(form).First(b => b.Tag == languages && b.Text == "&Add").PerformClick();
				// The new language's name box is the last one created.
				UI.All<TextBox>(form).Where(t => t.Name == "txtLanguageName").Last().Text = "German";
				tabs.SelectedIndex = 3;
				ListBox articles = UI.Find<ListBox>(form, "lstArticles");
				articles.SelectedIndex = 0;
				UI.All<Button>(form).First(b => b.Tag == articles && b.Text == "&Remove").PerformClick();
				UI.Button(form, "OK").PerformClick();
			});
			Vocabulary voc = manager.ActiveVocabulary;
			Assert.Equal("Edited", voc.Name);
			Assert.Equal(new[] { "English", "German" }, voc.Languages.Cast<Language>().Select(l => l.Name));
			Assert.Equal(0, voc.Articles.Count);
			Assert.True(voc.Modified);
			// The applied language also gets its own item in the View menu.
			Assert.NotNull(UI.Item(manager, "View", "German"));

			UI.Dialogs(() => UI.Click(manager, "File", "Vocabulary Properties"), form =>
			{
				UI.Find<TextBox>(form, "txtName").Text = "Dropped";
				UI.Button(form, "Cancel").PerformClick();
			});
			Assert.Equal("Edited", voc.Name);
		}

		[Fact]
		public void SelectingAnArticleOrTermInThePropertiesLeavesItAsItWas()
		{
			StartEditor();
			UI.Dialogs(() => UI.Click(manager, "File", "Vocabulary Properties"), form =>
			{
				TabControl tabs = UI.All<TabControl>(form).Single();
				foreach (string name in new[] { "lstArticles", "lstGrammar" })
				{
					// Tab 3 holds the articles and tab 4 holds the grammar terms. Each gets a new
					// blank entry before the first item is selected.
					tabs.SelectedIndex = name == "lstArticles" ? 3 : 4;
					ListBox items = UI.Find<ListBox>(form, name);
					UI.All<Button>(form).First(b => b.Tag == items && b.Text == "&Add").PerformClick();
					items.SelectedIndex = 0;
				}
				UI.Button(form, "OK").PerformClick();
			});
			Vocabulary voc = manager.ActiveVocabulary;
			// Selecting the first item leaves it unchanged, and the added entries keep their
			// default names with empty descriptions.
			Assert.Equal(new[] { "the:definite", "New Article:" }, voc.Articles.Cast<Article>().Select(a => a.Name + ":" + a.Description));
			Assert.Equal(new[] { "n:noun", "New Term:" }, voc.Grammar.Cast<GrammaticalTerm>().Select(t => t.Name + ":" + t.Description));
		}

		[Fact]
		public void EditsAreThereAfterSavingAndReopening()
		{
			StartEditor();
			Select("cat");
			// Deleting cat also removes its mirrors koshka and kot.
			UI.Dialogs(() => UI.Click(manager, "Edit", "Delete Card"), UI.Answer(DialogResult.Yes));
			UI.Click(manager, "File", "Save Vocabulary");
			// The dialog that New Vocabulary opens is answered with Cancel.
			UI.Dialogs(() => UI.Click(manager, "File", "New Vocabulary"), UI.Answer(DialogResult.Cancel));
			Assert.Equal(0, list.Items.Count);
			UI.Dialogs(() => UI.Click(manager, "File", "Open Vocabulary"), UI.FileName("editor.mpv"));
			// Only dog and its mirror remain after reopening, so the deletion was written to
			// editor.mpv.
			Assert.Equal(new[] { "dog|1) sobaka|", "sobaka|1) dog|" }, Rows());
		}
	}
}
