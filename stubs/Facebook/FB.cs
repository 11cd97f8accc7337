// Stand-in for the Facebook SDK (Facebook.Unity): no network; a local player signs in at once
// with the permissions asked for, kept in the save between launches as the SDK keeps its access
// token; the Graph API answers that player's fields, and requests and invites answer sent with an id.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public AccessToken AccessToken { get { return AccessToken.CurrentAccessToken; } }

        public Result(Dictionary<string, object> values) { ResultDictionary = values; RawResult = JsonMapper.ToJson(values); }
        public static Result Failure(string message)
        {
            var r = new Result(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message } } } });
            r.Error = message;
            return r;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
        public override string ToString() { return TokenString; }
    }

    public static class FB
    {
        /// <summary>The local player who signs in.</summary>
        public static string PlayerId = "100000000000001", PlayerName = "Local Player", PlayerEmail = "player@localhost";
        /// <summary>The login kept between launches: its granted permissions, in PlayerPrefs.</summary>
        const string LoginKey = "facebook/permissions";
        static int lastRequest;

        /// <summary>
        /// Fixed in this stub; the SDK returns the app id set in its Facebook settings.
        /// </summary>
        public static string AppId { get { return "local-app"; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            AccessToken.CurrentAccessToken = PlayerPrefs.HasKey(LoginKey) ? Token(PlayerPrefs.GetString(LoginKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) : null;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Grants every asked permission at once, with no login dialog and never a cancelled or
        /// error result. The SDK shows a dialog, and the player may cancel it or grant fewer
        /// permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var granted = (AccessToken.CurrentAccessToken?.Permissions ?? new string[0]).Union(permissions ?? new string[0]).ToList();
            AccessToken.CurrentAccessToken = Token(granted);
            PlayerPrefs.SetString(LoginKey, string.Join(",", granted));
            callback?.Invoke(new Result(new Dictionary<string, object> { { "user_id", PlayerId }, { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "granted_permissions", string.Join(",", granted) } }));
        }

        static AccessToken Token(IEnumerable<string> permissions)
        {
            return new AccessToken { TokenString = "local-token-" + PlayerId, UserId = PlayerId, Permissions = permissions };
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(LoginKey);
        }

        /// <summary>Answers /me (or the player's id) with the asked fields, /me/permissions, and /ID/picture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            callback?.Invoke(Graph(query));
        }

        static Result Graph(string query)
        {
            if (!IsLoggedIn) return Result.Failure("An active access token must be used to query information about the current user.");
            var parts = query.Split('?');
            var path = parts[0].Trim('/').Split('/');
            var args = (parts.Length > 1 ? parts[1] : "").Split('&').Select(a => a.Split('=')).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1]);
            if (path.Length == 2 && path[1] == "picture") return new Result(Picture(path[0] == "me" ? PlayerId : path[0]));
            if (path[0] != "me" && path[0] != PlayerId) return Result.Failure("Unknown path " + parts[0]);
            if (path.Length == 2 && path[1] == "permissions")
                return new Result(new Dictionary<string, object> { { "data", AccessToken.CurrentAccessToken.Permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
            if (path.Length > 1) return Result.Failure("Unknown path " + parts[0]);
            var values = new Dictionary<string, object> { { "id", PlayerId }, { "name", PlayerName }, { "email", PlayerEmail }, { "picture", Picture(PlayerId) } };
            var fields = (args.TryGetValue("fields", out var f) ? f : "id,name").Split(',');
            return new Result(values.Where(v => fields.Contains(v.Key)).ToDictionary(v => v.Key, v => v.Value));
        }

        static Dictionary<string, object> Picture(string id)
        {
            return new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "local://picture/" + id }, { "is_silhouette", false } } } };
        }

        /// <summary>
        /// Answers at once with no dialog and never reports cancellation. The SDK opens a request
        /// dialog that the player can dismiss.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var values = new Dictionary<string, object> { { "request", (++lastRequest).ToString() } };
            if (to != null) values["to"] = string.Join(",", to);
            callback?.Invoke(new Result(values));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                // Always reports completion. The SDK shows an invite dialog that the player can
                // cancel.
                callback?.Invoke(new Result(new Dictionary<string, object> { { "did_complete", true } }));
            }
        }
    }
}
