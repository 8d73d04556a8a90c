/*
 * Test helpers: the few members of the WPF-bound classes (Cache, Utility, the WPF application and
 * the streams window) that the repositories call, so that their own code runs here. GetXml answers
 * with the document that a test put in Pages for an address.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using StarcraftCalendar.Class;

namespace StarcraftCalendar
{
    public static class Cache
    {
        public static IList<CalendarEvent> CachedCalendarEvents = new List<CalendarEvent>();
        public static ObservableCollection<StreamInfo> CachedStreams = new ObservableCollection<StreamInfo>();
        public static string[] FeaturedStreams = new string[0];
        public static string LastNotifiedStream;
        public static string OnlineStreams;
    }

    public static class Utility
    {
        public static readonly Dictionary<string, XDocument> Pages = new Dictionary<string, XDocument>();
        public static IList<CalendarEvent> Shown;

        public static XDocument GetXml(string url) => Pages[url];

        public static void ViewSome(IList<CalendarEvent> events) => Shown = events;
    }
}

namespace StarcraftCalendar.Windows
{
    public class NewStreamsWindow
    {
        public void UpdateLayout() { }
    }
}

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new Application();
        public IEnumerable Windows { get; } = new object[0];
    }
}

namespace System.Windows.Media
{
    public class ImageSourceConverter { }
}
