/*
 * The picture of an event: a stream notice shows its streamer's race icon, any other event the
 * calendar's logo.
 */
using System.Windows.Media;

namespace StarcraftCalendar
{
    public partial class CalendarEvent
    {
        public ImageSource ImageS
        {
            get
            {
                var converter = new ImageSourceConverter();
                foreach (var race in new[] { "Protoss", "Terran", "Zerg" })
                {
                    if (Type == "stream" && Description != null && Description.Contains(race))
                        return (ImageSource)converter.ConvertFromString("pack://application:,,/images/icons/" + race + "_Icon.png");
                }
                return (ImageSource)converter.ConvertFromString("pack://application:,,/images/logos/selendis.gif");
            }
        }
    }
}
