/*
 * Mirrors a tree of CommandBarItems into a MenuStrip (menu style, with submenus) or into a
 * ToolStrip of buttons (toolbar style, top level only). A watcher reports item changes, which
 * update that item's mirrors in place, and structure changes, which rebuild the strip. Each
 * undisposed bar sits in a static list that a shared message filter scans, so shortcut keys run
 * for the bars on the form that gets the key. ReBar stacks such bars at the top of its parent and
 * lays out only those the bars themselves mark visible.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// A menu bar (Menu) or an image-button toolbar (ToolBar) showing CommandBarItems, drawn with a
    /// MenuStrip or ToolStrip. The items' shortcut keys run them while the bar's form is active.
    /// </summary>
    public class CommandBar : Control
    {
        /// <summary>
        /// Lists all undisposed bars and is guarded by locking the list itself; the first bar
        /// created while the list is empty installs the shortcut filter.
        /// </summary>
        private static readonly ArrayList bars = new ArrayList();
        private static Image radioMark;
        private static readonly KeysConverter keysConverter = new KeysConverter();

        private readonly CommandBarStyle style;
        private readonly CommandBarItemCollection items = new CommandBarItemCollection();
        private readonly ToolStrip strip;
        /// <summary>
        /// Maps each CommandBarItem to the list of ToolStripItems that show it in this bar, so an
        /// item change reaches every mirror without a rebuild.
        /// </summary>
        private readonly Hashtable mirrors = new Hashtable();
        private readonly CommandBarItemWatcher watcher;
        /// <summary>
        /// Holds the visibility last requested for this bar, kept apart from Visible, which reads
        /// false while the parent is hidden.
        /// </summary>
        private bool ownVisible = true;

        public CommandBar(CommandBarStyle style)
        {
            this.style = style;
            if (style == CommandBarStyle.Menu)
            {
                strip = new MenuStrip();
            }
            else
            {
                strip = new ToolStrip();
                strip.GripStyle = ToolStripGripStyle.Hidden;
            }
            strip.Dock = DockStyle.Fill;
            Controls.Add(strip);
            watcher = new CommandBarItemWatcher(ItemChanged, StructureChanged);
            // Builds the empty strip and starts the watcher on the item collection before any
            // items are added.
            Rebuild();
            lock (bars)
            {
                if (bars.Count == 0)
                {
                    Application.AddMessageFilter(new ShortcutFilter());
                }
                bars.Add(this);
            }
        }

        public CommandBarItemCollection Items
        {
            get { return items; }
        }

        /// <summary>The bar's own visibility, whether or not its parent is shown yet.</summary>
        internal bool OwnVisible
        {
            get { return ownVisible; }
        }

        protected override void SetVisibleCore(bool value)
        {
            ownVisible = value;
            base.SetVisibleCore(value);
        }

        protected override void Dispose(bool disposing)
        {
            lock (bars)
            {
                bars.Remove(this);
            }
            base.Dispose(disposing);
        }

        private void StructureChanged(object sender, EventArgs e)
        {
            Rebuild();
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            // The sender is the changed item; its mirrors are updated and the bar refits, since
            // new text or images can change the strip's size.
            foreach (ToolStripItem mirror in (ArrayList)mirrors[sender])
            {
                Apply((CommandBarItem)sender, mirror);
            }
            FitSize();
        }

        private void Rebuild()
        {
            // Watch is called again on each rebuild, and the mirror table is cleared together with
            // the strip, so no entry points at a discarded ToolStripItem.
            watcher.Watch(items);
            mirrors.Clear();
            strip.Items.Clear();
            foreach (CommandBarItem item in items)
            {
                strip.Items.Add(Mirror(item, style == CommandBarStyle.Menu));
            }
            FitSize();
        }

        private ToolStripItem Mirror(CommandBarItem item, bool asMenu)
        {
            ToolStripItem mirror;
            if (item.Style == CommandBarItemStyle.Separator)
            {
                mirror = new ToolStripSeparator();
            }
            else if (asMenu)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                foreach (CommandBarItem subItem in item.Items)
                {
                    menuItem.DropDownItems.Add(Mirror(subItem, true));
                }
                mirror = menuItem;
            }
            else
            {
                mirror = new ToolStripButton();
            }
            mirror.ImageScaling = ToolStripItemImageScaling.None;
            // Items with sub-items only open their drop-down; only leaf items run PerformClick.
            mirror.Click += delegate
            {
                if (item.Items.Count == 0)
                {
                    item.PerformClick();
                }
            };
            // An item reached more than once in the tree collects one mirror for each place it
            // appears.
            if (!mirrors.ContainsKey(item))
            {
                mirrors[item] = new ArrayList();
            }
            ((ArrayList)mirrors[item]).Add(mirror);
            Apply(item, mirror);
            return mirror;
        }

        private void Apply(CommandBarItem item, ToolStripItem mirror)
        {
            // Available, unlike Visible, sets the item's own state whatever the strip's
            // visibility.
            mirror.Available = item.Visible;
            mirror.Enabled = item.Enabled;
            if (mirror is ToolStripSeparator)
            {
                return;
            }
            mirror.Text = item.Text;
            mirror.Image = item.Image;
            ToolStripMenuItem menuItem = mirror as ToolStripMenuItem;
            if (menuItem != null)
            {
                // Only the shortcut's text is shown; ShortcutKeys is left unset, so the key itself
                // is handled by ShortcutFilter.
                menuItem.ShortcutKeyDisplayString = item.Shortcut == Keys.None ? null
                    : keysConverter.ConvertToString(item.Shortcut);
                // A radio item shows no check mark; while it is checked, the dot image replaces
                // its own image.
                menuItem.Checked = item.Checked && !item.RadioCheck;
                if (item.RadioCheck && item.Checked)
                {
                    menuItem.Image = RadioMark;
                }
            }
            else
            {
                ToolStripButton button = (ToolStripButton)mirror;
                button.DisplayStyle = item.Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
                // Tooltips drop the mnemonic ampersands, so "&Open" becomes "Open".
                button.ToolTipText = item.Text.Replace("&", string.Empty);
                button.Checked = item.Checked;
            }
        }

        private static Image RadioMark
        {
            get
            {
                // The mark is drawn once and shared by all bars: a 6-pixel dot at 5,5 in a
                // 16-pixel square leaves 5 pixels on each side, so the dot is centered.
                if (radioMark == null)
                {
                    Bitmap mark = new Bitmap(16, 16);
                    using (Graphics g = Graphics.FromImage(mark))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.FillEllipse(Brushes.Black, 5, 5, 6, 6);
                    }
                    radioMark = mark;
                }
                return radioMark;
            }
        }

        /// <summary>A bar keeps the strip's height, and its width too while it is not docked.</summary>
        private void FitSize()
        {
            Size size = strip.GetPreferredSize(Size.Empty);
            // A docked bar takes only the strip's height and leaves the width to the dock; ReBar
            // undocks its bands and then widens each one to its own client width.
            if (Dock == DockStyle.None)
            {
                Size = size;
            }
            else
            {
                Height = size.Height;
            }
        }

        protected override void OnDockChanged(EventArgs e)
        {
            base.OnDockChanged(e);
            // The size rule depends on Dock, so a change of dock style refits the bar.
            FitSize();
        }

        /// <summary>Runs the shortcut of an item in a bar of the active form.</summary>
        private class ShortcutFilter : IMessageFilter
        {
            /// <summary>
            /// Keys pressed with Alt arrive as WM_SYSKEYDOWN, so Alt shortcuts come through this
            /// message.
            /// </summary>
            private const int WM_KEYDOWN = 0x100;
            private const int WM_SYSKEYDOWN = 0x104;

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN)
                {
                    return false;
                }
                // The form of the control that gets the key is the active one.
                Control target = Control.FromHandle(m.HWnd);
                // Joins the key code from the message with the current modifiers, so Ctrl+S
                // becomes Keys.S | Keys.Control.
                Keys key = ((Keys)(int)m.WParam.ToInt64() & Keys.KeyCode) | Control.ModifierKeys;
                // Plain keys (Insert, Enter, Delete) stay with a text box that has the focus.
                if (target == null || (Control.ModifierKeys == Keys.None && target is TextBoxBase))
                {
                    return false;
                }
                Control active = target.TopLevelControl;
                CommandBar[] current;
                lock (bars)
                {
                    // A snapshot taken under the lock lets PerformClick create or dispose bars
                    // while the loop runs.
                    current = (CommandBar[])bars.ToArray(typeof(CommandBar));
                }
                foreach (CommandBar bar in current)
                {
                    if (bar.IsDisposed || bar.TopLevelControl != active)
                    {
                        continue;
                    }
                    CommandBarItem item = CommandBarItem.FindShortcut(bar.Items, key);
                    if (item != null)
                    {
                        item.PerformClick();
                        // Returning true consumes the key message, so the first matching bar wins
                        // and the focused control never gets the key.
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Stacks its bands (CommandBars) at the top of its form, one under the other, leaving out the
    /// hidden ones.
    /// </summary>
    public class ReBar : Control
    {
        private readonly BandCollection bands;

        public ReBar()
        {
            Dock = DockStyle.Top;
            bands = new BandCollection(this);
        }

        public BandCollection Bands
        {
            get { return bands; }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Visible bands are stacked at full client width with their own heights, and the ReBar
            // takes their total height: a 24-pixel menu over a 25-pixel toolbar gives 49, and no
            // visible band gives 0.
            int top = 0;
            foreach (CommandBar band in bands)
            {
                if (band.OwnVisible)
                {
                    band.SetBounds(0, top, ClientSize.Width, band.Height);
                    top += band.Height;
                }
            }
            Height = top;
            base.OnLayout(levent);
        }

        private void BandChanged(object sender, EventArgs e)
        {
            // A band that is shown, hidden or resized makes the ReBar re-stack all bands.
            PerformLayout();
        }

        public class BandCollection : CollectionBase
        {
            private readonly ReBar owner;

            internal BandCollection(ReBar owner)
            {
                this.owner = owner;
            }

            public CommandBar this[int index]
            {
                get { return (CommandBar)List[index]; }
            }

            public int Add(CommandBar band)
            {
                return List.Add(band);
            }

            public void Remove(CommandBar band)
            {
                List.Remove(band);
            }

            public int IndexOf(CommandBar band)
            {
                return List.IndexOf(band);
            }

            protected override void OnInsertComplete(int index, object value)
            {
                CommandBar band = (CommandBar)value;
                // Each added band is undocked, hooked to the layout events, put in the ReBar's
                // controls and laid out at once; OnRemoveComplete undoes each of these steps.
                band.Dock = DockStyle.None;
                band.VisibleChanged += owner.BandChanged;
                band.SizeChanged += owner.BandChanged;
                owner.Controls.Add(band);
                owner.PerformLayout();
            }

            protected override void OnRemoveComplete(int index, object value)
            {
                CommandBar band = (CommandBar)value;
                band.VisibleChanged -= owner.BandChanged;
                band.SizeChanged -= owner.BandChanged;
                owner.Controls.Remove(band);
                owner.PerformLayout();
            }
        }
    }
}
