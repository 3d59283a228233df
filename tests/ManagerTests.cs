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
	public class ManagerTests : ManagerHome
	{
		[Fact]
		public void StartsWithAnEmptyVocabularyItsBarsAndTheAddinsAttached()
		{
			frmManager manager = Start("VisibleAddin", "Vocabulary Editor");
			Assert.Equal("New Vocabulary - MemoPump Manager", manager.Text);
			Assert.Null(manager.ActiveLanguage);
			Assert.True(UI.Item(manager, "File", "Open Vocabulary").Visible);
			Assert.Equal(4, UI.All<CommandBar>(manager).Count(b => b.Visible));
			Assert.True(manager.StatusBar.Visible);
			Assert.True(Addin("Vocabulary Editor").IsAttached);
			Assert.True(Addin("Variants").IsAttached);
			Assert.Equal("Vocabulary Editor", manager.StatusBar.Panels[0].Text);
		}
	
		private string Saved(string name)
		{
			Vocabulary voc = Sample.Vocabulary();
			string path = Path.Combine(DialogFolder, name);
			Assert.True(name.EndsWith(".xml") ? voc.SaveXml(path) : voc.SaveBinary(path));
			return path;
		}

		[Fact]
		public void ReopensTheLastVocabularyAndSavesOpensAndSavesAsInBothFormats()
		{
			frmManager manager = Start("LastVocabulary", Saved("words.xml"));
			Assert.Equal("English", manager.ActiveLanguage.Name);
			Assert.EndsWith("words.xml - MemoPump Manager", manager.Text);

			manager.ActiveVocabulary.Name = "Renamed";
			UI.Click(manager, "File", "Save Vocabulary");
			Assert.Equal("Renamed", Vocabulary.LoadXml(Path.Combine(DialogFolder, "words.xml")).Name);

			string copy = Path.Combine(DialogFolder, "copy.mpv");
			UI.Dialogs(() => UI.Click(manager, "File", "Save Vocabulary As"), UI.FileName(copy));
			Assert.Equal("Renamed", Vocabulary.LoadBinary(copy).Name);
			Assert.EndsWith("copy.mpv - MemoPump Manager", manager.Text);

			UI.Dialogs(() => UI.Click(manager, "File", "Open Vocabulary"), UI.FileName(Saved("other.mpv")));
			Assert.Equal("Sample", manager.ActiveVocabulary.Name);
			Assert.Equal(Path.Combine(DialogFolder, "other.mpv"), manager.ActiveVocabulary.FileName);
		}

		[Fact]
		public void AFileThatCannotBeOpenedIsReportedAndUnsavedChangesArePromptedFor()
		{
			frmManager manager = Start();
			Vocabulary before = manager.ActiveVocabulary;
			File.WriteAllText(Path.Combine(DialogFolder, "broken.mpv"), "not a vocabulary");
			List<string> said = new List<string>();
			UI.Dialogs(() => UI.Click(manager, "File", "Open Vocabulary"), UI.FileName("broken.mpv"), UI.Answer(DialogResult.OK, said));
			Assert.Equal("Vocabulary Error", said.Single());
			Assert.Same(before, manager.ActiveVocabulary);

			manager.ActiveVocabulary.Modified = true;
			UI.Dialogs(() => UI.Click(manager, "File", "New Vocabulary"), UI.Answer(DialogResult.Cancel, said));
			Assert.Equal("MemoPump", said[1]);
			Assert.Same(before, manager.ActiveVocabulary);
			UI.Dialogs(() => UI.Click(manager, "File", "New Vocabulary"), UI.Answer(DialogResult.No), UI.Answer(DialogResult.Cancel, said));
			Assert.NotSame(before, manager.ActiveVocabulary);
			Assert.Equal("Vocabulary Properties", said[2]);
		}

		private class Listener : IAddin
		{
			public List<string> Heard = new List<string>();
			public string Name { get { return "Listener"; } }
			public AddinControls Controls { get { return null; } }
			public bool IsAttached { get { return true; } }
			public void Attach() { }
			public void Detach() { }
			public void ProcessMessage(AddinMessage message) { Heard.Add(message.ID); }
		}

		[Fact]
		public void ViewMenuTogglesBarsAndChangesDirectionAndLanguage()
		{
			frmManager manager = Start("LastVocabulary", Saved("words.xml"));
			Vocabulary voc = manager.ActiveVocabulary;
			voc.Languages.Add(new Language("German"));
			manager.RaiseMessage(new AddinMessage("VOCABULARY_CHANGED"));
			Listener listener = new Listener();
			AddinManager.Addins.Add(listener);

			UI.Click(manager, "View", "Statusbar");
			Assert.False(manager.StatusBar.Visible);
			Assert.False(UI.Item(manager, "View", "Statusbar").Checked);
			UI.Click(manager, "View", "Toolbars", "General");
			Assert.False(UI.Item(manager, "View", "Toolbars", "General").Checked);
			UI.Click(manager, "View", "Toolbars", "Add-Ins");
			Assert.Equal(2, UI.All<CommandBar>(manager).Count(b => b.Visible));

			UI.Click(manager, "View", "Inverse Translation");
			Assert.Equal("Inverse", manager.GetParameter("DIRECTION", null));
			Assert.Contains("DIRECTION_CHANGED", listener.Heard);
			Assert.Equal("English-Inverse", manager.StatusBar.Panels[1].Text);

			UI.Click(manager, "View", "German");
			Assert.Equal("German", manager.ActiveLanguage.Name);
			Assert.Contains("LANGUAGE_CHANGED", listener.Heard);
			Assert.False(UI.Item(manager, "View", "English").Checked);
		}

		[Fact]
		public void OptionsShowTheDefaultsStoreTheChoicesAndRefuseANonNumber()
		{
			frmManager manager = Start();
			List<string> said = new List<string>();
			UI.Dialogs(() => UI.Click(manager, "Tools", "Options"), form =>
			{
				Assert.Equal("18", UI.Find<TextBox>(form, "PassingPoints").Text);
				Assert.True(UI.Find<CheckBox>(form, "DeleteLogFiles").Checked);
				UI.Find<CheckBox>(form, "EnableTestingMode").Checked = true;
				UI.Find<ComboBox>(form, "SaveLogFiles").SelectedIndex = 1;
				UI.Find<TextBox>(form, "TestInterval").Text = "ten";
				UI.Button(form, "OK").PerformClick();
				UI.Find<TextBox>(form, "TestInterval").Text = "10";
				UI.Button(form, "OK").PerformClick();
			}, UI.Answer(DialogResult.OK, said));
			Assert.Equal("Options", said.Single());
			Assert.Equal("Yes", Setting("EnableTestingMode"));
			Assert.Equal("ProgramProfile", Setting("SaveLogFiles"));
			Assert.Equal("10", Setting("TestInterval"));
			Assert.Equal("No", Setting("MinimizeToTray"));
		}
}
}
