/*
 * Static helpers used across the app: startup and refresh of remote data, fullscreen and OS
 * detection, sounds and cursors from embedded resources, relative-time text, and turning calendar
 * description markup into a WPF Paragraph. StartItAll checks the published version and then calls
 * RefreshAll. RefreshAll fetches featured stream ids through GetXml, then stream and calendar data
 * through the repositories, stores results in Cache and opens the notification area through
 * ViewAll. HandleDescriptionText rewrites race markers into tags and splits the text into plain
 * pieces and tags. It hands them in order to ProcessText and ProcessTag, which both read the
 * static hlstyle it builds first, and every link they create opens through hl_Click.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Media;
using System.Windows.Documents;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Collections;
using PreEmptive.Attributes;
using StarcraftCalendar.Class;
using System.IO;
using RECT = BelsaRa.Class.RECT;
using StarcraftCalendar.Windows;
using System.Globalization;

namespace StarcraftCalendar {
    class Utility {

        /// <summary>
        /// Hyperlink style shared by ProcessText and ProcessTag. HandleDescriptionText replaces it
        /// with a fresh Style on every call before any link is built, so links made earlier keep
        /// the object they were given.
        /// </summary>
        private static Style hlstyle = new Style();
        /// <summary>
        /// log4net logger named after the Utility type, used for progress messages and caught
        /// exceptions.
        /// </summary>
        private static log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These user32 calls serve IsThereFullscreen: the foreground window is the one tested,
        /// while the desktop and shell handles are excluded from the test.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetShellWindow();


        [DllImport("user32.dll", SetLastError = true)]
        private static extern Int32 GetWindowRect(IntPtr hwnd, out RECT rc);


        /// <summary>
        /// Loads data in a fixed order: featured streams, stream data, calendar XML, then parsing
        /// and the notification area. Each network step has its own catch, so a failure in one does
        /// not stop the later steps. The loading window is kept in Cache.LoadingWindow so that any
        /// path can close it.
        /// </summary>
        public static void RefreshAll() {
            Log.Info("Running RefreshAll()");



            LoadingWindow _loadingWindow;

            if(Cache.LoadingWindow == null) {

                _loadingWindow = new LoadingWindow();
                _loadingWindow.Show();
                Cache.LoadingWindow = _loadingWindow;
            }


            try {
                System.Xml.Linq.XDocument featuredXml = GetXml("http://calendar-service.example/telririx/services/gettlfeatured");





                // The query is deferred and runs at ToArray below. A FeaturedStream element
                // without an Id attribute therefore throws there, on .Value, and lands in the
                // catch, leaving Cache.FeaturedStreams unchanged.
                var featuredIds = from feed in featuredXml.Descendants("FeaturedStream")

                             select feed.Attribute("Id").Value;






                Cache.FeaturedStreams = featuredIds.ToArray();
            } catch(Exception e) {
                Log.Error(e);
                if(Cache.LoadingWindow != null)
                    Cache.LoadingWindow.Close();
            }

            //then lets download the xml of calendar data

            System.Xml.Linq.XDocument calendarXml = new System.Xml.Linq.XDocument();

            Log.Info("Downloading Stream Data...");
            try {

                // A failure here only shows a message box; the calendar steps below still run.
                StreamRepository.GetAndLoadDataStatic();
            } catch(Exception ex) {
                System.Windows.MessageBox.Show(
                        "Can not connect to TelriRix Server at this moment. You can try again later by using Refresh Notifications Button in main menu.",
                        "Connection Error");
            }

            Log.Info("Stream Data Downloaded");
            //this is so the app doesnt crash and close on connection problems

            try {
                try {
                    // If this call throws, calendarXml keeps the empty document created above, and
                    // the finally block still passes it to GetNotificationsFromXml.
                    calendarXml = CalendarRepository.GetCalendarData();
                } catch(Exception e) {
                    Log.Error(e);
                    MessageBoxResult result = MessageBox.Show(
                        "Can not connect to Team Liquid Calendar at the moment. Please try again later. ",
                        "Connection Problems", MessageBoxButton.OK, MessageBoxImage.Warning);

                    // An OK-only message box returns OK when dismissed, so this case runs after
                    // the user closes the warning. ViewAll then opens the notification area only
                    // if events are already cached.
                    switch(result) {
                        case MessageBoxResult.OK:
                        ViewAll();
                        if(Cache.LoadingWindow != null)
                        Cache.LoadingWindow.Close();
                        break;
                    }
                }
            } finally {


                                // This sits in finally, so it runs whether or not the download
                                // succeeded. An exception from parsing is not caught in this
                                // method and propagates to the caller, skipping the ViewAll below.
                                Log.Info("Parsing Calendar Data...");
                CalendarRepository.GetNotificationsFromXml(calendarXml);

                Log.Info("Calendar Data Parsed");

            }
            // On the failure path ViewAll was already called once; its ActiveNotWindows check
            // keeps this second call from opening another window.
            ViewAll();
            if(Cache.LoadingWindow != null)
            Cache.LoadingWindow.Close();
            Log.Info("RefreshAll() Ended");
        }

        public static XDocument GetXml(string link)
        {
            XDocument xml = new XDocument();

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(link);
            request.Method = "GET";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            request.Headers.Add("Accept-Encoding", "gzip,deflate");
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            request.UserAgent = "SCCalendar/" + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            // ContentLength is -1 when the server sends no length, so only an explicit zero length
            // leads to the second GetResponse call.
            if (response.ContentLength == 0)
                response = (HttpWebResponse)request.GetResponse(); // http 304

            Stream responseStream = UnwrapResponse(response);

            try
            {
                xml = XDocument.Load(responseStream);
            }
            finally
            {
                // Disposing the decompressing wrapper also closes the response stream it wraps;
                // Load has read the whole document by then.
                if (responseStream != null)
                    responseStream.Dispose();
            }

            return xml;
        }

        /// <summary>
        /// Picks a decoder from the Content-Encoding header, compared case-insensitively through
        /// ToUpperInvariant. Any other value returns the raw response stream, so a body is
        /// decompressed only when the server says it is.
        /// </summary>
        static Stream UnwrapResponse(HttpWebResponse response)
        {
            string encoding = response.ContentEncoding.ToUpperInvariant();

            switch (encoding)
            {
                case "GZIP":
                    return new System.IO.Compression.GZipStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);
                case "DEFLATE":
                    return new System.IO.Compression.DeflateStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);
                default:
                    return response.GetResponseStream();
            }
        }

        /// <summary>
        /// Reports whether the foreground window exactly covers the monitor it is on.
        /// Screen.FromHandle picks that window's monitor, so on a second monitor the comparison
        /// uses that monitor's size. A 1920x1080 window on a 1920x1080 screen gives true, while a
        /// window one pixel shorter gives false. No foreground window, the desktop or the shell
        /// window always give false.
        /// </summary>
        public static bool IsThereFullscreen() {

            //get refer to the desktop window hwnd
            IntPtr desktopWindow = GetDesktopWindow();


            //get refer to the shell window hwnd

            IntPtr shellWindow = GetShellWindow();





            RECT appBounds;

            System.Drawing.Rectangle screenBounds;



            //get refer to the foreground window hwnd

            IntPtr hWnd = GetForegroundWindow();











            //if window is not desktop or shell

            if(!hWnd.Equals(IntPtr.Zero) && !hWnd.Equals(desktopWindow) && !hWnd.Equals(shellWindow)) {

                //refer to the dimentions of the application windows

                GetWindowRect(hWnd, out appBounds);







                //determine whether ane fullscreen application window in the "hWnd" handle

                screenBounds = System.Windows.Forms.Screen.FromHandle(hWnd).Bounds;

                if((appBounds.Bottom - appBounds.Top) == screenBounds.Height &&

                    (appBounds.Right - appBounds.Left) == screenBounds.Width) {

                    return true;
                }

                else {
                    return false;
                }
            } else {
                return false;
            }
        }

#region Operating System Legacy Detection
        /// <summary>
        /// Maps Environment.OSVersion to a short Windows name. Win9x versions are told apart by
        /// minor number and NT versions by major number. Within major 6, minor 0 is Vista and any
        /// other minor gives "7", so 6.1 gives "7". A platform or version not in the switches
        /// returns an empty string.
        /// </summary>
        public static string getOSLegacy() {
            OperatingSystem os = System.Environment.OSVersion;
            Version vs = os.Version;
            string result = "";

            if(os.Platform == PlatformID.Win32Windows) {
                switch(vs.Minor) {
                    case 0:
                        result = "95";
                        break;
                    case 10:
                        if(vs.Build == 2222)
                            result = "98SE";
                        else
                            result = "98";
                        break;
                    case 90:
                        result = "Me";
                        break;
                }
            } else if(os.Platform == PlatformID.Win32NT) {
                switch(vs.Major) {
                    case 3:
                        result = "NT 3.51";
                        break;
                    case 4:
                        result = "NT 4.0";
                        break;
                    case 5:
                        if(vs.Minor == 0)
                            result = "2000";
                        else
                            result = "XP";
                        break;
                    case 6:
                        {
                            if(vs.Minor == 0)
                                result = "Vista";
                            else
                                result = "7";


                            break;
                        }
                }
            }
            return result;
        }
#endregion
        /// <summary>
        /// Opens the notification window for all cached events, but only when there are events and
        /// Cache.ActiveNotWindows is null. That field keeps it to a single window, so repeated
        /// calls while one is open do nothing.
        /// </summary>
        public static void ViewAll() {

            if(Cache.CachedCalendarEvents.Count > 0) {
                if(Cache.ActiveNotWindows == null) {
                    var notificationArea = new NotificationArea();
                    Cache.ActiveNotWindows = notificationArea;
                    notificationArea.Show();

                }
            }
        }

        /// <summary>
        /// Like ViewAll, but for a chosen list and only when the ShowNotification setting is on.
        /// The menu window is closed first even if a notification window is already open; in that
        /// case nothing new is shown. The list is copied with ToList before it is handed to
        /// NotificationArea.
        /// </summary>
        public static void ViewSome(IList<CalendarEvent> ilist) {
            if(Cache.CachedCalendarEvents.Count > 0) {
                if(Properties.Settings.Default.ShowNotification) {
                    if(Cache.MenuWindow != null) {
                        Cache.MenuWindow.Close();
                    }
                    if(Cache.ActiveNotWindows == null) {
                        var notificationArea = new NotificationArea(ilist.ToList());
                        Cache.ActiveNotWindows = notificationArea;
                        notificationArea.Show();

                    }
                }
            }
        }

        /// <summary>
        /// Loads a .cur file from the application's resources by relative path when the sccursor
        /// setting is on. It returns null both when the setting is off and when loading fails (the
        /// error is logged), and a null Cursor means no custom cursor is applied.
        /// </summary>
        public static Cursor GetCursor(string str) {
            Cursor cursor;

            if(Properties.Settings.Default.sccursor) {
                try {
                    cursor = new Cursor(

                        Application.GetResourceStream(

                            new Uri("pack://application:,,/" + str)).Stream
                            );
                } catch(Exception e) {
                    Log.Error(e);
                    cursor = null;
                }
            } else {
                return null;
            }

            return cursor;
        }

        public static void PlayClickSound() {
            if(Properties.Settings.Default.PlaySound) {
                PlaySound("pack://application:,,/Content/sounds/sound_04.wav");
            }
        }

        /// <summary>
        /// Plays an embedded .wav given as a pack URI. Load reads the sound synchronously before
        /// Play starts it. A missing resource or bad file is logged and swallowed, so callers never
        /// see an exception.
        /// </summary>
        public static void PlaySound(string path) {
            try {
                using(System.Media.SoundPlayer sp = new System.Media.SoundPlayer(
                        Application.GetResourceStream(
                        new Uri(path)).Stream
                        )) {
                    sp.Load();
                    sp.Play();
                }
            } catch(Exception e) {
                Log.Error(e);

            }
        }

        [Feature("RefreshAll", EventType = FeatureEventTypes.Start)]
        public static void StartItAll() {
            Log.Info("Running StartItAll()");
            TimeController tc = new TimeController();
            bool refreshed = false;
            try {
                System.Xml.Linq.XDocument versionXml = GetXml("http://www.calendar-service.example/telririx/version.xml");
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;



                string currentVersion = versionXml.Element("root").Element("currentversion").Value;
                refreshed = true;
                if(currentVersion != "TelriRix" + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision) {
                    Cache.GotUpdate = true;
                    RefreshAll();
                    StopRefreshAllFeature();
                    tc.StartMainTimer();

                } else {
                    RefreshAll();
                    StopRefreshAllFeature();
                    tc.StartMainTimer();
                }
            } catch(Exception ex) {
                Log.Error(ex);
                // A refresh that failed itself is not run a second time.
                if(!refreshed)
                    RefreshAll();
                StopRefreshAllFeature();
                tc.StartMainTimer();
            }
            Log.Info("StartItAll() Ended");
        }

        /// <summary>
        /// Has an empty body. Calling it after RefreshAll lets its Stop attribute close the
        /// "RefreshAll" feature opened by StartItAll's Start attribute.
        /// </summary>
        [Feature("RefreshAll", EventType = FeatureEventTypes.Stop)]
        private static void StopRefreshAllFeature() { }

        /// <summary>
        /// Turns a signed offset into text. Duration takes the absolute value to choose a unit
        /// bucket, then the sign of the original adds "In" for the future or "Ago" for the past.
        /// For example, -5400 seconds becomes 1:30:00, falls in the 3600 to 86400 bucket and yields
        /// "1 Hours 30 Minutes Ago"; +45 seconds yields "In 45 Seconds". Under one second in either
        /// direction returns the starting-now text with no prefix or suffix.
        /// </summary>
        public static string HandleDateText(TimeSpan ts) {

            TimeSpan t = ts.Duration();
            double totalDuration = t.TotalSeconds;
            string text = "";
            if(totalDuration < 1) {
                return " It's Starting Now";
            } else if(totalDuration < 60) {
                text = t.Seconds == 1 ? " One Second" : t.Seconds + " Seconds";
            } else if(60 <= totalDuration && totalDuration < 120) {
                text = "1 Minute and " + t.Seconds + " Seconds";
            } else if(120 <= totalDuration && totalDuration < 3600) {
                text = t.Minutes + " Minutes";
            } else if(3600 <= totalDuration && totalDuration < 86400) {
                text = t.Hours + " Hours " + t.Minutes + " Minutes";
            } else if(86400 <= totalDuration && totalDuration < 86400 * 2) {
                text = "1 Day " + t.Hours + " Hours " + t.Minutes + " Minutes";
            } else {
                text = t.Days + " Days " + t.Hours + " Hours " + t.Minutes + " Minutes";
            }
            if(ts.TotalSeconds > 0) {
                text = "In " + text;
            } else {
                text += " Ago";
            }
            return text;
        }

        #region Description String Handling Functions


        /// <summary>
        /// Case-insensitive regex replace, with match as the pattern and replacer as the
        /// replacement. A $&amp; in replacer stands for the whole match, which is how
        /// HandleDescriptionText wraps a match in tags.
        /// </summary>
        public static string Surround(string original, string replacer, string match) {
            return Regex.Replace(original, match, replacer, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Converts description markup into one Paragraph. Race markers become player tags, and
        /// leftover markers, one-character tags and date tags are stripped. Each remaining
        /// [open]text[/close] span is then cut out. Any exception along the way, such as a link URI
        /// that cannot be parsed, returns a one-line error paragraph instead.
        /// </summary>
        public static Paragraph HandleDescriptionText(string description) {
            try {

                Paragraph newparas = new Paragraph();
                // Wraps a race marker and the word after it, so ":T:Name" becomes
                // "[tlpd#players#6666#T]:T:Name[/tlpd]". The :\w: replace below then removes the
                // marker and leaves only the name inside the tag. Because of IgnoreCase,
                // lower-case markers such as ":t:" are also caught, but they still get the
                // upper-case #T.
                description = (Utility.Surround(description, "[tlpd#players#6666#T]$&[/tlpd]", ":T:()[^\\s]*"));
                description = (Utility.Surround(description, "[tlpd#players#6666#Z]$&[/tlpd]", ":Z:()[^\\s]*"));
                description = (Utility.Surround(description, "[tlpd#players#6666#P]$&[/tlpd]", ":P:()[^\\s]*"));
                description = new Regex(":\\w:").Replace(description, "");
                // Removes any opening or closing bracket tag whose name is a single character,
                // such as [b] or [/u].
                description = new Regex("\\[/?[^\\[]\\]").Replace(description, "");
                description = new Regex("\\[/?date\\]").Replace(description, "");
                // Uses the same pattern as the Split below: an opening tag, text without brackets,
                // then a closing tag.
                Regex r = new Regex("\\[[^\\[]*][^\\[\\]]*\\[/[^\\[]*]");

                List<string> alltags = r.Matches(description).Cast<Match>().Select(tag => tag.Groups[0].ToString()).ToList();


                // Split with a pattern that has no capture groups returns the pieces between
                // matches, always one more than the tag count, with empty pieces at the ends when
                // the text starts or ends with a tag. For example, "A [url=x]y[/url] B" gives the
                // texts "A " and " B" and one tag.
                string[] texts = Regex.Split(description, "\\[[^\\[]*][^\\[\\]]*\\[/[^\\[]*]");



                // Rebuilt on each call so that ProcessText and ProcessTag, which read this static
                // field, get a style carrying the current cursor setting.
                hlstyle = new Style();
                hlstyle.Setters.Add(new Setter(TextElement.FontFamilyProperty, new FontFamily(new Uri("pack://application:,,/Content/#Eurostile"), "Eurostile")));
                hlstyle.Setters.Add(new Setter(TextElement.FontSizeProperty, 15.0));
                hlstyle.Setters.Add(new Setter(TextElement.FontWeightProperty, FontWeights.Bold));
                hlstyle.Setters.Add(new Setter(Inline.TextDecorationsProperty, null));
                hlstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 0, 0)));
                hlstyle.Setters.Add(new Setter(Control.CursorProperty, Utility.GetCursor("images/cursor/SC2-hyperlink-small.cur")));


                // Adds texts[i] and then alltags[i]. This restores the original order because each
                // tag sat between texts[i] and texts[i+1]; the last pass adds only the trailing
                // text.
                for(int i = 0; i < Math.Max(alltags.Count, texts.Count()); i++) {
                    if(texts.Count() > i) {
                        Utility.ProcessText(newparas, texts[i]);
                    }
                    if(alltags.Count > i) {
                        Utility.ProcessTag(newparas, alltags[i]);
                    }
                }



                return newparas;
            } catch(Exception e) {
                Log.Error(e);
                Paragraph error = new Paragraph() {
                    Inlines = {
					new Run("Error , you just broke ScCalendar ;_;")
				}
                };
                return error;
            }
        }

        private static void ProcessText(Paragraph mainpara, string s) {
            Match textUrl = new Regex("http://[^\\\\\\\"\\[]*").Match(s);
            if(textUrl.Success) {
                string[] lines = s.Split(new Char[] { '\n', '\r' });
                foreach(var line in lines) {

                    var lineUrl = new Regex("http://[^\\\\\\\"\\[]*").Match(line);
                    if(lineUrl.Success) {
                        string[] split = line.Split(new Char[] { ' ' });
                        foreach(var part in split) {

                            var partUrl = new Regex(@"http://[^\\\""\[]*[^\)]").Match(part);
                            if(partUrl.Success) {
                                Hyperlink link = new Hyperlink(new Run(part)) {
                                    Style = hlstyle,
                                    NavigateUri = new Uri(partUrl.Groups[0].Value.Trim('(', ')', '!', '.'))
                                };
                                link.Click += hl_Click;
                                mainpara.Inlines.Add(link);
                                mainpara.Inlines.Add(new Run("\n"));
                            } else {
                                mainpara.Inlines.Add(new Run(part + " "));
                            }
                        }
                    } else {
                        string[] words = line.Split(new char[] { ' ' });
                        foreach(var part in words) {

                            // new Uri(part) takes the whole, untrimmed word. A word that Uri
                            // cannot parse throws, and HandleDescriptionText turns that into its
                            // error paragraph.
                            var partUrl = new Regex("http://[^\\\\\\\"\\[]*").Match(part);
                            if(partUrl.Success) {
                                Hyperlink link = new Hyperlink(new Run(part)) {
                                    Style = hlstyle,
                                    NavigateUri = new Uri(part)
                                };
                                link.Click += hl_Click;
                                mainpara.Inlines.Add(link);
                                mainpara.Inlines.Add(new Run("\n"));
                            } else {
                                mainpara.Inlines.Add(new Run(part + " "));
                            }
                        }
                        mainpara.Inlines.Add(new Run("\r"));
                    }
                }
            } else {
                mainpara.Inlines.Add(new Run(s));
            }
        }

        /// <summary>
        /// Adds one cut-out tag. A [url=target]text[/url] tag becomes a link. Otherwise the tlpd
        /// pattern reads [tlpd#kind#id#race#rest]name[/tlpd] as group 1 kind, 2 id, 3 optional
        /// #race, 4 optional rest and 5 name. Kinds other than players, maps and teams, and tags
        /// matching neither pattern, add nothing.
        /// </summary>
        public static void ProcessTag(Paragraph mainpara, string tag) {

            Match urlTag = new Regex("\\[url=([^\\[\\]]*)]([^\\[\\]]*)\\[/url\\]").Match(tag);

            if(urlTag.Success) {
                Hyperlink link = new Hyperlink(new Run(urlTag.Groups[2].Value)) {
                    Style = hlstyle,
                    NavigateUri = new Uri(urlTag.Groups[1].Value)
                };
                link.Click += hl_Click;
                mainpara.Inlines.Add(link);

                return;
            } else {

                Match tlpdTag = new Regex("\\[tlpd#([^\\#]*)\\#([^\\#\\]]*)(\\#[^\\#\\]]*)?(#[^\\]]*)?\\]([^\\[]*)\\[/tlpd\\]").Match(tag);
                if(tlpdTag.Success) {

                    switch(tlpdTag.Groups[1].Value) {
                        case "players": {
                                string icon = "";
                                // The race comes from group 3; a missing or unrecognised race
                                // shows the Protoss icon, the same as #P.
                                switch(tlpdTag.Groups[3].Value) {
                                    case "#T": {
                                            icon = "Terran_Icon.png";
                                            break;
                                        }
                                    case "#P": {
                                            icon = "Protoss_Icon.png";
                                            break;
                                        }
                                    case "#Z": {
                                            icon = "Zerg_Icon.png";
                                            break;
                                        }
                                    default: {
                                            icon = "Protoss_Icon.png";
                                            break;
                                        }
                                }
                                // Set on the whole paragraph so the 20-pixel icon fits the line.
                                mainpara.LineHeight = 20;
                                Image img = new Image() {
                                    Height = 20,
                                    Width = 20,
                                    VerticalAlignment = VerticalAlignment.Bottom,
                                };
                                ImageSourceConverter converter = new ImageSourceConverter();
                                var iconpath = "pack://application:,,/images/icons/" + icon;

                                img.Source = (ImageSource)converter.ConvertFromString(iconpath);
                                // 6666 is the id HandleDescriptionText inserts for race markers,
                                // so those names stay plain text. Any other id links to a site
                                // path built from the kind, the id, an underscore and the name.
                                if(tlpdTag.Groups[2].Value != "6666") {
                                    Hyperlink playerLink = new Hyperlink(new Run(tlpdTag.Groups[5].Value)) {
                                        Style = hlstyle,
                                        NavigateUri = new Uri("http://www.teamliquid.net/tlpd/korean/players/" + tlpdTag.Groups[2] + "_" + tlpdTag.Groups[5])
                                    };
                                    playerLink.Click += hl_Click;
                                    mainpara.Inlines.Add(img);
                                    mainpara.Inlines.Add(playerLink);
                                } else {
                                    mainpara.Inlines.Add(img);
                                    mainpara.Inlines.Add(new Run(tlpdTag.Groups[5].Value));
                                }
                            }
                            break;

                        case "maps":
                            Hyperlink mapLink = new Hyperlink(new Run(tlpdTag.Groups[5].Value)) {
                                Style = hlstyle,
                                NavigateUri = new Uri("http://www.teamliquid.net/tlpd/korean/maps/" + tlpdTag.Groups[2] + "_" + tlpdTag.Groups[5])
                            };
                            mapLink.Click += hl_Click;
                            mainpara.Inlines.Add(mapLink);
                            break;

                        case "teams":
                            Hyperlink teamLink = new Hyperlink(new Run(tlpdTag.Groups[5].Value)) {
                                Style = hlstyle,
                                NavigateUri = new Uri("http://www.teamliquid.net/tlpd/korean/teams/" + tlpdTag.Groups[2] + "_" + tlpdTag.Groups[5])
                            };
                            teamLink.Click += hl_Click;
                            mainpara.Inlines.Add(teamLink);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shared click handler for every hyperlink built here. Only http and https URIs are
        /// started through Process.Start, which opens them with the system's default handler; other
        /// schemes are ignored.
        /// </summary>
        private static void hl_Click(object sender, RoutedEventArgs e) {
            Hyperlink hl = (Hyperlink)sender;
            if(hl.NavigateUri.Scheme == Uri.UriSchemeHttp || hl.NavigateUri.Scheme == Uri.UriSchemeHttps)
                System.Diagnostics.Process.Start(hl.NavigateUri.ToString());
        }
        #endregion

        /// <summary>
        /// Returns the path of a folder named TelriRix under the user's roaming application data; the
        /// folder is not created here.
        /// </summary>
        public static string GetAppDataFolder() {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.ApplicationData), "TelriRix");
        }
        /// <summary>
        /// The file name is joined with a forward slash, which Windows file APIs accept alongside
        /// the backslash that Path.Combine uses.
        /// </summary>
        public static string RssFeedsToList() {
            return GetAppDataFolder() + @"/recfeedsource.xml";
        }
        public static string RssFeedCache() {
            return GetAppDataFolder() + @"/feeddb.xml";
        }

        /// <summary>
        /// Picks a flag by case-insensitive substring in a fixed order, so the first language found
        /// wins: "Korean/English" gives the Korean flag. No match, or only "english", gives the
        /// English flag, and a null language throws on ToLower.
        /// </summary>
        public static ImageSource GetFlagFor(string language) {
            ImageSourceConverter converter = new ImageSourceConverter();

            if(language.ToLower().Contains("swedish")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/Sweden.png");
            }
            if(language.ToLower().Contains("korean")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/Korean.png");
            }
            if(language.ToLower().Contains("german")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/Germany.png");
            }
            if(language.ToLower().Contains("french")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/France.png");
            }
            if(language.ToLower().Contains("russian")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/Russian.png");
            }
            if(language.ToLower().Contains("english")) {
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/English.png");
            }

            //default
            return (ImageSource)converter.ConvertFromString("pack://application:,,/images/flags/English.png");
        }
    }
}
