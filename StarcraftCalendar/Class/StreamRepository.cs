/*
 * Keeps the shared stream catalog in `Cache.CachedStreams` up to date and announces new streams.
 * GetAndLoadDataStatic replaces the catalog with a full list fetched from the web service and
 * sorts it. GetOnlineStreams then works on that catalog: it turns feed items into "stream is now"
 * events for Utility.ViewSome, and it resets and reapplies each stream's online flag and viewer
 * count. It must run after the catalog is loaded, because both of its lookups search
 * `Cache.CachedStreams`. ProcessStream turns one provider-specific XML element into a StreamInfo,
 * taking the fields from that provider's own element names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using log4net;
using StarcraftCalendar.Windows;

namespace StarcraftCalendar.Class
{
    class StreamRepository
    {
        private static readonly ILog Log =
                    LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Does its work only when the `showstreamnots` setting is on. When it is off, nothing is
        /// fetched and the online flags keep their old values. In either case the open
        /// NewStreamsWindow, if there is one, has its layout refreshed at the end.
        /// </summary>
        public static void GetOnlineStreams()
        {
            Log.Info("Running GetOnlineStreams()");

            try
            {
                if (Properties.Settings.Default.showstreamnots)
                {
                    // Both documents are fetched before any parsing. If either fetch throws, the
                    // outer catch logs it and neither the online flags nor `Cache.OnlineStreams`
                    // change.
                    XDocument doc = Utility.GetXml("http://sccalendar.example/telririx/services/gettlonline");
                    XDocument twitterXml = Utility.GetXml("http://twitter.com/statuses/user_timeline/sccalendar.rss");
                    
                    var currentlyonline = "";
                    IList<CalendarEvent> newstreams = new List<CalendarEvent>();
                    // Each announced event is stamped with the current local time converted to
                    // Korea Standard Time, split into year, month, day, hour and minute strings.
                    TimeZoneInfo koreaZone = TimeZoneInfo.FindSystemTimeZoneById("Korea Standard Time");
                    DateTime koreaTime = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.Local, koreaZone);
                    
                    // Scans feed items in document order and stops at the first item that was
                    // already announced or that falls outside the refresh window. Later items are
                    // never examined.
                    foreach (var item in twitterXml.Descendants("item"))
                    {
                        var published = item.Element("pubDate").Value;
                        var publishedTime = DateTime.SpecifyKind(DateTime.Parse(published), DateTimeKind.Utc);


                        if (item.Element("title").Value == Cache.LastNotifiedStream) break;
                        // The window is one timer interval wide. For example, with
                        // `streamtimerinterval` = 300, an item published more than 300 seconds ago
                        // ends the scan.
                        if (publishedTime <= DateTime.Now.AddSeconds(-Properties.Settings.Default.streamtimerinterval)) break;

                        // The stream id comes from the last word of the title. If the title has a
                        // '#', it comes instead from the text after the last '#' with its first
                        // two characters removed. For example, a title ending "#xyabc" gives
                        // "abc".
                        string sid = item.Element("title").Value.Contains('#')
                                         ? item.Element("title").Value.Split('#').Last().Substring(2)
                                         : item.Element("title").Value.Split(' ').Last();
                        var tweetedStream = Cache.CachedStreams.FirstOrDefault(x => x.Id == sid);
                        // A stream that the catalog does not hold is not announced.
                        if (tweetedStream == null) continue;
                        // With the favourites-only setting on, a stream is skipped unless its Id
                        // is one of the comma-separated ids of the `favstreams` setting.
                        if (Properties.Settings.Default.showjustfavoritestreams && 
                            !Properties.Settings.Default.favstreams.Split(',').Contains(tweetedStream.Id)) continue;
                        // Uses TName as the display name when it has text, otherwise Title.
                        var friendlyName = string.IsNullOrEmpty(tweetedStream.TName)
                                               ? tweetedStream.Title
                                               : tweetedStream.TName;
                        newstreams.Add(new CalendarEvent("stream", friendlyName, " is now.", 
                                                         tweetedStream.Race,
                                                         tweetedStream.DataLink, koreaTime.Year.ToString(), 
                                                         koreaTime.Month.ToString(), koreaTime.Day.ToString(),
                                                         koreaTime.Hour.ToString(), koreaTime.Minute.ToString(),
                                                         "0", true));
                    }
                    // The newest item ends the next scan, so a stream is announced once.
                    var newest = twitterXml.Descendants("item").FirstOrDefault();
                    if (newest != null) Cache.LastNotifiedStream = newest.Element("title").Value;

                    // Clears every online flag first, so any cached stream missing from the
                    // service's current list ends up offline.
                    foreach (StreamInfo c in Cache.CachedStreams)
                    {
                        c.Online = false;
                    }
                    // Each element is handled inside its own try. If an element has no matching
                    // Pid or a non-numeric viewer count, only that element is skipped and logged.
                    foreach (XElement stream in doc.Descendants("stream"))
                        {
                            try
                            {
                                string id = stream.Attribute("id").Value;
                                string viewercount = stream.Attribute("viewer").Value;
                                // The id is appended before the catalog lookup, so it is recorded
                                // even if the lookup fails. For example, ids "a" and "b" build
                                // ",a,b", with a leading comma.
                                currentlyonline = currentlyonline + "," + id;

                                // Online ids are matched against Pid, not Id. First throws when no
                                // cached stream matches, and the per-element catch handles that.
                                var onlineStream = Cache.CachedStreams.First(x => x.Pid == id);
                                onlineStream.Online = true;
                                onlineStream.CurrentViewerCount = int.Parse(viewercount);

                            }
                            catch(Exception ex)
                            {
                                Log.Error(ex);
                            }
                        }


                    if (newstreams.Count > 0)
                    {
                        Utility.ViewSome(newstreams);
                        Log.Info(newstreams.Count + " New Online Stream(s)");
                    }
                    else
                    {
                        Log.Info("GetOnlineStreams() Completed , Nothing New Boss");
                    }
                    // Stored only after both loops finish without an outer exception.
                    Cache.OnlineStreams = currentlyonline;


                    
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            var streamsWindow = Application.Current.Windows.OfType<NewStreamsWindow>().FirstOrDefault();
            if(streamsWindow != null)
            {
                streamsWindow.UpdateLayout();
            }
        }
        /// <summary>
        /// There is no try around the fetch, so a failed download reaches the caller before the
        /// catalog is cleared. After the clear, the catalog stays empty until all parsing is done,
        /// and then it is refilled in sorted order.
        /// </summary>
        public static void GetAndLoadDataStatic()
        {
            Log.Info("Running GetAndLoadDataStatic()");

            XDocument cacheXml = Utility.GetXml("http://www.sccalendar.example/telririx/services/getbrandnewcachedxml");

            List<StreamInfo> temporaryCache = new List<StreamInfo>();
            Cache.CachedStreams.Clear();
            // Each child element is read through `.Value`, so a missing child or a bad number or
            // date throws. The catch then drops that stream only, and the log line below shows how
            // many survived.
            foreach (XElement stream in cacheXml.Descendants("stream"))
            {
                try
                {
                    StreamInfo newstream = new StreamInfo();

                    newstream.Id = stream.Element("id").Value;
                    newstream.Pid = stream.Element("pid").Value;
                    newstream.StreamName = stream.Element("streamname").Value;
                    newstream.TName = stream.Element("tname").Value ?? "";
                    newstream.Provider = StreamProviderConverter.Get(stream.Element("provider").Value);
                    newstream.Title = stream.Element("title").Value;
                    // Only the exact text "true" counts as online; any other value gives false.
                    // Featured is read the same way.
                    newstream.Online = stream.Element("online").Value == "true";
                    newstream.Race = stream.Element("race").Value ?? "";
                    newstream.Language = stream.Element("language").Value;
                    newstream.League = stream.Element("league").Value;
                    newstream.Featured = stream.Element("featured").Value == "true";
                    newstream.DataLink = stream.Element("datalink").Value;
                    newstream.Description = stream.Element("description").Value;
                    newstream.ChatInfo = stream.Element("chatinfo").Value;
                    newstream.Screenshot = stream.Element("screenshot").Value;
                    newstream.CurrentViewerCount = int.Parse(stream.Element("viewercount").Value);
                    newstream.PageUrl = stream.Element("pageurl").Value;
                    // An empty `lastonline` gives DateTime.MinValue instead of a parse attempt.
                    newstream.LastOnline = !string.IsNullOrEmpty(stream.Element("lastonline").Value)
                                               ? DateTime.Parse(stream.Element("lastonline").Value)
                                               : DateTime.MinValue;
                    newstream.LogoSource = stream.Element("logo").Value;
                    // Favourite status here is checked against Id.
                    newstream.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(newstream.Id);
                    temporaryCache.Add(newstream);
                }
                catch (Exception e)
                {

                    Log.Error(e);
                }
            }
            Log.Info(temporaryCache.Count + " CachedStreams Parsed out of " + cacheXml.Descendants("stream").Count());
            // Sort order is online first, then favourites, then featured, then viewers high to
            // low, then title A to Z. For example, among online streams, a favourite with 10
            // viewers comes before a non-favourite with 500.
            foreach (StreamInfo item in temporaryCache.OrderByDescending(x => x.Online)
                .ThenByDescending(x => x.Favorited).ThenByDescending(x => x.Featured)
                .ThenByDescending(x => x.CurrentViewerCount).ThenBy(x => x.Title))
            {
                // Items are added one by one into the existing collection object, which was
                // cleared above.
                Cache.CachedStreams.Add(item);
            }
            Log.Info("GetAndLoadDataStatic() Completed");
        }
        /// <summary>
        /// Chooses the parsing branch from the text of the `provider` child and returns null for
        /// any other provider text, so callers must check for null. There is no try block, so a
        /// missing element or a non-numeric count throws to the caller. Every branch sets Featured
        /// and Favorited by looking up the stream's Id.
        /// </summary>
        public static StreamInfo ProcessStream(XElement stream)
        {
            int rating = 0;
            if(stream.Element("rating") != null)
                rating = int.Parse(stream.Element("rating").Value);

            if (stream.Element("provider").Value == "livestream")
            {
                // Viewer count, live flag and short name are read in this XML namespace. Title,
                // description, link and image are read without a namespace.
                XNamespace ns = "http://api.channel.livestream.com/2.0";
                StreamInfo si = new StreamInfo();
                si.Provider = StreamProviders.LiveStream;
                si.Title = stream.Element("channel").Element("title").Value ?? "";
                si.CurrentViewerCount = int.Parse(stream.Element("channel").Element(ns + "currentViewerCount").Value);
                if (stream.Element("channel").Element("description") != null)
                {
                    si.Description = stream.Element("channel").Element("description").Value ?? "";
                }
                // The short name is used as the stream's Id and StreamName, and it also builds the
                // player link and chat info.
                si.Online = Boolean.Parse(stream.Element("channel").Element(ns + "isLive").Value ?? "false");
                si.DataLink = "http://cdn.livestream.com/grid/LSPlayer.swf?channel=" +
                              stream.Element("channel").Element(ns + "shortName").Value + "&amp;autoPlay=true";
                si.StreamName = stream.Element("channel").Element(ns + "shortName").Value ?? "";
                si.ChatInfo = "provider=livestream&chatinfo=showTimestamp=true%26channel=" +
                              stream.Element("channel").Element(ns + "shortName").Value ?? "";
                // An empty image URL falls back to a packaged logo.
                si.LogoSource = !string.IsNullOrEmpty(stream.Element("channel").Element("image").Element("url").Value)
                                    ? stream.Element("channel").Element("image").Element("url").Value
                                    : "pack://application:,,/images/logos/selendis.gif";
                si.PageUrl = stream.Element("channel").Element("link").Value;
                si.Id = stream.Element("channel").Element(ns + "shortName").Value;
                si.Featured = Cache.FeaturedStreams.Contains(si.Id);
                si.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(si.Id);
                return si;

            }
            else if (stream.Element("provider").Value == "own3d")
            {
                // This provider supplies no separate stream name or description, so the title
                // fills StreamName and Description as well. The chat link is built from the title,
                // and the logo is always the packaged image.
                StreamInfo si = new StreamInfo();
                si.Provider = StreamProviders.Own3D;
                si.Title = stream.Element("results").Element("title").Value ?? "";
                si.DataLink = "http://www.own3d.tv/livestream/" + stream.Element("results").Element("id").Value ?? "";
                si.Description = stream.Element("results").Element("title").Value ?? "";
                si.CurrentViewerCount = int.Parse(stream.Element("results").Element("ViewerCount").Value ?? "");
                si.Online = Boolean.Parse(stream.Element("results").Element("IsLive").Value ?? "false");
                si.StreamName = si.Title;
                si.Id = stream.Element("results").Element("id").Value;
                si.ChatInfo = "provider=own3d&chatinfo=http://www.own3d.tv/chat/" + si.Title;
                si.LogoSource = "pack://application:,,/images/logos/owned.png";
                si.PageUrl = "http://www.own3d.tv/live/" + stream.Element("results").Element("id").Value ?? "";
                si.Featured = Cache.FeaturedStreams.Contains(si.Id);
                si.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(si.Id);
                return si;
            }
            else if (stream.Element("provider").Value == "ustream")
            {
                StreamInfo si = new StreamInfo();
                si.Provider = StreamProviders.Ustream;
                si.Title = stream.Element("results").Element("title").Value ?? "";
                if (stream.Element("results").Element("description") != null)
                {
                    si.Description = stream.Element("results").Element("description").Value ?? "";
                }
                // Online only when `status` is exactly "live".
                si.Online = stream.Element("results").Element("status").Value == "live";
                si.DataLink = "http://www.ustream.tv/flash/live/1/" +
                              stream.Element("results").Element("id").Value.Trim();
                si.StreamName = stream.Element("results").Element("title").Value ?? "";
                si.CurrentViewerCount = int.Parse(stream.Element("results").Element("viewersNow").Value);
                si.ChatInfo = stream.Element("results").Element("chat").Value;
                // The small image is used only when both the `imageUrl` element and its `small`
                // child have text; otherwise the packaged logo is used.
                si.LogoSource = !string.IsNullOrEmpty(stream.Element("results").Element("imageUrl").Value) &&
                                !string.IsNullOrEmpty(stream.Element("results").Element("imageUrl").Element("small").Value)
                                    ? stream.Element("results").Element("imageUrl").Element("small").Value
                                    : "pack://application:,,/images/logos/selendis.gif";
                si.PageUrl = stream.Element("results").Element("url").Value;
                si.Id = stream.Element("results").Element("id").Value;
                si.Featured = Cache.FeaturedStreams.Contains(si.Id);
                si.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(si.Id);
                return si;
            }
            else if (stream.Element("provider").Value == "justin")
            {
                StreamInfo si = new StreamInfo();
                si.Provider = StreamProviders.Justin;
                si.Title = stream.Element("results").Element("title").Value ?? "";
                if (stream.Element("results").Element("description") != null)
                {
                    si.Description = stream.Element("results").Element("description").Value ?? "";
                }
                // Online when `format` is exactly "live". The viewer count comes from
                // `stream_count`.
                si.Online = stream.Element("results").Element("format").Value == "live";
                si.DataLink = "http://www.justin.tv/widgets/live_embed_player.swf?channel=" +
                              stream.Element("results").Element("id").Value.Trim();
                si.StreamName = stream.Element("results").Element("title").Value ?? "";
                si.CurrentViewerCount = int.Parse(stream.Element("results").Element("stream_count").Value);
                // Id must be set before ChatInfo, because the chat URL on the next line is built
                // from `si.Id`.
                si.Id = stream.Element("results").Element("id").Value;
                si.ChatInfo = "provider=justin&chatinfo=http://www.justin.tv/chat/embed?channel=" + si.Id + "&default_chat=jtv";
                si.LogoSource = !string.IsNullOrEmpty(stream.Element("results").Element("image_url_medium").Value)
                    ? stream.Element("results").Element("image_url_medium").Value
                    : "pack://application:,,/images/logos/selendis.gif";
                // The page URL is built from the id, the channel name.
                si.PageUrl = "http://justin.tv/" + si.Id;
                si.Featured = Cache.FeaturedStreams.Contains(si.Id);
                si.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(si.Id);
                return si;
            }
            else if (stream.Element("provider").Value == "scstreams")
            {
                StreamInfo si = new StreamInfo();
                si.Provider = StreamProviders.ScStreams;
                si.Title = stream.Element("results").Element("name").Value ?? "";
                if (stream.Element("results").Element("description") != null)
                {
                    si.Description = stream.Element("results").Element("description").Value ??
                                     "";
                }
                // The test is reversed compared with the other branches: any `islive` text except
                // exactly "false", including empty text, counts as online.
                si.Online = stream.Element("results").Element("islive").Value != "false";
                si.DataLink = "http://www.sc-streams.com/playlive.php?stream_id=" +
                              stream.Element("results").Element("id").Value.Trim();
                si.StreamName = stream.Element("results").Element("name").Value ?? "";
                si.CurrentViewerCount = int.Parse(stream.Element("results").Element("viewer").Value);
                si.Id = stream.Element("results").Element("id").Value;
                // Empty chat info makes OldStreamPlayer hide its Chat label for these streams.
                si.ChatInfo = "";
                si.LogoSource = !string.IsNullOrEmpty(stream.Element("results").Element("image").Value)
                                    ? stream.Element("results").Element("image").Value
                                    : "pack://application:,,/images/logos/selendis.gif";
                si.PageUrl = "http://www.sc-streams.com/live/17" + si.Id;
                si.Featured = Cache.FeaturedStreams.Contains(si.Id);
                si.Favorited = Properties.Settings.Default.favstreams.Split(',').Contains(si.Id);
                return si;
            }
            else
            {
                return null;
            }
        }
    }
}
