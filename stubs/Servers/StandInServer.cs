// Stand-in for the game's servers and Kakao's API, on 127.0.0.1, by path:
//   /q            the statistics server: keeps each report (act in/out/pay/buy) with the device id
//   /opengame     the invite server: counts the inviters not yet rewarded to that player
//   /set, /get    the game server: a player's sections, "-1" for a player it does not know
//   /oauth/...    Kakao sign-in: authorize redirects to the callback with a new code; token trades
//                 a code it issued (once) for a token
//   /v1/...       Kakao's user and story calls, which check the token
// Its state is kept in the data folder: state.json, and reports.log with a JSON line a report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

namespace Servers
{
    public sealed class StandInServer : IDisposable
    {
        class State
        {
            public Dictionary<string, string> Players = new Dictionary<string, string>();
            public Dictionary<string, List<string>> Rewarded = new Dictionary<string, List<string>>();
            public List<string> Codes = new List<string>();
            public List<string> Tokens = new List<string>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly string dataDir;
        readonly State state;
        readonly Thread thread;

        readonly ManualResetEventSlim storyAnswers = new ManualResetEventSlim(true);

        /// <summary>While true, Kakao Story keeps its answers to posts until the caller sets it false again.</summary>
        public bool HoldStoryAnswers
        {
            get { return !storyAnswers.IsSet; }
            set { if (value) storyAnswers.Reset(); else storyAnswers.Set(); }
        }

        /// <summary>Whether a signed-in Kakao user may post to Kakao Story.</summary>
        public bool StoryUser { get; set; } = true;
        public int Port { get; }

        public StandInServer(int port, string dataDir)
        {
            Port = port;
            this.dataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            string file = Path.Combine(dataDir, "state.json");
            state = File.Exists(file) ? JsonMapper.ToObject<State>(File.ReadAllText(file)) : new State();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public string ReportsFile { get { return Path.Combine(dataDir, "reports.log"); } }

        /// <summary>The reports kept so far, one JSON object each.</summary>
        public List<JsonData> Reports(string kind)
        {
            if (!File.Exists(ReportsFile)) return new List<JsonData>();
            return File.ReadAllLines(ReportsFile).Select(JsonMapper.ToObject).Where(r => (string)r["kind"] == kind).ToList();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    lock (state) Handle(ctx);
                }
                catch (Exception e)
                {
                    Answer(ctx, 500, e.Message);
                }
            }
        }

        static void Answer(HttpListenerContext ctx, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        void Save()
        {
            File.WriteAllText(Path.Combine(dataDir, "state.json"), JsonMapper.ToJson(state));
        }

        void Report(string kind, Dictionary<string, string> fields)
        {
            var line = new Dictionary<string, string>(fields) { ["kind"] = kind, ["time"] = DateTime.Now.ToString("o") };
            File.AppendAllText(ReportsFile, JsonMapper.ToJson(line) + "\n");
        }

        static Dictionary<string, string> Form(byte[] body, string contentType)
        {
            var form = new Dictionary<string, string>();
            string text = Encoding.UTF8.GetString(body);
            if (contentType != null && contentType.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
                foreach (var part in text.Split(boundary))
                {
                    int name = part.IndexOf("name=\"");
                    int bodyAt = part.IndexOf("\r\n\r\n");
                    if (name < 0 || bodyAt < 0) continue;
                    string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
                    form[key] = part.Substring(bodyAt + 4).TrimEnd('\r', '\n');
                }
                return form;
            }
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        bool Authorized(HttpListenerContext ctx)
        {
            // Any word before the first space counts as the scheme here, while Kakao expects
            // "Bearer".
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            string token = auth.Contains(' ') ? auth.Substring(auth.IndexOf(' ') + 1) : "";
            return state.Tokens.Contains(token);
        }

        void Handle(HttpListenerContext ctx)
        {
            var request = ctx.Request;
            byte[] body;
            using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }
            var form = Form(body, request.ContentType);
            foreach (string key in request.QueryString) form[key] = request.QueryString[key];
            string path = request.Url.AbsolutePath.TrimEnd('/');

            switch (path)
            {
                case "/q":
                    Report("statistics", form);
                    Answer(ctx, 200, "1");
                    return;
                case "/opengame":
                    {
                        string[] parts = form["data"].Split(';');
                        string player = parts[0];
                        if (!state.Rewarded.TryGetValue(player, out var rewarded)) state.Rewarded[player] = rewarded = new List<string>();
                        int count = 0;
                        foreach (var inviter in parts.Length > 1 ? parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0])
                            if (!rewarded.Contains(inviter)) { rewarded.Add(inviter); count++; }
                        Save();
                        Answer(ctx, 200, count.ToString());
                        return;
                    }
                case "/set":
                    state.Players[form["id"]] = form["info"];
                    Save();
                    Answer(ctx, 200, "1");
                    return;
                case "/get":
                    Answer(ctx, 200, state.Players.TryGetValue(form["id"], out var info) ? info : "-1");
                    return;
                case "/oauth/authorize":
                    {
                        string code = Guid.NewGuid().ToString("N");
                        state.Codes.Add(code);
                        Save();
                        // This redirects at once with no sign-in page and ignores client_id and
                        // response_type, which Kakao's authorize endpoint requires.
                        ctx.Response.Redirect(form["redirect_uri"].TrimEnd('/') + "/?code=" + code);
                        ctx.Response.Close();
                        return;
                    }
                case "/oauth":
                    Answer(ctx, 200, "<html>signed in</html>");
                    return;
                case "/oauth/token":
                    {
                        // Only the code is checked here, while Kakao's token endpoint also
                        // requires grant_type, client_id and redirect_uri. Codes here never
                        // expire.
                        if (!form.TryGetValue("code", out var code) || !state.Codes.Remove(code))
                        {
                            Answer(ctx, 400, "{\"error\":\"invalid_grant\"}");
                            return;
                        }
                        string token = Guid.NewGuid().ToString("N");
                        state.Tokens.Add(token);
                        Save();
                        // Kakao's answer also carries expires_in and a refresh_token, and tokens
                        // here never expire.
                        Answer(ctx, 200, "{\"token_type\":\"bearer\",\"access_token\":\"" + token + "\"}");
                        return;
                    }
            }

            if (!path.StartsWith("/v1/"))
            {
                Answer(ctx, 404, "not found");
                return;
            }
            if (!Authorized(ctx))
            {
                Answer(ctx, 401, "{\"code\":-401,\"msg\":\"this access token does not exist\"}");
                return;
            }
            switch (path)
            {
                case "/v1/api/story/isstoryuser":
                    Answer(ctx, 200, "{\"isStoryUser\":" + (StoryUser ? "true" : "false") + "}");
                    return;
                case "/v1/user/logout":
                case "/v1/user/unlink":
                    state.Tokens.Remove((request.Headers["Authorization"] ?? "").Split(' ').Last());
                    Save();
                    Answer(ctx, 200, "{\"id\":1}");
                    return;
                case "/v1/api/story/upload/multi":
                    {
                        bool png = Encoding.Latin1.GetString(body).Contains("\u0089PNG\r\n");
                        string image = "/story/" + Guid.NewGuid().ToString("N") + ".png";
                        Report("kakao_upload", new Dictionary<string, string> { { "image", image }, { "bytes", body.Length.ToString() }, { "png", png.ToString() } });
                        Answer(ctx, 200, "[\"" + image + "\"]");
                        return;
                    }
                case "/v1/api/story/post/link":
                case "/v1/api/story/post/photo":
                case "/v1/api/story/post/note":
                    {
                        storyAnswers.Wait();
                        Report("kakao_" + path.Substring(path.LastIndexOf('/') + 1), form);
                        Answer(ctx, 200, "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\"}");
                        return;
                    }
            }
            Answer(ctx, 404, "not found");
        }

        public void Dispose()
        {
            storyAnswers.Set();
            listener.Close();
        }
    }
}
