/*
 * The settings MainForm and the Touchpad form read while they run. InitialiseSettings loads them from
 * the saved settings; a keyboard named on the command line (already in StartupFileName) wins.
 */
using System.Drawing;

namespace Glass
{
    /// <summary>
    /// Holds one copy of each setting in static fields, so every form reads the same values without
    /// going through Settings.Default; the fields are only filled when InitialiseSettings runs, and
    /// before that the ints read 0 and HighlightColour is the empty Color.
    /// </summary>
    public static class SettingsClass
    {
        public static int InputMethod;
        public static int MouseOption;
        public static int HoverTime;
        public static int TouchPadOption;
        public static int TouchPadOptionTap;
        public static int TouchPadSensitivity;
        public static int ScanningOption;
        public static int ScanningOptionSwitches;
        public static int ScanningOptionSpeed;
        public static int TimeOutScanning;
        public static int RowsThenColumns;
        public static int KeyboardOption;
        public static int JoystickOption;
        public static int JoystickOptionGrid;
        public static int MouseGridType;
        public static int Sensitivity;
        public static int HighlightStyle;
        public static int InitialAltTab;
        public static int ShowCrossHairs;
        public static int CaptureMouse;
        public static int CanTakeFocus;
        public static int ShowRightClick;
        public static int KeyboardPosition;
        public static int LearnNewWords;
        public static int LearnWordOrder;
        public static int CaptialiseOnKeys;
        public static Color HighlightColour;
        /// <summary>
        /// Starts as the empty string, not null, so the Length test in InitialiseSettings can run;
        /// any name put here before that call is kept.
        /// </summary>
        public static string StartupFileName = "";
        public static string PredictionFileName = "";

        public static void InitialiseSettings()
        {
            // Each property read below goes through the shared Settings instance and copies the
            // value once; later changes there are not seen here unless InitialiseSettings runs
            // again.
            OSKA.Properties.Settings saved = OSKA.Properties.Settings.Default;
            InputMethod = saved.InputMethod;
            MouseOption = saved.MouseOption;
            HoverTime = saved.HoverTime;
            TouchPadOption = saved.TouchPadOption;
            TouchPadOptionTap = saved.TouchPadOptionTap;
            TouchPadSensitivity = saved.TouchPadSensitivity;
            ScanningOption = saved.ScanningOption;
            ScanningOptionSwitches = saved.ScanningOptionSwitches;
            ScanningOptionSpeed = saved.ScanningOptionSpeed;
            TimeOutScanning = saved.TimeOutScanning;
            RowsThenColumns = saved.RowsThenColumns;
            KeyboardOption = saved.KeyboardOption;
            JoystickOption = saved.JoystickOption;
            JoystickOptionGrid = saved.JoystickOptionGrid;
            MouseGridType = saved.MouseGridType;
            Sensitivity = saved.Sensitivity;
            HighlightStyle = saved.HighlightStyle;
            InitialAltTab = saved.InitialAltTab;
            ShowCrossHairs = saved.ShowCrossHairs;
            CaptureMouse = saved.CaptureMouse;
            CanTakeFocus = saved.CanTakeFocus;
            ShowRightClick = saved.ShowRightClick;
            KeyboardPosition = saved.KeyboardPosition;
            LearnNewWords = saved.LearnNewWords;
            LearnWordOrder = saved.LearnWordOrder;
            CaptialiseOnKeys = saved.CaptialiseOnKeys;
            HighlightColour = saved.HighlightColour;
            // Unlike StartupFileName, this is always taken from the saved settings, so a value set
            // here earlier is overwritten.
            PredictionFileName = saved.PredictionFileName;
            // For example, with no command-line name the field is still empty and takes the saved
            // default.xml unless the config file names another; with my.xml already set it stays
            // my.xml.
            if (StartupFileName.Length == 0)
            {
                StartupFileName = saved.StartupFileName;
            }
        }
    }
}
