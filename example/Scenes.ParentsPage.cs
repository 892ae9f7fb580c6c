/*
 * Builds the main scene's parents area and hands the page to MainScene. A UI canvas holds the
 * ParentsPage component. Its open and close buttons call Open and Close, and two feeding events
 * drive it: Hide when the crane starts toward the roof, and Show once the view has scrolled back
 * to the garbage screen. A separate world-space tab follows, with a webViewParents component, a
 * close object and a hint; the tab disables the page canvas and the hint while open. A back button
 * handler is created last.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The parents page panel with its web view and open/close buttons, the older parents tab (webViewParents) kept
        /// just off the top edge with its close button and the objects it hides while open, and the back button handler.
        /// </summary>
        static partial void BuildParentsPage(MainScene scene)
        {
            var canvas = new GameObject("ParentsPageCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            // The blocker is created before the background, so as an earlier sibling it draws
            // behind it. It starts disabled and half-transparent black.
            var blocker = UI<Image>("TouchBlocker", canvas.transform);
            blocker.color = new Color(0f, 0f, 0f, 0.5f);
            blocker.enabled = false;
            var background = UI<Image>("Background", canvas.transform);
            background.sprite = new Sprite("parents_page_background");
            var open = UI<Button>("OpenButton", background.transform);
            open.gameObject.AddComponent<Image>().sprite = new Sprite("parents_page_tab");
            var close = UI<Button>("CloseButton", background.transform);
            close.gameObject.AddComponent<Image>().sprite = new Sprite("close_button");
            var page = canvas.AddComponent<ParentsPage>();
            page.HiddenHeight = -100f;
            page.ClosedHeight = 80f;
            page.OpenHeight = 1000f;
            // All four transitions share one ease-in-out curve. Open and close take 0.6 s, show
            // and hide take 0.4 s.
            page.Opening = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f);
            page.Closing = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f);
            page.Showing = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f);
            page.Hiding = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f);
            page.URL = "http://parents.example/parents";
            page.TouchBlocker = blocker;
            page.Background = (RectTransform)background.transform;
            page.WebView = Object<UniWebView>("ParentsPageWebView", canvas.transform);
            open.onClick.AddListener(page.Open);
            close.onClick.AddListener(page.Close);
            // Both listeners read scene.Feeding, so an earlier builder must already have set it;
            // Main calls BuildGarbageScreen first.
            scene.Feeding.OnCraneStartsMovingToRoof.AddListener(page.Hide);
            scene.Feeding.OnFinishedScrollingToGarbage.AddListener(page.Show);
            // Stored on MainScene so that builders running after this one can reach the page.
            scene.ParentsPage = page;

            var tab = Object("ParentsTab");
            tab.AddComponent<SpriteRenderer>().sprite = new Sprite("parents_tab");
            var tabCollider = tab.AddComponent<BoxCollider>();
            // A centre of -0.6 with a width of 1.2 spans x from -1.2 to 0. The clickable area
            // therefore ends at the tab's origin and extends to its left.
            tabCollider.center = new Vector3(-0.6f, 0f, 0f);
            tabCollider.size = new Vector3(1.2f, 1.2f, 0.2f);
            tab.AddComponent<AudioSource>();
            tab.AddComponent<UniWebView>();
            var tabClose = Object("ParentsTabClose");
            tabClose.AddComponent<SpriteRenderer>().sprite = new Sprite("close_button");
            var closeCollider = tabClose.AddComponent<BoxCollider>();
            // In the same way, this collider spans x from -1 to 0 and y from -1 to 0, a unit
            // square below and left of the object's origin.
            closeCollider.center = new Vector3(-0.5f, -0.5f, 0f);
            closeCollider.size = new Vector3(1f, 1f, 0.2f);
            // The close object starts inactive and is handed to the tab's component as closeButton
            // below.
            tabClose.SetActive(false);
            var hint = Object("ParentsTabHint");
            hint.AddComponent<SpriteRenderer>().sprite = new Sprite("parents_tab_hint");
            hint.SetActive(false);
            var parents = tab.AddComponent<webViewParents>();
            parents.clickSound = new AudioClip("click", 0.2f);
            parents.url = "http://parents.example/parents";
            parents.closeButton = tabClose;
            // These are the objects the tab disables while open: the whole parents-page canvas and
            // the hint.
            parents.DisableWhenOpen = new[] { canvas, hint };
            parents.SendTrackingEvent = "ParentsPageOpened";

            // The back button handler is created at the root with no parent.
            Object<BackButtonHandler>("BackButtonHandler").BackSound = "Back";
        }
    }

    public partial class MainScene
    {
        /// <summary>
        /// Set by BuildParentsPage after the page's fields and listeners are in place.
        /// </summary>
        public ParentsPage ParentsPage;
    }
}
