/*
 * Shows a menu that slides up from the bottom right of Cache.MainScreen's working area and slides
 * 288 units right before closing. Most launcher buttons go through OpenWindow, which starts the
 * slide-out and then either brings forward an open window of the requested type or creates one.
 * Unless menualwaysopen is set, a timer started in the constructor begins the same slide-out after
 * menufade seconds. Cache.MenuWindow is cleared when the menu closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using log4net;
using StarcraftCalendar.Properties;
using StarcraftCalendar.Settings;
using StarcraftCalendar.Windows;

namespace StarcraftCalendar
{
    /// <summary>
    /// Interaction logic for MenuWindow.xaml
    /// </summary>
    public partial class MenuWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MenuWindow()
        {
            InitializeComponent();
            
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");

            int height = 532;

            // Base height is 532 units; the update button, shown only when Cache.GotUpdate is set,
            // raises it to 578.
            if(Cache.GotUpdate)
            {
                UpdateButton.Visibility = Visibility.Visible;
                height = 532 + 46;
            }
           
            // working resolution, to create the window from the bottom
            var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);

            // Maps DPI to a percentage: 144 gives 150, 120 gives 125, anything else gives 100.
            int intResolutionMultiplierX = ((int)graphics.DpiY == 144) ? 150 : ((int)graphics.DpiY == 120) ? 125 : 100; //set resoltion mutliplier
            int intResolutionMultiplierY = ((int)graphics.DpiX == 144) ? 150 : ((int)graphics.DpiX == 120) ? 125 : 100; //set resoltion mutliplier
            graphics.Dispose();

            // Pixels are divided by the percentage to get units, and Top slides up by the window
            // height over 250 ms. For example, a 1080-pixel working area at 144 DPI gives 1080 *
            // 100 / 150 = 720, so Top goes from 720 to 188. Integer division drops fractions.
            var animation = new DoubleAnimation
                                {
                                    From = Cache.MainScreen.WorkingArea.Height * 100 / intResolutionMultiplierY,
                                    To =
                                        (Cache.MainScreen.WorkingArea.Height * 100 / intResolutionMultiplierY) -
                                        height,
                                    Duration = TimeSpan.FromMilliseconds(250)
                                };

            BeginAnimation(TopProperty, animation);

            System.Drawing.Rectangle workingArea = Cache.MainScreen.WorkingArea;

            // Places the window 285 units left of the working area's right edge; the Top set next
            // equals the animation's end value, which the held animation keeps in place.
            Left = workingArea.Left + (Cache.MainScreen.WorkingArea.Width * 100 / intResolutionMultiplierX) - 285;
            Top = workingArea.Top + (Cache.MainScreen.WorkingArea.Height * 100 / intResolutionMultiplierY) - height;

            Log.Debug("MenuWindow Created");

            // Height is in units already, the same units as the slide offset.
            Height = height;

            DispatcherTimer fadeTimer;
            // Menufade is truncated to whole seconds; the timer stops when the menu closes.
            if (Properties.Settings.Default.menualwaysopen == false)
            {
                fadeTimer = new DispatcherTimer();

                fadeTimer.Tick += FadeTimer_Tick;
                fadeTimer.Interval = new TimeSpan(0, 0, 0, (int) Properties.Settings.Default.menufade);
                fadeTimer.Start();
                Closed += delegate { fadeTimer.Stop(); };
            }
        }

        /// <summary>
        /// Scales units by the diagonal of the visual's device transform and truncates, so 100
        /// units at scale 1.5 give 150 pixels. The visual must have a presentation source, because
        /// FromVisual's result is used directly.
        /// </summary>
        public void TransformToPixels(Visual visual, double unitX, double unitY, out int pixelX, out int pixelY)
        {
            Matrix matrix = PresentationSource.FromVisual(visual).CompositionTarget.TransformToDevice;
            pixelX = (int)(matrix.M11 * unitX);
            pixelY = (int)(matrix.M22 * unitY);
        }

        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            Animate();
        }

        /// <summary>
        /// Does nothing when menualwaysopen is set, so buttons then leave the menu open; otherwise
        /// the window closes once the 150 ms slide completes.
        /// </summary>
        private void Animate()
        {
            if (Properties.Settings.Default.menualwaysopen == false)
            {
                var animation = new DoubleAnimation
                                    {From = Left, To = Left + 288, Duration = TimeSpan.FromMilliseconds(150)};

                animation.Completed += CloseIt;

                BeginAnimation(LeftProperty, animation);
            }
        }

        private void CloseIt(object sender, EventArgs eventArgs)
        {
            Close();
        }

        /// <summary>
        /// Slides out even with menualwaysopen set, then closes, clears Cache.MenuWindow and calls
        /// Utility.RefreshAll.
        /// </summary>
        [PreEmptive.Attributes.Feature("Refresh Notifications")]
        private void Refresh_Notifications(object sender, RoutedEventArgs e)
        {
            var animation = new DoubleAnimation
                                {From = Left, To = Left + 288, Duration = TimeSpan.FromMilliseconds(150)};

            animation.Completed += CloseAndRefresh;

            BeginAnimation(LeftProperty, animation);
        }

        private void CloseAndRefresh(object sender, EventArgs e)
        {
            Close();
            Cache.MenuWindow = null;
            Utility.RefreshAll();
        }

        private void Show_Calendar(object sender, RoutedEventArgs e)
        {
            OpenWindow(typeof(Windows.NewCalendar));
        }

        private void Show_Rss(object sender, RoutedEventArgs e)
        {
            OpenWindow(typeof(FullRSS));
        }

        private void Show_Streams(object sender, RoutedEventArgs e)
        {
            OpenWindow(typeof(Windows.NewStreamsWindow));
        }

        [PreEmptive.Attributes.Feature("Show Chat")]
        private void Show_Chat(object sender, RoutedEventArgs e)
        {
            Animate();

            // The chat executable is looked up in a Chat folder beside the running assembly and
            // started directly, not through the shell; a failed Start throws out of this handler.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;

            var directoryName = System.IO.Path.GetDirectoryName(path);

            var chatProcess = new Process
            {
                StartInfo = { FileName = directoryName + @"/Chat/Floe.exe"}
            };
            chatProcess.StartInfo.UseShellExecute = false;

            chatProcess.Start();
            chatProcess.Dispose();
        }

        [PreEmptive.Attributes.Feature("Show Settings")]
        private void Show_Settings(object sender, RoutedEventArgs e)
        {
            OpenWindow(typeof(SettingsWindow));
        }

        [PreEmptive.Attributes.Feature("Show About")]
        private void Show_About(object sender, RoutedEventArgs e)
        {
            OpenWindow(typeof(AboutWindow));
        }

        private void CloseAll(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Ends the whole application, not just this menu.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// A right click closes the menu even when menualwaysopen is set.
        /// </summary>
        private void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var animation = new DoubleAnimation
                                {From = Left, To = Left + 288, Duration = TimeSpan.FromMilliseconds(150)};

            animation.Completed += CloseIt;

            BeginAnimation(LeftProperty, animation);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Cache.MenuWindow = null;
        }

        [PreEmptive.Attributes.Feature("Quick Settings : Notifications")]
        private void NotSettingChanged(object sender, MouseButtonEventArgs e)
        {
            // Flips the in-memory value only; nothing here calls Save.
            if (Properties.Settings.Default.ShowNotification)
            {
                Properties.Settings.Default.ShowNotification = false;
            }
            else
            {
                Properties.Settings.Default.ShowNotification = true;
            }
        }

        [PreEmptive.Attributes.Feature("Quick Settings : Sound")]
        private void VolSettingChanged(object sender, MouseButtonEventArgs e)
        {
            if (Properties.Settings.Default.PlaySound) 
                Properties.Settings.Default.PlaySound = false;
            else
                Properties.Settings.Default.PlaySound = true;
        }

        private void Go_Update(object sender, RoutedEventArgs e)
        {
            Process.Start("http://updates.example/");
        }

        private void ShowFeedback(object sender, MouseButtonEventArgs e)
        {
            this.OpenWindow(typeof(Windows.FeedbackWindow));
        }

        /// <summary>
        /// Matches on exact runtime type, so a subclass of windowType is not found. A match is
        /// activated and restored to Normal, and no second window is made. Otherwise one is built
        /// with the parameterless constructor, hooked to WindowClosing and shown. Any exception,
        /// such as a missing constructor, is logged and swallowed.
        /// </summary>
        public void OpenWindow(Type windowType)
        {
            Animate();

            try
            {
                foreach (var item in Application.Current.Windows)
                {
                    if (item.GetType() == windowType)
                    {
                        ((Window)item).Activate();
                        ((Window)item).WindowState = WindowState.Normal;
                        return;
                    }
                }

                //only if window isnt found!
                Log.Info(windowType.Name + " Created");
                var window = (Window)Activator.CreateInstance(windowType);
                window.Closing += WindowClosing;
                window.Show();
            }
            catch (Exception ee)
            {
                Log.Error(ee);
            }
        }

        public void WindowClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Each window that OpenWindow created forces a garbage collection when closing, before
            // its type name is logged.
            GC.Collect();
            Log.Info(sender.GetType().Name + " Closed");
        }
    }
}
