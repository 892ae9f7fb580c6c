/*
 * These tests start a separate content server process on a loopback port and point the game's
 * content host name at it through the ELNETEC_HOST_MAP environment variable. With that in place
 * they check how the splash picks the language code and how the two more-games banners load, show,
 * open and hide. ContentServerProcess is an xUnit class fixture, so one process and one data
 * folder serve every test in LanguageAndBannerTests. Each test first calls Serve to rewrite the
 * folder's files and clear the recorded request lines, then loads a scene. The constructor sets
 * the host map, and Dispose puts back the value that was there before.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Elnetec.Banner;
using Elnetec.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Elnetec.Tests
{
    /// <summary>
    /// The content server stand-in: the built program run with a free port of 127.0.0.1 and a temporary data folder
    /// that the tests fill; the lines it prints (one per answered request) are kept.
    /// </summary>
    public sealed class ContentServerProcess : IDisposable
    {
        /// <summary>
        /// Each fixture gets a fresh, uniquely named folder, and Dispose deletes it with everything
        /// in it.
        /// </summary>
        public readonly string DataFolder = Directory.CreateTempSubdirectory("elnetec-content-").FullName;
        public readonly string Address;
        /// <summary>
        /// This port is found free and then released, and no process is started on it. Tests that
        /// map the content host here get the connection failure that later asserts look for as
        /// "Cannot connect".
        /// </summary>
        public readonly string ClosedAddress = "http://127.0.0.1:" + FreePort();
        /// <summary>
        /// OutputDataReceived runs on a thread-pool thread while the tests read on their own
        /// thread, hence the concurrent queue. It holds every printed line, including the startup
        /// line, until Serve clears it.
        /// </summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        private readonly Process process;

        public ContentServerProcess()
        {
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            // Uses the dotnet host named by DOTNET_HOST_PATH when that variable is set, otherwise
            // "dotnet" found on the PATH. Standard output is redirected so that each printed line
            // can be captured.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Three positional arguments follow: the server assembly next to the test binaries,
            // the chosen port and the data folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ContentServer.dll"));
            start.ArgumentList.Add(port.ToString());
            start.ArgumentList.Add(DataFolder);
            process = Process.Start(start);
            // The handler is attached before BeginOutputReadLine, so lines the server has already
            // written wait in the pipe and none are lost. A null Data marks the end of the stream
            // and is not queued.
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    Requests.Enqueue(e.Data);
            };
            process.BeginOutputReadLine();
            // Waits at most 10000 ms for the startup line. A constructor that throws leaves xUnit
            // no object to dispose, so the process is killed and the folder removed here before
            // throwing.
            if (!SpinWait.SpinUntil(() => Requests.Any(line => line.StartsWith("Content server listening")), 10000))
            {
                Dispose();
                throw new InvalidOperationException("The content server stand-in did not start");
            }
        }

        /// <summary>
        /// With the defaults, every lookup the game makes succeeds. Passing null for a text deletes
        /// that file, and image false writes text into the PNG so decoding fails. The queue is
        /// cleared last, so Asked only sees requests made after this setup.
        /// </summary>
        public void Serve(string country = "en", string target = "recycling_friends", string destination = "https://store.example/recycling-friends", bool image = true)
        {
            Write("country-code.txt", country);
            Write("banner-target.txt", target);
            Write("banner-destination.txt", destination);
            var png = Path.Combine(DataFolder, "banner-image.png");
            if (image)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "banner-image.png"), png, true);
            else
                File.WriteAllText(png, "not an image");
            Requests.Clear();
        }

        /// <summary>
        /// A null text deletes the file so that the server has no entry for it; File.Delete does
        /// not throw when the file is already missing.
        /// </summary>
        private void Write(string name, string text)
        {
            var path = Path.Combine(DataFolder, name);
            if (text == null)
                File.Delete(path);
            else
                File.WriteAllText(path, text);
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free port. The listener is stopped
        /// at once so the server process can bind that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The process is killed and awaited before the folder is deleted, so the process no longer
        /// uses the folder when the delete runs.
        /// </summary>
        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// One ContentServerProcess is shared by all tests here through IClassFixture. Each instance
    /// changes the process-wide host map and restores it in Dispose.
    /// </summary>
    public class LanguageAndBannerTests : Host, IClassFixture<ContentServerProcess>, IDisposable
    {
        /// <summary>
        /// These are the banner's anchored positions when shown and when hidden. The asserts
        /// compare for exact equality, so a slide has to end precisely on these values.
        /// </summary>
        private static readonly Vector2 Onscreen = new Vector2(160f, 120f);
        private static readonly Vector2 Offscreen = new Vector2(-340f, 120f);
        private readonly ContentServerProcess server;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the variable before
        /// MapContentHostTo overwrites it.
        /// </summary>
        private readonly string previousHostMap = Environment.GetEnvironmentVariable("ELNETEC_HOST_MAP");

        public LanguageAndBannerTests(ContentServerProcess server)
        {
            this.server = server;
            MapContentHostTo(server.Address);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", previousHostMap);
        }

        private static void MapContentHostTo(string address)
        {
            // The value has the form "host=address" and sends requests for the content host name
            // to the given address.
            Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", "content.example=" + address);
        }

        private static MoreGamesBanner Banner()
        {
            return UnityEngine.Object.FindObjectOfType<MoreGamesBanner>();
        }

        private static Vector2 BannerPosition()
        {
            return Banner().GetComponent<RectTransform>().anchoredPosition;
        }

        /// <summary>
        /// Substring search over the server's printed lines. As the checked strings show, a line
        /// holds the query followed by "-&gt;" and the status code.
        /// </summary>
        private bool Asked(string part)
        {
            return server.Requests.Any(r => r.Contains(part));
        }

        [Fact]
        public void TheLanguageIsPickedAtTheSplashSoTheFirstLaunchShowsItsTexts()
        {
            // The device language is Swedish while the server would answer fr. The expected stored
            // code is "se", so the device setting wins.
            EngineHost.SystemLanguage = SystemLanguage.Swedish;
            server.Serve(country: "fr");
            SceneManager.LoadScene("Splash");
            Assert.True(EngineHost.RunUntil(() => Banner() != null));
            Assert.Equal("se", PlayerPrefs.GetString("LanguageCode"));

            // One more frame lets the label and ribbon take on the stored language before they are
            // read.
            EngineHost.Step();
            var banner = Banner().transform;
            Assert.Equal("Fler spel", banner.Find("Label").GetComponent<Text>().text);
            Assert.Equal("ribbon_se", banner.Find("Ribbon").GetComponent<Image>().sprite.name);
            // The target request carries l=se, which shows that the chosen code reaches the banner
            // requests.
            Assert.True(EngineHost.RunUntil(() => Asked("t=target&f=unity&fg=elnetec&v=2&p=android&l=se -> 200")));
        }

        /// <summary>
        /// Rows traced: a Swedish device stores se without asking the server. An Unknown device
        /// takes fi from the server. An English device still asks, gets the unsupported jp and
        /// stores en. English with the server unreachable stores en. Unknown with the server
        /// unreachable stores nothing, and LanguageCode.Current falls back to en.
        /// </summary>
        [Theory]
        [InlineData(SystemLanguage.Swedish, "fr", "se", false)]
        [InlineData(SystemLanguage.Unknown, "fi", "fi", true)]
        [InlineData(SystemLanguage.English, "jp", "en", true)]
        [InlineData(SystemLanguage.English, null, "en", true)]
        [InlineData(SystemLanguage.Unknown, null, null, true)]
        public void TheDeviceSettingAndTheServerFillInForEachOther(SystemLanguage device, string country, string stored, bool asksServer)
        {
            EngineHost.SystemLanguage = device;
            // Serve still runs with fr when country is null, so the folder's files exist. The
            // remap to the closed address is what makes the lookup fail.
            server.Serve(country: country ?? "fr");
            if (country == null)
                MapContentHostTo(server.ClosedAddress);

            SceneManager.LoadScene("Splash");
            // Waits for whichever ends the lookup first: the log of the chosen code or a request
            // error.
            Assert.True(EngineHost.RunUntil(() => Logged("Log", "LanguageCode = ") || Logged("Log", "UnityWebRequest error")));
            EngineHost.Step();

            // Null stands for "key absent", which matches the row where nothing is stored.
            Assert.Equal(stored, PlayerPrefs.HasKey("LanguageCode") ? PlayerPrefs.GetString("LanguageCode") : null);
            Assert.Equal(stored ?? "en", LanguageCode.Current);
            // The server counts as asked if either the by-ip log or a connection error appears.
            Assert.Equal(asksServer, Logged("Log", "by ip") || Logged("Log", "UnityWebRequest error: Cannot connect"));
            Assert.Equal(country == "jp", Logged("Log", "Language by ip detected unsupported language: jp"));
        }

        [Fact]
        public void TextsAndImagesTakeOnlyTheRoughlyMatchingEntry()
        {
            var label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
            label.text = "Hello";
            var texts = label.gameObject.AddComponent<ChangeTextBasedOnLanguageCode>();
            // The " FR " entry matches "fr", so matching ignores surrounding spaces and letter
            // case. For de, the label keeps Bonjour: the first de entry is blank and the later
            // Hallo entry is never used. An unmatched es also leaves the text as it was.
            texts.Texts = new[]
            {
                new TextBasedOnLanguageCode { LanguageCode = " FR ", Text = "Bonjour" },
                new TextBasedOnLanguageCode { LanguageCode = "de", Text = " " },
                new TextBasedOnLanguageCode { LanguageCode = "de", Text = "Hallo" }
            };
            texts.SetLanguageCode("fr");
            Assert.Equal("Bonjour", label.text);
            texts.SetLanguageCode("de");
            Assert.Equal("Bonjour", label.text);
            texts.SetLanguageCode("es");
            Assert.Equal("Bonjour", label.text);

            var image = new GameObject("Flag", typeof(RectTransform)).AddComponent<Image>();
            var english = image.sprite = new Sprite("flag_en");
            var images = image.gameObject.AddComponent<ChangeImageBasedOnLanguageCode>();
            // "Se" matches "se" regardless of case. An unmatched fi leaves the original sprite
            // object in place, which Assert.Same confirms.
            images.Sprites = new[] { new SpriteBasedOnLanguageCode { LanguageCode = "Se", Sprite = new Sprite("flag_se") } };
            images.SetLanguageCode("fi");
            Assert.Same(english, image.sprite);
            images.SetLanguageCode("se");
            Assert.Equal("flag_se", image.sprite.name);
        }

        [Fact]
        public void TheBannerSlidesInFromTheServerOpensOnHoldAndLeavesWithTheIntro()
        {
            server.Serve();
            SceneManager.LoadScene("Main");
            EngineHost.Step();
            int movingIn = 0;
            Banner().OnMovingIn.AddListener(() => movingIn++);
            // Starting the intro is what brings the banner in, and OnMovingIn must fire exactly
            // once during the slide.
            IntroManager.StartIntro();
            Assert.True(EngineHost.RunUntil(() => BannerPosition() == Onscreen));
            Assert.Equal(1, movingIn);
            Assert.NotNull(Banner().BannerImage.texture);
            // The image request carries the screen width and height (1920 and 1080 here) and a dpi
            // value. It is matched only up to dpi=, so any dpi passes.
            Assert.True(Asked("t=image&f=unity&fg=elnetec&v=2&p=android&tgt=recycling_friends&l=en&w=1920&h=1080&dpi="));
            Assert.True(Asked("t=destination&f=unity&fg=elnetec&v=2&p=android&tgt=recycling_friends&l=en -> 200"));

            // Holding for 0.5 s opens nothing, while a hold of 1.1 s in total opens the
            // destination once. The required hold therefore lies between those two times.
            PointerHost.Down(Banner().gameObject, new Vector2(160f, 120f));
            EngineHost.Run(0.5f);
            Assert.Empty(EngineHost.OpenedUrls);
            EngineHost.Run(0.6f);
            Assert.Equal(new[] { "https://store.example/recycling-friends" }, EngineHost.OpenedUrls);
            PointerHost.Up(Banner().gameObject, new Vector2(160f, 120f));

            EngineHost.Run(2f);
            // Pressing Play ends the intro, and the banner must be back at Offscreen within 2 s.
            PointerHost.Click(IntroManager.Instance.PlayButton.gameObject, Vector2.zero);
            Assert.True(EngineHost.RunUntil(() => BannerPosition() == Offscreen, 2f));
        }

        [Theory]
        [InlineData("down")]
        [InlineData("404 target")]
        [InlineData("not an image")]
        [InlineData("empty destination")]
        public void AnErrorOrAnEmptyDestinationLeavesTheBannersHidden(string fault)
        {
            // Each fault changes one input: no target file (the server's missing entry), a PNG
            // that is only text, a destination made only of whitespace, or, for down, the closed
            // address.
            server.Serve(target: fault == "404 target" ? null : "recycling_friends", destination: fault == "empty destination" ? " \n" : "https://store.example/x",
                image: fault != "not an image");
            if (fault == "down")
                MapContentHostTo(server.ClosedAddress);

            SceneManager.LoadScene("Main");
            EngineHost.Step();
            Assert.Equal(Offscreen, BannerPosition());
            var dynamBan = UnityEngine.Object.FindObjectOfType<DynamBanCSharp>();
            // Waits until the banner either reports an error or logs that it found a destination.
            Assert.True(EngineHost.RunUntil(() => Logged("Error", "MoreGamesBanner") || Logged("Log", "Found destination")));
            // Frames a millisecond apart, so the other banner's requests finish too.
            EngineHost.RunUntil(() => false, 1f);
            // Hide on a banner that never came in must leave it at Offscreen.
            Banner().Hide();
            EngineHost.Run(1f);

            Assert.Equal(Offscreen, BannerPosition());
            // An empty destination hides the banner without an error log; every other fault logs
            // one.
            Assert.Equal(fault != "empty destination", Logged("Error", "MoreGamesBanner"));
            Assert.Equal(fault == "not an image", Logged("Error", "Texture is null."));
            // Only the down and 404 faults make the older banner give up, and giving up also turns
            // off its renderer.
            Assert.Equal(fault == "down" || fault == "404 target", dynamBan.giveUp);
            if (dynamBan.giveUp)
                Assert.False(dynamBan.GetComponent<Renderer>().enabled);
            Assert.Empty(EngineHost.OpenedUrls);
        }

        [Fact]
        public void TheOlderBannerRisesOpensOnAHeldPressOnlyAndLeavesWhenPlayIsPressed()
        {
            server.Serve();
            SceneManager.LoadScene("Main");
            EngineHost.Step();
            var dynamBan = UnityEngine.Object.FindObjectOfType<DynamBanCSharp>();
            Assert.True(EngineHost.RunUntil(() => dynamBan.isDone));
            Assert.True(dynamBan.GetComponent<Renderer>().enabled);
            Assert.NotNull(dynamBan.GetComponent<Renderer>().material.mainTexture);
            // The older banner sits at the left edge of the viewport at height posy and 4 units in
            // front of the camera.
            Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0f, dynamBan.posy, 4f)), dynamBan.transform.position);

            // The collider centre is converted to screen space so that the simulated mouse lands
            // on the banner.
            var onBanner = (Vector2)Camera.main.WorldToScreenPoint(dynamBan.GetComponent<BoxCollider>().bounds.center);
            EngineHost.SetMouse(onBanner, true);
            // A 0.5 s press and release opens nothing. A held press of 1.1 s opens the destination
            // and plays banner_click exactly once.
            EngineHost.Run(0.5f);
            EngineHost.SetMouse(onBanner, false);
            EngineHost.Run(1f);
            Assert.Empty(EngineHost.OpenedUrls);

            EngineHost.SetMouse(onBanner, true);
            EngineHost.Run(1.1f);
            Assert.Equal(new[] { "https://store.example/recycling-friends" }, EngineHost.OpenedUrls);
            Assert.Equal("banner_click", dynamBan.GetComponent<AudioSource>().OneShots.Single().name);
            EngineHost.SetMouse(onBanner, false);

            // After the camera moves, one frame is enough for BannerPos to follow the viewport's
            // bottom-left corner, 9 units in front of the camera.
            Camera.main.transform.position = new Vector3(4f, 2f, -10f);
            EngineHost.Step();
            var corner = UnityEngine.Object.FindObjectOfType<BannerPos>().transform.position;
            Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 9f)), corner);

            IntroManager.StartIntro();
            // The banner outlives the first 2 s of the intro and is destroyed within 1 s of Play.
            EngineHost.Run(2f);
            Assert.NotNull(dynamBan);
            PointerHost.Click(IntroManager.Instance.PlayButton.gameObject, Vector2.zero);
            Assert.True(EngineHost.RunUntil(() => dynamBan == null, 1f));

            // Reloading Main creates a new banner that loads and shows again.
            SceneManager.LoadScene("Main");
            EngineHost.Step();
            dynamBan = UnityEngine.Object.FindObjectOfType<DynamBanCSharp>();
            Assert.True(EngineHost.RunUntil(() => dynamBan.isDone));
            Assert.True(dynamBan.GetComponent<Renderer>().enabled);
        }
    }
}
