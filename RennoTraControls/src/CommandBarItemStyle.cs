namespace RennoTra.Controls
{
    /// <summary>
    /// Defines values that can be passed to <see cref="CommandBarItem.Style"/> property.
    /// </summary>
    public enum CommandBarItemStyle
    {
        /// <summary>
        /// Defines a command which can be an individual item or a push button.
        /// </summary>
        Command = 1,
        /// <summary>
        /// Defines a separator which is a bar that can be used to separate buttons visually.
        /// </summary>
        Separator = 2,
        /// <summary>
        /// Defines a drop-down which display more buttons in Pop-up.
        /// </summary>
        DropDown = 3,
    }
}
