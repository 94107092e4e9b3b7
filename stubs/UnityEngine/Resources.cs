// Stand-in for the Unity engine: Resources (views from src/Resources, art as blanks of a plain
// size), and WWW/WWWForm, real HTTP sent as soon as a WWW is made. With WWW_REDIRECT set, every
// request goes to that base address with its own path and query, its original host in the
// X-Forwarded-Host header; unset, the device is offline and every request fails at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();
        public const int BlankSize = 64;

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefabs.LoadView(path);
            if (typeof(Component).IsAssignableFrom(type)) return Prefabs.LoadView(path)?.GetComponent(type) as Object;
            if (blanks.TryGetValue((path, type), out var found)) return found;
            Object asset;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Texture2D)) asset = new Texture2D(BlankSize, BlankSize);
            else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(BlankSize, BlankSize), new Rect(0, 0, BlankSize, BlankSize), new Vector2(0.5f, 0.5f));
            else asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            blanks[(path, type)] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { loaded = Load<T>(path), readyFrame = Time.frameCount + 1 };
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync<GameObject>(path);
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        const string Boundary = "----MagnetismFormBoundary";

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add((fieldName, contents, fileName, mimeType));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                    Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.field + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(20) };
        static readonly List<Task> pending = new List<Task>();
        readonly Task task;

        public string url { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Send(url, postData, headers);
            lock (pending) pending.Add(task);
        }

        /// <summary>The address a request for this URL really goes to, or null when the device is offline.</summary>
        internal static Uri Redirect(string url)
        {
            string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
            if (string.IsNullOrEmpty(redirect)) return null;
            var original = new Uri(url);
            return new Uri(redirect.TrimEnd('/') + original.PathAndQuery);
        }

        internal static HttpResponseMessage Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var target = Redirect(url);
            if (target == null) throw new HttpRequestException("Cannot resolve destination host: the device is offline");
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            request.Headers.TryAddWithoutValidation("X-Forwarded-Host", new Uri(url).Authority);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            return client.SendAsync(request).GetAwaiter().GetResult();
        }

        static Task lastSent = Task.CompletedTask;

        /// <summary>Requests leave one after another, in the order they were made.</summary>
        Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            lock (pending)
                return lastSent = lastSent.ContinueWith(_ =>
            {
                try
                {
                    using (var response = Fetch(url, postData, headers))
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        text = Encoding.UTF8.GetString(bytes);
                        if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                    text = string.Empty;
                    bytes = new byte[0];
                }
            }, TaskScheduler.Default);
        }

        bool waited;

        /// <summary>
        /// A yielded request that answers within two seconds finishes before the game goes on, as a
        /// quick network would; a slower one lets the game run on until it answers.
        /// </summary>
        internal bool WaitDone()
        {
            if (!waited) task.Wait(TimeSpan.FromSeconds(2));
            waited = true;
            if (!task.IsCompleted) return false;
            lock (pending) pending.Remove(task);
            return true;
        }

        internal static void WaitAll()
        {
            Task[] all;
            lock (pending) { all = pending.ToArray(); pending.Clear(); }
            Task.WaitAll(all, TimeSpan.FromSeconds(20));
        }

        public void Dispose() { }
    }
}
