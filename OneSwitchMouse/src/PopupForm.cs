/*
 * A small borderless window that never takes the focus, the base of the status form and the crosshair
 * lines. As a popup window (WS_POPUP) the window manager neither frames nor resizes it, so it has
 * exactly its own size. MainFormLoad opens the status and crosshair forms with ShowDialog and goes on,
 * so a form shown as a dialog closes it at once, which only hides it (hiding alone leaves the main form
 * disabled under Mono).
 */
using System;
using System.Windows.Forms;

namespace OneSwitchMouse
{
    public class PopupForm : Form
    {
        public PopupForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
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
            if (Modal)
                Close();
        }
    }
}
