/*
 * Full calendar window listing cached events from three days back to ten days ahead as
 * CalendarItem rows in FutureListPanel, all created once in the constructor. Filtering never
 * rebuilds the list: the date filter, text search and broadcaster buttons only collapse or show
 * rows. Broadcaster blocking is stored in the eventfilter setting as comma-prefixed type names,
 * which HandleFilters reads on open and RefreshEventsList applies to each row's check state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using StarcraftCalendar.Class;
using log4net;
using PreEmptive.Attributes;
using StarcraftCalendar.Settings;

namespace StarcraftCalendar.Windows
{

    /// <summary>
    /// Interaction logic for NewCalendar.xaml
    /// </summary>
    public partial class NewCalendar
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [Feature("Show New Calendar")]
        public NewCalendar()
        {
            InitializeComponent();
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");
            sbox.sbtnHandler += sboxOnSearch;
            sbox.cbtnHandler += sboxOnCancel;
            df.DateChangedHandler += DateTimeFilterChanged;
            // Rows are created in cache order; the window then shows only today's rows.
            foreach (CalendarEvent calendarEvent in Cache.CachedCalendarEvents.Where(x => x.DateTimeAtCurrentTimeZone() > DateTime.Now.AddDays(-3) && x.DateTimeAtCurrentTimeZone() < DateTime.Now.AddDays(10)))
            {
                FutureListPanel.Children.Add(new CalendarItem(calendarEvent));
            }
            DateTimeFilterChanged(DateTime.Now);
            HandleFilters();
            FutureListPanel.Visibility = Visibility.Visible;
            // The search text box takes the font of the hidden refbut button.
            sbox.tbox.FontFamily = refbut.FontFamily;
        }

        private void HandleFilters()
        {
            // Matches the leading-comma form written by the image handlers, so the blocked
            // overlays reappear on open.
            if (Properties.Settings.Default.eventfilter.Contains(",GomTV"))
            {
                gomno.Visibility = Visibility.Visible;
            }
            if (Properties.Settings.Default.eventfilter.Contains(",Proleague"))
            {
                bwno.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// id must match a cached event. The target day is shown first, then visible rows before
        /// the target are counted to scroll 68 units per row; e.g. a target that is the third
        /// visible row scrolls to 136.
        /// </summary>
        public void GoToEvent(string id)
        {
            var calEvent = Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == id);
            DateTimeFilterChanged(calEvent.DateTimeAtCurrentTimeZone());
            var i = 0;
            foreach (CalendarItem calItem in FutureListPanel.Children.Cast<CalendarItem>().Where(x => x.Visibility==Visibility.Visible))
            {
                if (calItem.iNot.Id == id)
                {
                    calItem.exp.IsExpanded = true;
                    break;
                }
                i++;
            }
            df.SelectDay(calEvent.DateTimeAtCurrentTimeZone());
            Scw.ScrollToVerticalOffset(i * 68);
        }

        void sboxOnCancel(string strvalue)
        {
            // Cancelling the search returns to today's rows, whatever day was selected.
            DateTimeFilterChanged(DateTime.Now);
        }

        void sboxOnSearch(string strValue)
        {
            // Blank queries leave the current view alone.
            if(string.IsNullOrEmpty(strValue.Trim()))return;

            foreach(CalendarItem myCalendarItem in FutureListPanel.Children)
            {
                // Case-insensitive substring test on title or description across all loaded rows,
                // not just one day, so the day selection is cleared afterwards.
                if (!(myCalendarItem.GetData().Title.ToLower().Contains(strValue.ToLower()) || myCalendarItem.GetData().Description.ToLower().Contains(strValue.ToLower())))
                {
                    myCalendarItem.SetVisibility(Visibility.Collapsed);
                }
                else
                {
                    myCalendarItem.SetVisibility(Visibility.Visible);
                }
            }
            df.UnSelectAll();
        }

        public void SearchByType(string type)
        {
            // type is a comma-separated list tested by substring, so with
            // "Proleague,Ongamenet,MBCGame" a row of type Ongamenet stays visible; rows with no
            // type are always hidden.
            if (string.IsNullOrEmpty(type.Trim())) return;

            foreach (CalendarItem myCalendarItem in FutureListPanel.Children)
            {
                if (myCalendarItem.GetData().Type != "")
                {
                    Visibility viz = Visibility.Visible;
                    if (!type.Contains(myCalendarItem.GetData().Type))
                    {
                        viz = Visibility.Collapsed;
                    }
                    myCalendarItem.SetVisibility(viz);
                }
                else
                {
                    myCalendarItem.SetVisibility(Visibility.Collapsed);
                }
            }
            df.UnSelectAll();
        }

        #region WindowMethods

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            Close();
        }

        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        #endregion

        #region FilterHandling
        /// <summary>
        /// Rows whose type occurs in eventfilter are unchecked and the rest checked; rows with an
        /// empty type are left as they are.
        /// </summary>
        private void RefreshEventsList()
        {
            foreach (CalendarItem myCalendarItem in FutureListPanel.Children)
            {
                if (myCalendarItem.GetData().Type != "")
                {
                    if (Properties.Settings.Default.eventfilter.Contains(myCalendarItem.GetData().Type))
                    {
                        myCalendarItem.UnCheckEvent();
                    }
                    else
                    {
                        myCalendarItem.CheckEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Left click, while the group is not blocked, toggles a view of only its three types,
        /// marked by the bwhover overlay; clicking again returns to today. Right click, only
        /// outside that view, toggles blocking: bwno is shown and each type is appended once with a
        /// leading comma, e.g. an empty filter becomes ",Proleague,Ongamenet,MBCGame", or all three
        /// are removed.
        /// </summary>
        private void BWImageDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (bwno.Visibility == Visibility.Collapsed)
                {
                    if (bwhover.Visibility == Visibility.Collapsed)
                    {
                        SearchByType("Proleague,Ongamenet,MBCGame");
                        bwhover.Visibility = Visibility.Visible;
                    }
                    else if (bwhover.Visibility == Visibility.Visible)
                    {
                        //Unfocus
                        sboxOnCancel("blah");
                        // sboxOnCancel ignores its argument; this resets rows to today before the
                        // day filter is reselected.
                        bwhover.Visibility = Visibility.Collapsed;
                        df.SelectToday();
                    }
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                if (bwhover.Visibility == Visibility.Collapsed)
                {
                    if (bwno.Visibility == Visibility.Collapsed)
                    {
                        bwno.Visibility = Visibility.Visible;
                        if (!Properties.Settings.Default.eventfilter.Contains(",Proleague"))
                        {
                            Properties.Settings.Default.eventfilter += ",Proleague";
                        }
                        if (!Properties.Settings.Default.eventfilter.Contains(",Ongamenet"))
                        {
                            Properties.Settings.Default.eventfilter += ",Ongamenet";
                        }
                        if (!Properties.Settings.Default.eventfilter.Contains(",MBCGame"))
                        {
                            Properties.Settings.Default.eventfilter += ",MBCGame";
                        }
                    }
                    else
                    {
                        bwno.Visibility = Visibility.Collapsed;
                        // Removal strips only the comma-prefixed forms.
                        Properties.Settings.Default.eventfilter = Properties.Settings.Default.eventfilter.Replace(",Proleague", "").Replace(",Ongamenet", "").Replace(",MBCGame", "");
                    }
                    RefreshEventsList();
                }
            }
        }

        /// <summary>
        /// Same left and right click behaviour as BWImageDown for the single GomTV type, using
        /// gomhover and gomno.
        /// </summary>
        private void GomImageDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (gomno.Visibility == Visibility.Collapsed)
                {
                    if (gomhover.Visibility == Visibility.Collapsed)
                    {
                        SearchByType("GomTV");
                        gomhover.Visibility = Visibility.Visible;
                    }
                    else if (gomhover.Visibility == Visibility.Visible)
                    {
                        sboxOnCancel("blah");
                        gomhover.Visibility = Visibility.Collapsed;
                        df.SelectToday();
                    }
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                if (gomhover.Visibility == Visibility.Collapsed)
                {
                    if (gomno.Visibility == Visibility.Collapsed)
                    {
                        gomno.Visibility = Visibility.Visible;
                        if (!Properties.Settings.Default.eventfilter.Contains(",GomTV"))
                        {
                            Properties.Settings.Default.eventfilter += ",GomTV";
                        }
                    }
                    else
                    {
                        gomno.Visibility = Visibility.Collapsed;
                        Properties.Settings.Default.eventfilter = Properties.Settings.Default.eventfilter.Replace(",GomTV", "");
                    }
                    RefreshEventsList();
                }
            }
        }
        #endregion

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // Only one settings window is kept in Cache; later clicks bring it to the front.
            if (Cache.SettingsWindow == null)
            {
                Cache.SettingsWindow = new SettingsWindow(3);
                Cache.SettingsWindow.Show();
            }
            else Cache.SettingsWindow.Activate();
        }

        void DateTimeFilterChanged(DateTime date)
        {
            foreach (CalendarItem myCalendarItem in FutureListPanel.Children)
            {
                // Rows match when their local start falls on the same calendar day as date,
                // compared as short date strings.
                if (myCalendarItem.GetData().DateTimeAtCurrentTimeZone().ToShortDateString() != date.ToShortDateString())
                {
                    myCalendarItem.SetVisibility(Visibility.Collapsed);
                }
                else
                {
                    myCalendarItem.SetVisibility(Visibility.Visible);
                }
            }
        }

    }
}
