/*
 * Window settings page with no logic beyond loading its XAML markup.
 */
namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for WindowsSettingsControl.xaml
    /// </summary>
    public partial class WindowsSettingsControl
    {
        public WindowsSettingsControl()
        {
            InitializeComponent();
        }
    }
}
