/*
 * The small borderless form that SwitchDown puts beside the pointer; its BackgroundImage shows the
 * direction or action the switch has reached. MainFormLoad opens it with ShowDialog and goes on, so it
 * closes the dialog, which only hides it, the first time it is shown. A popup window, the window
 * manager leaves it alone: it is exactly the image's size and never lies under the pointer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.StatusFrm
{
    public class StatusForm : Form
    {
        private bool shownOnce;

        public StatusForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new Size(34, 34);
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

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!shownOnce)
            {
                shownOnce = true;
                Close();
            }
        }
    }
}
