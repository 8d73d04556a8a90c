/*
 * Starts the tray application: log4net from the .config, the shipped feed list copied to the
 * user's TelriRix folder when it is not there yet, the version check and first refresh through
 * Utility.StartItAll, and the tray icon that opens the menu on the click that showNotClick names
 * ("" for a double click, "Left" or "Right" for a single one).
 */
using System.IO;
using System.Windows;
using System.Windows.Forms;
using log4net.Config;

namespace StarcraftCalendar
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            XmlConfigurator.Configure();

            Directory.CreateDirectory(Utility.GetAppDataFolder());
            if (!File.Exists(Utility.RssFeedsToList()))
                File.Copy(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "recfeedsource.xml"), Utility.RssFeedsToList());

            Cache.NotifyIcon.Icon = StarcraftCalendar.Properties.Resources.sc2;
            Cache.NotifyIcon.Text = "TelriRix";
            Cache.NotifyIcon.MouseClick += (o, args) => { if (args.Button.ToString() == StarcraftCalendar.Properties.Settings.Default.showNotClick) ShowMenu(); };
            Cache.NotifyIcon.MouseDoubleClick += (o, args) => { if (StarcraftCalendar.Properties.Settings.Default.showNotClick == "") ShowMenu(); };
            Cache.NotifyIcon.Visible = true;

            Utility.StartItAll();
        }

        private static void ShowMenu()
        {
            if (Cache.MenuWindow == null)
            {
                Cache.MenuWindow = new MenuWindow();
                Cache.MenuWindow.Show();
            }
            else
                Cache.MenuWindow.Activate();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Cache.NotifyIcon.Dispose();
        }
    }
}
