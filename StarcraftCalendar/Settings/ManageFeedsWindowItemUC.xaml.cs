/*
 * Shows one configured feed name with a Remove button. Clicking it deletes the first Location
 * element whose Name attribute equals that name from the XML file at Utility.RssFeedsToList(),
 * saves the file and collapses the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace StarcraftCalendar.Settings
{
    /// <summary>
    /// Interaction logic for ManageFeedsWindowItemUC.xaml
    /// </summary>
    public partial class RssSettingsItem : UserControl
    {
        XElement srcConfig;
        bool doneLoading;
        public RssSettingsItem(string name)
        {
            InitializeComponent();
            NameTB.Content = name;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            XDocument xDoc = XDocument.Load(Utility.RssFeedsToList());
            // First throws if no Location matches, so the label must still equal a saved name.
            XElement elementToRemove = xDoc.Descendants("Location").First(x => x.Attribute("Name").Value == NameTB.Content.ToString());
            elementToRemove.Remove();
            xDoc.Save(Utility.RssFeedsToList());
            this.Visibility = Visibility.Collapsed;
        }
    }
}
