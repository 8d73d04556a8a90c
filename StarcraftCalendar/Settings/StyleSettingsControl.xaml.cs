/*
 * Style settings page with no logic beyond loading its XAML markup.
 */
namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for StyleSettingsControl.xaml
    /// </summary>
    public partial class StyleSettingsControl
    {
        public StyleSettingsControl()
        {
            InitializeComponent();
        }
    }
}
