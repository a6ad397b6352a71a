namespace Glass
{
    partial class MainForm
    {
		#region Windows Form Designer generated code
	
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.OpenFileDialog OpenFileDialog;
 
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.Timer ApplicationTimer;
        private GlassButton tmpButton;
        private System.Windows.Forms.Panel pnlKeyboard;
        private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.ToolStripMenuItem speakToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem speakOnHoverToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
		private System.Windows.Forms.Timer tmrHover;
		private System.Windows.Forms.Timer NudgeTimer;
		private System.Windows.Forms.ToolStripMenuItem editkeyToolStripMenuItem;
		private System.Windows.Forms.Timer ScanTimer;
		private LogicNP.ShellObjects.Resizer resizer;
		private System.Windows.Forms.Timer timerCirque;
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.Label HighlightBar;
		private System.Windows.Forms.Panel panelCommInput;
		private System.Windows.Forms.RichTextBox textBoxCommInput;
		private Multimedia.Timer timerVEP;
		private System.Windows.Forms.Label VEP3;
		private System.Windows.Forms.Label VEP2;
		private System.Windows.Forms.Label VEP1;
		private System.Windows.Forms.Label VEP0;
        private System.Windows.Forms.Timer timerCrossHairs;
		#endregion
	}
}
