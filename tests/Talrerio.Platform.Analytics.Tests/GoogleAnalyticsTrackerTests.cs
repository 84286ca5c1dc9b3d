/*
 * Tests the GoogleAnalyticsTracker singleton by reading TrackerManager.Hits, where each sent hit
 * is recorded with its fields. Each test starts from a cleared singleton and hit list, then
 * initializes with a TrackerConfig and starts tracking. The tests check which hits are recorded
 * and what they carry, and that nothing is recorded before Initialize or after ReleaseTracker.
 */
using System;
using System.Linq;
using System.Reflection;
using GoogleAnalytics.Core;
using Xunit;
using Config = Talrerio.Platform.Analytics.GoogleAnalyticsTracker.TrackerConfig;

namespace Talrerio.Platform.Analytics.Tests
{
    public class GoogleAnalyticsTrackerTests
    {
        private static GoogleAnalyticsTracker T => GoogleAnalyticsTracker.Instance;

        public GoogleAnalyticsTrackerTests()
        {
            // fresh singleton and hit store per test
            typeof(GoogleAnalyticsTracker).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Hits is static, so without this clearing the hits of an earlier test would be
            // counted in this one.
            TrackerManager.Hits.Clear();
        }

        private static void Start(string user = "user", string client = "client")
        {
            // The argument order, as the asserts read it, is: title, app id, language, version,
            // client, user, tracking id, screen size. The client comes before the user.
            T.Initialize(new Config("Title", "AppId", "en-US", "1.2", client, user, "UA-1", new Dimensions(1920, 1080)));
            T.StartTracking();
        }

        [Fact]
        public void SendsEventExceptionAndView()
        {
            Start();
            T.SendEvent("Cat", "Act", "Lab", 7L);
            T.SendException("boom", true);
            T.SendView("Home");

            Assert.Equal(new[] { "event", "exception", "screenview" }, TrackerManager.Hits.Select(h => h.HitType));
            var e = TrackerManager.Hits[0];
            Assert.Equal(("Cat", "Act", "Lab", 7L), (e.Category, e.Action, e.Label, e.Value));
            Assert.Equal(("UA-1", "Title", "AppId", "1.2", "user", "client", "en-US"), (e.TrackingId, e.AppName, e.AppId, e.AppVersion, e.UserId, e.ClientId, e.UserLanguage));
            Assert.Equal(new Dimensions(1920, 1080), e.ScreenResolution);
            Assert.Equal(("boom", true), (TrackerManager.Hits[1].Description, TrackerManager.Hits[1].IsFatal));
            Assert.Equal("Home", TrackerManager.Hits[2].ScreenName);
        }

        [Fact]
        public void BeforeInitializeNothingIsSentAndShortConfigThrows()
        {
            // The two-argument config copies values from the current tracker's config. With none
            // set up yet, it is expected to throw NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new Config("u", "c"));
            T.SetUserLangugue("de-DE");
            T.StartTracking(); // no config: the error is logged, no tracker
            T.SendEvent("Cat", "Act", "Lab", 1L);
            T.SendView("Home");
            Assert.Empty(TrackerManager.Hits);
        }

        [Fact]
        public void AfterReleaseNothingIsSentUntilInitializedAgain()
        {
            Start();
            T.SetUserLangugue("fr-FR");
            // Stopping and releasing drop the tracker, so the exception sent next leaves no hit.
            T.StopTracking();
            T.ReleaseTracker();
            T.SendException("lost", false);
            Assert.Empty(TrackerManager.Hits);

            // the short config copies the app values (and the changed language) of the current one
            var config = new Config("user2", "client2");
            Assert.Equal(("Title", "UA-1", "fr-FR"), (config.AppTitle, config.TrackerId, config.AppLanguage));
            T.Initialize(config);
            T.StartTracking();
            T.SendEvent("Cat", "Act", "Lab", 2L);
            var h = Assert.Single(TrackerManager.Hits);
            // AppId was never given to the short config, so this value comes from the first
            // config.
            Assert.Equal(("user2", "client2", "fr-FR", "AppId"), (h.UserId, h.ClientId, h.UserLanguage, h.AppId));
        }
    }
}
