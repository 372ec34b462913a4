using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// The game's calls into the social network's SDK: init, login (with the business-scoped ids the
    /// server matches accounts by), logout, sharing, and the web store's products, currency and payments.
    /// The SDK's answers come through a callback or observable; Init when already initialized and
    /// any call made before init answer at once.
    /// </summary>
    public static class FacebookHelper
    {
        private static readonly string[] ReadPermissions = { "public_profile", "email", "user_friends" };

        public static bool IsInitialized
        {
            get { return FB.IsInitialized; }
        }

        public static bool IsLoggedIn
        {
            get { return FB.IsInitialized && FB.IsLoggedIn; }
        }

        /// <summary>Initializes the SDK once; the callback gets whether it is initialized.</summary>
        public static void Init(Action<bool> callback)
        {
            if (FB.IsInitialized)
            {
                if (callback != null) { callback(true); }
                return;
            }
            FB.Init(() =>
            {
                if (callback != null) { callback(FB.IsInitialized); }
            });
        }

        /// <summary>
        /// Logs in, then reads the user's name, token for business and ids for business; the model's
        /// Success is false if any step fails.
        /// </summary>
        public static void Login(Action<FacebookLoginModel> callback)
        {
            if (!FB.IsInitialized)
            {
                LoginFailed(callback, "not initialized");
                return;
            }
            FB.LogInWithReadPermissions(ReadPermissions, loginResult =>
            {
                if (loginResult == null || loginResult.Cancelled || !string.IsNullOrEmpty(loginResult.Error) || loginResult.AccessToken == null)
                {
                    LoginFailed(callback, loginResult == null ? "no result" : loginResult.Cancelled ? "cancelled" : loginResult.Error);
                    return;
                }
                Facebook.Unity.AccessToken token = loginResult.AccessToken;
                FB.API("me?fields=id,name,token_for_business", HttpMethod.GET, meResult =>
                {
                    JObject me = ParseAnswer(meResult);
                    if (me == null)
                    {
                        LoginFailed(callback, meResult == null ? "no result" : meResult.Error);
                        return;
                    }
                    FB.API("me/ids_for_business", HttpMethod.GET, idsResult =>
                    {
                        JObject ids = ParseAnswer(idsResult);
                        if (ids == null)
                        {
                            LoginFailed(callback, idsResult == null ? "no result" : idsResult.Error);
                            return;
                        }
                        FacebookLoginModel model = new FacebookLoginModel
                        {
                            Success = true,
                            UserId = token.UserId,
                            AccessToken = token.TokenString,
                            Name = (string)me["name"],
                            TokenForBusiness = (string)me["token_for_business"],
                            IdsForBusiness = new IdsForBusiness(ids["data"] is JArray data
                                ? data.Select(entry => (string)entry["id"]).Where(id => !string.IsNullOrEmpty(id))
                                : Enumerable.Empty<string>()),
                        };
                        Debug.Log("FacebookHelper: logged in as " + model.UserId + " (" + model.Name + ")");
                        if (callback != null) { callback(model); }
                    });
                });
            });
        }

        public static void LogOut()
        {
            if (FB.IsInitialized)
            {
                FB.LogOut();
            }
        }

        /// <summary>Shares a link with a title, text and picture; the callback gets whether it was posted.</summary>
        public static void ShareToFeed(string link, string title, string message, string picture, Action<bool> callback)
        {
            if (!FB.IsInitialized)
            {
                Debug.LogWarning("FacebookHelper: share before init");
                if (callback != null) { callback(false); }
                return;
            }
            FB.ShareLink(ToUri(link), title, message, ToUri(picture), result =>
            {
                bool success = result != null && !result.Cancelled && string.IsNullOrEmpty(result.Error);
                if (!success)
                {
                    Debug.Log("FacebookHelper: share failed: " + (result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error));
                }
                if (callback != null) { callback(success); }
            });
        }

        /// <summary>The signed-in user's currency, or null if it could not be read.</summary>
        public static void GetCurrency(Action<FacebookCurrencyModel> callback)
        {
            if (!FB.IsInitialized)
            {
                if (callback != null) { callback(null); }
                return;
            }
            FB.API("me?fields=currency", HttpMethod.GET, result =>
            {
                JObject answer = ParseAnswer(result);
                JObject currency = answer == null ? null : answer["currency"] as JObject;
                FacebookCurrencyModel model = null;
                if (currency != null && currency["user_currency"] != null)
                {
                    model = new FacebookCurrencyModel
                    {
                        currency = (string)currency["user_currency"],
                        usdExchangeInverse = currency["usd_exchange_inverse"] == null ? 1.0 : (double)currency["usd_exchange_inverse"],
                    };
                }
                else
                {
                    Debug.Log("FacebookHelper: no currency: " + (result == null ? "no result" : result.Error));
                }
                if (callback != null) { callback(model); }
            });
        }

        /// <summary>
        /// The store's products with the given graph ids, in the same order: each one's page address and
        /// prices by currency code. Emits once, or fails if the products could not be read.
        /// </summary>
        public static IObservable<FacebookProductModel[]> GetProducts(List<string> graphIds)
        {
            AsyncSubject<FacebookProductModel[]> subject = new AsyncSubject<FacebookProductModel[]>();
            if (!FB.IsInitialized)
            {
                subject.OnError(new Exception("[FacebookHelper] GetProducts: not initialized"));
                return subject;
            }
            string query = "?ids=" + string.Join(",", graphIds.Select(Uri.EscapeDataString)) + "&fields=url,data";
            FB.API(query, HttpMethod.GET, result =>
            {
                JObject answer = ParseAnswer(result);
                if (answer == null)
                {
                    subject.OnError(new Exception("[FacebookHelper] GetProducts: " + (result == null ? "no result" : result.Error)));
                    return;
                }
                FacebookProductModel[] products = graphIds.Select(id => ParseProduct(answer[id] as JObject)).ToArray();
                subject.OnNext(products);
                subject.OnCompleted();
            });
            return subject;
        }

        /// <summary>Buys the product at the given page address; the callback gets the payment's outcome.</summary>
        public static void PurchaseItem(string productUrl, Action<FacebookPurchaseModel> callback, int quantity)
        {
            if (!FB.IsInitialized)
            {
                if (callback != null) { callback(new FacebookPurchaseModel { error = "not initialized" }); }
                return;
            }
            FB.Canvas.Pay(productUrl, "purchaseitem", quantity, result =>
            {
                FacebookPurchaseModel model = new FacebookPurchaseModel();
                JObject answer = ParseAnswer(result);
                if (answer == null)
                {
                    model.error = result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error;
                }
                else
                {
                    string status = (string)answer["status"];
                    model.success = status == "completed";
                    model.isAsynchronous = status == "initiated";
                    model.paymentId = (string)answer["payment_id"];
                    model.signedRequest = (string)answer["signed_request"];
                    if (!model.success && !model.isAsynchronous)
                    {
                        model.error = (string)answer["error_message"] ?? ("payment " + (status ?? "failed"));
                    }
                }
                if (callback != null) { callback(model); }
            });
        }

        private static void LoginFailed(Action<FacebookLoginModel> callback, string error)
        {
            Debug.Log("FacebookHelper: login failed: " + error);
            if (callback != null) { callback(new FacebookLoginModel { Success = false, IdsForBusiness = new IdsForBusiness(null) }); }
        }

        /// <summary>The answer as JSON, or null for an error, a cancel or an empty answer.</summary>
        private static JObject ParseAnswer(IResult result)
        {
            if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
            {
                return null;
            }
            try
            {
                return JObject.Parse(result.RawResult);
            }
            catch (Exception e)
            {
                Debug.LogWarning("FacebookHelper: unreadable answer: " + e.Message);
                return null;
            }
        }

        private static FacebookProductModel ParseProduct(JObject product)
        {
            FacebookProductModel model = new FacebookProductModel();
            if (product == null)
            {
                return model;
            }
            model.url = (string)product["url"];
            JArray prices = product["data"] is JArray data && data.Count > 0 ? data[0]["price"] as JArray : null;
            if (prices != null)
            {
                foreach (JToken price in prices)
                {
                    string currency = (string)price["currency"];
                    if (!string.IsNullOrEmpty(currency) && price["amount"] != null)
                    {
                        model.price[currency] = (double)price["amount"];
                    }
                }
            }
            return model;
        }

        private static Uri ToUri(string text)
        {
            Uri uri;
            return !string.IsNullOrEmpty(text) && Uri.TryCreate(text, UriKind.Absolute, out uri) ? uri : null;
        }
    }

    /// <summary>The outcome of a login: the user and the tokens the server links the account with.</summary>
    public class FacebookLoginModel
    {
        public bool Success { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string AccessToken { get; set; }
        public string TokenForBusiness { get; set; }
        public IdsForBusiness IdsForBusiness { get; set; }
    }

    /// <summary>The user's ids in each of the business's apps.</summary>
    public class IdsForBusiness
    {
        private readonly List<string> m_ids;

        public IdsForBusiness(IEnumerable<string> ids)
        {
            m_ids = ids == null ? new List<string>() : ids.ToList();
        }

        /// <summary>Whether the id is this user's id in one of the business's apps.</summary>
        public bool HasScopedId(string id)
        {
            return !string.IsNullOrEmpty(id) && m_ids.Contains(id);
        }

        public List<string> GetList()
        {
            return new List<string>(m_ids);
        }
    }

    /// <summary>The user's currency and its rate against the dollar.</summary>
    public class FacebookCurrencyModel
    {
        public string currency;
        public double usdExchangeInverse;
    }

    /// <summary>A web store product: its page address and its prices by currency code.</summary>
    public class FacebookProductModel
    {
        public string url;
        public Dictionary<string, double> price = new Dictionary<string, double>();
    }

    /// <summary>The outcome of a web payment; an asynchronous one is still pending.</summary>
    public class FacebookPurchaseModel
    {
        public bool success;
        public bool isAsynchronous;
        public string paymentId;
        public string signedRequest;
        public string error;
    }
}
