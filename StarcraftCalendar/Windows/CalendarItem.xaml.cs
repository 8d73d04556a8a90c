/*
 * Shows one calendar event as an expander whose header toggles the event and whose body shows its
 * date, a countdown and its formatted description. Checking or unchecking the header sets the
 * item's opacity to 1 or 0.4. The description viewer tracks whether it sits at its top or bottom,
 * so that further wheel turns that way scroll the enclosing calendar window instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using StarcraftCalendar.Class;

namespace StarcraftCalendar.Windows
{
    public partial class CalendarItem
    {
        /// <summary>
        /// This is the event the item shows, and GetData hands it back.
        /// </summary>
        public CalendarEvent iNot;
        private CalendarItemHeader ih;
        /// <summary>
        /// These flags start as "at top, not at bottom" because a new viewer begins at offset 0;
        /// ScrollChanged keeps them current.
        /// </summary>
        private bool maxedDownwards;
        private bool maxedUpwards = true;

        public CalendarItem(CalendarEvent n)
        {
            InitializeComponent();
            flowDoc.Cursor = Utility.GetCursor("images/cursor/SC2-ibeam-small.cur");
            iNot = n;
            ih = new CalendarItemHeader(iNot);
            ih.UnCheckHandler += UnCheckEvent;
            ih.CheckHandler += CheckEvent;
            exp.Header = ih;

            var culture = new CultureInfo("en-US");
            // The countdown is computed once here, against the event's time in the current zone.
            var remaining = n.DateTimeAtCurrentTimeZone().Subtract(DateTime.Now);
            Counterlbl.Text = Utility.HandleDateText(remaining);
            flowDoc.Blocks.Add(Utility.HandleDescriptionText(iNot.Description));
            Datelbl.Text = n.DateTimeAtCurrentTimeZone().ToString("dddd, dd MMMM", culture);
            HandleHyperlinkStyles();

            if (n.Show) OpacityShown();
            else OpacityHidden();
        }

        private void HandleHyperlinkStyles()
        {
            var converter = new BrushConverter();
            var brush = (Brush)converter.ConvertFrom("#FFC0FFFF");
            brush.Opacity = 0.8;
            // The cast expects the description helper to have added a Paragraph as the first
            // block; only its top-level Hyperlink inlines are recolored.
            foreach (var inline in ((Paragraph)flowDoc.Blocks.FirstBlock).Inlines)
            {
                var link = inline as Hyperlink;
                if (link != null) link.Foreground = brush;
            }
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var calendar = Application.Current.Windows.OfType<NewCalendar>().FirstOrDefault();
            var upwards = e.Delta > 0;
            // The wheel is passed on only when the viewer can't scroll further in that direction,
            // so inner scrolling still works until it hits an end.
            if ((upwards && maxedUpwards) || (!upwards && maxedDownwards))
            {
                // A positive Delta means the wheel turned up; with Delta 120 the calendar offset
                // drops by 60, so the calendar scrolls up.
                if (calendar != null)
                    calendar.Scw.ScrollToVerticalOffset(calendar.Scw.VerticalOffset - e.Delta * 0.5);
            }
        }

        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            maxedUpwards = Math.Abs(e.VerticalOffset) <= 0.001;
            // Content shorter than the viewport also counts as at the bottom, so wheel turns pass
            // straight through to the calendar.
            maxedDownwards = Math.Abs(e.ExtentHeight - e.VerticalOffset - e.ViewportHeight) <= 0.001 || e.ExtentHeight < e.ViewportHeight;
        }

        public void UnCheckEvent()
        {
            ih.UnCheckEvent();
            OpacityHidden();
        }

        public void SetVisibility(Visibility visibility)
        {
            Visibility = visibility;
        }

        public CalendarEvent GetData()
        {
            return iNot;
        }

        public void CheckEvent()
        {
            ih.CheckEvent();
            OpacityShown();
        }

        public void OpacityHidden()
        {
            Opacity = 0.4;
        }

        public void OpacityShown()
        {
            Opacity = 1;
        }
    }
}
