/*
 * Shows an image beside the mouse during a drag by using a borderless, topmost Form with no
 * taskbar button. StartDrag opens the window, DragDrop repositions it as the cursor moves, and
 * CompleteDrag disposes it. At most one window exists at a time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// Shows an image of an ImageList beside the mouse while something is dragged: StartDrag shows
    /// it, DragDrop moves it to the cursor, CompleteDrag hides it.
    /// </summary>
    public class ImageListDrag
    {
        private ImageList imagelist;
        private Form picture;
        private Point hotSpot;

        public ImageList Imagelist
        {
            get { return imagelist; }
            set { imagelist = value; }
        }

        public void StartDrag(int index, int hotX, int hotY)
        {
            // Closes any earlier picture first. An invalid list or index then leaves no window at
            // all.
            CompleteDrag();
            if (imagelist == null || index < 0 || index >= imagelist.Images.Count)
            {
                return;
            }
            hotSpot = new Point(hotX, hotY);
            picture = new Form();
            picture.FormBorderStyle = FormBorderStyle.None;
            picture.ShowInTaskbar = false;
            picture.TopMost = true;
            picture.StartPosition = FormStartPosition.Manual;
            // Disabled so the picture takes no mouse or keyboard input away from the drag.
            picture.Enabled = false;
            picture.BackgroundImage = imagelist.Images[index];
            picture.Size = imagelist.ImageSize;
            DragDrop();
            picture.Show();
        }

        public void DragDrop()
        {
            if (picture != null)
            {
                Point cursor = Cursor.Position;
                // Puts the hot spot under the cursor. For example, hot spot (8, 8) with the cursor
                // at (100, 50) gives location (92, 42).
                picture.Location = new Point(cursor.X - hotSpot.X, cursor.Y - hotSpot.Y);
            }
        }

        public void CompleteDrag()
        {
            if (picture != null)
            {
                picture.Dispose();
                picture = null;
            }
        }
    }
}
