/*
 * Shows the cached stream list next to a detail panel for one chosen stream, and lets the user
 * favourite the stream, watch it or open its page. On load, the detail panel is filled for the
 * first cached stream and ListP is bound to a sorted copy of Cache.CachedStreams. The panel stores
 * the chosen stream's Id in the streamid text block, and the favourite, watch and browser handlers
 * read it back from there to find the stream again. The favourite icon's opacity doubles as the
 * favourite state. Favourites are kept in the favstreams setting, which is saved when the close
 * button is used.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using StarcraftCalendar.Class;
using StarcraftCalendar.Settings;
using System.Reflection;
using log4net;
using PreEmptive.Attributes;

namespace StarcraftCalendar.Windows
{
    public partial class NewStreamsWindow
    {
        [Feature("Show New CachedStreams")]
        public NewStreamsWindow()
        {
            InitializeComponent();
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");
            // Set after InitializeComponent so it overrides any width given in the XAML.
            Width = 835;

        }

        /// <summary>
        /// One logger for the class, named after the declaring type found through reflection.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateLayout();
            // Fills the detail panel from the first cached stream; First throws on an empty cache,
            // so the cache must be loaded before this window is shown.
            this.StreamTagSelected(Cache.CachedStreams.First().Id);
            // Online streams come first because descending order on a bool puts true before false,
            // then favourites, then featured, then the highest viewer count, then title. For
            // example, of two online streams, a favourite with 10 viewers sorts above a
            // non-favourite with 500.
            ListP.ItemsSource = Cache.CachedStreams.OrderByDescending(x => x.Online).ThenByDescending(x => x.Favorited).ThenByDescending(x => x.Featured).ThenByDescending(x => x.CurrentViewerCount).ThenBy(x => x.Title).ToList();
        }


        private void GetAndLoadData()
        {
            StreamRepository.GetAndLoadDataStatic();
            Log.Info("GetAndLoadDataStatic() Completed");
        }

        private void RefreshStreamData(object sender, RoutedEventArgs routedEventArgs)
        {
            GetAndLoadData();
            UpdateLayout();
        }

        private void ListP_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var stream = ListP.SelectedItem as StreamInfo;
            if (stream != null) StreamTagSelected(stream.Id);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so presses of other buttons are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Persists favstreams and the other settings changed while this window was open,
            // before it closes.
            Properties.Settings.Default.Save();
            Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        public void UpdateLayout()
        {
            ListP.ItemsSource = null;
            ListP.ItemsSource = Cache.CachedStreams.OrderByDescending(x => x.Online).ThenByDescending(x => x.Favorited).ThenByDescending(x => x.Featured).ThenByDescending(x => x.CurrentViewerCount).ThenBy(x => x.Title).ToList();
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // Keeps a single settings window in Cache.SettingsWindow: the first click creates and
            // shows it, and later clicks bring the existing one to the front.
            if (Cache.SettingsWindow == null)
            {
                Cache.SettingsWindow = new SettingsWindow(2);
                Cache.SettingsWindow.Show();
            }
            else
            {
                Cache.SettingsWindow.Activate();
            }
        }

        private void StreamTagSelected(string id)
        {
            streamid.Text = id;
            var stream = Cache.CachedStreams.FirstOrDefault(x => x.Id == id);
            if (stream != null)
            {
                // ImageSourceConverter turns a non-empty LogoSource string into an image; an empty
                // one clears the image so the previous stream's logo is not left showing.
                if (!String.IsNullOrEmpty(stream.LogoSource))
                {
                    var converter = new System.Windows.Media.ImageSourceConverter();
                    StreamImage.Source = (ImageSource) converter.ConvertFromString(stream.LogoSource);
                }
                else
                {
                    StreamImage.Source = null;
                }
                StreamDescription.Text = stream.Description;
                streamtitle.Content = !String.IsNullOrEmpty(stream.TName) ? stream.TName : stream.Title;
                // Full opacity means the flag is set and half opacity means it is not;
                // FaviconMouseDown reads favicon's opacity back to decide which way to toggle.
                favicon.Opacity = stream.Favorited ? 1 : 0.5;
                FeaturedImage.Opacity = (stream.Featured ? 1 : 0.5);
                FlagImage.Source = Utility.GetFlagFor(stream.Language);
                // DateTime.MinValue marks a stream with no recorded last-online time, so the
                // header is hidden and the text is cleared.
                if (stream.LastOnline != DateTime.MinValue)
                {
                    LastOnlineHeader.Visibility = Visibility.Visible;
                    LastOnline.Text = stream.Online ? "Online NOW!" : stream.LastOnline.ToShortDateString() + " - " + stream.LastOnline.ToShortTimeString();
                }
                else
                {
                    LastOnlineHeader.Visibility = Visibility.Hidden;
                    LastOnline.Text = "";
                }
                Providerlbl.Source = stream.ProviderLogoSource;
            }
        }

        private void FaviconMouseDown(object sender, MouseButtonEventArgs e)
        {

            // favstreams holds ids that each carry a leading comma: favouriting id abc turns ""
            // into ",abc", and unfavouriting removes that entry again, but not ",abcd". The cached
            // stream's Favorited flag is changed as well, so later sorts of the list see the new
            // state.
            if (favicon.Opacity == 0.5)
            {
                Properties.Settings.Default.favstreams = Properties.Settings.Default.favstreams + "," + streamid.Text;
                favicon.Opacity = 1;
                Cache.CachedStreams.FirstOrDefault(x => x.Id == streamid.Text).Favorited = true;
            }else
            if (favicon.Opacity == 1)
            {
                Properties.Settings.Default.favstreams = string.Concat(Properties.Settings.Default.favstreams.Split(',').Where(x => x != "" && x != streamid.Text).Select(x => "," + x));
                favicon.Opacity = 0.5;
                Cache.CachedStreams.FirstOrDefault(x => x.Id == streamid.Text).Favorited = false;
            }
        }

        private void OpenStream(string id)
        {
            // With usenewplayer set, the player executable next to the running assembly is started
            // directly, without the shell, and gets the stream's DataLink as its arguments;
            // otherwise the stream object is shown in an OldStreamPlayer window.
            if (Properties.Settings.Default.usenewplayer)
            {
                var location = Assembly.GetExecutingAssembly().Location;
                var directory = System.IO.Path.GetDirectoryName(location);
                var proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = directory + "/TelriRixPlayer/BelsaRa.exe";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.Arguments = Cache.CachedStreams.FirstOrDefault(x => x.Id == id).DataLink;
                proc.Start();
                proc.Dispose();
            }
            else
            {
                var player = new OldStreamPlayer(Cache.CachedStreams.FirstOrDefault(x => x.Id == id));
                player.Show();
            }
        }

        private void OpenStreamButtonClick(object sender, RoutedEventArgs e)
        {
            OpenStream(streamid.Text);
        }

        private void OpenInBrowserButtonClick(object sender, RoutedEventArgs e)
        {
            var pageUrl = Cache.CachedStreams.FirstOrDefault(x => x.Id == streamid.Text).PageUrl;
            Uri pageUri;
            // Only absolute http or https addresses are passed to Process.Start, which opens them
            // in the default browser; anything else is logged as a warning and nothing opens.
            if (Uri.TryCreate(pageUrl, UriKind.Absolute, out pageUri) &&
                (pageUri.Scheme == Uri.UriSchemeHttp || pageUri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(pageUri.AbsoluteUri);
            }
            else
            {
                Log.Warn("Stream page URL is not a web address: " + pageUrl);
            }
        }

        private void Streams_Window_Closed(object sender, EventArgs eventArgs)
        {
            GC.Collect();
           
        }
    }
}
