/*
 * Crosshairs through the pointer: this form is the horizontal line across the screen and it owns a
 * second form for the vertical line, so the screen stays visible between them. Both follow the
 * pointer when shown and on each Invalidate. Like the status form it closes its
 * first ShowDialog, which only hides it (hiding alone leaves the main form disabled under Mono).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.CrossHairsFrm
{
    public class CrossHairs : Form
    {
        private readonly Form vertical = new Form();
        private bool shownOnce;

        public CrossHairs()
        {
            foreach (Form line in new[] { this, vertical })
            {
                line.FormBorderStyle = FormBorderStyle.None;
                line.StartPosition = FormStartPosition.Manual;
                line.ShowInTaskbar = false;
                line.TopMost = true;
                line.BackColor = Color.Red;
                line.MinimumSize = new Size(1, 1);
            }
            Text = "Crosshairs";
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
            if (Visible && shownOnce)
            {
                FollowPointer();
                vertical.Show();
            }
            else
            {
                vertical.Hide();
            }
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
            Rectangle screen = SystemInformation.VirtualScreen;
            Rectangle across = new Rectangle(screen.Left, p.Y + 1, screen.Width, 2);
            Rectangle down = new Rectangle(p.X + 1, screen.Top, 2, screen.Height);
            if (Bounds != across)
                Bounds = across;
            if (vertical.Bounds != down)
                vertical.Bounds = down;
        }
    }
}
