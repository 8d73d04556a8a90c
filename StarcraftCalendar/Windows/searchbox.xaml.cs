/*
 * Provides a search box whose text field starts with the placeholder word "Search". Go or Return
 * raises the search event with the current text. The X button raises the cancel event with an
 * empty string and puts the placeholder back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for searchbox.xaml
    /// </summary>
    public partial class searchbox : UserControl
    {
        public searchbox()
        {
            InitializeComponent();
            // Hidden rather than Collapsed, so the clear button's column keeps its width and the
            // text field does not resize.
            cbutton.Visibility = Visibility.Hidden;
            tbox.FontSize = this.FontSize;
            tbox.FontWeight = this.FontWeight;
            tbox.Cursor = Utility.GetCursor("images/cursor/SC2-ibeam-small.cur");
            tbox.FontFamily = new FontFamily(@"/StarcraftCalendar;component/Content/#Eurostile LT Std Ext Two");
        }
        // Hook up your event handler
        public delegate void OnSearchButtonClick(string strValue);
        public event OnSearchButtonClick sbtnHandler;

        public delegate void OnCancelButtonClick(string strValue);
        public event OnCancelButtonClick cbtnHandler;

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty, so the clear button stays hidden.
            if (!String.IsNullOrEmpty(tbox.Text.Trim()))
            {
                cbutton.Visibility = Visibility.Visible;
            }
            if (String.IsNullOrEmpty(tbox.Text.Trim()))
            {
                cbutton.Visibility = Visibility.Hidden;
            }
        }

        private void sbut_Click(object sender, RoutedEventArgs e)
        {
            if (sbtnHandler != null) 
                sbtnHandler(tbox.Text);
        }

        private void cbut_Click(object sender, RoutedEventArgs e)
        {
            if (cbtnHandler != null)
                cbtnHandler("");
            // This raises TextChanged, which shows the button because "Search" is not blank, so
            // the next line must come after it to hide the button again.
            tbox.Text = "Search";
            cbutton.Visibility = Visibility.Hidden;
        }

        private void tbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears any text, not only the placeholder.
            tbox.Text = "";
        }

        private void tbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Shown on any key that reaches this handler, before the text has changed.
            cbutton.Visibility = Visibility.Visible;
            if (e.Key == Key.Return && sbtnHandler != null)
            {
                sbtnHandler(tbox.Text);
            }
        }

        private void tbox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbox.Text == "Search")
            {
                tbox.Text = "";
            }
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the raw field text, which can still be the placeholder "Search".
        /// </summary>
        public string Text()
        {
            return tbox.Text;
        }
    }
}
