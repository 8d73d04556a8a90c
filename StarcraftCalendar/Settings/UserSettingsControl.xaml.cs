/*
 * Settings page that maps the stored notification-click choice to a three-item dropdown and links
 * a slider to the volume from AudioMixerHelper, scaled by 650. Dropdown changes are saved at once,
 * and the slider writes the volume as it moves.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using StarcraftCalendar.Class;
using BelsaRa.Class;
using StarcraftCalendar.Properties;

namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for UserSettingsControl.xaml
    /// </summary>
    public partial class UserSettingsControl
    {
        public UserSettingsControl()
        {
            // The stored value is read before InitializeComponent. Only "", "Left" and "Right"
            // select an item; any other value leaves the dropdown's selection unchanged.
            var click = Properties.Settings.Default.showNotClick;
            InitializeComponent();
            
            var volume = AudioMixerHelper.GetVolume();
            slider1.Value = volume / 650;

            if (click == "") { ClickDrop.SelectedIndex = 0; }
            if (click == "Left") { ClickDrop.SelectedIndex = 1; }
            if (click == "Right") { ClickDrop.SelectedIndex = 2; }
        }

        private void ClickDrop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 stores Left and index 0 stores an empty string. Any other index, including
            // -1 for no selection, stores Right.
            if (ClickDrop.SelectedIndex != 0)
            {
                Properties.Settings.Default.showNotClick = ClickDrop.SelectedIndex == 1 ? "Left" : "Right";
            }
            else if (ClickDrop.SelectedIndex == 0)
            {
                Properties.Settings.Default.showNotClick = "";
            }

            Properties.Settings.Default.Save();
        }

        private void slider1_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider shows volume / 650 and writes back 650 * value truncated, so a value of
            // 0.5 sets 325.
            AudioMixerHelper.SetVolume((int)(650 * ((Slider)sender).Value));
        }

        /// <summary>
        /// Maps true to 1 and false to 0, and maps any nonzero int back to true. The value must be
        /// a boxed bool or int, or the cast throws.
        /// </summary>
        public class BoolToRunConverter : IValueConverter
        {
            public object Convert(object value,
                                  System.Type targetType,
                                  object parameter,
                                  CultureInfo culture)
            {
                bool toggleValue = (bool)value;
                return toggleValue ? 1 : 0;
            }

            public object ConvertBack(object value,
                                      System.Type targetType,
                                      object parameter,
                                      CultureInfo culture)
            {
                int toggleValue = (int)value;
                return (toggleValue != 0);
            }


        }
    }
}
