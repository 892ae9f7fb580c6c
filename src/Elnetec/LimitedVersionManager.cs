/*
 * Controls the freemium unlock flow. The full-version flag is stored through IAPValidator under
 * FullVersion, and UI buttons are wired to the buy and restore handlers. Results either unlock the
 * full version or show the purchase-failed panel. Everything is a no-op unless VersionConfig
 * reports Freemium. A one-second poll also unlocks silently when the purchase controller reports
 * any success, and purchasing blocks new requests and keeps the panel open until the current one
 * ends.
 */
using System.Collections;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
	public class LimitedVersionManager : CustomComponent
	{
		private bool iapDisabled;

		public UnityEvent OnSuccessfulPurchase;

		public UnityEvent OnSuccessfulPurchaseSilent;

		public bool DebugFakePurchaseOnCloudBuilds;

		public bool DebugFakePurchase;

		public bool DebugFakePurchaseFailure;

		[Header("UI")]
		public LimitedVersionUI UI;

		private InAppPurchaseController iap;

		private bool purchasing;

		/// <summary>
		/// Reads and writes go straight to PlayerPrefs through IAPValidator; setting false deletes
		/// the stored entries.
		/// </summary>
		public static bool FullVersionWasUnlocked
		{
			get
			{
				return IAPValidator.CheckPurchase("FullVersion");
			}
			set
			{
				if (value)
				{
					IAPValidator.StorePurchase("FullVersion");
				}
				else
				{
					IAPValidator.ForgetPurchase("FullVersion");
				}
			}
		}

		[ContextMenu("Lock Full Version")]
		public void LockFullVersion()
		{
			if (!FullVersionWasUnlocked)
			{
				return;
			}
			FullVersionWasUnlocked = false;
			// Outside play mode, for example from the context menu, only the stored flag changes.
			if (!iapDisabled && Application.isPlaying)
			{
				UI.ShowFreeVersionBanner();
			}
		}

		[ContextMenu("Unlock Full Version")]
		public void UnlockFullVersion(bool silent = false)
		{
			// Unlocking when already unlocked does nothing, so the UI and events fire once per
			// unlock. The silent flag only picks which event fires.
			if (FullVersionWasUnlocked)
			{
				return;
			}
			FullVersionWasUnlocked = true;
			if (!iapDisabled && Application.isPlaying)
			{
				UI.ShowFullVersionUnlockedMessage();
				UI.HideFreeVersionBanner();
				if (silent)
				{
					if (OnSuccessfulPurchaseSilent != null)
					{
						OnSuccessfulPurchaseSilent.Invoke();
					}
				}
				else if (OnSuccessfulPurchase != null)
				{
					OnSuccessfulPurchase.Invoke();
				}
			}
		}

		/// <summary>
		/// Ends once the full version is unlocked or IAP is disabled. It needs iap, which Start
		/// checks before starting it.
		/// </summary>
		private IEnumerator PeriodicPurchaseCheckCoroutine()
		{
			while (!FullVersionWasUnlocked)
			{
				if (iapDisabled)
				{
					yield break;
				}
				if (iap.AnyPurchaseWasSuccessful)
				{
					UnlockFullVersion(true);
				}
				yield return new WaitForSeconds(1f);
			}
		}

		private void Awake()
		{
			// Any version other than Freemium disables all purchase UI and handlers.
			if (VersionConfig.Instance.Version != GameVersion.Freemium)
			{
				iapDisabled = true;
			}
		}

		private void Start()
		{
			// All panels are hidden before the early return, so they start hidden even when IAP is
			// disabled.
			UI.BigPanel.SetActive(false);
			UI.FullVersionUnlockedPanel.SetActive(false);
			UI.NoPreviousPurchasePanel.SetActive(false);
			UI.PurchaseFailedPanel.SetActive(false);
			UI.NoInternetPanel.SetActive(false);
			UI.PleaseWaitPanel.SetActive(false);
			if (iapDisabled)
			{
				return;
			}
			iap = InAppPurchaseController.StaticInstance;
			if (iap != null)
			{
				StartCoroutine(PeriodicPurchaseCheckCoroutine());
			}
			else if (Application.isEditor)
			{
				DebugFakePurchase = true;
			}
			UI.OnBuyButtonPressed = BuyButtonPressed;
			UI.OnRestoreButtonPressed = RestoreButtonPressed;
			UI.OnDismissBigPanelPressed = DismissPanelPressed;
		}

		private void AdjustPrice()
		{
			if (!iapDisabled)
			{
				// The price stays empty until the store initializes, so this tries again each
				// frame until a price arrives.
				string localizedPrice = iap.GetLocalizedPrice();
				if (localizedPrice.IsEmpty())
				{
					CallNextFrame(AdjustPrice);
				}
				else
				{
					UI.PriceLabel.text = localizedPrice;
				}
			}
		}

		public void ShowFreeVersionBannerIfLocked()
		{
			if (!iapDisabled && !FullVersionWasUnlocked)
			{
				UI.ShowFreeVersionBanner();
			}
		}

		public void HideFreeVersionBanner()
		{
			if (!iapDisabled)
			{
				UI.HideFreeVersionBanner();
			}
		}

		public void ShowPanel()
		{
			if (iapDisabled)
			{
				return;
			}
			if (!DebugFakePurchase)
			{
				// Without an initialized store, the no-internet panel replaces the purchase panel.
				// Fake purchases skip this check and the price update.
				if (iap == null || !iap.IsInitialized)
				{
					UI.ShowNoInternetPanel();
					return;
				}
				AdjustPrice();
			}
			UI.BigPanel.SetActive(true);
			UI.RestoreButton.gameObject.SetActive(false);
		}

		private void DismissPanelPressed()
		{
			if (!iapDisabled)
			{
				DismissPanel();
			}
		}

		private void DismissPanel()
		{
			// The panel stays open while a purchase or restore is in progress.
			if (!iapDisabled && !purchasing)
			{
				UI.BigPanel.SetActive(false);
			}
		}

		private void PurchaseFinished(bool success)
		{
			if (!iapDisabled)
			{
				if (success)
				{
					UnlockFullVersion();
				}
				else
				{
					UI.ShowPurchaseFailedPanel();
				}
			}
		}

		public void BuyButtonPressed()
		{
			if (iapDisabled || FullVersionWasUnlocked || purchasing)
			{
				return;
			}
			// Every completion path below clears purchasing before calling DismissPanel, because
			// DismissPanel does nothing while the flag is set.
			purchasing = true;
			UI.ShowPleaseWaitPanel();
			// DebugFakePurchaseFailure on its own also takes this path and reports failure after
			// one second.
			if (DebugFakePurchase || DebugFakePurchaseFailure)
			{
				CallAfter(1f, delegate
				{
					PurchaseFinished(!DebugFakePurchaseFailure);
					purchasing = false;
					DismissPanel();
					UI.HidePleaseWaitPanel();
				});
			}
			else if (iap == null)
			{
				PurchaseFinished(false);
				purchasing = false;
				DismissPanel();
				UI.HidePleaseWaitPanel();
			}
			else
			{
				iap.Buy(delegate(bool success)
				{
					PurchaseFinished(success);
					purchasing = false;
					DismissPanel();
					UI.HidePleaseWaitPanel();
				});
			}
		}

		public void RestoreButtonPressed()
		{
			if (iapDisabled || FullVersionWasUnlocked || purchasing)
			{
				return;
			}
			purchasing = true;
			UI.ShowPleaseWaitPanel();
			if (DebugFakePurchase || DebugFakePurchaseFailure)
			{
				CallAfter(1f, delegate
				{
					PurchaseFinished(!DebugFakePurchaseFailure);
					purchasing = false;
					UI.HidePleaseWaitPanel();
					DismissPanel();
				});
			}
			else if (iap == null)
			{
				PurchaseFinished(false);
				purchasing = false;
				UI.HidePleaseWaitPanel();
				DismissPanel();
			}
			else
			{
				// Restored purchases reach PurchaseFinished one by one. If the restore succeeds
				// but nothing was unlocked, the no-previous-purchase panel is shown.
				iap.Restore(PurchaseFinished, delegate(bool success)
				{
					if (success)
					{
						if (!FullVersionWasUnlocked)
						{
							UI.ShowNoPreviousPurchasePanel();
						}
					}
					else
					{
						LogError("RestoreTransactions failed!");
						UI.ShowPurchaseFailedPanel();
					}
					purchasing = false;
					UI.HidePleaseWaitPanel();
					DismissPanel();
				});
			}
		}
	}
}
