/*
 * These tests cover the limited version: the free-version banner and purchase panel, the
 * press-and-hold buy button, the store's answers, and how a purchase record in PlayerPrefs is
 * checked. They also show how VersionConfig's Version setting combines with that record to decide
 * IsFree and Types. Purchases go through a store test hook; an answer is unpaid unless
 * AnswerNextPurchasePaid was called before the buy. Most tests load Main with LoadMain, then drive
 * the UI through LimitedVersionManager and the pointer helpers.
 */
using System.Linq;
using Elnetec.Example;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    public class LimitedVersionTests : Host
    {
        /// <summary>
        /// These are the PlayerPrefs keys where IAPValidator keeps a purchase; the tests read,
        /// corrupt and delete them directly.
        /// </summary>
        private const string StoredText = "Purchase-FullVersion-text", StoredIV = "Purchase-FullVersion-iv";

        private static LimitedVersionManager LoadMain()
        {
            SceneManager.LoadScene("Main");
            EngineHost.Step();
            return Object.FindObjectOfType<LimitedVersionManager>();
        }

        private static TrashBinCombination CurrentCombination()
        {
            // The current combination is the one whose name begins with "* ". Single fails if none
            // or more than one is marked.
            return Object.FindObjectsOfType<TrashBinCombination>().Single(c => c.name.StartsWith("* "));
        }

        /// <summary>
        /// Presses and keeps holding without releasing; the caller decides whether a release, an
        /// exit or nothing follows.
        /// </summary>
        private static void Hold(PressAndHoldButton button, float seconds)
        {
            PointerHost.Down(button.gameObject, Vector2.zero);
            EngineHost.Run(seconds);
        }

        private static void OpenPanel(LimitedVersionManager manager)
        {
            // The banner is made active first, since the click has to land on it to open the big
            // panel.
            manager.ShowFreeVersionBannerIfLocked();
            PointerHost.Click(manager.UI.FreeVersionBanner.gameObject, Vector2.zero);
            Assert.True(manager.UI.BigPanel.activeSelf);
        }

        [Fact]
        public void FreemiumShowsTheBannerAndPanelAndAnUnpaidPurchaseFails()
        {
            var manager = LoadMain();
            var ui = manager.UI;
            Assert.True(VersionConfig.IsFree);
            Assert.Equal(Scenes.FreeTypes, VersionConfig.Types);
            Assert.True(CurrentCombination().FreeVersion);
            Assert.False(ui.FreeVersionBanner.gameObject.activeSelf);

            // Within 1 s the banner slides from its hidden anchored position (0, 210) to (0, -90).
            // HideFreeVersionBanner reverses the move and deactivates the banner.
            manager.ShowFreeVersionBannerIfLocked();
            EngineHost.Run(1f);
            Assert.True(ui.FreeVersionBanner.gameObject.activeSelf);
            Assert.Equal(new Vector2(0f, -90f), ui.FreeVersionBanner.anchoredPosition);

            PointerHost.Click(ui.FreeVersionBanner.gameObject, Vector2.zero);
            Assert.True(ui.BigPanel.activeSelf);
            Assert.False(ui.RestoreButton.gameObject.activeSelf);
            Assert.Equal("$2.99", ui.PriceLabel.text);

            // A 3.1 s hold completes a buy. The unpaid answer then shows the failure panel, closes
            // the big panel and leaves the game free.
            Hold(ui.BuyButton, 3.1f);
            Assert.True(ui.PurchaseFailedPanel.activeSelf);
            Assert.False(ui.PleaseWaitPanel.activeSelf);
            Assert.False(ui.BigPanel.activeSelf);
            Assert.False(LimitedVersionManager.FullVersionWasUnlocked);
            Assert.True(VersionConfig.IsFree);
            // The failure message stays up for MessageShowDuration and then hides itself.
            EngineHost.Run(ui.MessageShowDuration);
            Assert.False(ui.PurchaseFailedPanel.activeSelf);

            manager.HideFreeVersionBanner();
            EngineHost.Run(1f);
            Assert.False(ui.FreeVersionBanner.gameObject.activeSelf);
            Assert.Equal(new Vector2(0f, 210f), ui.FreeVersionBanner.anchoredPosition);
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void WithNoStoreThePanelTellsOfNoInternet()
        {
            var manager = LoadMain();
            // Object.Destroy takes effect at the end of the frame, so one Step is needed before
            // ShowPanel sees that the controller is gone.
            Object.Destroy(InAppPurchaseController.StaticInstance.gameObject);
            EngineHost.Step();

            manager.ShowPanel();
            Assert.False(manager.UI.BigPanel.activeSelf);
            Assert.True(manager.UI.NoInternetPanel.activeSelf);
        }

        [Fact]
        public void APressReleasedOrDraggedOffEarlyBuysNothing()
        {
            var manager = LoadMain();
            var ui = manager.UI;
            OpenPanel(manager);

            // Neither a 2.5 s hold followed by release nor a 2.5 s hold followed by dragging off
            // buys anything. The threshold therefore lies between 2.5 s and the 3.1 s used
            // elsewhere.
            Hold(ui.BuyButton, 2.5f);
            PointerHost.Up(ui.BuyButton.gameObject, Vector2.zero);
            EngineHost.Run(1f);
            Hold(ui.BuyButton, 2.5f);
            PointerHost.Exit(ui.BuyButton.gameObject, Vector2.zero);
            EngineHost.Run(1f);

            Assert.True(ui.BigPanel.activeSelf);
            Assert.False(ui.PurchaseFailedPanel.activeSelf);

            PointerHost.Click(ui.BigPanelCloseButton.gameObject, Vector2.zero);
            Assert.False(ui.BigPanel.activeSelf);
        }

        [Fact]
        public void ARestoreWithNothingToRestoreTellsSo()
        {
            var manager = LoadMain();
            OpenPanel(manager);

            // With nothing stored, a restore shows the no-previous-purchase panel in place of the
            // big panel and unlocks nothing.
            manager.RestoreButtonPressed();
            Assert.True(manager.UI.NoPreviousPurchasePanel.activeSelf);
            Assert.False(manager.UI.BigPanel.activeSelf);
            Assert.False(LimitedVersionManager.FullVersionWasUnlocked);
        }

        [Fact]
        public void APaidAnswerIsRefusedByTheValidatorAndUnlocksOnlyWithValidationOff()
        {
            var manager = LoadMain();
            var ui = manager.UI;
            OpenPanel(manager);

            // Even a paid answer fails while receipt validation is on. The refusal is reported to
            // analytics as purchase_invalid_receipt.
            StoreTestHook.AnswerNextPurchasePaid();
            Hold(ui.BuyButton, 3.1f);
            Assert.True(ui.PurchaseFailedPanel.activeSelf);
            Assert.False(LimitedVersionManager.FullVersionWasUnlocked);
            Assert.Contains(FirebaseAnalytics.Calls, c => c.StartsWith("LogEvent purchase_invalid_receipt"));
            EngineHost.Run(ui.MessageShowDuration);

            // In a test only: the game's own receipt check turned off, so the paid answer unlocks.
            OpenPanel(manager);
            InAppPurchaseController.StaticInstance.ValideReceipt = false;
            StoreTestHook.AnswerNextPurchasePaid();
            Hold(ui.BuyButton, 3.1f);
            // An unlock switches the game to the full product list and shows the unlocked panel.
            Assert.True(LimitedVersionManager.FullVersionWasUnlocked);
            Assert.False(VersionConfig.IsFree);
            Assert.Equal(ProductConfig.AllTypes, VersionConfig.Types);
            Assert.True(ui.FullVersionUnlockedPanel.activeSelf);
            Assert.False(ui.BigPanel.activeSelf);
            // The stored record does not hold the product name in readable form.
            Assert.DoesNotContain("FullVersion", PlayerPrefs.GetString(StoredText));

            // After a second the current combination no longer counts as free, and the banner
            // stays hidden because nothing is locked.
            EngineHost.Run(1f);
            Assert.False(CurrentCombination().FreeVersion);
            manager.ShowFreeVersionBannerIfLocked();
            Assert.False(ui.FreeVersionBanner.gameObject.activeSelf);
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void AStoredPurchasePassesOnlyUntouchedAndOnTheDeviceThatStoredIt()
        {
            // Nothing is stored at the start, so the check fails; it also fails for a product
            // other than the one stored.
            Assert.False(IAPValidator.CheckPurchase("FullVersion"));
            IAPValidator.StorePurchase("FullVersion");
            string iv = PlayerPrefs.GetString(StoredIV), text = PlayerPrefs.GetString(StoredText);
            Assert.True(IAPValidator.CheckPurchase("FullVersion"));
            Assert.False(IAPValidator.CheckPurchase("OtherProduct"));

            // Storing again writes a different IV and a different text, and the new pair still
            // checks true.
            IAPValidator.StorePurchase("FullVersion");
            Assert.NotEqual(iv, PlayerPrefs.GetString(StoredIV));
            Assert.NotEqual(text, PlayerPrefs.GetString(StoredText));
            Assert.True(IAPValidator.CheckPurchase("FullVersion"));

            string stored = PlayerPrefs.GetString(StoredText);
            // The first character is swapped between A and B so that the value changes whatever it
            // was. A single changed character already fails the check.
            PlayerPrefs.SetString(StoredText, (stored[0] == 'A' ? "B" : "A") + stored.Substring(1));
            Assert.False(IAPValidator.CheckPurchase("FullVersion"));
            PlayerPrefs.SetString(StoredText, "not a purchase");
            Assert.False(IAPValidator.CheckPurchase("FullVersion"));

            PlayerPrefs.SetString(StoredText, stored);
            // The record is tied to the device identifier. A different identifier fails, and null
            // brings back the default under which it was stored.
            EngineHost.DeviceUniqueIdentifier = "another-device";
            Assert.False(IAPValidator.CheckPurchase("FullVersion"));
            EngineHost.DeviceUniqueIdentifier = null;
            Assert.True(IAPValidator.CheckPurchase("FullVersion"));

            // Without the IV key the record no longer checks.
            PlayerPrefs.DeleteKey(StoredIV);
            Assert.False(IAPValidator.CheckPurchase("FullVersion"));
        }

        [Fact]
        public void FreeAndFullIgnoreTheUnlockAndFreemiumFollowsIt()
        {
            // Free always gives the free types and Full always gives all types, whatever is
            // stored. Freemium alone follows the stored purchase: it is not free while the
            // purchase exists and is free again after ForgetPurchase.
            var config = Scenes.Object<VersionConfig>("VersionConfig");
            config.FreeVersionTypes = Scenes.FreeTypes;
            IAPValidator.StorePurchase("FullVersion");

            config.Version = GameVersion.Free;
            Assert.True(VersionConfig.IsFree);
            Assert.Equal(Scenes.FreeTypes, VersionConfig.Types);
            config.Version = GameVersion.Full;
            Assert.False(VersionConfig.IsFree);
            Assert.Equal(ProductConfig.AllTypes, VersionConfig.Types);
            config.Version = GameVersion.Freemium;
            Assert.False(VersionConfig.IsFree);
            IAPValidator.ForgetPurchase("FullVersion");
            Assert.True(VersionConfig.IsFree);
            Assert.Equal(Scenes.FreeTypes, VersionConfig.Types);
        }
    }
}
