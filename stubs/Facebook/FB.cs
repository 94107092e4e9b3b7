// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: plain. The account, its
// friends and its app requests come from the JSON file that FACEBOOK_ACCOUNT names:
//   {"id": "...", "name": "...", "friends": [{"id", "name"}],
//    "apprequests": [{"id": "...", "from": {"id": "...", "name": "..."}}], "login": "cancel"}
// Unset (or no such file), sign-in fails. A sign-in is remembered in the data folder
// (Facebook.token), as the SDK keeps its token. Deleted requests stay deleted for the run. Purchases,
// app activations and app requests are kept as lines in Facebook.log in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IAppRequestResult : IResult { }

    class Result : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static readonly HashSet<string> deleted = new HashSet<string>();
        static JsonData account;
        static int requestCount;

        static FB()
        {
            Host.OnReset(() => { IsInitialized = false; IsLoggedIn = false; account = null; deleted.Clear(); });
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static void Log(string line)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "Facebook.log"), line + "\n");
        }

        static string TokenFile { get { return Path.Combine(Application.persistentDataPath, "Facebook.token"); } }

        static JsonData Account()
        {
            string file = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
            return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JsonMapper.ToObject(File.ReadAllText(file));
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (File.Exists(TokenFile) && (account = Account()) != null) IsLoggedIn = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Log("ActivateApp");
        }

        /// <summary>
        /// The permissions are ignored, and this callback, like those of Init, API and AppRequest,
        /// runs before the call returns, where the SDK answers later, after its login dialog or
        /// network request.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var result = new Result();
            var data = Account();
            if (data == null) result.Error = "Login failed: no account";
            else if (data.Keys.Contains("login") && data["login"].ToString() == "cancel") result.Cancelled = true;
            else
            {
                account = data;
                IsLoggedIn = true;
                string token = Guid.NewGuid().ToString("N");
                File.WriteAllText(TokenFile, token);
                result.RawResult = "{\"access_token\":\"" + token + "\",\"user_id\":\"" + data["id"] + "\"}";
            }
            callback?.Invoke(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData = null)
        {
            var result = new Result();
            string path = query.TrimStart('/');
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (method == HttpMethod.DELETE)
            {
                deleted.Add(path);
                result.RawResult = "{\"success\":true}";
            }
            else if (path == "me")
                result.RawResult = JsonMapper.ToJson(new Dictionary<string, string> { { "id", account["id"].ToString() }, { "name", account["name"].ToString() } });
            else if (path == "me/friends")
                result.RawResult = "{\"data\":" + List("friends", e => true) + "}";
            else if (path == "me/apprequests")
                result.RawResult = "{\"data\":" + List("apprequests", e => !deleted.Contains(e["id"].ToString())) + "}";
            else if (path.EndsWith("/picture"))
            {
                // Each path ending in /picture gives the same blank texture, not the profile image
                // that the Graph API returns.
                result.Texture = new Texture2D(Resources.BlankSize, Resources.BlankSize);
                result.RawResult = "{}";
            }
            else result.Error = "Unknown path " + query;
            callback?.Invoke(result);
        }

        static string List(string key, Func<JsonData, bool> keep)
        {
            var items = new List<string>();
            if (account.Keys.Contains(key))
                for (int i = 0; i < account[key].Count; i++)
                    if (keep(account[key][i])) items.Add(account[key][i].ToJson());
            return "[" + string.Join(",", items) + "]";
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else
            {
                string filter = filters == null ? "" : string.Join(",", filters);
                Log("AppRequest " + message + " filters=" + filter);
                // The result never lists recipients, and to, excludeIds, maxRecipients, data and
                // title are ignored, while the SDK returns the ids chosen in its request dialog.
                result.RawResult = "{\"request\":\"request" + (++requestCount) + "\",\"to\":[]}";
            }
            callback?.Invoke(result);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            string extra = parameters == null ? "" : string.Join(",", parameters.Select(p => p.Key + "=" + p.Value));
            Log("LogPurchase " + logPurchase.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency + " " + extra);
        }
    }
}
