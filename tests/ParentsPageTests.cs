/*
 * Runs the parents page, both the sliding panel and the older hold-to-open tab, against a small
 * HTTP server on a free loopback port. The constructor starts the server and points the host map
 * variable's parents.example entry at it, and Dispose restores the variable and closes the
 * listener. Each tested open shows up as one recorded request path, and setting the failing flag
 * makes every later request get a 404. The tests drive the engine frame by frame through
 * EngineHost and PointerHost and check panel heights, web view state and which objects are active.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Elnetec.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    /// <summary>
    /// The parents page (the panel and the older tab) against a page served on 127.0.0.1, to which the scene's host
    /// "parents.example" is mapped.
    /// </summary>
    public class ParentsPageTests : Host, IDisposable
    {
        /// <summary>
        /// Body served on success; the tests compare the web view's CurrentHTML with it to know the
        /// load finished.
        /// </summary>
        private const string Page = "<html><body>For parents</body></html>";
        /// <summary>
        /// Captured before the constructor overwrites the variable, so Dispose can put it back;
        /// SetEnvironmentVariable with a null value removes the variable again.
        /// </summary>
        private readonly string previousHostMap = Environment.GetEnvironmentVariable("ELNETEC_HOST_MAP");
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Path and query of each request the server received, in arrival order; it is shared with
        /// the serving task and only touched under its own lock.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        /// <summary>
        /// Written by the test thread and read by the serving task, so it is volatile; true makes
        /// each later request answer 404 with a short body instead of the page.
        /// </summary>
        private volatile bool failing;

        public ParentsPageTests()
        {
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the HttpListener can claim it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
            // Keeps the NoContentServer entry in front and maps parents.example to the local
            // server, so the scene's page URL reaches this listener.
            Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", NoContentServer + ",parents.example=http://127.0.0.1:" + port);
            // The page request carries this language, which is why the expected path ends in l=de.
            LanguageCode.Current = "de";
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELNETEC_HOST_MAP", previousHostMap);
            listener.Close();
        }

        /// <summary>
        /// Serves until the listener stops, one request at a time. When Dispose closes the
        /// listener, the pending GetContextAsync throws and the loop ends by returning.
        /// </summary>
        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (requests)
                    requests.Add(context.Request.Url.PathAndQuery);
                // The failing flag is read twice, so a request racing a change could mix the body
                // of one case with the status of the other; the tests only change it while no load
                // is in flight.
                var body = Encoding.UTF8.GetBytes(failing ? "gone" : Page);
                context.Response.StatusCode = failing ? 404 : 200;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string[] Requests
        {
            // Returns a snapshot taken under the lock, so assertions never enumerate the list
            // while the server adds to it.
            get { lock (requests) return requests.ToArray(); }
        }

        private static ParentsPage LoadMain()
        {
            SceneManager.LoadScene("Main");
            // Two frames are stepped after the load before the lookup, and the tests expect the
            // panel to be at its closed height by then.
            EngineHost.Step();
            EngineHost.Step();
            return UnityEngine.Object.FindObjectOfType<ParentsPage>();
        }

        private static float Height(ParentsPage page)
        {
            // The panel's state is read from the height of its background rect, compared with
            // ClosedHeight, OpenHeight or HiddenHeight.
            return page.Background.rect.height;
        }

        [Fact]
        public void TheOpenButtonLoadsThePageInTheLanguageAndACloseMessageClosesIt()
        {
            var page = LoadMain();
            Assert.Equal(page.ClosedHeight, Height(page));
            var open = page.Background.Find("OpenButton").gameObject;
            UnityEngine.EventSystems.PointerHost.Press(open, Vector2.zero);
            // The touch blocker comes on at the press, while the web view only shows after the
            // panel has opened and the page has loaded.
            Assert.True(page.TouchBlocker.enabled);
            Assert.False(page.WebView.IsShowing);

            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
            Assert.Equal(page.OpenHeight, Height(page));
            Assert.True(EngineHost.RunUntil(() => page.WebView.CurrentHTML == Page, 5f));
            Assert.Equal("de", LanguageCode.Current);
            Assert.Equal(new[] { "/parents?icb=1&l=de" }, Requests);

            // The close message hides the view and clears its HTML at once; the panel then needs
            // up to a second to slide back and release the blocker.
            page.WebView.ReceiveMessage("uniwebview://close");
            Assert.False(page.WebView.IsShowing);
            Assert.Equal(string.Empty, page.WebView.CurrentHTML);
            EngineHost.Run(1f);
            Assert.Equal(page.ClosedHeight, Height(page));
            Assert.False(page.TouchBlocker.enabled);
        }

        [Fact]
        public void CallsMadeWhileAnimatingAreAppliedInTurnOnceItEnds()
        {
            var page = LoadMain();
            // Hide, Show and Open are queued behind the running animation. One frame later nothing
            // has been requested yet and the panel is already below its closed height because it
            // is hiding.
            page.Hide();
            page.Show();
            page.Open();
            EngineHost.Step();
            Assert.Empty(Requests);
            Assert.True(Height(page) < page.ClosedHeight);

            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
            Assert.Equal(page.OpenHeight, Height(page));
            Assert.True(EngineHost.RunUntil(() => page.WebView.CurrentHTML == Page, 5f));
            Assert.Single(Requests);
            // Close then Open loads the page again, so a second request is expected.
            page.Close();
            page.Open();
            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing && page.WebView.CurrentHTML == Page, 5f));
            Assert.Equal(2, Requests.Length);

            page.Hide();
            // Hiding takes the web view down at once, before the panel has slid to its hidden
            // height.
            Assert.False(page.WebView.IsShowing);
            EngineHost.Run(1f);
            Assert.Equal(page.HiddenHeight, Height(page));

            // An open on the inactive panel does nothing, so it opens once active again.
            page.Show();
            EngineHost.Run(1f);
            page.gameObject.SetActive(false);
            page.Open();
            page.gameObject.SetActive(true);
            page.Open();
            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
        }

        [Fact]
        public void AFailedLoadTheBackKeyAndEscapeEachCloseTheOpenPage()
        {
            EngineHost.Platform = RuntimePlatform.IPhonePlayer;
            var page = LoadMain();
            // With the server answering 404, the page never shows: HTML stays empty, one request
            // is made, and the panel returns to its closed height.
            failing = true;
            page.Open();
            Assert.True(EngineHost.RunUntil(() => page.WebView.CurrentHTML == string.Empty, 5f));
            EngineHost.Run(1f);
            Assert.Single(Requests);
            Assert.False(page.WebView.IsShowing);
            Assert.Equal(page.ClosedHeight, Height(page));

            failing = false;
            page.Open();
            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
            // Key code 3 leaves the page open and RequestClose reports false, while key code 4
            // closes it.
            page.WebView.ReceiveKeyCode(3);
            Assert.False(page.WebView.RequestClose());
            Assert.True(page.WebView.IsShowing);
            page.WebView.ReceiveKeyCode(4);
            Assert.False(page.WebView.IsShowing);
            EngineHost.Run(1f);

            page.Open();
            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.False(page.WebView.IsShowing);
            EngineHost.Run(1f);
            Assert.Equal(page.ClosedHeight, Height(page));
            // Escape only closes the page; the Main scene stays loaded.
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCraneLiftHidesThePanelAndTheNextRoundsBasketShowsIt()
        {
            // Reaching the machine leaves the panel at its hidden height, where it stays through
            // the picnic screen. It returns to the closed height only once the camera reaches the
            // garbage screen, after which the open button works again.
            CraneAndMachineTests.ReachTheMachine(ProductType.Paper);
            var page = UnityEngine.Object.FindObjectOfType<ParentsPage>();
            Assert.Equal(page.HiddenHeight, Height(page));

            UnityEngine.EventSystems.PointerHost.Press(NewProductAndPicnicTests.Eject, Vector2.zero);
            Assert.True(EngineHost.RunUntil(() => CraneAndMachineTests.CameraIsAt(CameraPosition.Screen.Picnic), 10f));
            Assert.Equal(page.HiddenHeight, Height(page));
            Assert.True(EngineHost.RunUntil(() => CraneAndMachineTests.CameraIsAt(CameraPosition.Screen.Garbage), 20f));
            Assert.True(EngineHost.RunUntil(() => Height(page) == page.ClosedHeight, 2f));
            UnityEngine.EventSystems.PointerHost.Press(page.Background.Find("OpenButton").gameObject, Vector2.zero);
            Assert.True(EngineHost.RunUntil(() => page.WebView.IsShowing, 5f));
        }

        private static webViewParents LoadTab()
        {
            LoadMain();
            // The tab lives in the same Main scene as the panel, so loading that scene is enough.
            return UnityEngine.Object.FindObjectOfType<webViewParents>();
        }

        /// <summary>
        /// The host's mouse, from the next frame on, pressed or not over the object's collider where it shows on screen.
        /// </summary>
        private static void Mouse(GameObject target, bool pressed)
        {
            // The tab starts above the top of the viewport, so y is clamped two pixels inside the
            // screen to keep the mouse point on screen.
            var point = Camera.main.WorldToScreenPoint(target.GetComponent<BoxCollider>().bounds.center);
            EngineHost.SetMouse(new Vector2(point.x, Mathf.Clamp(point.y, 2f, Screen.height - 2f)), pressed);
        }

        private static void Press(GameObject target)
        {
            // Releasing and stepping a frame before pressing gives a fresh press even if the mouse
            // was already down.
            Mouse(target, false);
            EngineHost.Step();
            Mouse(target, true);
        }

        [Fact]
        public void TheTabHeldForItsWaitTimeOpensThePageAndACloseMessageRestoresWhatItHid()
        {
            var tab = LoadTab();
            var view = tab.GetComponent<UniWebView>();
            var panel = tab.DisableWhenOpen[0];
            var hint = tab.DisableWhenOpen[1];
            var start = tab.transform.position;
            Assert.True(start.y > Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, 0f)).y);

            Mouse(tab.gameObject, true);
            // Held for 0.1 s less than waitTime, nothing has been requested and the panel is still
            // active.
            EngineHost.Run(tab.waitTime - 0.1f);
            Assert.Empty(Requests);
            Assert.True(panel.activeSelf);
            Assert.True(EngineHost.RunUntil(() => view.IsShowing && view.CurrentHTML == Page, 5f));
            Assert.Equal(new[] { "/parents?icb=1&l=de" }, Requests);
            Assert.False(panel.activeSelf);
            Assert.False(hint.activeSelf);
            Assert.True(tab.closeButton.activeSelf);
            // While open, the tab sits at the viewport's lower right corner at depth 0.7, and the
            // close button is shown.
            Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 0.7f)), tab.transform.position);
            Mouse(tab.gameObject, false);

            view.ReceiveMessage("uniwebview://close");
            // After a close message and 2.5 s, the tab is back at its start, the close button is
            // hidden and the panel is active again.
            EngineHost.Run(2.5f);
            Assert.False(view.IsShowing);
            Assert.Equal(start, tab.transform.position);
            Assert.False(tab.closeButton.activeSelf);
            Assert.True(panel.activeSelf);
            Assert.False(hint.activeSelf);
        }

        [Fact]
        public void ReleasingTheTabBeforeTheWaitTimeOpensNothing()
        {
            var tab = LoadTab();
            var view = tab.GetComponent<UniWebView>();
            Mouse(tab.gameObject, true);
            EngineHost.Run(1f);
            Mouse(tab.gameObject, false);
            // A one-second hold that is released does not open the page even after waitTime plus
            // two more seconds, and leaves no child lock in progress.
            EngineHost.Run(tab.waitTime + 2f);
            Assert.Empty(Requests);
            Assert.False(view.IsShowing);
            Assert.False(tab.childLockInProgress);
            Assert.True(tab.DisableWhenOpen[0].activeSelf);

            Mouse(tab.gameObject, true);
            // A new hold still opens the page, so the released hold left nothing in the way.
            Assert.True(EngineHost.RunUntil(() => view.IsShowing, tab.waitTime + 3f));
        }

        [Fact]
        public void ThePressedTabTheCloseButtonEscapeAndAFailedLoadEachCloseTheTab()
        {
            EngineHost.Platform = RuntimePlatform.IPhonePlayer;
            var tab = LoadTab();
            var view = tab.GetComponent<UniWebView>();
            // With no wait time a single press opens the tab; the hint is turned on first so its
            // hiding and return can be checked.
            tab.waitTime = 0;
            var hint = tab.DisableWhenOpen[1];
            hint.SetActive(true);

            Press(tab.gameObject);
            Assert.True(EngineHost.RunUntil(() => view.IsShowing, 5f));
            Assert.False(hint.activeSelf);
            // Pressing the tab while the page is open closes it.
            Press(tab.gameObject);
            EngineHost.Step();
            Assert.False(view.IsShowing);
            Assert.True(EngineHost.RunUntil(() => hint.activeSelf, 5f));

            Press(tab.gameObject);
            Assert.True(EngineHost.RunUntil(() => view.IsShowing, 5f));
            Press(tab.closeButton);
            EngineHost.Step();
            Assert.False(view.IsShowing);
            Assert.True(EngineHost.RunUntil(() => !tab.closeButton.activeSelf && hint.activeSelf, 5f));

            Press(tab.gameObject);
            Assert.True(EngineHost.RunUntil(() => view.IsShowing, 5f));
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.False(view.IsShowing);
            Assert.True(EngineHost.RunUntil(() => hint.activeSelf, 5f));

            failing = true;
            // A 404 still hides the hint at the press, then restores it. The fourth request counts
            // this failed load along with the three earlier opens.
            Press(tab.gameObject);
            EngineHost.Step();
            Assert.False(hint.activeSelf);
            Assert.True(EngineHost.RunUntil(() => hint.activeSelf, 5f));
            Assert.Equal(4, Requests.Length);
            Assert.False(view.IsShowing);
            Assert.False(tab.closeButton.activeSelf);
        }
    }
}
