/*
 * Holds debug toggles set in the inspector on one scene object, and exposes each one as a static
 * property that any code can read without a reference. Awake keeps the first instance and destroys
 * the game object of any later one. Every property except LessTrashNeededForNewFlower also
 * requires Application.isEditor, so those read false in a built player. With no instance present,
 * every property reads false.
 */
using UnityEngine;

namespace Elnetec
{
	public class DebugFlags : MonoBehaviour
	{
		/// <summary>
		/// First instance to wake; all static properties read their values through it.
		/// </summary>
		private static DebugFlags Instance;

        public bool skipIntro;
        public bool skipRoof;
        public bool startWithCraneAttached;
        public bool forceMachineProductType;
        public bool allowCraneWithEmptyTrashBins;
        public bool lessTrashNeededForNewFlower;
		public bool rewardAfterEveryPieceOfTrash;
        public bool showAllNewProductsInTheBadgeBook;
        public bool showAllRewardFlowers;

        [Header("Other")]
        public bool ShowFrameRateMeter;
        public GameObject FrameRateMeter;

        private void Awake()
        {
            // The Instance == this case lets Awake run again on the same object without it
            // destroying itself.
            if (Instance == null || Instance == this)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                // Returning here stops a duplicate from also switching on the frame rate meter.
                return;
            }

            // The meter is shown only when the toggle is set and an object is assigned. Nothing
            // here hides it, so a meter that is already active stays active.
            if (ShowFrameRateMeter && FrameRateMeter)
            {
                FrameRateMeter.SetActive(true);
            }
        }

        public static bool SkipIntro
        {
            // Unity's bool conversion makes Instance false when it is null or destroyed, so the
            // flag reads false in both cases.
            get { return Application.isEditor && Instance && Instance.skipIntro; }
		}

        public static bool SkipRoof
        {
            get { return Application.isEditor && Instance && Instance.skipRoof; }
        }

        public static bool StartWithCraneAttached
        {
            get { return Application.isEditor && Instance && Instance.startWithCraneAttached; }
        }

        public static bool ForceMachineProductType
        {
            get { return Application.isEditor && Instance && Instance.forceMachineProductType; }
        }

        public static bool AllowCraneWithEmptyTrashBins
        {
            get { return Application.isEditor && Instance && Instance.allowCraneWithEmptyTrashBins; }
        }

        public static bool LessTrashNeededForNewFlower
        {
            // There is no isEditor check, so this flag also takes effect in builds when it is set
            // on the instance.
            get { return Instance && Instance.lessTrashNeededForNewFlower; }
        }

        public static bool RewardAfterEveryPieceOfTrash
        {
            get { return Application.isEditor && Instance && Instance.rewardAfterEveryPieceOfTrash; }
        }

        public static bool ShowAllNewProductsInTheBadgeBook
        {
            get { return Application.isEditor && Instance && Instance.showAllNewProductsInTheBadgeBook; }
        }

        public static bool ShowAllRewardFlowers
        {
            get { return Application.isEditor && Instance && Instance.showAllRewardFlowers; }
        }
	}
}
