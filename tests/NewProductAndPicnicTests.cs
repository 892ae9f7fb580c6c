/*
 * These tests follow a product from the machine's eject control through the new-product reveal and
 * the picnic screen to the next round's used product. They also cover how a used product is paired
 * with each new one, where battery and combustible products land, and how the picnic props reset.
 * The eject tests start from CraneAndMachineTests.ReachTheMachine and then press the eject
 * trigger. The other tests start a game directly and call NewProductManager and PicnicManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    public class NewProductAndPicnicTests : Host
    {
        /// <summary>
        /// The eject control is taken to be the first PointerEventTrigger under the machine's
        /// instruments. The property is internal so that other test classes can press it too.
        /// </summary>
        internal static GameObject Eject
        {
            get { return MachineManager.Instance.Instruments.GetComponentInChildren<PointerEventTrigger>().gameObject; }
        }

        private static NewProductManager NewProduct
        {
            get { return Object.FindObjectOfType<NewProductManager>(); }
        }

        private static ProductConfig.Config Config(string name, ProductType type, bool used)
        {
            // Each sprite is named after its identifier, so selections and results can be compared
            // by name.
            return new ProductConfig.Config { Identifier = name, Sprite = new Sprite(name), Type = type, Used = used };
        }

        [Fact]
        public void EjectLeadsThroughThePicnicToTheNextRoundWithThePairedUsedProduct()
        {
            CraneAndMachineTests.ReachTheMachine(ProductType.Glass);
            var feeding = CraneAndMachineTests.Feeding;
            var picnic = Object.FindObjectOfType<PicnicManager>();
            bool arrivedInBook = false, scrolledBack = false;
            feeding.OnFinishedScrollingToGarbage.AddListener(() => scrolledBack = true);
            NewProduct.OnProductArrivedToBadgeBook.AddListener(() => arrivedInBook = true);
            Quaternion cup = Quaternion.identity;
            float jug = 0f, drained = -1f;
            GameObject buns = null;
            // The props are read when scrolling back to the garbage begins, which is the last
            // point at which they still show how the picnic ended.
            feeding.OnStartedScrollingToGarbage.AddListener(() =>
            {
                cup = Object.FindObjectOfType<PicnicCup>().Cup.localRotation;
                jug = Object.FindObjectOfType<PicnicJug>().ContentSprite.size.y;
                drained = Object.FindObjectOfType<PicnicJug>().TargetHeight;
                buns = Object.FindObjectOfType<PicnicBuns>().States.Single(s => s.activeSelf);
            });

            // One press drops a banja into the machine and reveals a product whose sprite ends in
            // _new. That product is marked achieved at once, before the camera reaches the picnic.
            PointerHost.Press(Eject, Vector2.zero);
            Assert.NotNull(feeding.MachineBanjaContainer.GetComponentInChildren<PopinBanja>());
            var newSprite = NewProduct.NewProductContainer.GetComponentInChildren<SpriteRenderer>().sprite.name;
            Assert.EndsWith("_new", newSprite);
            Assert.True(RewardProgress.Instance.IsProductIdentifierAchieved(newSprite));
            Assert.True(EngineHost.RunUntil(() => CraneAndMachineTests.CameraIsAt(CameraPosition.Screen.Picnic), 10f));
            Assert.True(arrivedInBook);
            Assert.True(picnic.PicnicContainer.activeSelf);
            // For glass the radio stays hidden; only battery and combustible products set it up.
            Assert.False(picnic.PicnicRadio.gameObject.activeSelf);

            UsedProduct product = null;
            // Waits up to 20 s for a draggable used product, after the scroll back to the garbage
            // has finished.
            Assert.True(EngineHost.RunUntil(() => (product = Object.FindObjectOfType<UsedProduct>()) != null && product.CanDrag && scrolledBack, 20f));
            Assert.True(CraneAndMachineTests.CameraIsAt(CameraPosition.Screen.Garbage));
            // The used product's name must begin with the new one minus the four characters of
            // "_new"; for example, jar_new requires a name starting with jar.
            Assert.StartsWith(newSprite.Substring(0, newSprite.Length - 4), product.GetComponentInChildren<SpriteRenderer>().sprite.name);
            Assert.Equal(ProductType.Glass, product.Type);
            Assert.Equal(feeding.Basket.transform.position, product.transform.position);
            // Leaving the picnic unloads the machine scene, hides the picnic and the factory, and
            // marks a round as completed.
            Assert.False(SceneManager.GetSceneByName("MachineGlass").isLoaded);
            Assert.False(picnic.PicnicContainer.activeSelf);
            Assert.False(CraneAndMachineTests.Factory.IsVisible);
            Assert.True(RateManager.OneRoundCompleted);
            // A rotation of -90 degrees reads back from eulerAngles as 270, so 360 is subtracted
            // before comparing to one decimal place.
            Assert.Equal(-90f, cup.eulerAngles.z - 360f, 1);
            Assert.Equal(drained, jug, 2);
            Assert.Equal("Buns2", buns.name);
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void ASecondEjectIsIgnored()
        {
            CraneAndMachineTests.ReachTheMachine(ProductType.Paper);
            var ejected = new List<ProductType>();
            CraneAndMachineTests.Feeding.OnMachineEject.AddListener(ejected.Add);
            // The second press, a frame after the first, must add neither an eject event nor a
            // second banja.
            PointerHost.Press(Eject, Vector2.zero);
            EngineHost.Step();
            PointerHost.Press(Eject, Vector2.zero);
            EngineHost.Step();

            Assert.Equal(new[] { ProductType.Paper }, ejected);
            Assert.Single(CraneAndMachineTests.Feeding.MachineBanjaContainer.GetComponentsInChildren<PopinBanja>());
        }

        [Fact]
        public void TheUsedProductPairsByNamePrefixOrFallsBackAndCombustibleTakesAnAllowedOne()
        {
            StartGame();
            ProductConfig.Instance.Configs = new[]
            {
                Config("bottle", ProductType.Glass, true), Config("jar_lid", ProductType.Glass, true), Config("jar", ProductType.Glass, true),
                Config("jar_new", ProductType.Glass, false),
                Config("paper_bag", ProductType.Paper, true), Config("book", ProductType.Paper, false),
                Config("chips_bag", ProductType.Combustible, true), Config("wrapper", ProductType.Combustible, true),
                Config("chips_new", ProductType.Combustible, false)
            };
            var newProduct = NewProduct;
            var selected = new List<string>();
            newProduct.OnUsedProductSelected.AddListener(c => selected.Add(c.Identifier));

            // Glass pairs jar_new with jar_lid, which is listed before jar even though both begin
            // with jar. Paper's book has no _new suffix and falls back to paper_bag. Combustible
            // first picks chips_bag by prefix and, once CombustibleUsedProducts is set, picks only
            // from it (wrapper).
            newProduct.CreateNewProduct(ProductType.Glass);
            newProduct.CreateNewProduct(ProductType.Paper);
            newProduct.CreateNewProduct(ProductType.Combustible);
            newProduct.CombustibleUsedProducts = new[] { "wrapper" };
            newProduct.CreateNewProduct(ProductType.Combustible);

            Assert.Equal(new[] { "jar_lid", "paper_bag", "chips_bag", "wrapper" }, selected);
            Assert.True(RewardProgress.Instance.IsProductIdentifierAchieved("book"));
        }

        [Fact]
        public void BatteryAndCombustibleLandOnTheirOwnSpotsAndTheCordExtendsForCombustible()
        {
            StartGame();
            // The Full version makes VersionConfig.Types cover all product types, as the
            // limited-version tests show.
            VersionConfig.Instance.Version = GameVersion.Full;
            var newProduct = NewProduct;
            var picnic = Object.FindObjectOfType<PicnicManager>();
            int batteryDown = 0, batteryUp = 0;
            var landed = new List<Vector3>();
            newProduct.OnBatteryScalingDown.AddListener(() => batteryDown++);
            newProduct.OnBatteryScalingUp.AddListener(() => batteryUp++);
            newProduct.OnStartedScalingDown.AddListener(() => landed.Add(newProduct.NewProductContainer.transform.position));

            // For a battery the radio appears without its cord. The product scales down once,
            // lands on the battery spot, ends at SpinAngleBattery and scales up once.
            picnic.SetupRadio(ProductType.Battery);
            Assert.True(picnic.PicnicRadio.gameObject.activeSelf);
            Assert.False(picnic.PicnicRadioCord.activeSelf);
            newProduct.CreateNewProduct(ProductType.Battery);
            Assert.True(EngineHost.RunUntil(() => batteryUp == 1, 15f));
            Assert.Equal(1, batteryDown);
            Assert.Equal(newProduct.PicnicPositionBattery.transform.position, landed[0]);
            // DeltaAngle compares angles across the 0/360 wrap, so a read-back of 330 matches a
            // target of -30.
            Assert.Equal(0f, Mathf.DeltaAngle(newProduct.SpinAngleBattery, newProduct.NewProductContainer.transform.localEulerAngles.z), 1);

            bool loaded = false;
            // The combustible machine scene must be loaded first, because it holds the extension
            // cord.
            MachineManager.Instance.LoadMachine(ProductType.Combustible, () => loaded = true);
            Assert.True(EngineHost.RunUntil(() => loaded, 5f));
            var cord = Object.FindObjectOfType<ExtensionCord>();
            bool extended = false;
            cord.OnFinishedExtending.AddListener(() => extended = cord.Cord.size.x == cord.CordMaxSize);
            picnic.SetupRadio(ProductType.Combustible);
            Assert.True(picnic.PicnicRadioCord.activeSelf);
            newProduct.CreateNewProduct(ProductType.Combustible);
            // The cord is moved under the new product and reaches CordMaxSize when it finishes
            // extending. The battery events do not fire a second time.
            Assert.Equal(newProduct.transform, cord.transform.parent);
            Assert.True(EngineHost.RunUntil(() => landed.Count == 2, 15f));
            Assert.Equal(newProduct.PicnicPositionCombustible.transform.position, landed[1]);
            Assert.True(extended);
            Assert.Equal(1, batteryUp);
        }

        [Fact]
        public void ThePicnicPropsAreResetWhenTheScreenAppearsAgain()
        {
            StartGame();
            var picnic = Object.FindObjectOfType<PicnicManager>();
            Assert.False(picnic.PicnicContainer.activeSelf);
            picnic.BeforeScreenAppears();
            var cup = Object.FindObjectOfType<PicnicCup>();
            var jug = Object.FindObjectOfType<PicnicJug>();
            var buns = Object.FindObjectOfType<PicnicBuns>();
            var shadow = cup.Shadow.localPosition;
            var full = jug.ContentSprite.size;
            // After WaitBeforePicnicStarts plus 2 s the jug has drained, the cup's shadow has
            // moved by ShadowRotatedOffset and the buns show their last state.
            EngineHost.Run(picnic.WaitBeforePicnicStarts + 2f);
            Assert.NotEqual(full, jug.ContentSprite.size);
            Assert.Equal(shadow + cup.ShadowRotatedOffset, cup.Shadow.localPosition);
            Assert.True(buns.States.Last().activeSelf);

            // Disappearing and then appearing again puts the cup, shadow, jug and buns back to
            // their first state.
            picnic.AfterScreenDisappeared();
            picnic.BeforeScreenAppears();
            Assert.Equal(Quaternion.identity, cup.Cup.localRotation);
            Assert.Equal(shadow, cup.Shadow.localPosition);
            Assert.Equal(full, jug.ContentSprite.size);
            Assert.Equal(new[] { true, false, false }, buns.States.Select(s => s.activeSelf));
        }
    }
}
