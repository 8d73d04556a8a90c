/*
 * One tweet of the RSS window: the header row of an item over the tweet's text; a click opens the
 * tweet in the browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace StarcraftCalendar.Windows.RssWindow
{
    public partial class TwitterUserControl : RssWindowItem
    {
        /// <summary>
        /// The constructor's values are kept here unchanged, so the RssWindowItem getters return
        /// exactly what the item was built with.
        /// </summary>
        private readonly string _source;
        private readonly string _title;
        private readonly string _link;
        private readonly string _description;
        private readonly DateTime _pubdate;

        public TwitterUserControl(string source, string title, string link, string description, DateTime pubdate)
        {
            InitializeComponent();
            _source = source;
            _title = title;
            _link = link;
            _description = description;
            _pubdate = pubdate;
            // The header gets source in both its first two arguments, and the title goes into the
            // tweet's body text below it.
            header.Content = new itemheader(source, source, link, description, pubdate);
            tweet.Text = title;
        }

        public string Source() { return _source; }
        public string Title() { return _title; }
        public string Link() { return _link; }
        public string Description() { return _description; }
        public DateTime Pubdate() { return _pubdate; }

        /// <summary>
        /// Called by the RSS window's search and kind filters to show or hide this item.
        /// </summary>
        public void SetVisibility(Visibility vis)
        {
            Visibility = vis;
        }

        private void GoToTweet(object sender, MouseButtonEventArgs e)
        {
            Uri target;
            if (Uri.TryCreate(_link, UriKind.Absolute, out target) && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                // Process.Start on an address opens it with the shell's default handler.
                Process.Start(_link);
            }
        }
    }
}
