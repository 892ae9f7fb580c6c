/*
 * Drives the back key through EngineHost and checks BackButtonHandler: in the intro it quits,
 * after the intro it plays the Back sound and reloads Main through the loading screen, the handler
 * survives the reload, and on an unsupported platform it removes itself.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Elnetec.Tests
{
    public class BackButtonTests : Host
    {
        private static void PlayThroughTheIntro()
        {
            var play = IntroManager.Instance.PlayButton.gameObject;
            // Clicks on every frame until the intro ends, since one click need not end it at once.
            Assert.True(EngineHost.RunUntil(() =>
            {
                PointerHost.Click(play, Vector2.zero);
                return !IntroManager.Instance.IsIntro;
            }));
        }

        private static bool BackSoundPlaying()
        {
            return MasterAudio.Instance.transform.Find("Back").GetComponentsInChildren<SoundGroupVariation>().Any(v => v.IsPlaying);
        }

        private static void Escape()
        {
            EngineHost.PressKey(KeyCode.Escape);
            // One frame lets the handler read the key press.
            EngineHost.Step();
        }

        [Fact]
        public void EscapeAfterTheIntroReloadsMainThroughTheLoadingScreenAndQuitsFromTheNextIntro()
        {
            StartGame();
            var handler = BackButtonHandler.Instance;
            var intro = IntroManager.Instance;
            PlayThroughTheIntro();

            Assert.False(BackSoundPlaying());
            Escape();
            Assert.True(BackSoundPlaying());
            // The reload starts one frame after the sound.
            EngineHost.Step();
            Assert.NotNull(LoadingScreen.CurrentLoadingScreen);
            Assert.Equal("Main", LoadingScreen.SceneToLoad);
            Assert.True(EngineHost.RunUntil(() => IntroManager.Instance != null && IntroManager.Instance != intro && IntroManager.Instance.IsIntro, 20f));
            // The same handler instance outlives the reload, and no second copy is left.
            Assert.Same(handler, BackButtonHandler.Instance);
            Assert.Single(Object.FindObjectsOfType<BackButtonHandler>());
            Assert.False(EngineHost.QuitRequested);

            Escape();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void EscapeInTheIntroQuitsAndNoFurtherPressActsUntilASceneLoads()
        {
            StartGame();
            Escape();
            Assert.True(EngineHost.QuitRequested);
            Assert.Null(LoadingScreen.CurrentLoadingScreen);

            // After quitting from the intro, Escape after play has no effect: no sound, and no
            // loading screen even a second later.
            PlayThroughTheIntro();
            Assert.False(BackSoundPlaying());
            Escape();
            Assert.False(BackSoundPlaying());
            EngineHost.Run(1f);
            Assert.Null(LoadingScreen.CurrentLoadingScreen);
        }

        [Fact]
        public void OnAnUnsupportedPlatformTheHandlerRemovesItself()
        {
            // Set before StartGame so the handler sees this platform when it starts.
            EngineHost.Platform = RuntimePlatform.IPhonePlayer;
            StartGame();
            Assert.Null(Object.FindObjectOfType<BackButtonHandler>());
            Escape();
            Assert.False(EngineHost.QuitRequested);
        }
    }
}
