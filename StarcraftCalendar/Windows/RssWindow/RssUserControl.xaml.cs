/*
 * Builds one expandable feed entry. The constructor stores the item's fields and, for blip or
 * youtube links, pulls embedded player markup out of the description. It then sets an itemheader
 * as the Expander header, replaces a fixed set of HTML entities and fills the flow document. Wheel
 * scrolling passes to the FullRSS window once the inner viewer sits at its top or bottom, using
 * flags that ScrollChanged keeps current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace StarcraftCalendar.Windows.RssWindow
{
    /// <summary>
    /// Interaction logic for RssUserControl.xaml
    /// </summary>
    public partial class RssUserControl : UserControl, RssWindowItem
    {
        
        private itemheader ih;

        /// <summary>
        /// The viewer starts at its top, so upward wheel turns pass out at once.
        /// </summary>
        bool maxedUpwards = true;
        bool maxedDownwards = false;
        string playerlink = "";

        private string  _source;
        private string  _title;
        private string  _link;
        private string _description;
        private DateTime _pubdate;
        #region RssWindowItem
        /// <summary>
        /// Explicit implementations are reachable only through an RssWindowItem reference.
        /// </summary>
        string RssWindowItem.Source()
        {
            return _source;
        }
        string RssWindowItem.Title()
        {
            return _title; 
        }
        string RssWindowItem.Link()
        {
            return _link;
        }
        string RssWindowItem.Description()
        {
            return _description;
        }
        DateTime RssWindowItem.Pubdate()
        {
            return _pubdate;
        }
        /// <summary>
        /// Each key is replaced in turn by its character, so "a&amp;#8211;b&lt;br /&gt;c" becomes
        /// "a–b c".
        /// </summary>
        private Dictionary<string,char> HTMLSymbolMap = new Dictionary<string,char>()
        {
            {"&#8211;",'–'},
            {"&#8212;",'—'},
            {"&#8216;",'‘'},
            {"&#8217;",'’'},
            {"&#8218;",'‚'},
            {"&#8220;",'“'},
            {"&#8221;",'”'},
            {"&#183;",'·'},
            {"<br />",' '},
            {"&lt;",'<'},                   
        };
        #endregion
        public RssUserControl(string source,string title,string link, string description, DateTime pubdate)
        {
            InitializeComponent();
            flowDoc.Cursor = Utility.GetCursor("images/cursor/SC2-ibeam-small.cur");
            _source = source;
            _title = title;
            _link = link;
            _description = description;
            _pubdate = pubdate;
            if (_link.Contains("blip"))
            {
                // Without Singleline, the embed must sit on one line; the greedy .* runs to the
                // last </embed> on that line. The src value is captured and every match is
                // removed.
                Regex rgx = new Regex(@"<embed src=""([^""]*)"".*</embed>");
                Match mat =  rgx.Match(_description);
                if (mat.Success)
                {
                    playerlink = mat.Groups[1].Value;
                    _description = Regex.Replace(_description, @"<embed src=""([^""]*)"".*</embed>", "") ;
                }
                 
            }
            else if(_link.Contains("youtube"))
            {
                // The button is shown for any youtube link, even when the pattern below fails.
                PlayButton.Visibility = System.Windows.Visibility.Visible;
                // Group 1 takes the href text after its first '=' up to '&' or a quote, so
                // href="watch?v=abc123&x=1" gives abc123. Group 2 is the first span's text after
                // it, which then becomes the whole description.
                Regex rgx = new Regex(@"<a href=""[^=]*=([^&""]*)[^""]*"">[\w\W]*?<span>([^<]*)</span>");
                Match mat = rgx.Match(_description);
                if (mat.Success)
                {
                    playerlink = "http://www.youtube.com/v/" + mat.Groups[1].Value;
                    _description = mat.Groups[2].Value;
                }
                
            }
            
            // The header gets the description after extraction but before entity replacement.
            ih = new itemheader(source, title, link, _description, pubdate);
            exp.Header = ih;
            _description = HTMLSymbolMap.Aggregate(_description, (string current, KeyValuePair<string, char> kv) => current.Replace(kv.Key, kv.Value.ToString()));
            // HandleHyperlinkStyles expects this first block to be a Paragraph; the cast throws
            // otherwise.
            flowDoc.Blocks.Add(Utility.HandleDescriptionText(_description.Trim()));
            HandleHyperlinkStyles();
        }
        #region Cosmetic and behaviour
        
        private void HandleHyperlinkStyles()
        {
            System.Windows.Media.BrushConverter myBrushConverter = new System.Windows.Media.BrushConverter();
            System.Windows.Media.Brush linkBrush = (System.Windows.Media.Brush)myBrushConverter.ConvertFrom("#FFC0FFFF");
            linkBrush.Opacity = 0.8;
            // Only top-level inlines are checked, so hyperlinks nested in other spans keep their
            // style.
            foreach(Inline inline in ((Paragraph)flowDoc.Blocks.FirstBlock).Inlines)
            {
                if (inline is Hyperlink)
                {
                    ((Hyperlink)inline).Foreground = linkBrush;
                }
            }
        }
        #region scrolling the main window
        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            FullRSS fr = Application.Current.Windows.OfType<FullRSS>().FirstOrDefault();
            // Handled is never set, so the inner viewer still receives the wheel event.
            bool up = e.Delta > 0;
            if ((up && maxedUpwards) || !up && maxedDownwards)
            {
                if (fr != null)
                {
                    // Delta 120 moves the outer view up 60 units; Delta -120 moves it down 60.
                    fr.Scw.ScrollToVerticalOffset(fr.Scw.VerticalOffset - e.Delta * 0.5);
                }
            }
        }
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Offsets within 0.001 of zero count as the top, which absorbs rounding.
            maxedUpwards = Math.Abs(e.VerticalOffset) <= 0.001;
            // Extent 500, viewport 200 and offset 300 gives 0, the bottom. Content shorter than
            // the viewport counts as the bottom too.
            maxedDownwards = Math.Abs(e.ExtentHeight - e.VerticalOffset - e.ViewportHeight) <= 0.001 || e.ExtentHeight < e.ViewportHeight;
        }
        #endregion
        public void SetVisibility(Visibility vis)
        {
            this.Visibility = vis;
        }
        public void OpacityHidden()
        {
            // Dimmed items stay visible at 40% opacity; OpacityShown restores full opacity.
            this.Opacity = 0.4;
        }
        public void OpacityShown()
        {
            this.Opacity = 1;
        }
        private void GoToRssLink(object sender, RoutedEventArgs e)
        {
            Uri target;
            // Only absolute http or https links are handed to the shell; anything else is ignored.
            if (Uri.TryCreate(_link, UriKind.Absolute, out target) && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(_link);
            }
        }
        private void GoToPlayer(object sender, RoutedEventArgs e)
        {
            // When the setting is off, the button does nothing.
            if (Properties.Settings.Default.usenewplayer)
            {
                string location = Assembly.GetExecutingAssembly().Location;
                string directory = System.IO.Path.GetDirectoryName(location);
                Process player = new Process();
                // The player is looked for in TelriRixPlayer next to the running assembly.
                player.StartInfo.FileName = directory + "/TelriRixPlayer/BelsaRa.exe";
                player.StartInfo.UseShellExecute = false;
                // Quotes are removed from both arguments, and spaces in the title become
                // underscores, so title 'Game "One"' is passed as Game_One.
                player.StartInfo.Arguments = "\"" + _link.Replace("\"", "") + "\" \"" + _title.Replace(' ', '_').Replace("\"", "") + "\"";
                player.Start();
                player.Dispose();
            }
            
        }
        #endregion
    }
}
