/*
 * Shows a pop-up card for one calendar event or stream, with a short title, a plain description,
 * the event image and a countdown. A left click, when the new calendar setting is on, jumps to the
 * event in a calendar window, or opens a player for a stream. A right click slides the card out,
 * collapses it and then raises sbtnHandler. The checkbox writes the shown flag back to the cached
 * calendar event with the same Id, where there is one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BExtension;
using StarcraftCalendar.Class;
using StarcraftCalendar.Notifications;
using StarcraftCalendar.Windows;

namespace StarcraftCalendar
{
    public partial class NotificationBlue : UserControl, INotificationStyle
    {
        private CalendarEvent iNot;

        /// <summary>
        /// CloseIt raises this after the slide-out animation finishes, passing null event args.
        /// </summary>
        public event EventHandler sbtnHandler;

        public Visibility GetVisibility()
        {
            return Visibility;
        }

        public NotificationBlue(CalendarEvent n)
        {
            iNot = n;
            var words = n.Title.Split(' ');
            // Only the first three space-separated words are kept; for example, "Team A vs Team B"
            // becomes "Team A vs".
            var title = string.Join(" ", words.Take(3).ToArray());
            Cursor = Utility.GetCursor("images/cursor/SC2-cursor-small.cur");
            InitializeComponent();

            Titlelbl.Content = title.Trim();
            // The regex strips bracket tags such as [b] and [/b], so "[b]Finals[/b] today" becomes
            // "Finals today"; the trimmed result is then cut to 83 characters.
            Descriptionlbl.Text = Regex.Replace(iNot.Description, @"\[/?[^\[]*]", "").Trim().Truncate(83);
            NotImage.Source = n.ImageS;

            if (!iNot.Over)
            {
                var koreaZone = TimeZoneInfo.FindSystemTimeZoneById("Korea Standard Time");
                // The stored Date is treated as Korea Standard Time and converted to local time
                // before the countdown is taken.
                var localDate = TimeZoneInfo.ConvertTime(iNot.Date, koreaZone, TimeZoneInfo.Local);
                Timerlbl.Text = Utility.HandleDateText(localDate.Subtract(DateTime.Now));
            }
            else
            {
                Timerlbl.Text = "It's Over";
            }

            if (n.Show)
            {
                NotImage.Opacity = 1;
                showcb.IsChecked = true;
            }
            else
            {
                // A hidden event collapses right away, and its checkbox stays unchecked.
                Visibility = Visibility.Collapsed;
            }

            Utility.PlayClickSound();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // All left-click behavior depends on the new-calendar setting; with it off, a click
            // does nothing.
            if (!Properties.Settings.Default.usenewcalendar) return;

            if (iNot.Type != "stream")
            {
                // An open calendar window is reused, so a click doesn't open a second one.
                var calendar = Application.Current.Windows.OfType<NewCalendar>().FirstOrDefault();
                if (calendar != null)
                {
                    calendar.GoToEvent(iNot.Id);
                    return;
                }
                var newCalendar = new NewCalendar();
                newCalendar.Show();
                newCalendar.GoToEvent(iNot.Id);
                return;
            }

            if (Properties.Settings.Default.usenewplayer)
            {
                var location = Assembly.GetExecutingAssembly().Location;
                var directory = Path.GetDirectoryName(location);
                // The external player sits in a TelriRixPlayer folder next to this assembly. The Id is
                // wrapped in quotes with any embedded quotes removed, so it arrives as one
                // argument; a null Id passes no arguments.
                var process = new Process
                    {
                        StartInfo =
                            {
                                FileName = directory + "/TelriRixPlayer/BelsaRa.exe",
                                UseShellExecute = false,
                                Arguments = iNot.Id == null ? null : "\"" + iNot.Id.Replace("\"", string.Empty) + "\""
                            }
                    };
                process.Start();
                process.Dispose();
                return;
            }

            // Otherwise the built-in player gets the cached stream whose DataLink is the notice's
            // Id, as the stream notices are made.
            var player = new OldStreamPlayer(Cache.CachedStreams.FirstOrDefault(x => x.DataLink == iNot.Id));
            player.Show();
        }

        private void MainGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Animate();
        }

        private void Animate()
        {
            // Slides the grid's Canvas.Left from 0 to 379 over 150 ms.
            var animation = new DoubleAnimation
                {
                    From = 0,
                    To = 379,
                    Duration = TimeSpan.FromMilliseconds(150)
                };
            animation.Completed += CloseIt;
            MainGrid.BeginAnimation(Canvas.LeftProperty, animation);
        }

        private void CloseIt(object sender, EventArgs eventArgs)
        {
            // The card collapses only when the animation completes, so the slide is visible first.
            Visibility = Visibility.Collapsed;
            if (sbtnHandler != null) sbtnHandler(this, null);
        }

        private void showcb_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; an indeterminate state leaves the cached flag unchanged. A
            // stream notice's Id is a DataLink that no calendar event has, so it changes nothing.
            var calendarEvent = Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == iNot.Id);
            if (calendarEvent == null) return;
            if (showcb.IsChecked == true)
            {
                calendarEvent.Show = true;
            }
            else if (showcb.IsChecked == false)
            {
                calendarEvent.Show = false;
            }
        }
    }
}
