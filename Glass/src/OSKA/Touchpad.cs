/*
 * Turns pointer input on a window whose coordinates run 0 to 1000 into keyboard input. MouseMove
 * records where a touch starts and maps it to one of nine cells or picks a scanning switch.
 * MouseUp, or the next move in tap mode, compares that start with the latest point to get a swipe
 * direction. Released links the handlers: a touch clears it and a release sets it again, so only
 * the first move after a release records FirstX and FirstY. The labels show the raw numbers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Glass;

namespace OSKA
{
	public class Touchpad : Form
	{
		/// <summary>
		/// The bit values follow the Win32 mouse_event flags, so they can be OR-ed together and
		/// passed as dwFlags.
		/// </summary>
		[Flags]
		public enum MouseEventFlags
		{
			LEFTDOWN = 0x2,
			LEFTUP = 0x4,
			MIDDLEDOWN = 0x20,
			MIDDLEUP = 0x40,
			MOVE = 0x1,
			ABSOLUTE = 0x8000,
			RIGHTDOWN = 0x8,
			RIGHTUP = 0x10
		}

		private IContainer components = null;

		public int CurrentButton = -1;

		public int CurrentX = -1;

		public int CurrentY = -1;

		public int FirstX = -1;

		public int FirstY = -1;

		public bool Released = true;

		public bool ClickIt = true;

		/// <summary>
		/// Cell 1 to 9 where the touch began, numbered row by row from the top left.
		/// </summary>
		public int NineDown = -1;

		/// <summary>
		/// Cell 1 to 9 given by the swipe direction; 5 means less than 100 units of travel on both
		/// axes.
		/// </summary>
		public int NineUp = -1;

		public int LastButton;

		/// <summary>
		/// Where the last touch ended: Mono follows each MouseUp with a move to the same point, which
		/// starts no touch.
		/// </summary>
		private Point ReleasedAt = new Point(-1, -1);

		private Label labelX;

		private Label labelY;

		private Label labelB;

		[DllImport("user32.dll")]
		private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);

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
			labelX = new System.Windows.Forms.Label();
			labelY = new System.Windows.Forms.Label();
			labelB = new System.Windows.Forms.Label();
			SuspendLayout();
			labelX.Location = new System.Drawing.Point(13, 13);
			labelX.Name = "labelX";
			labelX.Size = new System.Drawing.Size(189, 29);
			labelX.TabIndex = 0;
			labelX.Text = "a";
			labelY.Location = new System.Drawing.Point(12, 42);
			labelY.Name = "labelY";
			labelY.Size = new System.Drawing.Size(205, 23);
			labelY.TabIndex = 1;
			labelY.Text = "b";
			labelB.Location = new System.Drawing.Point(13, 77);
			labelB.Name = "labelB";
			labelB.Size = new System.Drawing.Size(189, 32);
			labelB.TabIndex = 2;
			labelB.Text = "z";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(229, 218);
			this.Controls.Add(labelB);
			this.Controls.Add(labelY);
			this.Controls.Add(labelX);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Location = new System.Drawing.Point(0, -10);
			this.Name = "Touchpad";
			this.Text = "Touchpadqz42";
			this.Load += new System.EventHandler(Touchpad_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(Touchpad_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(Touchpad_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(Touchpad_MouseMove);
			ResumeLayout(false);
		}

		public Touchpad()
		{
			InitializeComponent();
		}

		private void Touchpad_MouseMove(object sender, MouseEventArgs e)
		{
			if (Released && e.Location == ReleasedAt)
			{
				ReleasedAt = new Point(-1, -1);
				return;
			}
			CurrentX = e.X;
			CurrentY = e.Y;
			labelY.Text = "Current " + e.X + " " + e.Y;
			if (MainForm.MouseToScreen)
			{
				// Scales a 0..1000 pad coordinate to screen pixels; this path returns before
				// Released is cleared, so no touch is tracked.
				CurrentY = CurrentY * (Screen.PrimaryScreen.Bounds.Height - 1) / 1000;
				CurrentX = CurrentX * Screen.PrimaryScreen.WorkingArea.Width / 1000;
				return;
			}
			else
			{
				if (Released)
				{
					// In tap mode, a move that follows a release while a start is still stored
					// ends the gesture here rather than in MouseUp.
					if (SettingsClass.InputMethod == 1 && SettingsClass.TouchPadOption == 1 && SettingsClass.TouchPadOptionTap == 1 && FirstX >= 0)
					{
						int diffX = FirstX - CurrentX;
						int diffY = FirstY - CurrentY;
						int column;
						// A reading of exactly 0 or 1000 counts as a swipe toward that edge even
						// if it is short. Example: FirstX 500 and CurrentX 650 give diffX -150, so
						// column 2; with a small diffY, row 1, so NineUp is 6.
						if (CurrentX == 0 && FirstX != 0)
						{
							column = 0;
						}
						else if (CurrentX == 1000 && FirstX != 1000)
						{
							column = 2;
						}
						else if (diffX < -100)
						{
							column = 2;
						}
						else if (diffX > 100)
						{
							column = 0;
						}
						else
						{
							column = 1;
						}
						int row;
						if (CurrentY == 0 && FirstY != 0)
						{
							row = 0;
						}
						else if (CurrentY == 1000 && FirstY != 1000)
						{
							row = 2;
						}
						else if (diffY < -100)
						{
							row = 2;
						}
						else if (diffY > 100)
						{
							row = 0;
						}
						else
						{
							row = 1;
						}
						NineUp = column + 3 * row + 1;
						labelB.Text = "Diff " + e.X + " " + e.Y + " " + diffX + "-" + diffY + "+" + NineUp;
						Released = false;
						FirstX = -1;
						FirstY = -1;
						return;
					}
					FirstX = CurrentX;
					FirstY = CurrentY;
					labelX.Text = "First " + e.X + " " + e.Y;
					if (SettingsClass.InputMethod == 1 && SettingsClass.TouchPadOption == 1)
					{
						// Integer division splits 0..1000 into thirds; x 700 and y 200 give 2 + 0
						// + 1 = 3.
						NineDown = CurrentX / 334 + 3 * (CurrentY / 334) + 1;
					}
					if (SettingsClass.InputMethod == 2 && SettingsClass.ScanningOption == 4)
					{
						if (SettingsClass.ScanningOptionSwitches == 1)
						{
							// With one switch, the left half of the pad is switch 1 and the right
							// half is switch 2.
							if (CurrentX < 500)
							{
								LastButton = 1;
							}
							else
							{
								LastButton = 2;
							}
						}
						else
						{
							CurrentButton = 1;
						}
						ClickIt = true;
					}
				}
				if (SettingsClass.InputMethod == 1 && SettingsClass.TouchPadOption == 0)
				{
					MainForm.HighlightButton(CurrentX, CurrentY);
				}
			}
			Released = false;
		}

		private void Touchpad_MouseUp(object sender, MouseEventArgs e)
		{
			labelX.Text = "Released " + e.X + " " + e.Y;
			if (!Released && SettingsClass.InputMethod == 1)
			{
				if (SettingsClass.TouchPadOption == 0)
				{
					ClickIt = true;
				}
				else if (SettingsClass.TouchPadOptionTap == 0)
				{
					int diffX = FirstX - CurrentX;
					int diffY = FirstY - CurrentY;
					int column;
					if (CurrentX == 0 && FirstX != 0)
					{
						column = 0;
					}
					else if (CurrentX == 1000 && FirstX != 1000)
					{
						column = 2;
					}
					else if (diffX < -100)
					{
						column = 2;
					}
					else if (diffX > 100)
					{
						column = 0;
					}
					else
					{
						column = 1;
					}
					int row;
					if (CurrentY == 0 && FirstY != 0)
					{
						row = 0;
					}
					else if (CurrentY == 1000 && FirstY != 1000)
					{
						row = 2;
					}
					else if (diffY < -100)
					{
						row = 2;
					}
					else if (diffY > 100)
					{
						row = 0;
					}
					else
					{
						row = 1;
					}
					NineUp = column + 3 * row + 1;
					labelB.Text = "Diff " + e.X + " " + e.Y + " " + diffX + "-" + diffY + "+" + NineUp;
				}
			}
			Released = true;
			ReleasedAt = e.Location;
		}

		private void Touchpad_MouseDown(object sender, MouseEventArgs e)
		{
			// Stores e.X as LastButton only when CurrentButton changes from 0 to a positive value.
			if (e.X > 0 && CurrentButton == 0)
			{
				LastButton = e.X;
				ClickIt = true;
			}
			CurrentButton = e.X;
			labelB.Text = e.X.ToString();
		}

		private void Touchpad_Load(object sender, EventArgs e)
		{
		}
	}
}
