/*
 * Tests the RennoTra.Controls wrappers. It checks that CommandBarItem changes and clicks reach the
 * ToolStrip items of CommandBars and the MenuItems of CommandContextMenu, including shortcut keys.
 * It also covers item and band collections with ReBar stacking, StatisticsLog counters and
 * formatted text, and NotifyIconEx.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Controls;
using Xunit;

namespace RennoTra.Tests
{
	public class ControlsTests
	{
		/// <summary>
		/// Expects a CommandBar's first child control to be its ToolStrip.
		/// </summary>
		private static ToolStrip Strip(CommandBar bar) { return (ToolStrip)bar.Controls[0]; }

		/// <summary>
		/// One item is shared by a menu, a toolbar and a context menu, and changes made after
		/// adding reach all three. The toolbar tooltip drops the ampersand, so "&amp;Store" becomes
		/// "Store".
		/// </summary>
		[Fact]
		public void AnItemChangedAfterItWasAddedShowsTheChangeInABarAndAContextMenu()
		{
			CommandBarItem save = new CommandBarItem("&Save", null);
			CommandBarItem file = new CommandBarItem("&File");
			file.Items.Add(save);
			CommandBar menu = new CommandBar(CommandBarStyle.Menu);
			menu.Items.Add(file);
			CommandBar toolbar = new CommandBar(CommandBarStyle.ToolBar);
			toolbar.Items.Add(save);
			CommandContextMenu context = new CommandContextMenu();
			context.Items.Add(save);

			save.Text = "&Store";
			save.Enabled = false;
			save.Checked = true;
			ToolStripMenuItem inMenu = (ToolStripMenuItem)((ToolStripMenuItem)Strip(menu).Items[0]).DropDownItems[0];
			Assert.Equal("&Store", inMenu.Text);
			Assert.False(inMenu.Enabled);
			Assert.True(inMenu.Checked);
			Assert.Equal("Store", Strip(toolbar).Items[0].ToolTipText);
			MenuItem mirror = context.DependentMenuBarItem(save);
			Assert.Equal("&Store", mirror.Text);
			Assert.False(mirror.Enabled);

			// A hidden item shows as Available false. Enabling the mirror does not flow back to
			// the item.
			save.Visible = false;
			Assert.False(inMenu.Available);
			Assert.False(mirror.Visible);
			mirror.Enabled = true;
			Assert.False(save.Enabled);
		}

		/// <summary>
		/// The counter goes to 1 on the mirror's click, 2 on the toolbar click and 3 on Insert.
		/// Once disabled, the item ignores the key, FilterMessage returns false and the count stays
		/// 3.
		/// </summary>
		[Fact]
		public void AMirrorsClickAndAShortcutKeyRunTheItem()
		{
			int clicks = 0;
			CommandBarItem add = new CommandBarItem(null, "Add", delegate { clicks++; }, Keys.Insert);
			CommandContextMenu context = new CommandContextMenu();
			context.Items.Add(add);
			context.DependentMenuBarItem(add).PerformClick();
			Assert.Equal(1, clicks);

			using (Form form = new Form())
			{
				CommandBar toolbar = new CommandBar(CommandBarStyle.ToolBar);
				toolbar.Items.Add(add);
				form.Controls.Add(toolbar);
				form.Show();
				form.Activate();
				Application.DoEvents();
				Strip(toolbar).Items[0].PerformClick();
				Assert.Equal(2, clicks);
				// A WM_KEYDOWN for Insert aimed at the shown form's handle.
				Message key = Message.Create(form.Handle, 0x100, (IntPtr)(int)Keys.Insert, IntPtr.Zero);
				Assert.True(Application.FilterMessage(ref key));
				Assert.Equal(3, clicks);
				add.Enabled = false;
				Assert.False(Application.FilterMessage(ref key));
				Assert.Equal(3, clicks);
			}
		}

		/// <summary>
		/// Items added through Items come before a plain MenuItem already present, an inserted item
		/// goes first, and a separator shows as "-". Reassigning Items rebuilds the menu without
		/// the removed item.
		/// </summary>
		[Fact]
		public void ItemsAndBandsAddedAndRemovedShowInTheirBarsAndMenus()
		{
			CommandBarItem first = new CommandBarItem("First");
			CommandBarItem second = new CommandBarItem("Second");
			CommandContextMenu context = new CommandContextMenu();
			context.MenuItems.Add(new MenuItem("Plain"));
			context.Items.Add(first);
			context.Items.Insert(0, second);
			context.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			Assert.Equal(new[] { "Second", "First", "-", "Plain" }, context.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			context.Items.Remove(second);
			context.Items = context.Items;
			Assert.Equal(new[] { "First", "-", "Plain" }, context.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Null(context.DependentMenuBarItem(second));

			CommandBar menu = new CommandBar(CommandBarStyle.Menu);
			CommandBarItem view = new CommandBarItem("View");
			menu.Items.Add(view);
			view.Items.Add(first);
			view.Items.RemoveAt(0);
			view.Items.Add(second);
			second.RadioCheck = true;
			second.Checked = true;
			ToolStripMenuItem shown = (ToolStripMenuItem)((ToolStripMenuItem)Strip(menu).Items[0]).DropDownItems[0];
			Assert.Equal("Second", shown.Text);
			// A checked radio item is expected to show an image rather than set Checked.
			Assert.False(shown.Checked);
			Assert.NotNull(shown.Image);

			ReBar rebar = new ReBar();
			CommandBar toolbar = new CommandBar(CommandBarStyle.ToolBar);
			toolbar.Items.Add(new CommandBarItem(new Bitmap(24, 24), "Big", null));
			// Bands stack, so the toolbar's top equals the menu's height. A hidden band adds no
			// height, and once the menu is removed the only remaining band is still hidden, so the
			// height is 0.
			Assert.Equal(0, rebar.Bands.Add(menu));
			Assert.Equal(1, rebar.Bands.Add(toolbar));
			Assert.Equal(menu.Height + toolbar.Height, rebar.Height);
			Assert.Equal(menu.Height, toolbar.Top);
			toolbar.Visible = false;
			Assert.Equal(menu.Height, rebar.Height);
			rebar.Bands.Remove(menu);
			Assert.Equal(-1, rebar.Bands.IndexOf(menu));
			Assert.Equal(0, rebar.Height);
			Assert.Single(rebar.Controls.Cast<Control>());
		}

		/// <summary>
		/// Both RemainingVariants results fit Planned − Current + 1: 3 − 1 + 1 = 3 and 3 − 4 + 1 =
		/// 0. Bold stays on for later text until TextLogReset.
		/// </summary>
		[Fact]
		public void StatisticsLogCountsTheQuestionsAndKeepsItsText()
		{
			StatisticsLog log = new StatisticsLog();
			log.PlannedVariants = 3;
			log.CurrentVariant = 1;
			Assert.Equal(3, log.RemainingVariants);
			log.CurrentVariant = 4;
			log.RightAnswers = 2;
			Assert.Equal(0, log.RemainingVariants);
			Assert.Contains("Right: 2", log.Controls.OfType<Label>().Single().Text);
			log.ClearStatistics();
			Assert.Equal(0, log.RightAnswers);
			Assert.Equal(0, log.PlannedVariants);

			RichTextBox text = log.Controls.OfType<RichTextBox>().Single();
			log.AddTextLog("Practice\n", FontStyle.Bold);
			log.AddTextLog("still bold ");
			log.TextLogReset();
			log.AddTextLog("Right Answer: ");
			log.AddTextLog("cat", new Font(FontFamily.GenericSansSerif, 12), Color.Green);
			Assert.Equal("Practice\nstill bold Right Answer: cat", text.Text);
			// "Practice\n" is 9 characters, so positions 9 to 13 are "still", which is bold.
			// Position 20 starts "Right", which comes after the reset.
			text.Select(9, 5);
			Assert.True(text.SelectionFont.Bold);
			text.Select(20, 5);
			Assert.False(text.SelectionFont.Bold);
			text.Select(text.TextLength - 3, 3);
			Assert.Equal(Color.Green.ToArgb(), text.SelectionColor.ToArgb());
			log.ClearLog();
			Assert.Equal("", text.Text);
		}

		/// <summary>
		/// Shows a balloon through the message loop, then expects Dispose to leave the icon not
		/// visible.
		/// </summary>
		[Fact]
		public void TrayIconShowsABalloonAndIsDisposedCleanly()
		{
			NotifyIconEx icon = new NotifyIconEx();
			icon.Icon = SystemIcons.Application;
			icon.ContextMenu = new CommandContextMenu();
			icon.Visible = true;
			icon.ShowBalloon("Practice", "Click here", NotifyIconEx.NotifyInfoFlags.Info, 1000);
			Application.DoEvents();
			icon.Dispose();
			Assert.False(icon.Visible);
		}
	}
}
