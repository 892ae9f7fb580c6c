/*
 * Handles the Escape key, which is also the Android back button, on editor, Android and Metro
 * platforms. One surviving instance persists across scenes. A press either quits the game or loads
 * "Main" through the loading screen. A latch allows only one press per scene change, and it is
 * cleared whenever a scene loads or unloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

namespace Elnetec {
public class BackButtonHandler : MonoBehaviour {
    public bool DebugOutput;
    public string BackSound;

    public static BackButtonHandler Instance;
    /// <summary>
    /// Latch that stops repeated presses from acting again before the next scene load or unload
    /// clears it.
    /// </summary>
    bool backButtonWasHandled;
    
    private void Awake() {
        // This check comes before the singleton check, so on other platforms no instance is ever
        // registered.
        if (!onSupportedPlatform()) {
            if (DebugOutput) Debug.LogWarning("[BackButtonHandler] Not on supported platform, removing this game object");
            Destroy(gameObject);
            return;
        }

        if (Instance != null) {
            if (DebugOutput) Debug.LogWarning("[BackButtonHandler] Two BackButtonHandlers, this is not supported! Destroying second one");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Only the surviving instance subscribes, so a destroyed duplicate leaves no handlers
        // behind.
        SceneManager.sceneLoaded += SceneWasLoaded;
        SceneManager.sceneUnloaded += SceneWasUnloaded;
    }

    bool onSupportedPlatform() {
        RuntimePlatform plat = Application.platform;
        // Matching on the enum name catches every editor variant, such as WindowsEditor or
        // OSXEditor.
        if (plat.ToString().Contains("Editor")) { // Should work fine in editor
            return true;
        }

        if (Application.platform == RuntimePlatform.Android) { // Obviously supported on Android
            return true;
        }
        
        if (Application.platform.ToString().IndexOf("MetroPlayer") >= 0) { // Seems to work on metro win8 too
            return true;
        }

        return false;
    }

    // Update is called once per frame
    void Update () {
        if (!backButtonWasHandled && Input.GetKeyDown(KeyCode.Escape) && onSupportedPlatform()) {
            if (DebugOutput) Debug.Log("[BackButtonHandler] Back click detected, active scene name: " + SceneManager.GetActiveScene().name);
            backButtonWasHandled = true;

            if (!string.IsNullOrEmpty(BackSound)) MasterAudio.PlaySound(BackSound);

            // With no IntroManager in the scene, or while the intro is showing, back quits;
            // anywhere else it returns to "Main".
            if (!IntroManager.Instance || IntroManager.Instance.IsIntro) {
                QuitGame();
            } else {
                LoadingScreen.LoadLevelWithLoadingScreen("Main");
            }
        }
    }

    void QuitGame() {
        if (DebugOutput) Debug.Log("[BackButtonHandler] Quitting the game");
        Application.Quit();
    }

    void SceneWasLoaded(Scene scene, LoadSceneMode m) {
        backButtonWasHandled = false;
    }

    void SceneWasUnloaded(Scene scene) {
        backButtonWasHandled = false;
    }
}
}
