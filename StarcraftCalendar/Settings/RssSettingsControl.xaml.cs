/*
 * RSS feeds settings page: one RssSettingsItem row per Location of the feed list file, each with
 * its Remove button, and a name and address to add a feed to the file.
 */
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace StarcraftCalendar.Settings
{
    public partial class RssSettingsControl
    {
        public RssSettingsControl()
        {
            InitializeComponent();
            foreach (XElement location in XDocument.Load(Utility.RssFeedsToList()).Descendants("Location"))
            {
                FeedsPanel.Children.Add(new RssSettingsItem(location.Attribute("Name").Value));
            }
        }

        private void AddFeed_Click(object sender, RoutedEventArgs e)
        {
            string name = NameBox.Text.Trim();
            string url = UrlBox.Text.Trim();
            XDocument xDoc = XDocument.Load(Utility.RssFeedsToList());
            // Names identify rows for Remove, so an empty or taken name is not added.
            if (name == "" || url == "" || xDoc.Descendants("Location").Any(x => x.Attribute("Name").Value == name)) return;
            xDoc.Root.Add(new XElement("Location", new XAttribute("Name", name), url));
            xDoc.Save(Utility.RssFeedsToList());
            FeedsPanel.Children.Add(new RssSettingsItem(name));
            NameBox.Text = "";
            UrlBox.Text = "";
        }
    }
}
