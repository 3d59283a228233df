/*
 * Defines a command item, a list of such items, and a watcher that reports their changes. Each
 * property setter on an item raises the internal Changed event, and the collection raises its own
 * Changed after every insert, remove, set or clear. The watcher hooks one handler onto every item
 * and another onto every nested collection under a root. Any bar built from the items, such as
 * CommandContextMenu in its Rebuild, must call Watch again after a structural change, because only
 * the tree walked by the last Watch is subscribed. FindShortcut searches the same tree depth-first
 * for the command a key should run.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// One command that can stand in several menus, toolbars and context menus at once; each of them
    /// shows its own mirror of the item and follows a change of its state.
    /// </summary>
    public class CommandBarItem
    {
        /// <summary>
        /// Starts empty rather than null, so an item made with the style-only constructor, such as
        /// a separator, still has text.
        /// </summary>
        private string text = string.Empty;
        private Image image;
        private bool enabled = true;
        private bool visible = true;
        private bool isChecked;
        private bool radioCheck;
        private Keys shortcut = Keys.None;
        private CommandBarItemStyle style = CommandBarItemStyle.Command;
        private readonly CommandBarItemCollection items = new CommandBarItemCollection();

        public event EventHandler Click;

        /// <summary>Raised when a property shown by the mirrors changes.</summary>
        internal event EventHandler Changed;

        public CommandBarItem(string text)
        {
            this.text = text;
        }

        public CommandBarItem(CommandBarItemStyle style)
        {
            this.style = style;
        }

        public CommandBarItem(string text, EventHandler click) : this(text)
        {
            Click += click;
        }

        public CommandBarItem(Image image, string text, EventHandler click) : this(text, click)
        {
            this.image = image;
        }

        public CommandBarItem(Image image, string text, EventHandler click, Keys shortcut) : this(image, text, click)
        {
            this.shortcut = shortcut;
        }

        /// <summary>Sub-items; an item that has them drops them down as a menu.</summary>
        public CommandBarItemCollection Items
        {
            get { return items; }
        }

        public string Text
        {
            get { return text; }
            // Each setter raises Changed even when the new value equals the old one, so the
            // mirrors are refreshed on every assignment.
            set { text = value; OnChanged(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; OnChanged(); }
        }

        public bool RadioCheck
        {
            get { return radioCheck; }
            set { radioCheck = value; OnChanged(); }
        }

        public Keys Shortcut
        {
            get { return shortcut; }
            set { shortcut = value; OnChanged(); }
        }

        public CommandBarItemStyle Style
        {
            get { return style; }
            set { style = value; OnChanged(); }
        }

        /// <summary>
        /// With no Click handlers attached, this does nothing.
        /// </summary>
        public void PerformClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The first visible, enabled item among these (sub-items included) with the given shortcut.
        /// </summary>
        internal static CommandBarItem FindShortcut(CommandBarItemCollection items, Keys key)
        {
            // Depth-first, in list order. A hidden or disabled item is skipped together with all
            // of its sub-items, so none of them can answer a shortcut.
            foreach (CommandBarItem item in items)
            {
                if (!item.Visible || !item.Enabled)
                {
                    continue;
                }
                // An item that has sub-items only opens a drop-down, so it is never returned even
                // if its shortcut matches; the search continues among its children.
                if (item.Shortcut == key && item.Items.Count == 0)
                {
                    return item;
                }
                // Reached only for a visible, enabled item; its sub-items are searched before the
                // following siblings.
                CommandBarItem found = FindShortcut(item.Items, key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Stores items through CollectionBase, whose completion hooks below raise Changed once per
    /// change.
    /// </summary>
    public class CommandBarItemCollection : CollectionBase
    {
        /// <summary>Raised when items are added or removed.</summary>
        internal event EventHandler Changed;

        public CommandBarItem this[int index]
        {
            get { return (CommandBarItem)List[index]; }
            set { List[index] = value; }
        }

        public int Add(CommandBarItem item)
        {
            return List.Add(item);
        }

        public void Insert(int index, CommandBarItem item)
        {
            List.Insert(index, item);
        }

        public void Remove(CommandBarItem item)
        {
            // CollectionBase throws ArgumentException when the item is not in the list, and
            // Changed is not raised then.
            List.Remove(item);
        }

        public int IndexOf(CommandBarItem item)
        {
            return List.IndexOf(item);
        }

        protected override void OnInsertComplete(int index, object value) { OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }
        /// <summary>
        /// Clear raises a single Changed, not one per removed item.
        /// </summary>
        protected override void OnClearComplete() { OnChanged(); }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Keeps a bar or menu subscribed to every item under its root collection: a changed item is
    /// reported to update its mirrors, an added or removed item to rebuild them.
    /// </summary>
    internal class CommandBarItemWatcher
    {
        /// <summary>
        /// Records exactly which items and collections were subscribed, so the next Watch can
        /// remove those same handlers.
        /// </summary>
        private readonly ArrayList items = new ArrayList();
        private readonly ArrayList collections = new ArrayList();
        private readonly EventHandler itemChanged;
        private readonly EventHandler structureChanged;

        public CommandBarItemWatcher(EventHandler itemChanged, EventHandler structureChanged)
        {
            this.itemChanged = itemChanged;
            this.structureChanged = structureChanged;
        }

        /// <summary>
        /// Removes the old handlers before the lists are cleared. Without this step, each rebuild
        /// would add one more subscription, and one change would run the handlers several times.
        /// </summary>
        public void Watch(CommandBarItemCollection root)
        {
            foreach (CommandBarItem item in items) item.Changed -= itemChanged;
            foreach (CommandBarItemCollection collection in collections) collection.Changed -= structureChanged;
            items.Clear();
            collections.Clear();
            Add(root);
        }

        /// <summary>
        /// Subscribes every collection in the tree, empty ones too, so adding the first sub-item to
        /// a leaf still reports a structure change. For example, a root holding A, where A holds B,
        /// records the collections root, A.Items and B.Items and the items A and B.
        /// </summary>
        private void Add(CommandBarItemCollection collection)
        {
            collections.Add(collection);
            collection.Changed += structureChanged;
            foreach (CommandBarItem item in collection)
            {
                items.Add(item);
                item.Changed += itemChanged;
                Add(item.Items);
            }
        }
    }
}
