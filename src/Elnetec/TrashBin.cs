/*
 * Runs one animated trash bin: Start collects its shadows, moves stationary parts and flower spots
 * out to the bin's parent (except in badge book mode), then either sets up a badge book meter with
 * a frozen frame or starts the idle blink and happy loops, and finally fills the flower spots from
 * RewardProgress. PlayAnimation is the single entry point for motion: it fires an Animator
 * trigger, invokes matching events and restarts the frame sequence on every child
 * TrashBinSpriteAnimation, while tracking the shared mouthIsOpen and eating flags that Update
 * reads to open or close the mouth toward MouthShouldBeOpen. RewardNewFlower chooses a spot and
 * prefab, stores both in RewardProgress and rebuilds the flowers through UpdateFlowers. A
 * waiting-above-roof mode repeats the Collect animation until a tap or a timeout, whichever comes
 * first, ends it and invokes its callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Elnetec
{
    public enum TrashBinAnimation
    {
        Chew,
        Collect,
        Happy,
        OpenMouth,
        CloseMouth,
        Personal,
        Shake,
        Spit
    }
    
    public class TrashBin : CustomComponent, IPointerDownHandler
    {
        /// <summary>
        /// Holds the eight enum members in declaration order; a new TrashBinAnimation member does
        /// not appear here unless it is added by hand.
        /// </summary>
        public static TrashBinAnimation[] AllAnimations = {TrashBinAnimation.Chew, TrashBinAnimation.Collect, TrashBinAnimation.Happy, TrashBinAnimation.OpenMouth, TrashBinAnimation.CloseMouth, TrashBinAnimation.Personal, TrashBinAnimation.Shake, TrashBinAnimation.Spit};
        
        /// <summary>
        /// PlayAnimation invokes OnAnimationStarted of every entry whose Animation equals the
        /// requested animation, so several entries may fire for one call; a CloseMouth entry fires
        /// for CloseMouth even though the sprites then play OpenMouth in reverse.
        /// </summary>
        [Serializable]
        public struct EventPerAnimation
        {
            public TrashBinAnimation Animation;
            public UnityEvent OnAnimationStarted;
        }
        
        /// <summary>
        /// Only changes which frame sequence the sprite parts play; the Animator trigger and the
        /// events still use the requested animation. The first entry that matches wins, and because
        /// CloseMouth is looked up as OpenMouth, an OpenMouth replacement also applies to closing.
        /// </summary>
        [Serializable]
        public struct TrashBinAnimationReplacement
        {
            public TrashBinAnimation InsteadOf;
            public TrashBinAnimation Play;
        }

        public ProductType Type;

        [Header("Debug")] 
        public int NumberOfTrashCollected;
        public int StartingNumberOfTrashCollected;
        
        [Header("Stationary Parts")] 
        public GameObject[] StationaryParts;
        
        [Header("Badge Book")] 
        public GameObject Platform;
        public Vector3 BadgeBookMeterPosition;
        public GameObject BadgeBookMeterPrefab;
        /// <summary>
        /// Read in Start to choose the setup path, and on every PlayAnimation call, which then does
        /// nothing; switching it after Start does not redo the setup.
        /// </summary>
        public bool BadgeBookMode;
        /// <summary>
        /// Applied in Start to the bin's child sprite renderers and again by UpdateFlowers to each
        /// rebuilt flower spot.
        /// </summary>
        public SpriteMaskInteraction MaskInteraction;
        /// <summary>
        /// Gates the blink loop, the happy loop and the Personal animation on tap.
        /// </summary>
        public bool IdleAndPersonalAnimationsAreAllowed;

        [Header("Floating number")]
        public Vector3 FloatingNumberStartingOffset = new Vector3(0, 5f, 0);

        [Header("Mouth")]
        public Transform Mouth;
        /// <summary>
        /// Target state: Update plays OpenMouth or CloseMouth whenever this differs from
        /// mouthIsOpen, except while eating.
        /// </summary>
        public bool MouthShouldBeOpen;
        /// <summary>
        /// Actual state, changed only by PlayAnimation; Chew and Spit also set it to false.
        /// </summary>
        private bool mouthIsOpen;

        [Header("Collection")]
        public Vector2 CollectionPointLocalPosition = new Vector2(0, 3f);

        public float LiftingTargetY = 4.5f;

        /// <summary>
        /// Frame shown on every sprite part in badge book mode; SetFrame skips parts whose sequence
        /// is shorter than BadgeBookFreezeFrame + 1, so those keep their current sprite.
        /// </summary>
        public TrashBinAnimation BadgeBookFreezeAnimation = TrashBinAnimation.Happy;
        public int BadgeBookFreezeFrame = 11;
        
        public Vector2 CollectionPointWorldPosition
        {
            get { return transform.TransformPoint(CollectionPointLocalPosition); }
        }

        [Header("Animations")]
        public TrashBinSpriteAnimation[] BlinkSpriteAnimations;

        [Header("Idle")] 
        public RandomFloat BlinkPeriod = new RandomFloat(1f, 2f);
        public RandomFloat HappyPeriod = new RandomFloat(3f, 4f);

        /// <summary>
        /// Holds exactly the keys Small, Medium and Big, created in Start; flowerSpots is their
        /// concatenation in that order, and a spot's position in flowerSpots is the index stored in
        /// RewardProgress.
        /// </summary>
        private Dictionary<FlowerSpot.Type, List<FlowerSpot>> flowerSpotsByType;
        private List<FlowerSpot> flowerSpots;

        private TrashBinPupil[] pupils;

        private BadgeBookMeter badgeBookMeter;

        private Collider2D baseCollider;

        private TrashBinSpriteAnimation[] spriteAnimations;
        private Animator animator;
        
        /// <summary>
        /// Set by Chew and Spit and cleared by the completion of any sprite sequence; while true,
        /// Update leaves the mouth as it is.
        /// </summary>
        private bool eating;

        /// <summary>
        /// Callback for the waiting-above-roof mode, invoked once and then cleared by
        /// TriggerTappedWhenWaitingAboveRoof.
        /// </summary>
        private Action tappedWhenWaitingAboveRoof;
        private Coroutine waitingAboveRoofCoroutine;
        private Coroutine waitingAboveRoofTimeoutCoroutine;

        [Header("Events")]
        public List<EventPerAnimation> EventPerAnimations = new List<EventPerAnimation>();
        public Vector2 SpitVelocity = new Vector2(0, 10f);
        public float SpitDelay = 0.5f;
        public List<TrashBinAnimationReplacement> AnimationReplacements = new List<TrashBinAnimationReplacement>();

        /// <summary>
        /// Write-only; forwards the target to each pupil that still exists. It has no effect before
        /// Start fills pupils, and none in badge book mode, where pupils is empty.
        /// </summary>
        public Transform TransformToLookAt
        {
            set
            {
                if (pupils != null)
                {
                    foreach (var pupil in pupils)
                    {
                        if (pupil)
                        {
                            pupil.TransformToLookAt = value;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// True while any sprite part gathered in Start is inside a frame sequence; both idle loops
        /// use it to avoid interrupting a running animation.
        /// </summary>
        public bool Animating
        {
            get
            {
                foreach (var sprite in spriteAnimations)
                {
                    if (sprite.Animating)
                    {
                        return true;
                    }
                }
                
                return false;
            }
        }

        IEnumerator WaitingAboveRoofCoroutine()
        {
            // Play usual eat animations occasionally
            while (true)
            {
                PlayAnimation(TrashBinAnimation.Collect);
                // Random.Range with float bounds gives a pause between 3 and 4 seconds before the
                // next Collect.
                yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 4f));

            }


        }

        /// <summary>
        /// Both coroutines run until the first tap or the timeout; either one stops both and
        /// invokes tapped once, and timeout is in seconds.
        /// </summary>
        public void StartWaitingAboveRoofMode(Action tapped, float timeout)
        {
            tappedWhenWaitingAboveRoof = tapped;
            waitingAboveRoofCoroutine = StartCoroutine(WaitingAboveRoofCoroutine());
            waitingAboveRoofTimeoutCoroutine = StartCoroutine(WaitingAboveRoofTimeoutCoroutine(timeout));
        }

        IEnumerator WaitingAboveRoofTimeoutCoroutine(float timeout)
        {
            yield return new WaitForSeconds(timeout);
            TriggerTappedWhenWaitingAboveRoof();
        }

        private List<Transform> shadows = new List<Transform>();
        private Dictionary<Transform, Vector3> originalScale = new Dictionary<Transform, Vector3>();

        /// <summary>
        /// Records each shadow's current scale in originalScale before shrinking it to zero; the
        /// shadow list is filled in Start, so a call before Start affects nothing.
        /// </summary>
        public void ScaleDownShadows(CurveAndDuration curveAndDuration)
        {
            foreach (var shadow in shadows)
            {
                originalScale[shadow] = shadow.localScale;
                StartCoroutine(shadow.AnimateLocalScale(Vector3.zero, curveAndDuration));
            }
        }

        /// <summary>
        /// Needs a SortingGroup on the bin's own GameObject.
        /// </summary>
        public void SetSortingOrder(int order)
        {
            GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = order;
        }
        
        /// <summary>
        /// Runs in the following order: the shadow search happens before stationary parts are
        /// moved, so tagged shadows inside them are still collected. The SpriteRenderer and
        /// FlowerSpot searches happen after the move, so outside badge book mode they no longer
        /// reach anything under StationaryParts. Flower spots must be grouped before UpdateFlowers
        /// indexes them.
        /// </summary>
        private void Start()
        {
            foreach (var child in GetComponentsInChildren<Transform>())
            {
                if (child.CompareTag("Shadow"))
                {
                    shadows.Add(child);
                }
            }
            
            if (!BadgeBookMode)
            {
                foreach (var part in StationaryParts)
                {
                    part.transform.SetParent(transform.parent, true);
                }
            }

            
            if (BadgeBookMode)
            {
                // The meter is created as a child of the bin and starts empty until
                // UpdateBadgeBookMeter sets its progress.
                badgeBookMeter = Instantiate(BadgeBookMeterPrefab, transform).GetComponent<BadgeBookMeter>();
                
                badgeBookMeter.transform.localPosition = BadgeBookMeterPosition;
                
                badgeBookMeter.Progress = 0;
            }
            else
            {
                Platform.SetActive(false);
            }
            
            animator = GetComponent<Animator>();
            spriteAnimations = GetComponentsInChildren<TrashBinSpriteAnimation>();

            this.pupils = GetComponentsInChildren<TrashBinPupil>();
            // The first Collider2D on the bin or its children; IsWorldPointInside tests against
            // it, and badge book mode disables it so the bin takes no pointer hits.
            this.baseCollider = GetComponentInChildren<Collider2D>();

            if (BadgeBookMode)
            {
                // An empty array makes TransformToLookAt a no-op in badge book mode.
                this.pupils = new TrashBinPupil[0];
                if (baseCollider)
                {
                    baseCollider.enabled = false;
                }
                
                // SetFrame writes through the renderer that each sprite part caches in its own
                // Start, so freezing the frame is deferred to a callback instead of being done
                // here.
                CallNextFrame(() =>
                {
                    foreach (var sprite in spriteAnimations)
                    {
                        sprite.SetFrame(BadgeBookFreezeAnimation, BadgeBookFreezeFrame);
                    }
                });
            }
            else
            {
                StartCoroutine(PeriodicBlinkingCoroutine());
                StartCoroutine(PeriodicHappyCoroutine());
            }

            // Applies the mask setting to every sprite in the bin, not only shadows.
            foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.maskInteraction = MaskInteraction;
            }
            
            // All three keys are created first, so indexing by any spot type works, and a type
            // with no spots yields an empty list.
            flowerSpotsByType = new Dictionary<FlowerSpot.Type, List<FlowerSpot>>();
            flowerSpotsByType[FlowerSpot.Type.Small] = new List<FlowerSpot>();
            flowerSpotsByType[FlowerSpot.Type.Medium] = new List<FlowerSpot>();
            flowerSpotsByType[FlowerSpot.Type.Big] = new List<FlowerSpot>();
            
            var allFlowerSpots = GetComponentsInChildren<FlowerSpot>();
            foreach (var flowerSpot in allFlowerSpots)
            {
                flowerSpotsByType[flowerSpot.FlowerType].Add(flowerSpot);

                // Move to the center for easier scaling
                if (!BadgeBookMode)
                {
                    flowerSpot.transform.SetParent(transform.parent, true);
                }
            }
            
            // Gives every spot its global index; with 3 small, 2 medium and 1 big spot, indices 0
            // to 2 are small, 3 and 4 medium, and 5 big.
            flowerSpots = new List<FlowerSpot>();
            flowerSpots.AddRange(flowerSpotsByType[FlowerSpot.Type.Small]);
            flowerSpots.AddRange(flowerSpotsByType[FlowerSpot.Type.Medium]);
            flowerSpots.AddRange(flowerSpotsByType[FlowerSpot.Type.Big]);

            
            UpdateFlowers();
        }

        /// <summary>
        /// Rebuilds every spot: clears its children, asks RewardProgress for the prefab index of
        /// that global spot index (a negative index leaves the spot empty) and instantiates that
        /// prefab. Nothing happens unless both singletons exist. The default animateSpot of -1
        /// matches no index, and completion is handed only to the grow animation of the animated
        /// spot, so it never runs when no spot is animated or that spot has no flower.
        /// </summary>
        public void UpdateFlowers(int animateSpot = -1, GameObject particleSystemPrefab = null, Action completion = null)
        {
            if (TrashBinConfig.Instance && RewardProgress.Instance)
            {
                var spotIndex = 0;
                
                foreach (var flowerSpot in this.flowerSpots)
                {
                    flowerSpot.gameObject.DestroyChildren();
                    
                    var prefabIndex = RewardProgress.Instance.GetIndexOfFlowerPrefab(Type, spotIndex);
                    
                    if (DebugFlags.ShowAllRewardFlowers)
                    {
                        // Debug override: every spot shows a random prefab of its type, and stored
                        // progress is ignored.
                        prefabIndex = UnityEngine.Random.Range(0, TrashBinConfig.Instance.GetFlowerPrefabs(flowerSpot.FlowerType).Length);
                    }
                    
                    if (prefabIndex >= 0)
                    {
                        var flowerPrefabs = TrashBinConfig.Instance.GetFlowerPrefabs(flowerSpot.FlowerType);

                        if (prefabIndex >= flowerPrefabs.Length)
                        {
                            // This can happen in the flower building story, where the
                            // user gets a second flower while the big flowers are visible.
                            // Force to use the first prefab (the hidden big flower)
                            prefabIndex = 0;
                        }
                        
                        var prefab = flowerPrefabs[prefabIndex];
                        var instance = Instantiate(prefab, flowerSpot.transform);

                        // Runs over every renderer under the spot, including the new instance,
                        // because the prefab's own mask setting would otherwise remain.
                        foreach (var flowerPart in flowerSpot.transform.GetComponentsInChildren<SpriteRenderer>())
                        {
                            flowerPart.maskInteraction = MaskInteraction;
                        }

                        // The new flower starts at zero scale and grows back to the prefab's local
                        // scale using the configured curve; completion runs when that growth ends.
                        if (spotIndex == animateSpot)
                        {
                            var targetScale = instance.transform.localScale;
                            instance.transform.localScale = Vector3.zero;
                            StartCoroutine(instance.transform.AnimateLocalScale(targetScale, TrashBinConfig.Instance.FlowerScaleUp, completion));
                            if (TrashBinConfig.Instance.OnFlowerScaleUp != null)
                            {
                                TrashBinConfig.Instance.OnFlowerScaleUp.Invoke();
                            }

                            if (particleSystemPrefab != null)
                            {
                                var particles = Instantiate(particleSystemPrefab);
                                particles.transform.position = instance.transform.position;
                                // The particle object removes itself 5 seconds after it is
                                // created.
                                Destroy(particles, 5f);
                            }
                        }
                    }
                    spotIndex++;
                }
                
                
            }
        }

        /// <summary>
        /// Picks the next spot in Small, Medium, Big order, wrapping after all are filled. Example:
        /// 3 small and 2 medium spots with 4 flowers so far gives index 4, oneBasedIndex 5, which is above
        /// 3 but not above 5, so it is Medium. Returns the global spot index.
        /// </summary>
        public int RewardNewFlower(GameObject particleSystemPrefab = null)
        {
            var numberOfFlowers = flowerSpots.Count;
            var smallSpots = flowerSpotsByType[FlowerSpot.Type.Small].Count;
            var mediumSpots = flowerSpotsByType[FlowerSpot.Type.Medium].Count;

            var nextIndex = RewardProgress.Instance.GetNumberOfFlowers(Type);
            // The modulo wraps the order once every spot has been used; with 6 spots, a 7th flower
            // (nextIndex 6) gives index 0 and goes to a small spot again.
            var index = (nextIndex % numberOfFlowers);

            var oneBasedIndex = index + 1;

            var flowerType = FlowerSpot.Type.Small;
            
            if (oneBasedIndex > smallSpots)
            {
                flowerType = FlowerSpot.Type.Medium;
            }

            if (oneBasedIndex > smallSpots + mediumSpots)
            {
                flowerType = FlowerSpot.Type.Big;
            }
            
            var possibileSpots = this.flowerSpotsByType[flowerType];

            // Prefers spots of the chosen type that are empty right now; if all are filled, any
            // spot of that type is picked and its stored prefab is overwritten.
            var emptySpots = possibileSpots.Where(s => s.transform.childCount == 0).ToList();

            if (emptySpots.Count == 0)
            {
                emptySpots = this.flowerSpotsByType[flowerType];
            }

            var spot = emptySpots.RandomElement();

            var spotIndex = flowerSpots.IndexOf(spot);
           
            var flowerPrefabs = TrashBinConfig.Instance.GetFlowerPrefabs(flowerType);
            
            // At some point all prefabs should be used
            List<int> usedPrefabIndices = new List<int>();
            var j = 0;
            // j tracks the global spot index across all spots, while only spots of the chosen type
            // add their stored prefab index.
            foreach (var otherSpot in flowerSpots)
            {
                if (otherSpot.FlowerType == flowerType)
                {
                    var otherIndex = RewardProgress.Instance.GetIndexOfFlowerPrefab(Type, j);
                    if (otherIndex >= 0)
                    {
                        usedPrefabIndices.Add(otherIndex);
                    }
                }

                j++;
            }

            // The random pick over all prefabs is kept only when usedPrefabIndices has at least as
            // many entries as there are prefabs; otherwise an unused index is chosen. For example,
            // with 4 prefabs and {0, 2} used, the result is 1 or 3.
            var prefabIndex = UnityEngine.Random.Range(0, flowerPrefabs.Length);
            if (usedPrefabIndices.Count < flowerPrefabs.Length)
            {
                // Pick a new one, not used before!
                prefabIndex = Enumerable.Range(0, flowerPrefabs.Length).Where(i => !usedPrefabIndices.Contains(i)).RandomElement();
            }
            
            
            
            // Progress is written before UpdateFlowers, which reads it back to show the new flower
            // at spotIndex.
            RewardProgress.Instance.SetIndexOfFlowerPrefab(Type, spotIndex, prefabIndex);
            RewardProgress.Instance.SetNumberOfFlowers(Type, nextIndex + 1);
            
            UpdateFlowers(spotIndex, particleSystemPrefab);

            return spotIndex;
        }

        /// <summary>
        /// Sets the progress to collected / max, so 15 of 60 gives 0.25; only badge book mode
        /// creates a meter, so elsewhere this does nothing.
        /// </summary>
        public void UpdateBadgeBookMeter(float max)
        {
            if (badgeBookMeter)
            {
                badgeBookMeter.Progress = (NumberOfTrashCollected) /  max;
                badgeBookMeter.AdjustMeter(false);
            }
        }

        public BadgeBookMeter GetBadgeBookMeter()
        {
            return badgeBookMeter;
        }

        /// <summary>
        /// Tests the collider found in Start.
        /// </summary>
        public bool IsWorldPointInside(Vector3 worldPoint)
        {
            return baseCollider.OverlapPoint(worldPoint);
        }

        /// <summary>
        /// Drives the mouth toward MouthShouldBeOpen one step at a time; because PlayAnimation
        /// updates mouthIsOpen at once, each change triggers only one animation.
        /// </summary>
        void Update()
        {
            if (!eating)
            {
                if (mouthIsOpen && !MouthShouldBeOpen)
                {
                    PlayAnimation(TrashBinAnimation.CloseMouth);
                }
                else if (!mouthIsOpen && MouthShouldBeOpen)
                {
                    PlayAnimation(TrashBinAnimation.OpenMouth);
                }
            }
        }
        
        /// <summary>
        /// Waits first and then plays the Happy frames on the blink parts alone, skipping the cycle
        /// while any main sprite part is animating.
        /// </summary>
        public IEnumerator PeriodicBlinkingCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(BlinkPeriod.Random());
                if (!this.Animating && IdleAndPersonalAnimationsAreAllowed)
                {
                    foreach (var sprite in this.BlinkSpriteAnimations)
                    {
                        sprite.PlayAnimation(TrashBinAnimation.Happy);
                    }
                }
            }
        }

        /// <summary>
        /// The first check comes one frame after Start and runs before any wait; after that, one
        /// check follows each HappyPeriod sample, and a check is skipped while the mouth is open.
        /// </summary>
        public IEnumerator PeriodicHappyCoroutine()
        {
            yield return null;
            while (true)
            {
                if (!this.Animating && !mouthIsOpen && IdleAndPersonalAnimationsAreAllowed)
                {
                    this.PlayAnimation(TrashBinAnimation.Happy);
                }
                yield return new WaitForSeconds(HappyPeriod.Random());
            }
        }

        /// <summary>
        /// Flags are updated before anything plays, so Update and the idle loops see the new mouth
        /// state in the same frame.
        /// </summary>
        public void PlayAnimation(TrashBinAnimation animation)
        {
            if (BadgeBookMode)
            {
                return;
            }
            
            if (animation == TrashBinAnimation.OpenMouth)
            {
                mouthIsOpen = true;
            }

            if (animation == TrashBinAnimation.CloseMouth)
            {
                mouthIsOpen = false;
            }
            
            if (animation == TrashBinAnimation.Chew || animation == TrashBinAnimation.Spit)
            {
                mouthIsOpen = false;
                eating = true;
            }
            
            // The trigger name is the enum member's name, such as "OpenMouth", so the Animator
            // controller needs triggers with exactly these names.
            animator.SetTrigger(animation.ToString());

            foreach (var entry in EventPerAnimations)
            {
                if (entry.Animation == animation && entry.OnAnimationStarted != null)
                {
                    entry.OnAnimationStarted.Invoke();
                }
            }

            var reverse = false;
            // CloseMouth has no separate frame sequence; it plays the OpenMouth frames backwards.
            if (animation == TrashBinAnimation.CloseMouth)
            {
                animation = TrashBinAnimation.OpenMouth;
                reverse = true;
            }

            var animationForSprites = animation;
            foreach (var replacement in AnimationReplacements)
            {
                if (replacement.InsteadOf == animation)
                {
                    animationForSprites = replacement.Play;
                    break;
                }
            }

            // Every part restarts its sequence, and each part's completion clears eating, so the
            // first part to finish ends it; a part without a sequence for this animation starts
            // nothing and keeps what it was playing.
            foreach (var spriteAnimation in spriteAnimations)
            {
                spriteAnimation.PlayAnimation(animationForSprites, reverse, fps: 30f, completion: () =>
                {
                    eating = false;
                });
            }
        }

        /// <summary>
        /// The callback is cleared after it runs, so a later tap or timeout does not invoke it a
        /// second time.
        /// </summary>
        private void TriggerTappedWhenWaitingAboveRoof()
        {
            StopCoroutine(waitingAboveRoofCoroutine);
            StopCoroutine(waitingAboveRoofTimeoutCoroutine);

            if (tappedWhenWaitingAboveRoof != null)
            {
                tappedWhenWaitingAboveRoof();
            }

            tappedWhenWaitingAboveRoof = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Play an animation as feedback - but only when the mouth is closed

            if (!mouthIsOpen && IdleAndPersonalAnimationsAreAllowed)
            {
                this.PlayAnimation(TrashBinAnimation.Personal);
            }

            // Only acts while a waiting-above-roof callback is pending.
            if (tappedWhenWaitingAboveRoof != null)
            {
                TriggerTappedWhenWaitingAboveRoof();
            }
        }


        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;

            // A 1 x 5 x 1 box in local units, scaled and rotated by the bin's transform and raised
            // by half its height so that its bottom sits at BadgeBookMeterPosition.
            var size = new Vector3(1f, 5f, 1f);
            size = transform.TransformVector(size);
            Gizmos.DrawCube(transform.TransformPoint(this.BadgeBookMeterPosition) + new Vector3(0, size.y / 2), size);
        }
    }
}
