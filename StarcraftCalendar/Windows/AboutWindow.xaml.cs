/*
 * Shows a read-only about text that the constructor builds, including the running assembly's
 * four-part version number. It logs when the window is created and again when its button closes
 * it. DragWindow moves the window with the mouse.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        /// <summary>
        /// The logger is keyed to the declaring type, so its entries carry this class's name.
        /// </summary>
        private static readonly log4net.ILog Log =
                  log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public AboutWindow()
        {
            InitializeComponent();
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            aboutText.Text = "Hey There!\r\n" +
                    "This is the v." + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision + " of Starcraft Calendar.\r\n" +
                    "Created by Alex \"Quasar\" Doe in Visual Stuido 2010 using WPF and C# on .Net 4.0 platform.\r\n\r\n" +
                    "Starcraft 2, Battle.net and Blizzard Entertainment are trademarks or registered trademarks of Blizzard Entertainment in the U.S. and/or other countries. ScCalendar is just a fan work and not endorsed by or affiliated with Blizzard Entertainment.\r\n\r\n" +
                    "Big thanks to Jordan for helping me since the early beta versions and being my one and only sidekick! [BIG]THANK YOU MAN![/BIG] \r\n\r\n" +
                    "Starcraft2 Icons by IconMaker , http://iconmaker.example/\r\n\r\n" +
                    "Starcraft Style Cursors by CursorMaker , http://cursormaker.example/art/Starcraft-2-Cursor-Set-156170219\r\n\r\n" +
                    "Also thanks to TeamLiquid for their awesome community and calendar which made all these possible.\r\n\r\n" +
                    "TelriRixFloe is a reskinned and improved version of Floe Chat which is created by ChatMaker ( floe.codeplex.com ).\r\n";
            Log.Info("About Window Created");
        }
        /// <summary>
        /// DragMove needs the left mouse button held down when it is called, so this fits a
        /// left-button press handler.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }



        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Close runs first, so the closed message is logged only after Close returns.
            Close();
            Log.Info("About Window Closed");
        }
    }
}
