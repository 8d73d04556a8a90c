/*
 * Holds application-wide state as static members, so every window and class reads and replaces the
 * same event, feed and stream lists, window references, random generator and target screen.
 * Collections and the random generator are created on first read and kept, so readers get an empty
 * collection instead of null until a loader assigns one. Window and notification references stay
 * null until assigned; callers check them to keep a single instance open. The target screen is
 * picked once from the saved Screen setting, with a fallback to the first screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using StarcraftCalendar.Windows;
using StarcraftCalendar.Class;
using System.Windows;
using System.Windows.Forms;
using StarcraftCalendar.Settings;
using StarcraftCalendar.Notifications;

namespace StarcraftCalendar
{
    /// <summary>
    /// This caper is used to cache certain variables across the application, to avoid
    /// takin too much HDD acces for no reason, etc.
    /// </summary>
    public class Cache
    {
        public static bool GotUpdate;

        private static string[] _featuredStreamNames;
        private static IList<CalendarEvent> _cachedCalendarEvents;
        private static IList<GenericFeedItem> _cachedFeedItems;
        private static ObservableCollection<StarcraftCalendar.Class.StreamInfo> _cachedStreams;
        private static LoadingWindow _loadingWindow;
        private static NotifyIcon _notifyIcon;
        private static SettingsWindow _settingsWindow;
        private static MenuWindow _menuWindow;
        private static NotificationArea _activeWindows;
        private static Random _mahRandom;

        /// <summary>
        /// Instances carry no state, because every member is static.
        /// </summary>
        public Cache()
        {

        }

        /// <summary>
        /// list of cached calendaritems.
        /// </summary>
        public static IList<CalendarEvent> CachedCalendarEvents
        {
            get
            {
                // The ?? assignment stores the new list, so later reads return that same instance
                // and items added to it persist.
                return _cachedCalendarEvents ?? (_cachedCalendarEvents = new List<CalendarEvent>());
            }
            set
            {
                _cachedCalendarEvents = value;
            }
        }

        /// <summary>
        /// list of cached feeditems.
        /// </summary>
        public static IList<GenericFeedItem> CachedFeedItems
        {
            get
            {
                return _cachedFeedItems ?? (_cachedFeedItems = new List<GenericFeedItem>());
            }
            set
            {
                _cachedFeedItems = value;
            }
        }


        /// <summary>
        /// list of cached streams.
        /// </summary>
        public static ObservableCollection<StarcraftCalendar.Class.StreamInfo> CachedStreams
        {

            // Uses the same create-on-first-read pattern as the list properties. Assigning a new
            // collection through the setter replaces the instance, so code that kept the old
            // reference will not see later changes.
            get
            {
                if (_cachedStreams != null)
                {
                    return _cachedStreams;
                }

                _cachedStreams = new ObservableCollection<StarcraftCalendar.Class.StreamInfo>();

                return _cachedStreams;
            }
            set
            {
                _cachedStreams = value;
            }
        }



        /// <summary>
        /// lotta datetime what the streams were last updated
        /// </summary>
        public static DateTime StreamDataTime { get; set; }

        /// <summary>
        /// var used for sharing the current loadingindow with all other classes
        /// </summary>
        public static LoadingWindow LoadingWindow
        {
            get
            {
                return _loadingWindow;
            }
            set
            {
                _loadingWindow = value;
            }
        }


        /// <summary>
        /// var used to share the notify icon between all classes.
        /// </summary>
        public static NotifyIcon NotifyIcon
        {
            get
            {
                return _notifyIcon ?? (_notifyIcon = new NotifyIcon());
            }
            set
            {
                _notifyIcon = value;
            }
        }

        /// <summary>
        /// This var keeps track of the current settings window, to either close it or open one if it doesnt exist
        /// </summary>
        public static SettingsWindow SettingsWindow
        {
            get
            {
                return _settingsWindow;
            }
            set
            {
                _settingsWindow = value;
            }
        }

        /// <summary>
        /// This var saves the current menu, so we can only have 1 instance of it at a time.
        /// </summary>
        public static MenuWindow MenuWindow
        {
            get
            {
                return _menuWindow;
            }
            set
            {
                _menuWindow = value;
            }

        }

        /// <summary>
        /// This var saves the featured strems we chose
        /// </summary>
        public static string[] FeaturedStreams
        {
            // Never returns null: an unset value becomes a one-element array, so callers can read
            // index 0 without a null check.
            get
            {
                if (_featuredStreamNames == null)
                {
                    _featuredStreamNames = new[] { "" };
                }

                return _featuredStreamNames;

            }
            set
            {
                _featuredStreamNames = value;
            }
        }

        /// <summary>
        /// This var saves the running popup notifications so we dont have to many of em hanging around
        /// </summary>
        public static NotificationArea ActiveNotWindows
        {
            get
            {
                return _activeWindows;
            }
            set
            {
                _activeWindows = value;
            }
        }


        /// <summary>
        /// This var saves our shared random generator
        /// </summary>
        public static Random MahRandom
        {
            // One Random is created on first use and shared. This keeps several instances seeded
            // from close clock values from producing the same sequence.
            get
            {
                if (_mahRandom != null)
                {
                    return _mahRandom;
                }

                _mahRandom = new Random();

                return _mahRandom;
            }

            set
            {
                _mahRandom = value;
            }
        }

       
        /// <summary>
        /// streamname for ddl button
        /// </summary>
        public static string OnlineStreams = "";


        /// <summary>
        /// the last stream notified.
        /// </summary>
        public static string LastNotifiedStream { get; set; }

        /// <summary>
        /// Evaluated once when the type initializes. With two screens, a saved index of 1 picks
        /// AllScreens[1], while an index of 2 or -1 leaves null so the getter falls back. Later
        /// changes to the setting have no effect unless MainScreen is set.
        /// </summary>
        private static Screen _MainScreen = Properties.Settings.Default.Screen >= 0 && Properties.Settings.Default.Screen < Screen.AllScreens.Length
            ? Screen.AllScreens[Properties.Settings.Default.Screen]
            : null; 

        /// <summary>
        /// We use this var to determine where we fixate our pops at.
        /// </summary>
        public static Screen MainScreen
        {
            get
            {
                if (_MainScreen != null)
                {
                    return _MainScreen;
                }

                // The fallback is stored, so every later read returns the same first screen even
                // if the screen list changes.
                _MainScreen = Screen.AllScreens[0];

                return _MainScreen;
            }
            set
            {
                _MainScreen = value;
            }
        }
    }
}
