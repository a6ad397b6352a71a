/*
 * A 1000-by-1, always-on-top window with no control box, placed manually, whose black back colour
 * is also its TransparencyKey. X shows neither the key nor a region, so it is a popup window, which
 * the window manager neither frames nor resizes, and a line one pixel thick whatever size it is
 * given, so that it never lies under the pointer it follows.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OSKA
{
	public class CrossHairsH : Form
	{
		private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(1000, 1);
			ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CrossHairsH";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			TopMost = true;
			TransparencyKey = System.Drawing.Color.Black;
			ResumeLayout(false);
		}

		public CrossHairsH()
		{
			InitializeComponent();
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

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (width > height)
				height = 1;
			else
				width = 1;
			base.SetBoundsCore(x, y, width, height, specified);
		}
	}
}
