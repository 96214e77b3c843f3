// Stand-in for the Unity engine (UnityEngine): WWW over System.Net.Http, WWWForm, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.All,
            UseCookies = false,
            Proxy = new LoopbackBypassProxy(HttpClient.DefaultProxy),
        })
        { Timeout = TimeSpan.FromSeconds(60) };

        readonly string m_url;
        volatile bool m_done;
        string m_error;
        byte[] m_bytes = new byte[0];
        Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        AssetBundle m_assetBundle;
        bool m_assetBundleBuilt;
        int m_cacheVersion = -1;
        bool m_disposed;

        // POST of the form (application/x-www-form-urlencoded)
        public WWW(string url, WWWForm form) : this(url, form?.data ?? new byte[0], form?.headers, -1) { }

        // starts at once; completes in the background
        WWW(string url, byte[] postData, Dictionary<string, string> headers, int cacheVersion)
        {
            m_url = url;
            m_cacheVersion = cacheVersion;
            System.Threading.Interlocked.Increment(ref s_inFlight);
            Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(new Uri(url).LocalPath);
                    if (File.Exists(path)) m_bytes = await File.ReadAllBytesAsync(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                using var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                        {
                            req.Content.Headers.Remove("Content-Type");
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                        }
                        else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await s_client.SendAsync(req);
                var body = await resp.Content.ReadAsByteArrayAsync();
                var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                m_responseHeaders = rh;
                m_bytes = body ?? new byte[0];
                if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (TaskCanceledException)
            {
                m_error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                m_error = "Cannot connect to destination host: " + e.Message;
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            finally
            {
                if (m_error == null && m_cacheVersion >= 0) Caching.MarkCached(m_url, m_cacheVersion);
                m_done = true;
                System.Threading.Interlocked.Decrement(ref s_inFlight);
            }
        }

        static int s_inFlight;

        // number of requests not finished yet (the frame loop naps while some are running)
        internal static int InFlight => System.Threading.Volatile.Read(ref s_inFlight);

        /// <summary>
        /// Both overloads ignore crc here, unlike Unity, which checks the downloaded bundle against
        /// it.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => LoadFromCacheOrDownload(url, version, 0u);

        // downloads (no disk cache); on success Caching.IsVersionCached(url, version) becomes true
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url, null, null, Math.Max(0, version));

        public bool isDone => m_done;

        // null while running and on success
        public string error => m_done ? m_error : null;

        public string text
        {
            get
            {
                if (!m_done) throw new UnityException("WWW is not ready downloading yet");
                return DecodeText(m_bytes);
            }
        }

        public Dictionary<string, string> responseHeaders => m_done ? m_responseHeaders : new Dictionary<string, string>();

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_done) throw new UnityException("WWW is not ready downloading yet");
                if (!m_assetBundleBuilt)
                {
                    m_assetBundleBuilt = true;
                    if (m_error == null) m_assetBundle = AssetBundle.FromBytes(m_bytes, m_url);
                }
                return m_assetBundle;
            }
        }

        /// <summary>
        /// Here this only sets a flag and the request keeps running, unlike Unity's Dispose, which
        /// aborts the download and frees its data.
        /// </summary>
        public void Dispose() => m_disposed = true;

        internal static string DecodeText(byte[] b)
        {
            if (b == null || b.Length == 0) return "";
            int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, start, b.Length - start);
        }
    }

    // the environment's proxy, except for 127.0.0.1 / localhost (the game's stand-in servers)
    internal sealed class LoopbackBypassProxy : IWebProxy
    {
        readonly IWebProxy m_inner;
        public LoopbackBypassProxy(IWebProxy inner) { m_inner = inner; }
        public ICredentials Credentials { get => m_inner?.Credentials; set { if (m_inner != null) m_inner.Credentials = value; } }
        public Uri GetProxy(Uri destination) => m_inner?.GetProxy(destination);
        public bool IsBypassed(Uri host) => host.IsLoopback || m_inner == null || m_inner.IsBypassed(host);
    }

    public sealed class WWWForm
    {
        readonly List<(string name, byte[] value)> m_fields = new List<(string, byte[])>();

        public WWWForm() { }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => m_fields.Add((fieldName, e.GetBytes(value ?? "")));

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        // application/x-www-form-urlencoded body
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var (name, value) in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Escape(Encoding.UTF8.GetBytes(name))).Append('=').Append(Escape(value));
                }
                return Encoding.ASCII.GetBytes(sb.ToString());
            }
        }

        static string Escape(byte[] bytes)
        {
            var sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                    sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public static class Caching
    {
        static readonly object s_lock = new object();
        static readonly HashSet<(string, int)> s_cached = new HashSet<(string, int)>();

        /// <summary>
        /// This always reports true here, with no cache initialisation behind it.
        /// </summary>
        public static bool ready => true;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;

        public static bool IsVersionCached(string url, int version)
        {
            lock (s_lock) return s_cached.Contains((url, version));
        }

        /// <summary>
        /// This clears only the in-memory set of url and version pairs, since nothing is ever
        /// written to disk, unlike Unity, which deletes its cached files.
        /// </summary>
        public static bool CleanCache()
        {
            lock (s_lock) s_cached.Clear();
            return true;
        }

        internal static void MarkCached(string url, int version)
        {
            lock (s_lock) s_cached.Add((url, version));
        }

        internal static void Reset() => CleanCache();
    }
}
