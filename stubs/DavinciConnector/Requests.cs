// Stands in for the server connector library's request classes (DavinciConnector): sign-in,
// settings, commerce and event requests, with the endpoints the server stand-in answers.
using System.Collections.Generic;

namespace DavinciConnector
{
    public partial class RequestDeviceLogin : Request<SessionUser>
    {
        public SessionUser user;
        public string advertisingId;

        public override string Endpoint { get { return "user/device-login"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestAutoRegister : Request<SessionUser>
    {
        public bool applicationSpecific;
        public SessionUser user;

        public override string Endpoint { get { return "user/auto-register"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestLogin : Request<SessionUser>
    {
        public SessionUser user;
        public string advertisingId;

        public override string Endpoint { get { return "user/login"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestRegister : Request<SessionUser>
    {
        public SessionUser user;
        public string advertisingId;

        public override string Endpoint { get { return "user/register"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestFacebookLogin : Request<SessionUser>
    {
        public SessionUser user;
        public string advertisingId;

        public override string Endpoint { get { return "user/facebook-login"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestUpdateUser : Request<SessionUser>
    {
        public SessionUser user;

        public override string Endpoint { get { return "user/update"; } }
        public override bool Persistent { get { return false; } }
    }

    public partial class RequestRegisterPushId : Request<SessionUser>
    {
        public SessionUser user;

        public override string Endpoint { get { return "user/push-id"; } }
    }

    public partial class RequestSettings : Request<Settings>
    {
        public SessionUser user;
        public string adConfigId;

        public override string Endpoint { get { return "client/settings"; } }
        public override bool RequiresSession { get { return false; } }
    }

    public partial class RequestCommerceDetails : Request<CommerceDetails>
    {
        public override string Endpoint { get { return "commerce/details"; } }
        public override bool Persistent { get { return false; } }
    }

    public partial class RequestPurchase : Request<User>
    {
        public CommerceProduct product;
        public string receipt;
        public string receiptTransactionId;
        public string purchaseCurrency;
        public int purchasePrice;
        public string currency;
        public int level;
        public string campaignKey;

        public override string Endpoint { get { return "commerce/purchase"; } }
    }

    public partial class RequestGetBalance : Request<CommerceWallet>
    {
        public string currency;
        public int localAmount;

        public override string Endpoint { get { return "commerce/balance"; } }
        public override bool Persistent { get { return false; } }
    }

    public partial class RequestPurchaseHistory : Request<PurchaseHistory>
    {
        public override string Endpoint { get { return "commerce/purchase-history"; } }
        public override bool Persistent { get { return false; } }
    }

    public partial class RequestExchangeRate : Request<ExchangeRate>
    {
        public string purchaseCurrency;

        public override string Endpoint { get { return "commerce/exchange-rate"; } }
        public override bool RequiresSession { get { return false; } }
    }

    /// <summary>
    /// Moves the hint wallet of SyncSourceUserId into the wallet of the session's user.
    /// </summary>
    public partial class SyncWalletsRequest : Request<CommerceWallet>
    {
        public long SyncSourceUserId;
        public string currency = "7";

        public override string Endpoint { get { return "commerce/sync-wallets"; } }
        public override bool Persistent { get { return false; } }
    }

    /// <summary>
    /// A batch of analytics lines in CSV form, with the Header naming the columns.
    /// </summary>
    public partial class EventRequest : Request<Response>
    {
        public string Header;
        public List<string> Events;

        public override string Endpoint { get { return "events/log"; } }
    }

    public partial class RequestRegisterCustomEvent : Request<Response>
    {
        public string eventName;
        public Dictionary<string, string> vars = new Dictionary<string, string>();

        public override string Endpoint { get { return "events/custom"; } }

        /// <summary>
        /// Copies the variables into this request and returns it, for chaining.
        /// </summary>
        public RequestRegisterCustomEvent TrackVars(TrackVars trackVars)
        {
            if (trackVars != null)
            {
                foreach (KeyValuePair<string, string> pair in trackVars.Vars)
                {
                    vars[pair.Key] = pair.Value;
                }
            }
            return this;
        }
    }

    /// <summary>
    /// Named values attached to a custom event.
    /// </summary>
    public partial class TrackVars
    {
        private readonly Dictionary<string, string> m_vars = new Dictionary<string, string>();

        public IDictionary<string, string> Vars
        {
            get { return m_vars; }
        }

        public TrackVars Add(string key, object value)
        {
            m_vars[key] = value != null ? value.ToString() : string.Empty;
            return this;
        }
    }
}
