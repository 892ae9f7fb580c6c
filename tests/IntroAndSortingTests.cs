/*
 * Drives whole rounds of the sorting game through the scene "Main". RoundHost loads that scene,
 * runs an optional hook as it loads, and calls IntroFinished to skip the intro. Its helpers wait
 * for the next draggable product, list the round's bins from left to right, drop a product into a
 * bin's mouth and preset the saved counts. The tests cover the intro's timing, right and wrong
 * drops with their animator triggers, the counts saved in PlayerPrefs, the floating number, the
 * order of product types, the types each version uses and the config filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnetec.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    /// <summary>
    /// Starts "Main" without the loading screen and lets trash come, as the intro's end does.
    /// </summary>
    public abstract class RoundHost : Host
    {
        protected static FeedingManager StartRound(Action beforeStart = null)
        {
            // Subscribing before LoadScene lets beforeStart change settings while Main loads,
            // ahead of the first step.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Main" && beforeStart != null)
                    beforeStart();
            };
            SceneManager.LoadScene("Main");
            // One step lets Main's objects wake, so the FeedingManager can be found.
            EngineHost.Step();
            var feeding = UnityEngine.Object.FindObjectOfType<FeedingManager>();
            feeding.IntroFinished();
            return feeding;
        }

        protected static UsedProduct NextProduct()
        {
            UsedProduct product = null;
            // Polls for up to 10 s for a product that exists and can be dragged. The assignment
            // inside the lambda hands the found product out.
            Assert.True(EngineHost.RunUntil(() => (product = UnityEngine.Object.FindObjectOfType<UsedProduct>()) != null && product.CanDrag, 10f));
            return product;
        }

        protected static TrashBin[] RoundBins()
        {
            // Badge-book bins are left out and the rest sorted by x, so index 0 is the leftmost
            // bin.
            return UnityEngine.Object.FindObjectsOfType<TrashBin>().Where(b => !b.BadgeBookMode).OrderBy(b => b.transform.position.x).ToArray();
        }

        protected static void DropAt(UsedProduct product, TrashBin bin)
        {
            // The target is the mouth minus Offset, so the product's point at Offset lands on the
            // bin's mouth.
            Program.Drag(product, (Vector2)bin.Mouth.position - product.Offset);
        }

        protected static void SaveCount(int count)
        {
            // Writes the same count under each type's key, the keys the tests later read back.
            foreach (var type in ProductConfig.AllTypes)
                PlayerPrefs.SetInt("RewardProgress." + type + ".NumberOfTrash", count);
        }
    }

    public class IntroAndSortingTests : RoundHost
    {
        [Fact]
        public void IntroIgnoresAnEarlyPressThenPopsTheCharacterAndLetsTrashCome()
        {
            StartGame();
            var intro = IntroManager.Instance;
            var container = UnityEngine.Object.FindObjectOfType<AnchorToViewportPoint>().transform;
            // The banner's resting spot is its current position minus the arriving offset, and
            // that spot must be zero.
            var resting = intro.Banner.anchoredPosition - intro.BannerArrivingOffset;
            Assert.Equal(Vector2.zero, resting);

            // This first click comes while the banner is still arriving and must change nothing:
            // after 0.5 s there is no character and no product.
            PointerHost.Click(intro.PlayButton.gameObject, Vector2.zero);
            EngineHost.Run(0.5f);
            Assert.Equal(0, container.childCount);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UsedProduct>());

            EngineHost.Run(1f);
            Assert.Equal(resting, intro.Banner.anchoredPosition);
            // The play button is followed through one full pulse, above 1.09, down near 1 and back
            // past 1.05, before it is clicked.
            Assert.True(EngineHost.RunUntil(() => intro.PlayButton.localScale.x > 1.09f, 1f));
            Assert.True(EngineHost.RunUntil(() => intro.PlayButton.localScale.x < 1.01f, 1f));
            Assert.True(EngineHost.RunUntil(() => intro.PlayButton.localScale.x > 1.05f, 1f));
            PointerHost.Click(intro.PlayButton.gameObject, Vector2.zero);
            var banja = container.GetComponentInChildren<PopinBanja>();
            Assert.Equal(new[] { "MoveIn" }, banja.BanjaAnimator.Triggers);

            // Once the intro ends, the banner rests at its resting spot plus the leaving offset,
            // the character is destroyed and the button is back at scale one. The first product's
            // type must belong to one of the round's bins.
            Assert.True(EngineHost.RunUntil(() => !intro.IsIntro, 5f));
            Assert.Equal(resting + intro.BannerLeavingOffset, intro.Banner.anchoredPosition);
            Assert.True(EngineHost.RunUntil(() => banja == null, 5f));
            Assert.Equal(Vector3.one, intro.PlayButton.localScale);
            var product = NextProduct();
            Assert.Contains(product.Type, RoundBins().Select(b => b.Type));
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void ProductDraggedToItsBinIsEatenCountedSavedAndShown()
        {
            // The first product appears at the basket. Holding it over its own bin's mouth for 0.6
            // s moves the pupil, opens the mouth and lifts the product as a dynamic body.
            var feeding = StartRound();
            var product = NextProduct();
            var bins = RoundBins();
            Assert.Equal(3, bins.Length);
            Assert.Subset(new HashSet<ProductType>(Scenes.FreeTypes), new HashSet<ProductType>(bins.Select(b => b.Type)));
            Assert.Equal(feeding.Basket.transform.position, product.transform.position);
            var bin = bins.Single(b => b.Type == product.Type);
            var pupil = bin.GetComponentInChildren<TrashBinPupil>();
            var lookingAtTheBasket = pupil.transform.localPosition;
            var triggers = bin.GetComponent<Animator>().Triggers;
            Assert.DoesNotContain("OpenMouth", triggers);

            PointerHost.Down(product.gameObject, Camera.main.WorldToScreenPoint(product.transform.position));
            PointerHost.Drag(product.gameObject, Camera.main.WorldToScreenPoint((Vector2)bin.Mouth.position - product.Offset));
            EngineHost.Run(0.6f);
            Assert.NotEqual(lookingAtTheBasket, pupil.transform.localPosition);
            Assert.Equal("OpenMouth", triggers.Last());
            Assert.True(feeding.Basket.transform.position.y > product.transform.position.y + 1f);
            Assert.Equal(RigidbodyType2D.Dynamic, product.GetComponent<Rigidbody2D>().bodyType);
            // On release the bin chews, counts and saves one, and the floating number shows "1".
            PointerHost.Up(product.gameObject, Vector2.zero);
            Assert.Equal("Chew", triggers.Last());
            Assert.Equal(1, bin.NumberOfTrashCollected);
            Assert.Equal(1, PlayerPrefs.GetInt("RewardProgress." + product.Type + ".NumberOfTrash"));
            var number = UnityEngine.Object.FindObjectOfType<FloatingNumber>();
            Assert.True(EngineHost.RunUntil(() => number.Text.gameObject.activeSelf, 1f));
            Assert.Equal("1", number.Text.text);

            Assert.True(EngineHost.RunUntil(() => product == null, 2f));
            // The next product must be of a different type from the one just eaten.
            Assert.NotEqual(product.Type, NextProduct().Type);
        }

        [Fact]
        public void ProductDroppedAtAnotherBinIsSpatBackAndCanBeDraggedAgain()
        {
            StartRound();
            var product = NextProduct();
            var wrong = RoundBins().First(b => b.Type != product.Type);
            // A drop at a wrong bin takes dragging away and triggers Spit.
            DropAt(product, wrong);
            Assert.False(product.CanDrag);
            Assert.Equal("Spit", wrong.GetComponent<Animator>().Triggers.Last());

            var mouth = wrong.Mouth.position;
            // Waiting the bin's SpitDelay plus the spit's Duration plus 0.1 s brings the product
            // back at full scale, above the mouth and draggable, with nothing counted or saved.
            EngineHost.Run(wrong.SpitDelay + product.Spitting.Duration + 0.1f);
            Assert.True(product.CanDrag);
            Assert.Equal(Vector3.one, product.transform.localScale);
            Assert.True(product.transform.position.y > mouth.y + 1f);
            Assert.Equal(0, wrong.NumberOfTrashCollected);
            Assert.Equal(0, PlayerPrefs.GetInt("RewardProgress." + wrong.Type + ".NumberOfTrash"));

            var right = RoundBins().Single(b => b.Type == product.Type);
            DropAt(product, right);
            Assert.Equal(1, right.NumberOfTrashCollected);

            // A drag onto a blocker that covers the world origin stops there instead of hanging.
            var next = NextProduct();
            var blocker = Scenes.Object<BoxCollider2D>("Blocker");
            blocker.size = new Vector2(4f, 4f);
            next.BlockingColliders = new Collider2D[] { blocker };
            // Program.Drag runs on a worker task with a 10 s wait, so a drag that never finishes
            // fails the assert instead of stalling the run.
            Assert.True(System.Threading.Tasks.Task.Run(() => Program.Drag(next, Vector2.one)).Wait(10000));
        }

        [Fact]
        public void TappingAnIdleBinPlaysItsPersonalAnimation()
        {
            StartRound();
            NextProduct();
            var bin = RoundBins()[0];
            // Pressing the leftmost bin while a product waits must trigger Personal.
            PointerHost.Down(bin.gameObject, Vector2.zero);
            Assert.Equal("Personal", bin.GetComponent<Animator>().Triggers.Last());
        }

        /// <summary>
        /// Saved counts of 0, 9 and 49 become 1, 10 and 50 after one drop, which must choose
        /// normal, special and extra special in turn.
        /// </summary>
        [Theory]
        [InlineData(0, FloatingNumber.Specialness.Normal)]
        [InlineData(9, FloatingNumber.Specialness.Special)]
        [InlineData(49, FloatingNumber.Specialness.ExtraSpecial)]
        public void TheSavedCountGoesOnAndTheNumberIsSpecialAtTensAndExtraSpecialAtFifty(int saved, FloatingNumber.Specialness expected)
        {
            SaveCount(saved);
            StartRound();
            var product = NextProduct();
            var bin = RoundBins().Single(b => b.Type == product.Type);
            Assert.Equal(saved, bin.NumberOfTrashCollected);
            DropAt(product, bin);
            var number = UnityEngine.Object.FindObjectOfType<FloatingNumber>();
            var shown = new List<FloatingNumber.Specialness>();
            number.OnNormalShow.AddListener(() => shown.Add(FloatingNumber.Specialness.Normal));
            number.OnSpecialShow.AddListener(() => shown.Add(FloatingNumber.Specialness.Special));
            number.OnExtraSpecialShow.AddListener(() => shown.Add(FloatingNumber.Specialness.ExtraSpecial));
            // ShowDelay plus 0.05 s must bring exactly one show event.
            EngineHost.Run(number.ShowDelay + 0.05f);
            Assert.Equal(new[] { expected }, shown);
            Assert.Equal((saved + 1).ToString(), number.Text.text);
        }

        /// <summary>
        /// Three products in a row, each dropped into its own bin, must cover the three bin types
        /// once each. Sorting both lists compares them regardless of order.
        /// </summary>
        [Fact]
        public void EachTypeOfTheRoundComesOnceBeforeAnyRepeats()
        {
            StartRound();
            var types = new List<ProductType>();
            for (int i = 0; i < 3; i++)
            {
                var product = NextProduct();
                types.Add(product.Type);
                DropAt(product, RoundBins().Single(b => b.Type == product.Type));
            }
            Assert.Equal(RoundBins().Select(b => b.Type).OrderBy(t => t), types.OrderBy(t => t));
        }

        [Theory]
        [InlineData(GameVersion.Free, true)]
        [InlineData(GameVersion.Freemium, true)]
        [InlineData(GameVersion.Full, false)]
        public void TheVersionPicksTheCombinationsAndTypes(GameVersion version, bool free)
        {
            // The version is set from the load hook, so it is in place before the round picks its
            // bins.
            StartRound(() => VersionConfig.Instance.Version = version);
            NextProduct();
            Assert.Equal(free, VersionConfig.IsFree);
            Assert.Equal(free ? Scenes.FreeTypes : ProductConfig.AllTypes, VersionConfig.Types);
            // The single combination whose name starts with "* " must match the free flag and give
            // the bins' types in left-to-right order.
            var combination = UnityEngine.Object.FindObjectsOfType<TrashBinCombination>().Single(c => c.name.StartsWith("* "));
            Assert.Equal(free, combination.FreeVersion);
            Assert.Equal(combination.GetTypes(), RoundBins().Select(b => b.Type));
        }

        [Fact]
        public void ProductConfigsFilterByTypeAndUse()
        {
            StartRound();
            var configs = ProductConfig.Instance;
            // The identifiers must come out in the order the assertions list, filtered by type
            // list and by the used flag. With no arguments, GetConfigs returns every config.
            Assert.Equal(new[] { "jar", "bottle" }, configs.GetConfigs(new[] { ProductType.Glass }, used: true).Select(c => c.Identifier));
            Assert.Equal(new[] { "jar_new", "bottle_new", "can_new" },
                configs.GetConfigs(new[] { ProductType.Glass, ProductType.Metal }, used: false).Select(c => c.Identifier));
            Assert.Equal(configs.Configs.Length, configs.GetConfigs().Count());
        }
    }
}
