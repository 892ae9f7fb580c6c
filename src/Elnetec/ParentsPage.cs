/*
 * Drives a panel whose background height moves between hidden, closed and open heights, with a web
 * view shown only when fully open. Show, Hide, Open and Close each check the shared state field,
 * set it to Animating, start a height animation and let its completion callback set the resting
 * state, so each transition must finish before the next begins. Calls made mid-animation are
 * retried on later frames. The web view callbacks wired in Start feed back into Close.
 */
using Elnetec.Localization;
using Elnetec.Utilities;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elnetec
{
    public class ParentsPage : CustomComponent
    {
        #region --- Types ---
        /// <summary>
        /// Animating marks a transition in progress; the public methods will not start another
        /// while it is set.
        /// </summary>
        public enum State { Hidden, Closed, Open, Animating }
        #endregion

        // ---------------------------------------------------------------- //

        #region --- Inspector ---

        public State StartingState = State.Closed;
        [Header("Heights")]
        public float HiddenHeight = -100f;
        public float ClosedHeight;
        public float OpenHeight = 1000f;

        [Header("Events")]
        public UnityEvent OnShow;
        public UnityEvent OnOpen;
        public UnityEvent OnClose;
        public UnityEvent OnHide;

        [Header("Curves")]
        public CurveAndDuration Opening;
        public CurveAndDuration Closing;
        public CurveAndDuration Showing;
        public CurveAndDuration Hiding;

        [Header("URL")]
        public string URL;

        [Header("References")]
        public Image TouchBlocker;
        public RectTransform Background;
        public UniWebView WebView;

        [Header("Debug")]
        [SerializeField]
        private State state;
        #endregion

        // ---------------------------------------------------------------- //

        #region --- UnityEvents ---
        private void Start()
        {
            // Any StartingState other than Closed or Open, Animating included, falls through to
            // HiddenHeight below, though the state is stored as given.
            state = StartingState;
            float height = HiddenHeight;
            if (state == State.Closed)
                height = ClosedHeight;
            if (state == State.Open)
                height = OpenHeight;
            Background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            WebView.SetShowSpinnerWhenLoading(false);

            WebView.backButtonEnable = false;
            WebView.OnReceivedMessage += OnReceivedMessage;
            WebView.OnLoadComplete += OnLoadComplete;
            WebView.OnWebViewShouldClose += OnWebViewShouldClose;
            WebView.OnReceivedKeyCode += OnReceivedKeyCode;
        }

        private void OnReceivedKeyCode(UniWebView webView, int keyCode)
        {
            // Only key code 4, and only while Open, closes the page.
            if (state == State.Open && keyCode == 4)
                Close();
        }

        private void Update()
        {
        // It's possible that on iOS when the webview is full screen and the user's focus is not on something that uses the keyboard,
        // that pressing the Back button on the keyboard will trigger or WebView.OnReceivedKeyCode. So we catch it here instead.
            if (state == State.Open && Input.GetKeyDown(KeyCode.Escape))
                Close();
        }

        private bool OnWebViewShouldClose(UniWebView webView)
        {
            // Don't close the game when they press the back button. 
            return false;
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
        // A page message whose path is exactly "close" closes the panel; the comparison is
        // case-sensitive.
        if (string.Equals(message.path, "close"))
            Close();
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            // We don't really care if it loads, a failure is the same as a success to a user
            if (!success)
                Close();
        }
        #endregion

        // ---------------------------------------------------------------- //

        #region --- Animation Methods ---
        private void AnimateHeight(float targetHeight, CurveAndDuration curveAndDuration, Action completion = null)
        {
            // The animation starts from the current rendered height, so it interpolates from
            // wherever the background is now.
            float startingHeight = Background.rect.size.y;
            StartCoroutine(Utils.AnimationCoroutine(t =>
            {
                // LerpUnclamped lets curve values outside 0..1 overshoot: from 0 to 1000, t = 0.5
                // gives 500 and t = 1.1 gives 1100.
                float height = Mathf.LerpUnclamped(startingHeight, targetHeight, t);
                Background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }, curveAndDuration, completion));
        }
        #endregion

        // ---------------------------------------------------------------- //

        #region --- Public Methods ---
        [ContextMenu("Show")]
        public void Show()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (state == State.Animating)
            {
                // CallNextFrame re-enters Show later; if still Animating then, it defers again, so
                // the request waits out the current transition.
                CallNextFrame(Show);
                return;
            }

            // Show only acts from Hidden; from Closed or Open it does nothing.
            if (state == State.Hidden)
            {
                state = State.Animating;
                AnimateHeight(ClosedHeight, Showing, () =>
                {
                    state = State.Closed;
                    TouchBlocker.enabled = false;
                });
                // OnShow fires as the animation starts, not when it ends.
                if (OnShow != null)
                    OnShow.Invoke();
            }
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (state == State.Animating)
            {
                CallNextFrame(Hide);
                return;
            }

            // Hide works from Open or Closed; the web view is hidden so it does not stay drawn
            // over the screen.
            if (state == State.Open || state == State.Closed)
            {
                // Hide from Open goes straight to Hidden without raising OnClose.
                state = State.Animating;
                WebView.Hide();
                AnimateHeight(HiddenHeight, Hiding, () =>
                {
                    state = State.Hidden;
                    TouchBlocker.enabled = false;
                });
                if (OnHide != null)
                    OnHide.Invoke();
            }
        }

        [ContextMenu("Open")]
        public void Open()
        {
            // As in Show and Hide, the coroutine cannot start on an inactive object, so nothing
            // happens.
            if (!gameObject.activeInHierarchy)
                return;

            if (state == State.Animating)
            {
                CallNextFrame(Open);
                return;
            }

            // Open only acts from Closed, so a hidden panel must be shown first.
            if (state == State.Closed)
            {
                state = State.Animating;
                // The touch blocker stays on until a Closed or Hidden completion turns it off.
                TouchBlocker.enabled = true;
                // The query carries icb=1 and the current language code as l; loading starts while
                // the panel is still growing.
                WebView.url = URL + "?icb=1&l=" + LanguageCode.Current;
                Debug.Log("Parents page URL = " + WebView.url);
                WebView.Load();
                AnimateHeight(OpenHeight, Opening, () =>
                {
                    state = State.Open;
                    // The web view appears only once the panel reaches full height.
                    WebView.Show();
                });
                if (OnOpen != null)
                    OnOpen.Invoke();
            }
        }

        [ContextMenu("Close")]
        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (state == State.Animating)
            {
                CallNextFrame(Close);
                return;
            }

            if (state == State.Open)
            {
                state = State.Animating;
                // The page is hidden before the panel shrinks and its content is replaced, so the
                // next Open loads it again from URL.
                WebView.Hide();
                WebView.LoadHTMLString(string.Empty, string.Empty);
                AnimateHeight(ClosedHeight, Closing, () =>
                {
                    state = State.Closed;
                    TouchBlocker.enabled = false;
                });
                if (OnClose != null)
                    OnClose.Invoke();
            }
        } 
        #endregion
    }
}
