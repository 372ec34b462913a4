// Stands in for the social network's sign-in SDK (Facebook.Unity): init, login as a fixed test user with a locally made token, share, a few graph queries; payments fail. Answers come on the next frame; every call is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    /// <summary>An answer of the SDK: an error text, or the answer as JSON text and as a dictionary.</summary>
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    /// <summary>The signed-in user's token.</summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions == null ? new List<string>() : permissions.ToList();
        }

        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }

        /// <summary>The token of the signed-in user, or null; kept on the device (the data folder) across runs.</summary>
        public static AccessToken CurrentAccessToken
        {
            get { return FB.IsInitialized ? FB.s_token : null; }
        }
    }

    internal sealed class Result : ILoginResult, IShareResult, IGraphResult, IPayResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }

        public static Result Failed(string error)
        {
            return new Result { Error = error, RawResult = string.Empty, ResultDictionary = new Dictionary<string, object>() };
        }

        public static Result Answer(JObject json)
        {
            return new Result
            {
                RawResult = json.ToString(Formatting.None),
                ResultDictionary = (IDictionary<string, object>)ToPlain(json),
            };
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    public static class FB
    {
        public const string TestUserId = "100000000000001";
        public const string TestUserName = "Test User";
        public const string TestTokenForBusiness = "TFB-StandIn-100000000000001";
        public const string TestOtherAppScopedId = "100000000000002";

        private const string SessionFileName = "facebook_session.json";

        private static string s_initializedFor;
        internal static AccessToken s_token;

        /// <summary>True once Init has answered on this device (data folder).</summary>
        public static bool IsInitialized
        {
            get { return s_initializedFor != null && s_initializedFor == Application.persistentDataPath; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            Debug.Log("FB.Init()");
            Later(() =>
            {
                s_initializedFor = Application.persistentDataPath;
                s_token = LoadSession();
                Debug.Log("FB.Init: initialized, logged in: " + (s_token != null));
                if (onInitComplete != null) { onInitComplete(); }
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> asked = permissions == null ? new List<string>() : permissions.ToList();
            Debug.Log("FB.LogInWithReadPermissions(" + string.Join(",", asked) + ")");
            Later(() =>
            {
                if (!IsInitialized)
                {
                    Answer(callback, Result.Failed("FB.Init() has not been called"));
                    return;
                }
                if (s_token == null)
                {
                    s_token = new AccessToken("EAAB" + Guid.NewGuid().ToString("N"), TestUserId, DateTime.UtcNow.AddDays(60), asked);
                    SaveSession(s_token);
                }
                JObject json = new JObject
                {
                    ["user_id"] = s_token.UserId,
                    ["access_token"] = s_token.TokenString,
                    ["granted_permissions"] = string.Join(",", s_token.Permissions),
                };
                Result result = Result.Answer(json);
                result.AccessToken = s_token;
                Debug.Log("FB.LogInWithReadPermissions: logged in as " + s_token.UserId);
                Answer(callback, result);
            });
        }

        public static void LogOut()
        {
            Debug.Log("FB.LogOut()");
            if (!IsInitialized) { return; }
            s_token = null;
            string path = SessionPath();
            if (File.Exists(path)) { File.Delete(path); }
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("FB.ShareLink(" + contentURL + ", " + contentTitle + ", " + contentDescription + ", " + photoURL + ")");
            Later(() =>
            {
                if (!IsInitialized)
                {
                    Answer(callback, Result.Failed("FB.Init() has not been called"));
                    return;
                }
                string postId = (s_token == null ? TestUserId : s_token.UserId) + "_" + DateTime.UtcNow.Ticks;
                Result result = Result.Answer(new JObject { ["postId"] = postId });
                result.PostId = postId;
                Debug.Log("FB.ShareLink: shared as post " + postId);
                Answer(callback, result);
            });
        }

        /// <summary>
        /// A graph request. Answers "me" (fields id, name, token_for_business, currency) and
        /// "me/ids_for_business" for the signed-in user; anything else is an unknown object.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Debug.Log("FB.API(" + query + ", " + method + ")");
            Later(() =>
            {
                Result result = Graph(query ?? string.Empty, method);
                Debug.Log("FB.API(" + query + "): " + (result.Error ?? result.RawResult));
                Answer(callback, result);
            });
        }

        public static class Canvas
        {
            /// <summary>A web payment; not available on this device, so it always fails.</summary>
            public static void Pay(string product, string action, int quantity, FacebookDelegate<IPayResult> callback)
            {
                Debug.Log("FB.Canvas.Pay(" + product + ", " + action + ", " + quantity + ")");
                Later(() => Answer(callback, Result.Failed("Payments are not available on this platform")));
            }
        }

        private static Result Graph(string query, HttpMethod method)
        {
            if (!IsInitialized) { return Result.Failed("FB.Init() has not been called"); }
            string path = query.TrimStart('/');
            List<string> fields = new List<string>();
            int questionMark = path.IndexOf('?');
            if (questionMark >= 0)
            {
                foreach (string pair in path.Substring(questionMark + 1).Split('&'))
                {
                    if (pair.StartsWith("fields=", StringComparison.Ordinal))
                    {
                        fields.AddRange(Uri.UnescapeDataString(pair.Substring(7)).Split(',').Select(f => f.Trim()));
                    }
                }
                path = path.Substring(0, questionMark);
            }
            path = path.TrimEnd('/');
            if (method != HttpMethod.GET) { return Result.Failed("(#3) Application does not have the capability to make this API call."); }
            bool aboutMe = path == "me" || path.StartsWith("me/", StringComparison.Ordinal);
            if (aboutMe && s_token == null) { return Result.Failed("(#2500) An active access token must be used to query information about the current user."); }
            if (path == "me")
            {
                if (fields.Count == 0) { fields.AddRange(new[] { "id", "name" }); }
                JObject me = new JObject();
                foreach (string field in fields)
                {
                    switch (field)
                    {
                        case "id": me["id"] = s_token.UserId; break;
                        case "name": me["name"] = TestUserName; break;
                        case "token_for_business": me["token_for_business"] = TestTokenForBusiness; break;
                        case "currency":
                            me["currency"] = new JObject
                            {
                                ["user_currency"] = "USD",
                                ["currency_offset"] = 100,
                                ["usd_exchange"] = 1.0,
                                ["usd_exchange_inverse"] = 1.0,
                            };
                            break;
                        default: return Result.Failed("(#100) Tried accessing nonexisting field (" + field + ")");
                    }
                }
                return Result.Answer(me);
            }
            if (path == "me/ids_for_business")
            {
                return Result.Answer(new JObject
                {
                    ["data"] = new JArray
                    {
                        new JObject { ["id"] = s_token.UserId, ["app"] = new JObject { ["name"] = Application.productName, ["id"] = "1" } },
                        new JObject { ["id"] = TestOtherAppScopedId, ["app"] = new JObject { ["name"] = "Sister app", ["id"] = "2" } },
                    },
                });
            }
            return Result.Failed("(#803) Some of the aliases you requested do not exist: " + query);
        }

        private static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : class, IResult
        {
            if (callback != null) { callback(result as T); }
        }

        /// <summary>Runs the action on the next frame, as the SDK answers asynchronously.</summary>
        private static void Later(Action action)
        {
            UniRx.FrameClock.After(TimeSpan.Zero, action);
        }

        private static string SessionPath()
        {
            return Path.Combine(Application.persistentDataPath, SessionFileName);
        }

        private static AccessToken LoadSession()
        {
            string path = SessionPath();
            if (!File.Exists(path)) { return null; }
            try
            {
                JObject json = JObject.Parse(File.ReadAllText(path));
                return new AccessToken(
                    (string)json["token"],
                    (string)json["userId"],
                    (DateTime)json["expires"],
                    json["permissions"] == null ? null : json["permissions"].Values<string>());
            }
            catch (Exception e)
            {
                Debug.LogWarning("FB: could not read the stored session: " + e.Message);
                return null;
            }
        }

        private static void SaveSession(AccessToken token)
        {
            JObject json = new JObject
            {
                ["token"] = token.TokenString,
                ["userId"] = token.UserId,
                ["expires"] = token.ExpirationTime,
                ["permissions"] = new JArray(token.Permissions.ToArray()),
            };
            File.WriteAllText(SessionPath(), json.ToString());
        }
    }
}
