/*
 * Builds the garbage screen of the main scene under one "World" root and wires it into the
 * FeedingManager. BuildConfigs runs first: it fills the version, product and bin configs and
 * registers two bin prefabs per product type as named resources. The feeding manager then receives
 * the five bin combinations, the basket, the product container and floor, the crane parts, and the
 * product and floating-number prefabs. A separate canvas holds the reward panel and the badge
 * book. The prefab builders describe their objects through EngineHost.CreatePrefab callbacks.
 * scene.Camera and scene.Intro must be set before BuildGarbageScreen runs, and scene.Feeding and
 * scene.BadgeBook are filled here for later builders.
 */
using System.Collections.Generic;
using System.Linq;
using Elnetec;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Elnetec.Example
{
    /// <summary>
    /// The garbage screen of the main scene: the configs, the bin combinations, the basket with its used products, the
    /// floating numbers, the reward panel and the badge book, and the feeding manager that joins them.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Used products (sprite names) per type; a new product "X_new" pairs with the used one starting with "X".
        /// </summary>
        public static readonly Dictionary<ProductType, string[]> UsedProducts = new Dictionary<ProductType, string[]>
        {
            { ProductType.Battery, new[] { "battery", "button_cell" } },
            { ProductType.Cardboard, new[] { "box", "tube" } },
            { ProductType.Combustible, new[] { "chips_bag", "candy_wrapper" } },
            { ProductType.Compost, new[] { "apple", "banana_peel" } },
            { ProductType.Glass, new[] { "jar", "bottle" } },
            { ProductType.GlassColored, new[] { "wine_bottle", "perfume" } },
            { ProductType.Metal, new[] { "can", "lid" } },
            { ProductType.Paper, new[] { "newspaper", "envelope" } },
            { ProductType.Plastic, new[] { "plastic_bottle", "yogurt_cup" } }
        };

        /// <summary>
        /// These are the new product identifiers per type: one each, except Glass, which has two.
        /// BuildConfigs looks up this dictionary and UsedProducts with every type in
        /// ProductConfig.AllTypes. Each of those types therefore needs a key in both, or the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ProductType, string[]> NewProducts = new Dictionary<ProductType, string[]>
        {
            { ProductType.Battery, new[] { "battery_new" } },
            { ProductType.Cardboard, new[] { "box_new" } },
            { ProductType.Combustible, new[] { "toy_new" } },
            { ProductType.Compost, new[] { "soil_new" } },
            { ProductType.Glass, new[] { "jar_new", "bottle_new" } },
            { ProductType.GlassColored, new[] { "wine_bottle_new" } },
            { ProductType.Metal, new[] { "can_new" } },
            { ProductType.Paper, new[] { "newspaper_new" } },
            { ProductType.Plastic, new[] { "plastic_bottle_new" } }
        };

        /// <summary>
        /// These are passed to VersionConfig as the types of the free version. They match the types
        /// of the one combination marked free.
        /// </summary>
        public static readonly ProductType[] FreeTypes = { ProductType.Glass, ProductType.Paper, ProductType.Plastic };

        /// <summary>
        /// Left, center (None: skipped) and right types, and whether the combination is for the free version.
        /// </summary>
        private static readonly (ProductType Left, ProductType? Center, ProductType Right, bool Free)[] combinationTypes =
        {
            (ProductType.Glass, ProductType.Paper, ProductType.Plastic, true),
            (ProductType.Glass, ProductType.Paper, ProductType.Plastic, false),
            (ProductType.Metal, ProductType.Cardboard, ProductType.Compost, false),
            (ProductType.Battery, null, ProductType.Combustible, false),
            (ProductType.GlassColored, ProductType.Metal, ProductType.Paper, false)
        };

        private static readonly Vector3 basketPosition = new Vector3(6.5f, 2f, 0f);
        /// <summary>
        /// These are the x positions of the left, center and right bins: 4.5 apart and centered on
        /// 0. Every combination puts its three containers on the row y = binY.
        /// </summary>
        private static readonly float[] binX = { -4.5f, 0f, 4.5f };
        private const float binY = -3f;

        static partial void BuildGarbageScreen(MainScene scene)
        {
            // The drags find their camera under their root, so the camera and the screens share one.
            var world = Object("World");
            scene.World = world.transform;
            // worldPositionStays is true, so the camera keeps its world position when it moves
            // under World.
            scene.Camera.transform.SetParent(world.transform, true);

            BuildConfigs(scene);

            var feeding = Object<FeedingManager>("FeedingManager", world.transform);
            scene.Feeding = feeding;
            scene.Intro.OnIntroFinished.AddListener(feeding.IntroFinished);

            var combinations = Object("TrashBinCombinations", world.transform);
            // There is one combination per table row, five in all, and only the first has
            // FreeVersion set.
            foreach (var types in combinationTypes)
            {
                var combination = Object<TrashBinCombination>("TrashBinCombination", combinations.transform);
                combination.FreeVersion = types.Free;
                combination.Left = types.Left;
                // A missing center sets SkipCenter and fills Center with Glass, because the field
                // cannot hold null. The Battery/Combustible row therefore gets SkipCenter true and
                // Center Glass, and it still gets a Center container.
                combination.SkipCenter = !types.Center.HasValue;
                combination.Center = types.Center ?? ProductType.Glass;
                combination.Right = types.Right;
                combination.LeftContainer = Object("Left", combination.transform);
                combination.CenterContainer = Object("Center", combination.transform);
                combination.RightContainer = Object("Right", combination.transform);
                combination.LeftContainer.transform.position = new Vector3(binX[0], binY, 0f);
                combination.CenterContainer.transform.position = new Vector3(binX[1], binY, 0f);
                combination.RightContainer.transform.position = new Vector3(binX[2], binY, 0f);
                combination.SetName();
            }

            var basket = Object("Basket", world.transform);
            basket.AddComponent<SpriteRenderer>().sprite = new Sprite("basket");
            basket.transform.position = basketPosition;

            var usedProducts = Object("UsedProductContainer", world.transform);
            var blockers = Object("UsedProductColliders", world.transform);
            // The floor's box spans x -20 to 20 and y -7.5 to -5.5, below the bins' row at y -3.
            var floor = Object<BoxCollider2D>("Floor", blockers.transform);
            floor.transform.position = new Vector3(0f, -6.5f, 0f);
            floor.size = new Vector2(40f, 2f);

            // The crane, its control and the picnic spot belong to the roof and picnic parts, which complete them; the
            // round needs them from its start.
            var crane = Object("Crane", world.transform);
            // The body is kinematic, so it moves only when code sets it and is not pushed by other
            // bodies.
            crane.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            feeding.Crane = crane.AddComponent<CraneDrag>();
            feeding.Crane.MainCamera = scene.Camera;
            feeding.OffscreenAnchor = Object("CraneOffscreenAnchor", world.transform).transform;
            feeding.OffscreenAnchor.position = new Vector3(0f, 9f, 0f);
            feeding.CraneControlBanja = Object("CraneControlBanja", world.transform);
            feeding.UsedProductPicnicPosition = Object("UsedProductPicnicPosition", world.transform).transform;
            feeding.UsedProductPicnicPosition.position = new Vector3(20f, -1f, 0f);

            feeding.TrashBinCombinations = combinations;
            feeding.Basket = basket;
            feeding.BasketOffscreenYOffset = 8f;
            feeding.BasketPicnicOffscreenYOffset = 8f;
            feeding.UsedProductContainer = usedProducts.transform;
            feeding.UsedProductColliders = blockers;
            // Each prefab is built once, here, and kept on the feeding manager.
            feeding.UsedProductPrefab = UsedProductPrefab();
            feeding.FloatingNumberPrefab = FloatingNumberPrefab();
            feeding.MaxDistanceFromMouth = 1.5f;
            feeding.RewardDelay = 1f;

            var canvas = new GameObject("GarbageCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            scene.GarbageCanvas = canvas.GetComponent<RectTransform>();
            feeding.RewardPanel = RewardPanel(scene.GarbageCanvas);
            // The chained assignment gives the same BadgeBook to the feeding manager and to
            // scene.BadgeBook, which BuildLimitedVersion later reads.
            feeding.BadgeBook = scene.BadgeBook = BadgeBook(scene.GarbageCanvas);
        }

        /// <summary>
        /// All configs share one "Configs" object. The version is Freemium, with FreeTypes as its
        /// free types.
        /// </summary>
        private static void BuildConfigs(MainScene scene)
        {
            var configs = Object("Configs");
            scene.VersionConfig = configs.AddComponent<VersionConfig>();
            scene.VersionConfig.Version = GameVersion.Freemium;
            scene.VersionConfig.FreeVersionTypes = FreeTypes;

            configs.AddComponent<RewardProgress>();

            scene.ProductConfig = configs.AddComponent<ProductConfig>();
            // For each type, the used entries come first, then the new ones with a badge prefab.
            // Glass, for example, yields jar, bottle, jar_new and bottle_new, each with a sprite
            // of the same name as its identifier.
            scene.ProductConfig.Configs = ProductConfig.AllTypes.SelectMany(type =>
                UsedProducts[type].Select(name => new ProductConfig.Config { Identifier = name, Sprite = new Sprite(name), Type = type, Used = true })
                    .Concat(NewProducts[type].Select(name => new ProductConfig.Config
                    {
                        Identifier = name, Sprite = new Sprite(name), Type = type, Used = false,
                        BadgeBookPrefab = EngineHost.CreatePrefab(name + "_badge", root => root.AddComponent<SpriteRenderer>().sprite = new Sprite(name))
                    }))).ToArray();

            var trashBins = configs.AddComponent<TrashBinConfig>();
            // This creates three small, two medium and two big flower prefabs, named like
            // "flower_small_0".
            trashBins.SmallFlowerPrefabs = FlowerPrefabs("flower_small", 3);
            trashBins.MediumFlowerPrefabs = FlowerPrefabs("flower_medium", 2);
            trashBins.BigFlowerPrefabs = FlowerPrefabs("flower_big", 2);
            trashBins.FlowerScaleUp = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.5f);
            // One meter prefab is shared by every bin prefab.
            var meter = BadgeBookMeterPrefab();
            // Prefab names are "TrashBin" plus the type name, such as "TrashBinGlass".
            trashBins.Prefabs = ProductConfig.AllTypes.Select(type => new TrashBinConfig.TrashBinPrefab { Type = type, PrefabName = "TrashBin" + type }).ToArray();
            foreach (var entry in trashBins.Prefabs)
            {
                // Each type gets two resources built the same way. One uses the plain name and the
                // other has BadgebookPrefabPostfix appended, so the two differ only in name.
                EngineHost.RegisterResource(entry.PrefabName, TrashBinPrefab(entry.PrefabName, entry.Type, meter));
                EngineHost.RegisterResource(entry.PrefabName + trashBins.BadgebookPrefabPostfix,
                    TrashBinPrefab(entry.PrefabName + trashBins.BadgebookPrefabPostfix, entry.Type, meter));
            }
        }

        /// <summary>
        /// Returns count prefabs named name_0 to name_(count-1), each with a sprite of the same
        /// name. For example, ("flower_medium", 2) gives flower_medium_0 and flower_medium_1.
        /// </summary>
        private static GameObject[] FlowerPrefabs(string name, int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => EngineHost.CreatePrefab(name + "_" + i, root => root.AddComponent<SpriteRenderer>().sprite = new Sprite(name + "_" + i)))
                .ToArray();
        }

        private static GameObject BadgeBookMeterPrefab()
        {
            // The meter has a bar child and a top child, and a one-second ToFull curve.
            return EngineHost.CreatePrefab("BadgeBookMeter", root =>
            {
                var meter = root.AddComponent<BadgeBookMeter>();
                meter.BarSprite = Object<SpriteRenderer>("Bar", root.transform);
                meter.BarSprite.sprite = new Sprite("meter_bar");
                meter.BarTop = Object<SpriteRenderer>("Top", root.transform).transform;
                meter.BarTop.GetComponent<SpriteRenderer>().sprite = new Sprite("meter_top");
                meter.ToFull = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 1f);
            });
        }

        /// <summary>
        /// A bin: body and blinking eyes animated by sprite frames, pupils, a mouth, a collider, a shadow, a stand
        /// that stays put, the badge book platform, and flower spots (three small, two medium, one big).
        /// </summary>
        private static GameObject TrashBinPrefab(string name, ProductType type, GameObject meter)
        {
            // Sprite names start with the lowercased type, so GlassColored gives
            // "glasscolored_body".
            var prefix = type.ToString().ToLowerInvariant();
            return EngineHost.CreatePrefab(name, root =>
            {
                // The SortingGroup makes the renderers of the bin's children sort together as one
                // unit against other objects.
                root.AddComponent<SortingGroup>();
                root.AddComponent<Animator>();
                var collider = root.AddComponent<BoxCollider2D>();
                collider.size = new Vector2(2.5f, 3f);
                collider.offset = new Vector2(0f, 0.5f);
                var bin = root.AddComponent<TrashBin>();
                bin.Type = type;

                var body = Object<SpriteRenderer>("Body", root.transform);
                body.sprite = new Sprite(prefix + "_body");
                var bodyAnimation = body.gameObject.AddComponent<TrashBinSpriteAnimation>();
                bodyAnimation.Prefix = prefix;
                bodyAnimation.Part = "body";
                // The body gets seven animations: OpenMouth has 4 frames, and every other
                // animation has 12.
                foreach (var animation in new[] { TrashBinAnimation.Chew, TrashBinAnimation.Collect, TrashBinAnimation.Happy, TrashBinAnimation.OpenMouth,
                             TrashBinAnimation.Personal, TrashBinAnimation.Shake, TrashBinAnimation.Spit })
                    bodyAnimation.SpritesPerAnimations.Add(Frames(prefix + "_body", animation, animation == TrashBinAnimation.OpenMouth ? 4 : 12));
                var eyes = Object<SpriteRenderer>("Eyes", root.transform);
                eyes.transform.localPosition = new Vector3(0f, 0.6f, 0f);
                eyes.sprite = new Sprite(prefix + "_eyes");
                var eyesAnimation = eyes.gameObject.AddComponent<TrashBinSpriteAnimation>();
                eyesAnimation.Prefix = prefix;
                eyesAnimation.Part = "eyes";
                // The eyes have only a Happy animation, and they are the only entry in
                // BlinkSpriteAnimations.
                eyesAnimation.SpritesPerAnimations.Add(Frames(prefix + "_eyes", TrashBinAnimation.Happy, 12));
                bin.BlinkSpriteAnimations = new[] { eyesAnimation };
                // side takes the values -1 and 1, which place the left and right pupils at x -0.4
                // and 0.4 under the eyes.
                for (int side = -1; side <= 1; side += 2)
                {
                    var pupil = Object<TrashBinPupil>(side < 0 ? "PupilLeft" : "PupilRight", eyes.transform);
                    pupil.transform.localPosition = new Vector3(0.4f * side, 0f, 0f);
                    pupil.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("pupil");
                }
                bin.Mouth = Object("Mouth", root.transform).transform;
                // The mouth point is 1.2 above the bin's origin, and Program aims its drop at this
                // point.
                bin.Mouth.localPosition = new Vector3(0f, 1.2f, 0f);

                var shadow = Object<SpriteRenderer>("Shadow", root.transform);
                shadow.sprite = new Sprite("bin_shadow");
                shadow.gameObject.tag = "Shadow";
                shadow.transform.localPosition = new Vector3(0f, -1.1f, 0f);
                var stand = Object<SpriteRenderer>("Stand", root.transform);
                stand.sprite = new Sprite("bin_stand");
                stand.transform.localPosition = new Vector3(0f, -1.2f, 0f);
                // Only the stand is listed as stationary; the shadow is not.
                bin.StationaryParts = new[] { stand.gameObject };
                bin.Platform = Object<SpriteRenderer>("Platform", root.transform).gameObject;
                bin.Platform.GetComponent<SpriteRenderer>().sprite = new Sprite("badgebook_platform");
                bin.BadgeBookMeterPrefab = meter;
                bin.BadgeBookMeterPosition = new Vector3(1.8f, -1f, 0f);

                var spots = new[] { FlowerSpot.Type.Small, FlowerSpot.Type.Small, FlowerSpot.Type.Small, FlowerSpot.Type.Medium, FlowerSpot.Type.Medium, FlowerSpot.Type.Big };
                for (int i = 0; i < spots.Length; i++)
                {
                    var spot = Object<FlowerSpot>("FlowerSpot" + spots[i] + i, root.transform);
                    spot.FlowerType = spots[i];
                    // x = -1.6 + 0.6 i places the six spots at -1.6, -1.0, -0.4, 0.2, 0.8 and 1.4,
                    // all 1.3 below the origin. Their names run from FlowerSpotSmall0 to
                    // FlowerSpotBig5.
                    spot.transform.localPosition = new Vector3(-1.6f + 0.6f * i, -1.3f, 0f);
                }
            });
        }

        /// <summary>
        /// Frames("glass_body", Chew, 12) gives the sprites glass_body_chew_0 to
        /// glass_body_chew_11.
        /// </summary>
        private static TrashBinSpriteAnimation.SpritesPerAnimation Frames(string name, TrashBinAnimation animation, int count)
        {
            return new TrashBinSpriteAnimation.SpritesPerAnimation
            {
                Animation = animation,
                Sprites = Enumerable.Range(0, count).Select(i => new Sprite(name + "_" + animation.ToString().ToLowerInvariant() + "_" + i)).ToArray()
            };
        }

        private static GameObject UsedProductPrefab()
        {
            return EngineHost.CreatePrefab("UsedProduct", root =>
            {
                // A linear drag of 4 slows the product's body down.
                root.AddComponent<Rigidbody2D>().drag = 4f;
                var product = root.AddComponent<UsedProduct>();
                product.Eating = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f);
                product.Spitting = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f);
                // The Sprite child gets a renderer with no sprite set.
                Object<SpriteRenderer>("Sprite", root.transform);
            });
        }

        private static GameObject FloatingNumberPrefab()
        {
            // The number rises 1.5 units over one second and scales over 0.3 seconds.
            return EngineHost.CreatePrefab("FloatingNumber", root =>
            {
                var number = root.AddComponent<FloatingNumber>();
                number.Text = Object<TextMesh>("Text", root.transform);
                number.Circle = Object<SpriteRenderer>("Circle", root.transform);
                number.Circle.sprite = new Sprite("floating_number_circle");
                number.MoveUpYOffset = 1.5f;
                number.MoveUp = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 1f);
                number.Scale = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.3f);
            });
        }

        private static RewardPanel RewardPanel(RectTransform canvas)
        {
            var panel = UI<RewardPanel>("RewardPanel", canvas);
            var rect = panel.GetComponent<RectTransform>();
            // The panel starts at y -1200 and its OnscreenOffset is +1200, which together give y
            // 0. Both the panel and its overlay start inactive.
            rect.anchoredPosition = new Vector2(0f, -1200f);
            panel.OnscreenOffset = new Vector2(0f, 1200f);
            panel.MoveIn = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f);
            panel.MoveOut = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f);
            var overlay = UI<Image>("Overlay", canvas);
            overlay.color = new Color(0f, 0f, 0f, 0.5f);
            overlay.gameObject.SetActive(false);
            // Sibling index 0 makes the overlay the canvas's first child, so Unity UI draws it
            // behind the panel and everything else on the canvas.
            overlay.transform.SetSiblingIndex(0);
            panel.Overlay = overlay.gameObject;
            panel.TrashBinContainer = Object("TrashBinContainer", panel.transform);
            panel.gameObject.SetActive(false);
            return panel;
        }

        private static BadgeBook BadgeBook(RectTransform canvas)
        {
            // The overlay is created before the book, so it is drawn behind the book. Unlike the
            // reward panel's overlay, it starts active.
            var overlay = UI<Image>("BadgeBookOverlay", canvas);
            overlay.color = new Color(0f, 0f, 0f, 0.6f);
            var book = UI<BadgeBook>("BadgeBook", canvas);
            // The start x of -1600 plus the OnscreenOffset of 1400 gives -200.
            book.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1600f, 0f);
            book.OnscreenOffset = new Vector2(1400f, 0f);
            book.OpeningSmoothDampTime = 0.15f;
            book.BadgeBookOverlay = overlay;
            book.BadgeBookScrollRect = UI<ScrollRect>("ScrollView", book.transform);
            book.BadgeBookTrashBinCellContainer = UI<RectTransform>("TrashBinCells", book.BadgeBookScrollRect.transform);
            book.ProductCellContainerParent = UI<RectTransform>("ProductCells", book.BadgeBookScrollRect.transform);
            book.BadgeBookTrashBinCellPrefab = CellPrefab("BadgeBookTrashBinCell", "TrashBinParent");
            // The product cell container prefab has no child; the other two cell prefabs each get
            // one named child.
            book.ProductCellContainerPrefab = CellPrefab("ProductCellContainer", null);
            book.ProductCellPrefab = CellPrefab("ProductCell", "ProductParent");
            var tab = UI<Button>("BadgeBookTab", book.transform);
            tab.gameObject.AddComponent<Image>().sprite = new Sprite("badgebook_tab");
            tab.onClick.AddListener(book.OnTabPressed);
            return book;
        }

        private static GameObject CellPrefab(string name, string child)
        {
            return EngineHost.CreatePrefab(name, root =>
            {
                root.AddComponent<RectTransform>();
                // A null child name gives a prefab with only a RectTransform.
                if (child != null)
                    UI<RectTransform>(child, root.transform);
            });
        }
    }

    public partial class MainScene
    {
        /// <summary>
        /// These are the shared fields that the builders fill and read. BuildLimitedVersion reads
        /// Feeding and BadgeBook, which BuildGarbageScreen sets.
        /// </summary>
        public Transform World;
        public IntroManager Intro;
        public FeedingManager Feeding;
        public VersionConfig VersionConfig;
        public ProductConfig ProductConfig;
        public RectTransform GarbageCanvas;
        public BadgeBook BadgeBook;
    }
}
