/*
 * Builds the header row for one calendar event, showing its title, logo, local date and time, and
 * a show checkbox. The constructor reads the event once. If the event is over or its local start
 * has already passed, the time line becomes a status word and the checkbox is hidden. A user click
 * raises CheckHandler or UnCheckHandler and writes Show to the cached event with the same Id.
 * CheckEvent and UnCheckEvent let other code set the box and the cache without raising either
 * event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace StarcraftCalendar.Windows {
    
    
    /// <summary>
    /// CalendarItemHeader
    /// </summary>
    public partial class CalendarItemHeader : UserControl {

        /// <summary>
        /// After construction only the Id of this event is used, to find the matching entry in
        /// Cache.CachedCalendarEvents.
        /// </summary>
        private CalendarEvent iNot;

        public event OnUnCheck UnCheckHandler;

        public event OnCheck CheckHandler;

         public delegate void OnUnCheck();

         public delegate void OnCheck();

        public CalendarItemHeader(CalendarEvent inc)
        {
            this.InitializeComponent();
            this.iNot = inc;
            lbl.Text = inc.Title;
            Datelbl.Text = String.Format("{0:dd.MM.yy}", inc.DateTimeAtCurrentTimeZone()); 
            Timelbl.Text = String.Format("{0:HH : mm}", inc.DateTimeAtCurrentTimeZone()); 

            // Over is tested first, so a finished event shows FINISHED even though its start time
            // is also in the past.
            if(inc.Over)
            {
                Timelbl.Margin = new Thickness(0, 10, 15, 0);
                Timelbl.Text = "FINISHED";
                showcb.Visibility = Visibility.Collapsed;

                
            }

            else if (inc.DateTimeAtCurrentTimeZone() < DateTime.Now)
            {
                Timelbl.Margin = new Thickness(0, 10, 15, 0);
                Timelbl.Text = "STARTED";
                showcb.Visibility = Visibility.Collapsed;

            }

            logo.Source = inc.ImageS;
            if(inc.Show)
            {
                showcb.IsChecked = true;
            }
        }

        private void showcb_Click(object sender, RoutedEventArgs e)
        {
            if(showcb.IsChecked == true)
            {
                CheckHandler();

                Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == iNot.Id).Show = true;

            }

            else if(showcb.IsChecked == false)
            {
                UnCheckHandler();
                Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == iNot.Id).Show = false;

            }
        }

        /// <summary>
        /// Acts only when the state differs, so repeated calls leave the cache alone. Setting
        /// IsChecked from code does not raise Click, so neither handler fires.
        /// </summary>
        public void CheckEvent()
        {
            if(showcb.IsChecked == false)
            {
                showcb.IsChecked = true;
                Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == iNot.Id).Show = true;
            }
        }

        public void UnCheckEvent()
        {
            if(showcb.IsChecked == true)
            {
                showcb.IsChecked = false;
                Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == iNot.Id).Show = false;
            }
        }
    }
}
