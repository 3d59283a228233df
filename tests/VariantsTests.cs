/*
 * Drives the Variants practice add-in through the running manager window. StartPractice saves the
 * sample vocabulary as a binary file, starts the manager with Variants visible and the Direct
 * direction, then finds the practice form and its statistics log among the manager's controls.
 * Tests act by clicking named buttons and pumping messages, then read the word label, the answer
 * panel, the log's counters and the points in the manager's LogStatistics. The three fields are
 * set only by StartPractice, so each test must call it before any other helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RennoTra.AddinInterface;
using RennoTra.Controls;
using RennoTra.VocabularyData;
using Xunit;

namespace RennoTra.Tests
{
	/// <summary>The Variants practice as the manager loads it, on the sample vocabulary, asking Direct cards.</summary>
	public class VariantsTests : ManagerHome
	{
		/// <summary>
		/// Set by StartPractice for the current test and null before it; each test starts its own
		/// manager in its own temporary home.
		/// </summary>
		private frmManager manager;
		private Form practice;
		private StatisticsLog log;

		private void StartPractice(params string[] settings)
		{
			// Extra settings are name/value pairs appended after the defaults, so Start stores
			// them after the defaults in the same order.
			manager = Start(new[] { "LastVocabulary", Saved("practice.mpv"), "VisibleAddin", "Variants", "TranslationDirection", "Direct" }.Concat(settings).ToArray());
			// Single throws unless exactly one child form named frmVariants is found.
			practice = UI.All<Form>(manager).Single(f => f.Name == "frmVariants");
			log = UI.All<StatisticsLog>(practice).Single();
		}

		/// <summary>
		/// These settings are stored against the Variants add-in, not the manager, and take effect
		/// when btnPractice builds the new practice. The arguments must come in pairs, or reading i
		/// + 1 runs past the end of the array.
		/// </summary>
		private void NewPractice(params string[] addinSettings)
		{
			for (int i = 0; i < addinSettings.Length; i += 2)
				manager.Config.SetSettingValue(Addin("Variants"), addinSettings[i], addinSettings[i + 1]);
			Press("btnPractice");
		}

		private void Press(string button)
		{
			// The click is followed by DoEvents so that queued UI work has run before the test
			// reads any control.
			UI.Find<Button>(practice, button).PerformClick();
			Application.DoEvents();
		}

		private Label Word { get { return UI.Find<Label>(practice, "lblWord"); } }
		private Panel Variants { get { return UI.Find<Panel>(practice, "pnlVariants"); } }

		/// <summary>
		/// Net score for the word in the active language and direction: the Testing Bonus sum minus
		/// the Testing Penalty sum. A word with no items yet counts as 0.
		/// </summary>
		private int Points(TranslationDirections direction, string word)
		{
			StatItems items = manager.LogStatistics[manager.ActiveLanguage, direction, word];
			return items == null ? 0 : items.Sum("Testing", "Bonus") - items.Sum("Testing", "Penalty");
		}

		private string Summary()
		{
			// The practice shows its end-of-practice summary, or its request for a new portion, in
			// the one rich text box inside the answer panel.
			return UI.All<RichTextBox>(Variants).Single().Text;
		}

		[Fact]
		public void ARightAnswerScoresTheCardAndReachesTheEditor()
		{
			StartPractice();
			Assert.Equal(practice.Text, manager.StatusBar.Panels[0].Text);
			string word = Word.Text;
			Assert.Contains(word, new[] { "cat", "dog" });
			Assert.Equal(word == "cat" ? "kat" : "dog", UI.Find<Label>(practice, "lblTranscription").Text);
			RadioButton[] answers = UI.All<RadioButton>(Variants).ToArray();
			Assert.Equal(new[] { "koshka, kot", "sobaka" }, answers.Select(r => r.Text).OrderBy(t => t));
			Assert.All(answers, r => Assert.True(r.Width > TextRenderer.MeasureText(r.Text, r.Font).Width, r.Text + " is cut"));
			// The right radio button is found by matching its Tag to the word label's Tag, not by
			// text, because a card's translations are joined into one text, such as "koshka, kot".
			answers.Single(r => (int)r.Tag == (int)Word.Tag).Checked = true;
			Press("btnCheck");
			Assert.Equal(1, log.RightAnswers);
			Assert.Equal(2, log.CurrentVariant);
			// A right answer is worth 6 points, and the words list form shows that score in the
			// card's third column.
			Assert.Equal(6, Points(TranslationDirections.Direct, word));
			ListView list = UI.Find<ListView>(UI.All<Form>(manager).Single(f => f.Name == "frmWordsList"), "lsvCards");
			Assert.Equal("6", list.Items.Cast<ListViewItem>().Single(i => i.Text == word).SubItems[2].Text);
		}

		[Fact]
		public void AWrongAnswerIsStruckOutShowsTheRightOneAndWithDoublePenaltyCostsBothCards()
		{
			StartPractice();
			// With DoublePenalty, a wrong choice costs 4 points for the asked card and 4 more for
			// the card whose translation was chosen.
			NewPractice("DoublePenalty", "Yes");
			string word = Word.Text, other = word == "cat" ? "dog" : "cat";
			RadioButton wrong = UI.All<RadioButton>(Variants).Single(r => (int)r.Tag != (int)Word.Tag);
			wrong.Checked = true;
			Press("btnCheck");
			Assert.Equal(1, log.WrongAnswers);
			Assert.Equal(-4, Points(TranslationDirections.Direct, word));
			Assert.Equal(-4, Points(TranslationDirections.Direct, other));
			Label struck = UI.All<Label>(Variants).Single(l => l.Text == wrong.Text);
			Assert.True(struck.Font.Strikeout);
			// The right card, then its transcription, each after the one before.
			Label hint = UI.All<Label>(Variants).Where(l => l.Text == other).OrderBy(l => l.Left).First();
			// The shown right answer must start to the right of every radio button. Its
			// transcription, the "[" label on the same row, must start after the measured width of
			// the answer text.
			Assert.True(hint.Left >= UI.All<RadioButton>(Variants).Max(r => r.Right));
			Assert.True(UI.All<Label>(Variants).Single(l => l.Text == "[" && l.Top == hint.Top).Left >= hint.Left + TextRenderer.MeasureText(other, hint.Font).Width);
			Assert.Contains("Double Penalty: True", log.Controls.OfType<RichTextBox>().Single().Text);
		}

		[Fact]
		public void OneOfTranslationsAsksWithCheckBoxes()
		{
			StartPractice();
			// In OneOfTranslations mode each translation gets its own check box, so cat's two
			// translations appear separately. Checking all of the asked card's translations counts
			// as one right answer worth 10 points.
			NewPractice("TestingMode", "OneOfTranslations");
			CheckBox[] answers = UI.All<CheckBox>(Variants).ToArray();
			Assert.Equal(new[] { "koshka", "kot", "sobaka" }, answers.Select(c => c.Text).OrderBy(t => t));
			Card card = manager.ActiveLanguage.Cards[manager.ActiveLanguage.Cards.GetCard(new Card(TranslationDirections.Direct, Word.Text))];
			foreach (CheckBox answer in answers.Where(c => card.Translations.Cast<Translation>().Any(t => t.Text == c.Text)))
				answer.Checked = true;
			Assert.True(UI.Find<Button>(practice, "btnCheck").Enabled);
			Press("btnCheck");
			Assert.Equal(1, log.RightAnswers);
			Assert.Equal(10, Points(TranslationDirections.Direct, card.Word));
		}

		[Fact]
		public void SkipMemorizedAndNewPracticeMoveTheCounters()
		{
			StartPractice();
			// Skipping moves to the next variant but does not count a processed card. Memorizing
			// counts the card as memorized and gives it 18 points. A new practice resets both
			// counters.
			Press("btnSkip");
			Assert.Equal(2, log.CurrentVariant);
			Assert.Equal(0, log.ProcessedVariants);
			string word = Word.Text;
			Press("btnMemorize");
			Assert.Equal(1, log.MemorizedVariants);
			Assert.Equal(18, Points(TranslationDirections.Direct, word));
			NewPractice();
			Assert.Equal(1, log.CurrentVariant);
			Assert.Equal(0, log.MemorizedVariants);
		}

		[Fact]
		public void ThePracticeEndsWithASummaryAfterThePlannedQuestionsOrWhenAllIsMemorized()
		{
			StartPractice();
			// With TestingCards set to 1, a single skip ends the practice, the summary appears and
			// Check is disabled.
			NewPractice("TestingCards", "1");
			Press("btnSkip");
			Assert.Contains("You have finished Practice Successfully!", Summary());
			Assert.Contains("Cards Processed: 0", Summary());
			Assert.Contains("Cards Skipped: 1", Summary());
			Assert.False(UI.Find<Button>(practice, "btnCheck").Enabled);

			foreach (string word in new[] { "cat", "dog" })
				manager.LogStatistics.Add(manager.ActiveLanguage, TranslationDirections.Direct, word).Add(new StatItem("Testing", true, "Bonus", 18));
			manager.ActiveLanguage.Cards.Portion = new Cards(false);
			NewPractice();
			Assert.Contains("You are Memorized all Cards for English", Summary());
		}

		[Fact]
		public void PortionModesDecideWhichCardsAreAsked()
		{
			// Under manual portion creation the practice asks for a portion. With proportioning
			// off, both cards are asked and the portion stays empty. Under automatic creation with
			// PortionCards 1, a single direct card enters the portion and is offered.
			StartPractice("PortionCreating", "ManualPortionCreate");
			Assert.Contains("Create new Portion", Summary());

			manager.Config.SetSettingValue("EnableProportioning", "No");
			NewPractice();
			Assert.Equal(2, UI.All<RadioButton>(Variants).Count());
			Assert.Equal(0, manager.ActiveLanguage.Cards.Portion.Count);

			manager.Config.SetSettingValue("EnableProportioning", "Yes");
			manager.Config.SetSettingValue("PortionCreating", "AutomaticAddNewCard");
			manager.Config.SetSettingValue("PortionCards", "1");
			NewPractice();
			Assert.Equal(1, manager.ActiveLanguage.Cards.Portion.GetCards(TranslationDirections.Direct).Count);
			Assert.Single(UI.All<RadioButton>(Variants));
		}

		[Fact]
		public void TheStatisticsLogFollowsItsCheckAndTheDirectionItsMenu()
		{
			StartPractice();
			UI.Click(manager, "View", "Statistics Log");
			Assert.False(log.Visible);
			Assert.False(UI.Item(manager, "View", "Statistics Log").Checked);
			UI.Click(manager, "View", "Inverse Translation");
			foreach (string word in new[] { "koshka", "kot", "sobaka" })
				manager.LogStatistics.Add(manager.ActiveLanguage, TranslationDirections.Inverse, word).Add(new StatItem("Testing", true, "Bonus", 6));
			NewPractice();
			Assert.Contains(Word.Text, new[] { "koshka", "kot", "sobaka" });
			Assert.Equal("6", UI.Find<Label>(practice, "lblFScores").Text);
			Assert.Contains("Test Direction: Inverse", log.Controls.OfType<RichTextBox>().Single().Text);
			// Hiding the main form stores the log's hidden state as the add-in's ShowStatistics
			// setting "No".
			manager.RaiseMessage(new AddinMessage("HideMainForm"));
			Assert.Equal("No", manager.Config.GetSettingValue(Addin("Variants"), "ShowStatistics", ""));

			// A practice built as a window of its own, then embedded, gets its log's check too.
			using (Form single = (Form)Activator.CreateInstance(practice.GetType(), new object[] { false }))
			{
				// The practice's type is reached only through practice.GetType(), so the embedding
				// message is sent to the new form by reflection.
				practice.GetType().GetMethod("PreProcessMessage", new[] { typeof(AddinMessage) }).Invoke(single, new object[] { new AddinMessage("SHOW_AS_EMBEDED_FORM") });
				manager.AddControl(new AddinControl(AddinControlPlace.MainMenu_Window, AddinControlStyle.MenuItem, single));
				single.Show();
				Assert.True(UI.Item(manager, "View", "Statistics Log").Visible);
				single.Hide();
			}
		}

		[Fact]
		public void TestingModeQueryAnswersAndARunShowsANewPractice()
		{
			StartPractice("VisibleAddin", "Vocabulary Editor");
			IAddin variants = Addin("Variants");
			// A RUN_TEST_MODE message whose body is IsSupportTestingMode is a query. Variants
			// answers by replacing the body with "OK", while the Vocabulary Editor leaves it
			// unchanged.
			AddinMessage query = new AddinMessage("RUN_TEST_MODE", "IsSupportTestingMode");
			variants.ProcessMessage(query);
			Assert.Equal("OK", query.Body);
			query = new AddinMessage("RUN_TEST_MODE", "IsSupportTestingMode");
			Addin("Vocabulary Editor").ProcessMessage(query);
			Assert.Equal("IsSupportTestingMode", query.Body);

			Press("btnSkip");
			// A bare RUN_TEST_MODE after a skip starts a fresh practice: the status bar shows the
			// practice title and the counter is back at 1.
			variants.ProcessMessage(new AddinMessage("RUN_TEST_MODE"));
			Application.DoEvents();
			Assert.Equal(practice.Text, manager.StatusBar.Panels[0].Text);
			Assert.Equal(1, log.CurrentVariant);
		}
	}
}
