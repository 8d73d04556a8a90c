/*
 * Starts the application: Main shows the splash screen, stores the command-line stream id and
 * title in static fields, adjusts the volume on Vista or 7, and runs the app. The Startup handler
 * then sets up error-level file logging and a handler that logs unhandled UI exceptions, lowers
 * the animation frame rate, loads the stream list, which blocks until it finishes or the user
 * declines a retry, and opens the player with the stored id and title.
 */
namespace BelsaRa
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.IO;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;
    using System.Reflection;
    using log4net.Layout;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Config;
    using log4net;
    using BelsaRa.Class;   
    using System.Windows.Controls;
    using BelsaRa.StreamPlayer;

   /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        // constants
        private const string SettingsConfigSectionName = "telririx.settings";


        /// <summary>
        /// Set in Main before Run and read in Application_Startup, which is why they are static.
        /// </summary>
        private static string id="";
        private static string title="";


        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //Setup logging location (common for all users)
            string logFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelriRix");
            //Define a log format
            PatternLayout logPattern = new log4net.Layout.PatternLayout("%date %-5level %message%newline");
            //Define the logging instance
            RollingFileAppender logFile = new RollingFileAppender();
            logFile.Layout = logPattern;
            logFile.File = logFolder + @"/Logs//LogFile.txt";
            logFile.AppendToFile = true;
            // With MaxSizeRollBackups at 0, log4net keeps no backup files and truncates the log
            // when it reaches 5 MB; the Error threshold drops every lower-level message.
            logFile.MaximumFileSize = "5MB";
            logFile.MaxSizeRollBackups = 0;
            logFile.Threshold = log4net.Core.Level.Error;
            logFile.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(logFile);


            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

            //Forcing 20 fps for a better performance (Especially in Integrated Video Cards)
            Timeline.DesiredFrameRateProperty.OverrideMetadata(
              typeof(Timeline),
              new FrameworkPropertyMetadata { DefaultValue = 20 }
            );

            // Runs on the UI thread and blocks until the list is loaded or the user declines to
            // retry.
            Class.Utility.GetAndLoadDataStatic();

            // A declined retry has started the shutdown; so has a player with no stream to play.
            if (this.Dispatcher.HasShutdownStarted)
            {
                return;
            }
            var player = new StreamPlayer.StreamPlayer(id,title);
            if (!this.Dispatcher.HasShutdownStarted)
            {
                player.Show();
            }

        }

        [STAThread]
        public static void Main(string[] args)
        {

            SplashScreen splash = new SplashScreen("BelsaRaSplashScreen.png");
            // Passing true makes the splash close by itself once the application has loaded.
            splash.Show(true);

            // If the first argument contains "youtube", a second argument, when given, is the title;
            // otherwise only the id is taken, and the player finds the stream by its DataLink.
            if (args.Count() > 0)
            {
                if (!args[0].Contains("youtube"))
                {
                    id = args[0];
                }
                else
                {
                    id = args[0];
                    title = args.Count() > 1 ? args[1] : "";
                }


            }
            else
            {
                id = "";
            }


            string osName = Utility.getOSLegacy();
            if (osName == "Vista" || osName == "7")
            {                
                AudioMixerHelper.SetVolume(65000);
            }
            XmlConfigurator.Configure();


            ILog logger = LogManager.GetLogger(typeof(App));
            logger.Debug("Hello World!");
            App app = new App();
            app.InitializeComponent();
            app.Run();

        }

        /// <summary>
        /// Logs each unhandled UI-thread exception and marks it handled so the application keeps
        /// running instead of terminating.
        /// </summary>
        public static void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Error(e.Exception);
            e.Handled = true;
        }
    }
}
