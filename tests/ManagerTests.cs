/*
 * Tests that start the manager with chosen settings and drive its File, View, Tools, Add-ins and
 * Help commands and its tray icon. They check the window title, bars, status bar, stored
 * configuration and the files in the dialog and log folders. UI.Dialogs runs an action and hands
 * each dialog that opens, in order, to the next handler. UI.Answer closes a message box with a
 * given result and can record it into a list, which is compared with the expected titles. The
 * Listener add-in is added to the running manager's add-in list so it records the IDs of messages
 * raised afterwards.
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
	public class ManagerTests : ManagerHome
	{
		[Fact]
		public void StartsWithAnEmptyVocabularyItsBarsAndTheAddinsAttached()
		{
			// Starts with no saved vocabulary, so there is no active language and the title shows
			// a new vocabulary.
			frmManager manager = Start("VisibleAddin", "Vocabulary Editor");
			Assert.StartsWith("New Vocabulary - ", manager.Text);
			Assert.Null(manager.ActiveLanguage);
			Assert.True(UI.Item(manager, "File", "Open Vocabulary").Visible);
			// Four command bars are visible at start when the editor add-in is shown.
			Assert.Equal(4, UI.All<CommandBar>(manager).Count(b => b.Visible));
			Assert.True(manager.StatusBar.Visible);
			Assert.True(Addin("Vocabulary Editor").IsAttached);
			Assert.True(Addin("Variants").IsAttached);
			Assert.Equal("Vocabulary Editor", manager.StatusBar.Panels[0].Text);
		}

		[Fact]
		public void ReopensTheLastVocabularyAndSavesOpensAndSavesAsInBothFormats()
		{
			// Reopens the XML sample named by the LastVocabulary setting.
			frmManager manager = Start("LastVocabulary", Saved("words.xml"));
			Assert.Equal("English", manager.ActiveLanguage.Name);
			Assert.Contains("words.xml - ", manager.Text);

			manager.ActiveVocabulary.Name = "Renamed";
			UI.Click(manager, "File", "Save Vocabulary");
			// Save writes back to the same XML file, without a dialog.
			Assert.Equal("Renamed", Vocabulary.LoadXml(Path.Combine(DialogFolder, "words.xml")).Name);

			string copy = Path.Combine(DialogFolder, "copy.mpv");
			// Save As to a .mpv name writes the binary format, which LoadBinary reads back.
			UI.Dialogs(() => UI.Click(manager, "File", "Save Vocabulary As"), UI.FileName(copy));
			Assert.Equal("Renamed", Vocabulary.LoadBinary(copy).Name);
			Assert.Contains("copy.mpv - ", manager.Text);

			UI.Dialogs(() => UI.Click(manager, "File", "Open Vocabulary"), UI.FileName(Saved("other.mpv")));
			Assert.Equal("Sample", manager.ActiveVocabulary.Name);
			Assert.Equal(Path.Combine(DialogFolder, "other.mpv"), manager.ActiveVocabulary.FileName);
		}

		[Fact]
		public void AFileThatCannotBeOpenedIsReportedAndUnsavedChangesArePromptedFor()
		{
			frmManager manager = Start();
			Vocabulary before = manager.ActiveVocabulary;
			// The file contents are not a vocabulary in either format, so opening the file must
			// fail.
			File.WriteAllText(Path.Combine(DialogFolder, "broken.mpv"), "not a vocabulary");
			List<string> said = new List<string>();
			UI.Dialogs(() => UI.Click(manager, "File", "Open Vocabulary"), UI.FileName("broken.mpv"), UI.Answer(DialogResult.OK, said));
			Assert.Equal("Vocabulary Error", said.Single());
			// A failed open keeps the current vocabulary object.
			Assert.Same(before, manager.ActiveVocabulary);

			manager.ActiveVocabulary.Modified = true;
			// Cancel on the unsaved-changes prompt aborts New Vocabulary, and the prompt adds the
			// second recorded entry.
			UI.Dialogs(() => UI.Click(manager, "File", "New Vocabulary"), UI.Answer(DialogResult.Cancel, said));
			Assert.Equal(2, said.Count);
			Assert.Same(before, manager.ActiveVocabulary);
			// Answering No discards the changes. The next dialog, recorded as Vocabulary
			// Properties, is answered with Cancel, and the new vocabulary still replaces the old
			// one.
			UI.Dialogs(() => UI.Click(manager, "File", "New Vocabulary"), UI.Answer(DialogResult.No), UI.Answer(DialogResult.Cancel, said));
			Assert.NotSame(before, manager.ActiveVocabulary);
			Assert.Equal("Vocabulary Properties", said[2]);
		}

		/// <summary>
		/// An add-in stub that attaches nowhere and only records the ID of every message it is
		/// sent.
		/// </summary>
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
			// Hiding the status bar also unchecks its View menu item.
			Assert.False(UI.Item(manager, "View", "Statusbar").Checked);
			UI.Click(manager, "View", "Toolbars", "General");
			Assert.False(UI.Item(manager, "View", "Toolbars", "General").Checked);
			UI.Click(manager, "View", "Toolbars", "Add-Ins");
			// After General and Add-Ins are hidden, two of the four bars remain visible.
			Assert.Equal(2, UI.All<CommandBar>(manager).Count(b => b.Visible));

			UI.Click(manager, "View", "Inverse Translation");
			// The direction becomes the DIRECTION parameter, is broadcast to add-ins, and is shown
			// in status panel 1 as "language-direction".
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
			bool[] disposed = UI.Dialogs(() => UI.Click(manager, "Tools", "Options"), form =>
			{
				// Default values: 18 passing points, with log deletion on.
				Assert.Equal("18", UI.Find<TextBox>(form, "PassingPoints").Text);
				Assert.True(UI.Find<CheckBox>(form, "DeleteLogFiles").Checked);
				UI.Find<CheckBox>(form, "EnableTestingMode").Checked = true;
				UI.Find<ComboBox>(form, "SaveLogFiles").SelectedIndex = 1;
				UI.Find<TextBox>(form, "TestInterval").Text = "ten";
				// "ten" is refused, and the Options box is answered OK while the form stays open.
				// The form then accepts "10" on the second OK.
				UI.Button(form, "OK").PerformClick();
				UI.Find<TextBox>(form, "TestInterval").Text = "10";
				UI.Button(form, "OK").PerformClick();
			}, UI.Answer(DialogResult.OK, said));
			Assert.Equal("Options", said.Single());
			// A message box left to its finalizer lays out its dialog after the dialog's fonts are
			// gone.
			Assert.Equal(new[] { true, true }, disposed);
			Assert.Equal("Yes", Setting("EnableTestingMode"));
			// Choice 1 of SaveLogFiles is stored as "ProgramProfile".
			Assert.Equal("ProgramProfile", Setting("SaveLogFiles"));
			Assert.Equal("10", Setting("TestInterval"));
			// A setting the form was not asked to change is stored with its default, "No".
			Assert.Equal("No", Setting("MinimizeToTray"));
		}

		[Fact]
		public void TheTrayIconTurnedOnInOptionsTakesTheTitleOfAVocabularyAtALongPath()
		{
			// The file name is 54 characters long, so the title shows it followed by the manager's
			// suffix.
			string name = new string('w', 50) + ".xml", path = Path.Combine(DialogFolder, new string('f', 50), name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			Assert.True(Sample.Vocabulary().SaveXml(path));
			frmManager manager = Start("LastVocabulary", path);
			Assert.Equal(name + " - MemoPump Manager", manager.Text);
			UI.Dialogs(() => UI.Click(manager, "Tools", "Options"), form =>
			{
				UI.Find<CheckBox>(form, "MinimizeToTray").Checked = true;
				UI.Button(form, "OK").PerformClick();
			});
			// The title is longer than 63 characters, and the tray icon text is expected to be its
			// first 63 characters.
			Assert.Equal(manager.Text.Substring(0, 63), ((NotifyIconEx)Private(manager, "mNIcon")).Text);
		}

		private string LogFolder { get { return Path.Combine(home, "data", "RennoTra"); } }

		[Fact]
		public void ClearStatisticsAndClearLogsEmptyWhatTheyName()
		{
			frmManager manager = Start();
			Listener listener = new Listener();
			AddinManager.Addins.Add(listener);
			// One logged card makes the count nonzero before clearing.
			manager.LogStatistics.Add(new Language("English"), TranslationDirections.Direct, "cat");
			UI.Dialogs(() => UI.Click(manager, "Tools", "Clear All Statistics"), UI.Answer(DialogResult.Yes));
			Assert.Equal(0, manager.LogStatistics.Count);
			Assert.Contains("STATISTICS_CLEARED", listener.Heard);

			Directory.CreateDirectory(LogFolder);
			// A log named with the current time, in the same yyyyMMddHHmmss pattern as the old
			// one, counts as recent.
			string today = DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
			foreach (string name in new[] { "20200101120000.log", today, "RennoTra.stat" })
				File.WriteAllText(Path.Combine(LogFolder, name), "<log />");
			UI.Dialogs(() => UI.Click(manager, "Tools", "Clear Logs"), form =>
			{
				// With the default day count, Older deletes the 2020 log, keeps today's, and
				// leaves the .stat file alone.
				UI.Find<RadioButton>(form, "rbOlder").Checked = true;
				UI.Button(form, "OK").PerformClick();
			});
			Assert.Equal(new[] { today }, Directory.GetFiles(LogFolder, "*.log").Select(Path.GetFileName));
			Assert.True(File.Exists(Path.Combine(LogFolder, "RennoTra.stat")));
			Assert.Contains("LOG_CLEAR", listener.Heard);
			bool[] disposed = UI.Dialogs(() => UI.Click(manager, "Tools", "Clear Logs"), form =>
			{
				UI.Find<RadioButton>(form, "rbOlder").Checked = true;
				// A non-numeric day count is refused with a box answered OK. The All option then
				// deletes every .log file regardless of the day count.
				UI.Find<TextBox>(form, "txtDays").Text = "abc";
				UI.Button(form, "OK").PerformClick();
				UI.Find<RadioButton>(form, "rbAll").Checked = true;
				UI.Button(form, "OK").PerformClick();
			}, UI.Answer(DialogResult.OK));
			Assert.Equal(new[] { true, true }, disposed);
			Assert.Empty(Directory.GetFiles(LogFolder, "*.log"));
		}

		[Fact]
		public void AddinManagerDetachesAnAddinAndStoresItsStartup()
		{
			frmManager manager = Start();
			Assert.True(UI.Item(manager, "Edit").Visible);
			UI.Dialogs(() => UI.Click(manager, "Addins", "Add-In Manager"), form =>
			{
				ListView list = UI.Find<ListView>(form, "lsvAddins");
				ListViewItem editor = list.Items.Cast<ListViewItem>().Single(i => i.Text == "Vocabulary Editor");
				// Unchecking the item detaches the add-in, and selecting it lets chkStartup apply
				// to it.
				editor.Checked = false;
				editor.Selected = true;
				UI.Find<CheckBox>(form, "chkStartup").Checked = false;
				UI.Button(form, "OK").PerformClick();
			});
			Assert.False(Addin("Vocabulary Editor").IsAttached);
			Assert.True(Addin("Variants").IsAttached);
			// The startup choice is stored as "no" under the Startup section, and "yes" is the
			// fallback when nothing is stored.
			Assert.Equal("no", manager.Config.GetSettingValue("Startup", "Vocabulary Editor", "yes"));
			Assert.False(UI.Item(manager, "Edit").Visible);
			// Detaching removes the editor's Edit menu and its item in the Add-ins menu, and
			// checking it again restores both.
			Assert.DoesNotContain(UI.Item(manager, "Addins").Items.Cast<CommandBarItem>(), i => i.Text == "Vocabulary Editor");

			UI.Dialogs(() => UI.Click(manager, "Addins", "Add-In Manager"), form =>
			{
				UI.Find<ListView>(form, "lsvAddins").Items.Cast<ListViewItem>().Single(i => i.Text == "Vocabulary Editor").Checked = true;
				UI.Button(form, "OK").PerformClick();
			});
			Assert.True(Addin("Vocabulary Editor").IsAttached);
			Assert.True(UI.Item(manager, "Edit").Visible);
		}

		[Fact]
		public void AboutSaysUnregisteredAndRegistrationRefusesEveryEntry()
		{
			frmManager manager = Start();
			string about = null;
			// Help's first item is taken by position. Setting DialogResult ends the modal About
			// form.
			UI.Dialogs(() => UI.Item(manager, "Help").Items[0].PerformClick(), form =>
			{
				about = string.Join(" ", UI.All<Label>(form).Select(l => l.Text));
				form.DialogResult = DialogResult.OK;
			});
			Assert.Contains("unregistered", about);

			List<string> said = new List<string>();
			bool[] disposed = UI.Dialogs(() => UI.Click(manager, "Help", "Registration"), form =>
			{
				UI.Find<TextBox>(form, "txtUserName").Text = "User";
				UI.Find<TextBox>(form, "txtSerialNo").Text = "1234-5678";
				UI.Find<TextBox>(form, "txtCode").Text = "ABCD";
				// The entry is refused with the Registration box, and the form stays open until
				// its DialogResult is set.
				UI.Button(form, "OK").PerformClick();
				said.Add(form.Visible ? "still open" : "closed");
				form.DialogResult = DialogResult.Cancel;
			}, UI.Answer(DialogResult.OK, said));
			Assert.Equal(new[] { "Registration", "still open" }, said);
			Assert.Equal(new[] { true, true }, disposed);
			// Nothing entered is kept as a serial number.
			Assert.Equal("", Setting("SerialNo"));
			Assert.NotNull(UI.Item(manager, "Help", "Registration"));
		}

		[Fact]
		public void ClosingStoresTheSettingsAndWritesTheLogDeletingOldOnes()
		{
			// Window bounds are seeded in the user profile as name/value pairs before start, so
			// the manager opens with those bounds.
			Configuration config = new Configuration();
			config.LoadSettings(ConfigPlace.UserProfile);
			string[] bounds = { "Left", "60", "Top", "50", "Width", "900", "Height", "650" };
			for (int i = 0; i < bounds.Length; i += 2)
				config.SetSettingValue("frmManager", bounds[i], bounds[i + 1]);
			config.SaveSettings(ConfigPlace.UserProfile);
			// With LogFilesDaysCount at 3, the 2020 log is old enough to be deleted on close.
			frmManager manager = Start("LastVocabulary", Saved("closing.xml"), "LogFilesDaysCount", "3");
			Assert.Equal(new System.Drawing.Rectangle(60, 50, 900, 650), manager.Bounds);
			UI.Click(manager, "View", "Direct Translation");
			UI.Click(manager, "View", "Statusbar");
			Directory.CreateDirectory(LogFolder);
			File.WriteAllText(Path.Combine(LogFolder, "20200101120000.log"), "<log />");
			manager.LogStatistics.Stats.Add(new StatItem("Session", true, "Cards", 1));
			List<string> said = new List<string>();
			// Closing shows the Registration box once, answered Cancel, and leaves no add-ins
			// registered.
			UI.Dialogs(() => manager.Close(), UI.Answer(DialogResult.Cancel, said));
			Assert.Equal(new[] { "Registration" }, said);
			Assert.Empty(AddinManager.Addins);

			Configuration stored = new Configuration();
			stored.LoadSettings(ConfigPlace.UserProfile);
			// Closing stores the last vocabulary path, the direction, the status bar state and the
			// window size.
			Assert.Equal(Path.Combine(DialogFolder, "closing.xml"), stored.GetSettingValue("LastVocabulary", ""));
			Assert.Equal("Direct", stored.GetSettingValue("TranslationDirection", ""));
			Assert.Equal("No", stored.GetSettingValue("StatusbarVisible", ""));
			Assert.Equal("900", stored.GetSettingValue("frmManager", "Width", ""));
			string[] logs = Directory.GetFiles(LogFolder, "*.log");
			// Exactly one log remains, the one written on close with the session statistics. No
			// RennoTra.stat file is left behind.
			Assert.Contains("Session", File.ReadAllText(Assert.Single(logs)));
			Assert.False(File.Exists(Path.Combine(LogFolder, "RennoTra.stat")));
		}

		/// <summary>
		/// Reads a non-public instance field of frmManager by name. GetField returns null for an
		/// unknown name, so a wrong name fails with a NullReferenceException.
		/// </summary>
		private static object Private(object owner, string name)
		{
			return typeof(frmManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void TrayIconOffersItsMenuWithTheAddinsItemsFirst()
		{
			frmManager manager = Start("MinimizeToTray", "Yes", "EnableTestingMode", "Yes");
			CommandContextMenu tray = (CommandContextMenu)Private(manager, "trayMenu");
			// Items that add-ins put in the tray menu come before the manager's own items, with
			// separators between groups.
			Assert.Equal(new[] { "Create Portion", "-", "&Open Manager", "-", "&Options...", "-", "E&xit" }, tray.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.True(((NotifyIconEx)Private(manager, "mNIcon")).Visible);
			// The timer is enabled with testing mode on.
			Assert.True(((System.Timers.Timer)Private(manager, "timer")).Enabled);
			// An add-in's own tray item, a MenuItem, leaves the menu again.
			AddinControl own = new AddinControl(AddinControlPlace.TrayMenu, AddinControlStyle.MenuItemWithShortCut, new MenuItem("Own"));
			manager.AddControl(own);
			manager.RemoveControl(own);
			// After the add-in's item is added and removed, the menu is back to its seven items.
			Assert.Equal(7, tray.MenuItems.Count);

			// Item 2 is Open Manager, which restores the window to its normal state.
			tray.MenuItems[2].PerformClick();
			Application.DoEvents();
			Assert.Equal(FormWindowState.Normal, manager.WindowState);
		}

		[Fact]
		public void ThePracticeOfferedFromTheTrayShowsAsAWindowOfItsOwnAndOpenManagerTakesItBack()
		{
			frmManager manager = Start("LastVocabulary", Saved("tray.xml"), "MinimizeToTray", "Yes", "VisibleAddin", "Variants");
			Form practice = UI.All<Form>(manager).Single(f => f.Name == "frmVariants");
			X.Minimize(manager);
			Assert.Equal(FormWindowState.Minimized, manager.WindowState);
			// What a click on the balloon that offers the practice sends.
			Addin("Variants").ProcessMessage(new AddinMessage("RUN_TEST_MODE"));
			Application.DoEvents();
			// Once the practice is offered, its form has no parent and shows as a separate window.
			Assert.Null(practice.Parent);
			Assert.True(X.Viewable(practice));

			CommandContextMenu tray = (CommandContextMenu)Private(manager, "trayMenu");
			tray.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&Open Manager").PerformClick();
			Application.DoEvents();
			// Open Manager gives the practice form back to the manager and leaves it visible.
			Assert.Same(manager, practice.Parent);
			Assert.True(practice.Visible);
		}
	}
}
