/*
 * The newer, 54-pixel notification card: the event's card in a framed box headed by its type and
 * local start. Clicks, the show checkbox and the dismissal are those of the card it holds; its own
 * dismissal follows the card's.
 */
using System;
using System.Windows;

namespace StarcraftCalendar.Notifications
{
    public partial class NotificationBlueNet : INotificationStyle
    {
        public event EventHandler sbtnHandler;

        public Visibility GetVisibility()
        {
            return Visibility;
        }

        public NotificationBlueNet(CalendarEvent n)
        {
            InitializeComponent();
            var card = new NotificationBlue(n);
            Startlbl.Text = n.Type + " - " + n.DateTimeAtCurrentTimeZone().ToString("g");
            Visibility = card.Visibility;
            card.sbtnHandler += (sender, e) =>
                {
                    Visibility = Visibility.Collapsed;
                    if (sbtnHandler != null) sbtnHandler(this, e);
                };
            Card.Content = card;
        }
    }
}
