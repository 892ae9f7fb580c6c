/*
 * Plays the reward sequence for a product type on a UI panel. The panel builds a badge-book trash
 * bin from the type's prefab and sets its meter from startingNumber. It then slides onscreen,
 * fills the meter, grows a flower, and slides back out. The flower's spot index is passed to the
 * completion callback. RewardProgress supplies the trash-per-flower count, and TrashBinConfig
 * supplies the prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elnetec;
using UnityEngine.Events;
using UnityEngine.UI;
using Elnetec.Utilities;

public class RewardPanel : CustomComponent
{
	public UnityEvent OnMovingIn;
	public UnityEvent OnMovingOut;
	public GameObject FlowerGrowingParticleSystemPrefab;
	public GameObject TrashBinContainer;
	public GameObject Overlay;
	public Vector2 OnscreenOffset;
	public CurveAndDuration MoveIn;
	public CurveAndDuration MoveOut;
	public float WaitBeforeFillingMeter = 0.3F;
	public float WaitBeforeGrowingFlower = 0.3F;
	public float WaitAfterGrowingFlower = 1F;
	public int TrashBinSortingOrder = 5;

	/// <summary>
	/// Serializes overlapping runs. A second coroutine spins one frame at a time until the current
	/// run clears the flag.
	/// </summary>
	private bool rewardCoroutineInProgress;

	public IEnumerator RewardCoroutine(ProductType type, int startingNumber, float delay, Action<int> completion = null)
	{
		while (rewardCoroutineInProgress)
		{
			yield return null;
		}

		rewardCoroutineInProgress = true;

		var rectTransform = GetComponent<RectTransform>();
		// The overlay stays up through the initial delay and the whole animation, and is hidden at
		// the end even when no prefab is found.
		Overlay.SetActive(true);

		yield return new WaitForSeconds(delay);

		GameObject prefab = TrashBinConfig.Instance.TrashBinPrefabForType(type, true);
        // Without a prefab for the type, the animation and the completion callback are both
        // skipped.
        if(prefab) {
			TrashBinContainer.DestroyChildren();
            TrashBin trashBin = Instantiate(prefab, TrashBinContainer.transform).GetComponent<TrashBin>();

            trashBin.BadgeBookMode = true;
            trashBin.transform.localPosition = Vector3.zero;
            trashBin.SetSortingOrder(TrashBinSortingOrder);

            // Avoids trash overlapping the meter
            yield return null;

            trashBin.NumberOfTrashCollected = startingNumber;
            trashBin.UpdateBadgeBookMeter(RewardProgress.Instance.TrashNeededForNewFlower);


            BadgeBookMeter meter = trashBin.GetBadgeBookMeter();


            if (OnMovingIn != null)
			{
				OnMovingIn.Invoke();
			}
			
			// Slides in by OnscreenOffset. The later slide-out subtracts the same offset from
			// wherever the panel is then.
			yield return StartCoroutine(rectTransform.AnimateAnchoredPosition(rectTransform.anchoredPosition + OnscreenOffset, MoveIn));
			yield return new WaitForSeconds(WaitBeforeFillingMeter);

            yield return StartCoroutine(meter.AnimateMeterToFull(null));
        
            yield return new WaitForSeconds(WaitBeforeGrowingFlower);
            
			// The returned spot index is kept until the end so that completion receives it after
			// the panel has slid out.
			int selectedSpotIndex = trashBin.RewardNewFlower(FlowerGrowingParticleSystemPrefab);
            yield return new WaitForSeconds(WaitAfterGrowingFlower);

			if (OnMovingOut != null)
			{
				OnMovingOut.Invoke();
			}

			yield return StartCoroutine(rectTransform.AnimateAnchoredPosition(rectTransform.anchoredPosition - OnscreenOffset, MoveOut));
			TrashBinContainer.DestroyChildren();
			
			if (completion != null)
			{
				completion.Invoke(selectedSpotIndex);
			}
        }

		Overlay.SetActive(false);
		rewardCoroutineInProgress = false;
    }
}
