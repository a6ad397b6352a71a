/*
 * Turns presses and releases of a single switch into pointer movement and clicks. A global
 * keyboard and mouse hook, a DirectInput game controller poll and a Cirque touchpad poll all end
 * up calling SwitchDown on press and SwitchUp on release. On press, MouseTimer steps the shared
 * SwitchState through directions, cancel and click actions, one step per Acceptance interval,
 * while the status form shows the matching image. On release, SwitchUp either starts
 * AccellerationTimer to move the pointer in the chosen direction or sends the chosen click through
 * mouse_event. The form itself is the settings dialog, hidden until it is opened from the tray
 * icon menu, and its controls are bound directly to the saved application settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

/* for tactix support */
using Microsoft.DirectX.DirectInput;

namespace OneSwitchMouse
{
    /// <summary>
    /// Holds the settings dialog, the tray icon, every input source and the state machine shared by
    /// SwitchDown, SwitchUp and the timer ticks, all of which run on the form's UI thread.
    /// </summary>
    class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuExit;
        private System.Windows.Forms.GroupBox groupSettings;
        private System.Windows.Forms.Label labelAcceleration;
        private System.Windows.Forms.TrackBar trackBarAccelleration;
        private System.Windows.Forms.Label labelAccept;       
        private System.Windows.Forms.TrackBar trackAccept;
        private System.Windows.Forms.Timer MouseTimer;
        private System.Windows.Forms.Timer AccellerationTimer;
        public bool GotTactix;

        /// <summary>
        /// True from the end of a SwitchDown until the next SwitchUp; keyboard auto-repeat sends
        /// further key-down events while a key is held, and this flag stops them from restarting
        /// SwitchDown.
        /// </summary>
        private bool SwitchKeyDown;

        /* 0 = Waiting 1=Setting Direction 2=Cancel 3=Left 4=Right... */
        public enum OneSwitchStates
        {
            /// <summary>
            /// The order is relied on: MouseTimer_Tick advances the state with ++, the status
            /// images are picked with SwitchState + 2, and the sound file name is SwitchState - 1.
            /// For example, LeftClick (3) shows image 5 and plays "2.wav".
            /// </summary>
            Waiting,
            SettingMouseDirection,
            CancelMouse,
            LeftClick,
            RightClick,
            DoubleClick,
            Drag,
            MouseCancel
        };

        /* 0 = none 1=Right, 2 = Down etc Up */
        public enum OneSwitchDirection
        {
            /// <summary>
            /// The order is relied on: SwitchDown cycles Right, Down, Left, Up with +1, and the
            /// status image index is SwitchDirection - 1, so Right (1) shows image 0.
            /// </summary>
            None,
            Right,
            Down,
            Left,
            Up
        };

        /* Direction we are currently moving the mouse in */
        OneSwitchDirection SwitchDirection;

        /* Current State of the switch */
        OneSwitchStates SwitchState;

        /* we don't want our fake mouse clicks going back into the same event
           so we flag this
         */

        public static bool MouseHandled = false;
        /// <summary>
        /// Set to true only while actHook is stopped inside SwitchDown and SwitchUp, and set back
        /// to false before they return.
        /// </summary>
        public static bool MyMouseEvent = false;
        private static StatusFrm.StatusForm sf;
        private static CrossHairsFrm.CrossHairs cr;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        public System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label labelSpeed;
        private System.Windows.Forms.TrackBar trackBarSpeed;
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// False until the first AccellerationTimer tick after a release; that first tick only sets
        /// up speed and count, and later ticks move the pointer.
        /// </summary>
        private bool Moving;
        /// <summary>
        /// Set to true when a Drag action presses the left button, so that the next MouseTimer step
        /// into an action state sends the matching left-button release.
        /// </summary>
        private bool Dragging;
        private System.Windows.Forms.Timer timerDX;
        /// <summary>
        /// The number of movement ticks since the current movement started; the step size grows
        /// with it.
        /// </summary>
        private double AccellerationCount;
        private System.Windows.Forms.CheckBox checkSound;
        private System.Windows.Forms.CheckBox chkbd1;
        private System.Windows.Forms.CheckBox chkbd0;
        private System.Windows.Forms.CheckBox chkbdEnter;
        private System.Windows.Forms.CheckBox chkbdSpace;
        private System.Windows.Forms.GroupBox groupBoxInput;
        private System.Windows.Forms.CheckBox checkMouse1;
        private System.Windows.Forms.CheckBox checkMouse2;
        private System.Windows.Forms.CheckBox checkMouse3;
        private System.Windows.Forms.CheckBox checkBoxTactix;
        private System.Windows.Forms.Timer timerCirque;
        private System.Windows.Forms.CheckBox checkBoxCrossHairs;
        private System.Windows.Forms.RadioButton radioButtonStyle1;
        private System.Windows.Forms.GroupBox groupBoxStyle;
        public System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.RadioButton radioButtonStyle3;
        private System.Windows.Forms.RadioButton radioButtonStyle2;
        public System.Windows.Forms.ImageList imageList2;
        
        /* keyboard button timer */
        private System.Windows.Forms.Timer SwitchdownTimer;
        /// <summary>
        /// Both switch timers are one-shot with a 20 ms interval: the hook handlers only enable
        /// them, and the tick disables the timer before calling SwitchDown or SwitchUp. As a result
        /// the real work runs on a later timer tick and not inside the hook callback.
        /// </summary>
        private System.Windows.Forms.Timer SwitchupTimer;

        /* global keyboard and mouse hook */
        private gma.System.Windows.UserActivityHook actHook;

        private HiPerfTimer pt = new HiPerfTimer();
        
        /* Sounds */
        static Microsoft.VisualBasic.Devices.Computer Computer = new Microsoft.VisualBasic.Devices.Computer();
        
        /* tactix support */
        /* CirqueDLL.dll imported functions here */
        [DllImport("CirqueDLL.dll")]
        public static extern int InitialiseCirque();
        [DllImport("CirqueDLL.dll")]
        public static extern int CloseCirque();
        /// <summary>
        /// GetData fills x, y and z by reference. Only z is used, which indicates how close a
        /// finger is to the pad.
        /// </summary>
        [DllImport("CirqueDLL.dll")]
        public static extern int GetData(ref long x, ref long y, ref long z);

        [DllImport("User32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int cx, int cy, bool repaint);


        /// <summary>
        /// Only builds the controls. Hooks, devices and the status and crosshair forms are created
        /// later in MainFormLoad.
        /// </summary>
        public MainForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Each TrackBar, CheckBox and RadioButton is bound to a Properties.Settings.Default
        /// property with OnPropertyChanged, so any change the user makes goes straight into the
        /// settings object. The settings are written to disk only by the Save calls on exit and
        /// closing. The three image lists must keep the same nine-image order: four directions,
        /// then cancel, left click, right click, double click and drag.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.AccellerationTimer = new System.Windows.Forms.Timer(this.components);
            this.MouseTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.groupSettings = new System.Windows.Forms.GroupBox();
            this.labelAcceleration = new System.Windows.Forms.Label();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.trackAccept = new System.Windows.Forms.TrackBar();
            this.trackBarAccelleration = new System.Windows.Forms.TrackBar();
            this.trackBarSpeed = new System.Windows.Forms.TrackBar();
            this.labelAccept = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonOK = new System.Windows.Forms.Button();
            this.timerDX = new System.Windows.Forms.Timer(this.components);
            this.groupBoxInput = new System.Windows.Forms.GroupBox();
            this.checkBoxTactix = new System.Windows.Forms.CheckBox();
            this.chkbd1 = new System.Windows.Forms.CheckBox();
            this.checkMouse3 = new System.Windows.Forms.CheckBox();
            this.checkMouse2 = new System.Windows.Forms.CheckBox();
            this.chkbdSpace = new System.Windows.Forms.CheckBox();
            this.chkbdEnter = new System.Windows.Forms.CheckBox();
            this.chkbd0 = new System.Windows.Forms.CheckBox();
            this.checkMouse1 = new System.Windows.Forms.CheckBox();
            this.timerCirque = new System.Windows.Forms.Timer(this.components);
            this.groupBoxStyle = new System.Windows.Forms.GroupBox();
            this.radioButtonStyle3 = new System.Windows.Forms.RadioButton();
            this.radioButtonStyle2 = new System.Windows.Forms.RadioButton();
            this.radioButtonStyle1 = new System.Windows.Forms.RadioButton();
            this.imageList3 = new System.Windows.Forms.ImageList(this.components);
            this.checkBoxCrossHairs = new System.Windows.Forms.CheckBox();
            this.checkSound = new System.Windows.Forms.CheckBox();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.SwitchdownTimer = new System.Windows.Forms.Timer(this.components);
            this.SwitchupTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip.SuspendLayout();
            this.groupSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackAccept)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAccelleration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeed)).BeginInit();
            this.groupBoxInput.SuspendLayout();
            this.groupBoxStyle.SuspendLayout();
            this.SuspendLayout();
            this.AccellerationTimer.Tick += new System.EventHandler(this.AccellerationTimer_Tick);
            this.MouseTimer.Tick += new System.EventHandler(this.MouseTimer_Tick);
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "One Switch Mouse";
            this.notifyIcon.Visible = true;
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.toolStripMenuExit});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(117, 48);
            this.settingsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("settingsToolStripMenuItem.Image")));
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            this.toolStripMenuExit.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuExit.Image")));
            this.toolStripMenuExit.Name = "toolStripMenuExit";
            this.toolStripMenuExit.Size = new System.Drawing.Size(116, 22);
            this.toolStripMenuExit.Text = "Exit";
            this.toolStripMenuExit.Click += new System.EventHandler(this.toolStripMenuExit_Click);
            this.groupSettings.Controls.Add(this.labelAcceleration);
            this.groupSettings.Controls.Add(this.labelSpeed);
            this.groupSettings.Controls.Add(this.trackAccept);
            this.groupSettings.Controls.Add(this.trackBarAccelleration);
            this.groupSettings.Controls.Add(this.trackBarSpeed);
            this.groupSettings.Controls.Add(this.labelAccept);
            this.groupSettings.Location = new System.Drawing.Point(12, 12);
            this.groupSettings.Name = "groupSettings";
            this.groupSettings.Size = new System.Drawing.Size(231, 192);
            this.groupSettings.TabIndex = 1;
            this.groupSettings.TabStop = false;
            this.groupSettings.Text = "Settings";
            this.labelAcceleration.AutoSize = true;
            this.labelAcceleration.Location = new System.Drawing.Point(15, 128);
            this.labelAcceleration.Name = "labelAcceleration";
            this.labelAcceleration.Size = new System.Drawing.Size(101, 13);
            this.labelAcceleration.TabIndex = 4;
            this.labelAcceleration.Text = "Mouse Acceleration";
            this.labelSpeed.AutoSize = true;
            this.labelSpeed.Location = new System.Drawing.Point(12, 74);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(73, 13);
            this.labelSpeed.TabIndex = 6;
            this.labelSpeed.Text = "Mouse Speed";
            this.trackAccept.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::OneSwitchMouse.Properties.Settings.Default, "AcceptanceScanning", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.trackAccept.Location = new System.Drawing.Point(18, 39);
            this.trackAccept.Maximum = 20;
            this.trackAccept.Minimum = 1;
            this.trackAccept.Name = "trackAccept";
            this.trackAccept.Size = new System.Drawing.Size(187, 45);
            this.trackAccept.TabIndex = 1;
            this.trackAccept.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackAccept.Value = global::OneSwitchMouse.Properties.Settings.Default.AcceptanceScanning;
            this.trackBarAccelleration.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::OneSwitchMouse.Properties.Settings.Default, "MouseAcceleration", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.trackBarAccelleration.Location = new System.Drawing.Point(15, 144);
            this.trackBarAccelleration.Maximum = 20;
            this.trackBarAccelleration.Minimum = 1;
            this.trackBarAccelleration.Name = "trackBarAccelleration";
            this.trackBarAccelleration.Size = new System.Drawing.Size(187, 45);
            this.trackBarAccelleration.TabIndex = 3;
            this.trackBarAccelleration.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarAccelleration.Value = global::OneSwitchMouse.Properties.Settings.Default.MouseAcceleration;
            this.trackBarSpeed.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::OneSwitchMouse.Properties.Settings.Default, "MouseSpeed", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.trackBarSpeed.Location = new System.Drawing.Point(15, 90);
            this.trackBarSpeed.Maximum = 20;
            this.trackBarSpeed.Minimum = 1;
            this.trackBarSpeed.Name = "trackBarSpeed";
            this.trackBarSpeed.Size = new System.Drawing.Size(187, 45);
            this.trackBarSpeed.TabIndex = 2;
            this.trackBarSpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarSpeed.Value = global::OneSwitchMouse.Properties.Settings.Default.MouseSpeed;
            this.labelAccept.AutoSize = true;
            this.labelAccept.Location = new System.Drawing.Point(15, 23);
            this.labelAccept.Name = "labelAccept";
            this.labelAccept.Size = new System.Drawing.Size(117, 13);
            this.labelAccept.TabIndex = 2;
            this.labelAccept.Text = "Acceptance (scanning)";
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "OSM_right_32.ico");
            this.imageList1.Images.SetKeyName(1, "OSM_down_32.ico");
            this.imageList1.Images.SetKeyName(2, "OSM_left_32.ico");
            this.imageList1.Images.SetKeyName(3, "OSM_up_32.ico");
            this.imageList1.Images.SetKeyName(4, "x.ico");
            this.imageList1.Images.SetKeyName(5, "OSM_left_click_32.ico");
            this.imageList1.Images.SetKeyName(6, "OSM_right_click_32.ico");
            this.imageList1.Images.SetKeyName(7, "OSM_double_click_32.ico");
            this.imageList1.Images.SetKeyName(8, "OSM_drag_32.ico");
            this.buttonOK.Location = new System.Drawing.Point(342, 275);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.timerDX.Tick += new System.EventHandler(this.timerDX_Tick);
            this.groupBoxInput.Controls.Add(this.checkBoxTactix);
            this.groupBoxInput.Controls.Add(this.chkbd1);
            this.groupBoxInput.Controls.Add(this.checkMouse3);
            this.groupBoxInput.Controls.Add(this.checkMouse2);
            this.groupBoxInput.Controls.Add(this.chkbdSpace);
            this.groupBoxInput.Controls.Add(this.chkbdEnter);
            this.groupBoxInput.Controls.Add(this.chkbd0);
            this.groupBoxInput.Controls.Add(this.checkMouse1);
            this.groupBoxInput.Location = new System.Drawing.Point(249, 12);
            this.groupBoxInput.Name = "groupBoxInput";
            this.groupBoxInput.Size = new System.Drawing.Size(232, 192);
            this.groupBoxInput.TabIndex = 13;
            this.groupBoxInput.TabStop = false;
            this.groupBoxInput.Text = "Input";
            this.checkBoxTactix.Checked = global::OneSwitchMouse.Properties.Settings.Default.UseTactix;
            this.checkBoxTactix.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "UseTactix", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkBoxTactix.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxTactix.Image")));
            this.checkBoxTactix.Location = new System.Drawing.Point(18, 142);
            this.checkBoxTactix.Name = "checkBoxTactix";
            this.checkBoxTactix.Size = new System.Drawing.Size(157, 33);
            this.checkBoxTactix.TabIndex = 11;
            this.checkBoxTactix.Text = "Use Tactix Touchpad";
            this.checkBoxTactix.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.checkBoxTactix.UseVisualStyleBackColor = true;
            this.chkbd1.Checked = global::OneSwitchMouse.Properties.Settings.Default.Input1;
            this.chkbd1.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "Input1", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkbd1.Image = ((System.Drawing.Image)(resources.GetObject("chkbd1.Image")));
            this.chkbd1.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.chkbd1.Location = new System.Drawing.Point(123, 19);
            this.chkbd1.Name = "chkbd1";
            this.chkbd1.Size = new System.Drawing.Size(64, 40);
            this.chkbd1.TabIndex = 5;
            this.chkbd1.Text = "1";
            this.chkbd1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.chkbd1.UseVisualStyleBackColor = true;
            this.checkMouse3.Checked = global::OneSwitchMouse.Properties.Settings.Default.InputMouse3;
            this.checkMouse3.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "InputMouse3", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkMouse3.Image = ((System.Drawing.Image)(resources.GetObject("checkMouse3.Image")));
            this.checkMouse3.Location = new System.Drawing.Point(151, 103);
            this.checkMouse3.Name = "checkMouse3";
            this.checkMouse3.Size = new System.Drawing.Size(63, 38);
            this.checkMouse3.TabIndex = 10;
            this.checkMouse3.Text = "3";
            this.checkMouse3.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.checkMouse3.UseVisualStyleBackColor = true;
            this.checkMouse2.Checked = global::OneSwitchMouse.Properties.Settings.Default.InputMouse2;
            this.checkMouse2.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "InputMouse2", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkMouse2.Image = ((System.Drawing.Image)(resources.GetObject("checkMouse2.Image")));
            this.checkMouse2.Location = new System.Drawing.Point(93, 103);
            this.checkMouse2.Name = "checkMouse2";
            this.checkMouse2.Size = new System.Drawing.Size(63, 38);
            this.checkMouse2.TabIndex = 9;
            this.checkMouse2.Text = "2";
            this.checkMouse2.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.checkMouse2.UseVisualStyleBackColor = true;
            this.chkbdSpace.Checked = global::OneSwitchMouse.Properties.Settings.Default.InputSpace;
            this.chkbdSpace.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "InputSpace", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkbdSpace.Image = ((System.Drawing.Image)(resources.GetObject("chkbdSpace.Image")));
            this.chkbdSpace.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.chkbdSpace.Location = new System.Drawing.Point(18, 65);
            this.chkbdSpace.Name = "chkbdSpace";
            this.chkbdSpace.Size = new System.Drawing.Size(108, 40);
            this.chkbdSpace.TabIndex = 6;
            this.chkbdSpace.Text = "space";
            this.chkbdSpace.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.chkbdSpace.UseVisualStyleBackColor = true;
            this.chkbdEnter.Checked = global::OneSwitchMouse.Properties.Settings.Default.InputEnter;
            this.chkbdEnter.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "InputEnter", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkbdEnter.Image = ((System.Drawing.Image)(resources.GetObject("chkbdEnter.Image")));
            this.chkbdEnter.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.chkbdEnter.Location = new System.Drawing.Point(132, 65);
            this.chkbdEnter.Name = "chkbdEnter";
            this.chkbdEnter.Size = new System.Drawing.Size(93, 40);
            this.chkbdEnter.TabIndex = 7;
            this.chkbdEnter.Text = "enter";
            this.chkbdEnter.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.chkbdEnter.UseVisualStyleBackColor = true;
            this.chkbd0.Checked = global::OneSwitchMouse.Properties.Settings.Default.Input0;
            this.chkbd0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkbd0.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "Input0", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkbd0.Image = ((System.Drawing.Image)(resources.GetObject("chkbd0.Image")));
            this.chkbd0.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.chkbd0.Location = new System.Drawing.Point(32, 19);
            this.chkbd0.Name = "chkbd0";
            this.chkbd0.Size = new System.Drawing.Size(64, 40);
            this.chkbd0.TabIndex = 4;
            this.chkbd0.Text = "0";
            this.chkbd0.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.chkbd0.UseVisualStyleBackColor = true;
            this.chkbd0.CheckedChanged += new System.EventHandler(this.chkbd0_CheckedChanged);
            this.checkMouse1.Checked = global::OneSwitchMouse.Properties.Settings.Default.InputMouse1;
            this.checkMouse1.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "InputMouse1", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkMouse1.Image = ((System.Drawing.Image)(resources.GetObject("checkMouse1.Image")));
            this.checkMouse1.Location = new System.Drawing.Point(35, 103);
            this.checkMouse1.Name = "checkMouse1";
            this.checkMouse1.Size = new System.Drawing.Size(61, 38);
            this.checkMouse1.TabIndex = 8;
            this.checkMouse1.Text = "1";
            this.checkMouse1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.checkMouse1.UseVisualStyleBackColor = true;
            this.timerCirque.Interval = 40;
            this.timerCirque.Tick += new System.EventHandler(this.timerCirque_Tick);
            this.groupBoxStyle.Controls.Add(this.radioButtonStyle3);
            this.groupBoxStyle.Controls.Add(this.radioButtonStyle2);
            this.groupBoxStyle.Controls.Add(this.radioButtonStyle1);
            this.groupBoxStyle.Location = new System.Drawing.Point(12, 210);
            this.groupBoxStyle.Name = "groupBoxStyle";
            this.groupBoxStyle.Size = new System.Drawing.Size(231, 88);
            this.groupBoxStyle.TabIndex = 16;
            this.groupBoxStyle.TabStop = false;
            this.groupBoxStyle.Text = "Style";
            this.radioButtonStyle3.Checked = global::OneSwitchMouse.Properties.Settings.Default.Style3;
            this.radioButtonStyle3.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "Style3", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.radioButtonStyle3.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonStyle3.Image")));
            this.radioButtonStyle3.Location = new System.Drawing.Point(164, 27);
            this.radioButtonStyle3.Name = "radioButtonStyle3";
            this.radioButtonStyle3.Size = new System.Drawing.Size(46, 35);
            this.radioButtonStyle3.TabIndex = 2;
            this.radioButtonStyle3.UseVisualStyleBackColor = true;
            this.radioButtonStyle3.Click += new System.EventHandler(this.radioButtonStyle3_Click);
            this.radioButtonStyle2.Checked = global::OneSwitchMouse.Properties.Settings.Default.Style2;
            this.radioButtonStyle2.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "Style2", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.radioButtonStyle2.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonStyle2.Image")));
            this.radioButtonStyle2.Location = new System.Drawing.Point(96, 27);
            this.radioButtonStyle2.Name = "radioButtonStyle2";
            this.radioButtonStyle2.Size = new System.Drawing.Size(46, 35);
            this.radioButtonStyle2.TabIndex = 1;
            this.radioButtonStyle2.UseVisualStyleBackColor = true;
            this.radioButtonStyle2.Click += new System.EventHandler(this.radioButtonStyle2_Click);
            this.radioButtonStyle1.Checked = global::OneSwitchMouse.Properties.Settings.Default.StyleDefault;
            this.radioButtonStyle1.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "StyleDefault", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.radioButtonStyle1.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonStyle1.Image")));
            this.radioButtonStyle1.Location = new System.Drawing.Point(20, 27);
            this.radioButtonStyle1.Name = "radioButtonStyle1";
            this.radioButtonStyle1.Size = new System.Drawing.Size(54, 35);
            this.radioButtonStyle1.TabIndex = 0;
            this.radioButtonStyle1.TabStop = true;
            this.radioButtonStyle1.UseVisualStyleBackColor = true;
            this.radioButtonStyle1.Click += new System.EventHandler(this.radioButtonStyle1_Click);
            this.imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
            this.imageList3.TransparentColor = System.Drawing.Color.White;
            this.imageList3.Images.SetKeyName(0, "right_24.png");
            this.imageList3.Images.SetKeyName(1, "down_24.png");
            this.imageList3.Images.SetKeyName(2, "left_24.png");
            this.imageList3.Images.SetKeyName(3, "up_24.png");
            this.imageList3.Images.SetKeyName(4, "stop_2_24.png");
            this.imageList3.Images.SetKeyName(5, "left_click_2_24.png");
            this.imageList3.Images.SetKeyName(6, "right_click_2_24.png");
            this.imageList3.Images.SetKeyName(7, "double_click_2_24.png");
            this.imageList3.Images.SetKeyName(8, "drag_24.png");
            this.checkBoxCrossHairs.Checked = global::OneSwitchMouse.Properties.Settings.Default.ShowCrosshairs;
            this.checkBoxCrossHairs.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "ShowCrosshairs", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkBoxCrossHairs.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxCrossHairs.Image")));
            this.checkBoxCrossHairs.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxCrossHairs.Location = new System.Drawing.Point(260, 245);
            this.checkBoxCrossHairs.Name = "checkBoxCrossHairs";
            this.checkBoxCrossHairs.Size = new System.Drawing.Size(214, 34);
            this.checkBoxCrossHairs.TabIndex = 14;
            this.checkBoxCrossHairs.Text = "Show crosshairs";
            this.checkBoxCrossHairs.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.checkBoxCrossHairs.UseVisualStyleBackColor = true;
            this.checkSound.Checked = global::OneSwitchMouse.Properties.Settings.Default.PlaySounds;
            this.checkSound.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::OneSwitchMouse.Properties.Settings.Default, "PlaySounds", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkSound.Image = ((System.Drawing.Image)(resources.GetObject("checkSound.Image")));
            this.checkSound.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkSound.Location = new System.Drawing.Point(260, 217);
            this.checkSound.Name = "checkSound";
            this.checkSound.Size = new System.Drawing.Size(214, 28);
            this.checkSound.TabIndex = 11;
            this.checkSound.Text = "Play sounds";
            this.checkSound.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.checkSound.UseVisualStyleBackColor = true;
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "right_24.png");
            this.imageList2.Images.SetKeyName(1, "down_24.png");
            this.imageList2.Images.SetKeyName(2, "left_24.png");
            this.imageList2.Images.SetKeyName(3, "up_24.png");
            this.imageList2.Images.SetKeyName(4, "stop_24.png");
            this.imageList2.Images.SetKeyName(5, "left_click_24.png");
            this.imageList2.Images.SetKeyName(6, "right_click_24.png");
            this.imageList2.Images.SetKeyName(7, "double_click_24.png");
            this.imageList2.Images.SetKeyName(8, "drag_24.png");
            this.SwitchdownTimer.Interval = 20;
            this.SwitchdownTimer.Tick += new System.EventHandler(this.SwitchdownTimer_Tick);
            this.SwitchupTimer.Interval = 20;
            this.SwitchupTimer.Tick += new System.EventHandler(this.SwitchupTimer_Tick);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(493, 310);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxStyle);
            this.Controls.Add(this.groupBoxInput);
            this.Controls.Add(this.groupSettings);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.checkSound);
            this.Controls.Add(this.checkBoxCrossHairs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(100, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "One Switch Mouse";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.SaddleBrown;
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.contextMenuStrip.ResumeLayout(false);
            this.groupSettings.ResumeLayout(false);
            this.groupSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackAccept)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAccelleration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeed)).EndInit();
            this.groupBoxInput.ResumeLayout(false);
            this.groupBoxStyle.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        // Held for the life of the program, so that the collector does not close it.
        private static Mutex mutex;

        /// <summary>
        /// Allows only one instance per session through a named mutex, and starts the form only
        /// when the first argument matches a fixed string.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            bool CreatedMutex = false;

            /* create single instance mutex */
            string MutexName = "Local\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // if an exception occured during creation
            try
            {
                // create mutex
                mutex = new Mutex(false, MutexName, out CreatedMutex);
            }
            catch (Exception e)
            {
                // show error
                MessageBox.Show(
                    e.Message + "\n\n" +
                    e.StackTrace + "\n\n" + "Application Exiting...",
                    "Exception thrown");
                // exit with an error
                Application.Exit();
            }

            // if the mutex has been successfully created, the operation
            // hasn't timed out and we own the mutex
            if (CreatedMutex == true)
            {
                // When no arguments are given, args[0] throws and the empty catch ends Main
                // without running the form. Any other first argument calls Application.Exit, which
                // also leaves without a form.
                try
                {
                    // window arguments in on/off
                    if (args[0].CompareTo("239f8hfhb2poijh98fhbg3b209fp") == 0)
                    {
                        // run the application
                        Application.Run(new MainForm());
                    }
                    else
                        Application.Exit();
                }
                catch
                {
                }
            }
            else
            {
                // and exit
                Application.Exit();
            }
       }

        /// <summary>
        /// Created in Localize and kept on the form.
        /// </summary>
        public I18NTesting.I18N i18nObject;
        /// <summary>
        /// For each UI string, asks the I18N object for a translation and replaces the designer
        /// text only when the result is not empty. If any lookup throws, the remaining labels keep
        /// their designer text.
        /// </summary>
        private void Localize()
        {

            string localisedText = "";
            this.i18nObject = new I18NTesting.I18N();

            try
            {
                localisedText = i18nObject.GetText("Exit");
                if (localisedText.Length > 0)
                    this.toolStripMenuExit.Text = localisedText;

                localisedText = i18nObject.GetText("Settings");
                if (localisedText.Length > 0)
                {
                    this.settingsToolStripMenuItem.Text = localisedText;
                    this.groupSettings.Text = localisedText;
                }

                localisedText = i18nObject.GetText("Acceptance");
                if (localisedText.Length > 0)
                    this.labelAccept.Text = localisedText;

                localisedText = i18nObject.GetText("Speed");
                if (localisedText.Length > 0)
                    this.labelSpeed.Text = localisedText;

                localisedText = i18nObject.GetText("Acceleration");
                if (localisedText.Length > 0)
                    this.labelAcceleration.Text = localisedText;

                localisedText = i18nObject.GetText("Input");
                if (localisedText.Length > 0)
                    this.groupBoxInput.Text = localisedText;

                localisedText = i18nObject.GetText("Space");
                if (localisedText.Length > 0)
                    this.chkbdSpace.Text = localisedText;

                localisedText = i18nObject.GetText("Enter");
                if (localisedText.Length > 0)
                    this.chkbdEnter.Text = localisedText;

                localisedText = i18nObject.GetText("Tactix");
                if (localisedText.Length > 0)
                    this.checkBoxTactix.Text = localisedText;

                localisedText = i18nObject.GetText("PlaySounds");
                if (localisedText.Length > 0)
                    this.checkSound.Text = localisedText;

                localisedText = i18nObject.GetText("Style");
                if (localisedText.Length > 0)
                    this.groupBoxStyle.Text = localisedText;

                localisedText = i18nObject.GetText("ShowCrossHairs");
                if (localisedText.Length > 0)
                    this.checkBoxCrossHairs.Text = localisedText;
            }
            catch
            {
            }
        }

        /* on display of mainform */
        private void MainFormLoad(object sender, EventArgs e)
        {
            // Raises the priority of the UI thread, which runs every timer and hook handler, so
            // that pointer movement and switch timing stay responsive. A failure is ignored.
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            }
            catch
            {
            }

            // Installs the global hook that sends keyboard and mouse events from every application
            // to the handlers below. If this fails, switch input can only come from the joystick
            // or the touchpad.
            try
            {
                actHook = new gma.System.Windows.UserActivityHook();
                /*full hook */
                actHook.OnMouseActivity += new MouseEventHandler(this.MouseButton);
                actHook.KeyDown += new KeyEventHandler(this.MyKeyDown);
                actHook.KeyPress += new KeyPressEventHandler(this.MyKeyPress);
                actHook.KeyUp += new KeyEventHandler(this.MyKeyUp);
            }
            catch
            {
            }

            // The status and crosshair forms are stored in static fields that SwitchDown, SwitchUp
            // and the timer ticks use without checking for null. They must therefore exist before
            // any switch event arrives.
            try
            {
                /* show status form */
                sf = new OneSwitchMouse.StatusFrm.StatusForm();
                sf.ShowDialog();

                if (this.radioButtonStyle2.Checked)
                {
                    // Shows the first direction image in the chosen style: Style2 uses imageList2,
                    // Style3 uses imageList3, and any other choice uses imageList1.
                    sf.BackgroundImage = imageList2.Images[0];
                }
                else
                    if (this.radioButtonStyle3.Checked)
                    {
                        sf.BackgroundImage = imageList3.Images[0];
                    }
                    else
                    {
                        sf.BackgroundImage = imageList1.Images[0];
                    }

                Localize();

                /* show crosshairs form */
                cr = new OneSwitchMouse.CrossHairsFrm.CrossHairs();
                cr.ShowDialog();
            }
            catch
            {
            }
            // Both device setups run even when the form setup above failed. Each one starts its
            // own polling timer.
            InitDirectInput();
            InitTactix();
        }

        /* process key down/up events */
        public void MyKeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Only keys whose checkbox is ticked count as the switch. Those keys are marked
                // Handled, even when they are repeats, and every other key is left alone.
                switch (e.KeyData)
                {
                    /* for all the keys we check if the particular point is enabled then if so, if
                       the switch is not already down then setup the switchtimers for keydown */
                    case Keys.Space:
                        if (this.chkbdSpace.Checked)
                        {
                            e.Handled = true;
                            // Auto-repeat while the key is held returns here, so the direction
                            // cycle advances only once per physical press.
                            if (SwitchKeyDown)
                                return;

                            SwitchdownTimer.Enabled = true;
                        }
                        break;

                    case Keys.Return:
                        if (this.chkbdEnter.Checked)
                        {
                            e.Handled = true;
                            if (SwitchKeyDown)
                                return;
                            SwitchdownTimer.Enabled = true;
                        }
                        break;

                    case Keys.D0:
                        if (this.chkbd0.Checked)
                        {
                            e.Handled = true;
                            if (SwitchKeyDown)
                                return;
                            SwitchdownTimer.Enabled = true;
                        }
                        break;
                    case Keys.D1:
                        if (this.chkbd1.Checked)
                        {
                            e.Handled = true;
                            if (SwitchKeyDown)
                                return;
                            SwitchdownTimer.Enabled = true;
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        public void MyKeyPress(object sender, KeyPressEventArgs e)
        {
        }

        public void MyKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Key-up has no SwitchKeyDown check, because SwitchUp itself clears that flag.
                switch (e.KeyData)
                {
                    case Keys.Space:
                        if (this.chkbdSpace.Checked)
                        {
                            SwitchupTimer.Enabled = true;
                            e.Handled = true;
                        }
                        break;
                    case Keys.Return:
                        if (this.chkbdEnter.Checked)
                        {
                            SwitchupTimer.Enabled = true;
                            e.Handled = true;
                        }
                        break;
                    case Keys.D0:
                        if (this.chkbd0.Checked)
                        {
                            SwitchupTimer.Enabled = true;
                            e.Handled = true;
                        }
                        break;

                    case Keys.D1:
                        if (this.chkbd1.Checked)
                        {
                            SwitchupTimer.Enabled = true;
                            e.Handled = true;
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /* process mouse events */
        public void MouseButton(object sender, MouseEventArgs e)
        {
            // Reset at the start of every hooked mouse event. It is set to true only for buttons
            // that are enabled as switches.
            MouseHandled = false;
            try
            {
                switch (e.Button)
                {
                    case MouseButtons.Left :
                        if (this.checkMouse1.Checked)
                        {
                            MouseHandled = true;
                            // A hooked mouse event with a Clicks value of zero is taken as a
                            // button press, and any other value as a release.
                            if (e.Clicks == 0)
                                SwitchdownTimer.Enabled = true;
                            else
                                SwitchupTimer.Enabled = true;
                        }
                        break;
                    case MouseButtons.Right:
                        if (this.checkMouse2.Checked)
                        {
                            MouseHandled = true;
                            if (e.Clicks == 0)
                                SwitchdownTimer.Enabled = true;
                            else
                                SwitchupTimer.Enabled = true;
                        }
                        
                        break;
                    case MouseButtons.Middle:
                       if (this.checkMouse3.Checked)
                        {
                            MouseHandled = true;
                            if (e.Clicks == 0)
                                SwitchdownTimer.Enabled = true;
                            else
                                SwitchupTimer.Enabled = true;
                        }
                        break;
                } /*switch*/
            }
            catch
            {  
            }
        }

        /// <summary>
        /// Stops movement, hides the tray icon so it does not stay behind after exit, closes the
        /// status form and saves the bound settings. It then lets pending messages run before the
        /// application exits.
        /// </summary>
        private void toolStripMenuExit_Click(object sender, EventArgs e)
        {
            try
            {
                MouseTimer.Enabled = false;
                AccellerationTimer.Enabled = false;
                notifyIcon.Visible = false;
                sf.Close();
                OneSwitchMouse.Properties.Settings.Default.Save();
            }
            catch
            {
            }

            Application.DoEvents();
            Application.Exit();
        }
  
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // The form is hidden as soon as the window manager has put it on screen and activated
            // it, so the application starts with only the tray icon visible. Hidden any sooner, it
            // could still be mapped by the window manager afterwards.
            this.Activated += new System.EventHandler(this.MainForm_FirstActivated);
        }

        private void MainForm_FirstActivated(object sender, EventArgs e)
        {
            this.Activated -= new System.EventHandler(this.MainForm_FirstActivated);
            this.Visible = false;
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the settings dialog again; buttonOK_Click hides it.
            this.Visible = true;
        }
        /*import mouse click event long */
        [DllImport("user32.dll")]
        static extern void
            mouse_event(MouseEventFlags dwFlags, /* motion and click options */
            int dx, /* horizontal position or change */
            int dy, /* vertical position or change */
            uint dwData, /* wheel movement */
            int dwExtraInfo); /* application defined value */
        /* possible values for dwFlags*/
        [Flags]
        public enum MouseEventFlags
        {
            /// <summary>
            /// These are the user32 mouse_event flags. SwitchUp passes 0 for dx and dy, so each
            /// click happens at the current cursor position.
            /// </summary>
            LEFTDOWN = 0x00000002,
            LEFTUP = 0x00000004,
            MIDDLEDOWN = 0x00000020,
            MIDDLEUP = 0x00000040,
            MOVE = 0x00000001,
            ABSOLUTE = 0x00008000,
            RIGHTDOWN = 0x00000008,
            RIGHTUP = 0x00000010
        }

        /*import function to move mouse cursor within x,y coords long */
        [DllImport("user32.dll")]
        static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// Handles a switch press. It stops any movement, places the status form next to the
        /// cursor, and either starts the direction cycle at Right or, when the state is still
        /// SettingMouseDirection, moves to the next direction. It then restarts MouseTimer so that
        /// holding the switch steps through the action states. The hook is stopped for the whole
        /// call and restarted at the end, even after an exception.
        /// </summary>
        public void SwitchDown()
        {

            try
            {
                Moving = false;

                /* get mouse position */
                Point p = System.Windows.Forms.Cursor.Position;

                /* stop this mouse event */
                actHook.Stop();
                // MyMouseEvent is set to true while the hook is stopped and cleared after the hook
                // restarts.
                MyMouseEvent = true;

                /* show mouse cursor status form */
                sf.Visible = true;

                /* get window edge boundary */    
                Rectangle r = Screen.GetBounds(p);

                // Keeps the status form on screen. For example, with the screen's right edge at 1920
                // and cursor X at 1890, only 30 px are left (under 45), so the form goes to X 1850,
                // left of the cursor. Otherwise it sits 15 px to the right.
                if ((r.Right - p.X) < 45)
                    sf.Left = p.X - 40;
                else
                    sf.Left = p.X + 15;

                // The same rule applies vertically: within 50 px of the bottom the form goes 40 px
                // above the cursor, otherwise 10 px above it.
                if ((r.Bottom - p.Y) < 50)
                    sf.Top = p.Y - 40;
                else
                    sf.Top = p.Y - 10;

                AccellerationTimer.Enabled = false;

                // Acceptance 1 to 20 gives 100 to 2000 ms per step. For example, Acceptance 5
                // advances the state every 500 ms while the switch is held. Disabling the timer
                // and enabling it again further down restarts the count, so each press gets a full
                // interval.
                MouseTimer.Interval = this.trackAccept.Value * 100;
                MouseTimer.Enabled = false;

                // If the switch is pressed again while the state is still SettingMouseDirection,
                // the direction moves on one step: Right, Down, Left, Up, then back to Right. Any
                // other state, including Waiting and MouseCancel, starts a new cycle at Right.
                if (SwitchState == OneSwitchStates.SettingMouseDirection)
                {
                    if (SwitchDirection != OneSwitchDirection.Up)
                    {
                        SwitchDirection = SwitchDirection + 1;
                    }
                    else
                    {
                        SwitchDirection = OneSwitchDirection.Right;
                    }
                }
                else
                {
                    SwitchState = OneSwitchStates.SettingMouseDirection;
                    SwitchDirection = OneSwitchDirection.Right;
                }

                if (this.checkSound.Checked == true)
                {
                    try
                    {
                        Computer.Audio.Stop();
                        Computer.Audio.Play("0.wav");
                    }
                    catch
                    {
                    }
                }

                // SwitchDirection is between Right and Up at this point, so the index
                // SwitchDirection - 1 is between 0 and 3.
                if (radioButtonStyle2.Checked)
                {
                    sf.BackgroundImage = imageList2.Images[(int)SwitchDirection-1];
                }
                else
                    if (radioButtonStyle3.Checked)
                    {
                        sf.BackgroundImage = imageList3.Images[(int)SwitchDirection-1];
                    }
                    else
                    {
                        sf.BackgroundImage = imageList1.Images[(int)SwitchDirection-1];
                    }

                if (this.checkBoxCrossHairs.Checked == true)
                {
                    cr.Invalidate();
                    cr.Visible = true;
                }

                // MouseTimer is started and the switch is marked as held only after the state and
                // visuals are ready. If an exception happened earlier, neither of these is
                // reached.
                MouseTimer.Enabled = true;
                SwitchKeyDown = true;
            }
            catch
            {
            }
            actHook.Start();
            MyMouseEvent = false;
        }

        /// <summary>
        /// Handles a switch release. It hides the status form, stops both timers and clears the
        /// held flag, then acts on whatever state the held switch reached: a direction starts
        /// movement, an action sends its clicks and returns to Waiting, and cancel changes to
        /// MouseCancel. The hook is stopped around the injected mouse_event calls and restarted
        /// afterwards.
        /// </summary>
        public void SwitchUp()
        {
            try
            {
                sf.Visible = false;
                MouseTimer.Enabled = false;
                AccellerationTimer.Enabled = false;
                SwitchKeyDown = false;
                Moving = false;
                // Stopping the hook here, before the clicks are injected, is the only thing in
                // this method that keeps its own clicks out of MouseButton.
                actHook.Stop();
                MyMouseEvent = true;

                switch (SwitchState)
                {
                    case OneSwitchStates.SettingMouseDirection:
                        // The first movement tick fires after one Acceptance interval. That tick
                        // only switches AccellerationTimer to the speed-based interval and sets
                        // Moving to true.
                        AccellerationTimer.Interval = MouseTimer.Interval;
                        AccellerationTimer.Enabled = true;
                        break;
                    // MouseCancel is the end state. A later press starts a new cycle, and a later
                    // release falls through the switch and does nothing.
                    case OneSwitchStates.CancelMouse:
                        SwitchState = OneSwitchStates.MouseCancel;
                        sf.Visible = false;
                        break;

                    // The click happens where the pointer was left by the earlier movement,
                    // because dx and dy are 0.
                    case OneSwitchStates.LeftClick:

                        SwitchState = OneSwitchStates.Waiting;
                        mouse_event(MouseEventFlags.LEFTDOWN, 0, 0, 0, 0);
                        mouse_event(MouseEventFlags.LEFTUP, 0, 0, 0, 0);
                        break;
                    case OneSwitchStates.RightClick:
                        mouse_event(MouseEventFlags.RIGHTDOWN, 0, 0, 0, 0);
                        mouse_event(MouseEventFlags.RIGHTUP, 0, 0, 0, 0);
                        SwitchState = OneSwitchStates.Waiting;
                        break;
                    case OneSwitchStates.DoubleClick:
                        mouse_event(MouseEventFlags.LEFTDOWN, 0, 0, 0, 0);
                        mouse_event(MouseEventFlags.LEFTUP, 0, 0, 0, 0);
                        mouse_event(MouseEventFlags.LEFTDOWN, 0, 0, 0, 0);
                        mouse_event(MouseEventFlags.LEFTUP, 0, 0, 0, 0);
                        SwitchState = OneSwitchStates.Waiting;
                        break;
                    // Only the button press is sent here, and the state stays Drag. The release is
                    // sent by MouseTimer_Tick the next time a press steps into an action state.
                    case OneSwitchStates.Drag:
                        Dragging = true;
                        /* just do mouse_down */
                        mouse_event(MouseEventFlags.LEFTDOWN, 0, 0, 0, 0);
                        break;
                    case OneSwitchStates.Waiting:
                        break;
                }
            }
            catch
            {
            }
            // Both lines run even when the body threw an exception, so the hook is always running
            // again after a release.
            MyMouseEvent = false;
           actHook.Start();
  
        }

        /// <summary>
        /// Runs once per Acceptance interval while the switch is held. Each tick moves SwitchState
        /// to the next value, shows the matching image and optionally plays the matching sound. The
        /// sequence is CancelMouse, LeftClick, RightClick, DoubleClick, Drag, and finally
        /// MouseCancel, where it stays.
        /// </summary>
        private void MouseTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                cr.Visible = false;

                // Right after SwitchDown the state is SettingMouseDirection, so the first tick
                // gives CancelMouse and each later tick gives the next action.
                SwitchState++;

                // Every increment from MouseCancel onward is clamped back to MouseCancel. The
                // cancel sound plays only when the state first reaches MouseCancel, not when it
                // was pushed past it.
                if (SwitchState >= OneSwitchStates.MouseCancel)
                {
                    if ((this.checkSound.Checked == true) && SwitchState == OneSwitchStates.MouseCancel)
                        try
                        {
                            Computer.Audio.Stop();
                            Computer.Audio.Play("1.wav");
                        }
                        catch
                        {
                        }

                    SwitchState = OneSwitchStates.MouseCancel;
                    sf.Visible = false;
                    
                    return;
                }

                // Shows the first direction image when the increment lands on
                // SettingMouseDirection, which happens only when the tick started from Waiting.
                if (SwitchState == OneSwitchStates.SettingMouseDirection)
                {
                    if (radioButtonStyle2.Checked)
                    {
                        sf.BackgroundImage = imageList2.Images[0];
                    }
                    else
                        if (radioButtonStyle3.Checked)
                        {
                            sf.BackgroundImage = imageList3.Images[0];
                        }
                        else
                        {
                            sf.BackgroundImage = imageList1.Images[0];
                        }
                }
                else
                {

                    /* mouse_up after drag */
                    if (Dragging)
                    {
                        mouse_event(MouseEventFlags.LEFTUP, 0, 0, 0, 0);
                        Dragging = false;
                    }

                    // Once an action state is reached, the direction is cleared. A release then
                    // performs the action and does not move the pointer.
                    SwitchDirection = OneSwitchDirection.None;

                    if (radioButtonStyle2.Checked)
                    {
                        // Maps an action state to its image. CancelMouse (2) gives 4, the cancel
                        // image, and Drag (6) gives 8, the drag image.
                        sf.BackgroundImage = imageList2.Images[(int)SwitchState + 2];
                    }
                    else
                        if (radioButtonStyle3.Checked)
                        {
                            sf.BackgroundImage = imageList3.Images[(int)SwitchState + 2];
                        }
                        else
                        {
                            sf.BackgroundImage = imageList1.Images[(int)SwitchState + 2];
                        }
                }
                if (this.checkSound.Checked == true)
                {
                    Computer.Audio.Stop();
                    // For example, CancelMouse (2) plays "1.wav", LeftClick (3) plays "2.wav", and
                    // Drag (6) plays "5.wav". Files are looked up by relative name.
                    String Filename = ((int)SwitchState - 1).ToString() + ".wav";
                    try
                    {
                        Computer.Audio.Play(Filename);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        // acceleration routine for mouse.

        private void AccellerationTimer_Tick(object sender, EventArgs e)
        {
            // Moves the pointer one step per tick in SwitchDirection, with the step growing over
            // time, until the pointer reaches the edge of the virtual screen or the switch is
            // pressed again.
            try
            {
                // Moving is false only on the first tick after a release. That tick does the setup
                // in the else branch and does not move the pointer.
                if (Moving)
                {
                    /* get mouse position */
                    Point p = System.Windows.Forms.Cursor.Position;

                    switch (SwitchDirection)
                    {
                        case OneSwitchDirection.None:
                            // The step is 1 + count / (21 - acceleration), truncated. With
                            // acceleration 11 the divisor is 10, so ticks 0 to 9 move 1 px and
                            // ticks 10 to 19 move 2 px. With acceleration 20 the divisor is 1, so
                            // the step is count + 1. In this None case the pointer moves right,
                            // the same as in the Right case.
                            p.X = p.X + (int)(1.0+(AccellerationCount / (21.0 - trackBarAccelleration.Value)));
                            // When the edge is reached, the timer stops, but this tick's position
                            // is still applied below.
                            if (p.X >= SystemInformation.VirtualScreen.Right)
                                AccellerationTimer.Enabled = false;
                            break;
                        case OneSwitchDirection.Left:
                            p.X = p.X - (int)(1.0+(AccellerationCount / (21.0 - trackBarAccelleration.Value)));
                            if (p.X <= SystemInformation.VirtualScreen.Left)
                                AccellerationTimer.Enabled = false;
                            break;
                        case OneSwitchDirection.Right:
                            p.X = p.X + (int)(1.0+(AccellerationCount / (21.0 - trackBarAccelleration.Value)));
                            if (p.X > SystemInformation.VirtualScreen.Right)
                                AccellerationTimer.Enabled = false;
                            break;
                        case OneSwitchDirection.Up:
                            p.Y = p.Y - (int)(1.0+(AccellerationCount / (21.0 - trackBarAccelleration.Value)));
                            if (p.Y <= SystemInformation.VirtualScreen.Top)
                                AccellerationTimer.Enabled = false;
                            break;
                        case OneSwitchDirection.Down:
                            p.Y = p.Y + (int)(1.0+(AccellerationCount / (21.0 - trackBarAccelleration.Value)));
                            if (p.Y >= SystemInformation.VirtualScreen.Bottom)
                                AccellerationTimer.Enabled = false;
                            break;
                    }

                    // The new position is set every tick. The count always goes up, so the speed
                    // keeps rising until the timer stops.
                    System.Windows.Forms.Cursor.Position = p;
                    AccellerationCount = AccellerationCount + 1;
                    if (checkBoxCrossHairs.Checked == true)
                    {
                        cr.Invalidate();
                    }
                   
                }
                else
                {
                    // Speed 1 to 20 gives a tick every 100 ms down to every 5 ms. For example,
                    // speed 17 gives (21 - 17) * 5 = 20 ms. The count starts again at 0, so every
                    // movement begins at 1 px per tick.
                    Moving = true;
                    AccellerationTimer.Interval = (21 - this.trackBarSpeed.Value) * 5;
                    AccellerationCount = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only hides the dialog. Settings are already in Settings.Default through the data
        /// bindings and are saved on exit.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.Visible = false; 
        }

        /// <summary>
        /// The most recent joystick state, overwritten by every successful ButtonPressed read.
        /// </summary>
        static public Microsoft.DirectX.DirectInput.JoystickState state = new Microsoft.DirectX.DirectInput.JoystickState();
  
        /// <summary>
        /// Reads the controller state and compares buttons 0 and 1 with their last known states in
        /// button1 and button2. A button whose high bit (0x80) has just become set calls
        /// SwitchDown, and one whose bit has just cleared calls SwitchUp. The method always returns
        /// 0, including when the device is not acquired and the read throws.
        /// </summary>
        private int ButtonPressed()
 
        {
            try
            {
                state = applicationDevice.CurrentJoystickState;
            }
            catch (Microsoft.DirectX.DirectInput.InputException)
            {
                /*  No joystick is currently acquired. ButtonPressed() fails */
                return 0;
            }

            // The loop index "button" counts through the returned array. Only entries 0 and 1 are
            // ever acted on.
            byte[] buttons = state.GetButtons();
            int button = 0;
            /* tactix likes this double click thing on button down, we just toggle it on/off */
            foreach (Byte b in buttons)
            {
                //If zero'eth button is pressed, process it
                if (button == 0)
                {
                    // Reacting only to changes means that a button held across many polls causes
                    // one SwitchDown, not one per poll.
                    if (button1 == 0 && ((b & 0x80) > 0))
                    {
                        button1 = 1;
                        SwitchDown();
                    }
                    else if (button1 == 1 && ((b & 0x80) == 0))
                    {
                        button1 = 0;
                        SwitchUp();
                    }
                }
                //If first button is pressed, process it
                if (button == 1)
                {
                    if (button2 == 0 && ((b & 0x80) > 0))
                    {
                        button2 = 1;
                        SwitchDown();
                        // After a change on button 1 the loop ends. A change on button 0 was
                        // already handled earlier in the same pass.
                        break;
                    }
                    else if (button2 == 1 && ((b & 0x80) == 0))
                    {
                        button2 = 0;
                        SwitchUp();
                        break;
                    }
                }
                button++;
            }

            return 0;
 
        }

        /// <summary>
        /// Opens the touchpad and starts the 40 ms touchpad poll. It returns false only when the
        /// native call throws, for example when the DLL cannot be loaded. The timer runs whether or
        /// not Tactix is ticked, and the tick checks the checkbox.
        /// </summary>
        public bool InitTactix()
        {
            try
            {
                InitialiseCirque();
                timerCirque.Enabled = true;
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Each holds 1 while the matching joystick button is seen as pressed and 0 otherwise. Both
        /// start at 0.
        /// </summary>
        private int button1, button2;
        /// <summary>
        /// Opens the first attached game controller in exclusive background mode, so that its
        /// buttons are read even while other windows have focus. It then starts timerDX to poll the
        /// controller. The method never calls Acquire; timerDX_Tick does that when Poll reports
        /// that the device is not acquired.
        /// </summary>
        public bool InitDirectInput() 
        {
            /* Create DirectInput 'device' */
            try
            {
                // Only the first device found is used; the loop breaks right after creating it.
                foreach (DeviceInstance deviceInstance in Microsoft.DirectX.DirectInput.Manager.GetDevices(DeviceClass.GameControl,EnumDevicesFlags.AttachedOnly))

                {

                    /* YES, We got something. Create the device and stop looking */
                    applicationDevice = new Microsoft.DirectX.DirectInput.Device(deviceInstance.InstanceGuid);

                    break;
                }

                // With no controller attached, the method returns before the poll timer is
                // enabled, so timerDX never runs.
                if (null == applicationDevice)
                {
                    /* No Joystick device found */
                    return false;

                }/* if */

                // The joystick format is required for CurrentJoystickState and GetButtons in
                // ButtonPressed.
                applicationDevice.SetDataFormat(DeviceDataFormat.Joystick);

                /* Specify the polling priority (see notes) */
                applicationDevice.SetCooperativeLevel(
                this,
                CooperativeLevelFlags.Exclusive |
                CooperativeLevelFlags.Background);

                foreach (DeviceObjectInstance doi in applicationDevice.Objects)
                {
                    if (0 != (doi.ObjectId & (int)DeviceObjectTypeFlags.Axis))
                    {
                        /* Handle axis related stuff */

                    }/* if */

                }
            }
            catch
            {
            }

            /* Create the device timer */
            timerDX.Enabled = true;
            // Also reached after a setup exception. In that case the poll timer runs, and its tick
            // returns early while applicationDevice is still null.
            return true;
        }
        /* timer tick for DX poll */
        private void timerDX_Tick(object sender, EventArgs e)
        {
            /* If we bailed out earlier due to no device,then bail out from here too */
            if (applicationDevice == null)
            {
                // No controller was found, so there is nothing to poll.
                return;
            }
            try
            {
                // When Poll succeeds, or throws an input exception other than not-acquired or
                // lost, control falls through to the button read below. A successful Acquire also
                // falls through, and if the device is still not readable, ButtonPressed returns 0.
                applicationDevice.Poll();
            }
            catch (Microsoft.DirectX.DirectInput.InputException inputException)
            {
                // This path runs on the first tick, which acquires the device, and again whenever
                // another program or the system takes the device away.
                if ((inputException is Microsoft.DirectX.DirectInput.NotAcquiredException) ||
                    (inputException is Microsoft.DirectX.DirectInput.InputLostException))
                {
                    try
                    {
                        /* attempt to reacquire data from device */
                        applicationDevice.Acquire();
                    }
                    /* Failed to acquire data. try again next time. */
                    catch (Microsoft.DirectX.DirectInput.InputException) { return; }
                }
            }
            /* every time this function is called we update the axis position
             * indicators and buttons that have been pressed or released since the last
             * FrameMove() call. This avoids processing states from a previous device poll
             */
            ButtonPressed();
        }



        /// <summary>
        /// Stays null when no controller is attached. timerDX_Tick checks for this.
        /// </summary>
        private Microsoft.DirectX.DirectInput.Device applicationDevice = null;

        private void chkbd0_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when the form closes. It hides the tray icon, releases the touchpad, saves the
        /// bound settings and removes the global hook. If one step throws, the steps after it are
        /// skipped.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                this.notifyIcon.Visible = false;
                CloseCirque();
                OneSwitchMouse.Properties.Settings.Default.Save();
                actHook.Stop();
            }
            catch
            {
            }
        }

        /* tactix */
        private void timerCirque_Tick(object sender, EventArgs e)
        {
            // GetData fills all three values, but only Z, how close the finger is, is used.
            long X = 0;
            long Y = 0;
            long Z = 0;

            // When Tactix is not ticked, the pad is not read and TouchClass is left as it is.
            if (checkBoxTactix.Checked)
            {
                /* variable used for when sucking using the puff straw, prevents the touchpad from showing a finger there */
                OneSwitchMouse.TouchClass.KillMouseInput = OneSwitchMouse.TouchClass.Touching;
                
                /* get z value from tactix */
                GetData(ref X, ref Y, ref Z);

                /* if Not touching and the z value is greater than 15, (close to pad)*/
                if ((OneSwitchMouse.TouchClass.Touching == false) && (Z > 15))
                    SwitchDown();

                /* if touching and the z value is lower than 15, finger is off touchpad */
                if ((OneSwitchMouse.TouchClass.Touching == true) && (Z <= 15))
                {
                    // On release, KillMouseInput is forced to true for the release itself, even
                    // though Touching was still true when it was copied above.
                    OneSwitchMouse.TouchClass.KillMouseInput = true;
                    SwitchUp();
                }

                // Touching records whether this sample was above the threshold. The next tick
                // compares with it, so a finger moving from Z 10 to Z 20 calls SwitchDown once,
                // and moving back to 15 or below calls SwitchUp once.
                if (Z > 15)
                    OneSwitchMouse.TouchClass.Touching = true;
                else
                    OneSwitchMouse.TouchClass.Touching = false;
            }
        }

        /// <summary>
        /// Forces the clicked style button to become checked. Through its binding, this also
        /// updates the Style2 setting.
        /// </summary>
        private void radioButtonStyle2_Click(object sender, EventArgs e)
        {
            try
            {
                this.radioButtonStyle2.Checked = true;  
            }
            catch
            {
            }
        }

        private void radioButtonStyle3_Click(object sender, EventArgs e)
        {
            try
            {
                this.radioButtonStyle3.Checked = true;
            }
            catch
            {
            }
        }

        private void radioButtonStyle1_Click(object sender, EventArgs e)
        {
            try
            {
                this.radioButtonStyle1.Checked = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs once, 20 ms after a hooked press enables it. The timer is disabled before
        /// SwitchDown so it cannot fire again unless the hook enables it.
        /// </summary>
        private void SwitchdownTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                SwitchdownTimer.Enabled = false;
                SwitchDown();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs once, 20 ms after a hooked release enables it. It is disabled first, in the same
        /// way as the down timer.
        /// </summary>
        private void SwitchupTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                SwitchupTimer.Enabled = false;
                SwitchUp();
            }
            catch
            {
            }
        }    
   }
}
