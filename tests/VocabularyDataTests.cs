/*
 * Tests the vocabulary data layer on a small sample: one English language holding two direct
 * cards, which the card collection pairs with inverse cards for their translations. The tests
 * check XML and binary files, card lists that keep direct and inverse cards in step, portions and
 * testing variants, per-word statistics and their files, and Synchronize applying edited clones
 * back to the originals. TempHome points LocalApplicationData and the working folder at a fresh
 * temporary folder; StatisticsTests and the manager tests in the same namespace inherit it, so
 * their files never touch the real profile.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RennoTra.VocabularyData;
using Xunit;

namespace RennoTra.Tests
{
	/// <summary>A vocabulary as the editor builds it: one language, direct cards, articles, terms and phrases.</summary>
	public static class Sample
	{
		/// <summary>
		/// cat has two translations, koshka (with article, grammatical term and one phrase) and
		/// kot; dog has one, sobaka. Only direct cards are added, yet the tests find five cards
		/// afterwards: D:cat, D:dog, I:koshka, I:kot, I:sobaka.
		/// </summary>
		public static Vocabulary Vocabulary()
		{
			Vocabulary voc = new Vocabulary();
			voc.Name = "Sample";
			voc.Author = "Author";
			voc.NativeLanguage.Name = "Russian";
			voc.Articles.Add(new Article("the", "definite"));
			voc.Grammar.Add(new GrammaticalTerm("n", "noun"));
			Language lang = new Language("English", "en");
			voc.Languages.Add(lang);
			Card cat = new Card(TranslationDirections.Direct, "cat", "kat");
			Translation koshka = new Translation("koshka", voc.Articles["the"]);
			koshka.GrammaticalTerm = voc.Grammar["n"];
			koshka.Phrases = new Phrases();
			koshka.Phrases.Add(new Phrase("black cat", "chernaya koshka"));
			cat.Translations.Add(koshka);
			cat.Translations.Add(new Translation("kot"));
			lang.Cards.Add(cat);
			Card dog = new Card(TranslationDirections.Direct, "dog", "dog");
			dog.Translations.Add(new Translation("sobaka"));
			lang.Cards.Add(dog);
			return voc;
		}

		public static string[] Words(Cards cards)
		{
			// Each card is labelled by the first letter of its direction's name and its word, for
			// example "D:cat" or "I:koshka". The order follows the collection, which the tests
			// expect sorted by direction and then by word.
			string[] words = new string[cards.Count];
			for (int i = 0; i < cards.Count; i++)
				words[i] = cards[i].Direction.ToString()[0] + ":" + cards[i].Word;
			return words;
		}
	}

	public class VocabularyFileTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own folder, which
		/// Dispose deletes with all its contents.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "rt-voc-" + Guid.NewGuid().ToString("N"));

		public VocabularyFileTests() { Directory.CreateDirectory(dir); }
		public void Dispose() { Directory.Delete(dir, true); }

		[Fact]
		public void SavedVocabularyLoadsBackAsXmlAndBinary()
		{
			Vocabulary voc = Sample.Vocabulary();
			Language lang = voc.Languages[0];
			// dog is put in the portion so that the portion's survival through both file formats
			// can be checked.
			lang.Cards.Portion.Add(lang.Cards[lang.Cards.GetCard("dog", TranslationDirections.Direct)]);
			// kot's translation transcription is set here; the card's own transcription "kat" is
			// expected to reappear on the translation of the inverse kot card.
			lang.Cards[0].Translations[1].Transcription = "kot-tr";
			voc.Modified = true;
			Assert.True(voc.SaveXml(Path.Combine(dir, "v.xml")));
			// A successful save clears Modified.
			Assert.False(voc.Modified);
			Assert.True(voc.SaveBinary(Path.Combine(dir, "v.mpv")));

			// The same checks run on the XML copy and on the binary copy.
			foreach (Vocabulary back in new[] { Vocabulary.LoadXml(Path.Combine(dir, "v.xml")), Vocabulary.LoadBinary(Path.Combine(dir, "v.mpv")) })
			{
				Assert.Equal("Sample", back.Name);
				Assert.Equal("Russian", back.NativeLanguage.Name);
				Assert.Equal("definite", back.Articles["the"].Description);
				Cards cards = back.Languages[0].Cards;
				Assert.Equal(new[] { "D:cat", "D:dog", "I:koshka", "I:kot", "I:sobaka" }, Sample.Words(cards));
				Translation koshka = cards[0].Translations[0];
				// Assert.Same requires the loaded translation to point at the loaded vocabulary's
				// own article and term objects, not at separate copies.
				Assert.Same(back.Articles["the"], koshka.Article);
				Assert.Same(back.Grammar["n"], koshka.GrammaticalTerm);
				Assert.Equal("chernaya koshka", koshka.Phrases[0].Translation);
				Assert.Equal("kat", cards[cards.GetCard("kot", TranslationDirections.Inverse)].Translations[0].Transcription);
				Assert.Equal("kot-tr", cards[0].Translations[1].Transcription);
				Assert.Equal(new[] { "D:dog" }, Sample.Words(back.Languages[0].Cards.Portion));
			}
		}

		[Fact]
		public void MissingOrBrokenFileLoadsAsNull()
		{
			// One file is truncated XML and the other is plain text. Missing and broken files are
			// both expected to load as null rather than throw.
			File.WriteAllText(Path.Combine(dir, "broken.xml"), "<Vocabulary Name=");
			File.WriteAllText(Path.Combine(dir, "broken.mpv"), "not binary");
			Assert.Null(Vocabulary.LoadXml(Path.Combine(dir, "none.xml")));
			Assert.Null(Vocabulary.LoadXml(Path.Combine(dir, "broken.xml")));
			Assert.Null(Vocabulary.LoadBinary(Path.Combine(dir, "none.mpv")));
			Assert.Null(Vocabulary.LoadBinary(Path.Combine(dir, "broken.mpv")));

			// A binary file of another type is refused before any object of that type is made.
			using (Stream stream = File.Create(Path.Combine(dir, "other.mpv")))
				new BinaryFormatter().Serialize(stream, new Other());
			Assert.Null(Vocabulary.LoadBinary(Path.Combine(dir, "other.mpv")));
			// Made is set only by Other's serialization constructor, so false shows that no Other
			// was built while loading.
			Assert.False(Other.Made);
		}

		[Serializable]
		private class Other : ISerializable
		{
			/// <summary>
			/// Static, so it is shared by every test in the process.
			/// </summary>
			public static bool Made;
			public Other() { }
			protected Other(SerializationInfo info, StreamingContext context) { Made = true; }
			public void GetObjectData(SerializationInfo info, StreamingContext context) { }
		}

		[Fact]
		public void SaveToAnUnwritablePathFailsAndKeepsModified()
		{
			Vocabulary voc = Sample.Vocabulary();
			voc.Modified = true;
			// The nested folders do not exist, so both saves fail, return false and leave Modified
			// set.
			Assert.False(voc.SaveXml(Path.Combine(dir, "no", "such", "v.xml")));
			Assert.False(voc.SaveBinary(Path.Combine(dir, "no", "such", "v.mpv")));
			Assert.True(voc.Modified);
		}
	}

	public class CardsTests
	{
		[Fact]
		public void AddUpdateRemoveKeepInverseCardsInStep()
		{
			Cards cards = Sample.Vocabulary().Languages[0].Cards;
			Card cat = cards[cards.GetCard(new Card(TranslationDirections.Direct, "cat"))];

			// The clone is edited and applied by index. Renaming cat to kitten and dropping kot
			// removes the inverse kot card and makes koshka's translation read kitten.
			Card edited = (Card)cat.Clone();
			edited.Word = "kitten";
			edited.Translations.RemoveAt(1);
			cards.Update(cards.IndexOf(cat), edited);
			Assert.Equal(new[] { "D:dog", "D:kitten", "I:koshka", "I:sobaka" }, Sample.Words(cards));
			Assert.Equal("kitten", cards[cards.GetCard("koshka", TranslationDirections.Inverse)].Translations[0].Text);

			Card inverse = new Card(TranslationDirections.Inverse, "pyos");
			inverse.Translations.Add(new Translation("dog"));
			// Adding an inverse card pyos translated as dog appends pyos to dog's direct
			// translations, after sobaka.
			cards.Add(inverse);
			Assert.Equal(new[] { "sobaka", "pyos" }, Array.ConvertAll(new[] { 0, 1 }, i => cards[cards.GetCard("dog", TranslationDirections.Direct)].Translations[i].Text));

			// A translation with no card of its own leaves the card where that one would stand.
			cards[cards.GetCard("dog", TranslationDirections.Direct)].Translations.Add(new Translation("kit"));
			// Removing dog also removes its inverse cards sobaka and pyos.
			cards.Remove(cards[cards.GetCard("dog", TranslationDirections.Direct)]);
			Assert.Equal(new[] { "D:kitten", "I:koshka" }, Sample.Words(cards));

			// A list that does not synchronize, as the editor's one-direction list, still takes the edit.
			Cards inverseCards = cards.GetCards(TranslationDirections.Inverse);
			Card renamed = (Card)inverseCards[0].Clone();
			renamed.Word = "kot";
			inverseCards.Update(0, renamed);
			// The edit made through the one-direction list reaches the full collection, where the
			// koshka card now reads kot.
			Assert.Equal("kot", cards[1].Word);
		}

		[Fact]
		public void AddingAnExistingWordMergesItsTranslations()
		{
			Cards cards = Sample.Vocabulary().Languages[0].Cards;
			Card again = new Card(TranslationDirections.Direct, "dog");
			again.Translations.Add(new Translation("pyos"));
			// Adding dog again does not add a second dog card; its translation pyos joins the
			// existing card, and an inverse pyos card is placed in order between kot and sobaka.
			cards.Add(again);
			Assert.Equal(new[] { "D:cat", "D:dog", "I:koshka", "I:kot", "I:pyos", "I:sobaka" }, Sample.Words(cards));
		}

		[Fact]
		public void GetCardAndGetCardsFindByWordPrefixAndDirection()
		{
			Cards cards = Sample.Vocabulary().Languages[0].Cards;
			// GetCard returns the card's index, or -1 when no card matches. GetCards filters by
			// word prefix, by direction, or by both.
			Assert.Equal(-1, cards.GetCard(new Card(TranslationDirections.Direct, "cow")));
			Assert.Equal(1, cards.GetCard(new Card(TranslationDirections.Direct, "dog")));
			Assert.Equal(new[] { "I:koshka", "I:kot" }, Sample.Words(cards.GetCards("ko", TranslationDirections.Inverse)));
			Assert.Equal(new[] { "I:koshka" }, Sample.Words(cards.GetCards("kosh", TranslationDirections.Inverse)));
			Assert.Equal(new[] { "I:koshka" }, Sample.Words(cards.GetCards("kosh")));
			Assert.Equal(new[] { "D:cat", "D:dog" }, Sample.Words(cards.GetCards(TranslationDirections.Direct)));
			Assert.Equal(3, cards.GetCards(TranslationDirections.Inverse).Count);
		}
	}

	public class PortionTests
	{
		/// <summary>
		/// Records one Testing item carrying both a Bonus and a Penalty for the word's direct card.
		/// </summary>
		private static void Score(Statistics stat, Language lang, string word, int bonus, int penalty)
		{
			StatItem item = new StatItem("Testing", true);
			item.Values.Add("Bonus", bonus);
			item.Values.Add("Penalty", penalty);
			stat.Add(lang, TranslationDirections.Direct, word).Add(item);
		}

		[Fact]
		public void CreatePortionSkipsLearnedCardsAndTakesTheirInverseCards()
		{
			Language lang = Sample.Vocabulary().Languages[0];
			Statistics stat = new Statistics();
			Score(stat, lang, "cat", 7, 2);
			// cat's net score is 5 (7 minus 2). With a last argument of 5, cat and its inverse
			// cards koshka and kot are left out. With 6, cat is taken along with its inverse
			// cards.
			Assert.Equal(new[] { "D:dog", "I:sobaka" }, Sample.Words(lang.Cards.CreatePortion(lang, stat, 2, 5)));
			Assert.Equal(new[] { "D:cat", "D:dog", "I:koshka", "I:kot", "I:sobaka" }, Sample.Words(lang.Cards.CreatePortion(lang, stat, 3, 6)));
		}

		[Fact]
		public void RestorePortionTopsUpTheGivenPortion()
		{
			Language lang = Sample.Vocabulary().Languages[0];
			Cards portion = new Cards(false);
			portion.Add(lang.Cards[0]);
			// The portion passed in is topped up in place and returned: cat is kept and dog and
			// sobaka are added. A second call with a smaller count leaves all three cards.
			Assert.Same(portion, lang.Cards.RestorePortion(lang, portion, new Statistics(), 2, 5));
			Assert.Equal(new[] { "D:cat", "D:dog", "I:sobaka" }, Sample.Words(portion));
			Assert.Equal(3, lang.Cards.RestorePortion(lang, portion, new Statistics(), 1, 5).Count);
		}

		[Fact]
		public void TestingVariantsAreDistinctCardsOfOneDirection()
		{
			Cards cards = Sample.Vocabulary().Languages[0].Cards;
			// Asking for 5 inverse variants returns only the 3 inverse cards that exist. A null
			// source returns an empty list.
			Cards variants = cards.GetTestingVariants(cards, TranslationDirections.Inverse, 5);
			Assert.Equal(3, variants.Count);
			Assert.All(Sample.Words(variants), w => Assert.StartsWith("I:", w));
			Assert.Equal(0, cards.GetTestingVariants(null, TranslationDirections.Direct, 2).Count);
		}
	}

	/// <summary>Points LocalApplicationData (data/) and the working folder (app/) at a new temporary folder.</summary>
	public class TempHome : IDisposable
	{
		/// <summary>
		/// The field initializers run before the constructor, so the old data folder and working
		/// folder are recorded before the constructor changes them. Both are process-wide and are
		/// restored in Dispose.
		/// </summary>
		protected readonly string home = Path.Combine(Path.GetTempPath(), "rt-home-" + Guid.NewGuid().ToString("N"));
		private readonly string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		private readonly string oldDir = Environment.CurrentDirectory;

		public TempHome()
		{
			Directory.CreateDirectory(Path.Combine(home, "app"));
			// Under data/, user-profile files land in data/RennoTra, as StatisticsTests checks.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
			Environment.CurrentDirectory = Path.Combine(home, "app");
		}

		public virtual void Dispose()
		{
			Environment.CurrentDirectory = oldDir;
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
			Directory.Delete(home, true);
		}
	}

	/// <summary>
	/// Inherits TempHome, so statistics files are written inside the temporary home.
	/// </summary>
	public class StatisticsTests : TempHome
	{

		[Fact]
		public void AggregateItemsAreSummedAndRemovedFromTheTotals()
		{
			StatItems items = new StatItems();
			StatItem first = new StatItem("Test", true, "Right", 2);
			items.Add(first);
			items.Add(new StatItem("Test", true, "Right", 3));
			items.Add(new StatItem("Test", false, "Right", 10));
			items.Add(new StatItem("Test", true, "Note", "text"));
			items.Add(new StatItem("Testing", true, "Right", 7));
			// Sum adds only items with the given name that were created with true: 2 + 3 = 5. The
			// false item's 10 and the Testing item's 7 are left out. Remove by item and by name
			// both update the totals.
			Assert.Equal(5, items.Sum("Test", "Right"));
			items.Remove(first);
			Assert.Equal(3, items.Sum("Test", "Right"));
			items.Remove("Test");
			Assert.False(items.Contains("Test"));
			Assert.Equal(0, items.Sum("Test", "Right"));
			Assert.Equal(7, items.Sum("Testing", "Right"));
		}

		[Fact]
		public void StatisticsAndLogAreSavedAndLoadedInBothPlaces()
		{
			Language lang = new Language("English");
			foreach (StatPlaces place in new[] { StatPlaces.UserProfile, StatPlaces.ProgramProfile })
			{
				Statistics stat = new Statistics();
				StatItem item = new StatItem("Testing", true, "Bonus", 4);
				item.Values.Add("Note", "text");
				item.ChildStatItems = new StatItems();
				item.ChildStatItems.Add(new StatItem("Answer", true, "Right", 1));
				stat.Add(lang, TranslationDirections.Inverse, "Koshka").Add(item);
				stat.Stats.Add(new StatItem("Session", true, "Cards", 2));
				Assert.True(stat.SaveStatistics(place));
				Assert.True(stat.SaveLog(place));

				Statistics back = new Statistics();
				Assert.True(back.LoadStatistics(place));
				// Words are matched without regard to case ("Koshka" is read back as "KOSHKA"),
				// but direction matters: the same word in Direct has no items.
				StatItems loaded = back[lang, TranslationDirections.Inverse, "KOSHKA"];
				Assert.Equal(4, loaded.Sum("Testing", "Bonus"));
				Assert.Equal("text", loaded["Testing"][0].Values["Note"]);
				Assert.Equal(1, loaded["Testing"][0].ChildStatItems.Sum("Answer", "Right"));
				Assert.Null(back[lang, TranslationDirections.Direct, "koshka"]);
			}
			// Each place holds exactly one .log file after its SaveLog.
			Assert.Single(Directory.GetFiles(Path.Combine(home, "data", "RennoTra"), "*.log"));
			string profile = Path.Combine(home, "app", "Profiles", Environment.UserDomainName + "." + Environment.UserName);
			Assert.True(File.Exists(Path.Combine(profile, "RennoTra.stat")));
			Assert.Single(Directory.GetFiles(profile, "*.log"));
		}

		[Fact]
		public void MissingOrBrokenStatisticsFileLoadsNothing()
		{
			// A missing file and a truncated XML file both make LoadStatistics return false.
			Assert.False(new Statistics().LoadStatistics(StatPlaces.UserProfile));
			Directory.CreateDirectory(Path.Combine(home, "data", "RennoTra"));
			File.WriteAllText(Path.Combine(home, "data", "RennoTra", "RennoTra.stat"), "<statistics><Language");
			Assert.False(new Statistics().LoadStatistics(StatPlaces.UserProfile));
		}

		[Fact]
		public void RemovingAWordOrLanguageDropsItsItems()
		{
			Language lang = new Language("English");
			Statistics stat = new Statistics();
			stat.Add(lang, TranslationDirections.Direct, "cat");
			stat.Add(lang, TranslationDirections.Inverse, "cat");
			stat.Add(lang, TranslationDirections.Direct, "dog");
			// Add returns null for an empty word.
			Assert.Null(stat.Add(lang, TranslationDirections.Direct, ""));
			// Removing by word alone drops that word in every direction and ignores case. Removing
			// with a null card drops the whole language.
			stat.Remove("CAT");
			Assert.False(stat.Contains(lang, "cat"));
			Assert.True(stat.Contains(lang, "dog"));
			stat.Remove(lang, (Card)null);
			Assert.False(stat.Contains(lang));
		}
	}

	public class SynchronizeTests
	{
		[Fact]
		public void EditedClonesUpdateTheOriginalsAndRemovalsCarryOver()
		{
			// Each collection is cloned, edited and applied back with Synchronize, which returns
			// true when it changed the original and false when nothing differed. A renamed
			// language keeps its five cards, and removals, renames and added phrases all carry
			// over to the originals.
			Vocabulary voc = Sample.Vocabulary();
			voc.Languages.Add(new Language("German"));
			voc.Articles.Add(new Article("a", "indefinite"));
			voc.Grammar.Add(new GrammaticalTerm("v", "verb"));

			Languages langs = (Languages)voc.Languages.Clone();
			langs[0].Name = "British";
			langs.RemoveAt(1);
			langs.Add(new Language("French"));
			Assert.True(voc.Languages.Synchronize(langs));
			Assert.Equal(new[] { "British", "French" }, Array.ConvertAll(new[] { 0, 1 }, i => voc.Languages[i].Name));
			Assert.Equal(5, voc.Languages[0].Cards.Count);
			Assert.False(voc.Languages.Synchronize(new Languages()));

			Articles arts = (Articles)voc.Articles.Clone();
			arts[0].Description = "def.";
			arts.RemoveAt(1);
			Assert.True(voc.Articles.Synchronize(arts));
			Assert.Equal(1, voc.Articles.Count);
			Assert.Equal("def.", voc.Articles[0].Description);

			Grammar terms = (Grammar)voc.Grammar.Clone();
			terms[1].Name = "verb";
			terms.RemoveAt(0);
			Assert.True(voc.Grammar.Synchronize(terms));
			Assert.Equal("verb", voc.Grammar[0].Name);
			Assert.Equal(1, voc.Grammar.Count);
			Assert.False(voc.Grammar.Synchronize((Grammar)voc.Grammar.Clone()));

			Card cat = voc.Languages[0].Cards[0];
			Translations trs = (Translations)cat.Translations.Clone();
			trs[0].Phrases[0].Translation = "chyornaya koshka";
			trs[0].Phrases.Add(new Phrase("cat food", "korm"));
			trs.RemoveAt(1);
			Assert.True(cat.Translations.Synchronize(trs));
			Assert.Equal(1, cat.Translations.Count);
			Assert.Equal(new[] { "chyornaya koshka", "korm" }, Array.ConvertAll(new[] { 0, 1 }, i => cat.Translations[0].Phrases[i].Translation));

			Article named = new Article("an");
			Assert.False(named.Synchronize((Article)named.Clone()));
			GrammaticalTerm term = new GrammaticalTerm("adj");
			Assert.False(term.Synchronize((GrammaticalTerm)term.Clone()));

			Phrases phrases = (Phrases)cat.Translations[0].Phrases.Clone();
			phrases.RemoveAt(0);
			Assert.True(cat.Translations[0].Phrases.Synchronize(phrases));
			Assert.Equal("cat food", cat.Translations[0].Phrases[0].Text);
		}
	}
}
