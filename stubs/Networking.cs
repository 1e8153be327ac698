// Stand-in for Unity's networking classes (UnityEngine.Networking.UnityWebRequest, DownloadHandler,
// UnityEngine.WWW, WWWForm): real HTTP with HttpClient on a background task, finished on the engine's
// frames. Hosts ending in ".example" go to Stubs.Network.BaseUrl (setting GAME_SERVER_URL); every other
// host that is not loopback fails with a network error, so no request leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Stubs
{
    public static class Network
    {
        static string baseUrl;
        static bool baseRead;
        /// <summary>
        /// Redirects are not followed here, whereas UnityWebRequest follows them up to its
        /// redirectLimit, so a 3xx answer reaches the caller unchanged as its responseCode and
        /// body.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<Exchange> pending = new List<Exchange>();
        const int FrameWaitMs = 10000;

        public static string BaseUrl
        {
            get
            {
                if (!baseRead) { baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL"); baseRead = true; }
                return baseUrl;
            }
            set { baseUrl = value; baseRead = true; }
        }

        // The address actually asked for, or null when the request must not be sent.
        internal static Uri Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
            if (u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(BaseUrl) || !Uri.TryCreate(BaseUrl, UriKind.Absolute, out Uri b)) return null;
                u = new UriBuilder(u) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri;
            }
            return u.IsLoopback ? u : null;
        }

        internal static Exchange Send(HttpMethod method, string url, WWWForm form, int timeout, Action done)
        {
            var ex = new Exchange { OnDone = done };
            Uri target = Resolve(url);
            if (target == null)
            {
                ex.Fail("Cannot resolve destination host");
                ex.Task = Task.CompletedTask;
            }
            else
            {
                HttpContent content = form == null ? null : new FormUrlEncodedContent(form.fields);
                ex.Task = Task.Run(() => ex.Run(method, target, content, timeout));
            }
            lock (pending) pending.Add(ex);
            Engine.OnFrame -= Pump;
            Engine.OnFrame += Pump;
            return ex;
        }

        // Once a frame: finishes the exchanges whose answer has come (waiting a little for the local server).
        static void Pump()
        {
            List<Exchange> list;
            lock (pending) list = new List<Exchange>(pending);
            // Unlike Unity, which never holds up a frame for a request, each frame here may block
            // the main thread for up to FrameWaitMs in total while it waits for unfinished
            // exchanges.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(FrameWaitMs);
            foreach (Exchange ex in list)
            {
                int left = (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                if (!ex.Task.Wait(left)) continue;
                lock (pending) pending.Remove(ex);
                ex.Done = true;
                ex.OnDone?.Invoke();
            }
        }

        internal static async Task Fetch(Exchange ex, HttpMethod method, Uri target, HttpContent content, CancellationToken token)
        {
            using var req = new HttpRequestMessage(method, target) { Content = content };
            using HttpResponseMessage resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token);
            long total = resp.Content.Headers.ContentLength ?? -1;
            var ms = new MemoryStream();
            var buf = new byte[81920];
            using (Stream s = await resp.Content.ReadAsStreamAsync(token))
            {
                int n;
                while ((n = await s.ReadAsync(buf, 0, buf.Length, token)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (total > 0) ex.Progress = (float)ms.Length / total;
                }
            }
            ex.Code = (long)resp.StatusCode;
            ex.Body = ms.ToArray();
            if (ex.Code >= 400) ex.Error = "HTTP/1.1 " + ex.Code + " " + resp.ReasonPhrase;
        }
    }

    // One HTTP exchange; its results are read only after Done (set on the main thread).
    internal sealed class Exchange
    {
        public Task Task;
        public Action OnDone;
        public bool Done;
        public long Code;
        public byte[] Body = Array.Empty<byte>();
        public string Error;
        public bool NetworkFailed;
        public volatile float Progress;

        public void Fail(string error) { Error = error; NetworkFailed = true; }

        public async Task Run(HttpMethod method, Uri target, HttpContent content, int timeout)
        {
            using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try { await Network.Fetch(this, method, target, content, cts.Token); }
            catch (OperationCanceledException) { Code = 0; Fail("Request timeout"); }
            catch (Exception) { Code = 0; Fail("Cannot connect to destination host"); }
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Stubs.Exchange ex;

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public WWW(string url)
        {
            this.url = url;
            ex = Stubs.Network.Send(HttpMethod.Get, url, null, 0, null);
        }

        public string url { get; }
        public bool isDone => ex.Done;
        public float progress => ex.Done ? 1f : ex.Progress;
        public string error => ex.Done ? ex.Error : null;
        public byte[] bytes => ex.Done ? ex.Body : Array.Empty<byte>();
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !ex.Done;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = Array.Empty<byte>();

        public byte[] data => bytes;
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() { SetDone(); }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly HttpMethod method;
        readonly string target;
        readonly WWWForm form;
        Stubs.Exchange ex;

        UnityWebRequest(HttpMethod method, string url, WWWForm form)
        {
            this.method = method;
            target = url;
            this.form = form;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(HttpMethod.Get, uri, null); }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(HttpMethod.Post, uri, formData ?? new WWWForm()); }

        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        bool done => ex != null && ex.Done;
        public long responseCode => done ? ex.Code : 0;
        public string error => done ? ex.Error : null;
        public bool isNetworkError => done && ex.NetworkFailed;
        public bool isHttpError => done && !ex.NetworkFailed && ex.Code >= 400;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (ex != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be called again");
            var op = new UnityWebRequestAsyncOperation();
            ex = Stubs.Network.Send(method, target, form, timeout, () => { downloadHandler.bytes = ex.Body; op.Finish(); });
            return op;
        }

        /// <summary>
        /// Empty in this stub, whereas UnityWebRequest.Dispose releases the request's native
        /// resources and its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
