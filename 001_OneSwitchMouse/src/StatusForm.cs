/*
 * The small borderless form that SwitchDown puts beside the pointer; its BackgroundImage shows the
 * direction or action the switch has reached. MainFormLoad opens it with ShowDialog and goes on, so it
 * closes the dialog, which only hides it, the first time it is shown.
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
            // Mono makes a form at least about 110 pixels wide: the region keeps it to the image.
            Region = new Region(new Rectangle(0, 0, 34, 34));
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
