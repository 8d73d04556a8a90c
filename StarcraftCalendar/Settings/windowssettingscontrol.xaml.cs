/*
 * Builds a settings panel that lists each attached monitor in a drop-down and mirrors the per-user
 * Run registry value, which Windows uses to launch programs at sign-in, in a check box. Picking a
 * monitor stores its index in the app settings and in Cache.MainScreen, and toggling the box
 * writes or removes the value.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;

namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for WindowsSettingsControl.xaml
    /// </summary>
    public partial class WindowsSettingsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Opened writable so the check box handlers can set and delete the value.
        /// </summary>
        private RegistryKey rkApp = Registry.CurrentUser.OpenSubKey
  ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
        public WindowsSettingsControl()
        {
            InitializeComponent();

            foreach (Screen s in System.Windows.Forms.Screen.AllScreens)
            {
                ComboBoxItem c = new ComboBoxItem();
                c.Content = "   " + s.DeviceName;
                c.Style = (Style)this.FindResource("ScComboBoxItemStyle");

                // Items are added in Screen.AllScreens order, so a drop-down index is also a
                // screen index.
                ScreenDrop.Items.Add(c);
                if (s.DeviceName == Cache.MainScreen.DeviceName)
                {
                    // Setting the selection here raises SelectionChanged, which writes the stored
                    // screen index.
                    ScreenDrop.SelectedItem = c;
                }
            }

            if (rkApp.GetValue("StarcraftCalendar") == null)
            {
                startupcb.IsChecked = false;
            }
            else
            {
                // Changing to true raises Checked, which rewrites the value with this assembly's
                // current path.
                startupcb.IsChecked = true;
            }

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void ScreenDrop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Screen s = Screen.AllScreens[ScreenDrop.SelectedIndex];
            for (int i = 0; i < Screen.AllScreens.Count(); i++)
            {
                if (Screen.AllScreens[i].DeviceName == s.DeviceName)
                {
                    Properties.Settings.Default.Screen = i;
                    Cache.MainScreen = Screen.AllScreens[i];
                }
            }
        }

        private void checkBox3_Checked(object sender, RoutedEventArgs e)
        {
            rkApp.SetValue("StarcraftCalendar", Assembly.GetExecutingAssembly().Location);
        }

        private void checkBox3_Unchecked(object sender, RoutedEventArgs e)
        {
            // Passing false means no exception is thrown when the value is absent.
            rkApp.DeleteValue("StarcraftCalendar", false);
        }
    }
}
