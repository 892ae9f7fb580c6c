/*
 * Slides a panel and optional close button in from a screen edge and shows an embedded web page,
 * then slides them back out. Update raycasts each mouse press against the panel and close button
 * and toggles through HandleButton, which starts OpenWebView or CloseWebView. Opening can wait
 * waitTime seconds and goes on only while the press is still held. isOpen and isAnimating are
 * shared by both coroutines so overlapping toggles are dropped. Close, a page message with path
 * "close", and a failed load all force a close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Daltara.Stickers;
using UnityEngine.UI;
using Elnetec;

public class webViewParents : MonoBehaviour
{
    UniWebView _webView;
    Ray ray;
    RaycastHit hit;

    bool isActivated = false;
    Vector3 startPosition;
    /// <summary>
    /// Hidden close-button spot just above the viewport top (y 1.1) and its shown spot at the top
    /// edge (y 1), both 3 units from the camera.
    /// </summary>
    Vector3 startPositionClose, targetPositionClose;

    public AudioClip clickSound;

    public WWW www;
    public bool wwwIsLoading;

    public string url;

    /// <summary>
    /// True while either coroutine runs; both return at once when it is set, so repeated toggles
    /// mid-slide are ignored.
    /// </summary>
    bool isAnimating;
    bool isOpen;

    public float durationSlide = 0.75f, durationCloseSlide = 1f;

    public GameObject closeButton;
    public GameObject oldButton;
    /// <summary>
    /// False parks the panel just above the top edge and slides it down to the bottom edge; true
    /// parks it just below the bottom and slides it up to the top.
    /// </summary>
    public bool isDown = false;
    public GameObject[] DisableWhenOpen;
    /// <summary>
    /// Each DisableWhenOpen object's activeSelf, recorded when opening and restored when closing.
    /// </summary>
    private Dictionary<GameObject, bool> disableWhenOpenOriginalState = new Dictionary<GameObject, bool>();
    public string SendTrackingEvent;

    AudioSource audioSource;
    public bool isPressing = false;

    /// <summary>
    /// Whole seconds a press must be held before the panel opens; 0 or less opens at once.
    /// </summary>
    public int waitTime = 3;
    public bool childLockInProgress = false;

    void Awake()
    {
        // Viewport x 1 is the right edge; y 1.015 or -0.015 places the panel slightly outside the
        // view, 0.7 units from the camera.
        if (!isDown)
            startPosition = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1.015f, 0.7f));
        else
            startPosition = Camera.main.ViewportToWorldPoint(new Vector3(1f, -0.015f, 0.7f));
        transform.position = startPosition;

        startPositionClose = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1.1f, 3));
        targetPositionClose = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 3));

        if (closeButton)
        {
            closeButton.transform.position = startPositionClose;
        }

        audioSource = GetComponent<AudioSource>();
        if (audioSource && clickSound)
            audioSource.clip = clickSound;
    }
    // Use this for initialization
    void Start ()
    {
        // Start needs a UniWebView component on this same GameObject.
        _webView = GetComponent<UniWebView>();
        _webView.SetShowSpinnerWhenLoading(false);
        _webView.backButtonEnable = false;
        _webView.OnReceivedMessage += OnReceivedMessage;
        _webView.OnLoadComplete += OnLoadComplete;
    }

    void OnDisable()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Input.GetMouseButtonDown(0))
        {
            // Set on every press, even one that misses this object, and read by OpenWebView after
            // its wait.
            isPressing = true;
            if( Physics.Raycast(ray, out hit) )
            {
                if (hit.collider.gameObject == gameObject)
                {
                    HandleButton();
                }
                if (closeButton && hit.collider.gameObject == closeButton)
                {
                    HandleButton();
                }
            }
        }
        if (Input.GetMouseButtonUp(0)) {
            isPressing = false;
            // Releasing during the hold wait stops the pending OpenWebView, so a short tap does
            // not open the panel.
            if (childLockInProgress) {
                StopAllCoroutines();
                childLockInProgress = false;
            }
        }

        // GetKey stays true every frame the key is held, but only the first close starts; later
        // frames hit the isAnimating guard.
        if (Input.GetKey("escape") && isOpen)
        {
            HandleButton();
        }
    }

    void HandleButton()
    {
        // The coroutine runs to its first yield inside StartCoroutine, so isAnimating is already
        // set before the next frame.
        if (!isOpen)
            StartCoroutine(OpenWebView());
        else
            StartCoroutine(CloseWebView());
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        Debug.Log("UniWebView messsage: " + message.rawMessage);
        if (string.Equals(message.path, "close"))
        {
            Close();
        }
    }

    public void Close()
    {
        // Stopping running coroutines and clearing isAnimating lets a close cut short an opening
        // slide, provided isOpen is already true.
        StopAllCoroutines();
        isAnimating = false;

        StartCoroutine(CloseWebView());
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (!success)
        {
            Close();
        }
    }

    IEnumerator OpenWebView()
    {
        // Drops the request if already open or mid-slide.
        if (isOpen || isAnimating)
            yield break;

        if (waitTime > 0) {
            childLockInProgress = true;
            yield return new WaitForSeconds(waitTime);
            childLockInProgress = false;
            // Opens only if the button is still held after the wait.
            if (!isPressing)
                yield break;
        }

        if (!string.IsNullOrEmpty(SendTrackingEvent)) {
            AnalyticsTracker.TrackEvent(SendTrackingEvent);
        }

        // Records fresh states on each open so closing restores what was active just before.
        disableWhenOpenOriginalState.Clear();
        if (DisableWhenOpen.Length > 0)
        {
            foreach (var element in DisableWhenOpen)
            {
                disableWhenOpenOriginalState[element] = element.activeSelf;
                element.SetActive(false);
            }
        }

        isAnimating = true;
        isOpen = true;

        if (audioSource)
            audioSource.Play();

        // A query string is appended, so url must not already contain one.
        _webView.url = url + "?icb=1&l=" + Elnetec.Localization.LanguageCode.Current;
        _webView.Load();

        Vector3 targetPosition = new Vector3(transform.position.x, 1, transform.position.z) ;
        if (!isDown)
            targetPosition = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.0f, 0.7f));
        else
            targetPosition = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0.7f));

        float endTime;

        endTime = Time.time + durationSlide;
        while (Time.time < endTime)
        {
            var timeLeft = endTime - Time.time;
            // timeLeft is used directly as Lerp's t and clamped to 0 to 1; with durationSlide 0.75
            // the first frame puts the panel a quarter of the way to its target, then it moves at
            // one unit of t per second.
            transform.position = Vector3.Lerp(targetPosition, startPosition, timeLeft);
            yield return 0;
        }
        // Snaps to the exact target, since the loop stops a frame short.
        transform.position = targetPosition;

        if (closeButton)
        {
            closeButton.SetActive(true);
            endTime = Time.time + durationCloseSlide;
            while (Time.time < endTime)
            {
                var timeLeft = endTime - Time.time;
                closeButton.transform.position = Vector3.Lerp(targetPositionClose, startPositionClose, timeLeft);
                yield return 0;
            }
            closeButton.transform.position = targetPositionClose;
        }

        // The page is shown only after both slides have finished.
        _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);

        isAnimating = false;
    }

    IEnumerator CloseWebView()
    {
        // Ignores a close when not open or mid-slide.
        if (!isOpen || isAnimating)
            yield break;

        isAnimating = true;

        if (audioSource)
            audioSource.Play();

        _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        // Loading an empty HTML string clears the page so it is not left behind when the panel
        // reopens.
        _webView.LoadHTMLString(string.Empty, string.Empty);

        // Slides back from wherever the panel is now, which can be partway along if an opening
        // slide was cut short.
        Vector3 currentPosition = transform.position;

        float endTime;

        if (closeButton)
        {
              endTime = Time.time + durationCloseSlide;
              while (Time.time < endTime)
              {
                  var timeLeft = endTime - Time.time;
                  // Reverses the opening slide: with durationCloseSlide 1, t runs from 1 down to
                  // 0, moving the button from its shown spot to its hidden one.
                  closeButton.transform.position = Vector3.Lerp(startPositionClose, targetPositionClose, timeLeft);
                  yield return 0;
              }
              closeButton.transform.position = startPositionClose;
              closeButton.SetActive(false);
        }
        
        endTime = Time.time + durationSlide;
        while (Time.time < endTime)
        {
            var timeLeft = endTime - Time.time;
            transform.position = Vector3.Lerp(startPosition, currentPosition, timeLeft);
            yield return 0;
        }

        transform.position = startPosition;

        isAnimating = false;
        // isOpen is cleared only after the slide ends, so a toggle during the close is dropped.
        isOpen = false;

        if (DisableWhenOpen.Length > 0)
        {
            foreach (var element in DisableWhenOpen)
            {
                // Objects with no recorded state are made active.
                var originalState = true;
                if (disableWhenOpenOriginalState.ContainsKey(element)) {
                    originalState = disableWhenOpenOriginalState[element];
                }
                element.SetActive(originalState);
            }
        }
    }
}
