/*
 * A calendar day button that shows a relative or dated label followed by a count, and reports its
 * date to a subscriber when it is clicked. Select and UnSelect swap which of two images is visible
 * and show or hide the slctd marker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace StarcraftCalendar.Windows
{
    public partial class DayTag
    {

        public event Click ClickedHandler;
        public DateTime DayTagDate;
       

        /// <summary>
        /// Does not call InitializeComponent, so DayLabel and the grids stay unset; only the
        /// date-and-count constructor builds the visual content.
        /// </summary>
        public DayTag()
        {
        }
        public DayTag(DateTime date, int count)
        {
            
            InitializeComponent();

            CultureInfo culture = new CultureInfo("en-US");

            DayTagDate = date;

            // Today, tomorrow and yesterday are matched by short-date strings, so the time of day
            // is ignored. Other dates from three days back to four days ahead of the current
            // moment get the en-US weekday name. Dates outside that range show the day number and
            // the English month name. The count then follows in brackets, for example "Today (3)"
            // for a count of 3.
            if (date.ToShortDateString() == DateTime.Now.ToShortDateString())
            {
                DayLabel.Text = "Today";
            }
            else if (date.ToShortDateString() == DateTime.Now.AddDays(1).ToShortDateString())
            {
                DayLabel.Text = "Tomorrow";
            }
            else if (date.ToShortDateString() == DateTime.Now.AddDays(-1).ToShortDateString())
            {
                DayLabel.Text = "Yesterday";
            }
            else if (date < DateTime.Now.AddDays(4) && date > DateTime.Now.AddDays(-3))
            {
                DayLabel.Text = date.ToString("dddd", culture);
            }
            else
            {
                DayLabel.Text = date.ToString("dd MMMM", culture);
            }
            DayLabel.Text += " (" + count + ")";
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Passes this tag and its date to the ClickedHandler subscriber.
            ClickedHandler(this, DayTagDate);
            
        }

        public delegate void Click(DayTag sender, DateTime date);

        public void Select()
        {
            Day2Grid.Visibility = Visibility.Visible;
            DayGrid.Visibility = Visibility.Collapsed;
            slctd.Visibility = Visibility.Visible;
        }

        public void UnSelect()
        {
            DayGrid.Visibility = Visibility.Visible;
            Day2Grid.Visibility = Visibility.Collapsed;
            slctd.Visibility = Visibility.Collapsed;
        }

    }
}
