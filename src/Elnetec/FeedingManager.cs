/*
 * Runs the feeding rounds of the game scene. It picks a random trash bin combination that matches
 * the free or paid version, spawns its bins, and hands the player used products from a basket to
 * drag into the bins' mouths. A correct drop raises that type's count in RewardProgress, may grant
 * a flower reward, and spawns the next product. Once every type in the round's shuffled queue has
 * been served, the crane is released; dragging it onto a bin starts a chain of callbacks: lift,
 * roof, empty into the factory chute, machine screen. ExitMachineScene ends that stage, and
 * StartNewFeedingFromPicnic starts the next round. The shared flag liftingIsInProgress blocks new
 * products, dragging and a second lift from the moment a bin is picked until the camera reaches
 * the machine screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Utils = Elnetec.Utilities.Utils;

namespace Elnetec
{
    public class FeedingManager : CustomComponent
    {
        /// <summary>
        /// When true, the free version banner is shown after the camera scrolls back to the garbage
        /// screen from the picnic, and hidden when the product is first dragged out of the basket.
        /// </summary>
        [Header("Limited Version")]
        public bool ShowFreeVersionBannerAfterEveryRound;
        /// <summary>
        /// Used only for showing and hiding that banner.
        /// </summary>
        public LimitedVersionManager LimitedVersionManager;

        /// <summary>
        /// These events are raised at fixed points of the round flow below. OnCraneAttached and
        /// OnCraneLiftStarted are invoked without a null check, the others with one.
        /// </summary>
        [Header("Events")]
        public UnityEvent OnCraneAttached;

        public UnityEvent OnCraneLiftStarted;
        public UnityEvent OnCraneAppeared;
        public UnityEvent OnCraneControlMoveIn;
        public UnityEvent OnCraneControlMoveOut;
        public UnityEvent OnCraneStartsMovingToRoof;
        public UnityEvent OnCraneArrivesToRoof;
        public UnityEvent OnTrashBinIsEmptied;
        public UnityEvent OnUsedProductScalingUp;
        public UnityEvent OnPicnicTrashMovesToBasket;
        public UnityEvent OnFinishedScrollingToGarbage;
        public UnityEvent OnStartedScrollingToGarbage;

        /// <summary>
        /// OnMachineReady receives the emptied bin's type once the chute has finished flying.
        /// OnMachineEject receives that type, or the debug override, from ExitMachineScene.
        /// </summary>
        public UnityEventProductType OnMachineReady;
        public UnityEventProductType OnMachineEject;

        [Header("Reward")]
        public RewardPanel RewardPanel;

        /// <summary>
        /// Passed to RewardPanel.RewardCoroutine as the delay before the reward shows.
        /// </summary>
        public float RewardDelay = 1.0f;
        public BadgeBook BadgeBook;

        /// <summary>
        /// Handed to the rewarded bin's UpdateFlowers once the player has picked a spot.
        /// </summary>
        public GameObject FlowerGrowingParticleSystemPrefab;

        /// <summary>
        /// Parent object whose child TrashBinCombination components are collected in Start as the
        /// pool of combinations.
        /// </summary>
        [Header("TrashBins")]
        public GameObject TrashBinCombinations;

        public GameObject FloatingNumberPrefab;
        /// <summary>
        /// Bins of the current combination. The list is replaced as a whole for each new
        /// combination and is read every frame in Update, so it starts as an empty list rather than
        /// null.
        /// </summary>
        private List<TrashBin> trashBins = new List<TrashBin>();

        [Header("Basket")]
        public GameObject Basket;

        /// <summary>
        /// Added to the Y of the basket's onscreen position and of the picnic position
        /// respectively, giving the two places the basket hides.
        /// </summary>
        public float BasketOffscreenYOffset;
        public float BasketPicnicOffscreenYOffset;
        /// <summary>
        /// The slide in and slide out curves are applied to the basket and the product together, so
        /// the product stays inside the basket while it moves.
        /// </summary>
        public CurveAndDuration BasketSlideIn;
        public CurveAndDuration BasketSlideOut;
        public CurveAndDuration BasketPicnicSlideIn;

        public CurveAndDuration BasketAfterPicnicMove;

        [Header("Crane Control Banja")]
        public GameObject CraneControlBanja;

        public CurveAndDuration CraneControlBanjaMoveIn;
        public CurveAndDuration CraneControlBanjaMoveOut;
        /// <summary>
        /// Added to the banja's local X when it moves in and subtracted when it moves out. With -4,
        /// it slides 4 units left and then back to where it started.
        /// </summary>
        public float CraneControlBanjaOnscreenXOffset = -4.0f;

        public Animator CraneControlBanjaAnimator;

        [Header("Crane")]
        public Transform OffscreenAnchor;

        /// <summary>
        /// Its OnDragEnded is wired to OnCraneDragEnded in Start. AttachToWorldPoint pins its
        /// anchor, and Detach frees it for dragging.
        /// </summary>
        public CraneDrag Crane;
        public CurveAndDuration Lifting;
        /// <summary>
        /// The crane's anchor must end its drag closer than this to the nearest bin's collection
        /// point for that bin to be lifted.
        /// </summary>
        public float MaxDistanceForCollection = 3.0f;
        /// <summary>
        /// Delay between attaching the crane to the picked bin and the start of the lift.
        /// </summary>
        public float WaitBeforeLifting = 2.0f;
        /// <summary>
        /// Its body type is Kinematic while the arm animates toward the roof, Static while waiting
        /// there, and Dynamic again once the camera reaches the machine.
        /// </summary>
        public Rigidbody2D CraneTop;
        public Transform CraneTopTarget;
        /// <summary>
        /// A single duration shared by the rotation curve and the position curve of the arm's move
        /// to the roof.
        /// </summary>
        public float CraneMoveDuration;
        public AnimationCurve CraneMovePositionCurve;
        public AnimationCurve CraneMoveRotationCurve;

        /// <summary>
        /// Passed to the bin's StartWaitingAboveRoofMode as its timeout.
        /// </summary>
        public float WaitAboveRoofTimeout = 10.0f;
        /// <summary>
        /// Time given to the shake animation before the chute starts.
        /// </summary>
        public float WaitAfterShake = 3.0f;

        [Header("Machine")]
        public FactoryController MachineFactoryController;

        public AnchorToViewportPoint MachineBanjaContainer;
        public PopinBanja MachineBanja;
        /// <summary>
        /// Local position that each new machine banja takes inside MachineBanjaContainer.
        /// </summary>
        public Vector3 MachineBanjaStartPosition = new Vector3(-5, 1, 0);
        public FactoryChute FactoryChute;

        [Header("Used Products")]
        public GameObject UsedProductColliders;

        public CurveAndDuration UsedProductScaleUp;
        /// <summary>
        /// Z rotation played while a product arrives from the picnic. 1800 degrees is five full
        /// turns. Battery and Combustible use their own angles below.
        /// </summary>
        public float UsedProductSpinAngle = 1800;
        public float UsedProductSpinAngleBattery;
        public float UsedProductSpinAngleCombustible;
        public AnimationCurve UsedProductSpinCurve;
        /// <summary>
        /// Pause after the spin and scale up before the product is tossed toward the basket.
        /// </summary>
        public float WaitAfterSpinning = 1.0f;
        public CurveAndDuration UsedProductPicnicPositionMove;
        public Transform UsedProductPicnicPosition;
        public Transform UsedProductContainer;
        public GameObject UsedProductPrefab;

        /// <summary>
        /// Used both to open the bins' mouths in Update and to decide which bin a dropped product
        /// landed in.
        /// </summary>
        [Header("Mouth")]
        public float MaxDistanceFromMouth = 1.0f;
        /// <summary>
        /// While true, CreateNewTrash retries every frame instead of spawning. It is cleared by
        /// IntroFinished or by the SkipIntro debug flag.
        /// </summary>
        public bool BlockNewTrash = true;

        /// <summary>
        /// Null between a product being eaten or destroyed and the next one being created.
        /// </summary>
        private UsedProduct currentProduct;
        /// <summary>
        /// True from creation until the first drag starts. It decides whether LiftTrashBin has to
        /// animate the basket out or can simply move it.
        /// </summary>
        private bool currentProductIsInTheBasket;
        private TrashBinCombination[] combinations;
        private TrashBinCombination currentCombination;
        private Vector3 basketOnscreenPosition;
        private Vector3 basketOffscreenPosition;
        private Vector3 basketPicnicOffscreenPosition;
        /// <summary>
        /// True while the crane is parked at OffscreenAnchor. It is cleared when the last queued
        /// product of the round is eaten.
        /// </summary>
        private bool craneIsOffscreen;
        private bool liftingIsInProgress;
        /// <summary>
        /// Shuffled queue of the current combination's types. Each new product takes the front
        /// type, and whatever type is created is removed. When the queue is empty, a correct feed
        /// releases the crane.
        /// </summary>
        private List<ProductType> initialProductTypes;
        /// <summary>
        /// Set by SetNextProductConfig and consumed once by StartNewFeedingFromPicnic.
        /// </summary>
        private ProductConfig.Config? nextProductConfig;
        /// <summary>
        /// Held from Awake until the first combination's bins have been created in Start.
        /// </summary>
        private object loadingToken;
        /// <summary>
        /// True from the moment the machine is ready until ExitMachineScene runs, so that an eject
        /// acts once per machine.
        /// </summary>
        private bool enableExitMachineScene = false;
        /// <summary>
        /// Kept in a field because the delayed chute callback and ExitMachineScene read it after
        /// the bin has been destroyed.
        /// </summary>
        private ProductType lastPickedTrashBinType;

        /// <summary>
        /// Instantiates the prefab for the type as a child of the container at its local origin. It
        /// copies the prefab's name onto the instance and returns the instance's TrashBin
        /// component.
        /// </summary>
        private TrashBin InstantiateTrashBin(ProductType type, GameObject container, bool badgeBookMode = false)
        {
            var prefab = TrashBinConfig.Instance.TrashBinPrefabForType(type);
            var trashBinWithShadow = Instantiate(prefab, container.transform);
            trashBinWithShadow.name = prefab.name;
            trashBinWithShadow.transform.localPosition = Vector3.zero;

            var trashBin = trashBinWithShadow.GetComponent<TrashBin>();
            trashBin.BadgeBookMode = badgeBookMode;
            return trashBin;
        }

        /// <summary>
        /// Same as InstantiateTrashBin, but it first waits for the prefab lookup coroutine. The bin
        /// passed to completed stays null if the lookup never calls back.
        /// </summary>
        private IEnumerator InstantiateTrashBinAsync(ProductType type, GameObject container, bool badgeBookMode = false, System.Action<TrashBin> completed = null)
        {
            TrashBin bin = null;
            yield return StartCoroutine(TrashBinConfig.Instance.TrashBinPrefabForTypeAsync(type,
                completed: prefab =>
                {
                    var trashBinWithShadow = Instantiate(prefab, container.transform);
                    trashBinWithShadow.name = prefab.name;
                    trashBinWithShadow.transform.localPosition = Vector3.zero;

                    bin = trashBinWithShadow.GetComponent<TrashBin>();
                    bin.BadgeBookMode = badgeBookMode;
                }));
            completed?.Invoke(bin);
        }

        /// <summary>
        /// Creates the bins in Left, optional Center, Right order, so the list holds three bins, or
        /// two when SkipCenter is set.
        /// </summary>
        private List<TrashBin> InstantiateTrashBinsForCombination(TrashBinCombination combination)
        {
            var bins = new List<TrashBin>();
            bins.Add(InstantiateTrashBin(combination.Left, combination.LeftContainer));
            if (!combination.SkipCenter)
            {
                bins.Add(InstantiateTrashBin(combination.Center, combination.CenterContainer));
            }
            bins.Add(InstantiateTrashBin(combination.Right, combination.RightContainer));
            return bins;
        }

        /// <summary>
        /// Assigns a fresh list to trashBins before loading and adds each bin as it arrives. Update
        /// and other readers therefore see a partly filled list while loading is under way.
        /// </summary>
        private IEnumerator InstantiateTrashBinsForCombinationAsync(TrashBinCombination combination)
        {
            trashBins = new List<TrashBin>();
            yield return StartCoroutine(InstantiateTrashBinAsync(combination.Left, combination.LeftContainer, false,
                tb => { trashBins.Add(tb); }));
            if (!combination.SkipCenter)
            {
                yield return StartCoroutine(InstantiateTrashBinAsync(combination.Center, combination.CenterContainer, false,
                    tb => { trashBins.Add(tb); }));
            }
            yield return StartCoroutine(InstantiateTrashBinAsync(combination.Right, combination.RightContainer, false,
                tb => { trashBins.Add(tb); }));
        }

        /// <summary>
        /// Takes a token from the current loading screen, if there is one. Start hands it back once
        /// the first combination's bins exist.
        /// </summary>
        private void Awake()
        {
            var loadingScreen = LoadingScreen.CurrentLoadingScreen;

            if (loadingScreen)
            {
                loadingToken = loadingScreen.GetLoadingToken();
            }
        }

        private void Start()
        {
            // The onscreen position is read from where the basket is placed in the scene, before
            // it is moved away on the next steps.
            basketOnscreenPosition = Basket.transform.position;
            basketOffscreenPosition = basketOnscreenPosition + new Vector3(0, BasketOffscreenYOffset, 0);
            basketPicnicOffscreenPosition = UsedProductPicnicPosition.position + new Vector3(0, BasketPicnicOffscreenYOffset, 0);
            Crane.OnDragEnded.AddListener(OnCraneDragEnded);

            // The basket waits at the picnic offscreen spot until CreateNewTrash brings it in.
            Basket.transform.position = basketPicnicOffscreenPosition;

            combinations = TrashBinCombinations.GetComponentsInChildren<TrashBinCombination>();
            TrashBinCombination debugForcedCombination = null;
            // In the editor only, a combination flagged DebugForceThisCombination is used for the
            // first round.
            if (Application.isEditor)
            {
                debugForcedCombination = combinations.Where(c => c.DebugForceThisCombination).FirstOrDefault();
                if (debugForcedCombination)
                {
                    Debug.LogWarning("Force picking combination: " + debugForcedCombination);
                }
            }

            // Jumps the camera to the garbage screen without animating.
            CameraManager.MoveTo(CameraPosition.Screen.Garbage, animated: false);
            CraneControlBanja.SetActive(false);
            UsedProductContainer.DestroyChildren();

            if (DebugFlags.SkipIntro)
            {
                BlockNewTrash = false;
            }


            // First round. Bins load asynchronously, and the completion returns the loading token
            // once creation is done.
            StartCoroutine(StartNewTrashBinCombinationAndCreateNewTrash(null, debugForcedCombination, null, doAsync: true, completion: () =>
            {
                if (loadingToken != null)
                {
                    var loadingScreen = LoadingScreen.CurrentLoadingScreen;

                    if (loadingScreen)
                    {
                        loadingScreen.HandInLoadingToken(loadingToken);
                    }
                }
            }));

            // Debug path that frees the crane and lifts a random bin on the next frame.
            if (DebugFlags.StartWithCraneAttached)
            {
                craneIsOffscreen = false;
                Crane.Detach();
                CallNextFrame(() => { LiftTrashBin(trashBins.RandomElement()); });
            }

            // Shrinks the lift, crane and wait timings on this instance so the roof sequence
            // passes almost at once.
            if (DebugFlags.SkipRoof)
            {
                Lifting.Duration = 0.01f;
                CraneMoveDuration = 0.01f;

                WaitBeforeLifting = 0.01f;
                WaitAfterShake = 0.01f;
            }

            AnalyticsTracker.TrackScreen("Feeding");
        }


        /// <summary>
        /// Clears BlockNewTrash, which lets the pending CreateNewTrash retry go through on the
        /// following frame.
        /// </summary>
        public void IntroFinished()
        {
            BlockNewTrash = false;
        }

        /// <summary>
        /// Stores the config for the next picnic round and destroys any current product, so the
        /// next round starts from that config.
        /// </summary>
        public void SetNextProductConfig(ProductConfig.Config config)
        {
            nextProductConfig = config;
            if (currentProduct)
            {
                Destroy(currentProduct.gameObject);
                currentProduct = null;
            }
        }

        /// <summary>
        /// The nullable config is passed by value, so clearing the field right after starting the
        /// coroutine does not affect the round that was started.
        /// </summary>
        public void StartNewFeedingFromPicnic(Vector3 startingPosition)
        {
            StartCoroutine(StartNewTrashBinCombinationAndCreateNewTrash(nextProductConfig, null, startingPosition));
            nextProductConfig = null;
            RateManager.OneRoundCompleted = true;
        }

        /// <summary>
        /// Clears the combination's name and destroys the bins still held in its containers,
        /// skipping the center when SkipCenter is set. currentCombination and trashBins are left as
        /// they are.
        /// </summary>
        private void DestroyCurrentCombination()
        {
            if (currentCombination != null)
            {
                currentCombination.SetName(false);
                currentCombination.LeftContainer.DestroyChildren();
                if (!currentCombination.SkipCenter)
                {
                    currentCombination.CenterContainer.DestroyChildren();
                }
                currentCombination.RightContainer.DestroyChildren();
            }
        }

        /// <summary>
        /// Replaces the current trash bin combination with a new random one. It will not change the location of the
        /// crane nor will it replace the used product or trash bin that is being worked with.
        /// </summary>
        public void ReplaceCurrentTrashBinCombinationWithNewRandomCombination()
        {
            // combinations is null until Start has run.
            if (combinations == null)
            {
                // Not initialized, skip intro screen
                return;
            }

            // Keeps only combinations that match the version. While a product exists, they must
            // also contain its type, so the current product still has a bin that accepts it.
            var allowedCombinations = combinations.Where(c => c.FreeVersion == VersionConfig.IsFree);
            if (currentProduct)
            {
                allowedCombinations = allowedCombinations.Where(c => c.GetTypes().Contains(currentProduct.Type)).ToArray();
            }
            // The old bins are destroyed before the new ones are instantiated into the same
            // containers.
            DestroyCurrentCombination();

            currentCombination = allowedCombinations.RandomElement();
            currentCombination.SetName(true);
            trashBins = InstantiateTrashBinsForCombination(currentCombination);
            // Deferred one frame so the new bins have initialised. Each bin then loads its stored
            // count from RewardProgress and is set happy and idle.
            CallNextFrame(() =>
            {
                foreach (var bin in this.trashBins)
                {
                    bin.NumberOfTrashCollected = RewardProgress.Instance.GetNumberOfTrash(bin.Type);
                    bin.StartingNumberOfTrashCollected = bin.NumberOfTrashCollected;
                    bin.UpdateBadgeBookMeter(RewardProgress.Instance.TrashNeededForNewFlower);
                    bin.PlayAnimation(TrashBinAnimation.Happy);
                    bin.IdleAndPersonalAnimationsAreAllowed = true;
                }
            });

            // The queue is refilled from the new combination, so the crane again waits until each
            // of its types has been served.
            initialProductTypes = new List<ProductType>(currentCombination.GetTypes());
            initialProductTypes.Shuffle();
        }

        /// <summary>
        /// Starts a round. It picks a combination, builds its bins, parks the crane offscreen,
        /// refills the type queue and creates the first product. forceCombination is ignored when
        /// forceProduct is given, because the combination must then contain the forced type.
        /// </summary>
        private IEnumerator StartNewTrashBinCombinationAndCreateNewTrash(ProductConfig.Config? forceProduct = null, TrashBinCombination forceCombination = null,
            Vector3? fromPicnicPosition = null, bool doAsync = true, System.Action completion = null)
        {
            var allowedCombinations = combinations.Where(c => c.FreeVersion == VersionConfig.IsFree);
            if (forceProduct != null)
            {
                allowedCombinations = allowedCombinations.Where(c => c.GetTypes().Contains(forceProduct.Value.Type)).ToArray();
            }

            currentCombination = allowedCombinations.RandomElement();
            if (forceCombination && forceProduct == null)
            {
                currentCombination = forceCombination;
            }
            currentCombination.SetName(true);

            // Start uses the async path; the synchronous branch fills trashBins in one step.
            if (doAsync)
            {
                yield return StartCoroutine(InstantiateTrashBinsForCombinationAsync(currentCombination));
            }
            else
            {
                trashBins = InstantiateTrashBinsForCombination(currentCombination);
            }
            // Runs one frame after the bins exist, loading each bin's persisted count and setting
            // its badge book meter.
            CallNextFrame(() =>
            {
                foreach (var bin in this.trashBins)
                {
                    bin.NumberOfTrashCollected = RewardProgress.Instance.GetNumberOfTrash(bin.Type);
                    bin.StartingNumberOfTrashCollected = bin.NumberOfTrashCollected;
                    bin.UpdateBadgeBookMeter(RewardProgress.Instance.TrashNeededForNewFlower);
                }
            });


            // Parks the crane at the offscreen anchor, jumping straight there, until the round's
            // queue is used up.
            Crane.AttachToWorldPoint(OffscreenAnchor.transform.position, jump: true);
            craneIsOffscreen = true;

            // Editor debug flag that lets the crane be used even though the round has not
            // finished.
            if (Application.isEditor && DebugFlags.AllowCraneWithEmptyTrashBins)
            {
                craneIsOffscreen = false;
                Crane.Detach();
            }
            initialProductTypes = new List<ProductType>(currentCombination.GetTypes());
            initialProductTypes.Shuffle();
            // Once the first product has arrived, the bins turn happy unless a lift began in the
            // meantime.
            CreateNewTrash(forceProduct, fromPicnicPosition, () =>
            {
                if (liftingIsInProgress)
                {
                    return;
                }
                foreach (var bin in this.trashBins)
                {
                    bin.PlayAnimation(TrashBinAnimation.Happy);
                    bin.IdleAndPersonalAnimationsAreAllowed = true;
                }
            });

            // Called as soon as CreateNewTrash returns, before the product has arrived, and
            // possibly while it is still blocked.
            completion?.Invoke();
        }

        /// <summary>
        /// Creates one used product and brings it into the basket. The normal path slides it in
        /// from below. With fromPicnicPosition, it spins and grows at that spot before moving into
        /// the basket.
        /// </summary>
        private void CreateNewTrash(ProductConfig.Config? forceProduct = null, Vector3? fromPicnicPosition = null, System.Action completion = null)
        {
            // Retries each frame with the same arguments until the block is cleared.
            if (BlockNewTrash)
            {
                CallNextFrame(() => { CreateNewTrash(forceProduct, fromPicnicPosition, completion); });
                return;
            }

            // No product is created while a bin is being lifted. Nothing retries this case later.
            if (liftingIsInProgress)
            {
                return;
            }

            BadgeBook.gameObject.SetActive(true);

            // Removes any leftover product before making the new one.
            UsedProductContainer.DestroyChildren();

            ProductConfig.Config configToCreate;

            if (forceProduct != null)
            {
                configToCreate = forceProduct.Value;
            }
            else
            {
                // Pick
                var productType = currentCombination.GetTypes().RandomElement();
                // We do not want to repeat any trash from the same combination in the same round, if we can avoid it
                if (initialProductTypes.Count > 0)
                {
                    // The front of the shuffled queue wins over the random pick, so each type
                    // comes once per round before any repeats.
                    productType = initialProductTypes[0];
                }
                // Picks a random used config of the chosen type.
                configToCreate = ProductConfig.Instance.GetConfigs(new ProductType[] { productType }, used: true).RandomElement();
            }

            // Removes one entry for the created type, forced products included. If that type is no
            // longer queued, nothing changes.
            initialProductTypes.Remove(configToCreate.Type);

            var trash = Instantiate(UsedProductPrefab, UsedProductContainer);

            trash.transform.localPosition = Vector3.zero;

            trash.name = "UsedProduct (" + configToCreate.Sprite.name + ")";
            var spriteRenderer = trash.GetComponentInChildren<SpriteRenderer>();
            spriteRenderer.sprite = configToCreate.Sprite;
            // The polygon collider is added after the sprite is set, so its shape is generated
            // from that sprite.
            spriteRenderer.gameObject.AddComponent<PolygonCollider2D>();
            currentProduct = trash.GetComponent<UsedProduct>();
            currentProduct.OnDragEnded.AddListener(OnProductDragEnded);
            currentProduct.OnDragStarted.AddListener(OnProductDragStarted);
            currentProduct.Type = configToCreate.Type;
            currentProduct.BlockingColliders = UsedProductColliders.GetComponentsInChildren<Collider2D>();
            // The product starts without physics, with the blocking colliders off and with
            // dragging disabled. CurrentProductArrived enables dragging, and the first drag
            // enables physics.
            currentProduct.HasPhysics = false;
            UsedProductColliders.SetActive(false);
            currentProduct.CanDrag = false;

            currentProductIsInTheBasket = true;

            // Picnic path. The product spins and scales up at the picnic spot, then moves to the
            // basket as the basket slides in. The camera then scrolls to garbage while both move
            // to the basket's onscreen position.
            if (fromPicnicPosition != null)
            {
                // The previous round's machine is unloaded here, as the product leaves the picnic.
                MachineManager.Instance.HideInstruments();
                MachineManager.Instance.UnloadCurrentMachine();
                OnUsedProductScalingUp?.Invoke();
                Basket.transform.position = basketPicnicOffscreenPosition;
                var startPosition = fromPicnicPosition.Value;
                // Keeps the z of the picnic position so the product is drawn at that depth.
                startPosition.z = UsedProductPicnicPosition.position.z;
                currentProduct.transform.position = startPosition;

                var rotation = UsedProductSpinAngle;
                if (configToCreate.Type == ProductType.Battery)
                {
                    rotation = UsedProductSpinAngleBattery;
                }
                if (configToCreate.Type == ProductType.Combustible)
                {
                    rotation = UsedProductSpinAngleCombustible;
                }
                StartCoroutine(currentProduct.transform.AnimateLocalRotation(rotation, new CurveAndDuration(UsedProductSpinCurve, UsedProductScaleUp.Duration),
                    AnimationExtensions.RotationAxis.Z));
                // The prefab's scale is captured as the target before the product is shrunk to
                // zero.
                var targetScale = currentProduct.transform.localScale;
                currentProduct.transform.localScale = Vector3.zero;
                StartCoroutine(currentProduct.transform.AnimateLocalScale(targetScale, UsedProductScaleUp, () =>
                {
                    // Wait a little before tossing the product into the basket
                    CallAfter(WaitAfterSpinning, () =>
                    {
                        OnPicnicTrashMovesToBasket?.Invoke();
                        StartCoroutine(currentProduct.transform.AnimatePosition(UsedProductPicnicPosition.transform.position, UsedProductPicnicPositionMove));
                        StartCoroutine(Basket.transform.AnimatePosition(UsedProductPicnicPosition.transform.position, BasketPicnicSlideIn, () =>
                        {
                            OnStartedScrollingToGarbage?.Invoke();
                            // Basket moves into place
                            CameraManager.MoveTo(CameraPosition.Screen.Garbage, completion: () =>
                            {
                                // Once the camera has reached the garbage screen, the badge book
                                // is allowed back on screen, and memory cleanup and screen
                                // tracking run.
                                BadgeBook.FullyOffscreen = false;
                                OnFinishedScrollingToGarbage?.Invoke();
                                if (ShowFreeVersionBannerAfterEveryRound)
                                {
                                    LimitedVersionManager.ShowFreeVersionBannerIfLocked();
                                }
                                DoMemoryCleanup();

                                AnalyticsTracker.TrackScreen("Feeding");
                            }, animated: true);

                            StartCoroutine(Basket.transform.AnimatePosition(basketOnscreenPosition, BasketAfterPicnicMove));
                            // Dragging is enabled only when the product reaches the onscreen
                            // basket position.
                            StartCoroutine(currentProduct.transform.AnimatePosition(basketOnscreenPosition, BasketAfterPicnicMove, () =>
                            {
                                completion?.Invoke();
                                CurrentProductArrived();
                            }));
                        }));
                    });
                }));
            }
            else
            {
                // Normal path. The basket and the product start together at the offscreen position
                // and slide in on the same curve.
                Basket.transform.position = basketOffscreenPosition;
                currentProduct.transform.position = basketOffscreenPosition;
                StartCoroutine(Basket.transform.AnimatePosition(basketOnscreenPosition, BasketSlideIn));
                StartCoroutine(currentProduct.transform.AnimatePosition(basketOnscreenPosition, BasketSlideIn, () =>
                {
                    completion?.Invoke();
                    CurrentProductArrived();
                }));
            }
        }

        /// <summary>
        /// Enables dragging for the product once it has arrived in the basket. This is skipped if a
        /// lift started while it was moving.
        /// </summary>
        private void CurrentProductArrived()
        {
            if (liftingIsInProgress)
            {
                return;
            }

            currentProduct.CanDrag = true;
        }

        /// <summary>
        /// Acts only on the first drag out of the basket. It turns on physics and the blocking
        /// colliders, and slides the empty basket away.
        /// </summary>
        private void OnProductDragStarted()
        {
            if (currentProductIsInTheBasket)
            {
                currentProductIsInTheBasket = false;
                currentProduct.HasPhysics = true;
                UsedProductColliders.SetActive(true);
                StartCoroutine(Basket.transform.AnimatePosition(basketOffscreenPosition, BasketSlideOut));
                if (ShowFreeVersionBannerAfterEveryRound)
                {
                    LimitedVersionManager.HideFreeVersionBanner();
                }
            }
        }

        /// <summary>
        /// Checks the bins in list order. The first bin whose mouth is within MaxDistanceFromMouth
        /// handles the drop, and the loop stops there. A drop near no bin does nothing.
        /// </summary>
        private void OnProductDragEnded()
        {
            if (currentProduct)
            {
                foreach (var bin in trashBins)
                {
                    if (Vector2.Distance(bin.Mouth.transform.position, currentProduct.transform.position) < MaxDistanceFromMouth)
                    {
                        if (bin.Type == currentProduct.Type)
                        {
                            bin.PlayAnimation(TrashBinAnimation.Chew);
                            // The count is raised before the floating number so the number shows
                            // the new total.
                            bin.NumberOfTrashCollected++;

                            var floatingNumberObject = Instantiate(FloatingNumberPrefab);
                            var floatingNumber = floatingNumberObject.GetComponent<FloatingNumber>();
                            floatingNumber.transform.position = bin.transform.position + bin.FloatingNumberStartingOffset;
                            var floatingNumberSpecialness = FloatingNumber.Specialness.Normal;
                            if (RewardProgress.Instance.SpecialNumbers.Contains(bin.NumberOfTrashCollected))
                            {
                                floatingNumberSpecialness = FloatingNumber.Specialness.Special;
                            }
                            // Checked after the special list, so a number found in both lists
                            // shows as extra special.
                            if (RewardProgress.Instance.ExtraSpecialNumbers.Contains(bin.NumberOfTrashCollected))
                            {
                                floatingNumberSpecialness = FloatingNumber.Specialness.ExtraSpecial;
                            }
                            floatingNumber.Show(bin.NumberOfTrashCollected.ToString(), floatingNumberSpecialness);

                            var reward = false;

                            // Reaching the threshold resets the count to 0 and opens the reward.
                            // Example with a threshold of 10: a count of 9 becomes 10, a reward
                            // starts, and 0 is stored. In that case the next product is created
                            // after the flower grows instead of after eating.
                            if (bin.NumberOfTrashCollected >= RewardProgress.Instance.TrashNeededForNewFlower ||
                                DebugFlags.RewardAfterEveryPieceOfTrash)
                            {
                                reward = true;
                                bin.NumberOfTrashCollected = 0;
                                RewardPanel.gameObject.SetActive(true);
                                StartCoroutine(RewardPanel.RewardCoroutine(bin.Type, bin.StartingNumberOfTrashCollected, RewardDelay, (selectedSpotIndex) =>
                                {
                                    bin.UpdateFlowers(selectedSpotIndex, FlowerGrowingParticleSystemPrefab, () =>
                                    {
                                        RateManager.OnFlowerRewardReceived();
                                        CreateNewTrash();
                                    });
                                }));

                                bin.StartingNumberOfTrashCollected = 0;
                            }

                            // Persists the count, or the 0 after a reward, for this type.
                            RewardProgress.Instance.SetNumberOfTrash(bin.Type, bin.NumberOfTrashCollected);

                            // The queue becomes empty once the last type has been created, so the
                            // feed of that product frees the crane.
                            if (craneIsOffscreen && initialProductTypes.Count() == 0)
                            {
                                // Reached the last product
                                Crane.Detach();
                                OnCraneAppeared?.Invoke();
                                craneIsOffscreen = false;
                            }

                            // Allow the progress text to be updated
                            // Eat after that, so that the amount is fresh when the trash dance happens after the eating
                            currentProduct.Eat(bin.Mouth, () =>
                            {
                                // Once eating finishes, the product is destroyed. The next one
                                // follows here, unless a reward will create it instead.
                                Destroy(currentProduct.gameObject);
                                currentProduct = null;

                                if (!reward)
                                {
                                    CreateNewTrash();
                                }
                            });
                        }
                        else
                        {
                            // Wrong bin: it plays a mock eat and then spits the product back out
                            // after the bin's delay. The count is unchanged, and the same product
                            // stays in play.
                            bin.PlayAnimation(TrashBinAnimation.Spit);
                            currentProduct.Eat(bin.Mouth);
                            CallAfter(bin.SpitDelay, () => { currentProduct.Spit(bin.SpitVelocity); });
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the bin whose collection point is nearest to the crane anchor, by squared
        /// distance. It lifts that bin only if it lies within MaxDistanceForCollection. With no
        /// bins, FirstOrDefault gives null and nothing happens.
        /// </summary>
        private void OnCraneDragEnded()
        {
            var sortedOnDistance = trashBins.OrderBy(t => (t.CollectionPointWorldPosition - Crane.AnchorWorldPosition).sqrMagnitude);
            var first = sortedOnDistance.FirstOrDefault();
            if (first)
            {
                if (Vector2.Distance(first.CollectionPointWorldPosition, Crane.AnchorWorldPosition) < MaxDistanceForCollection)
                {
                    LiftTrashBin(first);
                }
            }
        }

        private void LiftTrashBin(TrashBin pickedTrashBin)
        {
            if (liftingIsInProgress)
            {
                return;
            }

            // Reports the picked type and its current count before any state changes.
            var dict = new Dictionary<string, object>();
            dict.Add("picked_trashbin_product_type", pickedTrashBin.Type.ToString());
            dict.Add("picked_trashbin_number_of_trash", pickedTrashBin.NumberOfTrashCollected);
            AnalyticsTracker.TrackEvent("picked_trashbin", dict);

            // Set first so that product creation, arrival, drag handlers and repeat lifts all
            // stand down from here on.
            liftingIsInProgress = true;

            if (currentProduct)
            {
                currentProduct.CanDrag = false;
            }

            // A basket still holding the product slides out with it and is then moved to the
            // picnic offscreen spot. An already empty basket is moved there at once.
            if (currentProductIsInTheBasket)
            {
                StartCoroutine(Basket.transform.AnimatePosition(basketOffscreenPosition, BasketSlideOut, () =>
                                   {
                                       Basket.transform.position = basketPicnicOffscreenPosition;
                                   })
                              );
                if (currentProduct)
                {
                    StartCoroutine(currentProduct.transform.AnimatePosition(basketOffscreenPosition, BasketSlideOut));
                }
            }
            else
            {
                Basket.transform.position = basketPicnicOffscreenPosition;
            }

            // The control banja is activated and slides on screen by
            // CraneControlBanjaOnscreenXOffset.
            CraneControlBanja.SetActive(true);
            OnCraneControlMoveIn?.Invoke();
            StartCoroutine(CraneControlBanja.transform.AnimateLocalPosition(
                CraneControlBanja.transform.localPosition + new Vector3(CraneControlBanjaOnscreenXOffset, 0, 0),
                CraneControlBanjaMoveIn));

            // The crane anchor is pinned to the bin's collection point, and the bin plays its
            // collect animation.
            Vector2 startAnchor = pickedTrashBin.CollectionPointWorldPosition;
            Crane.AttachToWorldPoint(startAnchor);
            OnCraneAttached.Invoke();
            pickedTrashBin.PlayAnimation(TrashBinAnimation.Collect);

            // Stops idle animations on all bins, which also makes Update stop their looking and
            // mouth opening.
            foreach (var bin in trashBins)
            {
                bin.IdleAndPersonalAnimationsAreAllowed = false;
            }

            CallAfter(WaitBeforeLifting, () =>
            {
                CraneControlBanjaAnimator.SetTrigger("Wave");

                // The bin is reparented to the crane, keeping its world position, so that it
                // follows the crane through the lift and the roof move.
                pickedTrashBin.transform.SetParent(Crane.transform, true);

                Vector2 targetAnchor = startAnchor;
                // The lift only changes the anchor's Y, from the collection point to the bin's
                // LiftingTargetY. LerpUnclamped lets the Lifting curve overshoot.
                targetAnchor.y = pickedTrashBin.LiftingTargetY;

                OnCraneLiftStarted.Invoke();

                pickedTrashBin.ScaleDownShadows(Lifting);

                StartCoroutine(Utils.AnimationCoroutine(t => { Crane.AttachToWorldPoint(Vector2.LerpUnclamped(startAnchor, targetAnchor, t)); }, Lifting, () =>
                {
                    OnCraneControlMoveOut?.Invoke();
                    // After the lift, the banja slides back out by the same offset, is
                    // deactivated, and the roof move starts.
                    StartCoroutine(CraneControlBanja.transform.AnimateLocalPosition(
                        CraneControlBanja.transform.localPosition - new Vector3(CraneControlBanjaOnscreenXOffset, 0, 0),
                        CraneControlBanjaMoveOut, () =>
                        {
                            CraneControlBanja.SetActive(false);
                            MoveTrashBinToRoof(pickedTrashBin);
                        }));
                }));
            });
        }

        private void MoveTrashBinToRoof(TrashBin pickedTrashBin)
        {
            // When the trashbin arrives to the top we need to detach it, since we will move the whole angle of the crane during the arm movement
            Crane.Detach();
            // Crane dragging stays off until the camera reaches the machine screen in
            // EmptyTrashBin.
            Crane.AllowDragging = false;
            // Kinematic lets the transform animations below move the arm without the physics
            // fighting them.
            CraneTop.bodyType = RigidbodyType2D.Kinematic;
            // Target is the current rotation turned by -90 degrees about Z.
            var targetRotation = CraneTop.transform.rotation * Quaternion.Euler(0, 0, -90);

            // The badge book is closed and kept fully offscreen until the camera returns to
            // garbage after the picnic.
            if (this.BadgeBook.IsOpen)
            {
                this.BadgeBook.Close();
            }
            this.BadgeBook.FullyOffscreen = true;
            CameraManager.MoveTo(CameraPosition.Screen.Roof, animated: false);
            StartCoroutine(CraneTop.transform.AnimateRotation(targetRotation, new CurveAndDuration(CraneMoveRotationCurve, CraneMoveDuration)));
            // Keeps the arm's current height and takes only the X and Z of CraneTopTarget.
            var targetPosition = CraneTopTarget.transform.position;
            targetPosition.y = CraneTop.transform.position.y;
            OnCraneStartsMovingToRoof?.Invoke();

            StartCoroutine(CraneTop.transform.AnimatePosition(targetPosition, new CurveAndDuration(CraneMovePositionCurve, CraneMoveDuration), () =>
            {
                // Static holds the arm still at the roof.
                CraneTop.bodyType = RigidbodyType2D.Static;
                OnCraneArrivesToRoof?.Invoke();
                // Real time is used so the roof wait is measured in whole seconds, floored,
                // whatever the time scale.
                var startTime = Time.realtimeSinceStartup;
                // When the roof wait ends, by the player or by WaitAboveRoofTimeout, the bin is
                // emptied and its type's machine is loaded.
                pickedTrashBin.StartWaitingAboveRoofMode(() =>
                {
                    var duration = Mathf.FloorToInt(Time.realtimeSinceStartup - startTime);

                    var dict = new Dictionary<string, object>();
                    dict.Add("interaction_trashbin_roof_duration", duration);
                    AnalyticsTracker.TrackEvent("interaction_trashbin_roof", dict);
                    EmptyTrashBin(pickedTrashBin);

                    MachineManager.Instance.LoadMachine(pickedTrashBin.Type);
                }, WaitAboveRoofTimeout);

                // Simulates a press on the bin to end the roof wait at once.
                if (DebugFlags.SkipRoof)
                {
                    // Note that this will contain animations that are used in the roof mode
                    pickedTrashBin.OnPointerDown(null);
                }
            }));
        }

        /// <summary>
        /// Shakes the bin, then sends its type down the factory chute. The camera move to the
        /// machine screen starts at the same time as the chute.
        /// </summary>
        private void EmptyTrashBin(TrashBin pickedTrashBin)
        {
            lastPickedTrashBinType = pickedTrashBin.Type;
            OnTrashBinIsEmptied?.Invoke();

            pickedTrashBin.PlayAnimation(TrashBinAnimation.Shake);
            CallAfter(WaitAfterShake, () =>
            {
                FactoryChute.SetProductType(lastPickedTrashBinType);
                FactoryChute.StartFlying(() =>
                {
                    var machineName = MachineManager.Instance.GetMachineNameForType(lastPickedTrashBinType);
                    MachineFactoryController.Show(skipAnimation: true, newMachineName: machineName);

                    // The rest of the combination is destroyed here. The picked bin now sits under
                    // the crane, not in a container, and is destroyed separately when the camera
                    // arrives.
                    DestroyCurrentCombination();

                    DoMemoryCleanup();
                    AnalyticsTracker.TrackScreen("Machine: " + machineName);

                    MachineManager.Instance.ShowInstruments();

                    OnMachineReady?.Invoke(lastPickedTrashBinType);
                    enableExitMachineScene = true;
                });
                CameraManager.MoveTo(CameraPosition.Screen.Machine, completion: () =>
                {
                    // Once the camera reaches the machine screen, the lifted bin is removed, and
                    // the crane and lift state are reset for the next round.
                    Destroy(pickedTrashBin.gameObject);
                    Crane.AllowDragging = true;
                    liftingIsInProgress = false;
                    CraneTop.bodyType = RigidbodyType2D.Dynamic;
                }, animated: true);
            });
        }

#pragma warning disable 0162
        /// <summary>
        /// Runs the cleanup in the editor, or on devices that report under 600 MB of system memory.
        /// A reported size of 0 skips it.
        /// </summary>
        private void DoMemoryCleanup()
        {
            if (Application.isEditor || (SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 600))
            {
                StartCoroutine(MemoryCleanupRoutine());
            }
        }
#pragma warning restore 0162

        /// <summary>
        /// Waits for Resources.UnloadUnusedAssets to complete.
        /// </summary>
        private IEnumerator MemoryCleanupRoutine()
        {
            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Serializable pair of a product type and a prefab, editable in the inspector.
        /// </summary>
        [System.Serializable]
        public struct TrashBinPrefab
        {
            public ProductType Type;
            public GameObject Prefab;
        }

        /// <summary>
        /// Acts only after the machine is ready. It raises the eject event once, then replaces any
        /// machine banja with a fresh one that pops in at MachineBanjaStartPosition.
        /// </summary>
        public void ExitMachineScene()
        {
            if (enableExitMachineScene == false)
            {
                return;
            }

            if (OnMachineEject != null)
            {
                var productType = lastPickedTrashBinType;
                // Debug override that ejects the type configured on the MachineManager instead.
                if (DebugFlags.ForceMachineProductType)
                {
                    productType = MachineManager.Instance.DebugForceProductType;
                }
                OnMachineEject.Invoke(productType);
                // Cleared right after the event so that further presses are ignored until the next
                // machine.
                enableExitMachineScene = false;

                // Old banjas are destroyed and the container is re-adjusted before the new one is
                // added as its child.
                MachineBanjaContainer.gameObject.DestroyChildren();
                MachineBanjaContainer.Adjust();

                var machineBanja = Instantiate(MachineBanja);
                machineBanja.transform.SetParent(MachineBanjaContainer.transform, false);
                machineBanja.transform.localPosition = MachineBanjaStartPosition;
                machineBanja.Popin();
            }
            else
            {
                LogError("Eject pressed on the machine but no event was defined to handle it!", gameObject);
            }
        }

        /// <summary>
        /// Each frame, bins that may idle turn toward the current product and open their mouth when
        /// it is within MaxDistanceFromMouth. All other bins stop looking and close their mouth.
        /// </summary>
        private void Update()
        {
            foreach (var bin in trashBins)
            {
                if (bin.IdleAndPersonalAnimationsAreAllowed && currentProduct)
                {
                    bin.TransformToLookAt = currentProduct.transform;
                    if (Vector2.Distance(bin.Mouth.transform.position, currentProduct.transform.position) < MaxDistanceFromMouth)
                    {
                        bin.MouthShouldBeOpen = true;
                    }
                    else
                    {
                        bin.MouthShouldBeOpen = false;
                    }
                }
                else
                {
                    bin.TransformToLookAt = null;
                    bin.MouthShouldBeOpen = false;
                }
            }
        }
    }
}
