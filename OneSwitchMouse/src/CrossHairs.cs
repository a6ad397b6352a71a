/*
 * Crosshairs through the pointer: a horizontal and a vertical red line, each a popup window two pixels
 * thick across the whole screen, so the screen between them stays visible and takes clicks. The lines
 * follow the pointer when shown and on each Invalidate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.CrossHairsFrm
{
    /// <summary>The horizontal line, which shows and moves the vertical one with it.</summary>
    public class CrossHairs : PopupForm
    {
        private Point drawnAt = new Point(int.MinValue, int.MinValue);
        private readonly PopupForm vertical = new PopupForm { BackColor = Color.Red };

        public CrossHairs()
        {
            BackColor = Color.Red;
            Text = "Crosshairs";
            FollowPointer();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            vertical.Visible = Visible;
            if (Visible)
                FollowPointer();
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            FollowPointer();
        }

        /// <summary>The lines lie one pixel past the pointer, so the pixel under it stays uncovered.</summary>
        private void FollowPointer()
        {
            Point p = Cursor.Position;
            if (p == drawnAt)
                return;
            drawnAt = p;
            Rectangle screen = SystemInformation.VirtualScreen;
            Bounds = new Rectangle(screen.Left, p.Y + 1, screen.Width, 2);
            vertical.Bounds = new Rectangle(p.X + 1, screen.Top, 2, screen.Height);
        }
    }
}
