/*
 * The small form that SwitchDown puts beside the pointer; its BackgroundImage shows the direction or
 * action the switch has reached. A popup window of exactly the image's size, it never lies under the
 * pointer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OneSwitchMouse.StatusFrm
{
    public class StatusForm : PopupForm
    {
        public StatusForm()
        {
            BackColor = Color.White;
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new Size(34, 34);
        }
    }
}
