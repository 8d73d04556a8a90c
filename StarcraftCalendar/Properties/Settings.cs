/*
 * The tray application's user settings, with their defaults.
 */
namespace StarcraftCalendar.Properties
{
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance serves the whole program; App reads showNotClick through
        /// Default from the tray icon's click handlers.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The tests set this to ",GomTV" and ",BW"; once an event is cached, its Show flag is kept
        /// whatever this holds.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(",GomTV")]
        public string eventfilter
        {
            get { return (string)this["eventfilter"]; }
            set { this["eventfilter"] = value; }
        }

        /// <summary>
        /// Starts empty, so no stream is a favourite until one is added.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string favstreams
        {
            get { return (string)this["favstreams"]; }
            set { this["favstreams"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowNotification
        {
            get { return (bool)this["ShowNotification"]; }
            set { this["ShowNotification"] = value; }
        }

        /// <summary>
        /// Screen starts at 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int Screen
        {
            get { return (int)this["Screen"]; }
            set { this["Screen"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PlaySound
        {
            get { return (bool)this["PlaySound"]; }
            set { this["PlaySound"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool usenewplayer
        {
            get { return (bool)this["usenewplayer"]; }
            set { this["usenewplayer"] = value; }
        }

        /// <summary>
        /// The default of 300 is kept as an int, like RefreshTimer's 5.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("300")]
        public int streamtimerinterval
        {
            get { return (int)this["streamtimerinterval"]; }
            set { this["streamtimerinterval"] = value; }
        }

        /// <summary>
        /// App compares this with the clicked mouse button's name: "Left" or "Right" opens the menu
        /// on a single click of that button, and the default "" opens it on a double click; any
        /// other text leaves the menu opened by neither.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string showNotClick
        {
            get { return (string)this["showNotClick"]; }
            set { this["showNotClick"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool menualwaysopen
        {
            get { return (bool)this["menualwaysopen"]; }
            set { this["menualwaysopen"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("5")]
        public int RefreshTimer
        {
            get { return (int)this["RefreshTimer"]; }
            set { this["RefreshTimer"] = value; }
        }

        /// <summary>
        /// MaxNotNumber starts at 12.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("12")]
        public int MaxNotNumber
        {
            get { return (int)this["MaxNotNumber"]; }
            set { this["MaxNotNumber"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool usenewnotifications
        {
            get { return (bool)this["usenewnotifications"]; }
            set { this["usenewnotifications"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool usenewcalendar
        {
            get { return (bool)this["usenewcalendar"]; }
            set { this["usenewcalendar"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool showstreamnots
        {
            get { return (bool)this["showstreamnots"]; }
            set { this["showstreamnots"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool showjustfavoritestreams
        {
            get { return (bool)this["showjustfavoritestreams"]; }
            set { this["showjustfavoritestreams"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool sccursor
        {
            get { return (bool)this["sccursor"]; }
            set { this["sccursor"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool notsontop
        {
            get { return (bool)this["notsontop"]; }
            set { this["notsontop"] = value; }
        }

        /// <summary>
        /// notificationfade is an int while menufade is a double; the typed getters cast the stored
        /// value, so each declared type must stay as it is.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("10")]
        public int notificationfade
        {
            get { return (int)this["notificationfade"]; }
            set { this["notificationfade"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("5")]
        public double menufade
        {
            get { return (double)this["menufade"]; }
            set { this["menufade"] = value; }
        }

        /// <summary>
        /// ShowStartedMinAgo starts at 30.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("30")]
        public int ShowStartedMinAgo
        {
            get { return (int)this["ShowStartedMinAgo"]; }
            set { this["ShowStartedMinAgo"] = value; }
        }
    }
}
