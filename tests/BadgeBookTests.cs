/*
 * Opens the badge book over a round, with progress seeded in PlayerPrefs, and checks the slide of
 * its panel, the bins it shows for each product type, their meters and flower spots, which product
 * cells show, and how the game version and missing art change that.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Elnetec.Tests
{
    public class BadgeBookTests : RoundHost
    {
        private static GameObject Tab(BadgeBook book)
        {
            return book.GetComponentInChildren<Button>().gameObject;
        }

        private static GameObject ProductCell(BadgeBook book, string sprite)
        {
            // Finds the cell by its sprite name, inactive ones included, and climbs two parents
            // from the renderer to the cell object.
            return book.ProductCellContainerParent.GetComponentsInChildren<SpriteRenderer>(true).Single(r => r.sprite.name == sprite).transform.parent.parent.gameObject;
        }

        [Fact]
        public void TheTabOpensTheBookWithABinPerTypeAndTheAchievedProductsAndClosesIt()
        {
            // 25 glass items fill half the meter, checked below as 0.5, and spot 3 holds a stored
            // flower.
            PlayerPrefs.SetInt("RewardProgress.Glass.NumberOfTrash", 25);
            PlayerPrefs.SetInt("RewardProgress.Glass.SpotIndex.3.", 1);
            PlayerPrefs.SetInt("RewardProgress.jar_new", 1);
            var book = StartRound().BadgeBook;
            var panel = book.GetComponent<RectTransform>();
            // Lets the panel finish moving to its closed place, which becomes the reference.
            EngineHost.Run(1.5f);
            var offscreen = panel.anchoredPosition;

            PointerHost.Click(Tab(book), Vector2.zero);
            Assert.True(book.IsOpen);
            EngineHost.Run(1.5f);
            // Open means the closed place plus OnscreenOffset, within one unit.
            Assert.True((panel.anchoredPosition - (offscreen + book.OnscreenOffset)).magnitude < 1f);
            Assert.True(book.BadgeBookOverlay.gameObject.activeSelf);

            var bins = book.BadgeBookTrashBinCellContainer.GetComponentsInChildren<TrashBin>();
            // Without a version change only these three types get bins.
            Assert.Equal(new[] { ProductType.Glass, ProductType.Paper, ProductType.Plastic }, bins.Select(b => b.Type));
            Assert.All(bins, b => Assert.True(b.BadgeBookMode));
            var glass = bins[0];
            Assert.Equal(0.5f, glass.GetBadgeBookMeter().Progress);
            Assert.StartsWith("flower_medium_1", glass.GetComponentsInChildren<FlowerSpot>()[3].transform.GetChild(0).name);

            Assert.True(ProductCell(book, "jar_new").activeInHierarchy);
            // bottle_new, never achieved, has its own cell off; for newspaper_new it is the cell's
            // parent that is off.
            Assert.False(ProductCell(book, "bottle_new").activeSelf);
            Assert.False(ProductCell(book, "newspaper_new").transform.parent.gameObject.activeSelf);

            PointerHost.Click(Tab(book), Vector2.zero);
            Assert.False(book.IsOpen);
            EngineHost.Run(1.5f);
            Assert.True((panel.anchoredPosition - offscreen).magnitude < 1f);
            Assert.False(book.BadgeBookOverlay.gameObject.activeSelf);
        }

        [Fact]
        public void TheTabDoesNothingWhileOpeningIsNotAllowedAndFullyOffscreenPushesItPast()
        {
            var book = StartRound().BadgeBook;
            var panel = book.GetComponent<RectTransform>();
            EngineHost.Run(1.5f);
            var offscreen = panel.anchoredPosition;
            book.OpeningIsAllowed = false;
            PointerHost.Click(Tab(book), Vector2.zero);
            Assert.False(book.IsOpen);

            book.FullyOffscreen = true;
            EngineHost.Run(1.5f);
            // FullyOffscreen pushes the panel a tenth of OnscreenOffset beyond its closed place;
            // with an offset of (0, 300) it ends 30 units further from the open place.
            Assert.True((panel.anchoredPosition - (offscreen - 0.1f * book.OnscreenOffset)).magnitude < 1f);
        }

        [Fact]
        public void AnAchievedProductOfATypeOutsideTheVersionIsHidden()
        {
            PlayerPrefs.SetInt("RewardProgress.battery_new", 1);
            var book = StartRound().BadgeBook;
            book.Open();
            // Only three bin cells, and the battery product, achieved but of a type outside the
            // version, is hidden at both its cell and the cell's parent.
            Assert.Equal(3, book.BadgeBookTrashBinCellContainer.childCount);
            Assert.False(ProductCell(book, "battery_new").activeSelf);
            Assert.False(ProductCell(book, "battery_new").transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void AProductWithNoBadgeBookArtGetsNoCellAndTheBookStillOpens()
        {
            PlayerPrefs.SetInt("RewardProgress.jar_new", 1);
            var book = StartRound(() =>
            {
                var configs = ProductConfig.Instance.Configs;
                // Removes bottle_new's badge book art; the book must still open and show the other
                // cells.
                configs[System.Array.FindIndex(configs, c => c.Identifier == "bottle_new")].BadgeBookPrefab = null;
            }).BadgeBook;
            PointerHost.Click(Tab(book), Vector2.zero);
            Assert.True(book.IsOpen);
            Assert.True(ProductCell(book, "jar_new").activeInHierarchy);
        }

        [Fact]
        public void TheFullVersionShowsEveryTypeAndItsAchievedProducts()
        {
            PlayerPrefs.SetInt("RewardProgress.battery_new", 1);
            var book = StartRound(() => VersionConfig.Instance.Version = GameVersion.Full).BadgeBook;
            book.Open();
            // The full version gives one bin cell per type in ProductConfig.AllTypes.
            Assert.Equal(ProductConfig.AllTypes.Length, book.BadgeBookTrashBinCellContainer.childCount);
            Assert.True(ProductCell(book, "battery_new").activeInHierarchy);
        }
    }
}
