/*
 * The user-scoped settings that MainForm's controls are bound to, saved per user by Save.
 */
using System.Configuration;

namespace OneSwitchMouse.Properties
{
    /// <summary>
    /// Each property stores its value through the base indexer under a string key equal to its own
    /// name, so renaming a property without also changing its key breaks the lookup.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance is created when the type is first used and wrapped by Synchronized,
        /// so reads and writes from several threads are serialized; Default returns only this
        /// object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// When no value is stored for the user, the default string is converted to the property's
        /// type, so "5" becomes the int 5.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public int AcceptanceScanning
        {
            // The cast assumes the stored object is an int and throws InvalidCastException
            // otherwise.
            get { return (int)this["AcceptanceScanning"]; }
            set { this["AcceptanceScanning"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int MouseSpeed
        {
            get { return (int)this["MouseSpeed"]; }
            set { this["MouseSpeed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int MouseAcceleration
        {
            get { return (int)this["MouseAcceleration"]; }
            set { this["MouseAcceleration"] = value; }
        }

        /// <summary>
        /// Of the seven input flags, only Input0 and InputSpace start true; the rest start false
        /// until the user changes them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Input0
        {
            get { return (bool)this["Input0"]; }
            set { this["Input0"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Input1
        {
            get { return (bool)this["Input1"]; }
            set { this["Input1"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool InputSpace
        {
            get { return (bool)this["InputSpace"]; }
            set { this["InputSpace"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InputEnter
        {
            get { return (bool)this["InputEnter"]; }
            set { this["InputEnter"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InputMouse1
        {
            get { return (bool)this["InputMouse1"]; }
            set { this["InputMouse1"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InputMouse2
        {
            get { return (bool)this["InputMouse2"]; }
            set { this["InputMouse2"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InputMouse3
        {
            get { return (bool)this["InputMouse3"]; }
            set { this["InputMouse3"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseTactix
        {
            get { return (bool)this["UseTactix"]; }
            set { this["UseTactix"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PlaySounds
        {
            get { return (bool)this["PlaySounds"]; }
            set { this["PlaySounds"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowCrosshairs
        {
            get { return (bool)this["ShowCrosshairs"]; }
            set { this["ShowCrosshairs"] = value; }
        }

        /// <summary>
        /// StyleDefault starts true while Style2 and Style3 start false, so a fresh profile has
        /// exactly one style set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool StyleDefault
        {
            get { return (bool)this["StyleDefault"]; }
            set { this["StyleDefault"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Style2
        {
            get { return (bool)this["Style2"]; }
            set { this["Style2"] = value; }
        }

        /// <summary>
        /// This class does not stop more than one style flag from being true; that is left to the
        /// code that writes them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Style3
        {
            // Assigning here changes only the in-memory value, which is lost at exit unless Save
            // is called afterwards.
            get { return (bool)this["Style3"]; }
            set { this["Style3"] = value; }
        }
    }
}
