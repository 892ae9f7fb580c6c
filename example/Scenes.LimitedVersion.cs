/*
 * Builds the free and full version part of the main scene. It creates a purchase controller with
 * the full-version product id, and a canvas whose LimitedVersionUI holds the free-version banner,
 * the big panel and five message panels. A LimitedVersionManager then takes that UI. The manager
 * is joined to scene.Feeding and scene.BadgeBook, so BuildGarbageScreen must have set both before
 * this runs.
 */
using Elnetec;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    /// <summary>
    /// The free and full version part of the main scene: the store listener with its product, and the limited
    /// version manager with its banner, big panel, press-and-hold buy and restore buttons and message panels.
    /// </summary>
    public static partial class Scenes
    {
        public const string FullVersionProductId = "com.elnetec.recycling.fullversion";

        static partial void BuildLimitedVersion(MainScene scene)
        {
            scene.InAppPurchase = Object<InAppPurchaseController>("InAppPurchaseController");
            scene.InAppPurchase.ProductId = FullVersionProductId;

            var canvas = new GameObject("LimitedVersionCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var ui = canvas.AddComponent<LimitedVersionUI>();

            var banner = UI<Image>("FreeVersionBanner", canvas.transform);
            banner.sprite = new Sprite("free_version_banner");
            ui.FreeVersionBanner = (RectTransform)banner.transform;
            // The banner sits at y -90 with an offscreen offset of 300 on y, and it moves in and
            // out over half a second each.
            ui.FreeVersionBanner.anchoredPosition = new Vector2(0f, -90f);
            ui.FreeVersionBannerOffscreenOffset = new Vector2(0f, 300f);
            ui.FreeVersionBannerMoveIn = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.5f);
            ui.FreeVersionBannerMoveOut = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.5f);
            // This button opens the manager's panel once the listener is added below.
            var bannerButton = banner.gameObject.AddComponent<Button>();

            var bigPanel = UI<RectTransform>("BigPanel", canvas.transform).gameObject;
            ui.BigPanel = bigPanel;
            // The background button covers the screen behind the window with half-transparent
            // black.
            ui.BigPanelBackgroundButton = UI<Button>("Background", bigPanel.transform);
            ui.BigPanelBackgroundButton.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            var window = UI<Image>("Window", bigPanel.transform);
            window.sprite = new Sprite("full_version_panel");
            ui.BigPanelCloseButton = UI<Button>("CloseButton", window.transform);
            ui.BigPanelCloseButton.gameObject.AddComponent<Image>().sprite = new Sprite("close_button");
            ui.PriceLabel = UI<Text>("PriceLabel", window.transform);
            // Buy and restore need a three-second hold, set in PressAndHoldButton, which is longer
            // than the one-second hold of the more-games banner.
            ui.BuyButton = PressAndHoldButton("BuyButton", window.transform);
            ui.RestoreButton = PressAndHoldButton("RestoreButton", window.transform);

            ui.FullVersionUnlockedPanel = MessagePanel("FullVersionUnlockedPanel", canvas.transform, "Full version unlocked");
            ui.NoPreviousPurchasePanel = MessagePanel("NoPreviousPurchasePanel", canvas.transform, "No previous purchase");
            ui.PurchaseFailedPanel = MessagePanel("PurchaseFailedPanel", canvas.transform, "Purchase failed");
            ui.NoInternetPanel = MessagePanel("NoInternetPanel", canvas.transform, "No internet");
            ui.PleaseWaitPanel = MessagePanel("PleaseWaitPanel", canvas.transform, "Please wait");
            // Each message panel is shown for three seconds.
            ui.MessageShowDuration = 3f;

            var manager = Object<LimitedVersionManager>("LimitedVersionManager");
            manager.UI = ui;
            bannerButton.onClick.AddListener(manager.ShowPanel);
            scene.Feeding.LimitedVersionManager = manager;
            // The feeding manager is told to show the free-version banner after every round.
            scene.Feeding.ShowFreeVersionBannerAfterEveryRound = true;
            // A normal purchase and a silent one trigger the same two handlers in the same order.
            // The current bin combination is replaced first, and then the badge book's bin cells
            // are rebuilt.
            manager.OnSuccessfulPurchase.AddListener(scene.Feeding.ReplaceCurrentTrashBinCombinationWithNewRandomCombination);
            manager.OnSuccessfulPurchaseSilent.AddListener(scene.Feeding.ReplaceCurrentTrashBinCombinationWithNewRandomCombination);
            manager.OnSuccessfulPurchase.AddListener(scene.BadgeBook.RecreateTrashBinCells);
            manager.OnSuccessfulPurchaseSilent.AddListener(scene.BadgeBook.RecreateTrashBinCells);
        }

        /// <summary>
        /// Each button gets an Image whose sprite has the button's own name.
        /// </summary>
        private static PressAndHoldButton PressAndHoldButton(string name, Transform parent)
        {
            var button = UI<PressAndHoldButton>(name, parent);
            button.gameObject.AddComponent<Image>().sprite = new Sprite(name);
            button.RequiredDuration = 3f;
            return button;
        }

        /// <summary>
        /// A message panel is an Image with one Text child that shows the message.
        /// </summary>
        private static GameObject MessagePanel(string name, Transform parent, string message)
        {
            var panel = UI<Image>(name, parent);
            panel.sprite = new Sprite("message_panel");
            UI<Text>("Text", panel.transform).text = message;
            return panel.gameObject;
        }
    }

    public partial class MainScene
    {
        public InAppPurchaseController InAppPurchase;
    }
}
