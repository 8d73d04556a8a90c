/*
 * Loads the test calendar into Cache.CachedCalendarEvents through
 * CalendarRepository.GetNotificationsFromXml and checks the fields read from it, the Show flags,
 * and what happens on a broken event. The cache and Settings.Default are static and shared, so the
 * tests run one at a time and the constructor resets both before each test.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using StarcraftCalendar.Class;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StarcraftCalendar.Tests
{
    public class CalendarTests
    {
        /// <summary>
        /// Each call loads a fresh copy, so the attribute removed in one test never reaches
        /// another.
        /// </summary>
        private static XDocument Calendar() => XDocument.Load("Data/calendar.xml");

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public CalendarTests()
        {
            Cache.CachedCalendarEvents = new System.Collections.Generic.List<CalendarEvent>();
            Properties.Settings.Default.eventfilter = ",GomTV";
        }

        [Fact]
        public void EventsAreReadWithTheirKoreanTimeAndFilteredTypesStartHidden()
        {
            CalendarRepository.GetNotificationsFromXml(Calendar());

            var events = Cache.CachedCalendarEvents;
            Assert.Equal(new[] { "101", "102", "103" }, events.Select(x => x.Id));
            var finals = events[0];
            Assert.Equal("GSL Finals", finals.Title);
            Assert.Equal("GSL", finals.Type);
            Assert.True(finals.Over);
            Assert.False(events[1].Over);
            // The date is kept as the calendar gives it; 19:30 in Korea is 10:30 UTC on the same
            // day.
            Assert.Equal(new DateTime(2026, 12, 24, 19, 30, 0), finals.Date);
            Assert.Equal(new DateTime(2027, 1, 2, 8, 5, 0), events[2].Date);
            // Korea Standard Time is UTC+9 all year.
            Assert.Equal(new DateTime(2026, 12, 24, 10, 30, 0),
                         TimeZoneInfo.ConvertTimeToUtc(finals.DateTimeAtCurrentTimeZone(), TimeZoneInfo.Local));
            // With the ",GomTV" filter, the second event starts hidden.
            Assert.Equal(new[] { true, false, true }, events.Select(x => x.Show));
        }

        [Fact]
        public void AKnownEventKeepsItsShowFlagWhateverTheFilter()
        {
            CalendarRepository.GetNotificationsFromXml(Calendar());
            // The flags are flipped and the filter is changed before reloading; the result shows
            // that the reload keeps each known event's own flag instead of applying the new
            // filter.
            Cache.CachedCalendarEvents[0].Show = false;
            Cache.CachedCalendarEvents[1].Show = true;
            Properties.Settings.Default.eventfilter = ",BW";

            CalendarRepository.GetNotificationsFromXml(Calendar());

            Assert.Equal(new[] { false, true, true }, Cache.CachedCalendarEvents.Select(x => x.Show));
        }

        [Fact]
        public void AnEventWithoutItsTimeLeavesTheCachedListAsItWas()
        {
            CalendarRepository.GetNotificationsFromXml(Calendar());
            var before = Cache.CachedCalendarEvents;
            var broken = Calendar();
            // The last event loses its minute, so reading it fails partway through the file.
            broken.Descendants("event").Last().Attribute("minute").Remove();

            Assert.Throws<NullReferenceException>(() => CalendarRepository.GetNotificationsFromXml(broken));
            // The cached list must be the same object as before, so a failed load leaves it as it
            // was.
            Assert.Same(before, Cache.CachedCalendarEvents);
        }
    }
}
