/*
 * Drives the limited-version purchase UI: a free-version banner that slides on and off screen,
 * buttons that pass presses to Action callbacks set by other code, and message panels. Awake
 * records the banner's laid-out position and parks it off screen and inactive, so the show and
 * hide calls depend on Awake having run. Timed message panels switch themselves off after
 * MessageShowDuration, while the please-wait panel stays up until it is hidden explicitly.
 */
using System;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec
{
  public class LimitedVersionUI : CustomComponent
  {
    // Panels
    [Header("Panels")]
    public GameObject BigPanel = null;
    public RectTransform FreeVersionBanner = null;
    public CurveAndDuration FreeVersionBannerMoveIn = null;
    public CurveAndDuration FreeVersionBannerMoveOut = null;
    /// <summary>
    /// Added to the banner's laid-out anchored position to get its hidden spot. For example, an
    /// offset of (0,-200) on a banner at (0,50) hides it at (0,-150).
    /// </summary>
    public Vector2 FreeVersionBannerOffscreenOffset = Vector2.zero;

    // Buttons
    [Header("Buttons")]
    public PressAndHoldButton RestoreButton = null;
    public PressAndHoldButton BuyButton = null;
    public Button BigPanelBackgroundButton = null;
    public Button BigPanelCloseButton = null;

    // Price
    [Header("Price")]
    public Text PriceLabel = null;

    // Messages
    [Header("Messages")]
    public GameObject FullVersionUnlockedPanel = null;
    public GameObject NoPreviousPurchasePanel = null;
    public GameObject PurchaseFailedPanel = null;
    public GameObject NoInternetPanel = null;
    public GameObject PleaseWaitPanel = null;
    public float MessageShowDuration = 3f;

    // Callbacks
    public Action OnBuyButtonPressed = null;
    public Action OnRestoreButtonPressed = null;
    public Action OnDismissBigPanelPressed = null;

    private Vector2 freeVersionBannerOffscreenPosition = Vector2.zero;
    private Vector2 freeVersionBannerOnscreenPosition = Vector2.zero;

    private void Awake()
    {
      freeVersionBannerOnscreenPosition = FreeVersionBanner.anchoredPosition;
      freeVersionBannerOffscreenPosition = freeVersionBannerOnscreenPosition + FreeVersionBannerOffscreenOffset;
      FreeVersionBanner.anchoredPosition = freeVersionBannerOffscreenPosition;
      FreeVersionBanner.gameObject.SetActive(false);
    }

    public void ShowFreeVersionBanner()
    {
      FreeVersionBanner.gameObject.SetActive(true);
      // The banner is activated first so the slide-in is visible; the animation targets the
      // on-screen position captured in Awake.
      StartCoroutine(FreeVersionBanner.AnimateAnchoredPosition(freeVersionBannerOnscreenPosition, FreeVersionBannerMoveIn));
    }

    public void HideFreeVersionBanner()
    {
      // An inactive banner is already parked off screen, so nothing is animated. Otherwise it is
      // deactivated in the callback passed to the slide-out animation.
      if ( FreeVersionBanner.gameObject.activeSelf )
      {
        StartCoroutine(FreeVersionBanner.AnimateAnchoredPosition(freeVersionBannerOffscreenPosition, FreeVersionBannerMoveOut, () => 
        {
          FreeVersionBanner.gameObject.SetActive(false);
        }));
      }
    }

    private void Start()
    {
      // Each listener checks its callback for null when pressed, so callbacks can be set or
      // replaced after Start. The background and close buttons both call the dismiss callback.
      BuyButton.OnPressAndHoldEvent.AddListener(() =>
      {
        if ( OnBuyButtonPressed != null ) OnBuyButtonPressed();
      });

      RestoreButton.OnPressAndHoldEvent.AddListener(() =>
      {
        if ( OnRestoreButtonPressed != null ) OnRestoreButtonPressed();
      });

      BigPanelBackgroundButton.onClick.AddListener(() =>
      {
        if ( OnDismissBigPanelPressed != null ) OnDismissBigPanelPressed();
      });

      BigPanelCloseButton.onClick.AddListener(() =>
      {
        if ( OnDismissBigPanelPressed != null ) OnDismissBigPanelPressed();
      });
    }

    private void ShowMessagePanel(GameObject panel)
    {
      panel.SetActive(true);
      // The panel turns on at once and is turned off through CallAfter after MessageShowDuration
      // seconds, 3 by default.
      CallAfter(MessageShowDuration, () =>
      {
        panel.SetActive(false);
      });
    }

    public void ShowFullVersionUnlockedMessage()
    {
      ShowMessagePanel(FullVersionUnlockedPanel);
    }

    public void ShowNoPreviousPurchasePanel()
    {
      ShowMessagePanel(NoPreviousPurchasePanel);
    }

    public void ShowPurchaseFailedPanel()
    {
      ShowMessagePanel(PurchaseFailedPanel);
    }

    public void ShowNoInternetPanel()
    {
      ShowMessagePanel(NoInternetPanel);
    }

    public void ShowPleaseWaitPanel()
    {
      PleaseWaitPanel.SetActive(true);
    }

    public void HidePleaseWaitPanel()
    {
      PleaseWaitPanel.SetActive(false);
    }

  }
}
