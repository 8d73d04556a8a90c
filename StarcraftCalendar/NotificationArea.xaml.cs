/*
 * Builds a list of calendar events in one of three constructors, then sizes and places the window
 * at the bottom-right of the main screen's work area, scaled for DPI. After loading, a 250 ms
 * timer adds one card per tick, and a second timer starts the one-second opacity fade whose
 * completion closes the window. Each card's dismiss handler closes the window once no card in the
 * panel is visible. Closing clears the shared active-window reference and may reopen the menu
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Threading;
using System.Drawing.Drawing2D;
using StarcraftCalendar.Class;
using StarcraftCalendar.Notifications;

namespace StarcraftCalendar
{
    public partial class NotificationArea
    {
        private IList<CalendarEvent> events = new List<CalendarEvent>();
        private int tickCount = 0;
        /// <summary>
        /// Upper bound on how many cards are shown; HandleScreen lowers it to the number of card
        /// slots that fit on the screen.
        /// </summary>
        private int cardCount = Properties.Settings.Default.MaxNotNumber;

        public NotificationArea(IList<CalendarEvent> ilist) {
            InitializeComponent();
            cardCount = Properties.Settings.Default.MaxNotNumber;
            HandleScreen();
            // Keeps events with Show set, in reverse order, capped at the work-area height divided
            // by 119.
            events = ilist.Where(x => x.Show).Reverse().Take((Cache.MainScreen.WorkingArea.Height / 119)).ToList();
        }

        public NotificationArea(CalendarEvent not)
        {
            InitializeComponent();
            HandleScreen();
            events.Add(not);
        }

        private void HandleScreen()
        {
            if (Properties.Settings.Default.notsontop && !Utility.IsThereFullscreen()) Topmost = true;
            var g = Graphics.FromHwnd(IntPtr.Zero);
            // Maps a DPI of 144 to a 150 percent scale, 120 to 125, and any other value to 100.
            var dpiYFactor = g.DpiY == 144 ? 150 : (g.DpiY == 120 ? 125 : 100);
            var dpiXFactor = g.DpiX == 144 ? 150 : (g.DpiX == 120 ? 125 : 100);
            g.Dispose();
            int cardHeight = Properties.Settings.Default.usenewnotifications ? 54 : 124;
            // For example, a 1040-pixel work area at 144 DPI gives 1040*100/150 = 693, and with
            // 54-pixel cards that is 12 slots, unless MaxNotNumber is smaller.
            cardCount = Math.Min(Properties.Settings.Default.MaxNotNumber, (Cache.MainScreen.WorkingArea.Height * 100 / dpiXFactor) / cardHeight);

            var screen = Cache.MainScreen.WorkingArea;

            // The card sizes are in units already, so only the work area is scaled.
            Left = screen.Left + Cache.MainScreen.WorkingArea.Width*100 / dpiYFactor - 382;
            Top = screen.Top + Cache.MainScreen.WorkingArea.Height * 100 / dpiXFactor - cardCount * cardHeight;
            // The height covers exactly cardCount slots, so with the numbers above it is 12*54 = 648.
            Height = cardCount * cardHeight;
            Width = 382;
        }

        public NotificationArea()
        {
            InitializeComponent();

            HandleScreen();

            // Takes events that are upcoming or that started no more than ShowStartedMinAgo
            // minutes ago, keeps the first cardCount, then reverses them.
            events = Cache.CachedCalendarEvents.Where(x => x.DateTimeAtCurrentTimeZone() > DateTime.Now.AddMinutes(-Properties.Settings.Default.ShowStartedMinAgo) && x.Show).Take(cardCount).Reverse().ToList();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Setup notification display timer
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimer.Start();

            //Setup fadeTimer
            DispatcherTimer fadeTimer = new DispatcherTimer();
            fadeTimer.Tick += new EventHandler(FadeTimer_Tick);
            // The notificationfade setting is read as whole seconds.
            fadeTimer.Interval = new TimeSpan(0, 0, 0, Properties.Settings.Default.notificationfade);
            fadeTimer.Start();

            // Both timers end with the window.
            Closed += delegate
                {
                    dispatcherTimer.Stop();
                    fadeTimer.Stop();
                };
        }
        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Media.Animation.Storyboard)FindResource("FormFadeOut")).Begin(this);
        }

        private void FormFadeOut_Completed(object sender, EventArgs e)
        {
            Close();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // tickCount is both the tick count and the index of the next event. Inserting each card at
            // position 0 puts the newest card at the top of the panel. After cardCount cards or the end
            // of the list, ticks only increment the counter.
            if (tickCount < cardCount && tickCount < events.Count)
            {
                if (Properties.Settings.Default.usenewnotifications)
                {
                    var not = new NotificationBlueNet(events[tickCount]);
                    not.sbtnHandler += OnClosingNot;
                    this.NotPanel.Children.Insert(0, not);
                }
                else
                {
                    var not = new NotificationBlue(events[tickCount]) { Height = 124 };
                    not.sbtnHandler += OnClosingNot;
                    this.NotPanel.Children.Insert(0, not);
                }
                
            }
            tickCount++;
        }

        private void OnClosingNot(object o, EventArgs eventArgs)
        {
            (o as INotificationStyle).sbtnHandler-= OnClosingNot;
                if (NotPanel.Children.Cast<INotificationStyle>().Where(child => child.GetVisibility() == Visibility.Visible).Count() == 0)
                {
                    this.Close();
                }
        }

        private void NotArea_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the shared reference to this window before the menu may be reopened.
            Cache.ActiveNotWindows = null;
            if (Properties.Settings.Default.menualwaysopen)
            {
                Cache.MenuWindow = new MenuWindow();
                Cache.MenuWindow.Show();
            }
        }
    }
}
