using System.Linq;

namespace RennoTra.Controls
{
    /// <summary>
    /// Defines constants that can pass to <see cref="CommandBar.Style"/> property.
    /// </summary>
    public enum CommandBarStyle
    {
        /// <summary>
        /// Defines a horizontal bar which arranged contents from left to right.
        /// </summary>
        Menu = 0,
        /// <summary>
        /// Defines a vertical bar which arranged contents from top to bottom.
        /// </summary>
        ToolBar = 1,
    }
}
