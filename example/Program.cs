/*
 * Runs the game without a window, frame by frame, and prints a timestamped line at each
 * checkpoint. Main prepares the host and the scenes and loads Splash. It then alternates between
 * advancing time with EngineHost.Step, Run and RunUntil and reading the live objects it waits for:
 * the loading screen, the intro, the bins and the products. The intro is passed with two clicks on
 * its play button, and Drag moves the first product into the bin of the same type. Each RunUntil
 * waits on something the step before it started, so the steps must keep their order.
 */
using System;
using System.Linq;
using Elnetec;
using UnityEngine;
using UnityEngine.EventSystems;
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
            // The content host is always looked for on this machine, where the README starts its stand-in.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ELNETEC_HOST_MAP")))
                Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", "content.example=http://127.0.0.1:8087");
            EngineHost.Reset();
            EngineHost.EchoToConsole = args.Contains("--log");
            Scenes.RegisterAll();
            // The handlers are added before the first LoadScene so that the Splash load itself is
            // reported.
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

            var intro = IntroManager.Instance;
            // The first click comes right after the intro starts, while its banner is still moving
            // in. The second click comes two seconds later, and the two printed results can be
            // compared.
            PointerHost.Click(intro.PlayButton.gameObject, Vector2.zero);
            Say("play pressed while the banner slides in: intro character shown " + (intro.IntroBanjaContainer.transform.childCount > 0));
            EngineHost.Run(2f);
            PointerHost.Click(intro.PlayButton.gameObject, Vector2.zero);
            Say("play pressed after the banner arrived: intro character shown " + (intro.IntroBanjaContainer.transform.childCount > 0));
            EngineHost.RunUntil(() => !intro.IsIntro);
            Say("banner gone, intro finished");

            var bins = UnityEngine.Object.FindObjectsOfType<TrashBin>().OrderBy(b => b.transform.position.x).ToArray();
            Say("bins created: " + string.Join(", ", bins.Select(b => b.name)));
            UsedProduct product = null;
            // The assignment inside the predicate keeps the product found last, so once the wait
            // ends, product is set and can be dragged.
            EngineHost.RunUntil(() => (product = UnityEngine.Object.FindObjectOfType<UsedProduct>()) != null && product.CanDrag);
            Say("product arrives in the basket: " + product.name + " (" + product.Type + ")");

            var bin = bins.First(b => b.Type == product.Type);
            // The drop point is the bin's mouth less the product's Offset. With the mouth at (0,
            // -1.8) and an Offset of (0, 0.5), the product is dragged to (0, -2.3).
            Drag(product, (Vector2)bin.Mouth.position - product.Offset);
            // Triggers.Last() is the last trigger set on the bin's Animator, and it throws if none
            // was set.
            Say("dropped at " + bin.name + " (" + bin.GetComponent<Animator>().Triggers.Last() + "); its count is " + bin.NumberOfTrashCollected
                + ", saved as " + RewardProgress.Instance.GetKeyForNumberOfTrash(bin.Type) + " = " + PlayerPrefs.GetInt(RewardProgress.Instance.GetKeyForNumberOfTrash(bin.Type)));
            var number = UnityEngine.Object.FindObjectOfType<FloatingNumber>();
            EngineHost.RunUntil(() => number.Text.gameObject.activeSelf);
            Say("floating number shows " + number.Text.text);
            // A destroyed Unity object compares equal to null, so this waits until the product is
            // destroyed.
            EngineHost.RunUntil(() => product == null);
            Say("product eaten");
            EngineHost.RunUntil(() => (product = UnityEngine.Object.FindObjectOfType<UsedProduct>()) != null && product.CanDrag);
            Say("next product arrives: " + product.name + " (" + product.Type + ")");

            foreach (var message in EngineHost.Messages.Where(m => m.Key != "Log"))
                Say(message.Key + ": " + message.Value);
        }

        /// <summary>
        /// Touches the product, drags it over a few frames to the world point and lifts the finger.
        /// </summary>
        public static void Drag(UsedProduct product, Vector2 target)
        {
            var camera = Camera.main;
            Vector2 from = camera.WorldToScreenPoint(product.transform.position);
            Vector2 to = camera.WorldToScreenPoint(target);
            PointerHost.Down(product.gameObject, from);
            // With t = min(1, i / 20), the pointer is halfway at frame 10 and reaches the target
            // at frame 20. It stays there for the last ten frames, so the drag ends at rest on the
            // target.
            for (int i = 1; i <= 30; i++)
            {
                PointerHost.Drag(product.gameObject, Vector2.Lerp(from, to, Mathf.Min(1f, i / 20f)));
                EngineHost.Step();
            }
            PointerHost.Up(product.gameObject, to);
        }

        private static void Say(string text)
        {
            // The time is padded to six characters with two decimals, so 3.5 seconds prints as "[
            // 3.50s]".
            Console.WriteLine(string.Format("[{0,6:0.00}s] {1}", Time.time, text));
        }
    }
}
