/*
 * Shows a horizontal strip of day tags, one for each group of calendar items, and reports which
 * day the user picks. On load it reads the items of the open NewCalendar window, builds a DayTag
 * with an event count for each group, selects today's tag and scrolls toward it. Clicks go through
 * DateClicked, which moves the single selection, scrolls the strip and raises DateChangedHandler
 * with the tag's date.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;



namespace StarcraftCalendar.Windows
{
    /// <summary>
    /// Interaction logic for DateFilter.xaml
    /// </summary>
    public partial class DateFilter : UserControl
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
 
        public delegate void DateChanged(DateTime date);

        public event DateChanged DateChangedHandler;

        private ImageSourceConverter imgConv = new ImageSourceConverter();
        /// <summary>
        /// The currently selected tag, or null. HandleSelection keeps at most one tag selected by
        /// unselecting the old one before replacing it.
        /// </summary>
        public DayTag selectedDay;

        ImageSource selectedimg;
        ImageSource normalimg;

        public DateFilter()
        {
            Log.Info("Creating DateFilter");
            InitializeComponent();
        }

        void DateClicked(DayTag sender, DateTime date)
        {
            Log.Info("Day Changed");
            HandleSelection(sender);
            
            // x is a 1-based position, and index stays 0 if sender is not found among the panel's
            // children.
            int x = 0;
            int index = 0;

            foreach (var daytag in sp.Children)
            {
                x += 1;

                if(daytag == sender)
                {
                    index = x;
                    break;
                }
            }



            // Example: clicking the fifth tag scrolls to 150 * (5 - 3) = 300.
            sw.ScrollToHorizontalOffset(150 * (index - 3));

            DateChangedHandler(date);
        }

        private void HandleSelection(DayTag sender)
        {
            if(selectedDay != null)
            {
                selectedDay.UnSelect();
            }

            selectedDay = sender;
            selectedDay.Select();
        }

        public void SelectToday()
        {
            // find the day tag for today, and select it

            int x = 0;

            // x counts the tags before a match, so a match scrolls to 150 * (x - 2). The loop does
            // not break, so a later tag with the same day of year is also handled and ends up
            // selected.
            foreach(DayTag g in sp.Children.Cast<DayTag>())
            {

                if (g.DayTagDate.DayOfYear == DateTime.Now.DayOfYear)
                {
                    sw.ScrollToHorizontalOffset(150 * (x - 2));

                    HandleSelection(g);
                }

                else
                {
                    x += 1;
                }
            }
        }

        /// <summary>
        /// Same search as SelectToday, matching only on the day of year of the given date, and it
        /// does not raise DateChangedHandler.
        /// </summary>
        public void SelectDay(DateTime inc)
        {
            int x = 0;

            foreach (DayTag g in sp.Children.Cast<DayTag>())
            {

                if (g.DayTagDate.DayOfYear == inc.DayOfYear)
                {
                    sw.ScrollToHorizontalOffset(150 * (x - 2));

                    HandleSelection(g);
                }

                else
                {
                    x += 1;
                }
            }

        }

        public void UnSelectAll()
        {
            if(selectedDay != null)
            {
                selectedDay.UnSelect();
                selectedDay = null;
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires an open NewCalendar window, because First throws InvalidOperationException
            // when there is none.
            var calendar = Application.Current.Windows.OfType<NewCalendar>().First();
            // Groups items by the date of their local start. Each tag takes the first item's time in
            // its group as its date, and groups keep the order of the panel's children.
            var days = calendar.FutureListPanel.Children.Cast<CalendarItem>().GroupBy(n => n.iNot.DateTimeAtCurrentTimeZone().Date)
                .Select(g => new { Day = g.Key, Date = g.First().iNot.DateTimeAtCurrentTimeZone(), Events = g });

            int x = 0;
            int todayIndex = 0;

            foreach (var day in days)
            {
                x += 1;
                DayTag dayTag = new DayTag(day.Date, day.Events.Count());
                dayTag.ClickedHandler += new DayTag.Click(DateClicked);
                sp.Children.Add(dayTag);
                // Today is matched by comparing short date strings in the current culture. If no
                // tag matches, todayIndex stays 0 and the strip scrolls to 150 * (0 - 3).
                if(day.Date.ToShortDateString() == DateTime.Now.ToShortDateString())
                {
                    todayIndex = x;
                    selectedDay = dayTag;
                    dayTag.Select();
                }
            }

            sw.ScrollToHorizontalOffset(150 * (todayIndex - 3));
        }
    }
}
