using System.Linq;
using Elnetec.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elnetec.Tests
{
    /// <summary>
    /// Starts each test afresh on the engine stand-in, with the example's scenes registered.
    /// </summary>
    public abstract class Host
    {
        /// <summary>
        /// Where the content host points when a test starts no server of its own: a closed port on this machine.
        /// </summary>
        public const string NoContentServer = "content.example=http://127.0.0.1:9";

        protected Host()
        {
            System.Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", NoContentServer);
            EngineHost.Reset();
            EngineHost.EchoToConsole = false;
            Scenes.RegisterAll();
        }

        protected static bool Logged(string type, string part)
        {
            return EngineHost.Messages.Any(m => m.Key == type && m.Value.Contains(part));
        }

        /// <summary>
        /// Loads "Splash" and runs until the intro has started.
        /// </summary>
        protected static void StartGame()
        {
            SceneManager.LoadScene("Splash");
            Assert.True(EngineHost.RunUntil(() => IntroManager.Instance != null && IntroManager.Instance.IsIntro, 20f));
        }
    }
}
