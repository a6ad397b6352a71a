/*
 * Crosshairs through the pointer: a form over the whole screen whose region is only a horizontal and
 * a vertical line, so the screen stays visible and usable between them. The lines follow the pointer
 * when shown and on each Invalidate. Like the status form it closes its first ShowDialog, which only
 * hides it (hiding alone leaves the main form disabled under Mono).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.CrossHairsFrm
{
    public class CrossHairs : Form
    {
        private bool shownOnce;
        private Point drawnAt = new Point(int.MinValue, int.MinValue);

        public CrossHairs()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.Red;
            Text = "Crosshairs";
            Bounds = SystemInformation.VirtualScreen;
            FollowPointer();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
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
            Point c = PointToClient(p);
            var lines = new Region(new Rectangle(0, c.Y + 1, Width, 2));
            lines.Union(new Rectangle(c.X + 1, 0, 2, Height));
            Region = lines;
        }
    }
}
