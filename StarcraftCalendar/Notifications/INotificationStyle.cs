/*
 * What the notification area needs of a notification card, whatever its look: the event raised
 * when the card is dismissed, and whether it is still shown.
 */
using System;
using System.Windows;

namespace StarcraftCalendar.Notifications
{
    public interface INotificationStyle
    {
        event EventHandler sbtnHandler;

        Visibility GetVisibility();
    }
}
