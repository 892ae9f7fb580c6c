/*
 * Animates a chute that slides on screen, sprays a burst of product sprites that arc out, spin and
 * fade, and then slides back off and reports completion. Start pushes the chute off screen by
 * OffscreenOffset. The coroutine subtracts that offset to move in and adds it again to leave, so
 * the chute rests at its scene position. Sprites come from ProductConfig for CurrentProductType,
 * which SetProductType should set before a run. Metal products use their own distance ranges.
 */
using System.Collections;
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class FactoryChute : CustomComponent
    {
        public UnityEvent OnStartedMovingIn;
        public UnityEvent OnProductFlyingStarted;
        public UnityEvent OnProductFlyingFinished;
        public UnityEvent OnStartedMovingOut;

        /// <summary>
        /// Moves are relative to the current local position, so start a run only once the previous
        /// one has completed. Otherwise the chute's resting place shifts.
        /// </summary>
        public Vector3 OffscreenOffset;

        public CurveAndDuration MoveIn;
        public CurveAndDuration MoveOut;

        public GameObject FlyingProductContainer;
        public GameObject FlyingProductPrefab;

        public RandomFloat FlyingProductXDistance;
        public RandomFloat FlyingProductXDistanceMetal;
        public RandomFloat FlyingProductYDistance;
        public RandomFloat FlyingProductYDistanceMetal;
        public RandomFloat FlyingProductTargetRotation;
        public AnimationCurve FlyingProductAlphaCurve;
        public AnimationCurve FlyingProductXCurve;
        public AnimationCurve FlyingProductYCurve;
        public AnimationCurve FlyingProductRotationCurve;

        public ProductType CurrentProductType;

        /// <summary>
        /// With the defaults, 10 products spawn 0.1 seconds apart, and each one flies for 1 second.
        /// </summary>
        public float FlyingDuration = 1f;
        public float FlyingProductPeriod = 0.1f;
        public int NumberOfFlyingProducts = 10;

        private void Start()
        {
            transform.localPosition += OffscreenOffset;
        }

        public void SetProductType(ProductType productType)
        {
            CurrentProductType = productType;
        }

        [ContextMenu("Start Flying")]
        public void DebugStartFlying()
        {
            CallAfter(0.5f, () => StartFlying());
        }

        public void StartFlying(System.Action completion = null)
        {
            StartCoroutine(FlyingCoroutine(completion));
        }

        private IEnumerator FlyingCoroutine(System.Action completion = null)
        {
            // Clears any products left behind by an earlier run that was interrupted.
            FlyingProductContainer.DestroyChildren();

            if (OnStartedMovingIn != null)
            {
                OnStartedMovingIn.Invoke();
            }

            // Waits for the slide-in to finish before any product appears.
            yield return StartCoroutine(transform.AnimateLocalPosition(transform.localPosition - OffscreenOffset,
                MoveIn));

            if (OnProductFlyingStarted != null)
            {
                OnProductFlyingStarted.Invoke();
            }

            IEnumerable<ProductConfig.Config> configs = ProductConfig.Instance.GetConfigs(new[]
            {
                CurrentProductType
            }, true);

            for (int i = 0; i < NumberOfFlyingProducts; i++)
            {
                // Each product is reset to the container's origin with no rotation, so every
                // flight starts from the same point.
                GameObject flyingProduct = Instantiate(FlyingProductPrefab, FlyingProductContainer.transform);
                flyingProduct.transform.localPosition = Vector3.zero;
                flyingProduct.transform.localRotation = Quaternion.identity;

                SpriteRenderer spriteRenderer = flyingProduct.GetComponent<SpriteRenderer>();
                // Each product picks its own random sprite from the configs for the current type.
                spriteRenderer.sprite = configs.RandomElement().Sprite;

                RandomFloat flyingProductXDistance = FlyingProductXDistance;
                RandomFloat flyingProductYDistance = FlyingProductYDistance;

                // Metal swaps in its own X and Y ranges; every other type uses the default pair.
                if (CurrentProductType == ProductType.Metal)
                {
                    flyingProductXDistance = FlyingProductXDistanceMetal;
                    flyingProductYDistance = FlyingProductYDistanceMetal;
                }

                Vector3 targetLocalPosition = new Vector3(
                    flyingProductXDistance.Random(),
                    flyingProductYDistance.Random(),
                    -3f
                );

                float targetRotation = FlyingProductTargetRotation.Random();

                // The position, rotation and fade all run for FlyingDuration in parallel. The
                // product is destroyed when its movement completes, so the other two finish
                // together with it.
                StartCoroutine(flyingProduct.transform.AnimateLocalPositionWithCurves(
                    targetLocalPosition,
                    FlyingDuration,
                    FlyingProductXCurve,
                    FlyingProductYCurve,
                    null,
                    () => Destroy(flyingProduct)
                ));

                StartCoroutine(flyingProduct.transform.AnimateLocalRotation(
                    targetRotation,
                    new CurveAndDuration(FlyingProductRotationCurve, FlyingDuration),
                    AnimationExtensions.RotationAxis.Z
                ));

                // Fades toward white with zero alpha.
                StartCoroutine(spriteRenderer.AnimateColor(
                    new Color(1f, 1f, 1f, 0f),
                    new CurveAndDuration(FlyingProductAlphaCurve, FlyingDuration)
                ));

                yield return new WaitForSeconds(FlyingProductPeriod);
            }

            // The loop already waited one period after the last spawn, so this completes that
            // product's flight. With the defaults, the last spawn is at 0.9 s, the loop ends at
            // 1.0 s, and this waits 0.9 s more, to 1.9 s.
            yield return new WaitForSeconds(FlyingDuration - FlyingProductPeriod);

            if (OnProductFlyingFinished != null)
            {
                OnProductFlyingFinished.Invoke();
            }

            if (OnStartedMovingOut != null)
            {
                OnStartedMovingOut.Invoke();
            }

            yield return StartCoroutine(transform.AnimateLocalPosition(transform.localPosition + OffscreenOffset,
                MoveOut));

            // The completion callback runs only after the chute is back off screen.
            if (completion != null)
            {
                completion();
            }
        }
    }
}
