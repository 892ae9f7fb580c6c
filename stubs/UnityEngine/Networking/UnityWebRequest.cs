// Stand-in for the engine's UnityWebRequest (UnityEngine.Networking): real HTTP, with host names mapped to this machine by ELNETEC_HOST_MAP; not the real thing.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done, disposed;
        private bool sent;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        // Written by the request's task before done is set, read by the game once isDone.
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get { return done; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandler());
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be modified");
            sent = true;
            // The map is read as the request is sent, not when its task runs.
            var map = Environment.GetEnvironmentVariable("ELNETEC_HOST_MAP");
            Task.Run(() => Run(map));
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            disposed = true;
            cancel.Cancel();
        }

        private async Task Run(string map)
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                    Fail("Malformed URL");
                else if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                    Fail("Unsupported Protocol");
                else
                {
                    // Every request is cut off after 10 seconds and reported as "Request timeout",
                    // while Unity's UnityWebRequest waits without limit unless its timeout
                    // property is set, and this stub has no such property.
                    cancel.CancelAfter(TimeSpan.FromSeconds(10));
                    using var response = await client.GetAsync(MapHost(uri, map), cancel.Token);
                    var body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (downloadHandler != null)
                        downloadHandler.bytes = body;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Fail(disposed ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                Fail(e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                done = true;
            }
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            responseCode = 0;
        }

        // ELNETEC_HOST_MAP holds "host=http://address:port" entries separated by commas; a mapped
        // host is replaced by the address's scheme, host and port, keeping path and query.
        private static Uri MapHost(Uri uri, string map)
        {
            foreach (var entry in (map ?? string.Empty).Split(','))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)
                    && Uri.TryCreate(entry.Substring(eq + 1).Trim(), UriKind.Absolute, out var to))
                    return new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
            }
            return uri;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal readonly UnityWebRequest webRequest;

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class DownloadHandler
    {
        internal volatile byte[] bytes;

        internal DownloadHandler() { }

        public string text { get { var b = bytes; return b == null || b.Length == 0 ? string.Empty : Encoding.UTF8.GetString(b); } }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;

        internal DownloadHandlerTexture() { }

        // Made on first use, on the game's thread; null when the bytes are not an image.
        public Texture2D texture
        {
            get
            {
                if (decoded == null && bytes != null)
                    decoded = Texture2D.FromImageBytes(bytes);
                return decoded;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
