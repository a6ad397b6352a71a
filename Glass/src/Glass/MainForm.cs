using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;                         
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Text;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

using gma.System.Windows;
using LogicNP;
using Microsoft.Win32;
using Joy;
using MixerSpace;
using OSKA;
using Multimedia;
using SpeechLib;
using Microsoft.VisualBasic.Devices;

using Prediction;

namespace Glass
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		// Define button positions in 2D array - currently set to 20 x 20 buttons, ie 400 of them.
		// internally we will only use what we need, starting at top left.
        const int BUTTON_COUNT = 400;

        public const uint WS_EX_NOACTIVATE = 0x08000000;
        public const uint WS_EX_TRANSPARENT = 0x00000020;

        private const int Threshold = 15;
        private const int xMid = 950;
        private const int yMid = 700;

        public static GlassButton[] btn = new GlassButton[BUTTON_COUNT];
		public static GlassButton[] btnCommsDisplay = new GlassButton[20];
		public static List<GlassButton> CommButtons = new List<GlassButton>();

        public static bool AddToCommList = true;
		
		public static String[] OriginalText = new String[BUTTON_COUNT];
		public static String[] OriginalInsert = new String[BUTTON_COUNT];
        public static int CurrentButton = 0; // Index of currently focused key
		private static int PreviousButton = 0; // index of previous focused key, so it can be unhighlighted

        private static int Rows = 9; // How many rows of buttons we have
        private static int Columns = 9; // How many columns of buttons we have

       	private static bool WideButtons = false;
       	private static bool SquareButtons = false;
       	private static bool SmallButtons = false;
       	private static bool UserDefinedKeys = false;
        private static int GapSize = 0;
       	private static int ButtonWidth = 20;
       	private static int ButtonHeight = 20;
       	private static bool busy = false;

        private static int RowGapPosition = 0;
        private static int ColumnGapPosition = 0;
        	
        public static string fileName = "";
        private static string fileNameNoExtension = "";
        
        public static string PreviousFileName = ""; // Important, as this can be returned to using <Back> from a sub-menu
        public static string ExeName = "";
        private static string StartFolder = "";

        private static SpVoice voice;
        private static Computer Computer = new Computer();
        
        private Rectangle ScreenRect;

 		private static bool UpdateGrid = true;
 		
 		public bool GotTactix = false; 
 		private static int ButtonToNudge = 0;
 		
 		public static bool MouseToScreen = false;
 		public static bool DoAltTab = false;

 		Predict p;
		bool Predicting = false;
 		int Predict1 = -1;
 		int Predict2 = -1;
 		int Predict3 = -1;
 		int Predict4 = -1;
 		int Predict5 = -1;
 		string PredictUpTo = "";
 		string PredictPrevious = "";
	
		public static int MaxX = 0;
        public static int MaxY = 0;
        private static bool Opaque = false;
        public static int KeyboardStyle = 0;
        private static int RowCount = 0;
        private static int ColumnCount = 0;
        private static bool amScanning = true;
        
        private static int Shift_State = 0;
        private static int Ctrl_State = 0;
        private static int Alt_State = 0;
        private static int CAPS_State = 0;
        
        public static bool SetSize = false;
 		
 		Joy.JoystickClass jStick;
 		
 		private static int CurrentPosition = -1;
 		private static int CurrentPOV = -1;
 		
        private static Process TouchpadProcess = new Process();
        private static Process SynapticsTouchpadProcess = new Process();
 		private static int CurrentSwitch = 0;
 		public static int HoverMouse = -1;
 		public static int ShowClickButton = 0;
 		
 		private static Touchpad tp;
 		private static frmEdit ed;
 		private static CrosshairsV CrossV;
 		private static CrossHairsH CrossH;
 		
 		private static int LastJoystickButton = 0;
 		public static bool ThreeByThreeGrid = false;
 		
 		public static int FirstPress = -1;

        private static readonly int GWL_EXSTYLE = (-20);

        private TcpClient client;
        private NetworkStream stream;
        private bool gotTCPstream;
        private UserActivityHook actHook;
        private List<string> TCPlist = new List<string>();
        private string clientHost = "127.0.0.1";
        private int clientPort = 4546;

        private int TouchCount;
        private long firstX;
        private long firstY;
        private int xPos;
        private int yPos;
        private bool Dragging;
        private int count;
        private int countCross;

        private HiPerfTimer pt = new HiPerfTimer();
 		
       	[Flags]
		public enum MouseEventFlags
		{
			LEFTDOWN = 0x00000002,
			LEFTUP = 0x00000004,
			MIDDLEDOWN = 0x00000020,
			MIDDLEUP = 0x00000040,
			MOVE = 0x00000001,
			ABSOLUTE = 0x00008000,
			RIGHTDOWN = 0x00000008,
			RIGHTUP = 0x00000010,
		}
		
		// Keyboard event flags
		public const int KEYEVENTF_EXTENDEDKEY = 0x0001; //Key down flag
		public const int KEYEVENTF_KEYUP = 0x0002; //Key up flag		

		[DllImport("CirqueDLL.dll")]public static extern int InitialiseCirque();
		[DllImport("CirqueDLL.dll")]public static extern int CloseCirque();
		[DllImport("CirqueDLL.dll")]public static extern int GetData(ref long x,ref long y,ref long z);
	
		// Get "keyboard_event" from the dll file "user32.dll".
		// vKey = keycode of key
		// bScan = 0
		// dwFlags = function mode(see above)
		// dwExtraInfor = 0 
		[DllImport("user32.dll")] 
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);       

    	[DllImport("user32.dll", EntryPoint="SetCursorPos")]
        private static extern bool SetCursorPos
            (int X, int Y);

        // Move and click mouse
        [DllImport("user32.dll")]
        private static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 dwData, Int32 dwExtraInfo);

        [DllImport("winmm.dll")]
        private static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        
        public static string MapFileName = "";
        public static string Map1 = "";
        public static string Map2 = "";
        public static string Map3 = "";
        public static string Map4 = "";
        public static string Map5 = "";
        public static string Shift = "";
 
        public static string Map1D = "";
        public static string Map2D = "";
        public static string Map3D = "";
        public static string Map4D = "";
        public static string Map5D = "";
        public static string ShiftD = "";
        
        public static string LastCharacter = " ";
        
        public static bool MouseCaptured = false;
        
        private static int ScanRow = -1; // stops from scanning if not set to a value
        private static int HighlightStyle = 0; // 0 box around key, 1, invert colour of key, 2  bar
        private static int ScanColumn = -1; // ditto

		private static int LastScanType = -1; // 0 all, 1 row, 2 column, 3 cell
		private static int LastScan = -1; // currently highlighted

		public Rectangle InitialRectangle = new Rectangle(0,0,0,0); // Keep this initialised or the app will crash on the first evaluation     

        public bool TitleBar = true;
        private static int XSize = 0;
        private static int YSize = 0;

        public int[] VEP = new int[]{ 10, 20, 40, 80 };
		
		#region Shared functions

		#region STA COM support

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            LogicNP.ShellObjects.ResizerSettings resizerSettings1 = new LogicNP.ShellObjects.ResizerSettings();
            LogicNP.ShellObjects.ResizerSettings resizerSettings2 = new LogicNP.ShellObjects.ResizerSettings();
            LogicNP.ShellObjects.ResizerSettings resizerSettings3 = new LogicNP.ShellObjects.ResizerSettings();
            LogicNP.ShellObjects.ResizerSettings resizerSettings4 = new LogicNP.ShellObjects.ResizerSettings();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.speakToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speakOnHoverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editkeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ApplicationTimer = new System.Windows.Forms.Timer(this.components);
            this.pnlKeyboard = new System.Windows.Forms.Panel();
            this.VEP0 = new System.Windows.Forms.Label();
            this.VEP3 = new System.Windows.Forms.Label();
            this.VEP2 = new System.Windows.Forms.Label();
            this.VEP1 = new System.Windows.Forms.Label();
            this.textBoxCommInput = new System.Windows.Forms.RichTextBox();
            this.HighlightBar = new System.Windows.Forms.Label();
            this.panelCommInput = new System.Windows.Forms.Panel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.tmpButton = new GlassButton();
            this.tmrHover = new System.Windows.Forms.Timer(this.components);
            this.NudgeTimer = new System.Windows.Forms.Timer(this.components);
            this.ScanTimer = new System.Windows.Forms.Timer(this.components);
            this.resizer = new LogicNP.ShellObjects.Resizer(this.components);
            this.timerCirque = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.timerVEP = new Multimedia.Timer(this.components);
            this.timerCrossHairs = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip2.SuspendLayout();
            this.pnlKeyboard.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // OpenFileDialog
            // 
            this.OpenFileDialog.DefaultExt = "xml";
            this.OpenFileDialog.Filter = "OSKA files|*.xml";
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.speakToolStripMenuItem,
            this.toolStripSeparator12,
            this.loadToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.editkeyToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(116, 98);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip2_Opening);
            // 
            // speakToolStripMenuItem
            // 
            this.speakToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("speakToolStripMenuItem.Image")));
            this.speakToolStripMenuItem.Name = "speakToolStripMenuItem";
            this.speakToolStripMenuItem.ShowShortcutKeys = false;
            this.speakToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.speakToolStripMenuItem.Text = "Speak";
            this.speakToolStripMenuItem.Visible = false;
            this.speakToolStripMenuItem.Click += new System.EventHandler(this.speakToolStripMenuItem1_Click_1);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(112, 6);
            this.toolStripSeparator12.Visible = false;
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("loadToolStripMenuItem.Image")));
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.loadToolStripMenuItem.Text = "Load";
            this.loadToolStripMenuItem.Visible = false;
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.speakOnHoverToolStripMenuItem});
            this.settingsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("settingsToolStripMenuItem.Image")));
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.ShowShortcutKeys = false;
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Visible = false;
            // 
            // speakOnHoverToolStripMenuItem
            // 
            this.speakOnHoverToolStripMenuItem.Name = "speakOnHoverToolStripMenuItem";
            this.speakOnHoverToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.speakOnHoverToolStripMenuItem.Text = "Speak on hover";
            this.speakOnHoverToolStripMenuItem.Click += new System.EventHandler(this.speakOnHoverToolStripMenuItem_Click);
            // 
            // editkeyToolStripMenuItem
            // 
            this.editkeyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("editkeyToolStripMenuItem.Image")));
            this.editkeyToolStripMenuItem.Name = "editkeyToolStripMenuItem";
            this.editkeyToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.editkeyToolStripMenuItem.Text = "Edit key";
            this.editkeyToolStripMenuItem.Click += new System.EventHandler(this.editkeyToolStripMenuItem_Click);
            // 
            // ApplicationTimer
            // 
            this.ApplicationTimer.Interval = 200;
            this.ApplicationTimer.Tick += new System.EventHandler(this.ApplicationTimer_Tick);
            // 
            // pnlKeyboard
            // 
            this.pnlKeyboard.AutoSize = true;
            this.pnlKeyboard.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlKeyboard.BackColor = System.Drawing.Color.Silver;
            this.pnlKeyboard.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlKeyboard.ContextMenuStrip = this.contextMenuStrip2;
            this.pnlKeyboard.Controls.Add(this.VEP0);
            this.pnlKeyboard.Controls.Add(this.VEP3);
            this.pnlKeyboard.Controls.Add(this.VEP2);
            this.pnlKeyboard.Controls.Add(this.VEP1);
            this.pnlKeyboard.Controls.Add(this.textBoxCommInput);
            this.pnlKeyboard.Controls.Add(this.HighlightBar);
            this.pnlKeyboard.Controls.Add(this.panelCommInput);
            this.pnlKeyboard.Location = new System.Drawing.Point(302, 184);
            this.pnlKeyboard.MinimumSize = new System.Drawing.Size(30, 30);
            this.pnlKeyboard.Name = "pnlKeyboard";
            resizerSettings1.Settings = ((LogicNP.ShellObjects.ControlResizeSettings)(((LogicNP.ShellObjects.ControlResizeSettings.ResizeLocation | LogicNP.ShellObjects.ControlResizeSettings.ResizeSize) 
            | LogicNP.ShellObjects.ControlResizeSettings.ResizeVisibility)));
            this.resizer.SetResizerSettings(this.pnlKeyboard, resizerSettings1);
            this.pnlKeyboard.Size = new System.Drawing.Size(500, 425);
            this.pnlKeyboard.TabIndex = 15;
            this.pnlKeyboard.MouseEnter += new System.EventHandler(this.pnlKeyboard_MouseEnter);
            // 
            // VEP0
            // 
            this.VEP0.BackColor = System.Drawing.Color.White;
            this.VEP0.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.VEP0.Location = new System.Drawing.Point(300, 101);
            this.VEP0.Name = "VEP0";
            this.VEP0.Size = new System.Drawing.Size(112, 92);
            this.VEP0.TabIndex = 21;
            this.VEP0.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.VEP0.Visible = false;
            // 
            // VEP3
            // 
            this.VEP3.BackColor = System.Drawing.Color.White;
            this.VEP3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.VEP3.Location = new System.Drawing.Point(95, 206);
            this.VEP3.Name = "VEP3";
            this.VEP3.Size = new System.Drawing.Size(183, 139);
            this.VEP3.TabIndex = 20;
            this.VEP3.Visible = false;
            // 
            // VEP2
            // 
            this.VEP2.BackColor = System.Drawing.Color.White;
            this.VEP2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.VEP2.Location = new System.Drawing.Point(63, 160);
            this.VEP2.Name = "VEP2";
            this.VEP2.Size = new System.Drawing.Size(183, 139);
            this.VEP2.TabIndex = 18;
            this.VEP2.Visible = false;
            // 
            // VEP1
            // 
            this.VEP1.BackColor = System.Drawing.Color.White;
            this.VEP1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.VEP1.Location = new System.Drawing.Point(35, 128);
            this.VEP1.Name = "VEP1";
            this.VEP1.Size = new System.Drawing.Size(183, 139);
            this.VEP1.TabIndex = 19;
            this.VEP1.Visible = false;
            // 
            // textBoxCommInput
            // 
            this.textBoxCommInput.DetectUrls = false;
            this.textBoxCommInput.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxCommInput.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.textBoxCommInput.Location = new System.Drawing.Point(0, 61);
            this.textBoxCommInput.Multiline = false;
            this.textBoxCommInput.Name = "textBoxCommInput";
            resizerSettings2.Settings = ((LogicNP.ShellObjects.ControlResizeSettings)(((LogicNP.ShellObjects.ControlResizeSettings.ResizeLocation | LogicNP.ShellObjects.ControlResizeSettings.ResizeSize) 
            | LogicNP.ShellObjects.ControlResizeSettings.ResizeVisibility)));
            this.resizer.SetResizerSettings(this.textBoxCommInput, resizerSettings2);
            this.textBoxCommInput.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.textBoxCommInput.Size = new System.Drawing.Size(500, 28);
            this.textBoxCommInput.TabIndex = 16;
            this.textBoxCommInput.Text = "";
            this.textBoxCommInput.Visible = false;
            this.textBoxCommInput.WordWrap = false;
            // 
            // HighlightBar
            // 
            this.HighlightBar.BackColor = System.Drawing.Color.Yellow;
            this.HighlightBar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.HighlightBar.Location = new System.Drawing.Point(314, 286);
            this.HighlightBar.Name = "HighlightBar";
            this.HighlightBar.Size = new System.Drawing.Size(183, 139);
            this.HighlightBar.TabIndex = 0;
            this.HighlightBar.Visible = false;
            // 
            // panelCommInput
            // 
            this.panelCommInput.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelCommInput.BackColor = System.Drawing.Color.Transparent;
            this.panelCommInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelCommInput.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCommInput.Location = new System.Drawing.Point(0, 0);
            this.panelCommInput.Name = "panelCommInput";
            this.panelCommInput.Size = new System.Drawing.Size(500, 61);
            this.panelCommInput.TabIndex = 6;
            this.panelCommInput.Visible = false;
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.Color.Transparent;
            this.panelButtons.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelButtons.Controls.Add(this.pnlKeyboard);
            this.panelButtons.Controls.Add(this.tmpButton);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelButtons.Location = new System.Drawing.Point(0, 0);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.panelButtons.Name = "panelButtons";
            resizerSettings3.Settings = ((LogicNP.ShellObjects.ControlResizeSettings)(((LogicNP.ShellObjects.ControlResizeSettings.ResizeLocation | LogicNP.ShellObjects.ControlResizeSettings.ResizeSize) 
            | LogicNP.ShellObjects.ControlResizeSettings.ResizeVisibility)));
            this.resizer.SetResizerSettings(this.panelButtons, resizerSettings3);
            this.panelButtons.Size = new System.Drawing.Size(1105, 757);
            this.panelButtons.TabIndex = 8;
            this.panelButtons.Paint += new System.Windows.Forms.PaintEventHandler(this.panelButtons_Paint);
            // 
            // tmpButton
            // 
            this.tmpButton.AccessibleDescription = "Grid button";
            this.tmpButton.AccessibleName = "Grid button";
            this.tmpButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.tmpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tmpButton.BackColor = System.Drawing.Color.Silver;
            this.tmpButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tmpButton.DoubleHeight = false;
            this.tmpButton.DoubleWidth = false;
            this.tmpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tmpButton.ForeColor = System.Drawing.Color.Black;
            this.tmpButton.GlowColor = System.Drawing.Color.MediumSlateBlue;
            this.tmpButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tmpButton.ImageSize = 0;
            this.tmpButton.Invert = true;
            this.tmpButton.Location = new System.Drawing.Point(70, 58);
            this.tmpButton.Name = "tmpButton";
            this.tmpButton.Opaque = false;
            resizerSettings4.Settings = ((LogicNP.ShellObjects.ControlResizeSettings)(0));
            this.resizer.SetResizerSettings(this.tmpButton, resizerSettings4);
            this.tmpButton.Size = new System.Drawing.Size(137, 90);
            this.tmpButton.TabIndex = 3;
            this.tmpButton.Text = "x";
            this.tmpButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.tmpButton.UserEditable = false;
            this.tmpButton.Visible = false;
            // 
            // tmrHover
            // 
            this.tmrHover.Tick += new System.EventHandler(this.tmrHover_Tick);
            // 
            // NudgeTimer
            // 
            this.NudgeTimer.Tick += new System.EventHandler(this.NudgeTimer_Tick);
            // 
            // ScanTimer
            // 
            this.ScanTimer.Interval = 250;
            this.ScanTimer.Tick += new System.EventHandler(this.ScanTimer_Tick);
            // 
            // resizer
            // 
            this.resizer.DesignTimeResolution = new System.Drawing.Size(2048, 1152);
            this.resizer.HostControl = this;
            this.resizer.HostControlStartSize = new System.Drawing.Size(1105, 757);
            // 
            // timerCirque
            // 
            this.timerCirque.Interval = 40;
            this.timerCirque.Tick += new System.EventHandler(this.timerCirque_Tick);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // timerVEP
            // 
            this.timerVEP.Mode = Multimedia.TimerMode.Periodic;
            this.timerVEP.Period = 1;
            this.timerVEP.Resolution = 1;
            this.timerVEP.SynchronizingObject = this;
            this.timerVEP.Tick += new System.EventHandler(this.timerVEP_Tick);
            // 
            // timerCrossHairs
            // 
            this.timerCrossHairs.Interval = 50;
            this.timerCrossHairs.Tick += new System.EventHandler(this.timerCrossHairs_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.Color.Silver;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1105, 757);
            this.Controls.Add(this.panelButtons);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(0, 36);
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Melvodex";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.contextMenuStrip2.ResumeLayout(false);
            this.pnlKeyboard.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion
		
		
        public MainForm(string CommandLineString1, string CommandLineString2)
        {
            try
            {
                InitializeComponent();

                // Allow to be resized
                FormBorderStyle = FormBorderStyle.Sizable;

                string sFilename;
                
                // initialise buttons - they all do basically the same job
                // these can be updated by XML file or user clicks

                int i; // index variable for 2D array 
                
                for (i = 0; i < BUTTON_COUNT; i++)
                {
                    btn[i] = new GlassButton();

                    btn[i].Font = tmpButton.Font;
                    btn[i].Click += new System.EventHandler(this.btn_Click);

                    btn[i].MouseHover += new System.EventHandler(this.btn_MouseHover);
                    btn[i].Index = i;
                    btn[i].Text = (1 + i / 20).ToString();

                    btn[i].ForeColor = tmpButton.ForeColor;
                    btn[i].BackColor = tmpButton.BackColor;
                    btn[i].GlowColor = tmpButton.GlowColor;
                    btn[i].InnerBorderColor = pnlKeyboard.BackColor;
                    btn[i].ShineColor = tmpButton.ShineColor;
                    btn[CurrentButton].BackgroundImageLayout = ImageLayout.Stretch;
                    btn[i].OuterBorderColor = Color.Transparent;
                    btn[i].BackgroundImageLayout = ImageLayout.Center;

                    pnlKeyboard.Controls.Add(btn[i]);
                }

                HighlightBar.SendToBack();

                for (i = 0; i < 20; i++)
                {
                    btnCommsDisplay[i] = new GlassButton();

                    btnCommsDisplay[i].Font = tmpButton.Font;
                    btnCommsDisplay[i].Index = i + 1;
                    btnCommsDisplay[i].Text = "";

                    btnCommsDisplay[i].ForeColor = tmpButton.ForeColor;
                    btnCommsDisplay[i].BackColor = pnlKeyboard.BackColor;
                    btnCommsDisplay[i].GlowColor = pnlKeyboard.BackColor;
                    btnCommsDisplay[i].InnerBorderColor = Color.Transparent;
                    btnCommsDisplay[i].ShineColor = pnlKeyboard.BackColor;
                    btnCommsDisplay[i].BackgroundImageLayout = ImageLayout.Stretch;
                    btnCommsDisplay[i].OuterBorderColor = Color.Transparent;
                    btnCommsDisplay[i].BackgroundImageLayout = ImageLayout.Center;

                    btnCommsDisplay[i].FlatStyle = FlatStyle.Flat;
                    btnCommsDisplay[i].Image = null;
                    btnCommsDisplay[i].ImageSize = 1;

                    btnCommsDisplay[i].TextImageRelation = TextImageRelation.ImageAboveText;
                    btnCommsDisplay[i].ImageAlign = ContentAlignment.MiddleCenter;
                    btnCommsDisplay[i].TextAlign = ContentAlignment.MiddleCenter;

                    btnCommsDisplay[i].Opaque = true;
                    btnCommsDisplay[i].Enabled = false;
                    btnCommsDisplay[i].Visible = false;
                    panelCommInput.Controls.Add(btnCommsDisplay[i]);
                }

                sFilename = Application.ExecutablePath;
                string ExeFileName = sFilename.Substring(sFilename.LastIndexOf(@"\") + 1);
                this.Text = ExeFileName.Substring(0, ExeFileName.Length - 4);
                ExeName = this.Text;

                sFilename = sFilename.Remove(sFilename.LastIndexOf(@"\") + 1);
				StartFolder = sFilename;

                OpenFileDialog.InitialDirectory = sFilename + @"Keyboards\";
	                  
                DoCommandLine(CommandLineString1);
                DoCommandLine(CommandLineString2);
					
				SettingsClass.InitialiseSettings();

				HighlightBar.BackColor = SettingsClass.HighlightColour;

                if (SettingsClass.InitialAltTab == 1)
                {
 					DoAltTab = true;               
                }
                
                if (SettingsClass.StartupFileName.Length > 0)
                {
                    fileName = SettingsClass.StartupFileName;
                }

                if ( !( fileName.Contains( @"\" ) ) )
                {
                    fileName = sFilename + @"Keyboards\" + SettingsClass.StartupFileName;
                }

                PreviousFileName = fileName;
               
                fileNameNoExtension = fileName.Substring(0, fileName.Length - 4);

				pnlKeyboard.MaximumSize = new Size(2000, 2000);

                MapFileName = fileNameNoExtension + ".map";      

                loadToolStripMenuItem.Visible = true;
  
                TopMost = true;
                Opacity = 1;
                MinimizeBox = true;

				try
				{
	                p = new Predict();
					p.LoadPredictionFile(SettingsClass.PredictionFileName);
				}
				
				catch
				{
				}

                OpenGridFile();
                
                ScreenRect = Screen.GetWorkingArea(this);

                Left = (ScreenRect.Right - Width) / 2;
                Top = ScreenRect.Bottom - Height;
                
                voice = new SpVoiceClass();

            	HighlightStyle = SettingsClass.HighlightStyle;

                if (OpenTCP())
                {
                   	backgroundWorker.RunWorkerAsync();
                }

                ApplicationTimer.Enabled = true;
                
                if (SettingsClass.ShowCrossHairs == 1)
                {
                	InitialiseCrosshairs();
                }
            }
            
            catch
            {
            }
        }
        
        void InitialiseCrosshairs()
        {	
        	CrossH = new CrossHairsH();
           	CrossV = new CrosshairsV();

        	int style = GetWindowLong(CrossH.Handle, GWL_EXSTYLE);
			SetWindowLong(CrossH.Handle, GWL_EXSTYLE, (int)(style | WS_EX_NOACTIVATE | WS_EX_TRANSPARENT));
			SetWindowLong(CrossV.Handle, GWL_EXSTYLE, (int)(style | WS_EX_NOACTIVATE | WS_EX_TRANSPARENT));
			
        	CrossH.Show();
          	CrossH.Top = 100;
          	CrossH.Height = 5;
        	CrossH.Width = SystemInformation.VirtualScreen.Right;
          	
          	CrossV.Show();
          	CrossV.Left = 200;
          	CrossV.Width = 5;
        	CrossV.Height = SystemInformation.VirtualScreen.Bottom;
          	
          	timerCrossHairs.Enabled = true;
        }
        
        void DoCommandLine(string CommandLineString)
        {
                string[] Parameters = { "" };
                
            	string[] lines;
            	
            try
            {
                if (CommandLineString.Length > 0)
                {
                	if (CommandLineString.Contains(".kst"))
                	{
                    	if (CommandLineString.Contains(@"\"))
                    	{
                        	// Full path specified
                        	fileName = CommandLineString;
                    	}

                    	else
                    	{
                        	fileName = StartFolder + CommandLineString;
                    	}
                	}
                	else if (CommandLineString.Contains(".xml"))
                	{
						if (CommandLineString.Contains(@"\"))
                    	{
                        	// Full path specified
                        	SettingsClass.StartupFileName = CommandLineString;
                    	}

                    	else
                    	{
                        	SettingsClass.StartupFileName = StartFolder + @"Keyboards\" + CommandLineString;
                    	}
                	}  
                                      
                	else if (CommandLineString.Contains("Position("))
                	{
                    	try
                    	{
                        	string[] splitDelimiters1 = { "(" };
                        	
							CommandLineString = CommandLineString.Substring(0, CommandLineString.Length - 1);
							
                        	lines = CommandLineString.Split(splitDelimiters1, StringSplitOptions.None);

                        	if (lines.Length > 1)
                        	{
	                        	CommandLineString = lines[1];
	                        	
                            	string[] splitDelimiters = { "," };
                            	
                            	Parameters = CommandLineString.Split(splitDelimiters, StringSplitOptions.None);
                            	InitialRectangle.X = Int32.Parse(Parameters[0]);
                            	InitialRectangle.Y = Int32.Parse(Parameters[1]);
                            	InitialRectangle.Width = Int32.Parse(Parameters[2]);
                            	InitialRectangle.Height = Int32.Parse(Parameters[3]);
                            	
                            	if ((Parameters.Length == 5) && (Parameters[4].Contains("-")))
                            	{
                            		FormBorderStyle = FormBorderStyle.None;
                            	}
                        	}
                    	}

                    	catch
                    	{
                        	InitialRectangle.Width = 0;
                    	}

                	}
                }
            }

            catch
            {
            }
        }

        bool OpenTCP()
        {
            string Folder="";
            string FileName="";

            try
            {
                Folder = Application.ExecutablePath;
                Folder = Folder.Remove(Folder.LastIndexOf(@"\") + 1);
                FileName = Folder + @"tcp.txt";

            	XmlDocument doc = new XmlDocument();
            	doc.XmlResolver = null;
                doc.Load(FileName);

				clientHost = doc.DocumentElement.SelectSingleNode("IP").InnerText;
				clientPort = Int32.Parse(doc.DocumentElement.SelectSingleNode("Port").InnerText);
			}

            catch
            {
                return (false);
            }

			return (true);
		}

        void InitialiseTouchpad()
        {
            tp = new Touchpad();
            tp.Show();
            InitTactix();
        }
        
        public bool InitTactix()
        {
            try
            {
                MaxX = 65535;
                MaxY = 65535;

                InitialiseCirque();
                timerCirque.Enabled = true;
            }
	
            catch 
            {
                return (false);
            }
            
            return (true);
        }
        
        void ClearModifierKeys(int m)
        {
			try
			{
				for (int i = 0; i < BUTTON_COUNT; i++)
				{
					if (btn[i].Modifiers == m)
					{
						btn[i].OuterBorderColor = Color.Transparent;
					}
				}
			}
			
			catch
			{
			}
		}

		string ConvertForSendKeys(string s)
		{
			// convert special characters for send
			
			s = s.Replace("+", "{+}");
			s = s.Replace("%", "{%}");
			s = s.Replace("^", "{^}");
			s = s.Replace("(", "{(}");
			s = s.Replace(")", "{)}");
			s = s.Replace( "#","#");

			return (s);
		}
        
        void ChangeKeyboardState(int i)
        {
			try
			{
				int row, column;
				int value;
				
				// 0 lowercase, 1 single uppercase, 2 double uppercase (CAPS), 3 caps lock

				switch(i)
				{
					case 0:
				
						for (row = 0; row < Rows; row++)
						{
							for (column = 0; column < Columns; column++)
							{
								if (((btn[column + 20 * row].Text.Length == 1) || (btn[column + 20 * row].Text == "&&")))
								{
									btn[column + 20 * row].Text = OriginalText[column + 20 * row];
                                	btn[column + 20 * row].TextToInsert = OriginalInsert[column + 20 * row];
                                }
                            }
                        }
                        break;
                        
                    case 1: // single upper case
				
						for (row = 0; row < Rows; row++)
						{
							for (column = 0; column < Columns; column++)
							{
								if (btn[column + 20 * row].Text.Length == 1)
								{
				                    if ((value = Shift.IndexOf(btn[column + 20 * row].Text)) >= 0)
				                    {
				                    	btn[column + 20 * row].Text = ShiftD.Substring(value, 1); 
				                    	
				                    	try
				                    	{
				                    		if (btn[column + 20 * row].TextToInsert.Substring(0,9) != "<KeyDown:")
				                    		{
					                    		btn[column + 20 * row].TextToInsert = ConvertForSendKeys(btn[column + 20 * row].Text);
				                    		}
				                    	}
				                    	
				                    	catch
				                    	{
					                    		btn[column + 20 * row].TextToInsert = ConvertForSendKeys(btn[column + 20 * row].Text);
				                    	}

				                    }

				                    else
				                    {
				               	    	btn[column + 20 * row].Text = btn[column + 20 * row].Text.Substring(0, 1).ToUpper() + btn[column + 20 * row].Text.Substring(1);				               	    	
				                    }
                        
				                    if (btn[column + 20 * row].Text == @"&")
				                    {
				                        btn[column + 20 * row].Text = @"&&";
				                    }
                        		}
                    		}
                		}                        
                        break;
                        
                   case 2: // CAPS
				
						for (row = 0; row < Rows; row++)
						{
							for (column = 0; column < Columns; column++)
							{
								if (btn[column + 20 * row].Text.Length == 1)
								{
				                    if ((value = Shift.IndexOf(btn[column + 20 * row].Text)) >= 0)
				                    {
				                    	btn[column + 20 * row].Text = ShiftD.Substring(value, 1); 
				                    	
				                    	try
				                    	{
				                    		if (btn[column + 20 * row].TextToInsert.Substring(0,9) != "<KeyDown:")
				                    		{
					                    		btn[column + 20 * row].TextToInsert = ConvertForSendKeys(btn[column + 20 * row].Text);
				                    		}
				                    	}
				                    	
				                    	catch
				                    	{
					                    		btn[column + 20 * row].TextToInsert = ConvertForSendKeys(btn[column + 20 * row].Text);
				                    	}
				                    }

				                    else
				              			{
				               	    		btn[column + 20 * row].Text = btn[column + 20 * row].Text.ToUpper();
				                    	}
                        
				                    if (btn[column + 20 * row].Text == @"&")
				                    {
				                        btn[column + 20 * row].Text = @"&&";
				                    }
                        		}
                    		}
                		}                        
                        break;
                        
					case 3: // Caps lock state - either case, just convert to upper
				
						for (row = 0; row < Rows; row++)
						{
							for (int column1 = 0; column1 < Columns; column1++)
							{
								if (((btn[column1 + 20 * row].Text.Length == 1)))
								{
									 btn[column1 + 20 * row].Text = btn[column1 + 20 * row].Text.ToUpper();                                    
								}
							}
						}
						
						
						break;

				}
			}
			
			catch
			{
			}
		}
		
		bool OKtoclearmodifiers(int i)
		{
			// Disable the clearing of the modifiers when cursors used
			
			if (btn[i].TextToInsert.CompareTo("{UP}") == 0)
			{
				return (false);
			}
			
			if (btn[i].TextToInsert.CompareTo("{DOWN}") == 0)
			{
				return (false);
			}

			if (btn[i].TextToInsert.CompareTo("{LEFT}") == 0)
			{
				return (false);
			}

			if (btn[i].TextToInsert.CompareTo("{RIGHT}") == 0)
			{
				return (false);
			}


			if (btn[i].TextToInsert.CompareTo("{PGDN}") == 0)
			{
				return (false);
			}

			if (btn[i].TextToInsert.CompareTo("{PGUP}") == 0)
			{
				return (false);
			}

			if (btn[i].TextToInsert.CompareTo("{HOME}") == 0)
			{
				return (false);
			}

			if (btn[i].TextToInsert.CompareTo("{END}") == 0)
			{
				return (false);
			}
			
			return (true);
		}

		public bool TCPInput(string s)
        {
            int Value;
            string[] rows;
 
            string[] Parameters = { "" };
            
            try
            {
				string[] splitDelimiters = { ":" };
				
				rows = s.Split(splitDelimiters, StringSplitOptions.None);

	            if (rows.Length > 1)
	            {
	            	string[] splitDelimiters1 = { "," };
	            	
	            	Parameters = rows[1].Split(splitDelimiters1, StringSplitOptions.None);
	            }
	
	            switch (rows[0].ToLower())
	            {

	            	case "title":
						this.Text = Parameters[0];
						break;
						
					case "hidetitlebar":
						FormBorderStyle = FormBorderStyle.None;
						break;

					case "inputmethod":
						SettingsClass.InputMethod = Int32.Parse(Parameters[0]);
						break;

					case "switchpress":
                    	Value = Int32.Parse(Parameters[0]);
						if (Value == 0)
						{
							Switch1();
						}
						else
						{
							Switch2();
						}
						break;

					case "play":
						// Opened here, so that a missing file fails in this call and not on the player's thread.
						Computer.Audio.Play(File.OpenRead(Parameters[0]), Microsoft.VisualBasic.AudioPlayMode.Background);
						break;
						
					case "speak":
						Speak(Parameters[0]);
						break;

					case "loadkeyboard":
                        fileName = Parameters[0];
                        if (!(fileName.Contains(@"\")))
                        {
                        	fileName = StartFolder + @"Keyboards\" + fileName;
                        }
                        OpenGridFile();
						return (true);
		
					case "loadpreviouskeyboard":
						s = PreviousFileName;
						PreviousFileName = fileName;
						fileName = s;
						OpenGridFile();
            			return (true);
						
					case "getkeyboardname":
	                	TCPSend("KEYBOARDNAME:" + fileName);
						break;

					case "press":
	
						if (Parameters.Length > 1)
						{
            				ClickButton(Int32.Parse(Parameters[0]) + (Int32.Parse(Parameters[1]) * 20));
						}
						else
						{
                    		ClickButton(CurrentButton);
						}
              			break;
              			
					case "caption":
						
						if (Parameters.Length == 3)
						{
							btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].Text = Parameters[2];
						}
						
						else
						{
	                    	TCPSend("CAPTION:" + btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].Text);
						}
						break;

					case "inserttext":
						if (Parameters.Length == 3)
						{
							btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].TextToInsert = Parameters[2];
						}
						
						else
						{
							// retrieve
	                    	TCPSend("INSERTTEXT:" + btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].TextToInsert);
						}
						break;

					case "vepstart":
						
						try
						{
							if (Parameters.Length == 4)
							{
								for (Value = 0; Value < 4; Value++)
								{
									VEP[Value] = Int32.Parse(Parameters[Value]);
								}
							}
							
							VEP0.Left = VEP1.Left = VEP0.Top = VEP2.Top = 0;
							VEP1.Top = VEP3.Top = pnlKeyboard.Height / 2;
							VEP2.Left = VEP3.Left = pnlKeyboard.Width / 2;
							VEP0.Width = VEP1.Width = VEP2.Width = VEP3.Width = pnlKeyboard.Width / 2;
							VEP0.Height = VEP1.Height = VEP2.Height = VEP3.Height = pnlKeyboard.Height / 2;
							
							timerVEP.Mode = TimerMode.Periodic;
							timerVEP.Start();
						}
						
						catch
						{
						}
						
						break;

					case "vepstop":
						timerVEP.Stop();
						break;
						
					case "action":
						if (Parameters.Length == 3)
						{
							btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].Actions = Parameters[2];
						}
						
						else
						{
	                    	TCPSend("ACTION:" + btn[Int32.Parse(Parameters[0]) * 20 + Int32.Parse(Parameters[1])].Actions);
						}
						break;

					case "faster":
						
						if (SettingsClass.Sensitivity >0)
						{
							SettingsClass.Sensitivity -= 5;
						}
						if (SettingsClass.ScanningOptionSpeed > 1)
						{
							SettingsClass.ScanningOptionSpeed--;
						}
						ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
						break;
						
					case "slower":
						
						if (SettingsClass.Sensitivity < 30)
						{
							SettingsClass.Sensitivity += 5;
						}
						if (SettingsClass.ScanningOptionSpeed < 10)
						{
							SettingsClass.ScanningOptionSpeed++;
						}
						ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
						break;
						
					case "setspeed":
						SettingsClass.ScanningOptionSpeed = Int32.Parse(Parameters[0]);
						ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
						break;
						
					case "sethighlightstyle":
						ClearHighlight();
						HighlightStyle = Int32.Parse(Parameters[0]);
						if ((HighlightStyle == 2) && (GapSize == 0))
						{
							GapSize = 2;
							RedoGrid();
						}
						break;

					case "highlightrow":
						ScanRow = Int32.Parse(Parameters[0]);
						ClearHighlight();
						HighlightRow();
						break;
						
					case "highlightcolumn":
						ScanColumn = Int32.Parse(Parameters[0]);
						ClearHighlight();
						HighlightColumn();
						break;					

					case "nextscan":
						NextScan(1);
						break;
						
					case "previousscan":
						NextScan(-1);
						break;
						
					case "highlightkey":
            			ClearHighlight();
            			TCPHighlightKey(Int32.Parse(Parameters[0]), Int32.Parse(Parameters[1]));
            			break;

					case "size":
						if (Parameters.Length > 1)
						{
							this.Width = Int32.Parse(Parameters[0]);
							this.Height = Int32.Parse(Parameters[1]);
						}
						
						else
						{
	                    	TCPSend("SIZE:" + this.Width + "," + this.Height + "," + Columns + "," + Rows);
						}
						break;

					case "position":
						if (Parameters.Length > 1)
						{
							this.Left = Int32.Parse(Parameters[0]);
							this.Top = Int32.Parse(Parameters[1]);
						}
						
						else
						{
	                    	TCPSend("POSITION:" + this.Left + "," + this.Top);
						}
						break;

					case "runprogram":
                 		if (Parameters.Length > 1)
                 		{
            				Process.Start(Parameters[0], Parameters[1]);
                 		}
                 		
                 		else
                 		{
            				Process.Start(Parameters[0]);
                 		}
						break;

					case "close":
                    	Application.Exit();
						break;
				}
            }

            catch
            {
            }

			return (false);
        }  
	
        private void PressKeys(string s, int i)
        {
			if (panelCommInput.Visible)
			{
				return;
			}
			
			bool DontShift = false;
			
			try
			{
        		if (btn[i].Modifiers > 0)
				{
					 switch(btn[i].Modifiers)
					 {
					 		case 0:
					 		 break;
					 		
					 		case 1:
					 		
								Shift_State = (Shift_State + 1) % 3;
						 		switch (Shift_State)
						 		{					 		
									case 0:
							 			btn[i].OuterBorderColor = Color.Transparent;
										ChangeKeyboardState(0);										
							 			break;
							 			
									case 1:
							 			btn[i].OuterBorderColor = Color.IndianRed;
										ChangeKeyboardState(1);
							 			break;
							 			
									case 2:
							 			btn[i].OuterBorderColor = Color.Maroon;
										ChangeKeyboardState(2);
							 			break;
						 		}

						 		break;

					 		case 2:
					 	
								Ctrl_State = (Ctrl_State + 1) % 3;
						 		switch (Ctrl_State)
						 		{					 		
									case 0:
							 			btn[i].OuterBorderColor = Color.Transparent;
							 			break;
							 			
									case 1:
							 			btn[i].OuterBorderColor = Color.IndianRed;
							 			break;
							 			
									case 2:
							 			btn[i].OuterBorderColor = Color.Maroon;
							 			break;
						 		}

						 		break;

					 		case 3:
					 		
								Alt_State = (Alt_State + 1) % 3;
						 		switch (Alt_State)
						 		{					 		
									case 0:
							 			btn[i].OuterBorderColor = Color.Transparent;
							 			break;
							 			
									case 1:
							 			btn[i].OuterBorderColor = Color.IndianRed;
							 			break;
							 			
									case 2:
							 			btn[i].OuterBorderColor = Color.Maroon;
							 			break;
						 		}

						 		break;
						 		
					 		case 4:
					 		
								CAPS_State = (CAPS_State + 1) % 2;
						 		switch (CAPS_State)
						 		{					 		
									case 0:
							 			btn[i].OuterBorderColor = Color.Transparent;
										ChangeKeyboardState(0);										
							 			break;
							 			
									case 1:
							 			btn[i].OuterBorderColor = Color.IndianRed;
										ChangeKeyboardState(3);
							 			break;
							 			
						 		}

						 		break;
					 		
					 		default:
					 		break;					 		
					 }

					 return;
				}

				if (Shift_State == 1)
				{
                    try
						{
							if (s.Substring(0,9) == "<KeyDown:")
							{
								DontShift = true;
							}
						}
						
						catch
						{
						}

						if (!DontShift)
						{
							if (s.ToLower()!= s.ToUpper())
							{
								s = "+" + s; 

							}
						}

	                if (OKtoclearmodifiers(i))
	                {
                		Shift_State = 0;
                		ClearModifierKeys(1);
                 		ChangeKeyboardState(0);
                	}
				}
					
				if (Ctrl_State == 1)
				{
					s = "^" + s; 
					if (OKtoclearmodifiers(i))
	                {
                		Ctrl_State = 0;
                		ClearModifierKeys(2);
                	}
				}
				
				if (Alt_State == 1)
				{
					s = "%" + s; 
					if (OKtoclearmodifiers(i))
	                {
                		Alt_State = 0;
                		ClearModifierKeys(3);
                	}
				}
				if ((Shift_State == 2) || (Ctrl_State == 2) || (Alt_State == 2) || (CAPS_State == 1))
				{
					if ((Shift_State == 2) || (CAPS_State == 1))
					{
                    	try
						{
							if (s.Substring(1,9) == "<KeyDown:")
							{
								DontShift = true;
							}
						}
						
						catch
						{
						}
					}
					
					if (!DontShift)
					{
						s = "(" + s + ")";
						s = "+" + s;
					}

					if (Ctrl_State == 2)
					{
						s = "^" + s;
					}
					if (Alt_State == 2)
					{
						s = "%" + s;
					}
				}
				
                if (!DontShift)
                {
					SendKeys.Send(s);
                }
			}
			
			catch
			{
			}
		}
                              
        private void ClickButton(int i)
        {
			// use index to generate key click
			
        	AddToCommList = true;
			string Keys;
			string keyCode;
            int j;
            int stringIndex;
            bool ShiftDown = false;
			FirstPress = -1;
            
			ButtonToNudge = i;
       
			if (i > 0)
			{
				if (btn[i - 1].DoubleWidth)
				{
					i = i - 1;
				}
			}

			if (i >= 20)
			{
				if (btn[i - 20].DoubleHeight)
				{
					i = i - 20;
				}
			}

			NudgeTimer.Enabled = false;

            if (gotTCPstream)
            {            
                TCPSend("COMMAND:" + (i / 20) + "," + (i % 20) + "," + btn[i].TextToInsert + "," + btn[i].Actions);
            }
            	
			if (textBoxCommInput.Visible)
			{
				this.Focus();
				textBoxCommInput.Focus();
            }
            
            if (btn[i].Modifiers == 0)
            {
				btn[i].OuterBorderColor = Color.MediumBlue;
			}
			else
			{
				btn[i].TextToInsert = " ";
			}
			
			ClearClickButton();
			ShowClickButton = i;

			try
			{
				if (btn[i].TextToInsert == @"{ }")
				{
					PressKeys(" ", i);
					LastCharacter = " ";
					btn[i].TextToInsert = " ";
				}
				
				else if ((stringIndex = btn[i].TextToInsert.IndexOf(@"<Nudge:")) >= 0)
				{
					Keys = btn[i].TextToInsert.Substring(stringIndex + 7);
					
					keyCode = Keys.Substring(0, Keys.IndexOf(@">"));
					NudgeTimer.Interval = Int32.Parse(keyCode);
					PressKeys(Keys.Substring(Keys.IndexOf(@">") + 1), i);
					NudgeTimer.Enabled = true;
				}

				else if ((stringIndex = btn[i].TextToInsert.IndexOf(@"<Key")) >= 0)
				{
					Keys = btn[i].TextToInsert.Substring(stringIndex + 4);
					
					while (Keys.Length >3)
					{
						if (Keys.IndexOf("Down:") == 0)
						{
							if (Shift_State > 0)
							{
									j = 0xA0;

		                          	keybd_event
						            	((byte)j,
						                 0,
						                 0,
						                 0);
							}
				
							Keys = Keys.Substring(5);
							
							keyCode = Keys.Substring(0, Keys.IndexOf(@">"));
							
							if (keyCode.IndexOf("X") >= 0)
							{
				
								j = Int32.Parse(keyCode.Substring(0, keyCode.Length - 1));

		                          	keybd_event
						            	((byte)j,
						                 0,   
			                         	KEYEVENTF_EXTENDEDKEY,
						                 0);
							}
							else
							{
								j = Int32.Parse(keyCode);

		                          	keybd_event
						            	((byte)j,
						                 0,
						                 0,
						                 0);
							}
							
							Keys = Keys.Substring(Keys.IndexOf(@"<Key") + 4);

						}
	
						else if (Keys.IndexOf("Up:") == 0)
						{
							Keys = Keys.Substring(3);
							
							keyCode = Keys.Substring(0, Keys.IndexOf(@">"));

							if (keyCode.IndexOf("X") >= 0)
							{
				
								j = Int32.Parse(keyCode.Substring(0, keyCode.Length - 1));

		                          	keybd_event
						            	((byte)j,
						                 0,   
			                         	(KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP),
						                 0);
							}
							else
							{
								j = Int32.Parse(keyCode);

		                          	keybd_event
						            	((byte)j,
						                 0,
						                 KEYEVENTF_KEYUP,
						                 0);
							}
							   
							if (Shift_State > 0)
							{
									j = 0xA0;

		                          	keybd_event
						            	((byte)j,
						                 0,
						                 KEYEVENTF_KEYUP,
						                 0);
							}
							
							Keys = Keys.Substring(Keys.IndexOf(@"<Key") + 4);
						}
						 else
						 {
						 	break; // exit loop gracefully
						 }
						
						if (Shift_State == 1)
						{
							ShiftDown = true;
						}
						
					}
				}

				else if (btn[i].TextToInsert.Length > 0)
				{
					PressKeys(btn[i].TextToInsert, i);
				}
				
				if (ShiftDown)
				{
					Shift_State = 0;
	                if (OKtoclearmodifiers(i))
	                {
                		Shift_State = 0;
                		ClearModifierKeys(1);
                 		ChangeKeyboardState(0);
					}
					ShiftDown = false;
				}
				
				CurrentButton = i;
				if (btn[i].Actions.Length > 0)
				{
					// Process any actions
					
					if ((stringIndex = btn[i].Actions.IndexOf("<PauseScanning")) >= 0)
					{
						RowCount = 0;
               			ColumnCount = 0;
               			amScanning = false;
               			ScanTimer.Enabled = false;
						ScanRow = -1;
						ScanColumn = -1;
						FirstPress = -1;
						ClearHighlight();
					}

					
					if ((stringIndex = btn[i].Actions.IndexOf("<MoveTo")) >= 0)
					{
						AddToCommList = false;
						if ((stringIndex = btn[i].Actions.IndexOf("<MoveToLeftEdge>")) >= 0)
						{
							this.Left = 0;
						}
	
						if ((stringIndex = btn[i].Actions.IndexOf("<MoveToRightEdge>")) >= 0)
						{
							this.Left = ScreenRect.Right - this.Width;

						}

						if ((stringIndex = btn[i].Actions.IndexOf("<MoveToTopEdge>")) >= 0)
						{
							this.Top = 0;
						}
	
						if ((stringIndex = btn[i].Actions.IndexOf("<MoveToBottomEdge>")) >= 0)
						{
							this.Top = ScreenRect.Bottom - this.Height;
						}
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Mouse")) >= 0)
					{
						AddToCommList = false;
                       	Rectangle OurRectangle;
	                   	Point LastMousePosition;

						if ((stringIndex = btn[i].Actions.IndexOf("<MousePointerUp>")) >= 0)
						{
							Point sp = Cursor.Position;
							SetCursorPos(sp.X, Cursor.Position.Y - 7);
						}
					
						if ((stringIndex = btn[i].Actions.IndexOf("<MousePointerDown>")) >= 0)
						{
							Point sp = Cursor.Position;
							SetCursorPos(sp.X, Cursor.Position.Y + 7);
						}

						if ((stringIndex = btn[i].Actions.IndexOf("<MousePointerLeft>")) >= 0)
						{
							Point sp = Cursor.Position;
							SetCursorPos(sp.X - 7, Cursor.Position.Y);
						}
						
						if ((stringIndex = btn[i].Actions.IndexOf("<MousePointerRight>")) >= 0)
						{
							Point sp = Cursor.Position;
							SetCursorPos(sp.X + 7, Cursor.Position.Y);
						}

	                   	// Get the the mouse position and ignore any mouse clicks of its on the app window
	                   	
                       	OurRectangle = this.RectangleToScreen(this.ClientRectangle);
                       	LastMousePosition = Cursor.Position;

                       	if (!(OurRectangle.Contains(LastMousePosition.X, Cursor.Position.Y)))
                       	{
							if ((stringIndex = btn[i].Actions.IndexOf("<MouseLeftClick>")) >= 0)
							{
								mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
								mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
							}
					
							if ((stringIndex = btn[i].Actions.IndexOf("<MouseLeftDown>")) >= 0)
							{
								mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
							}
					
							if ((stringIndex = btn[i].Actions.IndexOf("<MouseLeftUp>")) >= 0)
							{
								mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
							}
					
							
							if ((stringIndex = btn[i].Actions.IndexOf("<MouseRightClick>")) >= 0)
							{
								mouse_event((uint)(MouseEventFlags.RIGHTDOWN), 0, 0, 0, 0);
								mouse_event((uint)(MouseEventFlags.RIGHTUP), 0, 0, 0, 0);
							}
					
							if ((stringIndex = btn[i].Actions.IndexOf("<MouseDoubleClick>")) >= 0)
							{
								mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
								mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
								mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
								mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
							}
						}
                   	}

					if ((stringIndex = btn[i].Actions.IndexOf("<Capture Mouse>")) >= 0)
					{
						MouseCaptured = true;
						AddToCommList = false;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Release Mouse>")) >= 0)
					{
						MouseCaptured = false;
						AddToCommList = false;
					}
					
					if ((stringIndex = btn[i].Actions.IndexOf("<Faster>")) >= 0)
					{
						AddToCommList = false;

						if (SettingsClass.InputMethod == 5)
						{					
							if (SettingsClass.Sensitivity >0)
							{
								SettingsClass.Sensitivity -= 5;
							}
						}
						
						if (SettingsClass.ScanningOptionSpeed > 1)
						{
							SettingsClass.ScanningOptionSpeed--;
						}
						
						ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
					}
					
					if ((stringIndex = btn[i].Actions.IndexOf("<Slower>")) >= 0)
					{
						AddToCommList = false;

						if (SettingsClass.InputMethod == 5)
						{					
							if (SettingsClass.Sensitivity < 30)
							{
								SettingsClass.Sensitivity += 5;
							}
						}
						
						if (SettingsClass.ScanningOptionSpeed < 10)
						{
							SettingsClass.ScanningOptionSpeed++;
						}
						ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<MapInputToScreen>")) >= 0)
					{
						AddToCommList = false;
						MouseToScreen = true;
						
						if ((SettingsClass.InputMethod == 3) && (SettingsClass.KeyboardOption == 2))
						{
							actHook.Start(); // the keypad clicks and moves the pointer through the hook
						}
						else
						{
							actHook.Stop();
						}
					}
			
					if ((stringIndex = btn[i].Actions.IndexOf("<MapInputToKeyboard>")) >= 0)
					{
						AddToCommList = false;
						ClearHighlight();
						MouseToScreen = false;
                        actHook.Start();
						AddToCommList = false;
					}
			
					if ((stringIndex = btn[i].Actions.IndexOf("<ToggleKeyboardandScreen>")) >= 0)
					{
						AddToCommList = false;
						ClearHighlight();
						MouseToScreen = !MouseToScreen;
                        actHook.Start(); // both the keyboard and the screen read keys through the hook
						
						AddToCommList = false;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Louder>")) >= 0)
					{
						AddToCommList = false;
						j = MixerSpace.AudioMixerHelper.GetVolume();

						j = j + 5000;
						
						if (j > 65000)
						{
							j = 65000;
						}
						
						MixerSpace.AudioMixerHelper.SetVolume(j);
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Quieter>")) >= 0)
					{
						AddToCommList = false;
						j = MixerSpace.AudioMixerHelper.GetVolume();
						
						j = j - 5000;
						
						if (j < 0)
						{
							j = 0;
						}
						MixerSpace.AudioMixerHelper.SetVolume(j);
					}
					
					if ((stringIndex = btn[i].Actions.IndexOf("<Play:")) >= 0)
					{
						AddToCommList = false;
						string sFile = "";
						
						sFile = btn[i].Actions.Substring(stringIndex + 6);
						sFile = sFile.Substring(0, sFile.IndexOf(@">"));
						
						if (!(sFile.Contains(".")))
						{
							sFile = sFile + ".wav";
						}
						
						if (!(sFile.Contains(@"\")))
						{
							sFile = StartFolder + @"Keyboards\Sounds\" + sFile;
						}
						
						Computer.Audio.Play(File.OpenRead(sFile), Microsoft.VisualBasic.AudioPlayMode.Background);
                    }

					if ((stringIndex = btn[i].Actions.IndexOf("<Stop>")) >= 0)
					{
						AddToCommList = false;
						Computer.Audio.Stop();
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Speak:")) >= 0)
					{
						AddToCommList = false;
						Keys = "";
						
						Keys = btn[i].Actions.Substring(stringIndex + 7);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));

						Speak(Keys);
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Message BackSpace")) >= 0)
					{
						AddToCommList = false;
						// don't add backspace to the list

						switch (KeyboardStyle)
						{
							case 0: // original style
								SendKeys.Send(@"{BS}");
								break;
								
							case 1: // editbox style
								if (textBoxCommInput.Text.Length > 0)
								{
									textBoxCommInput.Text = textBoxCommInput.Text.Substring(0, textBoxCommInput.Text.Length - 1);
									textBoxCommInput.SelectionStart = textBoxCommInput.Text.Length;
								}
								
								break;
								
							case 2:  // message panel
								if (CommButtons.Count > 0)
								{
									CommButtons.Remove(CommButtons[CommButtons.Count -1]);
									UpdateCommDisplay();
								}
								break;
						}
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Message Speak")) >= 0)
					{
						AddToCommList = false;
						
						switch (KeyboardStyle)
						{
							case 0: // original style
								break;
								
							case 1: // editbox style
								Keys = textBoxCommInput.Text;
								Speak(Keys);
								break;
								
							case 2:  // message panel
								SpeakMessage();
								break;
						}
					}
									
					if ((stringIndex = btn[i].Actions.IndexOf("<SendTCPMessage")) >= 0)
					{
						AddToCommList = false;
						
						Keys = btn[i].Actions.Substring(stringIndex + 15);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));
						if (Keys.Length>2) // cut leading :
						{
							Keys = Keys.Substring(1);
						}

						switch (KeyboardStyle)
						{
							case 0: // original style
								break;
								
							case 1: // editbox style
								Keys = Keys + ":" + textBoxCommInput.Text;
								if (gotTCPstream)
								{
									TCPSend(Keys);
								}
								break;
								
							case 2:  // message panel
								Keys = Keys + ":" + GetMessageString();
								if (gotTCPstream)
								{
									TCPSend(Keys);
								}
								break;
						}
					}
						
					if ((stringIndex = btn[i].Actions.IndexOf("<Message Clear")) >= 0)
					{
						AddToCommList = false;  // don't add clear to the list and don't clear it either
						
						switch (KeyboardStyle)
						{
							case 0: // original style
								break;
								
							case 1: // editbox style
								textBoxCommInput.Text = "";
								PredictUpTo = "";
								PredictPrevious = "";
								break;
								
							case 2:  // message panel
								PredictUpTo = "";
								PredictPrevious = "";
								for (j = 0; j < Columns; j++)
								{
									btnCommsDisplay[j].Visible = false;
								}
								CommButtons.Clear();                        
								
								break;
						}
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<TCPCommand:")) >= 0)
					{
						Keys = btn[i].Actions.Substring(stringIndex + 12);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));
						if (gotTCPstream)
						{
							TCPSend(Keys);
						}
					}
					
					if ((stringIndex = btn[i].Actions.IndexOf("<Run:")) >= 0)
					{

						AddToCommList = false;
						Keys = btn[i].Actions.Substring(stringIndex + 5);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));
						
						if ((j = Keys.IndexOf(" ")) >= 0)
						{
							Process.Start(Keys.Substring(0, j), Keys.Substring(j + 1));
						}
						
						else
						{
							Process.Start(Keys);
						}
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<ChooseGrid:")) >= 0)
					{
						int other1 = -1;
						int other2 = -1;
						string sFile;
						string other3;


						AddToCommList = false;
						Keys = btn[i].Actions.Substring(stringIndex + 12);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));

						if (Keys.Contains(","))
						{
							try
							{
								other3 = Keys;
								Keys = Keys.Substring(0, Keys.IndexOf(","));
								other3 = other3.Substring(Keys.Length + 1);
								sFile = other3.Substring(0, other3.IndexOf(","));
								other3 = other3.Substring(sFile.Length + 1);
								other1 = Int32.Parse(sFile);
								other2 = Int32.Parse(other3);
							}

							catch
							{
								other1 = other2 = -1;
							}
						}

						PreviousFileName = fileName;
						
						fileName = fileName.Substring(0, fileName.LastIndexOf(@"\") + 1) + Keys;
						
						if ((stringIndex = fileName.IndexOf(".xml")) < 0)
						{
							fileName = fileName + ".xml";
						}
						OpenGridFile();

						if (other1 != -1)
						{
							this.Top = other1;
							this.Left = other2;
						}
						
						return; // ignore any other commands - new grid to deal with
					}


					if ((stringIndex = btn[i].Actions.IndexOf("<Back>")) >= 0)
					{
						AddToCommList = false;
						Keys = PreviousFileName;
						PreviousFileName = fileName;	
						fileName = Keys;
						OpenGridFile();
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Predict1>")) >= 0)
					{
						PredictChooseWord(p.Suggestions[0]);
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Predict2>")) >= 0)
					{
						PredictChooseWord(p.Suggestions[1]);
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Predict3>")) >= 0)
					{
						PredictChooseWord(p.Suggestions[2]);
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Predict4>")) >= 0)
					{
						PredictChooseWord(p.Suggestions[3]);
						return;
					}
					 
					if ((stringIndex = btn[i].Actions.IndexOf("<Predict5>")) >= 0)
					{
						PredictChooseWord(p.Suggestions[4]);
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<PredictMore>")) >= 0)
					{
				        	p.FinishWord(PredictUpTo);
				 			ShowPredictions();
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("PredictLoad:")) >= 0)
					{
						AddToCommList = false;
						Keys = "";
						
						Keys = btn[i].Actions.Substring(stringIndex + 12);
						Keys = Keys.Substring(0, Keys.IndexOf(@">"));

						p.LoadPredictionFile(Keys);

						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Map1>")) >= 0)
					{
						AddToCommList = false;
	
						if ((stringIndex = Map1.IndexOf(LastCharacter)) >= 0)
						{
							if (LastCharacter.Length > 1)
							{
								for (int char1 = 2; char1 < LastCharacter.Length; char1++)
								{
									SendKeys.Send("{BS}");
								}
							}
							
							Keys = "{BS}" + Map1D.Substring(stringIndex, LastCharacter.Length);
		
							SendKeys.Send(Keys);
						}
						
						return;
					}

					if ((stringIndex = btn[i].Actions.IndexOf("<Map2>")) >= 0)
					{
						AddToCommList = false;
						
						if ((stringIndex = Map2.IndexOf(LastCharacter)) >= 0)
						{
							if (LastCharacter.Length > 1)
							{
								for (int char1 = 2; char1 < LastCharacter.Length; char1++)
								{
									SendKeys.Send("{BS}");
								}
							}

							Keys = "{BS}" + Map2D.Substring(stringIndex, LastCharacter.Length);

							SendKeys.Send(Keys);
						}
						
						return;
					}
					
					if ((stringIndex = btn[i].Actions.IndexOf("<Map3>")) >= 0)
					{
						AddToCommList = false;
						
						if ((stringIndex = Map3.IndexOf(LastCharacter)) >= 0)
						{
							if (LastCharacter.Length > 1)
							{
								for (int char1 = 2; char1 < LastCharacter.Length; char1++)
								{
									SendKeys.Send("{BS}");
								}
							}

							Keys = "{BS}" + Map3D.Substring(stringIndex, LastCharacter.Length);

							SendKeys.Send(Keys);
						}
						
						return;
					}
										
					if ((stringIndex = btn[i].Actions.IndexOf("<Map4>")) >= 0)
					{
						if ((stringIndex = Map4.IndexOf(LastCharacter)) >= 0)
						{
							AddToCommList = false;

							if (LastCharacter.Length > 1)
							{
								for (int char1 = 2; char1 < LastCharacter.Length; char1++)
								{
									SendKeys.Send("{BS}");
								}
							}

							Keys = "{BS}" + Map4D.Substring(stringIndex, LastCharacter.Length);

							SendKeys.Send(Keys);
						}
						
						return;
					}
										
					if ((stringIndex = btn[i].Actions.IndexOf("<Map5>")) >= 0)
					{
						AddToCommList = false;
						
						if ((stringIndex = Map5.IndexOf(LastCharacter)) >= 0)
						{
							if (LastCharacter.Length > 1)
							{
								for (int char1 = 2; char1 < LastCharacter.Length; char1++)
								{
									SendKeys.Send("{BS}");
								}
							}

							Keys = "{BS}" + Map5D.Substring(stringIndex, LastCharacter.Length);

							SendKeys.Send(Keys);
						}
						return;
					}

				}
				
				LastCharacter = btn[i].TextToInsert;
				
				if (LastCharacter.Length > 0)
				{
                       if (Predicting)
                       {
						    if ((LastCharacter == " ") || (LastCharacter == @"{ }"))
						    {
						    	if (SettingsClass.LearnNewWords > 0)
						    	{
	                                p.AddWord(PredictUpTo);
						    	}
						    	if (SettingsClass.LearnWordOrder > 0)
						    	{
                                	p.LearnWordOrder(PredictPrevious, PredictUpTo);
                                	p.IncreaseWordFrequency(PredictUpTo);
						    	}
                                PredictPrevious = PredictUpTo;
    						    PredictUpTo = "";
                                p.ResetFinish();
					            p.NextWord(PredictPrevious);
					            ShowPredictions();
							
						    }

						    else if (LastCharacter == "{BS}")
						    {
						    	if (PredictUpTo.Length > 0)
						    	{
							    	PredictUpTo = PredictUpTo.Substring(0, PredictUpTo.Length - 1);
						            ShowPredictions();
						    	}
						    	else
						    	{
						    		ClearPredictions();
						    	}
						    }

						    else if (LastCharacter.StartsWith("{"))
						    {
						        PredictUpTo = "";
						        PredictPrevious = "";
						        ClearPredictions();
						    }
				
						    else if (Char.IsLetter(LastCharacter, 0))
						    {
							    PredictUpTo = PredictUpTo + LastCharacter;
							    p.FinishWord(PredictUpTo);
							    ShowPredictions();
						    }
					}
				}
				
				AddToCommList = AddToCommList && !(btn[CurrentButton].TextToInsert.Contains(@"{"));
				
				if (btn[CurrentButton].TextToInsert.Contains( @"{BS}"))
				{
					switch (KeyboardStyle)
					{
							case 0: // original style
							case 1: // editbox style
							break;
							
							case 2:  // message panel
								if (CommButtons.Count > 0)
								{
									CommButtons.Remove(CommButtons[CommButtons.Count -1]);                                  
									UpdateCommDisplay();
								}
								break;
					}
				}
				
				if ((panelCommInput.Visible) && (AddToCommList))
				{
					AddCurrentButtonToList();
					UpdateCommDisplay();
				}
			}

			catch
			{
			}
		}
		
		string GetMessageString()
		{
			string s = "";
			
			try
			{
				if (CommButtons.Count > 0)
				{
					for (int i = 0; i < CommButtons.Count; i++)
					{
						s = s.Trim();
						s = s + " " + CommButtons[i].TextToInsert;
					}
				}
			}
			
			catch
			{
			}
			
			return (s);
		}
		
		void SpeakMessage()
		{
			try
			{
				Speak(GetMessageString());
			}
			
			catch
			{
			}
		}
		
		void Speak(string s)
		{
			try
			{
				voice.Speak(s, SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
			}
			
			catch
			{
			}
		}
	
		void UpdateCommDisplay()
		{
			try
			{
				int start = CommButtons.Count - Columns;
				
				if (CommButtons.Count > Columns)
				{
					for (int i = 0; i < Columns; i++)
					{
						btnCommsDisplay[i].Text = CommButtons[start].Text;
						btnCommsDisplay[i].TextToInsert = CommButtons[start].TextToInsert;
						btnCommsDisplay[i].Font = CommButtons[start].Font;
						btnCommsDisplay[i].ForeColor = CommButtons[start].ForeColor;
						btnCommsDisplay[i].BackColor = CommButtons[start].BackColor;
						btnCommsDisplay[i].GlowColor = CommButtons[start].GlowColor;
						btnCommsDisplay[i].ShineColor = CommButtons[start].ShineColor;
						btnCommsDisplay[i].Image = CommButtons[start].Image;
						btnCommsDisplay[i].ImageSize = CommButtons[start].ImageSize;
						btnCommsDisplay[i].TextImageRelation = CommButtons[start].TextImageRelation;
						btnCommsDisplay[i].ImageAlign = CommButtons[start].ImageAlign;
						btnCommsDisplay[i].TextAlign = CommButtons[start].TextAlign;
						start++;
					}
				}
				else
				{
					start = CommButtons.Count - 1;
					if (start >= 0)
					{
						btnCommsDisplay[start].Visible = true;
						btnCommsDisplay[start].Text = CommButtons[start].Text;
						btnCommsDisplay[start].TextToInsert = CommButtons[start].TextToInsert;
						btnCommsDisplay[start].Font = CommButtons[start].Font;
						btnCommsDisplay[start].ForeColor = CommButtons[start].ForeColor;
						btnCommsDisplay[start].BackColor = CommButtons[start].BackColor;
						btnCommsDisplay[start].GlowColor = CommButtons[start].GlowColor;
						btnCommsDisplay[start].ShineColor = CommButtons[start].ShineColor;
						btnCommsDisplay[start].Image = CommButtons[start].Image;
						btnCommsDisplay[start].ImageSize = CommButtons[start].ImageSize;
						btnCommsDisplay[start].TextImageRelation = CommButtons[start].TextImageRelation;
						btnCommsDisplay[start].ImageAlign = CommButtons[start].ImageAlign;
						btnCommsDisplay[start].TextAlign = CommButtons[start].TextAlign;
					}

					if (start < 19)
					{
						btnCommsDisplay[start + 1].Visible = false;
					}
				}
			}
			
			catch
			{
			}
		}
		
		void AddCurrentButtonToList()
		{
			try
			{
				CommButtons.Add(new GlassButton());
				int start = CommButtons.Count -1;
	
				CommButtons[start].Text = btn[CurrentButton].Text;
				CommButtons[start].TextToInsert = btn[CurrentButton].TextToInsert;
				
				CommButtons[start].Font = btn[CurrentButton].Font;
				CommButtons[start].ForeColor = btn[CurrentButton].ForeColor;
				CommButtons[start].BackColor = btn[CurrentButton].BackColor;
				CommButtons[start].GlowColor = btn[CurrentButton].GlowColor;
				CommButtons[start].ShineColor = btn[CurrentButton].BackColor;

				CommButtons[start].Image = btn[CurrentButton].Image;
				CommButtons[start].ImageSize = btn[CurrentButton].ImageSize;
				CommButtons[start].TextImageRelation = btn[CurrentButton].TextImageRelation;
				CommButtons[start].ImageAlign = btn[CurrentButton].ImageAlign;
				CommButtons[start].TextAlign = btn[CurrentButton].TextAlign;
			}
			
			catch
			{
			}
		}
		
		void PredictChooseWord(string s)
		{

			string temp = "";
			
			if (SettingsClass.LearnWordOrder > 0)
			{
            	p.LearnWordOrder(PredictPrevious, s);
            	p.IncreaseWordFrequency(s);
			}
			
			PredictPrevious = s;
			
			temp = s.Substring(PredictUpTo.Length) + " ";

			SendKeys.Send(temp);

			p.NextWord(s);
			ShowPredictions();
			PredictUpTo = "";
		}

        void ShowPredictions()
        {
        	try
        	{
				if (SettingsClass.CaptialiseOnKeys == 0)
				{
					btn[Predict1].Text = p.Suggestions[0];
					btn[Predict2].Text = p.Suggestions[1];
					btn[Predict3].Text = p.Suggestions[2];
					btn[Predict4].Text = p.Suggestions[3];
					btn[Predict5].Text = p.Suggestions[4];
				}
				
				else
				{
					btn[Predict1].Text = p.Suggestions[0].ToUpper();
					btn[Predict2].Text = p.Suggestions[1].ToUpper();
					btn[Predict3].Text = p.Suggestions[2].ToUpper();
					btn[Predict4].Text = p.Suggestions[3].ToUpper();
					btn[Predict5].Text = p.Suggestions[4].ToUpper();
				}
			}
			
			catch
			{
			}
        }
		
		void ClearPredictions()
        {
			try
			{
				btn[Predict1].Text = "";
				btn[Predict2].Text = "";
				btn[Predict3].Text = "";
				btn[Predict4].Text = "";
				btn[Predict5].Text = "";
				 p.ResetFinish();
			}
			
			catch
			{
			}
        }

        private void btn_Click(System.Object sender, System.EventArgs eArgs)
        {
			try
			{
	            int i = ((GlassButton)sender).Index;

                ClickButton(i);
            }
            
            catch
            {
            }
        }
        
        public void btn_MouseHover(System.Object sender, System.EventArgs eArgs)
        {
            int i = ((GlassButton)sender).Index;
            
            HoverMouse = i;
			try
			{
                Speak(btn[i].HoverSpeech);
            }
            
            catch
            {
            }
        }
        
        public void btn_MouseEnter(System.Object sender, System.EventArgs eArgs)
        {
			try
			{
            	int buttonIndex = ((GlassButton)sender).Index;

            	CurrentButton = buttonIndex;
            	tmrHover.Enabled = true;
            }
            
            catch
            {
            }
        }

        public void btn_MouseLeave(System.Object sender, System.EventArgs eArgs)
        {
        	// Kill (cancel) the timer - ignore it if it has not been triggered yet.
        	tmrHover.Enabled = false;
        }

        private void tmrHover_Tick(System.Object sender, System.EventArgs e)
        {
           	ClickButton(CurrentButton);
        	tmrHover.Enabled = false;
        }

        private void ChangeButtonState(int i)
        {
			try
			{
				if (System.Convert.ToInt32(btn[i].Tag) == 0)
				{
					btn[i].Tag = 1;
					btn[i].BackColor = Color.Red;
				}
				else
				{
					btn[i].Tag = 0;
					btn[i].BackColor = Color.SeaGreen;
				}
			}
			
			catch
			{
			}
		}

        private void RedoGrid()
        {
            int btnHeight = 25;
            int btnWidth = 40;
            int rowGap = 0;
            int columnGap = 0;
            int row = 0;
            
            this.Cursor = Cursors.WaitCursor;
            
            this.Visible = false;
            resizer.Enabled = false;
           
            /* Resize keys etc */  
            if (SquareButtons)
            {
                btnHeight = btnHeight * 2;
            }

            if (SmallButtons)
            {
                btnWidth = btnWidth / 2;
            }
         
            if (WideButtons)
            {
                btnWidth = btnWidth * 2;
            }
            
            if (UserDefinedKeys)
            {
            	btnWidth = ButtonWidth;
            	btnHeight = ButtonHeight;
            }
            
            try
            {
				int topComms = 3;
				int topRows = 3;
				
				try
				{
					switch (KeyboardStyle)
					{
						case 0: // original style
							textBoxCommInput.Visible = false;
							panelCommInput.Visible = false;
							break;
							
						case 1: // editbox style
							topRows = topComms + textBoxCommInput.Height;
							
							textBoxCommInput.BackColor = pnlKeyboard.BackColor;
							textBoxCommInput.Visible = true;
							panelCommInput.Visible = false;
							break;
							
						case 2:  // message panel
						
							topRows = topComms + btnHeight;
							textBoxCommInput.Visible = false;
							panelCommInput.Height = btnHeight + 3;

							int i;

						    for (i = 0; i < 20; i++)
						    {
								btnCommsDisplay[i].Width = btnWidth;
								
						        switch (GapSize)
						        {
						        	case 1:
						           		btnCommsDisplay[i].Width = btnCommsDisplay[i].Width - 2;
						        		break;
						        		
						        	case 2:
						           		btnCommsDisplay[i].Width = btnCommsDisplay[i].Width - 3;
						          		break;
						          		
						        	case 3:
						           		btnCommsDisplay[i].Width = btnCommsDisplay[i].Width - 4;
						        		break;
						        }
						        
						        btnCommsDisplay[i].Height = btnHeight;
								btnCommsDisplay[i].Top = 0;
								btnCommsDisplay[i].Left = topComms - 1 + btnWidth * i;
						    }

							panelCommInput.Visible = true;
							break;
					}
				}
				
				catch
				{
				}
				
				pnlKeyboard.Visible = false;
                
                for (int i = 0; i < (BUTTON_COUNT); i++)
                {
                    if ((i % 20 < Columns) && (i < (Rows * 20)))
                    {                   
                        row = i / 20;

                        columnGap = 0;

                        if ((ColumnGapPosition > 0) && ((i % 20) >= ColumnGapPosition))
                        {
                        	columnGap = btnWidth / 8;
                        }

                        if ((RowGapPosition > 0) && (i >= (RowGapPosition * 20)))
                        {
                        	rowGap = btnHeight / 8;
                        }

                        if (ThreeByThreeGrid && (Rows == 9) && (Columns == 9) && (i >= 60))
                        {
                        	rowGap = 3;
                        }

                        if (ThreeByThreeGrid && (Rows == 9) && (Columns == 9) && (i >= 120))
                        {
                        	rowGap = 6;
                        }

                        if (ThreeByThreeGrid && (Rows == 9) && (Columns == 9) && ((i % 20) >= 3))
                        {
                        	columnGap = 3;
                        }

                        if (ThreeByThreeGrid && (Rows == 9) && (Columns == 9) && ((i % 20) >= 6))
                        {
                        	columnGap = 6;
                        }
                        
                        btn[i].Left = topComms + ((i % 20) * btnWidth) + columnGap;
                        btn[i].Top = topRows + (row * btnHeight) + rowGap;

                       if (btn[i].DoubleHeight)
                       {
                           btn[i].Height = btnHeight * 2;
                       }
                       else
                       {
                           btn[i].Height = btnHeight;
                       }
                       
                       if (btn[i].DoubleWidth)
                       {
                           btn[i].Width = btnWidth * 2;
                       }
                       else
                       {
                           btn[i].Width = btnWidth;
                       }

                        btn[i].Visible = true;
                        
                        if (btn[i].DoubleWidth)
                        {
                        	btn[i + 1].Text = btn[i].Text;
                        	btn[i + 1].TextToInsert = btn[i].TextToInsert;
                        	btn[i + 1].Actions = btn[i].Actions;
                        	
                        	if (btn[i].DoubleHeight)
                        	{
                        		btn[i + 21].Text = btn[i].Text;
                        		btn[i + 21].TextToInsert = btn[i].TextToInsert;
                        		btn[i + 21].Actions = btn[i].Actions;
                        	}
                        }
                        
						if (btn[i].DoubleHeight)
						{
                       		btn[i + 20].Text = btn[i].Text;
                       		btn[i + 20].TextToInsert = btn[i].TextToInsert;
                       		btn[i + 20].Actions = btn[i].Actions;
						}
						
						// check for duplicate buttons
						
						if ((i < 399) && (btn[i].Text == btn[i + 1].Text) && (btn[i].TextToInsert == btn[i + 1].TextToInsert) && ((btn[i].Text.Length + btn[i + 1].TextToInsert.Length) > 0))
						{
							btn[i + 1].BackColor = Color.FromArgb(1,1,1);
							
							for (int j = (i + 2); j < (i + Columns); j++)
							{
								if (j >= 399)
								{
									break;
								}
								
								if ((btn[i].Text == btn[j].Text) && (btn[i].TextToInsert == btn[j].TextToInsert))
								{
									btn[j].BackColor = Color.FromArgb(1,1,1);
								}
								
								else
								{
									btn[i].Width = btnWidth * (j - i);
									break;
								}
							}
						}
						
						if ((i < 380) && (btn[i].Text == btn[i + 20].Text) && (btn[i].TextToInsert == btn[i + 20].TextToInsert) && ((btn[i].Text.Length + btn[i + 20].TextToInsert.Length) > 0))
						{
							for (int j = (i + 20); j < 380; j = j + 20)
							{
								if ((btn[i].Text == btn[j].Text) && (btn[i].TextToInsert == btn[j].TextToInsert))
								{
									btn[j].BackColor = Color.FromArgb(1,1,1);
								}
								
								else
								{
									btn[i].Height = btnHeight * (j - i) / 20;
									break;
								}
							}
						}

                        switch (GapSize)
                        {
                        	case 0:
                        		break;
                        	
                        	case 1:
                           		btn[i].Height = btn[i].Height - 2;
                           		btn[i].Width = btn[i].Width - 2;
                        		break;
                        		
                        	case 2:
                           		btn[i].Height = btn[i].Height - 3;
                           		btn[i].Width = btn[i].Width - 3;
                          		break;
                          		
                        	case 3:
                           		btn[i].Height = btn[i].Height - 4;
                           		btn[i].Width = btn[i].Width - 4;
                        		break;
                        }
                    }
                    else
                    {
                        btn[i].Visible = false;
                    }
                }

                pnlKeyboard.Left = 0;
                pnlKeyboard.Top = 0;

				if (ThreeByThreeGrid && (Rows == 9) && (Columns == 9))
				{
					HighlightBar.SendToBack();
					HighlightBar.Visible = true;
					HighlightBar.Left = 0;
					HighlightBar.Top = 0;
					HighlightBar.Width = btn[8].Left + btn[8].Width + topComms;
					HighlightBar.Height = btn[160].Top + btn[160].Height + topComms;
				}
				
                // The keys, their gaps and the edit box or message panel above them, with a margin all round.
                pnlKeyboard.Width = topComms + btnWidth * Columns + columnGap + topComms;
                pnlKeyboard.Height = topRows + btnHeight * Rows + rowGap + topComms;

                this.Size = this.SizeFromClientSize(pnlKeyboard.Size);

                pnlKeyboard.Visible = true;
                this.Cursor = Cursors.Arrow;
            }
            
            catch
            {
                this.Cursor = Cursors.Arrow;
            }
            
            resizer.Enabled = true;
            this.Visible = true;
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
			try
			{
            	SaveGrid();
            }
            
            catch 
            {
            }
        }
        
        public static void SaveGrid()
        {
			int iValue;
			int index;
			string sValue = "";
			
			Application.DoEvents();
			
            XmlNode node, node2;
            XmlDocument xmlDoc = new XmlDocument();
 
           xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"Unicode\"?>" + "<Settings/>");

			// Write header information
			
            node = xmlDoc.CreateNode(XmlNodeType.Element, "Program", "");
            node.InnerText = "Obneren";
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "Version", "");
            node.InnerText = "V0.0";
            xmlDoc.DocumentElement.AppendChild(node);
            
            // output other grid properties
            
            node = xmlDoc.CreateNode(XmlNodeType.Element, "Rows", "");
            node.InnerText = Rows.ToString();
            xmlDoc.DocumentElement.AppendChild(node);
            
            node = xmlDoc.CreateNode(XmlNodeType.Element, "Columns", "");
            node.InnerText = Columns.ToString();
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "SquareButtons", "");
            node.InnerText = SquareButtons.ToString();
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "SmallButtons", "");
            node.InnerText = SmallButtons.ToString();
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "WideButtons", "");
            node.InnerText = WideButtons.ToString();
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "RowGapPosition", "");
            node.InnerText = RowGapPosition.ToString();
            xmlDoc.DocumentElement.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "ColumnGapPosition", "");
            node.InnerText = ColumnGapPosition.ToString();
            xmlDoc.DocumentElement.AppendChild(node);            

            // Output buttons
            
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    index = j + (20 * i);
                    node = xmlDoc.CreateNode(XmlNodeType.Element, "Button", "");

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "Index", "");
                    node2.InnerText = index.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "BackColor", "");
                    iValue = btn[index].BackColor.ToArgb();
                    node2.InnerText = iValue.ToString();
                    node.AppendChild(node2);

					try
					{
                    	sValue = fileNameNoExtension + "b." + index.ToString();
                    	btn[index].BackgroundImage.Save(sValue);
                    }
                    	
                    catch
                    {
                    	try
                    	{
                    		System.IO.FileInfo fi =  new System.IO.FileInfo(sValue);
                    		fi.Delete();
                    	}
                    	
                    	catch
                    	{
                    		try
                    		{
                    			System.IO.FileInfo fi =  new System.IO.FileInfo(sValue);
                    			fi.Delete();
                    		}
                    		
                    		catch
                    		{
                    		}
                    	}
                    }

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "BackgroundImageLayout", "");
                    node2.InnerText = btn[index].BackgroundImageLayout.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "DoubleHeight", "");
                    node2.InnerText = btn[index].DoubleHeight.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "DoubleWidth", "");
                    node2.InnerText = btn[index].DoubleWidth.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "UserEditable", "");
                    node2.InnerText = btn[index].UserEditable.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontName", "");
                    node2.InnerText = btn[index].Font.Name;
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontSize", "");
                    node2.InnerText = btn[index].Font.Size.ToString(CultureInfo.InvariantCulture.NumberFormat);
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontUnit", "");
                    node2.InnerText = btn[index].Font.Unit.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontStyle", "");
                    node2.InnerText = btn[index].Font.Style.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontGdiCharSet", "");
                    node2.InnerText = btn[index].Font.GdiCharSet.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "FontGdiVerticalFont", "");
                    node2.InnerText = btn[index].Font.GdiVerticalFont.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "ForeColor", "");
                    iValue = btn[index].ForeColor.ToArgb();
                    node2.InnerText = iValue.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "GlowColor", "");
                    iValue = btn[index].GlowColor.ToArgb();
                    node2.InnerText = iValue.ToString();
                    node.AppendChild(node2);

					try
					{
                    	sValue = fileNameNoExtension + "." + index.ToString();
                    	btn[index].Image.Save(sValue);
                    }
                    
                    catch
                    {
                    	try
                    	{
                    		System.IO.FileInfo fi =  new System.IO.FileInfo(sValue);
                    		fi.Delete();
                    	}
                    	
                    	catch
                    	{
                    	}
                    }

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "ImageAlign", "");
                    node2.InnerText = btn[index].ImageAlign.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "InnerBorderColor", "");
                    iValue = btn[index].InnerBorderColor.ToArgb();
                    node2.InnerText = iValue.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "RightToLeft", "");
                    node2.InnerText = btn[index].RightToLeft.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "ShineColor", "");
                    iValue = btn[index].ShineColor.ToArgb();
                    node2.InnerText = iValue.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "Text", "");
                    node2.InnerText = btn[index].Text;
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "TextAlign", "");
                    node2.InnerText = btn[index].TextAlign.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "TextImageRelation", "");
                    node2.InnerText = btn[index].TextImageRelation.ToString();
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "TextToInsert", "");
                    node2.InnerText = btn[index].TextToInsert;
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "Actions", "");
                    node2.InnerText = btn[index].Actions;
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "HoverSpeech", "");
                    node2.InnerText = btn[index].HoverSpeech;
                    node.AppendChild(node2);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "Modifiers", "");
                    node2.InnerText = btn[index].Modifiers.ToString();
                    node.AppendChild(node2);

                    xmlDoc.DocumentElement.AppendChild(node);

                    node2 = xmlDoc.CreateNode(XmlNodeType.Element, "SetSize", "");
                    node2.InnerText = SetSize.ToString();
                    node.AppendChild(node2);

                    xmlDoc.DocumentElement.AppendChild(node);
                    
                }
            }

            try
            {
                xmlDoc.Save(fileName);
            }

            catch
            {
            }
            
        }

        private int ButtonPressed()
		{
			byte buttonNumber = 0;
			int mouseKey = 0;
			bool pressed = false;

			try
			{
				for (buttonNumber = 0; buttonNumber < 16; buttonNumber++)
				{
					if (jStick[buttonNumber])
					{
						pressed = true;
						mouseKey = buttonNumber + 1;
						break;
					}
				}
				
				if ((pressed) && (LastJoystickButton == 128))
				{
					LastJoystickButton = mouseKey;
					return(mouseKey);
				}
				
				else if (!pressed)
				{
					LastJoystickButton = 128;
				}
				
				else
				{
					LastJoystickButton = mouseKey;
				}
			}
			
			catch
			{
			}
			
			return(0);
		}

		public void ClearClickButton()
		{
			// only reset outer border to transparent if state is zero, otherwise transparent might not show the highlight button correctly.
			// needs to be a lot more sophisticated if multiple modifiers are used

			try
			{
				if (btn[ShowClickButton].Modifiers == 0)
				{
					btn[ShowClickButton].OuterBorderColor = Color.Transparent;
				}
            }
            
            catch
            {
            }

            ShowClickButton = -1;           
		}
	
        public void FindandHighlightButton(int i)
        {
			// find button with width or height > button we're hand highlighted on

			Point p = new Point();
			
            ClearClickButton();

			try
			{
		    	while (i % 20 > 0)
		    	{
		    		if (btn[i - 1].Width <= btn[i].Width)
		    		{
		    			break;
		    			
		    		}
		    		i--;
		    	}
			
				while (i >= 20)
				{
		    		if (btn[i - 20].Height <= btn[i].Height)
		    		{
		    			break;
		    			
		    		}
					i = i - 20;
				}
				
				switch (HighlightStyle)
				{
					case 0: // border around key
            			btn[i].OuterBorderColor = SettingsClass.HighlightColour;
						break;

					case 1: // Invert colours of key
            			btn[i].Invert = false;
						break;
						
					case 2: // bar to appropriate row and column
					
                    	if ((i % 20) == 0)
                    	{
                        	p.X = 0;
                    	}
                    	else
                    	{
                        	p.X = btn[i - 1].Right + 1;
                    	}

                    	if (i < 20)
                    	{
                        	p.Y = 0;
                    	}
                    	else
                    	{
                        	p.Y = btn[i - 20].Bottom + 1;
                    	}

                    	HighlightBar.Location = p;
                    	HighlightBar.Height = btn[i].Height + (btn[20].Top - btn[0].Bottom) * 2 - 2;
                    	HighlightBar.Width = btn[i].Width + (btn[1].Left - btn[0].Right) * 2 - 2;
                    	HighlightBar.Visible = true;
                   		break;
				}
            	ShowClickButton = i;
           		PreviousButton = i;
           	}
           	
           	catch
           	{
           	}
        }

        private void MoveUp()
        {
			try
			{
            	if (CurrentButton < 20)
            	{
                	return;
            	}
         
				switch (HighlightStyle)
				{
					case 0:
            			btn[PreviousButton].OuterBorderColor = Color.Transparent;
						break;
					
					case 1:
            			btn[PreviousButton].Invert = true;
						break;

					case 2:
						break;
				}				
				         

            	CurrentButton = CurrentButton - 20;
            	FindandHighlightButton(CurrentButton);
            }
            
            catch
            {
            }
        }

        private void MoveDown()
        {
			try
			{
            	if (CurrentButton >= (20 * Rows))
            	{
                	return;
            	}
            
				switch (HighlightStyle)
				{
					case 0:
            			btn[PreviousButton].OuterBorderColor = Color.Transparent;
						break;
					
					case 1:
            			btn[PreviousButton].Invert = true;
						break;

					case 2:
						break;
				}				
				
				CurrentButton = CurrentButton + 20;
            	
            	if (CurrentButton >= (20 * Rows))
            	{
                	CurrentButton = CurrentButton - 20;
            	}
 
         		FindandHighlightButton(CurrentButton);
           	}
           	
           	catch
           	{
           	}
        }

        private void MoveLeft()
        {
			try
			{
				switch (HighlightStyle)
				{
					case 0:
            			btn[PreviousButton].OuterBorderColor = Color.Transparent;
						break;
					
					case 1:
            			btn[PreviousButton].Invert = true;
						break;

					case 2:
						break;
				}				            
            
            	if ((CurrentButton % 20) > 0)
            	{
                	CurrentButton = CurrentButton - 1;

            	}
            	
         		FindandHighlightButton(CurrentButton);
           	}
           	
           	catch
           	{
           	}
        }

        private void MoveRight()
        {
			try
			{
            	if ((CurrentButton % 20) >= Columns - 1)
            	{
                	return;
            	}
            
				switch (HighlightStyle)
				{
					case 0:
            			btn[PreviousButton].OuterBorderColor = Color.Transparent;
						break;
					
					case 1:
            			btn[PreviousButton].Invert = true;
						break;

					case 2:
						break;
				}				

				if ((CurrentButton % 20) < Columns)
            	{
	                	CurrentButton = CurrentButton + 1;
            	}
            	
         		FindandHighlightButton(CurrentButton);
           	}
           	
           	catch
           	{
           	}
        }
        
        public static void HighlightButton(int stateX, int stateY)
        {		
			Point p = new Point();
			
			try
			{
        		int row = ((stateY * Rows) - 1) / MaxY;
             	LastScanType = 3;

				if (row >= Rows)
				{
					row = Rows - 1;
				}
				
         		int column = ((stateX * Columns) - 1) / MaxX;

         		if (column >= Columns)
         		{
         			column = Columns - 1;
         		}
         		
         		
         		int i = (row * 20) + column;

				if (column > 0)
				{
					if (btn[i - 1].DoubleWidth)
					{
						i = i - 1;
					}
				}

				if (row > 0)
				{
					if (btn[i - 20].DoubleHeight)
					{
						i = i - 20;
					}
				}

				
         		if (i != CurrentButton)
         		{
					switch (HighlightStyle)
					{
						case 0:
            				btn[CurrentButton].OuterBorderColor = Color.Transparent;
							break;
					
						case 1:
            				btn[CurrentButton].Invert = true;
							break;
						case 2:
                    
                    		if ((CurrentButton % 20) == 0)
                    		{
                        		p.X = 0;
                    		}
                    		else
                    		{
                        		p.X = btn[CurrentButton - 1].Right + 1;
                    		}

                    		if (CurrentButton < 20)
                    		{
                        		p.Y = 0;
                    		}
                    		else
                    		{
                        		p.Y = btn[CurrentButton - 20].Bottom + 1;
                    		}
							break;
					}				
					
					            		
             		CurrentButton = i;
             		
					switch (HighlightStyle)
					{
						case 0:
            				btn[CurrentButton].OuterBorderColor = SettingsClass.HighlightColour;
							break;
					
						case 1:
            				btn[CurrentButton].Invert = false;
							break;

					}				
	            }
            }
            
            catch
            {
            }
        }
        
        public static void HighlightKey(int X, int Y)
        {		
			try
			{
				int i;

         		
         		i = (Y * 20) + X;
             	LastScanType = 3;
         		
				if (X > 0)
				{
					if (btn[i - 1].DoubleWidth)
					{
						i = i - 1;
					}
				}

				if (Y > 0)
				{
					if (btn[i - 20].DoubleHeight)
					{
						i = i - 20;
					}
				}

         		if (i != CurrentButton)
         		{
					switch (HighlightStyle)
					{
						case 0:
            				btn[CurrentButton].OuterBorderColor = Color.Transparent;
							break;
					
						case 1:
            				btn[CurrentButton].Invert = true;
							break;

						case 2:
							break;
					}				
					
            		CurrentButton = i;
					
					switch (HighlightStyle)
					{
						case 0:
            				btn[CurrentButton].OuterBorderColor = SettingsClass.HighlightColour;
							break;
					
						case 1:
            				btn[CurrentButton].Invert = false;
							break;

						case 2:
						break;
					}				
	            }
	            
	            LastScan = CurrentButton;
            }
            
            catch
            {
            }
        }
        
        public void TCPHighlightKey(int X, int Y)
        {		
			try
			{
				int i;

         		
         		i = (Y * 20) + X;
             	LastScanType = 3;
         		
				if (X > 0)
				{
					if (btn[i - 1].DoubleWidth)
					{
						i = i - 1;
					}
				}

				if (Y > 0)
				{
					if (btn[i - 20].DoubleHeight)
					{
						i = i - 20;
					}
				}


				switch (HighlightStyle)
				{
					case 0:
            			btn[i].OuterBorderColor = Color.Transparent;
						break;
					
					case 1:
            			btn[i].Invert = true;
						break;

					case 2:
						FindandHighlightButton(i);
						break;
				}				

                CurrentButton = i;

				switch (HighlightStyle)
				{
					case 0:
						
            			btn[i].OuterBorderColor = SettingsClass.HighlightColour;
						break;
					
					case 1:
						
            			btn[i].Invert = false;
						break;

					case 2:
					break;
				}				

	             	LastScan = i;
         		
                CurrentButton = i;
            }
            
            catch
            {
            }
        }

		public static byte[] StrToByteArray(string str)
		{
			try
			{
				System.Text.UTF8Encoding  encoding=new System.Text.UTF8Encoding();
				return encoding.GetBytes(str);
			}
			
			catch
			{
				return null;
			}
		}

		void TCPSend(string s)
		{
		    if (!gotTCPstream)
		    {
		        return;
		    }

            try
            {                
                Byte[] data = StrToByteArray(s);
                stream.Write(data, 0, data.Length);
            }
            
            catch
            {
            }
        }

        int RemoveTCPHighlight()
        {
        	try
        	{
				if ((TCPlist[0].StartsWith("h")) && (TCPlist[1].StartsWith("h"))) // ignore highlight - we will already have removed it
				{
					TCPlist.RemoveAt(0);
					return(1);
				}
			}

			catch
			{
			}

	        return(0);
	    }

        private void ApplicationTimer_Tick(System.Object sender, System.EventArgs e)
        {
			try
			{
                ApplicationTimer.Enabled = false;

                if (InitialRectangle.Width > 0)
                {
                    Location = new Point(InitialRectangle.X, InitialRectangle.Y);
                    Size = new Size(InitialRectangle.Width, InitialRectangle.Height);
                    InitialRectangle.Width = 0;
                }

                if (gotTCPstream)
                {
                	lock (TCPlist)
                	if (TCPlist.Count > 0)
                	{
                		for (int i = 0; i < 5; i++)
                		{
                			if (TCPlist.Count <= 1)
                			{
                				break;
                			}
                			
							if (RemoveTCPHighlight() == 0) // reduce higlight states until we have other inputs to process
							{
								break; // nothing to remove
							}
                		}
                		
                		TCPInput(TCPlist[0]);
                		TCPlist.RemoveAt(0);
                	}
                	
	                ApplicationTimer.Interval = 5;
                }

				if (DoAltTab)
				{
					DoAltTab = false;
					SendKeys.Send("%{TAB}");
				}
				if (MouseCaptured)
				{				
                    Point LastMousePosition;

                    LastMousePosition = Cursor.Position;

                    if (LastMousePosition.X < this.Left)
                    {
                   		LastMousePosition.X = this.Left;
                        Cursor.Position = LastMousePosition;
                   	}
					
					if (LastMousePosition.X > (this.Left + this.Width))
					{
                    	LastMousePosition.X = this.Left + this.Width;
                        Cursor.Position = LastMousePosition;
					}


                    if (LastMousePosition.Y < this.Top)
                    {
                   		LastMousePosition.Y = this.Top;
                        Cursor.Position = LastMousePosition;
                   	}
					
					if (LastMousePosition.Y > (this.Top + this.Height))
					{
                    	LastMousePosition.Y = this.Top + this.Height;
                        Cursor.Position = LastMousePosition;
					}
				}

            	switch (SettingsClass.InputMethod)
            	{
                	case 2:
                    		if ((SettingsClass.ScanningOption == 5) || (SettingsClass.ScanningOption == 4))

                    		{
                    			// tp = touchpad
                    			
                    			if (tp.ClickIt)
                               	{
                                 	tp.ClickIt = false;

									switch (tp.LastButton)
									{
										case 1:
											Switch1();
											break;
											
										case 2:
											Switch2();
											break;
									}
                               	}
                               	
                    		}

                        
                    	if (SettingsClass.ScanningOption == 1)
                    	{
                        	// Joystick button 01
                        	
                        	if (jStick == null)
                        	{
                            	return;
                        	}

                        	try
                        	{
                            	jStick.Read();
                        	}
                        	
                        	catch
                        	{
                            	return;
                        	}

                        	try
                        	{
                        		int k = ButtonPressed();
                        		
								if (k > 0)
								{
									if (k == 1)
									{
	                            		Switch2();
	                            	}
									else
									{
	                            		Switch1();
									}
                                	
                                	ApplicationTimer.Enabled = true;
                                	return;
								}
							}
							
							catch
							{
								ApplicationTimer.Enabled = true;
								return;
							}
						}
                        	break;

                	case 4:
                    	if (jStick == null)
                    	{
                        	return;
                    	}

                    	try
                    	{
                        	jStick.Read();
                    	}
                    	catch
                    	{
                        	return;
                    	}

						if (MouseToScreen)
						{
							try
							{
								int mouseButton = ButtonPressed();
								
								if (mouseButton > 0)
								{
									if (mouseButton == 1) // left mouse
									{
                    					mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
                    					mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
                    				}
                    				else // must be right mouse (2)
                    				{
                    					mouse_event((uint)(MouseEventFlags.RIGHTDOWN), 0, 0, 0, 0);
                    					mouse_event((uint)(MouseEventFlags.RIGHTUP), 0, 0, 0, 0);
                    				}
                               		ApplicationTimer.Enabled = true;
                                	return;
								}
                                Point p;
                                p = Cursor.Position;
                                SetCursorPos(p.X + ((jStick.XPosition - 32767) / 1200), p.Y + ((jStick.YPosition - 32767) / 1200));
                                ApplicationTimer.Interval = 50;
								ApplicationTimer.Enabled = true;
								return;
							}
							
							catch
							{
								ApplicationTimer.Enabled = true;
								return;
							}
						}
						
						if (SettingsClass.JoystickOption == 0)
						{
                        	try
                        	{
                                int j = ButtonPressed();
                                if (j > 0)
                                {
                                    ClickButton(CurrentButton);
                                    ApplicationTimer.Enabled = true;
                                    return;
                            	}
                            	
				    			HighlightButton(jStick.XPosition, jStick.YPosition);
 							}
                        	
                        	catch
                        	{
                            	ApplicationTimer.Enabled = true;

                            	return;
                        	}

							break;
						}
						
						switch (SettingsClass.JoystickOptionGrid) // cursor
						{
							case 0:		
							
                        		try
                        		{
                                	int j = ButtonPressed();
                                	if (j > 0)
                                	{
                                    	ClickButton(CurrentButton);
                                    	ApplicationTimer.Enabled = true;
                                    	return;
                            		}
                            	
                            		if ((jStick.XPosition > 50000) && (jStick.YPosition > 25000) && (jStick.YPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						MoveRight();
				    					}
                            			CurrentPosition = 9000;
                            		}

                            		else if ((jStick.XPosition < 12500) && (jStick.YPosition > 25000) && (jStick.YPosition < 40000))
                            		{
				    					if (CurrentPosition == -1)
                            			{
				    						MoveLeft();
				    					}
                            			CurrentPosition = 27000;
                            		}

                            		else if ((jStick.YPosition > 50000) && (jStick.XPosition > 25000) && (jStick.XPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						MoveDown();
				    					}
                            			CurrentPosition = 18000;
                            		}

                            		else if ((jStick.YPosition < 12500) && (jStick.XPosition > 25000) && (jStick.XPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						MoveUp();
				    					}
                            			CurrentPosition = 0;
                            		}

                            		else
                            		{
                            			CurrentPosition = -1;
                            		}
                            		
                            		
                            		switch (jStick.POVAngle)
                            		{
                            			case - 1:
                            			case 65535:
                            				CurrentPOV = -1;
                            				break;
                            				
                            			case 0:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 0;
	                            				MoveUp();
  		         							}
    		                                break;
                            				
                            			case 9000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 9000;
	                            				MoveRight();
  		         							}
    		                                break;
                            				
                            			case 18000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 18000;
	                            				MoveDown();
  		         							}
    		                                break;
                            				
                            			case 27000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 27000;
	                            				MoveLeft();
  		         							}
    		                                break;
                            		}
                        		
                        		}
                        		
                        		catch
                        		{
                            		ApplicationTimer.Enabled = true;

                            		return;
                        		}

								break;
								
							case 1:
							case 2:

                        		if (SettingsClass.JoystickOptionGrid != 1) // not centre selection
                        		{
                                	int j = ButtonPressed();
                                
									if (j > 0)
                                	{
										CurrentPOV = -1;
                                    	PressKey( 5 );
                                    	ApplicationTimer.Enabled = true;
                                    	return;
                            		}
								}
                            	
                        		try
                        		{
                            		if ((jStick.XPosition > 50000) && (jStick.YPosition > 25000) && (jStick.YPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 6 /* E */);
				    					}
                            			CurrentPosition = 1;
                            		}

                            		else if ((jStick.XPosition < 12500) && (jStick.YPosition > 25000) && (jStick.YPosition < 40000))
                            		{
				    					if (CurrentPosition == -1)
                            			{
				    						PressKey( 4 /* W */);
				    					}
                            			CurrentPosition = 2;
                            		}

                            		else if ((jStick.YPosition > 50000) && (jStick.XPosition > 25000) && (jStick.XPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 8 /* S */);
				    					}
                            			CurrentPosition = 3;
                            		}

                            		else if ((jStick.YPosition < 12500) && (jStick.XPosition > 25000) && (jStick.XPosition < 40000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 2 /* N */);
				    					}
                            			CurrentPosition = 4;
                            		}

                            		else if ((jStick.XPosition > 50000) && (jStick.YPosition > 50000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 9 /* SE */);
				    					}
                            			CurrentPosition = 5;
                            		}

                            		else if ((jStick.XPosition < 12500) && (jStick.YPosition > 50000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 7 /* SW */);
				    					}
                            			CurrentPosition = 6;
                            		}

                             		else if ((jStick.YPosition < 12500) && (jStick.XPosition > 50000))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 3 /* NE */);
				    					}
                            			CurrentPosition = 7;
                            		}

                             		else if ((jStick.YPosition < 12500) && (jStick.XPosition < 12500))
                            		{
                            			if (CurrentPosition == -1)
                            			{
				    						PressKey( 1 /* NW */);
				    					}
                            			CurrentPosition = 8;
                            		}


                            		else
                            		{
                            			CurrentPosition = -1;
                            		}

                            		switch (jStick.POVAngle)
                            		{
                            			case - 1:
                            			case 65535:
                            				CurrentPOV = -1;
                            				break;
                            				
                            			case 0:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 0;
	                            				PressKey(2 /* N */);
  		         							}
    		                                break;
                            				
                            			case 4500:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 4500;
											
	                            				PressKey(3 /* NE */);
  		         							}
    		                                break;
                            				
                            			case 9000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 9000;
  	                            				PressKey(6 /* E */);
  		         							}
    		                                break;
                            				
                            			case 13500:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 13500;
  	                            				PressKey(9 /* SE */);
  		         							}
    		                                break;
                            				
                            			case 18000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 18000;
	                            				PressKey(8 /* S */);
  		         							}
    		                                break;
                            				
                            			case 22500:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 22500;
	                            				PressKey(7 /* SW */);
  		         							}
    		                                break;
                            				
                            			case 27000:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 27000;
	                            				PressKey(4 /* W */);
  		         							}
    		                                break;
                            				
                            			case 31500:
                            				if (CurrentPOV == -1)
                            				{
                            					CurrentPOV = 31500;
	                            				PressKey(1 /* NW */);
  		                                	}
                             				break;
                            		}
                        		}
                        		
                        		catch
                        		{
                            		ApplicationTimer.Enabled = true;
                            		return;
                        		}

								break;
							}

							break;
							
                	case 0:
							break;
				}

			}
			
			catch
			{
				ApplicationTimer.Enabled = true;
			}

			ApplicationTimer.Enabled = true;
		}
		
        private void OpenKeyboard()
        {
			try
			{
	            if (OpenFileDialog.ShowDialog() == DialogResult.OK)
	            {
	                PreviousFileName = fileName;
	                fileName = OpenFileDialog.FileName;
	            }
	
	            else
	            {
	                return;
	            }
	
	            this.Cursor = Cursors.WaitCursor;
	            
	            OpenGridFile();
	            
	            btn_Click(btn[0], null);
	         }
	         
	         catch
	         {
	         }
        }

        public Color InvertColor(Color ColorToInvert)
        {
            return Color.FromArgb((byte)~ColorToInvert.R, (byte)~ColorToInvert.G, (byte)~ColorToInvert.B);
        }

        private void OpenGridFile()
        {
            string sValue;
            int iValue;
            ColorConverter converter = new ColorConverter();
            
			try
			{
                LastScanType = -1;
                LastScan = -1;
                ClearHighlight();

                ScanRow = -1;
                ScanColumn = -1;

				XSize = 0;
				YSize = 0;
				
				Predict1 = Predict2 = Predict3 = Predict4 = Predict5 = -1;
				Predicting = false;
            	fileNameNoExtension = fileName.Substring(0, fileName.Length - 4);
		
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);

                XmlNode node;

                sValue = doc.DocumentElement.SelectSingleNode("Rows").InnerText;
                Rows = Int32.Parse(sValue);

                sValue = doc.DocumentElement.SelectSingleNode("Columns").InnerText;
                Columns = Int32.Parse(sValue);

                sValue = doc.DocumentElement.SelectSingleNode("SquareButtons").InnerText;
                SquareButtons = Boolean.Parse(sValue);

                sValue = doc.DocumentElement.SelectSingleNode("SmallButtons").InnerText;
                SmallButtons = Boolean.Parse(sValue);

                try
                {
	                WideButtons = false;
                    sValue = doc.DocumentElement.SelectSingleNode("WideButtons").InnerText;
                    WideButtons = Boolean.Parse(sValue);
                }
                
                catch
                {
                }

                try
                {
                    sValue = doc.DocumentElement.SelectSingleNode("UserDefinedKeys").InnerText;
                    UserDefinedKeys = Boolean.Parse(sValue);

                    sValue = doc.DocumentElement.SelectSingleNode("ButtonWidth").InnerText;
                    ButtonWidth = Int32.Parse(sValue);

                    sValue = doc.DocumentElement.SelectSingleNode("ButtonHeight").InnerText;
                    ButtonHeight = Int32.Parse(sValue);
                }
                
                catch
                {
                	UserDefinedKeys = false;
                	ButtonWidth = ButtonHeight = 40;
                }
                
                sValue = doc.DocumentElement.SelectSingleNode("RowGapPosition").InnerText;
                RowGapPosition = Int32.Parse(sValue);

                sValue = doc.DocumentElement.SelectSingleNode("ColumnGapPosition").InnerText;
                ColumnGapPosition = Int32.Parse(sValue);

                try
                {
                    sValue = doc.DocumentElement.SelectSingleNode("KeySpacing").InnerText;
                    GapSize = Int32.Parse(sValue);
                }
                
                catch
                {
                	GapSize = 0;
                }

                try
                {
                    sValue = doc.DocumentElement.SelectSingleNode("BackGroundColour").InnerText;
            		this.BackColor = pnlKeyboard.BackColor = (Color)(converter.ConvertFromString(sValue));

            		sValue = fileNameNoExtension + ".bak";
                	pnlKeyboard.BackgroundImage = Image.FromFile(sValue);
                }
                
                catch
                {
                }

                // Get buttons
                for (int i = 0; i < Rows; i++)
                {
                    for (int j = 0; j < Columns; j++)
                    {
                        iValue = j + (20 * i);
                        // Get index of button
                        node = doc.DocumentElement.SelectSingleNode("Button[Index=\"" + iValue.ToString() + "\"]");

                        sValue = node.SelectSingleNode("DoubleWidth").InnerText;
                        btn[iValue].DoubleWidth = Boolean.Parse(sValue);

						try
						{
	                        sValue = node.SelectSingleNode("UserEditable").InnerText;
	                        btn[iValue].UserEditable = Boolean.Parse(sValue);
	                    }
	                    
	                    catch
	                    {
	                   	}

						try
						{
	                        sValue = node.SelectSingleNode("Modifiers").InnerText;
	                        btn[iValue].Modifiers = Int32.Parse(sValue);
	                    }
	                    
	                    catch
	                    {
	                    }

                        sValue = node.SelectSingleNode("BackColor").InnerText;
                        btn[iValue].BackColor = (Color)(converter.ConvertFromString(sValue));

						try
						{
	                        sValue = fileNameNoExtension + "b." + iValue.ToString();
	                        btn[iValue].BackgroundImage = Image.FromFile(sValue);
	                    }
	                    
	                    catch
	                    {
	                    	btn[iValue].BackgroundImage = null;
	                    }

                        sValue = node.SelectSingleNode("BackgroundImageLayout").InnerText;

                        switch (sValue)
                        {
                            case "Center":
                                btn[iValue].BackgroundImageLayout = ImageLayout.Center;
                                break;

                            case "None":
                                btn[iValue].BackgroundImageLayout = ImageLayout.None;
                                break;

                            case "Stretch":
                                btn[iValue].BackgroundImageLayout = ImageLayout.Stretch;
                                break;

                            case "Tile":
                                btn[iValue].BackgroundImageLayout = ImageLayout.Tile;
                                break;

                            case "Zoom":
                                btn[iValue].BackgroundImageLayout = ImageLayout.Zoom;
                                break;

                            default:
                                btn[iValue].BackgroundImageLayout = ImageLayout.None;
                                break;
                        }

                        sValue = node.SelectSingleNode("DoubleHeight").InnerText;
                        btn[iValue].DoubleHeight = Boolean.Parse(sValue);

                        sValue = node.SelectSingleNode("DoubleWidth").InnerText;
                        btn[iValue].DoubleWidth = Boolean.Parse(sValue);

						float FontSize; // hold Font Size here

                        sValue = node.SelectSingleNode("FontSize").InnerText;
                        FontSize = float.Parse(sValue, CultureInfo.InvariantCulture.NumberFormat);

                        sValue = node.SelectSingleNode("FontUnit").InnerText;
						
                        GraphicsUnit FontUnit;

                        switch (sValue)
                        {
                            case "Display":
                                FontUnit = GraphicsUnit.Display;
                                break;
                            case "World":
                                FontUnit = GraphicsUnit.World;
                                break;
                            case "Pixel":
                                FontUnit = GraphicsUnit.Pixel;
                                break;
                            case "Point":
                                FontUnit = GraphicsUnit.Point;
                                break;
                            case "Inch":
                                FontUnit = GraphicsUnit.Inch;
                                break;
                            case "Document":
                                FontUnit = GraphicsUnit.Document;
                                break;
                            case "Millimeter":
                                FontUnit = GraphicsUnit.Millimeter;
                                break;
                            default:
                                FontUnit = GraphicsUnit.Pixel;
                                break;
                        }


                        sValue = node.SelectSingleNode("FontStyle").InnerText;

                        string fontStyleName = sValue;

                        sValue = node.SelectSingleNode("FontGdiCharSet").InnerText;
                        Byte FontCharacterSet = Byte.Parse(sValue);

                        sValue = node.SelectSingleNode("FontGdiVerticalFont").InnerText;
                        Boolean FontVertical = Boolean.Parse(sValue);

                        sValue = node.SelectSingleNode("FontName").InnerText;

                        if (fontStyleName == "Bold, Italic")
                        {
                            btn[iValue].Font = new Font(sValue, FontSize, FontStyle.Bold | FontStyle.Italic, FontUnit, FontCharacterSet, FontVertical);
                        }
                        else if (fontStyleName == "Bold")
                        {
                            btn[iValue].Font = new Font(sValue, FontSize, FontStyle.Bold, FontUnit, FontCharacterSet, FontVertical);
                        }
                        else if (fontStyleName == "Italic")
                        {
                            btn[iValue].Font = new Font(sValue, FontSize, FontStyle.Italic, FontUnit, FontCharacterSet, FontVertical);
                        }
                        else
                        {
                            btn[iValue].Font = new Font(sValue, FontSize, FontStyle.Regular, FontUnit, FontCharacterSet, FontVertical);
                        }

                        sValue = node.SelectSingleNode("ForeColor").InnerText;
                        btn[iValue].ForeColor = (Color)(converter.ConvertFromString(sValue));

                        sValue = node.SelectSingleNode("GlowColor").InnerText;
                        btn[iValue].GlowColor = (Color)(converter.ConvertFromString(sValue));

						try
						{
	                        sValue = fileNameNoExtension + "." + iValue.ToString();
	                        btn[iValue].Image = Image.FromFile(sValue);
	                    }
	                    
	                    catch
	                    {
	                    	btn[iValue].Image = null;
	                    }

                        sValue = node.SelectSingleNode("ImageAlign").InnerText;
                        switch (sValue)
                        {
                            case "BottomCenter":
                                btn[iValue].ImageAlign = ContentAlignment.BottomCenter;
                                break;

                            case "BottomLeft":
                                btn[iValue].ImageAlign = ContentAlignment.BottomLeft;
                                break;

                            case "BottomRight":
                                btn[iValue].ImageAlign = ContentAlignment.BottomRight;
                                break;

                            case "MiddleCenter":
                                btn[iValue].ImageAlign = ContentAlignment.MiddleCenter;
                                break;

                            case "MiddleLeft":
                                btn[iValue].ImageAlign = ContentAlignment.MiddleLeft;
                                break;

                            case "MiddleRight":
                                btn[iValue].ImageAlign = ContentAlignment.MiddleRight;
                                break;

                            case "TopCenter":
                                btn[iValue].ImageAlign = ContentAlignment.TopCenter;
                                break;

                            case "TopLeft":
                                btn[iValue].ImageAlign = ContentAlignment.TopLeft;
                                break;

                            case "TopRight":
                                btn[iValue].ImageAlign = ContentAlignment.TopRight;
                                break;

                            default:
                                btn[iValue].ImageAlign = ContentAlignment.MiddleCenter;
                                break;
                        }

                        sValue = node.SelectSingleNode("InnerBorderColor").InnerText;
                        btn[iValue].InnerBorderColor = (Color)(converter.ConvertFromString(sValue));

                        sValue = node.SelectSingleNode("RightToLeft").InnerText;
                        if (sValue.Equals("No"))
                        {
                            btn[iValue].RightToLeft = RightToLeft.No;
                        }
                        else
                        {
                            btn[iValue].RightToLeft = RightToLeft.Yes;
                        }

                        sValue = node.SelectSingleNode("ShineColor").InnerText;
                        btn[iValue].ShineColor = (Color)(converter.ConvertFromString(sValue));

                        sValue = node.SelectSingleNode("Text").InnerText;
                        OriginalText[iValue] = btn[iValue].Text = sValue;

                        sValue = node.SelectSingleNode("TextAlign").InnerText;
                        
                        switch (sValue)
                        {
                            case "BottomCenter":
                                btn[iValue].TextAlign = ContentAlignment.BottomCenter;
                                break;

                            case "BottomLeft":
                                btn[iValue].TextAlign = ContentAlignment.BottomLeft;
                                break;

                            case "BottomRight":
                                btn[iValue].TextAlign = ContentAlignment.BottomRight;
                                break;

                            case "MiddleCenter":
                                btn[iValue].TextAlign = ContentAlignment.MiddleCenter;
                                break;

                            case "MiddleLeft":
                                btn[iValue].TextAlign = ContentAlignment.MiddleLeft;
                                break;

                            case "MiddleRight":
                                btn[iValue].TextAlign = ContentAlignment.MiddleRight;
                                break;

                            case "TopCenter":
                                btn[iValue].TextAlign = ContentAlignment.TopCenter;
                                break;

                            case "TopLeft":
                                btn[iValue].TextAlign = ContentAlignment.TopLeft;
                                break;

                            case "TopRight":
                                btn[iValue].TextAlign = ContentAlignment.TopRight;
                                break;

                            default:
                                btn[iValue].TextAlign = ContentAlignment.MiddleCenter;
                                break;
                        }

                        sValue = node.SelectSingleNode("TextImageRelation").InnerText;
                        switch (sValue)
                        {
                            case "ImageAboveText":
                                btn[iValue].TextImageRelation = TextImageRelation.ImageAboveText;
                                break;

                            case "ImageBeforeText":
                                btn[iValue].TextImageRelation = TextImageRelation.ImageBeforeText;
                                break;

                            case "Overlay":
                                btn[iValue].TextImageRelation = TextImageRelation.Overlay;
                                break;

                            case "TextAboveImage":
                                btn[iValue].TextImageRelation = TextImageRelation.TextAboveImage;
                                break;

                            case "TextBeforeImage":
                                btn[iValue].TextImageRelation = TextImageRelation.TextBeforeImage;
                                break;

                            default:
                                btn[iValue].TextImageRelation = TextImageRelation.Overlay;
                                break;
                        }

                        sValue = node.SelectSingleNode("TextToInsert").InnerText;
                        if (sValue == @"~")
                        {
                            sValue = @"{ENTER}";
                        }

                        sValue = ConvertForSendKeys(sValue);

                        OriginalInsert[iValue] = btn[iValue].TextToInsert = sValue;

                        sValue = node.SelectSingleNode("Actions").InnerText;
                        btn[iValue].Actions = sValue;
                        
                        try
                        {
                        	if (sValue.Contains("<Predict"))
                        	{
                        		Predicting = true;
                        	}
                        	
                        	if (Predicting)
                        	{
	                        	if (sValue.Contains("<Predict1"))
                        		{
                        			Predict1 = iValue;
                        		}

	                        	if (sValue.Contains("<Predict2"))
                        		{
                        			Predict2= iValue;
                        		}

	                        	if (sValue.Contains("<Predict3"))
                        		{
                        			Predict3 = iValue;
                        		}

	                        	if (sValue.Contains("<Predict4"))
                        		{
                        			Predict4 = iValue;
                        		}

	                        	if (sValue.Contains("<Predict5"))
                        		{
                        			Predict5 = iValue;
                        		}

                        	}
                        }
                        
                        catch
                        {
                        }

                        sValue = node.SelectSingleNode("HoverSpeech").InnerText;
                        btn[iValue].HoverSpeech = sValue;
                        
                        try
                        {
	                        sValue = node.SelectSingleNode("ImageSize").InnerText;
	                        btn[iValue].ImageSize = Int32.Parse(sValue);
	                    }
	                    
	                    catch
	                    {
	                    	
	                    }

                        try
                        {
	                        sValue = node.SelectSingleNode("SetSize").InnerText;
	                        SetSize = Boolean.Parse(sValue);
	                    }

                        catch
                        {
                        	SetSize = false;
                        }
                    }
                }

				try
				{
                    sValue = doc.DocumentElement.SelectSingleNode("Opaque").InnerText;
                    Opaque = Boolean.Parse(sValue);
				}
				
				catch
				{
				}
				
				OpaqueAllKeys(Opaque);

				try
				{
					sValue = doc.DocumentElement.SelectSingleNode("KeyboardStyle").InnerText;
					KeyboardStyle = Int32.Parse(sValue);
				}
				
				catch
				{
					KeyboardStyle = 0;
				}

				if ((Screen.AllScreens.Length > 1) && (SettingsClass.KeyboardPosition == 2))
				{
                	RedoGrid();
                    WindowState = FormWindowState.Normal;
					Rectangle ra;
					
                	ra = Screen.AllScreens[1].WorkingArea;
                	Left = ra.Left;
                	Top = ra.Top;
                	

                	Application.DoEvents();

                    WindowState = FormWindowState.Maximized;
				}
				
				else if (SettingsClass.KeyboardPosition == 0)
				{
                    WindowState = FormWindowState.Normal;
					Rectangle ra;
					
                	ra = Screen.AllScreens[0].WorkingArea;
                	Left = ra.Left;
                	Top = ra.Top;
                	

                	Application.DoEvents();
                	
                	RedoGrid();
                    WindowState = FormWindowState.Maximized;

				}				
				
				else
				{
	                RedoGrid();
					XSize = this.Width;
					if (global::OSKA.Properties.Settings.Default.XScaling > 0)
					{
						this.Width = (int)(this.Width * global::OSKA.Properties.Settings.Default.XScaling);
					}
					YSize = this.Height;
					this.Height = (int)(this.Height * global::OSKA.Properties.Settings.Default.YScaling);
					
					// could be too tall for the current screen - move up
					
					if ((this.Top + this.Height) > ScreenRect.Bottom)
					{
						this.Top = ScreenRect.Bottom - this.Height;
					}
				}
                if (gotTCPstream)
                {
		               TCPSend("KEYBOARDLOADED:" + fileName + "," + Left + "," + Top + "," 
		                + Width.ToString() + "," + Height.ToString() + "," + Columns.ToString() + "," + Rows.ToString());
                }
            }

            catch
            {
                UpdateGrid = true;
            }

            
            try
            {
            	MapFileName = fileNameNoExtension + ".map";

                XmlDocument doc2 = new XmlDocument();
                doc2.XmlResolver = null;
                doc2.Load(MapFileName);

                try
                {
                	Map1 = doc2.DocumentElement.SelectSingleNode("Map1").InnerText;

                	Map1D = doc2.DocumentElement.SelectSingleNode("Map1D").InnerText;

                	Map2 = doc2.DocumentElement.SelectSingleNode("Map2").InnerText;

                	Map2D = doc2.DocumentElement.SelectSingleNode("Map2D").InnerText;

                	Map3 = doc2.DocumentElement.SelectSingleNode("Map3").InnerText;

                	Map3D = doc2.DocumentElement.SelectSingleNode("Map3D").InnerText;

                	Map4 = doc2.DocumentElement.SelectSingleNode("Map4").InnerText;

                	Map4D = doc2.DocumentElement.SelectSingleNode("Map4D").InnerText;

                	Map5 = doc2.DocumentElement.SelectSingleNode("Map5").InnerText;

                	Map5D = doc2.DocumentElement.SelectSingleNode("Map5D").InnerText;
                }
                
                catch 
                {
                	Map1 = Map2 = Map3 = Map4 = Map5 = "";
                	Map1D = Map2D = Map3D = Map4D = Map5D = "";
                }
                
                try
                {
                	Shift = doc2.DocumentElement.SelectSingleNode("Shift").InnerText;

                	ShiftD = doc2.DocumentElement.SelectSingleNode("ShiftD").InnerText;
                }
                
                catch
                {
                	Shift = ShiftD = "";
                }
            }
          
            catch
            {
                	Map1 = Map2 = Map3 = Map4 = Map5 = "";
                	Map1D = Map2D = Map3D = Map4D = Map5D = "";
                	ShiftD = Shift = "";
            }
            
			if (textBoxCommInput.Visible)
			{
                int style = GetWindowLong(Handle, GWL_EXSTYLE);
                SetWindowLong(Handle, GWL_EXSTYLE, (int)(style & ~WS_EX_NOACTIVATE));
            }
            
            else if (SettingsClass.CanTakeFocus == 0)
            {
                int style = GetWindowLong(Handle, GWL_EXSTYLE);
                SetWindowLong(Handle, GWL_EXSTYLE, (int)(style | WS_EX_NOACTIVATE));
            }
            
            else
            {
                int style = GetWindowLong(Handle, GWL_EXSTYLE);
                SetWindowLong(Handle, GWL_EXSTYLE, (int)(style & ~WS_EX_NOACTIVATE));
            }
        }


		void OpaqueAllKeys(bool b)
		{
			try
			{
	            for (int i = 0; i < Rows; i++)
    	        {
        	        for (int j = 0; j < Columns; j++)
            	    {
						btn[i * 20 + j].Opaque = b;
					}
				}
			}
			
			catch
			{
			}
		}
            
        public void OpenMRUFile(string fName)
        {
			try
			{
				fileName = fName;
            	OpenGridFile();
            }
            
            catch
            {
            }
        }
        
        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
			try
			{
	            if (OpenFileDialog.ShowDialog() == DialogResult.OK)
	            {
	                PreviousFileName = fileName;
	                fileName = OpenFileDialog.FileName;
	            }
	
	            else
	            {
	                return;
	            }
	
		           	this.Cursor = Cursors.WaitCursor;
		           	OpenGridFile();
           	}
           	
           	catch
           	{
           	}
        }

        private void speakToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
			try
			{
            	Speak(btn[CurrentButton].HoverSpeech);
            }

            catch
            {
            }
        }

        private void speakOnHoverToolStripMenuItem_Click(object sender, EventArgs e)
        {
            speakOnHoverToolStripMenuItem.Checked = !speakOnHoverToolStripMenuItem.Checked;
        }

        private void panelButtons_Paint(object sender, PaintEventArgs e)
        {
        }

        private void InsertText_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

		#region initialise jostick

		public bool InitDirectInput()
		{
			try
			{
             	int max = JoystickClass.GetDeviceCount();
				
				if (max < 16)
				{
					jStick = new JoystickClass(0);
					MaxX = jStick.MaximumX;
					MaxY = jStick.MaximumY;
				}
			}
			
			catch
			{
			}
			
			return (true);
		}

		#endregion
			
        private void uppercaseAllButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
			try
			{
            	for (int i = 0; i < Rows; i++)
            	{
                	for (int j = 0; j < Columns; j++)
                	{
                		
                    	if (!(btn[j + (20 * i)].TextToInsert.StartsWith(@"{")))
                    	{
                        	btn[j + (20 * i)].TextToInsert = btn[j + (20 * i)].TextToInsert.ToUpper();
                        	btn[j + (20 * i)].Text = btn[j + (20 * i)].Text.ToUpper();
                    	}
                	}
            	}
        	}
        	
        	catch
        	{
        	}
		}

        private void lowercaseAllButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
			try
			{
				for (int i = 0; i < Rows; i++)
            	{
                	for (int j = 0; j < Columns; j++)
                	{
                    	if (!(btn[j + (20 * i)].TextToInsert.StartsWith(@"{")))
                    	{
                        	btn[j + (20 * i)].TextToInsert = btn[j + (20 * i)].TextToInsert.ToLower();
                        	btn[j + (20 * i)].Text = btn[j + (20 * i)].Text.ToLower();
                    	}
                	}
            	}
            }
            
            catch
            {
            }
		}

        #region Input Setup

        private void SetHooks()
        {
			try
			{
	            actHook = new UserActivityHook(false, true);
	
	            // hang up events with handler
	            actHook.OnMouseActivity += new MouseEventHandler(MouseMoved);
	       
	            actHook.KeyDown += new KeyEventHandler(MyKeyDown);
	            actHook.KeyPress += new KeyPressEventHandler(MyKeyPress);
	            actHook.KeyUp += new KeyEventHandler(MyKeyUp);
	       }
	       
	       catch
	       {
	       }
        }

		#endregion
		
		public void ClearHighlight()
		{		
			try
			{
                switch (HighlightStyle)
                {

                    case 0: // border around key

                        switch (LastScanType)
                        {

                            case 1: //row

                                for (int i = (LastScan * 20); i <= ((LastScan * 20) + Columns); i++)
                                {
                                    if (btn[i].OuterBorderColor != Color.Transparent)
                                    {
                                        btn[i].OuterBorderColor = Color.Transparent;
                                    }
                                }
                                return;

                            case 3: // button

                                if (btn[LastScan].OuterBorderColor != Color.Transparent)
                                {
                                    btn[LastScan].OuterBorderColor = Color.Transparent;
                                }
                                return;

                            case 2: // column
                            default:

                                for (int i = 0; i < (Rows * 20); i++)
                                {
                                    if (btn[i].OuterBorderColor != Color.Transparent)
                                    {
                                        btn[i].OuterBorderColor = Color.Transparent;
                                    }
                                }

                                break;
                        }

                        break;
                        
                    case 1: // invert system

                        switch (LastScanType)
                        {
                            case 1: // row

                                for (int i = (LastScan * 20); i <= ((LastScan * 20) + Columns); i++)
                                {
                                    btn[i].Invert = true;
                                }
                                return;

                            case 3: // button

                                btn[LastScan].Invert = true;

                                return;

                            case 2: // column
                            default:

                                for (int i = 0; i < (Rows * 20); i++)
                                {
                                    btn[i].Invert = true;
                                }
                                break;
                        }

                        break;
                        
                    case 2: // highlight bar

                        HighlightBar.Visible = false;
                        break;
                }
            }
            
            catch
            {
            }
		}
		
        public void HighlightRow()
        {
            Point p = new Point();

			try
			{
                LastScan = ScanRow;
                LastScanType = 1;
					
                switch (HighlightStyle)
                {
                    case 0:

                        for (int i = 0; i < Columns; i++)
                        {
                            btn[(ScanRow * 20) + i].OuterBorderColor = SettingsClass.HighlightColour;
                        }

                        btn[ScanRow * 20].Refresh();

                        break;

                    case 1:
                        for (int i = 0; i < Columns; i++)
                        {
                            btn[(ScanRow * 20) + i].Invert = false;
                        }

                        btn[ScanRow * 20].Refresh();

                        break;


                    case 2:

                        p.X = 0;

                        if (ScanRow == 0)
                        {
                            p.Y = 0;
                        }
                        else
                        {
                            p.Y = btn[(ScanRow - 1) * 20].Bottom + 1;
                        }

                        HighlightBar.Location = p;
                        HighlightBar.Height = btn[ScanRow * 20].Height + (btn[20].Top - btn[0].Bottom) * 2 - 2;
                        HighlightBar.Width = (pnlKeyboard.Width - 1);
                        HighlightBar.Visible = true;
                        break;
                }
            }
            
            catch
            {
            }
        }

        public void HighlightColumn()
        {
            Point p = new Point();

			try
			{
                LastScan = ScanColumn;
                LastScanType = 2;

                switch (HighlightStyle)
                {
                    case 0:

                        for (int i = 0; i < Rows; i++)
                        {
                            btn[(i * 20) + ScanColumn].OuterBorderColor = SettingsClass.HighlightColour;
                        }

                        btn[ScanColumn].Refresh();

                        break;

                    case 1:

                        for (int i = 0; i < Rows; i++)
                        {
                            btn[(i * 20) + ScanColumn].Invert = false;
                        }

                        btn[ScanColumn].Refresh();

                        break;


                    case 2:

                        p.Y = 0;

                        if (ScanColumn == 0)
                        {
                            p.X = 0;
                        }
                        else
                        {
                            p.X = btn[ScanColumn - 1].Right;
                        }

                        HighlightBar.Location = p;
                        HighlightBar.Height = (pnlKeyboard.Height) - 1;
                        HighlightBar.Width = btn[ScanColumn].Width + ((btn[1].Left - btn[0].Right) * 2);
                        HighlightBar.Visible = true;
                        break;
                }
            }
            
            catch
            {
            }
        }

        public void HighlightKey()
        {
			try
			{
                LastScanType = 3;

			    if (ScanRow < 0)
			    {
			        ScanRow = 0;
			    }
			    
			    if (ScanColumn < 0)
			    {
			        ScanColumn = 0;
			    }

                LastScan = (ScanRow * 20) + ScanColumn;
                FindandHighlightButton(ScanRow * 20 + ScanColumn);
            }
            
            catch
            {
            }
        }

        public void NextScan(int direction)
        {
			try
			{
                if ((FirstPress == -1) && (Rows > 1) && (Columns > 1))
                {
                    if (SettingsClass.RowsThenColumns == 0)
                    {
                        if (direction > 0)
                        {
                            ScanRow++;
                            if (ScanRow >= Rows)
                            {
                                ScanRow = 0;
                            }
                        }
                        else
                        {
                            ScanRow--;
                            if (ScanRow < 0)
                            {
                                ScanRow = Rows - 1;
                            }
                        }

                        ClearHighlight();
                        HighlightRow();
                    }
                    else
                    {
                        if (direction > 0)
                        {
                            ScanColumn++;
                            if (ScanColumn >= Columns)
                            {
                                ScanColumn = 0;
                            }
                        }
                        else
                        {
                            ScanColumn--;
                            if (ScanColumn < 0)
                            {
                                ScanColumn = Columns - 1;
                            }
                        }

                        ClearHighlight();
                        HighlightColumn();
                    }
                }
                else if (SettingsClass.RowsThenColumns == 1)
                {
                        if (direction > 0)
                        {
                            ScanRow++;
                            if (ScanRow >= Rows)
                            {
                                ScanRow = 0;
                            }
                        }
                        else
                        {
                            ScanRow--;
                            if (ScanRow < 0)
                            {
                                ScanRow = Rows - 1;
                            }
                        }

                        ClearHighlight();
                        this.HighlightKey();
                }
                else
                {
                        if (direction > 0)
                        {
                            ScanColumn++;
                            if (ScanColumn >= Columns)
                            {
                                ScanColumn = 0;
                            }
                        }
                        else
                        {
                            ScanColumn--;
                            if (ScanColumn < 0)
                            {
                                ScanColumn = Columns - 1;
                            }
                        }

                        ClearHighlight();
                        this.HighlightKey();
                }
            }
            
            catch
            {
            }
        }

        public void ScanSelect()
        {
			try
			{
                if (FirstPress == -1)
                {
	                ClearHighlight();
	                FirstPress = 1;
	                this.HighlightKey();
                }
                else
                {
                    FirstPress = -1;
                    ClearHighlight();
                    ClickButton(ScanRow * 20 + ScanColumn);

					if (SettingsClass.RowsThenColumns == 1) // row first
					{
						if (SettingsClass.InputMethod == 5) // continuous scanning
						{
							ScanColumn--;
							ScanRow--;
						}
						else
						{
							ScanColumn = -1;
							ScanRow = 0;
						}
					}
					else
					{
						if (SettingsClass.InputMethod == 5) // continuous scanning
						{
							ScanColumn--;
							ScanRow--;
						}
						else
						{
							ScanRow = -1;
							ScanColumn = 0;
						}
					}

					// A key that paused scanning leaves it paused until the next switch press.
					if (amScanning)
					{
						Switch1();
					}
                }
            }
            
            catch
            {
            }
        }

		public void Switch1()
		{
			if (SettingsClass.ScanningOptionSwitches == 0)
			{
				ScanTimer.Enabled = false;
				amScanning = true;
				NextScan(1);
            	if (SettingsClass.InputMethod == 2)
            	{
					if (SettingsClass.RowsThenColumns == 0)
					{
	                    if (ScanRow == 0)
    	                {
        	                RowCount++;
            	            if ((SettingsClass.TimeOutScanning == 1) && (RowCount > 4))
                	        {
                    	        RowCount = 0;
                        	    ColumnCount = 0;
                        	    amScanning = false;
								ScanRow = -1; // reset scanning index's
								ScanColumn = -1;
								FirstPress = -1;
								ClearHighlight();
                        	    return;
                    	    }
						}
					
                 	   if (ScanColumn == 0)
                    	{
                        	ColumnCount++;
                        	if (ColumnCount > 2)
                        	{
                            	// Reset counter
                            	RowCount = 0;
                            	ColumnCount = 0;
								ScanRow = -1; // reset scanning index's
								ScanColumn = -1;
								FirstPress = -1;
                            	NextScan(1);
                        	}
                    	}

                    	ScanTimer.Enabled = true;

                    	return;
                	}

                    if (ScanRow == 0)
                    {
                        RowCount++;
                        if ((SettingsClass.TimeOutScanning == 1) && (RowCount > 2))
                        {
                            RowCount = 0;
                            ColumnCount = 0;
							ScanRow = -1; // reset scanning index's
							ScanColumn = -1;
							FirstPress = -1;
                            NextScan(1);
                        }
                    }

                 	if (ScanColumn == 0)
                    {
                        ColumnCount++;
                        if (ColumnCount > 4)
                        {
                            // Reset counter
                            RowCount = 0;
                            ColumnCount = 0;
                            amScanning = false;
							ScanRow = -1; // reset scanning index's
							ScanColumn = -1;
							FirstPress = -1;
							ClearHighlight();
                            return;
                        }
                    }

                    ScanTimer.Enabled = true;
                    return;
            	}
            }
            
            else
            {
				amScanning = true;
				NextScan(+1);
            }
        }

        public void Switch2()
        {
            if ((SettingsClass.InputMethod == 2) && (SettingsClass.ScanningOptionSwitches == 0) && !amScanning)
            {
                Switch1();
                return;
            }
            
            ScanSelect();
        }

        public void MouseMoved(object sender, MouseEventArgs e)
        {
			try
			{
                NudgeTimer.Enabled = false;

                if (SettingsClass.InputMethod == 2)
                {
                    if (SettingsClass.ScanningOption == 0)
                    {
                        if (e.Button == MouseButtons.Left && e.Clicks == 0)
                        {
							Switch2();
                        }
                        if (e.Button == MouseButtons.Right && e.Clicks == 0)
                        {
								Switch1();
                        }
                    }
                }
   
                if (SettingsClass.InputMethod == 5) // mouse wheel
                {
                    if (e.Button == MouseButtons.Middle && e.Clicks == 0)
                    {
                    	if ( SettingsClass.MouseGridType == 3)
                    	{
                    		ClickButton(CurrentButton);
                    		return;
                    	}
                    	
                    	ScanSelect();
                    }

                    if (e.Delta != 0)
                    {
                    	int direction;
                    	
						if (SettingsClass.MouseGridType == 3)
						{
							direction = e.Delta;
							
							if ((direction & 0x01) > 0)
							{
								MoveUp();
							}
							
							if ((direction & 0x02) > 0)
							{
								MoveDown();
							}

							if ((direction & 0x04) > 0)
							{
								MoveLeft();
							}

							if ((direction & 0x08) > 0)
							{
								MoveRight();
							}
							
							return;
						}

						direction = e.Delta;

                        if (direction > 0)
                        {
                            NextScan(-1);
                        }
                        else
                        {
                            NextScan(+1);
                        }
                    }
                }
            }
            
            catch
            {
            }
        }

        public void MyKeyDown(object sender, KeyEventArgs e)
        {

			try
			{
                NudgeTimer.Enabled = false;
                if ((SettingsClass.InputMethod == 2) && (SettingsClass.ScanningOption == 2))
                {
                    if ((e.KeyData == Keys.Space) || (e.KeyData == Keys.NumPad1) || (e.KeyData == Keys.D1))
                    {
	
                        Switch1();
                        e.SuppressKeyPress = true;

                    }
                    else if ((e.KeyData == Keys.Return) || (e.KeyData == Keys.NumPad2) || (e.KeyData == Keys.D2))
                    {
                        Switch2();
                        e.SuppressKeyPress = true;
                    }
                    return;
                }
                if ((SettingsClass.InputMethod == 3) && (SettingsClass.KeyboardOption == 0))
                {
                    switch ((int)e.KeyData)
                    {
                        case 13:
                            ClickButton(CurrentButton);
                            e.SuppressKeyPress = true;
                            break;
                        case 37:
                            MoveLeft();
                            e.SuppressKeyPress = true;
                            break;
                        case 38:
                            MoveUp();
                            e.SuppressKeyPress = true;
                            break;

                        case 39:
                            MoveRight();
                            e.SuppressKeyPress = true;
                            break;

                        case 40:
                            MoveDown();
                            e.SuppressKeyPress = true;
                            break;
                    }

                }
            }
            
            catch
            {
            }
        }

        public void MyKeyUp(object sender, KeyEventArgs e)
        {
			try
			{
                if ((SettingsClass.InputMethod == 3) && (SettingsClass.KeyboardOption == 0))
                {
                    switch ((int)e.KeyData)
                    {
                        case 13:
                            e.SuppressKeyPress = true;
                            break;

                        case 37:
                            e.SuppressKeyPress = true;
                            break;

                        case 38:
                           e.SuppressKeyPress = true;
                            break;

                        case 39:
                            e.SuppressKeyPress = true;
                            break;

                        case 40:
                            e.SuppressKeyPress = true;
                            break;
                    }
               }
            }
            
            catch
            {
            }
        }

        public void PressKey(int i)
        {
			try
			{
	            NudgeTimer.Enabled = false;
	      
	            switch (i)
	            {
	                case 0: // Reset borders
	                    FirstPress = -1;
	                    ClearHighlight();
	                    break;
	
	                case 1: // top left corner
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 0;
	                    btn[0].OuterBorderColor = btn[1].OuterBorderColor = btn[2].OuterBorderColor = btn[20].OuterBorderColor = btn[21].OuterBorderColor = btn[22].OuterBorderColor = btn[40].OuterBorderColor = btn[41].OuterBorderColor = btn[42].OuterBorderColor = Color.Red;
	                    break;
	                    
	                case 2: // top centre
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 1);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 3;
	                    btn[3].OuterBorderColor = btn[4].OuterBorderColor = btn[5].OuterBorderColor = btn[23].OuterBorderColor = btn[24].OuterBorderColor = btn[25].OuterBorderColor = btn[43].OuterBorderColor = btn[44].OuterBorderColor = btn[45].OuterBorderColor = Color.Red;
	                    break;

	                case 3:	// Top Right
 	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 2);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 6;
	                    btn[6].OuterBorderColor = btn[7].OuterBorderColor = btn[8].OuterBorderColor = btn[26].OuterBorderColor = btn[27].OuterBorderColor = btn[28].OuterBorderColor = btn[46].OuterBorderColor = btn[47].OuterBorderColor = btn[48].OuterBorderColor = Color.Red;
	                    break;
	                    
	                case 4:	// Middle left
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 20);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 60;
	                    btn[60].OuterBorderColor = btn[61].OuterBorderColor = btn[62].OuterBorderColor = btn[80].OuterBorderColor = btn[81].OuterBorderColor = btn[82].OuterBorderColor = btn[100].OuterBorderColor = btn[101].OuterBorderColor = btn[102].OuterBorderColor = Color.Red;
	                    break;
	
	
	
	                case 5: // Centre centre
	
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 21);
	                        ClearHighlight();
	                        return;
	                    }

	                    FirstPress = 63;
	                    btn[63].OuterBorderColor = btn[64].OuterBorderColor = btn[65].OuterBorderColor = btn[83].OuterBorderColor = btn[84].OuterBorderColor = btn[85].OuterBorderColor = btn[103].OuterBorderColor = btn[104].OuterBorderColor = btn[105].OuterBorderColor = Color.Red;
	                    break;
	
	                case 6:	// Middle right
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 22);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 66;
	                    btn[66].OuterBorderColor = btn[67].OuterBorderColor = btn[68].OuterBorderColor = btn[86].OuterBorderColor = btn[87].OuterBorderColor = btn[88].OuterBorderColor = btn[106].OuterBorderColor = btn[107].OuterBorderColor = btn[108].OuterBorderColor = Color.Red;
	                    break;
	
	                case 7:	// Lower left corner
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 40);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 120;
	                    btn[120].OuterBorderColor = btn[121].OuterBorderColor = btn[122].OuterBorderColor = btn[140].OuterBorderColor = btn[141].OuterBorderColor = btn[142].OuterBorderColor = btn[160].OuterBorderColor = btn[161].OuterBorderColor = btn[162].OuterBorderColor = Color.Red;
	                    break;
	                    
	                case 8: // bottom centre
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 41);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 123;
	                    btn[123].OuterBorderColor = btn[124].OuterBorderColor = btn[125].OuterBorderColor = btn[143].OuterBorderColor = btn[144].OuterBorderColor = btn[145].OuterBorderColor = btn[163].OuterBorderColor = btn[164].OuterBorderColor = btn[165].OuterBorderColor = Color.Red;
	                    break;
	                    
	                case 9:	// Lower right corner
	                    if (FirstPress >= 0)
	                    {
	                        ClickButton(FirstPress + 42);
	                        ClearHighlight();
	                        return;
	                    }
	
	                    FirstPress = 126;
	                    btn[126].OuterBorderColor = btn[127].OuterBorderColor = btn[128].OuterBorderColor = btn[146].OuterBorderColor = btn[147].OuterBorderColor = btn[148].OuterBorderColor = btn[166].OuterBorderColor = btn[167].OuterBorderColor = btn[168].OuterBorderColor = Color.Red;
	                    break;
	            }
	        }
	        
	        catch
	        {
	        }
        }

        public void MyKeyPress(object sender, KeyPressEventArgs e)
        {
			try
			{
                NudgeTimer.Enabled = false;

                Point p;

                if (SettingsClass.InputMethod == 3)
                {
                    switch (SettingsClass.KeyboardOption)
                    {
                        case 0:
                            break;

                        case 1:
                            break;

                        case 2:
                            switch (e.KeyChar)
                            {
                            	case '.':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                     					mouse_event((uint)(MouseEventFlags.RIGHTDOWN), 0, 0, 0, 0);
                                		mouse_event((uint)(MouseEventFlags.RIGHTUP), 0, 0, 0, 0);
                            			break;
                            		}

                                   	PressKey(0);
                                    break;
                            	case '0':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                     					mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
                                		mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);
                            			break;
                            		}

	                                    PressKey(0);
	                    
                                    break;


                                case '7':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X - 5;
                            			p.Y = p.Y - 5;
                            			Cursor.Position = p;
                            			break;
                            		}


                                    PressKey(1);
                                    break;


                                case '8':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.Y = p.Y - 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(2);
                                    break;


                                case '9':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X + 5;
                            			p.Y = p.Y - 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(3);
                                    break;


                                case '4':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X - 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(4);
                                    break;


                                case '5':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                     					mouse_event((uint)(MouseEventFlags.LEFTDOWN), 0, 0, 0, 0);
                                		mouse_event((uint)(MouseEventFlags.LEFTUP), 0, 0, 0, 0);

                            			break;
                            		}
                                    	PressKey(5);
                                    break;


                                case '6':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X + 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(6);
                                    break;


                                case '1':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X - 5;
                            			p.Y = p.Y + 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(7);
                                    break;


                                case '2':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.Y = p.Y + 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(8);
                                    break;


                                case '3':
                            		e.Handled = true;

                            		if (MouseToScreen)
                            		{
                            			p = Cursor.Position;
                            			p.X = p.X + 5;
                            			p.Y = p.Y + 5;
                            			Cursor.Position = p;
                            			break;
                            		}

 
                                    PressKey(9);
                                    break;
                            }
                            break;
                    }
                }
            }
            
            catch
            {
            }
        }

        #endregion

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
         
			try
			{
                TouchpadProcess.CloseMainWindow();
            }
            
            catch
            {
            }

			try
			{
                SynapticsTouchpadProcess.CloseMainWindow();
            }
            
            catch
            {
            }
        }


		#region NUdge
		
        private void NudgeTimer_Tick(object sender, EventArgs e)
        {
            NudgeTimer.Enabled = false;
            ClickButton(ButtonToNudge);
        }

		#endregion
		
		#region Edit Key

        private void editkeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ed = new frmEdit();
            ed.ShowDialog();
        }

        private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
        {
			try
			{
                if (btn[HoverMouse].UserEditable)
                {
                    editkeyToolStripMenuItem.Visible = true;
                }
                else
                {
                    editkeyToolStripMenuItem.Visible = false;
                }
           }
           
           catch
           {
           }
        }

		#endregion

        private void txtActions_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void pnlKeyboard_MouseEnter(object sender, EventArgs e)
        {
        }

		#region Scan Settings

        private void ScanTimer_Tick(object sender, EventArgs e)
        {
            ScanTimer.Enabled = false;

            Switch1();
        }

		#endregion
		
        private void MainForm_Resize(object sender, EventArgs e)
        {
        	try
        	{
	        	if ((XSize > 0) && (YSize > 0))
	        	{
            		global::OSKA.Properties.Settings.Default.XScaling = (double)this.Width / XSize;
					global::OSKA.Properties.Settings.Default.YScaling = (double)this.Height / YSize;
				}
			}
			
			catch
			{
			}
        }

	private void MainForm_Load(object sender, EventArgs e)
	{

		try
		{
			if (SettingsClass.CaptureMouse == 1)
			{
				MouseCaptured = true;
			}

			int style;
			
			if (SettingsClass.CanTakeFocus == 0)
			{
                style = GetWindowLong(Handle, GWL_EXSTYLE);
                SetWindowLong(Handle, GWL_EXSTYLE, (int)(style | WS_EX_NOACTIVATE));
            }

			if (SettingsClass.ShowRightClick == 0)
			{
				loadToolStripMenuItem.Visible = false;
				settingsToolStripMenuItem.Visible = false;
				speakToolStripMenuItem.Visible = false;
			}

            	switch (SettingsClass.InputMethod)
            	{

                	case 0: // Mouse mode
                    
                    if (SettingsClass.MouseOption == 1) // Mouse over mode
                    {
                        for (int i = 0; i < BUTTON_COUNT; i++)
                        {
                            tmrHover.Interval = SettingsClass.HoverTime * 300;

                            btn[i].MouseEnter += new System.EventHandler(this.btn_MouseEnter);
                            btn[i].MouseLeave += new System.EventHandler(this.btn_MouseLeave);
                        }
                    }

                    break;

                	case 1: // Touchpad

                    InitialiseTouchpad();
					
						if (SettingsClass.TouchPadOption == 1)
						{
							ThreeByThreeGrid = true;
						}
						

                    break;

                	case 2: // Joystick/mouse/keyboard

                    if ((SettingsClass.ScanningOption == 3) || (SettingsClass.ScanningOption == 0) || (SettingsClass.ScanningOption == 2))
                    {
                        SetHooks();
                    }

                    if (SettingsClass.ScanningOption == 1) // joystick
                    {
                        if (InitDirectInput())
                        {
                            ApplicationTimer.Interval = 50;
                        }
                    }

                    if ((SettingsClass.ScanningOption == 5) || (SettingsClass.ScanningOption == 4)) // external touch pad
                    {
                    	InitialiseTouchpad();
                    }

                    if (SettingsClass.ScanningOptionSwitches == 0)
                    {
                        ScanTimer.Interval = SettingsClass.ScanningOptionSpeed * 250;
                        ScanTimer.Enabled = true;
                    }

                    break;

                	case 3: // Keyboard

						switch (SettingsClass.KeyboardOption)
						{
							case 2:
							ThreeByThreeGrid = true;
							break;
							
							case 0:
							break;
							
							case 1:
							break;
						
						}
						
                    SetHooks();

                    break;

                	case 4: // Joystick

                    if (InitDirectInput())
                    {
                        ApplicationTimer.Interval = 50;
                    }
						
					if (SettingsClass.JoystickOptionGrid > 0)
					{
						ThreeByThreeGrid = true;
					}

                    break;

                	case 5: // Mouse Wheel
						SetHooks();
						break;
            }
			
		}
		
		catch
		{
		}
	}
	
	private void timerCirque_Tick(object sender, EventArgs e)
{
	long xPosition=0;
    long yPosition=0;
    long zPosition=0;
    int Sensitivity = 1;


    try
    {
	    GetData(ref xPosition,ref yPosition,ref zPosition);
	    Sensitivity = (11 - SettingsClass.TouchPadSensitivity) * 5;
    }
    
    catch
    {
    }

    if ( ( !TouchClass.Touching ) && ( zPosition > Threshold ) ) // pen down
    {
		try
		{
        	firstX = xPosition;
        	firstY = yPosition;
            TouchCount = 0;

			if (SettingsClass.InputMethod == 2) // external touchpad input using keybd
			{
				if (SettingsClass.ScanningOption == 5) // touch pad
				{
					TouchClass.KillMouseInput = TouchClass.Touching;
	
					if (SettingsClass.ScanningOptionSwitches == 1) // 1 switch
					{
						if (xPosition > xMid) // right
						{
	                        Switch1();
	                    }
	                    else
	                    {
		                    Switch2();
	                    }
	                }
                    else // two switches - left right
                    {
						Switch2();
                    }
                }
            }
            
			if (SettingsClass.InputMethod == 1) // touchpad input
			{
				switch (SettingsClass.TouchPadOption)
				{
					case 0:
		        			firstX = xPosition;
        					firstY = yPosition;
					break;
					
						case 1:
							break;
							
						case 2:
		        			firstX = xPosition;
        					firstY = yPosition;
						break;

					}
				}
			}
			
			catch
			{
			}
        }

        else if ((TouchClass.Touching ) && ( zPosition <= Threshold )) // pen lifted
        {
         	TouchClass.KillMouseInput = true;

					if (Dragging)
					{
						Dragging = false;
	                    mouse_event((uint)(MouseEventFlags.LEFTUP),
	                                   0,
	                                   0,
	                                   0,
	                                   0);
					}

			if (SettingsClass.InputMethod == 1) // touchpad input
			{

				switch (SettingsClass.TouchPadOption)
				{
					case 0:
                    	ClickButton(CurrentButton);
						break;
						

			        case 1:
						break;
			        	
					case 2:
					
					if (TouchCount < 5)
					{
						if ((xPosition < 400) && (yPosition < 400)) // top left
						{
							Dragging = true;
	                        mouse_event((uint)(MouseEventFlags.LEFTDOWN),
	                                   0,
	                                   0,
	                                   0,  0);
						}

						else if ((xPosition > 1700) && (yPosition < 400)) // top right
						{						
	                        mouse_event((uint)(MouseEventFlags.RIGHTDOWN),
	                                   0,
	                                   0,
	                                   0,  0);
	                        mouse_event((uint)(MouseEventFlags.RIGHTUP),
	                                   0,
	                                   0,
	                                   0,  0);
						}
						else
						{						
	                        mouse_event((uint)(MouseEventFlags.LEFTDOWN),
	                                   0,
	                                   0,
	                                   0,  0);
	                        mouse_event((uint)(MouseEventFlags.LEFTUP),
	                                   0,
	                                   0,
	                                   0,  0);
	                    }
	                }
	                break;
                
                }
            }
        }

		try
		{
		        if (zPosition < Threshold)
		        {
		        	TouchCount = 0;
		        }

				if (SettingsClass.InputMethod == 1)
				{
					if (zPosition > Threshold)
					{
						TouchCount++;
						
						switch (SettingsClass.TouchPadOption)
						{
							case 0:
					            xPos = (int)xPosition;
					
					            if (xPos < 0)
					            {
					                xPos = 0;
					            }
					            xPos = (int) ((65535.0 * (xPos)) / 1780);
					
					            yPos = (int)yPosition - 120;
					
					            if (yPos < 0)
					            {
					                yPos = 0;
					            }
					            yPos = (int) ((65535.0 * (yPos)) / 1280);
					
            					HighlightButton(xPos, yPos);
								break;

							case 2:
								if (TouchCount > 3) // 30 starts slow -50 ends up too fast for traditional trackpads
								{
									long x, y;
									x = firstX;
									y = firstY;

	                	   			xPos = (int) (xPosition - x) / (Sensitivity);
									xPos = (int)Math.Pow(1.3, Math.Abs(xPos)) * Math.Sign(xPos);
									xPos = Math.Max(-50, Math.Min(xPos, 50));
	
	                    			yPos = (int) (yPosition - y) / (Sensitivity);
									yPos = (int)Math.Pow(1.2, Math.Abs(yPos)) * Math.Sign(yPos);
									yPos = Math.Max(-50, Math.Min(yPos, 50));
								

	                    			mouse_event((uint)(MouseEventFlags.MOVE),
	                                	        (uint)xPos,
	                                    	    (uint)yPos,
	                                    	    0,
	                                    	    0); 
	                    		}
                                    	    	
	                    		break;
	                    }
	                }
                 }
         }

         catch
         {
         }
         
         TouchClass.Touching = ( zPosition > Threshold );
    }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           Byte[] data = new Byte[1024];
            int bytes = 0;
            string datastring;

			try
			{
             	client = new TcpClient(clientHost, clientPort);
                stream = client.GetStream();
                
                gotTCPstream = true;

				Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
				
                while (!e.Cancel)
                {
                	try
                	{
                        bytes = stream.Read(data, 0, data.Length);

                        if (bytes == 0) // the server has closed the connection
                        {
                        	break;
                        }

                        datastring = Encoding.ASCII.GetString(data, 0, bytes);

                        datastring = datastring.Substring(1, datastring.Length - 2);

                        if (datastring.Length > 0)
                        {
                        	lock (TCPlist)
                        	{
                        		TCPlist.Add(datastring.ToLower());
                        	}
                        }
	                }
	                
	                catch (IOException) // the connection has been reset
	                {
	                	break;
	                }

	                catch
	                {
	                }
                    
                }                    

                client.Close();
           }

		  catch
		  {
		  }
        }

        private void backgroundWorkerVEP_DoWork(object sender, DoWorkEventArgs e)
        {

        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
			try
			{
            	if (Predicting)
            	{
					p.SavePredictionFile();
				}
			}
			
			catch
			{
			}
        }

        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
			float FontSize;
			
			try
			{
            	if (textBoxCommInput.Visible)
            	{
					using (Graphics g = CreateGraphics())
					{
						// why 48? don't really know - seems to work
						FontSize = ((textBoxCommInput.Height * 48) / g.DpiY);
                		textBoxCommInput.Font = new Font(textBoxCommInput.Font.Name, FontSize);
                    }
                     
				}
			}
			
			catch
			{
			}
        }

        private void timerVEP_Tick(object sender, EventArgs e)
        {
			try
			{
				count ++;

				if (count > 20000)
				{
					count = 0;
				}
				
				if (count % VEP[0] == 0)
				{
					VEP0.Visible = !VEP0.Visible;
				}
				
				if (count % VEP[1] == 0)
				{
					VEP1.Visible = !VEP1.Visible;
				}

				if (count % VEP[2] == 0)
				{
					VEP2.Visible = !VEP2.Visible;
				}

				if (count % VEP[3] == 0)
				{
					VEP3.Visible = !VEP3.Visible;
				}
				
			}
				
			catch
			{
			}
        }

        private void timerCrossHairs_Tick(object sender, EventArgs e)
        {
        	try
        	{
				Point p = Cursor.Position;
				
				CrossV.Left = p.X - 2;
				CrossH.Top = p.Y - 2;
				
				countCross ++;
				
				if (countCross > 500)
				{
					CrossH.TopMost = true;
					CrossV.TopMost = true;
				}
			}
			
			catch
			{
			}

        }
		}
}
