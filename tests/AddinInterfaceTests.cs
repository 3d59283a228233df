/*
 * Tests settings storage through Configuration and add-in registration through
 * RennoTraAddinAttribute and AddinManager. The settings tests derive from TempHome, whose home
 * field is the root under which the user-profile file is expected at
 * data/RennoTra/RennoTra.config.
 */
using System;
using System.IO;
using RennoTra.AddinInterface;
using Xunit;

namespace RennoTra.Tests
{
	public class SettingsTests : TempHome
	{
		/// <summary>
		/// Only Name carries data. The tests expect a second instance with the same name to read
		/// the same owned settings.
		/// </summary>
		private class NamedAddin : IAddin
		{
			public NamedAddin(string name) { Name = name; }
			public string Name { get; private set; }
			public AddinControls Controls { get { return null; } }
			public bool IsAttached { get { return false; } }
			public void Attach() { }
			public void Detach() { }
			public void ProcessMessage(AddinMessage message) { }
		}

		/// <summary>
		/// Writes one value in each scope: global, owned by an add-in, in a section, and owned plus
		/// section. A fresh Configuration then reloads them. A null owner reads the global "30", an
		/// unknown owner gets its default "5", and the global key "Editor" stays apart from the
		/// "Startup" section's key.
		/// </summary>
		[Fact]
		public void SettingsAreWrittenAndReadBackApartByOwnerAndSection()
		{
			IAddin editor = new NamedAddin("Editor");
			Configuration config = new Configuration();
			config.SetSettingValue("PortionCards", "30");
			config.SetSettingValue(editor, "PortionCards", "7");
			config.SetSettingValue("Startup", "Editor", "no");
			config.SetSettingValue(editor, "frmWordsList", "Width", "640");
			Assert.True(config.SaveSettings(ConfigPlace.UserProfile));
			Assert.True(File.Exists(Path.Combine(home, "data", "RennoTra", "RennoTra.config")));

			Configuration back = new Configuration();
			Assert.True(back.LoadSettings(ConfigPlace.UserProfile));
			Assert.Equal("30", back.GetSettingValue("PortionCards", "0"));
			Assert.Equal("7", back.GetSettingValue(editor, "PortionCards", "0"));
			Assert.Equal("30", back.GetSettingValue((IAddin)null, "PortionCards", "0"));
			Assert.Equal("7", back.GetSettingValue(new NamedAddin("Editor"), "PortionCards", "0"));
			Assert.Equal("5", back.GetSettingValue(new NamedAddin("Variants"), "PortionCards", "5"));
			Assert.Equal("no", back.GetSettingValue("Startup", "Editor", "yes"));
			Assert.Equal("yes", back.GetSettingValue("Editor", "yes"));
			Assert.Equal("640", back.GetSettingValue(editor, "frmWordsList", "Width", "0"));
			Assert.Equal("", back.GetSettingValue("Missing", ""));
		}

		/// <summary>
		/// LoadSettings returns false both when the file is missing and when it is cut-off XML.
		/// After a failed load, the value set earlier reads as the default.
		/// </summary>
		[Fact]
		public void MissingOrBrokenSettingsFileLoadsAsNoSettings()
		{
			Configuration config = new Configuration();
			config.SetSettingValue("Kept", "1");
			Assert.False(config.LoadSettings(ConfigPlace.UserProfile));
			Assert.Equal("none", config.GetSettingValue("Kept", "none"));
			Directory.CreateDirectory(Path.Combine(home, "data", "RennoTra"));
			File.WriteAllText(Path.Combine(home, "data", "RennoTra", "RennoTra.config"), "<settings><Setting Name=");
			Assert.False(config.LoadSettings(ConfigPlace.UserProfile));
		}
	}

	public class TestAddin : IAddin
	{
		private AddinControls controls = new AddinControls();
		public string Name { get { return "Test"; } }
		public AddinControls Controls { get { return controls; } }
		public bool IsAttached { get { return false; } }
		public void Attach() { }
		public void Detach() { }
		public void ProcessMessage(AddinMessage message) { }
	}

	/// <summary>
	/// Dispose empties the static AddinManager.Addins after each test, so registrations do not
	/// carry over into other tests.
	/// </summary>
	public class AddinManagerTests : IDisposable
	{
		public void Dispose() { AddinManager.Addins.Clear(); }

		[Fact]
		public void LoadAddinRegistersTheNamedClassAndAddinInstanceAnswersTheCallersAddin()
		{
			AddinManager.Addins.Clear();
			// LoadAddin must create the named type and register it first in Addins. AddinInstance
			// then answers the same object.
			IAddin addin = new RennoTraAddinAttribute(typeof(TestAddin)).LoadAddin();
			Assert.IsType<TestAddin>(addin);
			Assert.Same(addin, AddinManager.Addins[0]);
			Assert.Same(addin, AddinManager.AddinInstance);
		}
	}
}
