/*
 * The player's user settings: picture, warning, ratio and window position.
 */
namespace BelsaRa.Properties
{
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance serves the whole program through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Each typed getter casts the stored value, so a setting's declared type must stay the
        /// same as the type its value was saved with.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double Brightness
        {
            get { return (double)this["Brightness"]; }
            set { this["Brightness"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Contrast
        {
            get { return (double)this["Contrast"]; }
            set { this["Contrast"] = value; }
        }

        /// <summary>
        /// own3dwarning starts true, and the picture settings start at 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool own3dwarning
        {
            get { return (bool)this["own3dwarning"]; }
            set { this["own3dwarning"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool KeepRatio
        {
            get { return (bool)this["KeepRatio"]; }
            set { this["KeepRatio"] = value; }
        }

        /// <summary>
        /// Top and Left both start at 100, and changes last only once Save is called on the
        /// instance.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public double Top
        {
            get { return (double)this["Top"]; }
            set { this["Top"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double Left
        {
            get { return (double)this["Left"]; }
            set { this["Left"] = value; }
        }
    }
}
