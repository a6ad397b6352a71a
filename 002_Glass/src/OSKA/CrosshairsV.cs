/*
 * The vertical twin of CrossHairsH: a 1-by-1000, always-on-top window with no control box, placed
 * manually, whose black back colour is also its TransparencyKey.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OSKA
{
	public class CrosshairsV : Form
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
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.Black;
			base.ClientSize = new System.Drawing.Size(1, 1000);
			ControlBox = false;
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			base.Name = "CrosshairsV";
			base.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			TopMost = true;
			TransparencyKey = System.Drawing.Color.Black;
			ResumeLayout(performLayout: false);
		}

		public CrosshairsV()
		{
			InitializeComponent();
		}
	}
}
