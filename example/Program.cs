using System;
using System.Linq;
using Elnetec;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elnetec.Example
{
    /// <summary>
    /// The host: plays the engine's part to start the game on the stand-in, and prints what happens.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            EngineHost.Reset();
            EngineHost.EchoToConsole = args.Contains("--log");
            Scenes.RegisterAll();
            SceneManager.sceneLoaded += (scene, mode) => Say("scene loaded: " + scene.name + " (" + mode + ")");
            SceneManager.sceneUnloaded += scene => Say("scene unloaded: " + scene.name);

            SceneManager.LoadScene("Splash");
            EngineHost.Step();
            Say("splash shown, quality level " + QualitySettings.GetQualityLevel() + ", target frame rate " + Application.targetFrameRate);

            EngineHost.RunUntil(() => Elnetec.LoadingScreen.CurrentLoadingScreen != null);
            Say("loading screen up, loading " + Elnetec.LoadingScreen.SceneToLoad);
            EngineHost.RunUntil(() => IntroManager.Instance != null && IntroManager.Instance.IsIntro);
            Say("loading screen gone: " + (UnityEngine.Object.FindObjectOfType<Elnetec.LoadingScreen>() == null) + "; intro started");
            Say("active scene: " + SceneManager.GetActiveScene().name + "; open scenes: "
                + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
            foreach (var message in EngineHost.Messages.Where(m => m.Key != "Log"))
                Say(message.Key + ": " + message.Value);
        }

        private static void Say(string text)
        {
            Console.WriteLine(string.Format("[{0,6:0.00}s] {1}", Time.time, text));
        }
    }
}
