/*
 * Tests that GenericFeedParser reads an RSS file and an Atom file from the Data folder into items
 * with title, link, description, publication date and source. RSS items take their source from the
 * channel, and Atom entries take theirs from the uploader.
 */
using System;
using System.IO;
using System.Linq;
using StarcraftCalendar.Class;
using Xunit;

namespace StarcraftCalendar.Tests
{
    public class FeedTests
    {
        [Fact]
        public void AnRssFeedGivesEveryItemWithItsChannelAsSource()
        {
            // Path.GetFullPath resolves the data file against the current directory, which is
            // where the test data is expected to sit.
            var items = new GenericFeedParser().ReadFeedItems(Path.GetFullPath("Data/news.rss"));

            Assert.Equal(new[] { "Finals set", "Patch notes" }, items.Select(x => x.Title));
            Assert.All(items, x => Assert.Equal("Liquid News", x.Source));
            Assert.Equal("http://www.teamliquid.net/news/1", items[0].Link);
            // PubDate is turned to UTC before it is compared, so the expected value holds on a
            // machine in any time zone.
            Assert.Equal(new DateTime(2026, 12, 23, 10, 0, 0), items[0].PubDate.ToUniversalTime());
            // Markup inside the description is kept as plain text.
            Assert.Equal("<b>Balance</b> changes.", items[1].Description);
            // A date that does not parse gives the time of reading.
            Assert.True(DateTime.Now - items[1].PubDate < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void AnAtomFeedGivesEachEntryWithItsLinkAndUploaderAsSource()
        {
            var items = new GenericFeedParser().ReadFeedItems(Path.GetFullPath("Data/videos.atom"));

            Assert.Equal(new[] { "Game one", "Game two" }, items.Select(x => x.Title));
            Assert.All(items, x => Assert.Equal("sccalendar", x.Source));
            Assert.Equal("http://www.youtube.com/watch?v=abc123", items[0].Link);
            Assert.Equal("Second game.", items[1].Description);
            // Each Atom entry's date is checked separately, so a parser that drifts to the wrong
            // element after the link would fail here.
            Assert.Equal(new DateTime(2026, 12, 22, 12, 0, 0), items[0].PubDate.ToUniversalTime());
            // A self-closing link leaves the element right after it to be read.
            Assert.Equal(new DateTime(2026, 12, 23, 12, 0, 0), items[1].PubDate.ToUniversalTime());
        }
    }
}
