/*
 * Holds one shared Timer in a static field. The property and StartMainTimer both create it on
 * first use, and NextWarn asks it how long until the next warning.
 */
using System;

namespace StarcraftCalendar
{
    internal class TimeController
    {
        private static Timer maintimer;

        public static Timer Maintimer
        {
            get { return maintimer ?? (maintimer = new Timer()); }
            set { maintimer = value; }
        }

        public void StartMainTimer()
        {
            if (maintimer == null) maintimer = new Timer();
            maintimer.StartTimer();
        }

        public TimeSpan NextWarn()
        {
            return maintimer.NextWarnTimeSpan();
        }
    }
}
