/*
 * The settings of the keyboard: the window scaling that MainForm keeps for the next keyboard (per
 * user), and the values SettingsClass.InitialiseSettings loads, which a user changes in the
 * applicationSettings of Glass.exe.config beside the program.
 */
using System.Configuration;

namespace OSKA.Properties
{
    /// <summary>
    /// Each property stores its value in ApplicationSettingsBase under a string key equal to its
    /// own name; when the config file gives no value, the DefaultSettingValue string is converted
    /// to the property's type.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Created once by the static initializer and wrapped by Synchronized so access to the one
        /// instance is locked; every caller of Default shares it, so a value set through one
        /// reference is seen by all.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            // Returns the same wrapped instance on each call, never a new one, so SettingsClass
            // and MainForm read from one store.
            get { return defaultInstance; }
        }

        /// <summary>
        /// User-scoped, so unlike the settings below a Save call can write a changed value back for
        /// the current user; both scalings start at 1.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double XScaling
        {
            // The indexer returns object, so the getter unboxes; the key must match the property
            // name exactly, since an unknown name makes ApplicationSettingsBase throw
            // SettingsPropertyNotFoundException.
            get { return (double)this["XScaling"]; }
            // The setter only changes the in-memory value; it reaches the user's file only if Save
            // is called afterwards.
            set { this["XScaling"] = value; }
        }

        /// <summary>
        /// Kept separately from XScaling, so the two axes can hold different factors.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double YScaling
        {
            get { return (double)this["YScaling"]; }
            set { this["YScaling"] = value; }
        }

        /// <summary>
        /// Application-scoped: the value comes from the applicationSettings section, and Save does
        /// not write these back, so the setter only changes the value for the running process.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int InputMethod
        {
            get { return (int)this["InputMethod"]; }
            set { this["InputMethod"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int MouseOption
        {
            get { return (int)this["MouseOption"]; }
            set { this["MouseOption"] = value; }
        }

        /// <summary>
        /// Of the int settings, HoverTime (3), TouchPadSensitivity (5), ScanningOptionSpeed (4) and
        /// Sensitivity (15) have defaults other than 0 or 1.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("3")]
        public int HoverTime
        {
            get { return (int)this["HoverTime"]; }
            set { this["HoverTime"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int TouchPadOption
        {
            get { return (int)this["TouchPadOption"]; }
            set { this["TouchPadOption"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int TouchPadOptionTap
        {
            get { return (int)this["TouchPadOptionTap"]; }
            set { this["TouchPadOptionTap"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("5")]
        public int TouchPadSensitivity
        {
            get { return (int)this["TouchPadSensitivity"]; }
            set { this["TouchPadSensitivity"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int ScanningOption
        {
            get { return (int)this["ScanningOption"]; }
            set { this["ScanningOption"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int ScanningOptionSwitches
        {
            get { return (int)this["ScanningOptionSwitches"]; }
            set { this["ScanningOptionSwitches"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("4")]
        public int ScanningOptionSpeed
        {
            get { return (int)this["ScanningOptionSpeed"]; }
            set { this["ScanningOptionSpeed"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int TimeOutScanning
        {
            get { return (int)this["TimeOutScanning"]; }
            set { this["TimeOutScanning"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int RowsThenColumns
        {
            get { return (int)this["RowsThenColumns"]; }
            set { this["RowsThenColumns"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int KeyboardOption
        {
            get { return (int)this["KeyboardOption"]; }
            set { this["KeyboardOption"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int JoystickOption
        {
            get { return (int)this["JoystickOption"]; }
            set { this["JoystickOption"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int JoystickOptionGrid
        {
            get { return (int)this["JoystickOptionGrid"]; }
            set { this["JoystickOptionGrid"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int MouseGridType
        {
            get { return (int)this["MouseGridType"]; }
            set { this["MouseGridType"] = value; }
        }

        /// <summary>
        /// Separate from TouchPadSensitivity above, which has its own key and a default of 5.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("15")]
        public int Sensitivity
        {
            get { return (int)this["Sensitivity"]; }
            set { this["Sensitivity"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int HighlightStyle
        {
            get { return (int)this["HighlightStyle"]; }
            set { this["HighlightStyle"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int InitialAltTab
        {
            get { return (int)this["InitialAltTab"]; }
            set { this["InitialAltTab"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int ShowCrossHairs
        {
            get { return (int)this["ShowCrossHairs"]; }
            set { this["ShowCrossHairs"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int CaptureMouse
        {
            get { return (int)this["CaptureMouse"]; }
            set { this["CaptureMouse"] = value; }
        }

        /// <summary>
        /// From here the five int settings CanTakeFocus, ShowRightClick, KeyboardPosition,
        /// LearnNewWords and LearnWordOrder default to 1 rather than 0.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int CanTakeFocus
        {
            get { return (int)this["CanTakeFocus"]; }
            set { this["CanTakeFocus"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int ShowRightClick
        {
            get { return (int)this["ShowRightClick"]; }
            set { this["ShowRightClick"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int KeyboardPosition
        {
            get { return (int)this["KeyboardPosition"]; }
            set { this["KeyboardPosition"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int LearnNewWords
        {
            get { return (int)this["LearnNewWords"]; }
            set { this["LearnNewWords"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int LearnWordOrder
        {
            get { return (int)this["LearnWordOrder"]; }
            set { this["LearnWordOrder"] = value; }
        }

        /// <summary>
        /// The key keeps the same spelling as the property and as the field in SettingsClass;
        /// renaming one without the others breaks the lookup or the copy.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int CaptialiseOnKeys
        {
            get { return (int)this["CaptialiseOnKeys"]; }
            set { this["CaptialiseOnKeys"] = value; }
        }

        /// <summary>
        /// The default string is converted through Color's type converter, so "Red" yields
        /// Color.Red; the getter then unboxes the Color struct.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("Red")]
        public System.Drawing.Color HighlightColour
        {
            get { return (System.Drawing.Color)this["HighlightColour"]; }
            set { this["HighlightColour"] = value; }
        }

        /// <summary>
        /// Copied into SettingsClass.StartupFileName only while that field is empty; the default
        /// names a file with no folder part.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("default.xml")]
        public string StartupFileName
        {
            get { return (string)this["StartupFileName"]; }
            set { this["StartupFileName"] = value; }
        }

        /// <summary>
        /// Always copied into SettingsClass.PredictionFileName, with prediction.txt as the value
        /// when the config file sets none.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("prediction.txt")]
        public string PredictionFileName
        {
            get { return (string)this["PredictionFileName"]; }
            set { this["PredictionFileName"] = value; }
        }
    }
}
