/*
 * Downloads the calendar XML and turns every event element into the cached CalendarEvent list,
 * carrying over each known event's Show flag from the previous list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using StarcraftCalendar.Properties;
using log4net;

namespace StarcraftCalendar.Class
{
	internal class CalendarRepository
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static XDocument GetCalendarData()
		{
            Log.Info("Downloading Calendar Data...");
            XDocument calendarXml = Utility.GetXml("http://www.teamliquid.net/calendar/xml/calendar.xml");
            Log.Info("Calendar Data Downloaded");
            return calendarXml;
        }

		public static void GetNotificationsFromXml(XDocument xml)
		{
			// Year comes from the grandparent's year attribute and the two num values from the
			// grandparent and parent; a missing element or attribute makes .Value throw.
			// GetShowInfo sees the old list, since the cache is replaced only after ToList.
			Cache.CachedCalendarEvents = xml.Descendants("event").Select(x => new CalendarEvent(
            x.Element("type").Value, x.Element("title").Value, x.Element("short-title").Value,
            x.Element("description").Value, x.Element("event-id").Value, x.Parent.Parent.Attribute("year").Value,
			x.Parent.Parent.Attribute("num").Value,
            x.Parent.Attribute("num").Value, x.Attribute("hour").Value, x.Attribute("minute").Value,
            x.Attribute("over").Value,
            GetShowInfo(x.Element("event-id").Value, x.Element("type").Value))).ToList();
		}

		/// <summary>
		/// A known id keeps its previous Show value; a new event whose type occurs in eventfilter,
		/// e.g. GomTV under ",GomTV", starts hidden; otherwise, including the first load when the
		/// cache is null, true.
		/// </summary>
		private static bool GetShowInfo(string id, string type)
		{
			if (Cache.CachedCalendarEvents != null)
			{
				if (Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == id) != null)
				{
					return Cache.CachedCalendarEvents.FirstOrDefault(x => x.Id == id).Show;
				}
				else if (!string.IsNullOrEmpty(type) && Properties.Settings.Default.eventfilter.Contains(type))
				{
					return false;
				}
			}
			return true;
		}
	}
}
