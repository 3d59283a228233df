using System;
using System.Collections;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// A context menu built from CommandBarItems; each item gets a mirror MenuItem whose click runs
    /// the item. MenuItems added to it directly are kept when the mirrors are rebuilt.
    /// </summary>
    public class CommandContextMenu : ContextMenu
    {
        private CommandBarItemCollection items = new CommandBarItemCollection();
        private readonly Hashtable mirrors = new Hashtable();
        private readonly ArrayList built = new ArrayList();
        private readonly CommandBarItemWatcher watcher;

        public CommandContextMenu()
        {
            watcher = new CommandBarItemWatcher(ItemChanged, StructureChanged);
            Rebuild();
        }

        /// <summary>Setting the items (even the same collection again) rebuilds the menu from them.</summary>
        public CommandBarItemCollection Items
        {
            get { return items; }
            set { items = value; Rebuild(); }
        }

        /// <summary>This menu's own mirror of the item, or null when the item is not in it.</summary>
        public MenuItem DependentMenuBarItem(CommandBarItem item)
        {
            return (MenuItem)mirrors[item];
        }

        private void StructureChanged(object sender, EventArgs e)
        {
            Rebuild();
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            MenuItem mirror = (MenuItem)mirrors[sender];
            if (mirror != null)
            {
                Apply((CommandBarItem)sender, mirror);
            }
        }

        private void Rebuild()
        {
            watcher.Watch(items);
            foreach (MenuItem mirror in built)
            {
                MenuItems.Remove(mirror);
            }
            built.Clear();
            mirrors.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                MenuItem mirror = Mirror(items[i]);
                MenuItems.Add(i, mirror);
                built.Add(mirror);
            }
        }

        private MenuItem Mirror(CommandBarItem item)
        {
            MenuItem mirror = new MenuItem();
            foreach (CommandBarItem subItem in item.Items)
            {
                mirror.MenuItems.Add(Mirror(subItem));
            }
            if (item.Items.Count == 0)
            {
                mirror.Click += delegate { item.PerformClick(); };
            }
            mirrors[item] = mirror;
            Apply(item, mirror);
            return mirror;
        }

        private static void Apply(CommandBarItem item, MenuItem mirror)
        {
            mirror.Text = item.Style == CommandBarItemStyle.Separator ? "-" : item.Text;
            mirror.Visible = item.Visible;
            mirror.Enabled = item.Enabled;
            mirror.Checked = item.Checked;
            mirror.RadioCheck = item.RadioCheck;
        }
    }
}
