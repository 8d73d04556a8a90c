/*
 * Shows cached and freshly fetched feed entries as a newest-first list of Twitter or RSS item
 * controls, with a console pane that reports progress for each feed. The constructor fills the
 * list from the XML cache file, or refreshes when that file holds no FeedItem elements. A refresh
 * clears the shared Cache.CachedFeedItems list and starts one BackgroundWorker per Location in the
 * feed list file. GotFeeds merges each result into that cache on the UI thread and rebuilds the
 * list once every worker has reported. Search text and the kind toggles only change the visibility
 * of existing controls, and closing writes the cache back to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using StarcraftCalendar.Class;
using StarcraftCalendar.Settings;
using log4net;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using StarcraftCalendar.Windows.RssWindow;

namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for FullRSS.xaml
    /// </summary>
    public partial class FullRSS
    {
        private static ILog Log =
    LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Number of Location entries in the current refresh, set by GatherRssData; when doneCount
        /// reaches it, every worker has reported.
        /// </summary>
        int feedCount = 0;
        /// <summary>
        /// Completions counted so far in the current refresh, errors included; it is reset to zero
        /// before any worker starts, so a second refresh counts afresh.
        /// </summary>
        int doneCount = 0;
        private List<GenericFeedItem> mainlist = new List<GenericFeedItem>();

        public FullRSS()
        {
            InitializeComponent();

            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");

            // Handle the widow events for the buttons
            sbox.sbtnHandler += sboxOnSearch;
            // The search box raises these for its search and cancel buttons; btnClose_Click
            // removes both handlers again.
            sbox.cbtnHandler += sboxOnCancel;

            // Load the RSS from the cache file.

            XDocument doc = new XDocument();
            // When no cache file exists, the list stays empty and nothing is fetched until Refresh
            // is pressed.
            if (File.Exists(Utility.RssFeedCache()))
            {
                doc = XDocument.Load(Utility.RssFeedCache());

                // A file with no FeedItem elements, such as one saved while the cache was empty,
                // triggers a full refresh instead.
                if(doc.Descendants("FeedItem").Count() > 0)
                {
                    //JUST LOAD IT IN!
                    IOrderedEnumerable<XElement> items = doc.Descendants("FeedItem").OrderByDescending(x => x.Element("pubdate").Value);
                    // The sort compares the stored pubdate strings, which btnClose_Click writes in
                    // the year-first form XElement uses for DateTime values; DateTime.Parse below
                    // turns them back into dates for the controls. A window closed without its
                    // close button left its items in the shared cache, so they are dropped first.
                    Cache.CachedFeedItems.Clear();
                    foreach (XElement currentItem in items)
                    {
                        // Kept in the shared cache too, so closing saves these items again.
                        Cache.CachedFeedItems.Add(new GenericFeedItem
                            {
                                Source = currentItem.Element("source").Value,
                                Title = currentItem.Element("title").Value,
                                Link = currentItem.Element("link").Value,
                                Description = currentItem.Element("description").Value,
                                PubDate = DateTime.Parse(currentItem.Element("pubdate").Value)
                            });
                        // An entry counts as a tweet when its link contains "twitter"; every other
                        // entry, video links included, gets an RssUserControl.
                        if (currentItem.Element("link").Value.Contains("twitter"))
                        {
                            FutureListPanel.Children.Add(new TwitterUserControl(currentItem.Element("source").Value,
                                                                                currentItem.Element("title").Value,
                                                                                currentItem.Element("link").Value,
                                                                                currentItem.Element("description").Value,
                                                                                DateTime.Parse(currentItem.Element("pubdate").Value)));
                        }
                        else
                        {
                            FutureListPanel.Children.Add(new RssUserControl(currentItem.Element("source").Value,
                                                                            currentItem.Element("title").Value,
                                                                            currentItem.Element("link").Value,
                                                                            currentItem.Element("description").Value,
                                                                            DateTime.Parse(currentItem.Element("pubdate").Value)));                            
                        }
                    }
                }
                else
                {
                    // GET NEW DATA!
                    GatherRssData();
                }
            }
            // Gives the search box text the same font as the Refresh button.
            sbox.tbox.FontFamily = refbut.FontFamily;
        }


        /// <summary>
        /// Refresh button handler: it throws away the shown list and the shared cache and fetches
        /// every feed again.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            GatherRssData();    
        }

        private void GatherRssData()
        {
            consolelbl.Content="LOADING...";
            FutureListPanel.Children.Clear();
            // The shared list is emptied first so that duplicate checks and the final rebuild in
            // GotFeeds only see items from this refresh.
            Cache.CachedFeedItems.Clear();
            loadingarea.Visibility = Visibility.Visible;
            ListPanel.Children.Clear();
            // The feed list file is read on the UI thread, and the text of each Location element
            // is used as one feed URL.
            XDocument doc = XDocument.Load(Utility.RssFeedsToList());
            // Every Location starts exactly one worker, and GotFeeds runs once per worker whatever
            // the outcome, so this count tells GotFeeds when the last one has finished.
            feedCount = doc.Descendants("Location").Count();
            doneCount = 0;
            // The foreach consumes the parallel query on the UI thread, so the controls below are
            // still created there; the URLs may arrive in a different order than the file lists
            // them.
            foreach (XElement url in from url in doc.Descendants("Location").AsParallel()
                                     select url)
            {
                // The stopwatch starts before the worker is queued, so the reported time includes
                // any wait for a thread-pool thread.
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // This console line reaches GotFeeds through the closure, so each worker's outcome
                // overwrites its own line.
                var ts = new TextBlock();
                ts.Style = (Style) FindResource("ScOptionsTextBlockStyle");
                ts.Text = "Loading - " + url.Value;
                ts.HorizontalAlignment = HorizontalAlignment.Left;
                ListPanel.Children.Add(ts);
                // A worker created on the UI thread raises RunWorkerCompleted back on the UI
                // thread, which is why GotFeeds can touch controls and the shared cache directly.
                var bw = new BackgroundWorker();
                bw.DoWork += GetFeeds;
                bw.RunWorkerCompleted += (senderu, e) => GotFeeds(ts,e,sw);
                bw.RunWorkerAsync(url.Value);
            }
        }

        /// <summary>
        /// Parses one feed on whatever thread calls it, adds entries not yet in the shared cache,
        /// then has LinkProcessed redraw on the UI thread.
        /// </summary>
        private void ProcessLink(object state)
        {
            string url = (string)state;
            try {
                GenericFeedParser parser = new GenericFeedParser();
                List<GenericFeedItem> items = parser.ReadFeedItems(url);

                foreach (var result in items.OrderByDescending(x=> x.PubDate))
                {
                    // Don't add items we already know about.
                    if (!Cache.CachedFeedItems.Contains(result))
                    {
                        Cache.CachedFeedItems.Add(result);
                    }

                }

                // Invoke blocks this thread until LinkProcessed has run on the UI thread.
                Dispatcher.Invoke(new ThreadDone(LinkProcessed));
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Counts one finished feed and rebuilds both panels from the whole shared cache: one
        /// "Loaded - source" line per distinct Source, then every item newest first.
        /// </summary>
        public void LinkProcessed()
        {
            doneCount = doneCount + 1;
            
            var groupByAuthorsQuery =
                    from l in Cache.CachedFeedItems
                    group l by l.Source
                        into g
                        select new { Source = g.Key, Items = g };

            ListPanel.Children.Clear();

            foreach (var grouping in groupByAuthorsQuery)
            {
                var ts = new TextBlock();
                ts.Style = (Style)FindResource("ScOptionsTextBlockStyle");
                ts.Text = "Loaded - " + grouping.Source;
                ts.HorizontalAlignment = HorizontalAlignment.Left;
                ListPanel.Children.Add(ts);
            }

            // Keeps the latest console lines in view.
            ScrollViewer.ScrollToBottom();
            FutureListPanel.Children.Clear();
            foreach (GenericFeedItem currentItem in Cache.CachedFeedItems.OrderByDescending(x=> x.PubDate))
            {
                if (currentItem.Link.Contains("twitter"))
                {
                    FutureListPanel.Children.Add(new TwitterUserControl(currentItem.Source,
                                                                        currentItem.Title,
                                                                        currentItem.Link,
                                                                        currentItem.Description,
                                                                        currentItem.PubDate));
                }
                else
                {
                    FutureListPanel.Children.Add(new RssUserControl(currentItem.Source,
                                                                    currentItem.Title,
                                                                    currentItem.Link,
                                                                    currentItem.Description,
                                                                    currentItem.PubDate));                        
                }
            }
            // The DONE label appears only after every Location has been counted, the same
            // condition GotFeeds uses.
            if (doneCount == feedCount)
            {
                loadingarea.Visibility = Visibility.Collapsed;
                consolelbl.Content = "DONE...";
            }
        }

        /// <summary>
        /// Parameterless callback type that Dispatcher.Invoke takes to run LinkProcessed on the UI
        /// thread.
        /// </summary>
        public delegate void ThreadDone();

        /// <summary>
        /// Runs on a worker thread and touches no controls; it only parses the URL passed to
        /// RunWorkerAsync and hands the list back as the Result.
        /// </summary>
        private void GetFeeds(object sender, DoWorkEventArgs e)
        {
            try
            {
                GenericFeedParser parser = new GenericFeedParser();
                string url = (string)e.Argument;
                e.Result = parser.ReadFeedItems(url);
            }
            catch (Exception)
            {
                // Setting Cancel makes RunWorkerCompleted report Cancelled; GotFeeds checks that
                // before touching Result, which would throw in that state.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Completion handler for one feed's worker. It runs on the UI thread and counts the feed
        /// toward doneCount whatever the outcome.
        /// </summary>
        private void GotFeeds(TextBlock ts, RunWorkerCompletedEventArgs e, Stopwatch sw)
        {
            // Both failure branches stop the clock, pad the "Loading - url" line to 40 characters
            // and append the elapsed time; for example, 1.5 s shows as "Error! 1.50 s!".
            if(e.Cancelled)
            {
                sw.Stop();
                ts.Text = ts.Text.PadRight(40) + " Error! " + string.Format("{0:0.00}", sw.Elapsed.TotalSeconds) + " s!";
            }
            else if(e.Error != null)
            {
                sw.Stop();
                ts.Text = ts.Text.PadRight(40) + " Error! " + string.Format("{0:0.00}", sw.Elapsed.TotalSeconds) + " s!";
            }
            else
            {
                // Result holds the List<GenericFeedItem> that GetFeeds stored; a failed parse
                // never reaches this cast.
                var items = (List<GenericFeedItem>)e.Result;

                foreach (GenericFeedItem currentItem in items.OrderByDescending(x=> x.PubDate))
                {
                    // Don't add items we already know about.
                    if (!Cache.CachedFeedItems.Contains(currentItem))
                    {
                        // Contains uses GenericFeedItem.Equals, so an item already cached with the
                        // same Title and PubDate, for example from another feed, is skipped.
                        Cache.CachedFeedItems.Add(currentItem);
                    }
                }
                

                // Walking a batch ordered 3, 2, 1 (newest first) and inserting each item at index
                // 0 leaves 1, 2, 3 at the top of the panel, above earlier batches. The rebuild
                // after the last worker replaces this with the full newest-first list.
                foreach (GenericFeedItem currentItem in items.OrderByDescending(x=> x.PubDate))
                {
                    if (currentItem.Link.Contains("twitter"))
                    {
                        FutureListPanel.Children.Insert(0, new TwitterUserControl(currentItem.Source,
                                                                            currentItem.Title,
                                                                            currentItem.Link,
                                                                            currentItem.Description,
                                                                            currentItem.PubDate));
                    }
                    else
                    {
                        FutureListPanel.Children.Insert(0, new RssUserControl(currentItem.Source,
                                                                        currentItem.Title,
                                                                        currentItem.Link,
                                                                        currentItem.Description,
                                                                        currentItem.PubDate));                        
                    }
                }

                sw.Stop();
                // For an empty feed the console line keeps its "Loading - url" text; only the
                // clock is stopped.
                if (items.Count > 0)
                {
                    // The kind prefix comes from the first item's link, checked in this order:
                    // youtube, then blip, then anything that is not twitter counts as Rss. Twitter
                    // feeds get no prefix.
                    string kind = "";

                    if (items.First().Link.Contains("youtube"))
                    {
                        kind = "YouTube / ";
                    }
                    else if (items.First().Link.Contains("blip"))
                    {
                        kind = "Blip / ";
                    }
                    else if (!items.First().Link.Contains("twitter"))
                    {
                        kind = "Rss / ";
                    }

                    // Name and time are padded into columns: "YouTube / " plus the trimmed source
                    // is padded to 30 characters, then " DONE in 0.85 s!" is right-aligned in 20.
                    ts.Text = (kind + items.First().Source.Trim()).PadRight(30) + (" DONE in " + string.Format("{0:0.00}", sw.Elapsed.TotalSeconds) + " s!").PadLeft(20);
                }
            }

            // Failures are counted too, so a feed that errors still lets the refresh complete.
            doneCount = doneCount + 1;

            // Only after the last worker reports is the console hidden and the panel rebuilt from
            // the whole cache in PubDate order, with the same Twitter or RSS choice as the
            // constructor.
            if (doneCount == feedCount)
            {
                loadingarea.Visibility = Visibility.Collapsed;
                FutureListPanel.Children.Clear();
                foreach (GenericFeedItem currentItem in Cache.CachedFeedItems.OrderByDescending(x=> x.PubDate))
                {
                    if (currentItem.Link.Contains("twitter"))
                    {
                        FutureListPanel.Children.Add(new TwitterUserControl(currentItem.Source,
                                                                            currentItem.Title,
                                                                            currentItem.Link,
                                                                            currentItem.Description,
                                                                            currentItem.PubDate));
                    }
                    else
                    {
                        FutureListPanel.Children.Add(new RssUserControl(currentItem.Source,
                                                                        currentItem.Title,
                                                                        currentItem.Link,
                                                                        currentItem.Description,
                                                                        currentItem.PubDate));                        
                    }
                }
            }
        }


        #region searchbox
        /// <summary>
        /// Undoes any search or kind filter by making every item visible again. The argument is not
        /// read, so FilterChanged can pass any text. Each child must be an RssWindowItem, since the
        /// foreach casts it.
        /// </summary>
        private void sboxOnCancel(string strvalue)
        {
            foreach (RssWindowItem c in FutureListPanel.Children)
            {
                c.SetVisibility(Visibility.Visible);
            }
        }
        /// <summary>
        /// Matches the text case-insensitively as a substring of title, description and source:
        /// searching "final" keeps an item titled "Grand Final" and collapses one that matches none
        /// of the three. Blank or all-space text returns without changing anything, so an earlier
        /// filter stays in place.
        /// </summary>
        private void sboxOnSearch(string strValue)
        {
            if (string.IsNullOrEmpty(strValue.Trim()))
            {
                return;}

            var list = FutureListPanel;
            foreach (RssWindowItem c in list.Children)
            {
                if (!c.Title().ToLower().Contains(strValue.ToLower()) && !c.Description().ToLower().Contains(strValue.ToLower())  && !c.Source().ToLower().Contains(strValue.ToLower()))
                {
                    c.SetVisibility(Visibility.Collapsed);
                }
                else
                {
                    c.SetVisibility(Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// Shows only items of one kind, judged by substrings of the link, where "rss" means none
        /// of twitter, youtube or blip. Any other type name leaves each item's visibility as it
        /// was, and a known type replaces rather than narrows any search filter.
        /// </summary>
        public void SearchByType(string type)
        {
            if (string.IsNullOrEmpty(type.Trim()))
            {
                return;
            }

            foreach (RssWindowItem c in FutureListPanel.Children)
            {
                // An empty link matches no kind, so such an item is hidden under every non-blank
                // type, known or not.
                if (c.Link() != "")
                {
                    if (type == "twitter")
                    {
                        c.SetVisibility(!c.Link().Contains("twitter") ? Visibility.Collapsed : Visibility.Visible);
                    }

                    if (type == "rss")
                    {
                        c.SetVisibility(c.Link().Contains("twitter") || c.Link().Contains("youtube") ||c.Link().Contains("blip") ? Visibility.Collapsed : Visibility.Visible);
                    }

                    if (type == "youtube")
                    {
                        c.SetVisibility(!c.Link().Contains("youtube") ? Visibility.Collapsed : Visibility.Visible);
                    }   
  
                    if (type == "blip")
                    {
                        c.SetVisibility(!c.Link().Contains("blip") ? Visibility.Collapsed : Visibility.Visible);
                    }                    
                }
                else
                {
                    // FORCE A COLLAPSE. HEADER!
                    c.SetVisibility(Visibility.Collapsed);
                }
            }
        }
        #endregion

        #region button clicks

        /// <summary>
        /// DragMove throws unless the left button is down, so presses of other buttons that reach
        /// this handler are ignored.
        /// </summary>
        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Writes every item in the shared cache to the cache file, replacing it, as root/FeedItem
        /// elements with the child names the constructor reads back. It then detaches the search
        /// handlers, saves the settings and closes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // SAVE THE CACHE FIRST.
            XDocument doc = new XDocument();
            doc.Add(new XElement("root"));
            foreach (GenericFeedItem feeditem in Cache.CachedFeedItems)
            {
                XElement root = new XElement("FeedItem");
                root.Add(new XElement("source", feeditem.Source));
                root.Add(new XElement("title", feeditem.Title));
                root.Add(new XElement("link", feeditem.Link));
                // XElement writes the DateTime as year-first XML date text, which the constructor
                // sorts as text and reads back with DateTime.Parse.
                root.Add(new XElement("pubdate", feeditem.PubDate));
                root.Add(new XElement("description", feeditem.Description));
                doc.Element("root").Add(root);
            }
            Cache.CachedFeedItems.Clear();
            doc.Save(Utility.RssFeedCache());

            // UNASSIGN THE WIRE
            sbox.sbtnHandler -= sboxOnSearch;
            sbox.cbtnHandler -= sboxOnCancel;

            Properties.Settings.Default.Save();
            Cache.CachedFeedItems.Clear();
            // The shared list is left null after closing; its getter makes a new empty list on the
            // next use.
            Cache.CachedFeedItems = null;
            Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Keeps one settings window in Cache.SettingsWindow: the first click creates and shows it,
        /// and later clicks bring it to the front.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            if (Cache.SettingsWindow == null)
            {
                Cache.SettingsWindow = new SettingsWindow(3);
                Cache.SettingsWindow.Show();
            }
            else
            {
                Cache.SettingsWindow.Activate();
            }
        }

        /// <summary>
        /// Shows or hides the console pane by hand; GatherRssData also shows it, and the end of a
        /// refresh hides it.
        /// </summary>
        private void btnConsole_Click(object sender, RoutedEventArgs e)
        {
            if (loadingarea.Visibility == Visibility.Collapsed)
            {
                loadingarea.Visibility = Visibility.Visible;
            }
            else
            {
                loadingarea.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Click handler shared by the four kind toggles, which it tells apart by Name. Checking
        /// one applies SearchByType with its kind, and unchecking it clears all filters through
        /// sboxOnCancel.
        /// </summary>
        private void FilterChanged(object sender, RoutedEventArgs e)
        {
            if ((sender as ToggleButton).Name == "RssButton")
            {
                if ((sender as ToggleButton).IsChecked == true)
                {
                    // Filter Rss Feeds
                    SearchByType("rss");
                    (sender as ToggleButton).IsChecked = true;
                }
                else
                {
                    if ((sender as ToggleButton).IsChecked == false)
                    {
                        sboxOnCancel("blah");
                        (sender as ToggleButton).IsChecked = false;
                    }
                }
            }
            else if ((sender as ToggleButton).Name == "TwitterButton")
            {
                if ((sender as ToggleButton).IsChecked == true)
                {
                    // Filter Twitter Feeds
                    SearchByType("twitter");
                    (sender as ToggleButton).IsChecked = true;
                }
                else
                {
                    if ((sender as ToggleButton).IsChecked == false)
                    {
                        sboxOnCancel("blah");
                        (sender as ToggleButton).IsChecked = false;
                    }
                }
            }
            else if ((sender as ToggleButton).Name == "YouTubeButton")
            {
                if ((sender as ToggleButton).IsChecked == true)
                {
                    // Filter YouTube Feeds
                    SearchByType("youtube");
                    (sender as ToggleButton).IsChecked = true;
                }
                else
                {
                    if ((sender as ToggleButton).IsChecked == false)
                    {
                        sboxOnCancel("blah");
                        (sender as ToggleButton).IsChecked = false;
                    }
                }
            }
            else if ((sender as ToggleButton).Name == "BlipButton")
            {
                if ((sender as ToggleButton).IsChecked == true)
                {
                    // Filter Blip Feeds
                    SearchByType("blip");
                    (sender as ToggleButton).IsChecked = true;
                }
                else
                {
                    if ((sender as ToggleButton).IsChecked == false)
                    {
                        sboxOnCancel("blah");
                        (sender as ToggleButton).IsChecked = false;
                    }
                }
            }

            // Unchecks every other ToggleButton under the same parent, so at most one kind filter
            // is checked at a time. Setting IsChecked in code raises no Click, so this does not
            // call FilterChanged again.
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount((sender as ToggleButton).Parent);
            for (int i = 0; i < count; i++)
            {
                ToggleButton toggleButton = System.Windows.Media.VisualTreeHelper.GetChild((sender as ToggleButton).Parent, i) as ToggleButton;
                if (toggleButton != null && toggleButton != (sender as ToggleButton))
                {
                    toggleButton.IsChecked = false;
                }
            }
        }
        #endregion

    }
}
