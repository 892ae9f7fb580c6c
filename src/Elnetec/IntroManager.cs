/*
 * Runs the title intro as a scene singleton. StartIntro slides the banner in and then pulses the
 * play button until it is pressed. Pressing spawns a new IntroBanja in its container, slides the
 * banner out and fires OnIntroFinished. IsIntro keeps a second StartIntro from restarting a
 * running intro. DebugFlags.SkipIntro fires the leaving and finished events at once, with no
 * animation.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
	public class IntroManager : CustomComponent
	{
		public RectTransform Banner;

		public Vector2 BannerArrivingOffset;

		public CurveAndDuration BannerArriving;

		public Vector2 BannerLeavingOffset;

		public CurveAndDuration BannerLeaving;

		public AnchorToViewportPoint IntroBanjaContainer;

		public PopinBanja IntroBanja;

		public Transform IntroBanjaPopinTarget;

		public Vector3 IntroBanjaStartPosition = new Vector3(-5f, 1f, 0f);

		public RectTransform PlayButton;

		public Vector3 TargetScale;

		public CurveAndDuration PlayButtonPulse;

		public UnityEvent OnBannerArriving;

		public UnityEvent OnBannerLeaving;

		public UnityEvent OnIntroFinished;

		public bool IsIntro;

		private bool playButtonArrived;

		private bool playButtonPressed;

		public static IntroManager Instance;

		private void Awake()
		{
			// The first instance wins; duplicates destroy their own game object.
			if (Instance == null || Instance == this)
			{
				Instance = this;
				return;
			}
			Object.Destroy(base.gameObject);
			return;
		}

		/// <summary>
		/// Requires Instance to be set, that is, an IntroManager must have run Awake.
		/// </summary>
		public static void StartIntro()
		{
			Instance.Intro();
		}

		private void Intro()
		{
			if (!IsIntro)
			{
				IsIntro = true;
				Banner.gameObject.SetActive(true);
				Banner.parent.gameObject.SetActive(true);
				// The banner is shifted out by the offset and then animated back by subtracting
				// it, so it ends where it started. For example, an offset of (0, 300) from (0, 0)
				// starts at (0, 300) and lands at (0, 0).
				Banner.anchoredPosition += BannerArrivingOffset;
				if (DebugFlags.SkipIntro)
				{
					OnBannerLeaving.Invoke();
					OnIntroFinished.Invoke();
				}
				else
				{
					CallNextFrame(delegate
					{
						if (OnBannerArriving != null)
						{
							OnBannerArriving.Invoke();
						}
						StartCoroutine(Banner.AnimateAnchoredPosition(Banner.anchoredPosition - BannerArrivingOffset, BannerArriving, delegate
						{
							PulsePlayButton();
							playButtonArrived = true;
						}));
					});
				}
			}
		}

		/// <summary>
		/// Starts the pulse animation again each time it finishes, until the play button is
		/// pressed.
		/// </summary>
		private void PulsePlayButton()
		{
			StartCoroutine(PlayButton.AnimateLocalScale(TargetScale, PlayButtonPulse, delegate
			{
				if (!playButtonPressed)
				{
					PulsePlayButton();
				}
			}));
		}

		public void OnPlayButtonPressed()
		{
			// Presses are ignored until the banner has arrived, and only the first press counts.
			if (playButtonArrived && !playButtonPressed)
			{
				playButtonPressed = true;
				// The container is cleared and re-adjusted first. The new instance is then
				// parented with worldPositionStays false, so IntroBanjaStartPosition is local to
				// the container.
				IntroBanjaContainer.gameObject.DestroyChildren();
				IntroBanjaContainer.Adjust();
				PopinBanja popinBanja = Object.Instantiate(IntroBanja);
				popinBanja.transform.SetParent(IntroBanjaContainer.transform, false);
				popinBanja.transform.localPosition = IntroBanjaStartPosition;
				if (IntroBanjaPopinTarget)
				{
					popinBanja.TargetOffsetOverride = IntroBanjaPopinTarget;
				}
				popinBanja.Popin();
				if (OnBannerLeaving != null)
				{
					OnBannerLeaving.Invoke();
				}
				StartCoroutine(Banner.AnimateAnchoredPosition(Banner.anchoredPosition + BannerLeavingOffset, BannerLeaving, delegate
				{
					OnIntroFinished.Invoke();
					// IsIntro clears only after the leaving animation completes, so StartIntro
					// stays blocked until then.
					IsIntro = false;
				}));
			}
		}
	}
}
