using System.Windows.Forms;
using System.Drawing;

namespace RennoTra.Controls
{
    /// <summary>
    /// Defines an interface which are used to show pop-up menu.
    /// </summary>
    public interface IChevron
    {
        /// <summary>
        /// Display pop-up menu to use.
        /// </summary>
        /// <param name="control">The anchor control.</param>
        /// <param name="point">The position on screen to display.</param>
        void Show(Control control, Point point);
    }
}
