/*
 * Wraps a NotifyIcon. It re-raises the icon's double-click and balloon click and close events with
 * itself as sender. The constructor subscribes to Application.ApplicationExit, so the icon is
 * hidden and disposed at exit even when the owner never calls Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// A tray icon with a balloon. It hides and disposes itself when the application exits, because
    /// Mono crashes at exit on a tray icon that showed a balloon and is still alive.
    /// </summary>
    public class NotifyIconEx : IDisposable
    {
        /// <summary>
        /// Mapped one-to-one onto ToolTipIcon in ShowBalloon.
        /// </summary>
        public enum NotifyInfoFlags { None, Info, Warning, Error }

        private readonly NotifyIcon icon = new NotifyIcon();
        private CommandContextMenu contextMenu;

        public event EventHandler DoubleClick;
        public event EventHandler BalloonClick;
        public event EventHandler BalloonClose;

        public NotifyIconEx()
        {
            // Each forwarder replaces the NotifyIcon sender with this wrapper and passes the
            // original event arguments on.
            icon.DoubleClick += delegate(object sender, EventArgs e) { Raise(DoubleClick, e); };
            icon.BalloonTipClicked += delegate(object sender, EventArgs e) { Raise(BalloonClick, e); };
            icon.BalloonTipClosed += delegate(object sender, EventArgs e) { Raise(BalloonClose, e); };
            Application.ApplicationExit += ApplicationExit;
        }

        public Icon Icon
        {
            get { return icon.Icon; }
            set { icon.Icon = value; }
        }

        /// <summary>Any length; the tray tip shows the first 63 characters.</summary>
        public string Text
        {
            get { return icon.Text; }
            // Cut to 63 characters. A 70-character text keeps its first 63, and null is passed
            // through unchanged.
            set { icon.Text = value != null && value.Length > 63 ? value.Substring(0, 63) : value; }
        }

        public bool Visible
        {
            get { return icon.Visible; }
            set { icon.Visible = value; }
        }

        public CommandContextMenu ContextMenu
        {
            get { return contextMenu; }
            // The CommandContextMenu is also kept here, so the getter can return it with its own
            // type.
            set { contextMenu = value; icon.ContextMenu = value; }
        }

        public void ShowBalloon(string title, string text, NotifyInfoFlags type, int timeout)
        {
            ToolTipIcon tipIcon = ToolTipIcon.None;
            // NotifyInfoFlags.None has no case, so it keeps ToolTipIcon.None.
            switch (type)
            {
                case NotifyInfoFlags.Info: tipIcon = ToolTipIcon.Info; break;
                case NotifyInfoFlags.Warning: tipIcon = ToolTipIcon.Warning; break;
                case NotifyInfoFlags.Error: tipIcon = ToolTipIcon.Error; break;
            }
            // The timeout is passed straight through in milliseconds.
            icon.ShowBalloonTip(timeout, title, text, tipIcon);
        }

        public void Dispose()
        {
            // The exit handler is removed first, so an explicit Dispose is not followed by a
            // second one when the application exits.
            Application.ApplicationExit -= ApplicationExit;
            // Hidden before disposal, so the tray entry is taken down first.
            icon.Visible = false;
            icon.Dispose();
        }

        private void ApplicationExit(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Copying the delegate into a parameter lets the null check and the call use the same
        /// value.
        /// </summary>
        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
