/*
 * Wraps Unity IAP for a single non-consumable product as a persistent singleton. Awake registers
 * the first instance and starts store setup, and OnInitialized keeps the controller, extensions
 * and price. Buy and Restore set onFinished, and ProcessPurchase and OnPurchaseFailed report
 * results back through it. A failed setup is retried after a delay. AnyPurchaseWasSuccessful
 * latches true on any successful result, so other code can poll for purchases that arrive with no
 * pending callback.
 */
using System;
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace Elnetec
{
	public class InAppPurchaseController : CustomComponent, IStoreListener
	{
		private static InAppPurchaseController _StaticInstance;

		[HideInInspector]
		public bool AnyPurchaseWasSuccessful;

		private IStoreController controller;

		private IExtensionProvider extensions;

		[Header("IAP Product ID")]
		public string ProductId = string.Empty;

		[Header("Validate Receipt")]
		public bool ValideReceipt = true;

		[Header("Retry")]
		public float RetrySecondsIfInitializationFailed = 30f;

		/// <summary>
		/// Callback of the awaited Buy or Restore. When it is null, a store result only updates
		/// AnyPurchaseWasSuccessful.
		/// </summary>
		private Action<bool> onFinished;

		private string localizedPrice = string.Empty;

		/// <summary>
		/// Set by Buy and cleared after every processed purchase, so only Buy-started purchases are
		/// sent to analytics as transactions.
		/// </summary>
		private bool UserInitiatedPurchase;

		public static InAppPurchaseController StaticInstance
		{
			get
			{
				return _StaticInstance;
			}
		}

		public bool IsInitialized
		{
			get
			{
				return controller != null;
			}
		}

		public string GetLocalizedPrice()
		{
			return localizedPrice;
		}

		public void Buy(Action<bool> callback)
		{
			// Requires IsInitialized, because controller is only assigned in OnInitialized.
			Product product = controller.products.WithID(ProductId);
			if (product != null)
			{
				// The wrapper clears onFinished after its first call, so a later store result
				// can't reach this caller again.
				onFinished = delegate(bool success)
				{
					callback(success);
					onFinished = null;
				};
				UserInitiatedPurchase = true;
				controller.InitiatePurchase(product);
			}
			else
			{
				callback(false);
			}
		}

		public void Restore(Action<bool> onPurchaseFinished, Action<bool> onRestoreFinished)
		{
			onFinished = onPurchaseFinished;
			// Each restored purchase arrives through ProcessPurchase and reaches
			// onPurchaseFinished. When the restore itself ends, onFinished is cleared before
			// onRestoreFinished runs.
			IAppleExtensions extension = extensions.GetExtension<IAppleExtensions>();
			extension.RestoreTransactions(delegate(bool success)
			{
				onFinished = null;
				onRestoreFinished(success);
			});
		}

		private void Awake()
		{
			// An instance without a product id does nothing: it is not registered, set up or
			// destroyed.
			if (ProductId.IsEmpty())
			{
				return;
			}
			// Later instances destroy themselves, so only the first one sets up the store and
			// survives scene loads.
			if (_StaticInstance != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			_StaticInstance = this;
			Setup();
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		private void Setup()
		{
			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(), new IPurchasingModule[0]);
			// Only ProductId is registered; the outcome arrives in OnInitialized or
			// OnInitializeFailed on this object.
			configurationBuilder.AddProduct(ProductId, UnityEngine.Purchasing.ProductType.NonConsumable);
			UnityPurchasing.Initialize(this, configurationBuilder);
		}

		private void FinishPurchase(bool success)
		{
			if (success)
			{
				AnyPurchaseWasSuccessful = true;
			}
			if (onFinished != null)
			{
				onFinished(success);
			}
		}

		[ContextMenu("Call Finish Purchase With Success")]
		private void ContextMenuFinishPurchaseSuccess()
		{
			FinishPurchase(true);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			bool flag = true;
			// Receipts are checked only outside the editor and when ValideReceipt is on; otherwise
			// every processed purchase counts as valid.
			if (!Application.isEditor && ValideReceipt)
			{
				CrossPlatformValidator crossPlatformValidator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
				try
				{
					IPurchaseReceipt[] array = crossPlatformValidator.Validate(args.purchasedProduct.receipt);
					bool flag2 = false;
					IPurchaseReceipt[] array2 = array;
					foreach (IPurchaseReceipt purchaseReceipt in array2)
					{
						// A receipt passes only if one of its entries has ProductId; a validator
						// exception also marks it invalid, and both cases log the reason to
						// analytics.
						if (purchaseReceipt.productID == ProductId)
						{
							flag2 = true;
						}
					}
					if (!flag2)
					{
						flag = false;
						AnalyticsTracker.TrackEvent("purchase_invalid_receipt", new Dictionary<string, object> { 
						{
							"invalid_receipt_reason",
							"ProctID not found in receipt"
						} });
					}
				}
				catch (IAPSecurityException ex)
				{
					flag = false;
					AnalyticsTracker.TrackEvent("purchase_invalid_receipt", new Dictionary<string, object> { 
					{
						"invalid_receipt_reason",
						ex.Message
					} });
				}
			}
			if (flag && UserInitiatedPurchase)
			{
				AnalyticsTracker.TrackTransaction(args.purchasedProduct.transactionID, args.purchasedProduct.metadata.localizedTitle, args.purchasedProduct.definition.storeSpecificId, args.purchasedProduct.definition.id, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt, string.Empty, string.Empty);
			}
			// Reset after every processed purchase, including restores and purchases the store
			// delivers on its own.
			UserInitiatedPurchase = false;
			FinishPurchase(flag);
			// Complete tells the store the transaction is finished, whatever the validation
			// result.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			FinishPurchase(false);
		}

		public void OnInitialized(IStoreController c, IExtensionProvider e)
		{
			controller = c;
			extensions = e;
			// Each product overwrites the price, so the last product in the collection sets it;
			// with the single registered product, that is its price.
			foreach (Product item in controller.products.all)
			{
				localizedPrice = item.metadata.localizedPriceString;
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Setup runs again after the delay, and this repeats for as long as setup keeps
			// failing.
			CallAfter(RetrySecondsIfInitializationFailed, delegate
			{
				Setup();
			});
		}
	}
}
