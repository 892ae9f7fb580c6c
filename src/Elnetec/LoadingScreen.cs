/*
 * Shows a transition screen while a scene loads. It fades its image, text and background in, loads
 * the target scene, then stays up until a minimum time has passed and all handed-out tokens are
 * returned before fading out. The static LoadLevel stores the target, the mode and a callback in
 * static fields and loads the "LoadingScreen" scene. The instance in that scene registers itself
 * in Awake and runs LoadingCoroutine from Start. Requests made while a screen is current are
 * queued on its LoadingScreenDisappeared event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Elnetec
{
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in LoadingCoroutine before the fade-out; while non-null, new
    /// requests wait for this screen to disappear.
    /// </summary>
    private static LoadingScreen _CurrentLoadingScreen;
    public static LoadingScreen CurrentLoadingScreen { get { return _CurrentLoadingScreen; } }

    public GameObject[] LoadingScreenGameObjects;
    public Image ImageToAnimateColor;
    public Text TextToAnimateColor;
    public Image Background;

    public Color BackgroundFadeInFromColor = Color.clear;
    public Color BackgroundFadeOutToColor = Color.clear;

    public float MinimumDisplayTime = 4f;
    public float ColorFadeDuration = 0.5f;
    public AnimationCurve ColorFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Zero or negative disables the timeout, so the screen waits as long as any token is
    /// outstanding.
    /// </summary>
    public float MaxWaitTimeForTokenHandIns = -1f;

    /// <summary>
    /// These statics carry a request across the scene load, because the instance that reads them
    /// exists only once the "LoadingScreen" scene has loaded.
    /// </summary>
    public static bool DoAdditive;

    public static bool SkipMinimumDisplayTime;
    public static string SceneToLoad = "Main";
    /// <summary>
    /// Empty means nothing to unload; it is filled only for additive loads.
    /// </summary>
    public static string SceneToUnload = string.Empty;

    private static Action callback;

    public bool DebugLoadingScreen = false;

    public event Action<string> SceneLoadedEvent;
    public event Action<string> LoadingScreenDisappeared;

    /// <summary>
    /// Created lazily on first access.
    /// </summary>
    private HashSet<object> tokensHandedOut
    {
        get
        {
            if (_tokensHandedOut == null)
                _tokensHandedOut = new HashSet<object>();
            return _tokensHandedOut;
        }
    }
    private HashSet<object> _tokensHandedOut;

    private Color backgroundOriginalColor;
    private Color imageFadeOutColor;
    private Color imageFadeInColor;

    private Color textFadeOutColor;
    private Color textFadeInColor;

    private void Awake()
    {
        // Kept alive through the Single-mode load of the target scene, then destroyed explicitly
        // at the end of LoadingCoroutine.
        foreach (var loadingScreenGameObject in LoadingScreenGameObjects)
            DontDestroyOnLoad(loadingScreenGameObject);

        _CurrentLoadingScreen = this;

        // Remembers the designed colors as fade-in targets and starts each element hidden: the
        // background at BackgroundFadeInFromColor, and the image and text at their own RGB with
        // alpha 0.
        backgroundOriginalColor = Background.color;
        Background.color = BackgroundFadeInFromColor;

        imageFadeInColor = ImageToAnimateColor.color;
        imageFadeOutColor = new Color(imageFadeInColor.r, imageFadeInColor.g, imageFadeInColor.b, 0f);
        ImageToAnimateColor.color = imageFadeOutColor;

        textFadeInColor = TextToAnimateColor.color;
        textFadeOutColor = new Color(textFadeInColor.r, textFadeInColor.g, textFadeInColor.b, 0f);
        TextToAnimateColor.color = textFadeOutColor;

    }

    void Start()
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("LoadingScreen"));

        Application.backgroundLoadingPriority = ThreadPriority.High;
        
        // SceneToLoad was set by the static LoadLevel before this scene was loaded.
        LoadLevel(SceneToLoad);
    }
    
    public static void LoadLevelWithLoadingScreen(string name, bool doAdditive = false, Action callback = null)
    {
		Debug.Log ("loading level with loadingscreen: " + Time.frameCount + ", " + Time.realtimeSinceStartup);
        // With no screen current the load starts now; otherwise each call adds its own handler,
        // which runs after the current screen has faded out.
        if (CurrentLoadingScreen == null)
            LoadLevel(name, doAdditive, callback);
        else
            CurrentLoadingScreen.LoadingScreenDisappeared += (_) => LoadLevel(name, doAdditive, callback);
    }

    private static void LoadLevel(string name, bool doAdditive=false, Action callback = null)
    {
        SceneToLoad = name;
        DoAdditive = doAdditive;

        LoadingScreen.callback = callback;

        var mode = LoadSceneMode.Single;

        // In additive mode the active scene is recorded so LoadingCoroutine can unload it; in
        // Single mode Unity replaces it when the loading scene loads.
        SceneToUnload = string.Empty;
        if (doAdditive)
        {
            SceneToUnload = SceneManager.GetActiveScene().name;
            mode = LoadSceneMode.Additive;
        }

        SceneManager.LoadScene("LoadingScreen", mode);

		Debug.Log ("Scenemanager loadscene started: " + Time.frameCount + ", " + Time.realtimeSinceStartup + ", mode: " + mode);

    }

    public void LoadLevel(string name)
    {
        StartCoroutine(LoadingCoroutine(name));
    }

    public object GetLoadingToken()
    {
        // A new GUID string each time, so only tokens handed out here match entries in the set.
        var token = Guid.NewGuid().ToString();
        tokensHandedOut.Add(token);

        if (DebugLoadingScreen)
            Debug.Log(string.Format("LoadingScreen token handed out: {0}\nCurrently amount of handed out tokens: {1}", token, tokensHandedOut.Count));

        return token;
    }


    /// <summary>
    /// An unknown or repeated token only logs a warning and leaves the set unchanged.
    /// </summary>
    public void HandInLoadingToken(object token)
    {
        if (tokensHandedOut.Contains(token))
        {
            tokensHandedOut.Remove(token);
            if (DebugLoadingScreen)
                Debug.Log(string.Format("LoadingScreen token handed in: {0}\nCurrently amount of handed out token: {1}", token, tokensHandedOut.Count));
        }
        else Debug.LogWarning(string.Format("Token {0} handed in, but it is either not a proper token or have already been handed in", token));
    }

    private IEnumerator LoadingCoroutine(string sceneName)
    {
        // The minimum display period counts from here, so it includes unloading and the fade-in.
        float startTime = Time.time;

        if (!string.IsNullOrEmpty(SceneToUnload))
        {
            yield return SceneManager.UnloadSceneAsync(SceneToUnload);
            Debug.Log("Finished unloading scene: " + SceneToUnload);
        }
            
        // The fade-in finishes before the target scene starts loading.
        yield return StartCoroutine(AnimateIn());

        var mode = DoAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single;
        var loadingLevel = SceneManager.LoadSceneAsync(sceneName, mode);
        Debug.Log("Loading scene started: " + sceneName + ", mode: " + mode);
        
        if (string.IsNullOrEmpty(sceneName))
            yield break;

        while (!loadingLevel.isDone)
            yield return null;

        // Waits one extra frame after isDone before telling listeners that the scene has loaded.
        yield return null;

        if (SceneLoadedEvent != null)
            SceneLoadedEvent(sceneName);

        if (callback != null)
            callback();

        float tokenHandInStartTime = Time.time;

        if(SkipMinimumDisplayTime)
        {
            Debug.Log("Skipping minimum time");
        }
        else
        {
            bool alreadyWarned = false;
            // The fade-in duration is added: with 4 and 0.5, the screen stays up until at least
            // 4.5 s after startTime before tokens are checked.
            var TotalMinimumDisplayTime = MinimumDisplayTime + ColorFadeDuration;
            while (Time.time - startTime < TotalMinimumDisplayTime)
            {
                if (!alreadyWarned)
                {
                    Debug.Log("Loading screen delayed in order to wait for the MinimumDisplayTime");
                    alreadyWarned = true;
                }

                yield return null;
            }
        }

        // Waits at least one frame. It then waits until every token is handed in or, when
        // MaxWaitTimeForTokenHandIns is positive, until that many seconds have passed since the
        // callback ran.
        do
        {
            yield return null;
            if(MaxWaitTimeForTokenHandIns > 0 && Time.time - tokenHandInStartTime > MaxWaitTimeForTokenHandIns)
            {
                Debug.LogError(string.Format("Reached timeout in loading screen, with {0} token(s) still to be handed in", tokensHandedOut.Count));
                break;
            }
        } while (tokensHandedOut.Count > 0);

        // Cleared before the fade-out, so calls to LoadLevelWithLoadingScreen from now on,
        // including those from LoadingScreenDisappeared handlers, load directly instead of
        // queueing.
        _CurrentLoadingScreen = null;

        if (CurrentLoadingScreen == null)
            yield return StartCoroutine(AnimateOut());

        if (LoadingScreenDisappeared != null)
            LoadingScreenDisappeared(sceneName);

        IntroManager.StartIntro();

        foreach (var loadingScreenGameObject in LoadingScreenGameObjects)
            Destroy(loadingScreenGameObject);

        // In additive mode the loading scene still exists alongside the target, so the target is
        // made active and the loading scene is unloaded explicitly.
        if (DoAdditive)
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            yield return SceneManager.UnloadSceneAsync("LoadingScreen");
        }
    }

    /// <summary>
    /// All three fades run at the same time over ColorFadeDuration, but only the background
    /// coroutine is awaited.
    /// </summary>
    private IEnumerator AnimateIn()
    {
        StartCoroutine(ImageToAnimateColor.AnimateColor(imageFadeInColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
        StartCoroutine(TextToAnimateColor.AnimateColor(textFadeInColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
        yield return StartCoroutine(Background.AnimateColor(backgroundOriginalColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
    }

    private IEnumerator AnimateOut()
    {
        StartCoroutine(ImageToAnimateColor.AnimateColor(imageFadeOutColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
        StartCoroutine(TextToAnimateColor.AnimateColor(textFadeOutColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
        yield return StartCoroutine(Background.AnimateColor(BackgroundFadeOutToColor, new CurveAndDuration(ColorFadeCurve, ColorFadeDuration)));
    }
}
}
