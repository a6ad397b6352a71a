/*
 * Crosshairs through the pointer: a horizontal and a vertical red line, each a popup window two pixels
 * thick across the whole screen, which the window manager neither frames nor resizes, so the screen
 * between them stays visible and takes clicks. The lines follow the pointer when shown and on each
 * Invalidate. Like the status form it closes its first ShowDialog, which only hides it (hiding alone
 * leaves the main form disabled under Mono).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.CrossHairsFrm
{
    /// <summary>One line of the crosshairs.</summary>
    public class CrossHairLine : Form
    {
        public CrossHairLine()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.Red;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams p = base.CreateParams;
                p.Style |= unchecked((int)0x80000000); // WS_POPUP
                return p;
            }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }

    /// <summary>The horizontal line, which shows and moves the vertical one with it.</summary>
    public class CrossHairs : CrossHairLine
    {
        private bool shownOnce;
        private Point drawnAt = new Point(int.MinValue, int.MinValue);
        private readonly CrossHairLine vertical = new CrossHairLine();

        public CrossHairs()
        {
            Text = "Crosshairs";
            FollowPointer();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!shownOnce)
            {
                shownOnce = true;
                Close();
            }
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
