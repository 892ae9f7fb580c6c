/*
 * Starts the game from its first scene and checks that the loading screen hands over cleanly: Main
 * is active with Sound open beside it, no loading screen remains, and frame rate and quality are
 * set. The second test keeps a loading token outstanding to drive the screen into its timeout
 * path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    public class StartTests : Host
    {
        [Fact]
        public void SplashLeadsThroughTheLoadingScreenToTheIntro()
        {
            StartGame();

            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            // SceneManager lists the open scenes in load order, so the expected order matters.
            var open = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToList();
            Assert.Equal(new[] { "Main", "Sound" }, open);
            Assert.Null(Object.FindObjectOfType<LoadingScreen>());
            Assert.Null(LoadingScreen.CurrentLoadingScreen);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void AnOutstandingTokenHoldsTheScreenUntilTheTimeout()
        {
            SceneManager.LoadScene("Splash");
            Assert.True(EngineHost.RunUntil(() => LoadingScreen.CurrentLoadingScreen != null));
            var screen = LoadingScreen.CurrentLoadingScreen;
            // The real token is taken and never handed in. Handing in a string that is not a token
            // only logs a warning.
            var token = screen.GetLoadingToken();
            float start = Time.time;
            screen.HandInLoadingToken("not a token");
            Assert.True(Logged("Warning", "not a proper token"));

            // Up to 30 s are allowed for the timeout to fire and the intro to begin.
            Assert.True(EngineHost.RunUntil(() => IntroManager.Instance != null && IntroManager.Instance.IsIntro, 30f));
            Assert.True(Logged("Error", "Reached timeout in loading screen, with 1 token(s)"));
            Assert.True(Time.time - start > screen.MaxWaitTimeForTokenHandIns);
        }
    }
}
