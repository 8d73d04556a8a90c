/*
 * Fills one feed-list header row: the title goes in the middle column, and the publish date and
 * time go in the right one as day.month.two-digit-year and 24-hour "HH : mm". The GenericFeedItem
 * constructor sets only those fields. The field-by-field constructor also shows the source as a
 * tooltip and picks a logo by a substring of the link, checking blip before youtube. A link
 * containing neither leaves the logo without a source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Media;
using StarcraftCalendar.Class;

namespace StarcraftCalendar.Windows.RssWindow {
    public partial class itemheader : UserControl {
        public delegate void OnUnCheck();
        public event OnUnCheck UnCheckHandler;
        public delegate void OnCheck();
        public event OnCheck CheckHandler;

        public itemheader(GenericFeedItem inc) {
            InitializeComponent();



            lbl.Text = inc.Title;
            Datelbl.Text = string.Format("{0:dd.MM.yy}", inc.PubDate);
            Timelbl.Text = string.Format("{0:HH : mm}", inc.PubDate);
        }

        public itemheader(string source, string title, string link, string description, DateTime pubdate) {

            InitializeComponent();
            ToolTip toolTip = new ToolTip();
            toolTip.Content = source;
            this.ToolTip = toolTip;
            if(link.Contains("blip")) {
                ImageSourceConverter converter = new ImageSourceConverter();
                logo.Source = (ImageSource)converter.ConvertFromString("pack://application:,,/images/logos/blip.jpg");

            } else if(link.Contains("youtube")) {
                ImageSourceConverter converter = new ImageSourceConverter();
                logo.Source = (ImageSource)converter.ConvertFromString("pack://application:,,/images/logos/yt.gif");
            }

            lbl.Text = title;
            Datelbl.Text = string.Format("{0:dd.MM.yy}", pubdate);
            Timelbl.Text = string.Format("{0:HH : mm}", pubdate);

        }

    }
}
