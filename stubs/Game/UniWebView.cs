// Stand-in for the UniWebView plug-in's web view component and message; not the real plug-in.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);

    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event ReceivedKeyCodeDelegate OnReceivedKeyCode;

    public string url;
    public bool backButtonEnable = true;

    private bool showSpinnerWhenLoading = true;
    private int loadCount;

    public bool IsShowing { get; private set; }
    public string CurrentHTML { get; private set; }

    public void SetShowSpinnerWhenLoading(bool show)
    {
        showSpinnerWhenLoading = show;
    }

    /// <summary>
    /// Fetches url with UnityWebRequest; the plug-in loads it into a native view instead.
    /// </summary>
    public void Load()
    {
        StartCoroutine(LoadCoroutine(url, ++loadCount));
    }

    private IEnumerator LoadCoroutine(string requestUrl, int load)
    {
        using var www = UnityWebRequest.Get(requestUrl);
        yield return www.SendWebRequest();
        // A later Load or LoadHTMLString has replaced this page, so its result is dropped.
        if (load != loadCount)
        {
            yield break;
        }
        var success = !www.isNetworkError && !www.isHttpError;
        CurrentHTML = success ? www.downloadHandler.text : null;
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, success, success ? null : www.error);
        }
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        // Reports success at once; the plug-in reports OnLoadComplete only after its view finishes
        // loading.
        loadCount++;
        CurrentHTML = htmlString;
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, true, null);
        }
    }

    /// <summary>
    /// Calls finishAction at once, ignoring fade, edge and duration; the plug-in calls it after its
    /// transition.
    /// </summary>
    public void Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        IsShowing = true;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        IsShowing = false;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    // The page sends a message such as "uniwebview://close?a=b".
    public void ReceiveMessage(string rawMessage)
    {
        if (OnReceivedMessage != null)
        {
            OnReceivedMessage(this, new UniWebViewMessage(rawMessage));
        }
    }

    // The device reports a key press, e.g. 4 for the Android back key.
    public void ReceiveKeyCode(int keyCode)
    {
        if (OnReceivedKeyCode != null)
        {
            OnReceivedKeyCode(this, keyCode);
        }
    }

    // The device asks to close the web view; it closes (hides) unless a handler answers false.
    public bool RequestClose()
    {
        var shouldClose = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
        if (shouldClose)
        {
            Hide();
        }
        return shouldClose;
    }
}

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        var rest = rawMessage ?? string.Empty;
        var schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        rest = schemeEnd < 0 ? rest : rest.Substring(schemeEnd + 3);
        var queryStart = rest.IndexOf('?');
        // Only the path is parsed; the plug-in's message also gives the scheme and the query
        // arguments.
        path = Uri.UnescapeDataString(queryStart < 0 ? rest : rest.Substring(0, queryStart));
    }

    public string rawMessage { get; }
    public string path { get; }
}
