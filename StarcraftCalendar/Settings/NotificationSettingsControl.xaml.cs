/*
 * Hosts the notification settings fields and, on construction, opens the current user's Windows
 * Run registry key for writing.
 */
using Microsoft.Win32;

namespace StarcraftCalendar.Settings
{
    public partial class NotificationSettingsControl
    {
        private RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

        public NotificationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
