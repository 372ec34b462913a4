// Stands in for the server connector library's models (DavinciConnector): the response base,
// users, client settings and the commerce models, as the JSON the server stand-in answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DavinciConnector
{
    /// <summary>
    /// Base of every answer. Game-side answers subclass it.
    /// </summary>
    public partial class Response
    {
    }

    public partial class User : Response
    {
        public long userId;
        public string username;
        public bool payer;

        public override string ToString()
        {
            return "User " + userId + " (" + username + ")";
        }
    }

    /// <summary>
    /// The signed-in user as the client keeps it: credentials, the session, device and push ids
    /// and the linked Facebook account.
    /// </summary>
    public partial class SessionUser : User
    {
        public string password;
        public string session;
        public string email;
        public string deviceId;
        public string deviceToken;
        public string firebaseToken;
        public string facebookId;
        public string facebookName;
        public string facebookAccessToken;
        public string facebookTokenForBusiness;
        public List<string> facebookIdsForBusiness;
        public List<int> applications;
    }

    public partial class Settings : Response
    {
        public partial class Property
        {
            public string key;
            public string value;
        }

        public partial class BannerCampaign
        {
            public string name;
            public string imageUrl;
            public string url;
            public long startDate;
            public long endDate;
        }

        public List<Property> properties = new List<Property>();
        public List<BannerCampaign> bannerCampaigns = new List<BannerCampaign>();
        public string adConfig;
    }

    public partial class CommercePrice
    {
        public string currency;
        public float amount;
    }

    public partial class CommerceAmount
    {
        public string currency;
        public float amount;
    }

    public partial class CommerceProduct
    {
        public long productId;
        public int applicationId;
        /// <summary>
        /// 3 is a hint pack.
        /// </summary>
        public int type;
        public string name;
        public string foreignId;
        public List<CommercePrice> prices = new List<CommercePrice>();
        public CommerceAmount walletAmount;
        /// <summary>
        /// Product display config as a JSON string, or empty.
        /// </summary>
        public string config;

        /// <summary>
        /// The wallet amount the product gives, 0 when it has none.
        /// </summary>
        [JsonIgnore]
        public long Amount
        {
            get { return walletAmount != null ? (long)walletAmount.amount : 0; }
        }
    }

    /// <summary>
    /// A sale campaign on some products. offerEnds is a unix time in seconds; 0 means it does not
    /// end.
    /// </summary>
    public partial class CommerceProductOffer
    {
        public string campaignKey;
        public long offerEnds;
        public List<long> productIds = new List<long>();
        public List<string> productNames = new List<string>();

        [JsonIgnore]
        public bool IsTimeLimited
        {
            get { return offerEnds > 0; }
        }

        [JsonIgnore]
        public bool IsActive
        {
            get { return offerEnds <= 0 || offerEnds > Utils.GetEpochTimestamp(); }
        }

        public bool AppliesTo(CommerceProduct product)
        {
            if (product == null)
            {
                return false;
            }
            return (productIds != null && productIds.Contains(product.productId))
                || (productNames != null && product.name != null && productNames.Contains(product.name));
        }
    }

    public partial class CommerceDetails : Response
    {
        public List<CommerceProduct> products = new List<CommerceProduct>();
        public List<CommerceProductOffer> offers = new List<CommerceProductOffer>();

        private IEnumerable<CommerceProductOffer> ActiveOffers
        {
            get { return offers == null ? Enumerable.Empty<CommerceProductOffer>() : offers.Where(o => o != null && o.IsActive); }
        }

        public bool HasOffers()
        {
            return ActiveOffers.Any();
        }

        public bool HasTimeLimitedOffer()
        {
            return ActiveOffers.Any(o => o.IsTimeLimited);
        }

        /// <summary>
        /// The latest end (local time) of the active time-limited offers, or null.
        /// </summary>
        public DateTime? GetFurthestOfferEndDate()
        {
            List<CommerceProductOffer> limited = ActiveOffers.Where(o => o.IsTimeLimited).ToList();
            if (limited.Count == 0)
            {
                return null;
            }
            return limited.Max(o => o.offerEnds).ToDateTimeFromUnix();
        }

        public bool HasOfferForProduct(CommerceProduct product)
        {
            return GetOfferForProduct(product) != null;
        }

        public CommerceProductOffer GetOfferForProduct(CommerceProduct product)
        {
            return ActiveOffers.FirstOrDefault(o => o.AppliesTo(product));
        }
    }

    public partial class CommerceWallet : Response
    {
        public string currency;
        public float amount;

        public override string ToString()
        {
            return "CommerceWallet " + currency + ": " + amount;
        }
    }

    public partial class PurchaseHistory : Response
    {
        public partial class HistoricPurchase
        {
            public string ProductName;
            public int NumProductPurchases;
        }

        public bool IsOrganicUser;
        public List<HistoricPurchase> HistoricPurchases = new List<HistoricPurchase>();

        [JsonIgnore]
        public bool HasHistoricPurchases
        {
            get { return HistoricPurchases != null && HistoricPurchases.Count > 0; }
        }
    }

    /// <summary>
    /// How many units of currency one US dollar buys.
    /// </summary>
    public partial class ExchangeRate : Response
    {
        public string currency;
        public float rate;
    }
}
