/*
 * Settings window that fills grdSettings with six pages and shows only the one whose index equals
 * lstCategories.SelectedIndex. Apply saves the settings and Cancel reloads them, and each clears
 * Cache.SettingsWindow before closing. Changes that a page saves itself, such as the click choice,
 * survive Cancel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using log4net;

namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SettingsWindow()
        {
            InitializeComponent();
            LoadElements();

            // Falls back to the first page when nothing is selected after loading.
            if (lstCategories.SelectedIndex < 0)
                lstCategories.SelectedIndex = 0;

            Log.Info("Settings Window Created");
        }

        public SettingsWindow(int tab)
        {
            InitializeComponent();
            LoadElements();

            // The visibility loop also runs here so the chosen page shows; a tab outside 0 to 5
            // collapses every page.
            lstCategories.SelectedIndex = tab;

            for (int i = 0; i < grdSettings.Children.Count; i++)
                grdSettings.Children[i].Visibility = i == lstCategories.SelectedIndex
                                                          ? System.Windows.Visibility.Visible
                                                          : System.Windows.Visibility.Collapsed;

            Log.Info("Settings Window Created with Id");
        }

        private void LoadElements()
        {
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            versionlbl.Content = "TelriRix " + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision;
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");

            // Order matters: category i shows child i, so this order must stay aligned with the
            // category list.
            grdSettings.Children.Add(new UserSettingsControl());
            grdSettings.Children.Add(new WindowsSettingsControl());
            grdSettings.Children.Add(new Windows.SettingsWindow.StreamSettingsControl());
            grdSettings.Children.Add(new RssSettingsControl());
            grdSettings.Children.Add(new NotificationSettingsControl());
            grdSettings.Children.Add(new StyleSettingsControl());

            Log.Info("Settings Window Elements Loaded");
        }

        private void btnApply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            Cache.SettingsWindow = null;
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reload replaces unsaved in-memory values with the stored ones, undoing edits made
            // since the last Save.
            Properties.Settings.Default.Reload();
            Cache.SettingsWindow = null;
            Log.Info("Settings Window Closed");
            Close();
        }

        private void lstCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            for (int i = 0; i < grdSettings.Children.Count; i++)
                grdSettings.Children[i].Visibility = i == lstCategories.SelectedIndex
                                                          ? System.Windows.Visibility.Visible
                                                          : System.Windows.Visibility.Collapsed;
        }

        private void SettingsWindow_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = e.NewFocus as TextBox;

            if (textBox == null) return;

            // When a non-empty text box gets focus with the caret at the start, the caret moves to
            // the end so that typing appends.
            if (textBox.Text.Length > 0 && textBox.CaretIndex == 0)
                textBox.CaretIndex = textBox.Text.Length;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if(e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        
    }

}
