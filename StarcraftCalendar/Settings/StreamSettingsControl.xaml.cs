/*
 * Streams settings page: stream notifications, favourites only, the player to watch in and the
 * check interval, bound to the settings that Apply saves.
 */
namespace StarcraftCalendar.Settings.Windows.SettingsWindow
{
    public partial class StreamSettingsControl
    {
        public StreamSettingsControl()
        {
            InitializeComponent();
        }
    }
}
