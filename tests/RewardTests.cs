/*
 * Checks the flower reward cycle that follows the rounds RoundHost sets up: feeding a bin up to
 * the threshold shows the reward panel, fills its badge-book meter and grows a flower. Also covers
 * the order in which flower spots and prefabs are picked, how the meter bar fills and clamps,
 * queueing of rewards, and the rate prompt that may follow a reward. Each test starts with
 * RateManager.OneRoundCompleted cleared, so the prompt only appears where a test sets it.
 */
using System.Collections.Generic;
using System.Linq;
using Elnetec.Example;
using UnityEngine;
using Xunit;
using ZendaTra;

namespace Elnetec.Tests
{
    public class RewardTests : RoundHost
    {
        public RewardTests()
        {
            // Cleared for every test so the rate prompt stays off unless a test turns it on.
            RateManager.OneRoundCompleted = false;
        }

        /// <summary>
        /// Starts a round and draws its first product so the round's bins exist, then returns the
        /// bin at the given index.
        /// </summary>
        private static TrashBin BinOfTheRound(int index = 0)
        {
            StartRound();
            NextProduct();
            return RoundBins()[index];
        }

        private static List<FlowerSpot> Spots(TrashBin bin)
        {
            // Outside the badge book the spots are moved beside the bin; Small, Medium, Big is their saved order.
            return bin.transform.parent.GetComponentsInChildren<FlowerSpot>().OrderBy(s => s.FlowerType).ToList();
        }

        [Fact]
        public void FeedingABinUpToTheThresholdGrowsAFlowerAndShowsTheRatePromptOnce()
        {
            // A saved count of 49 makes this drop the one that reaches the threshold of 50, which
            // is why the meter starts at 49/50.
            SaveCount(49);
            RateManager.OneRoundCompleted = true;
            var feeding = StartRound();
            var product = NextProduct();
            var bin = RoundBins().Single(b => b.Type == product.Type);
            var panel = feeding.RewardPanel.GetComponent<RectTransform>();
            var offscreen = panel.anchoredPosition;
            DropAt(product, bin);

            // Reaching the threshold resets the count on the bin and in the saved progress to
            // zero.
            Assert.Equal(0, bin.NumberOfTrashCollected);
            Assert.Equal(0, RewardProgress.Instance.GetNumberOfTrash(bin.Type));
            Assert.True(feeding.RewardPanel.gameObject.activeSelf);
            Assert.True(feeding.RewardPanel.Overlay.activeSelf);
            // The panel slides from its start position by OnscreenOffset, and later returns to
            // exactly where it began.
            Assert.True(EngineHost.RunUntil(() => panel.anchoredPosition == offscreen + feeding.RewardPanel.OnscreenOffset, 5f));
            var shown = feeding.RewardPanel.TrashBinContainer.GetComponentInChildren<TrashBin>();
            Assert.True(shown.BadgeBookMode);
            Assert.Equal(bin.Type, shown.Type);
            var meter = shown.GetBadgeBookMeter();
            Assert.Equal(49f / 50f, meter.Progress, 3);
            Assert.True(EngineHost.RunUntil(() => meter.Progress == 1f, 5f));

            Assert.True(EngineHost.RunUntil(() => RewardProgress.Instance.GetNumberOfFlowers(bin.Type) == 1, 5f));
            // After the reward exactly one of the six spots has a prefab index of zero or more,
            // and it is one of the first three spots, the small ones in Spots' order.
            var spot = Enumerable.Range(0, 6).Single(i => RewardProgress.Instance.GetIndexOfFlowerPrefab(bin.Type, i) >= 0);
            Assert.True(spot < 3);
            Assert.True(EngineHost.RunUntil(() => !feeding.RewardPanel.Overlay.activeSelf, 5f));
            Assert.Equal(offscreen, panel.anchoredPosition);
            var flower = Spots(bin)[spot].transform.GetChild(0);
            Assert.StartsWith("flower_small_" + RewardProgress.Instance.GetIndexOfFlowerPrefab(bin.Type, spot), flower.name);

            var adapter = (DeviceAlertAdapter)RateBox.Instance.PlatformAdapter;
            // OneRoundCompleted was set, so the flower reward brings up the rate alert within two
            // seconds; pressing Later dismisses it and the round moves on to a product of another
            // type.
            Assert.True(EngineHost.RunUntil(() => adapter.Current != null, 2f));
            var alert = adapter.Current;
            Assert.True(RateManager.RateAlertWasShown);
            adapter.Press("Later");
            Assert.False(alert.IsShowing);
            Assert.NotEqual(product.Type, NextProduct().Type);
        }

        [Fact]
        public void FlowersFillSmallThenMediumThenBigSpotsEachEmptyFirstAndPrefabsUnrepeatedThenWrap()
        {
            var bin = BinOfTheRound();
            var spots = Spots(bin);
            // Seven rewards on one bin. The first three fill the small spots with prefabs 0, 1 and
            // 2 in some order, the next two fill the medium spots with prefabs 0 and 1, and the
            // sixth fills the big spot. The seventh wraps round to a small spot.
            var picked = Enumerable.Range(0, 6).Select(i => bin.RewardNewFlower()).ToList();
            Assert.Equal(new[] { 0, 1, 2 }, picked.Take(3).Select(i => RewardProgress.Instance.GetIndexOfFlowerPrefab(bin.Type, i)).OrderBy(i => i));
            Assert.Equal(new[] { 0, 1 }, picked.Skip(3).Take(2).Select(i => RewardProgress.Instance.GetIndexOfFlowerPrefab(bin.Type, i)).OrderBy(i => i));
            picked.Add(bin.RewardNewFlower());

            Assert.Equal(new[] { FlowerSpot.Type.Small, FlowerSpot.Type.Small, FlowerSpot.Type.Small, FlowerSpot.Type.Medium, FlowerSpot.Type.Medium,
                FlowerSpot.Type.Big, FlowerSpot.Type.Small }, picked.Select(i => spots[i].FlowerType));
            Assert.Equal(6, picked.Take(6).Distinct().Count());
            Assert.Equal(7, RewardProgress.Instance.GetNumberOfFlowers(bin.Type));
            EngineHost.Step();
            // After a frame every spot holds exactly one flower, so the spot reused by the seventh
            // reward has its flower replaced rather than a second one added.
            Assert.All(spots, s => Assert.Equal(1, s.transform.childCount));
        }

        [Fact]
        public void ASavedPrefabIndexBeyondThePrefabsShowsTheFirst()
        {
            var bin = BinOfTheRound();
            // Saved index 9 is past the big spot's prefabs, so spot 5 shows flower_big_0, and no
            // flower is shown on the other spots.
            RewardProgress.Instance.SetIndexOfFlowerPrefab(bin.Type, 5, 9);
            bin.UpdateFlowers();
            var spots = Spots(bin);
            Assert.StartsWith("flower_big_0", spots[5].transform.GetChild(0).name);
            Assert.All(spots.Take(5), s => Assert.Equal(0, s.transform.childCount));
        }

        [Fact]
        public void TheMeterShowsTheCountAgainstTheThresholdAndClampsTheBar()
        {
            var bin = BinOfTheRound();
            var shown = Object.Instantiate(TrashBinConfig.Instance.TrashBinPrefabForType(bin.Type, true)).GetComponent<TrashBin>();
            shown.BadgeBookMode = true;
            EngineHost.Step();
            var meter = shown.GetBadgeBookMeter();

            // With 25 of 50, the bar is half its full height and its top sits halfway between the
            // empty and full heights.
            shown.NumberOfTrashCollected = 25;
            shown.UpdateBadgeBookMeter(50);
            Assert.Equal(0.5f * meter.BarSpriteFullHeight, meter.BarSprite.size.y, 4);
            Assert.Equal(Mathf.Lerp(meter.BarTopEmptyY, meter.BarTopFullY, 0.5f), meter.BarTop.localPosition.y, 4);

            // With 75 of 50, Progress reports 1.5, but the bar and its top stop at full.
            shown.NumberOfTrashCollected = 75;
            shown.UpdateBadgeBookMeter(50);
            Assert.Equal(1.5f, meter.Progress);
            Assert.Equal(meter.BarSpriteFullHeight, meter.BarSprite.size.y, 4);
            Assert.Equal(meter.BarTopFullY, meter.BarTop.localPosition.y, 4);
        }

        [Fact]
        public void RewardsQueueOneAfterAnother()
        {
            var feeding = StartRound();
            NextProduct();
            var bins = RoundBins();
            var panel = feeding.RewardPanel;
            panel.gameObject.SetActive(true);
            var done = new List<ProductType>();
            // Both rewards start in the same frame. The second one waits: 0.2 s after the first
            // finishes, only the first bin has a flower, and the callbacks arrive in start order.
            feeding.StartCoroutine(panel.RewardCoroutine(bins[0].Type, 10, 0.1f, i => done.Add(bins[0].Type)));
            feeding.StartCoroutine(panel.RewardCoroutine(bins[1].Type, 10, 0.1f, i => done.Add(bins[1].Type)));
            Assert.True(EngineHost.RunUntil(() => done.Count == 1, 10f));
            EngineHost.Run(0.2f);
            Assert.Equal(1, RewardProgress.Instance.GetNumberOfFlowers(bins[0].Type));
            Assert.Equal(0, RewardProgress.Instance.GetNumberOfFlowers(bins[1].Type));
            Assert.True(EngineHost.RunUntil(() => done.Count == 2, 10f));
            Assert.Equal(bins.Take(2).Select(b => b.Type), done);
        }

        [Fact]
        public void TheRatePromptWaitsForARoundAndShowsOnceAcrossLaunches()
        {
            var adapter = (DeviceAlertAdapter)RateBox.Instance.PlatformAdapter;
            var before = DeviceAlertAdapter.ShownAlerts.Count;
            // Without a completed round, a flower reward shows no alert.
            RateManager.OnFlowerRewardReceived();
            Assert.Equal(before, DeviceAlertAdapter.ShownAlerts.Count);

            RateManager.OneRoundCompleted = true;
            RateManager.OnFlowerRewardReceived();
            Assert.Equal(before + 1, DeviceAlertAdapter.ShownAlerts.Count);
            // Rate now opens a store details URL.
            Assert.True(adapter.Press("Rate now"));
            Assert.Contains(EngineHost.OpenedUrls, u => u.StartsWith("https://play.google.com/store/apps/details?id="));

            // Clearing and setting the round flag again does not bring the alert back, since it
            // has already been shown once.
            RateManager.OneRoundCompleted = false;
            RateManager.OneRoundCompleted = true;
            RateManager.OnFlowerRewardReceived();
            Assert.Equal(before + 1, DeviceAlertAdapter.ShownAlerts.Count);
        }
    }
}
