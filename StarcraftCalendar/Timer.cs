/*
 * Drives two dispatcher timers on the UI thread: one checks the cached calendar events and pops
 * reminders as the next start time nears, the other polls for online streams. StartTimer attaches
 * the handlers and starts each timer that is not already running. The event timer rewrites its own
 * interval after each check, so NextWarnTimeSpan reports the delay until the next check rather
 * than a fixed period.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using StarcraftCalendar.Class;

namespace StarcraftCalendar
{
    internal class Timer
    {
        private readonly DispatcherTimer eventTimer = new DispatcherTimer();
        private readonly DispatcherTimer streamTimer = new DispatcherTimer();

        public void StartTimer()
        {
            if (!eventTimer.IsEnabled)
            {
                eventTimer.Tick += dispatcherTimer_Tick;

                eventTimer.Interval = new TimeSpan(0, 0, 30);
                eventTimer.Start();
            }

            if (!streamTimer.IsEnabled)
            {
                streamTimer.Tick += StreamTimerTick;
                // Only this first stream interval is raised to at least 30 seconds;
                // StreamTimerTick later uses the setting as is.
                int timeinterval = Math.Max(Properties.Settings.Default.streamtimerinterval, 30);
                streamTimer.Interval = new TimeSpan(0, 0, timeinterval);
                streamTimer.Start();
            }
        }

        /// <summary>
        ///   Method to check when is the nex action for event
        /// </summary>
        public TimeSpan NextWarnTimeSpan()
        {
            return eventTimer.Interval;
        }

        /// <summary>
        ///   Event Method
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs eventArgs)
        {
            if (Cache.CachedCalendarEvents.Count > 0)
            {
                HandleTimings();
            }
        }

        private void StreamTimerTick(object sender, EventArgs eventArgs)
        {
            // Stopping and starting restarts the countdown with the interval from settings; the
            // poll runs after rescheduling.
            streamTimer.Stop();
            streamTimer.Interval = new TimeSpan(0, 0, Properties.Settings.Default.streamtimerinterval);
            streamTimer.Start();
            StreamRepository.GetOnlineStreams();
        }

        /// <summary>
        ///   Actual Handling
        /// </summary>
        private void HandleTimings()
        {
            // The first event in cache order whose local start is still ahead.
            CalendarEvent calendarEvent = Cache.CachedCalendarEvents.Where(x => x.DateTimeAtCurrentTimeZone() > DateTime.Now).FirstOrDefault();

            // Event due within a second: show every event starting within twice RefreshTimer
            // minutes, then aim the timer at the next entry in the list; with none, check again in
            // 30 minutes.
            if (calendarEvent != null &&
                calendarEvent.DateTimeAtCurrentTimeZone().Subtract(
                    DateTime.Now).TotalSeconds < 1)
            {
                Utility.ViewSome(Cache.CachedCalendarEvents.Where(
                        x => x.DateTimeAtCurrentTimeZone() > DateTime.Now && x.DateTimeAtCurrentTimeZone()
                            < DateTime.Now.AddMinutes(2*Properties.Settings.Default.RefreshTimer)).ToList());

                int next = Cache.CachedCalendarEvents.IndexOf(calendarEvent) + 1;
                if (next >= Cache.CachedCalendarEvents.Count)
                {
                    eventTimer.Interval = new TimeSpan(0, 30, 0);
                    return;
                }
                calendarEvent =
                    Cache.CachedCalendarEvents.ElementAt(next);
                int seconds = (int)calendarEvent.DateTimeAtCurrentTimeZone().Subtract(
                    DateTime.Now).TotalSeconds;

                // A zero gap would give a zero interval, so 11 seconds is used instead.
                if (seconds == 0)
                {
                    seconds = 11;
                }

                // Gaps over five minutes are halved so the timer checks again midway; e.g. 900 s
                // gives 450 s, while 200 s stays 200 s.
                eventTimer.Interval = seconds > 300
                                     ? new TimeSpan(0, 0, seconds / 2)
                                     : new TimeSpan(0, 0, seconds);
            }
            else
            {
                if (calendarEvent != null)
                {
                    if (calendarEvent.DateTimeAtCurrentTimeZone() > DateTime.Now.AddSeconds(1))
                    {
                        // The event is inside the window (10 minutes when RefreshTimer is 5), so
                        // the reminder shows now and the timer restarts toward its start; an event
                        // beyond the window leaves the interval unchanged.
                        if (calendarEvent.DateTimeAtCurrentTimeZone() <
                            DateTime.Now.AddMinutes(2 * Properties.Settings.Default.RefreshTimer))
                        {
                            eventTimer.Stop();
                            Utility.ViewSome(Cache.CachedCalendarEvents.Where(
                                x => x.DateTimeAtCurrentTimeZone() > DateTime.Now && x.DateTimeAtCurrentTimeZone()
                                     < DateTime.Now.AddMinutes(2*Properties.Settings.Default.RefreshTimer)).ToList());
                            int seconds = (int)
                                                 calendarEvent.DateTimeAtCurrentTimeZone()
                                                         .Subtract(DateTime.Now).TotalSeconds;
                            eventTimer.Interval = seconds > 300
                                                 ? new TimeSpan(0, 0, seconds / 2)
                                                 : new TimeSpan(0, 0, seconds);
                            eventTimer.Start();
                        }
                    }
                }
                else
                {
                    // No future event at all: check again in 30 minutes.
                    eventTimer.Interval = new TimeSpan(0, 30, 0);
                }
            }
        }
    }
}
