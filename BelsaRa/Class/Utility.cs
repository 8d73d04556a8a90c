/*
 * Fetches the stream list as XML over HTTP, unpacks compressed replies, parses each stream element
 * into a StreamInfo and fills the shared cache in sort order; it also tests whether the foreground
 * window fills its screen, names the legacy Windows release, and maps providers to logo images.
 * Loading starts with GetXml, which uses UnwrapResponse; on failure the loader asks the user and
 * either shuts the app down or retries itself. The cache is filled only when it is empty, so a
 * second load leaves existing entries untouched.
 */
namespace BelsaRa.Class
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Media;
    using System.Xml.Linq;
    using log4net;
    using System.Windows.Controls;

    class Utility
    {        
        private static log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static System.Windows.Style hlstyle = new System.Windows.Style();

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        static extern IntPtr GetDesktopWindow();
        [DllImport("user32.dll")]
        static extern IntPtr GetShellWindow();
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowRect(IntPtr hwnd, out RECT rc);
        
        /// <summary>
        /// Returns the parsed document, or null after showing a message box when any step throws,
        /// including network errors and malformed XML; callers treat null as no connection.
        /// </summary>
        public static XDocument GetXml(string link)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(link);
                req.Method = "GET";
                req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                // Advertising gzip and deflate means the body may arrive compressed;
                // UnwrapResponse undoes that before parsing.
                req.Headers.Add("Accept-Encoding", "gzip,deflate");
                Version myVersion = Assembly.GetExecutingAssembly().GetName().Version;
                req.UserAgent = "SCCalendar/" + myVersion.Major + "." + myVersion.Minor + "." + myVersion.Build + "." + myVersion.Revision;
                var httpResponse = (HttpWebResponse)req.GetResponse();
                if (httpResponse.ContentLength == 0)
                {
                    httpResponse = (HttpWebResponse)req.GetResponse();
                }

                // ContentLength is -1 when the server sends no length header, so such replies
                // still pass this check; only an explicit zero length gives null.
                if (httpResponse.ContentLength != 0)
                {
                   Stream stream = UnwrapResponse(httpResponse);
                    // Disposing the decompressing wrapper also closes the response stream it
                    // wraps.
                    using (stream)
                    {
                        return XDocument.Load(stream);
                    }
                }
                httpResponse.Close();
                return null;
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Connection Problem , Can't connect to server at the moment", "Error");
                return null;
            }
        }
        
        static Stream UnwrapResponse(HttpWebResponse response)
        {
            // Picks a decompressor from the Content-Encoding header, compared case-insensitively;
            // an empty or unknown encoding returns the raw response stream.
            switch (response.ContentEncoding.ToUpperInvariant())
            {
                case "GZIP":
                    return new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                case "DEFLATE":
                    return new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress);
            }
            return response.GetResponseStream();
        }

        /// <summary>
        /// Reports whether the foreground window has exactly the size of the monitor it is on, e.g.
        /// a 1920 by 1080 window on a 1920 by 1080 screen gives true; any difference, even one
        /// pixel, gives false.
        /// </summary>
        public static bool IsThereFullscreen()
        {
            IntPtr desktopHandle = GetDesktopWindow();
            IntPtr shellHandle = GetShellWindow();
            RECT appBounds;
            System.Drawing.Rectangle screenBounds;

            IntPtr hWnd = GetForegroundWindow();
            // The desktop and shell windows are skipped, so only another window in the foreground
            // can be reported as full screen.
            if (!hWnd.Equals(System.IntPtr.Zero) && !hWnd.Equals(desktopHandle) && !hWnd.Equals(shellHandle))
            {
                GetWindowRect(hWnd, out appBounds);
                screenBounds = Screen.FromHandle(hWnd).Bounds;

                

                // Only sizes are compared, not position, so a screen-sized window offset from the
                // monitor's origin still counts.
                if ((appBounds.Bottom - appBounds.Top) == screenBounds.Height && (appBounds.Right - appBounds.Left) == screenBounds.Width)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps Environment.OSVersion to a short release name; any combination not listed, such as
        /// NT major version 10, returns an empty string. For NT major 6, minor 0 gives Vista and
        /// every other minor gives 7, so 6.1 and 6.2 both give 7.
        /// </summary>
        public static string getOSLegacy()
        {
            string version = "";

            OperatingSystem os = Environment.OSVersion;
            Version vs = os.Version;

            if (os.Platform == PlatformID.Win32Windows)
            {
                switch (vs.Minor)
                {
                    case 0:
                        version = "95";
                        break;
                    case 10:
                        if (vs.Build == 2222)
                            version = "98SE";
                        else
                            version = "98";
                        break;
                    case 90:
                        version = "Me";
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                switch (vs.Major)
                {
                    case 3:
                        version = "NT 3.51";
                        break;
                    case 4:
                        version = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                            version = "2000";
                        else
                            version = "XP";
                        break;
                    case 6:
                        if (vs.Minor == 0)
                             version = "Vista";
                        else
                            version = "7";
                            break;
                }
            }

            return version;
        }

        //Get data from server in the beggining of application start.Show a Messagebox and ask to the user what to do , If user cancel we shutdwon the app.Computer can't connect to internet at that time , Should not run the app.
        public static void GetAndLoadDataStatic()
        {
            // The request is made before the cache check below, so a call with a filled cache
            // still fetches the document.
            XDocument doc = GetXml("http://www.streamcalendar.example/telririx/services/getbrandnewcachedxml");


            // No shuts the application down and Yes calls this method again, one level of
            // recursion per retry; either way this call then returns without touching the cache.
            if (doc == null)
            {
                if (System.Windows.MessageBox.Show("Can't connect to TelriRix Server at the moment , Try Again ?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    GetAndLoadDataStatic();
                }
                return;
            }

            List<StreamInfo> streamlist = new List<StreamInfo>();
            

            StreamInfo itemStream;

            // A non-empty cache means streams were loaded already; returning here keeps entries
            // from being added twice.
            if (Cache.CachedStreams.Count > 0)
            {
                return;
            }

            Cache.CachedStreams.Clear();


            // A stream element missing a required child throws because Element returns null, and a
            // viewer count or date that fails to parse throws too; the catch logs it and skips
            // only that stream.
            foreach (var item in doc.Descendants("stream"))
            {
                try
                {
                    itemStream = new StreamInfo();
                    itemStream.Id = item.Element("id").Value;
                    itemStream.Pid = item.Element("pid").Value;
                    itemStream.StreamName = item.Element("streamname").Value;
                    itemStream.TName = item.Element("tname").Value == null ? "" : item.Element("tname").Value;
                    itemStream.Provider = BelsaRa.Class.StreamProviderConverter.Get(item.Element("provider").Value);
                    itemStream.Title = item.Element("title").Value;
                    // Only the exact text "true" counts as true; "True" or "1" give false.
                    itemStream.Online = item.Element("online").Value == "true";
                    itemStream.Race = item.Element("race").Value == null ? "" : item.Element("race").Value;
                    itemStream.Language = item.Element("language").Value;
                    itemStream.League = item.Element("league").Value;
                    itemStream.Featured = item.Element("featured").Value == "true";
                    itemStream.DataLink = item.Element("datalink").Value;
                    itemStream.Description = item.Element("description").Value;
                    itemStream.ChatInfo = item.Element("chatinfo").Value;
                    itemStream.Screenshot = item.Element("screenshot").Value;
                    itemStream.CurrentViewerCount = int.Parse(item.Element("viewercount").Value);
                    itemStream.PageUrl = item.Element("pageurl").Value;   
                    // An empty lastonline value becomes DateTime.MinValue instead of being parsed.
                    itemStream.LastOnline = string.IsNullOrEmpty(item.Element("lastonline").Value) == false ? DateTime.Parse(item.Element("lastonline").Value) : DateTime.MinValue;
                    itemStream.LogoSource = item.Element("logo").Value;
                    streamlist.Add(itemStream);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }              
               
            }

            // Sort keys apply in order: online first, then favorited, featured, higher viewer
            // count, and finally title ascending. E.g. two online, unfeatured streams with 200 and
            // 50 viewers come out 200 then 50, and an offline stream with 1000 viewers still
            // follows both.
            foreach (StreamInfo item in streamlist.OrderByDescending(x=>x.Online).ThenByDescending(x=>x.Favorited).ThenByDescending(x=>x.Featured).ThenByDescending(x=>x.CurrentViewerCount).ThenBy(x=>x.Title))
            {
                // Items are added one at a time to the existing collection, so anything bound to
                // it receives one change notification per stream.
                Cache.CachedStreams.Add(item);
            }

            

        }

        //Get logo img by provider
        public static ImageSource GetProviderLogo(StreamProviders provider)
        {
            // Each listed provider maps to its own logo resource in the application package; any
            // other value falls back to the same image as one of the listed providers.
            ImageSourceConverter im = new ImageSourceConverter();
            if (provider == StreamProviders.Ustream)
            {
                return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/ustream_small.gif");
            }
            else if (provider == StreamProviders.LiveStream)
            {
                return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/livestream_small.gif");
            }
            else if (provider == StreamProviders.Own3D)
            {
                return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/owned_small.gif");
            }
            else if (provider == StreamProviders.ScStreams)
            {
                return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/scstreams.png");
            }
            else if (provider == StreamProviders.Justin)
            {
                return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/justin_small.gif");
            }
            return (ImageSource)im.ConvertFromString("pack://application:,,/images/logos/owned_small.gif");
        }

    }
}
