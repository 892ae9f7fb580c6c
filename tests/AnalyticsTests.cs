/*
 * Checks, through the calls that FirebaseAnalytics, Answers and Unity Analytics record, what
 * AnalyticsTracker sends for screens, events and shop steps, that a discarded scene and a second
 * tracker are dropped, and how SearchAdsAttribution treats each kind of native answer and its
 * stored done flag. The attribution tests recreate the object to imitate a launch and answer it by
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using Elnetec.Example;
using Fabric.Answers;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

namespace Elnetec.Tests
{
    public class AnalyticsTests : Host
    {
        /// <summary>
        /// PlayerPrefs key that holds 1 once an attribution answer has been handled; the tests set,
        /// read and delete it directly.
        /// </summary>
        private const string DoneFlag = "appstore_attribution_checked";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins with the three static
        /// call lists emptied.
        /// </summary>
        public AnalyticsTests()
        {
            FirebaseAnalytics.Calls.Clear();
            Answers.Calls.Clear();
            UnityAnalytics.CustomEvents.Clear();
        }

        [Fact]
        public void ScreensAndEventsReachTheAnalyticsWithTheUserType()
        {
            StartGame();
            Assert.Contains("SetCurrentScreen Main", FirebaseAnalytics.Calls);

            // Set before the press below, so the name map already sends parents.example to a local
            // address when the parents page opens.
            System.Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", NoContentServer + ",parents.example=http://127.0.0.1:9");
            PointerHost.Press(Object.FindObjectOfType<ParentsPage>().Background.Find("OpenButton").gameObject, Vector2.zero);
            AnalyticsTracker.TrackEvent("picked_trashbin", new Dictionary<string, object> { { "count", 3 }, { "type", "Glass" } });
            AnalyticsTracker.TrackScreen("Feeding");

            // Firebase events carry user_type=free ahead of their own parameters, while the
            // Answers record of the same event carries only its own.
            Assert.Contains("LogEvent parents_page_opened user_type=free", FirebaseAnalytics.Calls);
            Assert.Contains("LogEvent picked_trashbin user_type=free count=3 type=Glass", FirebaseAnalytics.Calls);
            Assert.Equal(new[] { "parents_page_opened", "picked_trashbin" }, UnityAnalytics.CustomEvents.Select(e => e.name));
            Assert.Contains("LogCustom picked_trashbin count=3 type=Glass", Answers.Calls);
            Assert.Contains("SetCurrentScreen Feeding", FirebaseAnalytics.Calls);
            // The screen change closes the Main level in Answers, and no Answers record follows
            // that end.
            Assert.Equal("LogLevelEnd Main", Answers.Calls.Last());
        }

        [Fact]
        public void EmptyNamesAndCallsWithoutATrackerSendNothing()
        {
            // No AnalyticsTracker exists yet, so none of the static calls below sends anything.
            var single = Scenes.Object<TrackSingleEvent>("Events");
            AnalyticsTracker.TrackEvent("no_tracker");
            AnalyticsTracker.TrackScreen("NoTracker");
            AnalyticsTracker.TrackSelection("machine_music_selector", "1");
            AnalyticsTracker.TrackTransaction("t", "Full version", "store.full", "full", 0.99m, "EUR");
            Assert.Empty(FirebaseAnalytics.Calls);
            Assert.Empty(Answers.Calls);

            Scenes.Object<AnalyticsTracker>("Analytics");
            single.TrackEvent("");
            single.TrackEvent(null);
            Assert.Empty(FirebaseAnalytics.Calls);
            AnalyticsTracker.TrackSelection("machine_music_selector", "1");
            AnalyticsTracker.TrackAddToCart("limited_version_panel");
            AnalyticsTracker.TrackBeginCheckout();
            AnalyticsTracker.TrackTransaction("t", "Full version", "store.full", "full", 0.99m, "EUR");
            // Exact order and count: the transaction adds nothing to Firebase, and add_to_cart
            // fills item id, name, category and quantity itself, taking only the location from its
            // argument.
            Assert.Equal(new[]
            {
                "LogEvent select_content content_type=machine_music_selector item_id=1",
                "LogEvent add_to_cart quantity=1 item_id=1 item_name=Unlock full version item_category=Unlock item_location_id=limited_version_panel",
                "LogEvent begin_checkout",
            }, FirebaseAnalytics.Calls);
            // Answers records the transaction alone, as a purchase; the selection, cart and
            // checkout calls leave nothing there.
            Assert.Equal("LogPurchase price=0.99 currency=EUR success=true itemName=Full version itemType=Unlock itemId=store.full", Answers.Calls.Single());
        }

        [Fact]
        public void DiscardedScenesAreNotTrackedAndTheFirstTrackerStays()
        {
            StartGame();
            var tracker = AnalyticsTracker.Tracker;
            int mainScreens = FirebaseAnalytics.Calls.Count(c => c == "SetCurrentScreen Main");

            // The reload brings a second AnalyticsTracker, as the warning checked below shows.
            LoadingScreen.LoadLevelWithLoadingScreen("Main");
            Assert.True(EngineHost.RunUntil(() => FirebaseAnalytics.Calls.Count(c => c == "SetCurrentScreen Main") > mainScreens, 20f));

            Assert.True(Logged("Log", "NOT tracking scene: LoadingScreen"));
            Assert.DoesNotContain("SetCurrentScreen LoadingScreen", FirebaseAnalytics.Calls);
            Assert.True(Logged("Warning", "Two AnalyticsTrackers"));
            // Object.Destroy takes effect at the end of the frame, so one more frame removes the
            // newer tracker and leaves only the first.
            EngineHost.Step();
            Assert.Same(tracker, Object.FindObjectsOfType<AnalyticsTracker>().Single());
        }

        [Fact]
        public void AnAttributionAnswerSetsThePropertiesOnceAndIsNotAskedAgain()
        {
            StartGame();
            Assert.False(PlayerPrefs.HasKey(DoneFlag));

            Answer("{\"CampaignName\": \"spring\", \"CreativeName\": \"\", \"Keyword\": \"recycling\"}");

            // The source, appstore, comes first, and the empty creative name gives no property.
            Assert.Equal(new[] { "SetUserProperty ad_source=appstore", "SetUserProperty ad_campaign=spring", "SetUserProperty ad_keyword=recycling" },
                FirebaseAnalytics.Calls.Where(c => c.StartsWith("SetUserProperty")));
            Assert.Equal(1, PlayerPrefs.GetInt(DoneFlag));

            Attribution(false, false);
            Assert.True(Logged("Log", "already logged, aborting"));
        }

        [Fact]
        public void TestDataStoresTheFlagWhileBadJsonAndDebugJsonDoNot()
        {
            Attribution(false, false);
            Assert.True(Logged("Log", "Calling native code"));
            // An answer whose values repeat their field names sends no property, yet still stores
            // the flag.
            Answer("{\"CampaignName\": \"CampaignName\", \"CreativeName\": \"CreativeName\", \"Keyword\": \"Keyword\"}");
            Assert.Empty(FirebaseAnalytics.Calls);
            Assert.Equal(1, PlayerPrefs.GetInt(DoneFlag));

            PlayerPrefs.DeleteKey(DoneFlag);
            Answer("not json");
            Assert.True(Logged("Error", "Error parsing json string"));
            Assert.False(PlayerPrefs.HasKey(DoneFlag));

            // With UseDebugJsonResult the object handles its own JSON, whose campaign is logged,
            // but nothing is sent and no flag is stored.
            Attribution(true, false);
            Assert.True(Logged("Log", "Received json Object:\nCampaign: campaign namn"));
            Assert.Empty(FirebaseAnalytics.Calls);
            Assert.False(PlayerPrefs.HasKey(DoneFlag));

            PlayerPrefs.SetInt(DoneFlag, 1);
            Attribution(false, true);
            Assert.False(PlayerPrefs.HasKey(DoneFlag));
        }

        /// <summary>
        /// A launch with a fresh attribution object: its Start runs on the next frame.
        /// </summary>
        private static void Attribution(bool debugJson, bool resetStorage)
        {
            // Object.Destroy takes effect only at the end of the frame, so the Step below is
            // needed; otherwise Answer would find two objects of the same name and Single would
            // throw.
            foreach (var old in Object.FindObjectsOfType<SearchAdsAttribution>())
                Object.Destroy(old.gameObject);
            EngineHost.Step();
            var attribution = Scenes.Object<SearchAdsAttribution>("SearchAdsAttribution");
            attribution.DebugOutput = true;
            attribution.UseDebugJsonResult = debugJson;
            attribution.ResetLocalStorageEveryRun = resetStorage;
            EngineHost.Step();
        }

        /// <summary>
        /// The native side's answer: a message to the object by name with the JSON result.
        /// </summary>
        private static void Answer(string json)
        {
            // SendMessage calls LogAttributionData by name on every component of that one object;
            // Single throws if there is none or more than one.
            Object.FindObjectsOfType<GameObject>().Single(go => go.name == "SearchAdsAttribution").SendMessage("LogAttributionData", json);
        }
    }
}
