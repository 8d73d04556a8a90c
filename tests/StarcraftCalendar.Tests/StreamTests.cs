/*
 * Tests the stream catalog and online-stream handling against fixed XML. The constructor puts
 * documents in Utility.Pages under three addresses, resets the static cache and the settings, and
 * loads the catalog, so every test starts from the same three streams. Tests then call
 * GetOnlineStreams and check Cache and Utility.Shown, which ViewSome fills with the events to
 * announce.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using StarcraftCalendar.Class;
using Xunit;

namespace StarcraftCalendar.Tests
{
    public class StreamTests
    {
        /// <summary>
        /// Utility.GetXml looks a page up by exact string, so these keys must match the requested
        /// addresses character for character.
        /// </summary>
        private const string CatalogUrl = "http://www.sccalendar.example/telririx/services/getbrandnewcachedxml";
        private const string OnlineUrl = "http://sccalendar.example/telririx/services/gettlonline";
        private const string TweetsUrl = "http://twitter.com/statuses/user_timeline/sccalendar.rss";

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. Static fields
        /// and the shared settings object outlive an instance, which is why each is reset here.
        /// </summary>
        public StreamTests()
        {
            Utility.Pages[CatalogUrl] = XDocument.Load("Data/streams.xml");
            Utility.Pages[OnlineUrl] = XDocument.Load("Data/online.xml");
            Utility.Pages[TweetsUrl] = Tweets();
            Utility.Shown = null;
            Cache.LastNotifiedStream = null;
            var settings = Properties.Settings.Default;
            // Beta is a prefix of a favourite, not a favourite.
            settings.favstreams = ",alpha,betamax";
            settings.showstreamnots = true;
            settings.showjustfavoritestreams = false;
            settings.streamtimerinterval = 300;
            StreamRepository.GetAndLoadDataStatic();
        }

        /// <summary>
        /// Newest first, as the feed gives them: beta, a stream the catalog lacks and alpha a minute
        /// ago, gamma long before.
        /// </summary>
        private static XDocument Tweets()
        {
            // Dates are relative to now and written in RFC 1123 form, so the items keep the same
            // age whenever the tests run.
            Func<string, int, XElement> item = (title, minutes) => new XElement("item",
                new XElement("title", title),
                new XElement("pubDate", DateTime.UtcNow.AddMinutes(-minutes).ToString("r")));
            // Each title ends in a hashtag or word naming a stream. Delta has no catalog entry, so
            // at most three of the four items can map to a stream.
            return new XDocument(new XElement("rss", new XElement("channel",
                item("sccalendar: Beta went live #xybeta", 1),
                item("sccalendar: Delta went live #xydelta", 1),
                item("sccalendar: Team Alpha is live alpha", 1),
                item("sccalendar: Gamma went live #xygamma", 60))));
        }

        [Fact]
        public void TheCatalogIsReadWithProvidersAndFavouritesAndSortedOnlineFirst()
        {
            // Online streams come before offline ones: gamma and beta are online, and alpha is
            // not.
            Assert.Equal(new[] { "gamma", "beta", "alpha" }, Cache.CachedStreams.Select(x => x.Id));
            Assert.Equal(new[] { StreamProviders.Ustream, StreamProviders.Own3D, StreamProviders.Justin },
                         Cache.CachedStreams.Select(x => x.Provider));
            Assert.Equal(new[] { true, true, false }, Cache.CachedStreams.Select(x => x.Online));
            // Only alpha counts as a favourite. The leading comma in favstreams gives no extra
            // match.
            Assert.Equal(new[] { false, false, true }, Cache.CachedStreams.Select(x => x.Favorited));
            var alpha = Cache.CachedStreams.Last();
            Assert.Equal("p-alpha", alpha.Pid);
            Assert.Equal(500, alpha.CurrentViewerCount);
            Assert.Equal(new DateTime(2026, 12, 20, 18, 0, 0), alpha.LastOnline);
            // Gamma is expected to carry DateTime.MinValue as its last-online time.
            Assert.Equal(DateTime.MinValue, Cache.CachedStreams[0].LastOnline);
        }

        [Fact]
        public void AFailedCatalogFetchKeepsTheCatalog()
        {
            // Without this page, the dictionary lookup in Utility.GetXml throws
            // KeyNotFoundException.
            Utility.Pages.Remove(CatalogUrl);

            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => StreamRepository.GetAndLoadDataStatic());
            // The exception escapes, and the three streams loaded by the constructor stay in the
            // cache.
            Assert.Equal(3, Cache.CachedStreams.Count);
        }

        [Fact]
        public void OnlineStreamsAreMatchedByPidAndAnnouncedFromTheFeed()
        {
            StreamRepository.GetOnlineStreams();

            var byId = Cache.CachedStreams.ToDictionary(x => x.Id);
            Assert.True(byId["alpha"].Online);
            Assert.Equal(812, byId["alpha"].CurrentViewerCount);
            // Beta's pid is absent from the online string checked below, so its online flag from
            // the catalog is cleared.
            Assert.False(byId["beta"].Online);
            // The online flag is set before the bad viewer count throws.
            Assert.True(byId["gamma"].Online);
            Assert.Equal(200, byId["gamma"].CurrentViewerCount);
            // The pids are joined with a leading comma, and the string includes p-unknown, which
            // matches no catalog stream.
            Assert.Equal(",p-alpha,p-unknown,p-gamma", Cache.OnlineStreams);

            // Delta, which the catalog lacks, and Gamma, whose item is an hour old, are not
            // announced.
            Assert.Equal(new[] { "Beta", "Team Alpha" }, Utility.Shown.Select(x => x.Title));
            Assert.All(Utility.Shown, x => Assert.Equal("stream", x.Type));
            Assert.Equal("alpha", Utility.Shown[1].Id);
            // The announcement takes its id and its description from the alpha stream, not from
            // the tweet text.
            Assert.Equal("Terran", Utility.Shown[1].Description);
        }

        [Fact]
        public void OnlyFavouritesAreAnnouncedWhenSoSet()
        {
            Properties.Settings.Default.showjustfavoritestreams = true;

            StreamRepository.GetOnlineStreams();

            // Beta drops out, since only alpha is a favourite.
            Assert.Equal(new[] { "Team Alpha" }, Utility.Shown.Select(x => x.Title));
        }

        [Fact]
        public void AStreamIsAnnouncedOnce()
        {
            // The first call announces Beta and Team Alpha. Shown is then cleared, so the second
            // call's result stands alone.
            StreamRepository.GetOnlineStreams();
            Utility.Shown = null;
            var feed = Tweets();
            // The new Gamma item goes first, keeping the feed newest first.
            feed.Descendants("channel").Single().AddFirst(new XElement("item",
                new XElement("title", "sccalendar: Gamma is back #xygamma"),
                new XElement("pubDate", DateTime.UtcNow.ToString("r"))));
            Utility.Pages[TweetsUrl] = feed;

            StreamRepository.GetOnlineStreams();

            // Beta and Team Alpha, already announced, are not shown again, and only the new Gamma
            // item is.
            Assert.Equal(new[] { "Gamma" }, Utility.Shown.Select(x => x.Title));
        }

        [Fact]
        public void NothingChangesWhenStreamNoticesAreOff()
        {
            Properties.Settings.Default.showstreamnots = false;
            // Emptying the string makes any write by GetOnlineStreams visible.
            Cache.OnlineStreams = "";

            StreamRepository.GetOnlineStreams();

            Assert.Null(Utility.Shown);
            Assert.Equal("", Cache.OnlineStreams);
            // Beta keeps the online flag from the catalog load, which shows that no online list
            // was applied.
            Assert.True(Cache.CachedStreams.First(x => x.Id == "beta").Online);
        }

        [Fact]
        public void APlayerProviderNameIsReadInAnyCaseAndAnUnknownOneRefused()
        {
            // Get trims the name and ignores case. Any other name throws ArgumentException.
            Assert.Equal(BelsaRa.Class.StreamProviders.Justin, BelsaRa.Class.StreamProviderConverter.Get("justin"));
            Assert.Equal(BelsaRa.Class.StreamProviders.Own3D, BelsaRa.Class.StreamProviderConverter.Get(" OWN3D "));
            Assert.Throws<ArgumentException>(() => BelsaRa.Class.StreamProviderConverter.Get("radio"));
        }
    }
}
