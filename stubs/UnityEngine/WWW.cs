// Stand-in for the UnityEngine engine API (host not rebuilt): WWW, a real HTTP client on a background task
// (GET, or POST with a body or a WWWForm), trusting any certificate only for loopback hosts; bundles cached
// in the data folder. The frame loop waits briefly for requests in flight so game time does not race ahead;
// a finished request is done from the start of the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (req, cert, chain, errors) => errors == SslPolicyErrors.None || IsLoopback(req.RequestUri),
        }) { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> s_pending = new List<WWW>();

        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        readonly string _url;
        Task _task;
        volatile bool _done, _finished;
        byte[] _bytes;
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();
        AssetBundle _bundle;
        string _cacheFile;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : new byte[0], form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Start(postData, headers);
        }
        WWW(string url, string cacheFile) { _url = url; _cacheFile = cacheFile; }

        /// <summary>A bundle download served from the data folder's cache when this version was fetched before.</summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
        {
            // The crc argument is ignored here; Unity compares a non-zero crc with the bundle's
            // content and reports an error when they differ.
            var file = Caching.PathFor(url, hash);
            var w = new WWW(url, file);
            if (File.Exists(file)) { w._bytes = File.ReadAllBytes(file); w._done = true; }
            else w.Start(null, null);
            return w;
        }

        void Start(byte[] postData, Dictionary<string, string> headers)
        {
            lock (s_pending) s_pending.Add(this);
            var token = _cts.Token;
            _task = Task.Run(async () =>
            {
                try
                {
                    using (var msg = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, _url))
                    {
                        if (postData != null)
                        {
                            msg.Content = new ByteArrayContent(postData);
                            msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        }
                        if (headers != null)
                            foreach (var h in headers)
                                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                                {
                                    msg.Content.Headers.Remove(h.Key);
                                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                        using (var resp = await s_http.SendAsync(msg, token).ConfigureAwait(false))
                        {
                            var bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                            var hd = new Dictionary<string, string>();
                            hd["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                            foreach (var h in resp.Headers) hd[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                            foreach (var h in resp.Content.Headers) hd[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                            _headers = hd;
                            _bytes = bytes;
                            if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested) { _error = "Aborted"; }
                catch (Exception e) { _error = (e.InnerException ?? e).Message; }
                finally { _finished = true; }
            });
        }

        static bool IsLoopback(Uri uri)
        {
            if (uri == null) return false;
            if (string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(uri.Host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip);
        }

        public override bool keepWaiting { get { return !_done; } }
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Jumps straight from 0 to 1 here, unlike Unity, which reports the fraction downloaded so
        /// far.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public string url { get { return _url; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
        public string text
        {
            get { return TextAsset.Decode(bytes); }
        }
        public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }
        public AssetBundle assetBundle
        {
            get
            {
                if (!_done || _error != null) return null;
                return _bundle ?? (_bundle = AssetBundle.FromBytes(_bytes));
            }
        }

        public void Dispose() { if (!_done) _cts.Cancel(); }

        public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }

        /// <summary>Blocks up to timeoutMs of real time while requests are in flight.</summary>
        internal static void WaitPending(int timeoutMs)
        {
            Task[] tasks;
            lock (s_pending)
            {
                if (s_pending.Count == 0) return;
                tasks = new Task[s_pending.Count];
                for (int i = 0; i < tasks.Length; i++) tasks[i] = s_pending[i]._task ?? Task.CompletedTask;
            }
            try { Task.WaitAll(tasks, timeoutMs); } catch (AggregateException) { }
            // A finished download reaches the game (and the bundle cache) at the start of the next frame.
            lock (s_pending) s_pending.RemoveAll(w => w._finished && w.Finish());
        }

        bool Finish()
        {
            if (_error == null && _cacheFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
                File.WriteAllBytes(_cacheFile, _bytes);
            }
            return _done = true;
        }

        internal static void CancelAll()
        {
            lock (s_pending)
            {
                foreach (var w in s_pending) w._cts.Cancel();
                s_pending.Clear();
            }
        }
    }

    /// <summary>Form fields for a POST, sent url-encoded.</summary>
    public sealed class WWWForm
    {
        readonly StringBuilder _sb = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (_sb.Length > 0) _sb.Append('&');
            _sb.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? string.Empty));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(_sb.ToString()); } }
        public Dictionary<string, string> headers
        {
            // Always url-encoded here; Unity's form switches to multipart/form-data once binary
            // data is added, which this stub has no way to add.
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
