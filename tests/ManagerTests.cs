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
	}
}
