/*
 * Plays a product's trip from the factory to the picnic after a product type is made.
 * CreateNewProduct picks a random new product of the type, marks it achieved and shows its sprite
 * in NewProductContainer. It then picks a matching used product and reports it through
 * OnUsedProductSelected. Scale-up and move-up run together. When the move-up ends, a copy of the
 * container flies into the badge book, and after a delay MoveToPicnic jumps the original to a
 * picnic spot, spins it and shrinks it away. UnityEvents fire at each stage so other objects can
 * follow the sequence.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Elnetec.Utilities;

namespace Elnetec
{
    public class NewProductManager : CustomComponent
    {
        public float DelayBeforeMoveToPicnic = 0.7f; // after appearing
        /// <summary>
        /// Timings for products other than batteries. MoveToPicnic uses the matching Battery fields
        /// instead when the type is Battery.
        /// </summary>
        public float WaitBeforeScaleDown = 1.0f;
        public float SpinAngle = 1800;
        public float WaitBeforeHidingBadgeBookTab = 0.5f;

        /// <summary>
        /// Identifiers of used combustible products allowed at the picnic. If any configured used
        /// combustible matches, a random one of them replaces the used product matched by sprite
        /// name.
        /// </summary>
        public string[] CombustibleUsedProducts;
        public GameObject NewProductPrefab;
        public GameObject NewProductContainer;
        public GameObject FactoryPosition;
        public GameObject PicnicPosition;
        public GameObject PicnicPositionBattery;
        public GameObject PicnicPositionCombustible;
        public GameObject UsedProductAppearsParticlePosition;
        public CurveAndDuration ScaleUp;
        public CurveAndDuration MoveUp;
        public float MoveToPicnicDuration;
        public float MoveToPicnicDurationBattery;
        public AnimationCurve MoveToPicnicCurve;
        public float MoveToPicnicExtraY;
        public AnimationCurve MoveToPicnicExtraYCurve;
        public float WaitBeforeScaleDownBattery;
        public CurveAndDuration ScaleDown;
        public CurveAndDuration ScaleDownBattery;
        public float SpinAngleBattery;
        public AnimationCurve SpinCurve;

        public BadgeBook BadgeBook;
        public CurveAndDuration MoveToBadgeBook;
        public AnimationCurve MoveToBadgeBookScaleCurve;
        public Transform BadgeBookPosition;

        public UnityEvent OnProductArrivedToBadgeBook;
        public UnityEvent OnProductMovedUp;
        public UnityEventProductConfig OnUsedProductSelected;
        public UnityEvent OnStartedScrollingToPicnic;
        public UnityEvent OnFinishedScrollingToPicnic;
        public UnityEvent OnStartedScalingDown;
        public UnityEventVector3 OnFinishedScalingDown;
        public UnityEvent OnBatteryScalingDown;
        public UnityEvent OnBatteryScalingUp;

        public void CreateNewProduct(ProductType type)
        {
            // Clearing the container first means only this call's product is shown. Scale zero
            // lets ScaleUp grow it from nothing, and identity rotation undoes the spin left by the
            // last MoveToPicnic.
            NewProductContainer.DestroyChildren();

            // move to the same x-position as the machine mouth
            Vector3 position = FactoryPosition.transform.position;
            // Without a MachineMouth in the scene the product starts at FactoryPosition itself, so
            // the move-up then has no distance to cover.
            MachineMouth machineMouth = FindObjectOfType<MachineMouth>();
            if (machineMouth)
            {
                position.x = machineMouth.transform.position.x;
                position.y = machineMouth.transform.position.y;
            }
            NewProductContainer.transform.position = position;
            NewProductContainer.transform.localScale = Vector3.zero;
            NewProductContainer.transform.localRotation = Quaternion.identity;

            // If the type has no new-product configs, nothing is instantiated or marked achieved.
            // The used product then comes only from the combustible list or the random fallback.
            var newProductConfigs = ProductConfig.Instance.GetConfigs(new[] { type }, used: false).ToArray();
            ProductConfig.Config? selectedUsedConfig = null;
            if (newProductConfigs.Length > 0)
            {
                // choose random new product
                var newConfig = newProductConfigs.RandomElement();
                RewardProgress.Instance.SetProductIdentifierAchieved(newConfig.Identifier, true);

                // show it
                var newProductObject = Instantiate(NewProductPrefab, NewProductContainer.transform);
                newProductObject.GetComponentInChildren<SpriteRenderer>().sprite = newConfig.Sprite;

                // determine the used product corresponding to the new product
                var usedProductConfigs = ProductConfig.Instance.GetConfigs(new[] { type }, used: true);
                foreach (var usedConfig in usedProductConfigs)
                {
                    // Pairing is by sprite name. For example "kettle_new" has its last 4
                    // characters cut off, leaving the prefix "kettle", and the first used sprite
                    // whose name starts with "kettle" is chosen. New sprites without the "_new"
                    // suffix never match anything.
                    if (newConfig.Sprite.name.EndsWith("_new"))
                    {
                        string prefix = newConfig.Sprite.name.Substring(0, newConfig.Sprite.name.Length - 4);
                        if (usedConfig.Sprite.name.StartsWith(prefix))
                        {
                            selectedUsedConfig = usedConfig;
                            break;
                        }
                    }
                }
            }

            // Applied after the name match, so for combustibles it overrides any matched used
            // product whenever at least one allowed identifier is configured.
            if (type == ProductType.Combustible)
            {
                // only a few specific combustible products are allowed for the picnic
                var allowedConfigs = ProductConfig.Instance.GetConfigs(new[] { type }, used: true).Where(c => CombustibleUsedProducts.Contains(c.Identifier)).ToArray();
                if (allowedConfigs.Length > 0)
                {
                    selectedUsedConfig = allowedConfigs.RandomElement();
                }
            }

            // backup plan in case the product has no related new product or is not in the list of allowed combustibles
            if (!selectedUsedConfig.HasValue)
            {
                // Last resort: any used product of the same type, picked at random.
                selectedUsedConfig = ProductConfig.Instance.GetConfigs(new[] { type }, used: true).RandomElement();
            }

            if (selectedUsedConfig.HasValue && OnUsedProductSelected != null)
            {
                OnUsedProductSelected.Invoke(selectedUsedConfig.Value);
            }

            if (type == ProductType.Combustible)
            {
                var extensionCord = FindObjectOfType<ExtensionCord>();
                if (extensionCord)
                {
                    extensionCord.StartExtending(transform);
                }
            }

            // Scale-up and move-up run in parallel. Only the move-up's completion drives the rest
            // of the sequence, so a longer ScaleUp keeps growing during the next steps.
            StartCoroutine(NewProductContainer.transform.AnimateLocalScale(Vector3.one, ScaleUp));
            StartCoroutine(NewProductContainer.transform.AnimatePosition(FactoryPosition.transform.position, MoveUp, () =>
            {
                if (OnProductMovedUp != null)
                {
                    OnProductMovedUp.Invoke();
                }

                if (selectedUsedConfig.HasValue)
                {
                    // If the product has a badgebook entry, it gets put in there.

                    BadgeBook.OpeningIsAllowed = false;
                    // Keeps the badge book from being opened and holds it on screen while the copy
                    // flies in. Both flags are set back only after arrival plus
                    // WaitBeforeHidingBadgeBookTab.
                    BadgeBook.FullyOffscreen = false;

                    // A copy of the whole container, product child included, flies to the badge
                    // book and shrinks over MoveToBadgeBook's duration. The original container
                    // stays in place for the picnic move.
                    GameObject badgeBookProduct = Instantiate(NewProductContainer);
                    StartCoroutine(badgeBookProduct.transform.AnimateLocalScale(Vector3.zero, new CurveAndDuration(MoveToBadgeBookScaleCurve, MoveToBadgeBook.Duration)));
                    StartCoroutine(badgeBookProduct.transform.AnimatePositionToTransform(BadgeBookPosition, MoveToBadgeBook, () =>
                    {
                        if (OnProductArrivedToBadgeBook != null)
                        {
                            OnProductArrivedToBadgeBook.Invoke();
                        }

                        // The copy is only needed for the flight, so it is destroyed as soon as it
                        // lands.
                        Destroy(badgeBookProduct);

                        CallAfter(WaitBeforeHidingBadgeBookTab, () =>
                        {
                            BadgeBook.OpeningIsAllowed = true;
                            BadgeBook.FullyOffscreen = true;
                        });
                    } ));
                }

                // go to the picnic
                CallAfter(DelayBeforeMoveToPicnic, () =>
                {
                    // Scheduled whether or not a badge book flight started. The flight and the
                    // picnic move may overlap, since they animate separate objects.
                    MoveToPicnic(type);
                });
            }));
        }

        private void MoveToPicnic(ProductType type)
        {
            if (OnStartedScrollingToPicnic != null)
            {
                OnStartedScrollingToPicnic.Invoke();
            }

            // The camera scroll and the product's jump below start at the same time.
            // OnFinishedScrollingToPicnic fires when the camera arrives, independent of the
            // product.
            CameraManager.MoveTo(CameraPosition.Screen.Picnic, 0.0f, true, () =>
            {
                if (OnFinishedScrollingToPicnic != null)
                {
                    OnFinishedScrollingToPicnic.Invoke();
                }
            });

            // Starts from the default settings. Batteries replace the target, duration, spin, wait
            // and shrink, while combustibles only replace the target spot.
            GameObject picnicPosition = PicnicPosition;
            float moveToPicnicDuration = MoveToPicnicDuration;
            float spinAngle = SpinAngle;
            float waitBeforeScaleDown = WaitBeforeScaleDown;
            var scaleDown = ScaleDown;
            if (type == ProductType.Battery)
            {
                picnicPosition = PicnicPositionBattery;
                moveToPicnicDuration = MoveToPicnicDurationBattery;
                spinAngle = SpinAngleBattery;
                waitBeforeScaleDown = WaitBeforeScaleDownBattery;
                scaleDown = ScaleDownBattery;
            }
            if (type == ProductType.Combustible)
            {
                picnicPosition = PicnicPositionCombustible;
            }
            // Moves the particle anchor to the landing spot before the jump begins, so listeners
            // can use it during the move.
            UsedProductAppearsParticlePosition.transform.position = picnicPosition.transform.position;

            // perform movement
            StartCoroutine(NewProductContainer.transform.AnimatePositionWithJump(picnicPosition.transform.position, MoveToPicnicExtraY, moveToPicnicDuration, MoveToPicnicCurve, MoveToPicnicExtraYCurve, () =>
            {
                // Fires on landing, before the wait, while OnStartedScalingDown fires only after
                // waitBeforeScaleDown.
                if (type == ProductType.Battery)
                {
                    if (OnBatteryScalingDown != null)
                    {
                        OnBatteryScalingDown.Invoke();
                    }
                }

                // wait a little and then start disappearing
                CallAfter(waitBeforeScaleDown, () =>
                {
                    if (OnStartedScalingDown != null)
                    {
                        OnStartedScalingDown.Invoke();
                    }

                    // The spin lasts as long as the shrink, which for batteries is ScaleDownBattery.
                    StartCoroutine(NewProductContainer.transform.AnimateLocalRotation(spinAngle, new CurveAndDuration(SpinCurve, scaleDown.Duration), AnimationExtensions.RotationAxis.Z));
                    StartCoroutine(NewProductContainer.transform.AnimateLocalScale(Vector3.zero, scaleDown, () =>
                    {
                        if (OnFinishedScalingDown != null)
                        {
                            // Passes the world position where the product vanished, which is the
                            // chosen picnic spot once the jump has finished.
                            OnFinishedScalingDown.Invoke(NewProductContainer.transform.position);
                        }
                        if (type == ProductType.Battery)
                        {
                            if (OnBatteryScalingUp != null)
                            {
                                OnBatteryScalingUp.Invoke();
                            }
                        }
                    }));
                });
            }));
        }
    }
}
