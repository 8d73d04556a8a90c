/*
 * One event of the calendar, or one "stream is now" notice: its texts, its id and its start time,
 * which the calendar gives in Korea Standard Time.
 */
using System;
using System.Globalization;

namespace StarcraftCalendar
{
    public partial class CalendarEvent
    {
        public CalendarEvent(string type, string title, string shortTitle, string description, string id,
                             string year, string month, string day, string hour, string minute,
                             string over, bool show)
        {
            Type = type;
            Title = title;
            ShortTitle = shortTitle;
            Description = description;
            Id = id;
            Date = new DateTime(int.Parse(year, CultureInfo.InvariantCulture), int.Parse(month, CultureInfo.InvariantCulture),
                                int.Parse(day, CultureInfo.InvariantCulture), int.Parse(hour, CultureInfo.InvariantCulture),
                                int.Parse(minute, CultureInfo.InvariantCulture), 0, DateTimeKind.Unspecified);
            Over = over == "1";
            Show = show;
        }

        public string Type { get; private set; }
        public string Title { get; private set; }
        public string ShortTitle { get; private set; }
        public string Description { get; private set; }
        public string Id { get; private set; }
        /// <summary>
        /// The start as the calendar gives it, in Korea Standard Time.
        /// </summary>
        public DateTime Date { get; private set; }
        public bool Over { get; private set; }
        public bool Show { get; set; }

        /// <summary>
        /// The start in this machine's time zone.
        /// </summary>
        public DateTime DateTimeAtCurrentTimeZone()
        {
            TimeZoneInfo koreaZone = TimeZoneInfo.FindSystemTimeZoneById("Korea Standard Time");
            return TimeZoneInfo.ConvertTime(Date, koreaZone, TimeZoneInfo.Local);
        }
    }
}
