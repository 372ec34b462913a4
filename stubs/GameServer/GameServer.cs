// Stands in for the game's backend service: a plain in-process server (nothing listens on the
// network). UnityHttpExecutor hands it each request as JSON and gets the answer back as JSON.
// It keeps its state in <data folder>/server_state.json and reads server_settings.json,
// server_products.json, server_offers.json and server_daily_boards.json from the data folder when
// present there, else from GameServer/Data/ next to the program.
//
// Request envelope: { "endpoint", "method", "url", "applicationId", "requestId", "userId",
//   "session", "version", "locale", "deviceModel", "osVersion", "platform", "userAgent",
//   "body": { ... } }
// Answer envelope:  { "status": 200 | 4xx | 500, "error": null | "message", "forceUpgrade": bool,
//   "body": { ... } | null }
// Body field names are matched without regard to case. (S) = needs a session.
//
// Connector endpoints (bodies are the DavinciConnector request fields):
//   user/device-login     {user, advertisingId} -> SessionUser without session; "unknown device"
//   user/auto-register    {applicationSpecific, user} -> new SessionUser (username, password)
//   user/login            {user, advertisingId} -> SessionUser with session; "unknown username"
//   user/register         {user: username, password} -> SessionUser with session
//   user/facebook-login   {user: facebookId, ...} -> SessionUser with session; "unknown username"
//   user/update (S)       {user} -> SessionUser        user/push-id (S) {user} -> SessionUser
//   client/settings       {user, adConfigId} -> {properties:[{key,value}], bannerCampaigns, adConfig}
//   commerce/details (S)  {} -> {products:[CommerceProduct], offers:[CommerceProductOffer]}
//   commerce/purchase (S) {product, receipt, receiptTransactionId, ...} -> {userId, username, payer};
//                         only receipts the store stand-in issued (Receipts.cs)
//   commerce/balance (S)  {currency, localAmount} -> {currency, amount}
//   commerce/purchase-history (S) {} -> {IsOrganicUser, HistoricPurchases:[{ProductName, NumProductPurchases}]}
//   commerce/exchange-rate {purchaseCurrency} -> {currency, rate}
//   commerce/sync-wallets (S) {SyncSourceUserId, currency} -> {currency, amount}
//   events/log (S) {Header, Events:[..]} -> {}      events/custom (S) {eventName, vars} -> {}
//
// Game endpoints (for the game-side request classes in src/):
//   State = {"BrainSize": int, "Progress": [{"Language", "CurrentPack", "CurrentLevelInPack"}],
//            "UsedHints": [{"Language", "Pack", "LevelInPack", "UsedHints": "0,1,0"}]}
//   Progress holds the last level completed in each language.
//   game/state (S)           {} -> {"State": State}
//   game/state/sync (S)      {"SyncSourceUserId"} -> {"State": State} (source merged into session user)
//   game/hints/use (S)       {"Amount", "Language", "Pack", "LevelInPack", "WordIndex", "WordCount"?,
//                            "LocalAmount"?}
//                            -> {"State": State, "Wallet": {"currency": "7", "amount"}}; "not enough hints"
//   game/hints/deposit (S)   {"Amount", "Reason", "LocalAmount"?} -> {"currency": "7", "amount"}
//   (LocalAmount, the client's count after the change, only seeds a wallet not yet created)
//   game/level/started (S)   {"Language", "Pack", "Level", "Hints"} -> {}
//   game/level/completed (S) {"Language", "Pack", "Level", "Hints", "UsedHints", "Duration", "BrainSize"}
//                            -> {"State": State} (solved count +1 on the player's first completion;
//                            progress moves forward only for packs 0..999; brain size keeps the max)
//   game/solved-counts       {"Language", "Pack", "NumLevels"} -> {"SolvedCounts": [int, ...]}
//   game/daily-boards        {"Language"} -> {"Language", "Day" (day of year), "Boards": [{"Board",
//                            "Words": [..]}], "StampsGivenByLevel": [int, ...]}; "no daily boards"
//   game/puzzles/get         {"PuzzleId"} -> {"Puzzle": {"PuzzleId", "Board", "Words", "Size"}}; "unknown puzzle"
//   game/puzzles/create (S)  {"Board", "Words", "Size": "WxH"} -> {"Puzzle": {...}}
//
// Data files (JSON): server_settings.json {"minimumVersion": "1.2" (older clients get forceUpgrade),
//   "adConfig", "adConfigs": {adConfigId: config}, "bannerCampaigns": [], "properties": [{"key",
//   "value"}]} (a non-string value is sent as its JSON text); server_products.json {"products":
//   [CommerceProduct], "exchangeRates": {"EUR": 0.92}}; server_offers.json {"offers": [{"campaignKey",
//   "productNames" | "productIds", "offerEnds" (unix s) | "durationSeconds" (from server start)}]};
//   server_daily_boards.json {"<language>": [{"Boards", "StampsGivenByLevel"}, ...]} (set = day % count).
//   server_solved_counts.json {"<language>": [[per level of pack 0], ...]}: solves before this server's own.
//
// A game-side request: class StateRequest : DavinciConnector.Request<StateResponse>
//   { public override string Endpoint { get { return "game/state"; } } } with its body as public fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        public const string StateFileName = "server_state.json";
        public const string SettingsFileName = "server_settings.json";
        public const string ProductsFileName = "server_products.json";
        public const string OffersFileName = "server_offers.json";
        public const string DailyBoardsFileName = "server_daily_boards.json";
        public const string SolvedCountsFileName = "server_solved_counts.json";

        public const string HintsCurrency = "7";
        private const int ChallengePackOffset = 1000;
        private const int MaxLogLength = 2000;
        private const int MaxSessionsPerAccount = 5;

        private static readonly Dictionary<string, GameServer> s_servers = new Dictionary<string, GameServer>();

        private delegate JToken Handler(Call call);

        private class Route
        {
            public bool NeedsSession;
            public Handler Handle;
        }

        /// <summary>
        /// One request being handled.
        /// </summary>
        private class Call
        {
            public string Endpoint;
            public JObject Envelope;
            public JObject Body;
            public ServerState State;
            public Account Account;
            public string Session;
        }

        private class ServerException : Exception
        {
            public readonly int Status;

            public ServerException(int status, string message)
                : base(message)
            {
                Status = status;
            }
        }

        private readonly string m_dataFolder;
        private readonly string m_seedFolder;
        private readonly Dictionary<string, Route> m_routes = new Dictionary<string, Route>();
        private readonly DateTime m_startTime = DateTime.UtcNow;
        private ServerState m_state;
        private DateTime m_stateWriteTime;
        private readonly Random m_random = new Random();

        public GameServer(string dataFolder, string seedFolder = null)
        {
            m_dataFolder = dataFolder;
            m_seedFolder = seedFolder ?? Path.Combine(AppContext.BaseDirectory, "GameServer", "Data");

            AddRoute("user/device-login", false, DeviceLogin);
            AddRoute("user/auto-register", false, AutoRegister);
            AddRoute("user/login", false, Login);
            AddRoute("user/register", false, Register);
            AddRoute("user/facebook-login", false, FacebookLogin);
            AddRoute("user/update", true, UpdateUser);
            AddRoute("user/push-id", true, RegisterPushId);
            AddRoute("client/settings", false, ClientSettings);
            AddRoute("commerce/details", true, CommerceDetails);
            AddRoute("commerce/purchase", true, Purchase);
            AddRoute("commerce/balance", true, Balance);
            AddRoute("commerce/purchase-history", true, PurchaseHistory);
            AddRoute("commerce/exchange-rate", false, ExchangeRate);
            AddRoute("commerce/sync-wallets", true, SyncWallets);
            AddRoute("events/log", true, LogEvents);
            AddRoute("events/custom", true, CustomEvent);
            AddRoute("game/state", true, GetState);
            AddRoute("game/state/sync", true, SyncState);
            AddRoute("game/hints/use", true, UseHints);
            AddRoute("game/hints/deposit", true, DepositHints);
            AddRoute("game/level/started", true, LevelStarted);
            AddRoute("game/level/completed", true, LevelCompleted);
            AddRoute("game/solved-counts", false, SolvedCounts);
            AddRoute("game/daily-boards", false, DailyBoards);
            AddRoute("game/puzzles/get", false, GetPuzzle);
            AddRoute("game/puzzles/create", true, CreatePuzzle);
        }

        /// <summary>
        /// The server of the current data folder (Application.persistentDataPath).
        /// </summary>
        public static GameServer Current
        {
            get { return ForDataFolder(UnityEngine.Application.persistentDataPath); }
        }

        public static GameServer ForDataFolder(string dataFolder)
        {
            string key = Path.GetFullPath(string.IsNullOrEmpty(dataFolder) ? "." : dataFolder);
            lock (s_servers)
            {
                GameServer server;
                if (!s_servers.TryGetValue(key, out server))
                {
                    server = new GameServer(key);
                    s_servers[key] = server;
                }
                return server;
            }
        }

        public string DataFolder
        {
            get { return m_dataFolder; }
        }

        public string SeedFolder
        {
            get { return m_seedFolder; }
        }

        public string StatePath
        {
            get { return Path.Combine(m_dataFolder, StateFileName); }
        }

        /// <summary>
        /// A copy of the stored state, for checks.
        /// </summary>
        public ServerState ReadState()
        {
            return JsonConvert.DeserializeObject<ServerState>(JsonConvert.SerializeObject(LoadState()), JsonSettings);
        }

        /// <summary>
        /// The product list's price of a product (by its name) in the currency; 0 where it has none.
        /// </summary>
        public decimal ListPrice(string productName, string currency)
        {
            JObject data = ReadData(ProductsFileName) as JObject ?? new JObject();
            JObject product = (Get(data, "products") as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(p => Str(p, "name") == productName);
            JObject price = (Get(product, "prices") as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(p => Str(p, "currency") == currency);
            return price == null ? 0m : (decimal)Float(price, "amount");
        }

        /// <summary>
        /// Handles one request envelope and returns the answer envelope. Never throws.
        /// </summary>
        public string Handle(string requestJson)
        {
            lock (this)
            {
                string endpoint = "?";
                string version = null;
                JObject answer;
                try
                {
                    JObject envelope = JObject.Parse(requestJson);
                    version = envelope.Value<string>("version");
                    endpoint = envelope.Value<string>("endpoint") ?? string.Empty;
                    JObject body = envelope["body"] as JObject ?? new JObject();
                    Log("<- " + endpoint + " user=" + envelope.Value<long?>("userId") + " " + body.ToString(Formatting.None));

                    answer = Dispatch(endpoint, envelope, body);
                }
                catch (ServerException e)
                {
                    answer = MakeAnswer(e.Status, e.Message, null);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("[GameServer] " + endpoint + " failed: " + e);
                    answer = MakeAnswer(500, "internal error", null);
                }
                answer["forceUpgrade"] = IsTooOld(version);
                string json = answer.ToString(Formatting.None);
                Log("-> " + endpoint + " " + json);
                return json;
            }
        }

        private JObject Dispatch(string endpoint, JObject envelope, JObject body)
        {
            Route route;
            if (!m_routes.TryGetValue(endpoint, out route))
            {
                throw new ServerException(404, "unknown endpoint");
            }

            Call call = new Call { Endpoint = endpoint, Envelope = envelope, Body = body, State = LoadState() };
            if (route.NeedsSession)
            {
                string session = envelope.Value<string>("session");
                long userId = envelope.Value<long?>("userId") ?? 0;
                long sessionUserId;
                if (string.IsNullOrEmpty(session) || !call.State.sessions.TryGetValue(session, out sessionUserId) || sessionUserId != userId)
                {
                    throw new ServerException(401, "invalid session");
                }
                call.Account = FindAccount(call.State, userId);
                if (call.Account == null)
                {
                    throw new ServerException(401, "invalid session");
                }
                call.Session = session;
            }

            JToken result = route.Handle(call);
            SaveState(call.State);
            return MakeAnswer(200, null, result ?? new JObject());
        }

        private static JObject MakeAnswer(int status, string error, JToken body)
        {
            JObject answer = new JObject();
            answer["status"] = status;
            answer["error"] = error;
            answer["forceUpgrade"] = false;
            answer["body"] = body;
            return answer;
        }

        private void AddRoute(string endpoint, bool needsSession, Handler handler)
        {
            m_routes[endpoint] = new Route { NeedsSession = needsSession, Handle = handler };
        }

        //---------------------------------------------------------------------------------------
        // Users
        //---------------------------------------------------------------------------------------
        private JToken DeviceLogin(Call call)
        {
            JObject user = Obj(call.Body, "user");
            string deviceId = Str(user, "deviceId");
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ServerException(400, "missing device id");
            }
            Account account = call.State.accounts.LastOrDefault(a => a.deviceIds.Contains(deviceId));
            if (account == null)
            {
                throw new ServerException(404, "unknown device");
            }
            return UserJson(account, null);
        }

        private JToken AutoRegister(Call call)
        {
            JObject user = Obj(call.Body, "user");
            Account account = NewAccount(call.State);
            account.username = "player" + account.userId;
            account.password = RandomHex(16);
            AddDevice(account, Str(user, "deviceId"));
            return UserJson(account, null);
        }

        private JToken Login(Call call)
        {
            JObject user = Obj(call.Body, "user");
            long userId = Long(user, "userId");
            string username = Str(user, "username");
            Account account = null;
            if (userId != 0)
            {
                account = FindAccount(call.State, userId);
            }
            else if (!string.IsNullOrEmpty(username))
            {
                account = call.State.accounts.FirstOrDefault(a => string.Equals(a.username, username, StringComparison.OrdinalIgnoreCase));
            }
            if (account == null)
            {
                throw new ServerException(404, "unknown username");
            }
            string password = Str(user, "password");
            if (!string.IsNullOrEmpty(account.password) && !string.IsNullOrEmpty(password) && password != account.password)
            {
                throw new ServerException(403, "wrong password");
            }
            AddDevice(account, Str(user, "deviceId"));
            SetIfGiven(ref account.advertisingId, Str(call.Body, "advertisingId"));
            return UserJson(account, NewSession(call.State, account));
        }

        private JToken Register(Call call)
        {
            JObject user = Obj(call.Body, "user");
            string username = Str(user, "username");
            string password = Str(user, "password");
            if (string.IsNullOrEmpty(username))
            {
                throw new ServerException(400, "missing username");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ServerException(400, "missing password");
            }
            if (call.State.accounts.Any(a => string.Equals(a.username, username, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ServerException(409, "username taken");
            }
            Account account = NewAccount(call.State);
            account.username = username;
            account.password = password;
            account.email = Str(user, "email");
            AddDevice(account, Str(user, "deviceId"));
            return UserJson(account, NewSession(call.State, account));
        }

        private JToken FacebookLogin(Call call)
        {
            JObject user = Obj(call.Body, "user");
            string facebookId = Str(user, "facebookId");
            if (string.IsNullOrEmpty(facebookId))
            {
                throw new ServerException(400, "missing facebook id");
            }
            List<string> ids = StrList(user, "facebookIdsForBusiness");
            ids.Add(facebookId);
            Account account = call.State.accounts.FirstOrDefault(a =>
                (!string.IsNullOrEmpty(a.facebookId) && ids.Contains(a.facebookId))
                || a.facebookIdsForBusiness.Any(ids.Contains));
            if (account == null)
            {
                throw new ServerException(404, "unknown username");
            }
            ApplyFacebookFields(account, user);
            AddDevice(account, Str(user, "deviceId"));
            SetIfGiven(ref account.advertisingId, Str(call.Body, "advertisingId"));
            return UserJson(account, NewSession(call.State, account));
        }

        private JToken UpdateUser(Call call)
        {
            JObject user = Obj(call.Body, "user");
            string facebookId = Str(user, "facebookId");
            if (!string.IsNullOrEmpty(facebookId)
                && call.State.accounts.Any(a => a != call.Account && a.facebookId == facebookId))
            {
                throw new ServerException(409, "facebook id in use");
            }
            ApplyFacebookFields(call.Account, user);
            SetIfGiven(ref call.Account.email, Str(user, "email"));
            AddDevice(call.Account, Str(user, "deviceId"));
            return UserJson(call.Account, call.Session);
        }

        private JToken RegisterPushId(Call call)
        {
            JObject user = Obj(call.Body, "user");
            SetIfGiven(ref call.Account.deviceToken, Str(user, "deviceToken"));
            SetIfGiven(ref call.Account.firebaseToken, Str(user, "firebaseToken"));
            return UserJson(call.Account, call.Session);
        }

        //---------------------------------------------------------------------------------------
        // Settings and commerce
        //---------------------------------------------------------------------------------------
        private JToken ClientSettings(Call call)
        {
            JObject settings = ReadData(SettingsFileName) as JObject ?? new JObject();

            JArray properties = new JArray();
            JArray sourceProperties = settings["properties"] as JArray ?? new JArray();
            foreach (JObject property in sourceProperties.OfType<JObject>())
            {
                JObject entry = new JObject();
                entry["key"] = Str(property, "key");
                entry["value"] = AsString(Get(property, "value"));
                properties.Add(entry);
            }

            string adConfig = Str(settings, "adConfig");
            JObject adConfigs = Get(settings, "adConfigs") as JObject;
            string adConfigId = Str(call.Body, "adConfigId");
            if (adConfigs != null && !string.IsNullOrEmpty(adConfigId) && adConfigs[adConfigId] != null)
            {
                adConfig = AsString(adConfigs[adConfigId]);
            }

            JObject answer = new JObject();
            answer["properties"] = properties;
            answer["bannerCampaigns"] = Get(settings, "bannerCampaigns") as JArray ?? new JArray();
            answer["adConfig"] = adConfig;
            return answer;
        }

        private JArray Products(Call call)
        {
            JObject data = ReadData(ProductsFileName) as JObject ?? new JObject();
            JArray products = new JArray();
            foreach (JObject source in (Get(data, "products") as JArray ?? new JArray()).OfType<JObject>())
            {
                JObject product = (JObject)source.DeepClone();
                product["applicationId"] = call.Envelope.Value<int?>("applicationId") ?? 0;
                product["config"] = AsString(Get(source, "config")) ?? string.Empty;
                products.Add(product);
            }
            return products;
        }

        private JToken CommerceDetails(Call call)
        {
            JObject data = ReadData(OffersFileName) as JObject ?? new JObject();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JArray offers = new JArray();
            foreach (JObject source in (Get(data, "offers") as JArray ?? new JArray()).OfType<JObject>())
            {
                long ends = Long(source, "offerEnds");
                long duration = Long(source, "durationSeconds");
                if (duration > 0)
                {
                    ends = new DateTimeOffset(m_startTime).ToUnixTimeSeconds() + duration;
                }
                if (ends > 0 && ends <= now)
                {
                    continue;
                }
                JObject offer = new JObject();
                offer["campaignKey"] = Str(source, "campaignKey");
                offer["offerEnds"] = ends;
                offer["productIds"] = Get(source, "productIds") as JArray ?? new JArray();
                offer["productNames"] = Get(source, "productNames") as JArray ?? new JArray();
                offers.Add(offer);
            }

            JObject answer = new JObject();
            answer["products"] = Products(call);
            answer["offers"] = offers;
            return answer;
        }

        private JToken Purchase(Call call)
        {
            JObject requested = Obj(call.Body, "product");
            long productId = Long(requested, "productId");
            string name = Str(requested, "name");
            JObject product = Products(call).OfType<JObject>().FirstOrDefault(p =>
                (productId != 0 && Long(p, "productId") == productId) || (!string.IsNullOrEmpty(name) && Str(p, "name") == name));
            if (product == null)
            {
                throw new ServerException(404, "unknown product");
            }
            if (string.IsNullOrEmpty(Str(call.Body, "receipt")))
            {
                throw new ServerException(400, "invalid receipt");
            }
            VerifyReceipt(Str(call.Body, "receipt"), product);
            string transactionId = Str(call.Body, "receiptTransactionId");
            if (!string.IsNullOrEmpty(transactionId))
            {
                if (call.State.usedReceipts.Contains(transactionId))
                {
                    throw new ServerException(409, "receipt already used");
                }
                call.State.usedReceipts.Add(transactionId);
            }

            JObject walletAmount = Obj(product, "walletAmount");
            string currency = Str(walletAmount, "currency") ?? HintsCurrency;
            float amount = Float(walletAmount, "amount");
            AddToWallet(call.Account, currency, amount);
            call.Account.payer = true;
            call.Account.purchases.Add(new PurchaseRecord
            {
                productId = Long(product, "productId"),
                productName = Str(product, "name"),
                walletAmount = amount,
                receiptTransactionId = transactionId,
                purchaseCurrency = Str(call.Body, "purchaseCurrency"),
                purchasePrice = (int)Long(call.Body, "purchasePrice"),
                campaignKey = Str(call.Body, "campaignKey"),
                level = (int)Long(call.Body, "level"),
                time = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });

            JObject answer = new JObject();
            answer["userId"] = call.Account.userId;
            answer["username"] = call.Account.username;
            answer["payer"] = call.Account.payer;
            return answer;
        }

        private JToken Balance(Call call)
        {
            string currency = Str(call.Body, "currency") ?? HintsCurrency;
            if (!call.Account.wallets.ContainsKey(currency))
            {
                // A new wallet starts from what the client had locally.
                call.Account.wallets[currency] = Math.Max(0, Float(call.Body, "localAmount"));
            }
            return WalletJson(call.Account, currency);
        }

        private JToken PurchaseHistory(Call call)
        {
            JArray purchases = new JArray();
            foreach (IGrouping<string, PurchaseRecord> group in call.Account.purchases.GroupBy(p => p.productName))
            {
                JObject entry = new JObject();
                entry["ProductName"] = group.Key;
                entry["NumProductPurchases"] = group.Count();
                purchases.Add(entry);
            }
            JObject answer = new JObject();
            answer["IsOrganicUser"] = true;
            answer["HistoricPurchases"] = purchases;
            return answer;
        }

        private JToken ExchangeRate(Call call)
        {
            string currency = Str(call.Body, "purchaseCurrency");
            JObject data = ReadData(ProductsFileName) as JObject ?? new JObject();
            JObject rates = Get(data, "exchangeRates") as JObject ?? new JObject();
            JToken rate = string.IsNullOrEmpty(currency) ? null : rates.GetValue(currency, StringComparison.OrdinalIgnoreCase);
            if (rate == null)
            {
                throw new ServerException(404, "unknown currency");
            }
            JObject answer = new JObject();
            answer["currency"] = currency;
            answer["rate"] = rate.Value<float>();
            return answer;
        }

        private JToken SyncWallets(Call call)
        {
            string currency = Str(call.Body, "currency") ?? HintsCurrency;
            Account source = FindAccount(call.State, Long(call.Body, "SyncSourceUserId"));
            if (source == null)
            {
                throw new ServerException(404, "unknown source user");
            }
            if (source != call.Account)
            {
                float moved;
                if (source.wallets.TryGetValue(currency, out moved) && moved > 0)
                {
                    AddToWallet(call.Account, currency, moved);
                    source.wallets[currency] = 0;
                }
                else if (!call.Account.wallets.ContainsKey(currency))
                {
                    call.Account.wallets[currency] = 0;
                }
            }
            return WalletJson(call.Account, currency);
        }

        private JToken LogEvents(Call call)
        {
            JArray events = Get(call.Body, "Events") as JArray;
            call.Account.eventsLogged += events != null ? events.Count : 0;
            return new JObject();
        }

        private JToken CustomEvent(Call call)
        {
            string name = Str(call.Body, "eventName") ?? string.Empty;
            int count;
            call.Account.customEvents.TryGetValue(name, out count);
            call.Account.customEvents[name] = count + 1;
            return new JObject();
        }

        //---------------------------------------------------------------------------------------
        // Game
        //---------------------------------------------------------------------------------------
        private JToken GetState(Call call)
        {
            return StateAnswer(call.Account);
        }

        private JToken SyncState(Call call)
        {
            Account source = FindAccount(call.State, Long(call.Body, "SyncSourceUserId"));
            if (source == null)
            {
                throw new ServerException(404, "unknown source user");
            }
            if (source != call.Account)
            {
                Account target = call.Account;
                target.brainSize = Math.Max(target.brainSize, source.brainSize);
                foreach (ProgressRecord progress in source.progress)
                {
                    MoveProgressForward(target, progress.Language, progress.CurrentPack, progress.CurrentLevelInPack);
                }
                foreach (UsedHintsRecord used in source.usedHints)
                {
                    UsedHintsRecord mine = GetUsedHints(target, used.Language, used.Pack, used.LevelInPack);
                    mine.UsedHints = MergeUsedHints(mine.UsedHints, used.UsedHints);
                }
            }
            return StateAnswer(call.Account);
        }

        private JToken UseHints(Call call)
        {
            int amount = Int(call.Body, "Amount", 1);
            if (amount <= 0)
            {
                throw new ServerException(400, "invalid amount");
            }
            if (!CreateWalletFromLocalAmount(call))
            {
                float balance;
                call.Account.wallets.TryGetValue(HintsCurrency, out balance);
                if (balance < amount)
                {
                    throw new ServerException(409, "not enough hints");
                }
                call.Account.wallets[HintsCurrency] = balance - amount;
            }

            UsedHintsRecord used = GetUsedHints(call.Account, Str(call.Body, "Language"), Int(call.Body, "Pack", 0), Int(call.Body, "LevelInPack", 0));
            List<int> perWord = ParseUsedHints(used.UsedHints);
            int wordIndex = Math.Max(0, Int(call.Body, "WordIndex", 0));
            int wordCount = Math.Max(wordIndex + 1, Int(call.Body, "WordCount", 0));
            while (perWord.Count < wordCount)
            {
                perWord.Add(0);
            }
            perWord[wordIndex] += amount;
            used.UsedHints = string.Join(",", perWord);

            JObject answer = StateAnswer(call.Account);
            answer["Wallet"] = WalletJson(call.Account, HintsCurrency);
            return answer;
        }

        private JToken DepositHints(Call call)
        {
            int amount = Int(call.Body, "Amount", 0);
            string reason = Str(call.Body, "Reason");
            if (amount <= 0)
            {
                throw new ServerException(400, "invalid amount");
            }
            if (string.IsNullOrEmpty(reason))
            {
                throw new ServerException(400, "missing reason");
            }
            if (!CreateWalletFromLocalAmount(call))
            {
                AddToWallet(call.Account, HintsCurrency, amount);
            }
            call.Account.deposits.Add(new DepositRecord { amount = amount, reason = reason, time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            return WalletJson(call.Account, HintsCurrency);
        }

        private JToken LevelStarted(Call call)
        {
            string key = LevelKey(Str(call.Body, "Language"), Int(call.Body, "Pack", 0), Int(call.Body, "Level", 0));
            Increment(call.Account.levelsStarted, key);
            return new JObject();
        }

        private JToken LevelCompleted(Call call)
        {
            string language = Str(call.Body, "Language");
            int pack = Int(call.Body, "Pack", 0);
            int level = Int(call.Body, "Level", 0);
            string key = LevelKey(language, pack, level);

            if (Increment(call.Account.levelsCompleted, key) == 1)
            {
                Increment(call.State.solvedCounts, key);
            }
            if (pack >= 0 && pack < ChallengePackOffset && level >= 0)
            {
                MoveProgressForward(call.Account, language, pack, level);
            }
            call.Account.brainSize = Math.Max(call.Account.brainSize, Int(call.Body, "BrainSize", 0));
            return StateAnswer(call.Account);
        }

        private JToken SolvedCounts(Call call)
        {
            string language = Str(call.Body, "Language");
            int pack = Int(call.Body, "Pack", 0);
            int numLevels = Math.Max(0, Int(call.Body, "NumLevels", 0));
            JArray counts = new JArray();
            for (int level = 0; level < numLevels; level++)
            {
                int count;
                call.State.solvedCounts.TryGetValue(LevelKey(language, pack, level), out count);
                counts.Add(count + SeedSolvedCount(language, pack, level));
            }
            JObject answer = new JObject();
            answer["SolvedCounts"] = counts;
            return answer;
        }

        /// <summary>Those who solved a level before this server kept count: server_solved_counts.json {"en": [[pack 0's levels], ...]}.</summary>
        private int SeedSolvedCount(string language, int pack, int level)
        {
            JArray packs = (ReadData(SolvedCountsFileName) as JObject)?.GetValue(language ?? string.Empty, StringComparison.OrdinalIgnoreCase) as JArray;
            JArray levels = packs != null && pack >= 0 && pack < packs.Count ? packs[pack] as JArray : null;
            return levels != null && level >= 0 && level < levels.Count ? (int)levels[level] : 0;
        }

        private JToken DailyBoards(Call call)
        {
            string language = Str(call.Body, "Language");
            JObject data = ReadData(DailyBoardsFileName) as JObject ?? new JObject();
            JArray sets = string.IsNullOrEmpty(language) ? null : data.GetValue(language, StringComparison.OrdinalIgnoreCase) as JArray;
            if (sets == null || sets.Count == 0)
            {
                throw new ServerException(404, "no daily boards");
            }
            int day = DateTime.Now.DayOfYear;
            JObject set = sets[day % sets.Count] as JObject ?? new JObject();

            JObject answer = new JObject();
            answer["Language"] = language;
            answer["Day"] = day;
            answer["Boards"] = Get(set, "Boards") as JArray ?? new JArray();
            answer["StampsGivenByLevel"] = Get(set, "StampsGivenByLevel") as JArray ?? new JArray();
            return answer;
        }

        private JToken GetPuzzle(Call call)
        {
            string puzzleId = AsString(Get(call.Body, "PuzzleId"));
            PuzzleRecord puzzle = string.IsNullOrEmpty(puzzleId) ? null : call.State.puzzles.FirstOrDefault(p => string.Equals(p.PuzzleId, puzzleId.Trim(), StringComparison.OrdinalIgnoreCase));
            if (puzzle == null)
            {
                throw new ServerException(404, "unknown puzzle");
            }
            puzzle.Plays++;
            return PuzzleAnswer(puzzle);
        }

        private JToken CreatePuzzle(Call call)
        {
            string board = Str(call.Body, "Board");
            string size = Str(call.Body, "Size");
            List<string> words = StrList(call.Body, "Words").Where(w => !string.IsNullOrEmpty(w)).ToList();
            string[] parts = (size ?? string.Empty).Split('x');
            int width;
            int height;
            if (parts.Length != 2 || !int.TryParse(parts[0], out width) || !int.TryParse(parts[1], out height) || width <= 0 || height <= 0)
            {
                throw new ServerException(400, "invalid size");
            }
            if (string.IsNullOrEmpty(board) || board.Length != width * height)
            {
                throw new ServerException(400, "invalid board");
            }
            if (words.Count == 0)
            {
                throw new ServerException(400, "missing words");
            }
            PuzzleRecord puzzle = new PuzzleRecord
            {
                PuzzleId = (call.State.nextPuzzleId++).ToString(),
                Board = board,
                Words = words,
                Size = size,
                CreatorUserId = call.Account.userId,
                CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            call.State.puzzles.Add(puzzle);
            return PuzzleAnswer(puzzle);
        }

        //---------------------------------------------------------------------------------------
        // Helpers
        //---------------------------------------------------------------------------------------
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private ServerState LoadState()
        {
            string path = StatePath;
            if (!File.Exists(path))
            {
                m_state = new ServerState();
                m_stateWriteTime = DateTime.MinValue;
                return m_state;
            }
            DateTime writeTime = File.GetLastWriteTimeUtc(path);
            if (m_state == null || writeTime != m_stateWriteTime)
            {
                try
                {
                    m_state = JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path), JsonSettings) ?? new ServerState();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("[GameServer] unreadable state file " + path + ": " + e.Message);
                    m_state = new ServerState();
                }
                m_stateWriteTime = writeTime;
            }
            return m_state;
        }

        private void SaveState(ServerState state)
        {
            Directory.CreateDirectory(m_dataFolder);
            string path = StatePath;
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(state, Formatting.Indented));
            File.Move(temp, path, true);
            m_state = state;
            m_stateWriteTime = File.GetLastWriteTimeUtc(path);
        }

        /// <summary>
        /// The data file from the data folder, else from the seed folder; null if neither has it.
        /// </summary>
        private JToken ReadData(string fileName)
        {
            foreach (string folder in new[] { m_dataFolder, m_seedFolder })
            {
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                {
                    try
                    {
                        return JToken.Parse(File.ReadAllText(path));
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("[GameServer] unreadable data file " + path + ": " + e.Message);
                        return null;
                    }
                }
            }
            UnityEngine.Debug.LogWarning("[GameServer] no data file " + fileName);
            return null;
        }

        private bool IsTooOld(string version)
        {
            JObject settings = ReadData(SettingsFileName) as JObject;
            string minimum = settings != null ? Str(settings, "minimumVersion") : null;
            Version min;
            Version current;
            if (string.IsNullOrEmpty(minimum) || !TryParseVersion(minimum, out min) || !TryParseVersion(version, out current))
            {
                return false;
            }
            return current < min;
        }

        private static bool TryParseVersion(string text, out Version version)
        {
            version = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string[] parts = text.Trim().Split('.');
            int[] numbers = new int[4];
            for (int i = 0; i < parts.Length && i < 4; i++)
            {
                if (!int.TryParse(parts[i], out numbers[i]))
                {
                    return false;
                }
            }
            version = new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            return true;
        }

        private static Account FindAccount(ServerState state, long userId)
        {
            return userId == 0 ? null : state.accounts.FirstOrDefault(a => a.userId == userId);
        }

        private static Account NewAccount(ServerState state)
        {
            Account account = new Account
            {
                userId = state.nextUserId++,
                createdAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            state.accounts.Add(account);
            return account;
        }

        private static void AddDevice(Account account, string deviceId)
        {
            if (!string.IsNullOrEmpty(deviceId) && !account.deviceIds.Contains(deviceId))
            {
                account.deviceIds.Add(deviceId);
            }
        }

        private string NewSession(ServerState state, Account account)
        {
            // An account keeps its newest few sessions, so several devices can stay signed in.
            List<string> older = state.sessions.Where(s => s.Value == account.userId).Select(s => s.Key).ToList();
            for (int i = 0; i < older.Count - (MaxSessionsPerAccount - 1); i++)
            {
                state.sessions.Remove(older[i]);
            }
            string session = Guid.NewGuid().ToString("N");
            state.sessions[session] = account.userId;
            return session;
        }

        private string RandomHex(int bytes)
        {
            byte[] buffer = new byte[bytes];
            m_random.NextBytes(buffer);
            return Convert.ToHexString(buffer).ToLowerInvariant();
        }

        private static void ApplyFacebookFields(Account account, JObject user)
        {
            SetIfGiven(ref account.facebookId, Str(user, "facebookId"));
            SetIfGiven(ref account.facebookName, Str(user, "facebookName"));
            SetIfGiven(ref account.facebookAccessToken, Str(user, "facebookAccessToken"));
            SetIfGiven(ref account.facebookTokenForBusiness, Str(user, "facebookTokenForBusiness"));
            foreach (string id in StrList(user, "facebookIdsForBusiness"))
            {
                if (!account.facebookIdsForBusiness.Contains(id))
                {
                    account.facebookIdsForBusiness.Add(id);
                }
            }
        }

        private static void SetIfGiven(ref string field, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                field = value;
            }
        }

        private static JObject UserJson(Account account, string session)
        {
            JObject user = new JObject();
            user["userId"] = account.userId;
            user["username"] = account.username;
            user["password"] = account.password;
            user["payer"] = account.payer;
            user["session"] = session;
            user["email"] = account.email;
            user["deviceId"] = account.deviceIds.LastOrDefault();
            user["deviceToken"] = account.deviceToken;
            user["firebaseToken"] = account.firebaseToken;
            user["facebookId"] = account.facebookId;
            user["facebookName"] = account.facebookName;
            user["facebookAccessToken"] = account.facebookAccessToken;
            user["facebookTokenForBusiness"] = account.facebookTokenForBusiness;
            user["facebookIdsForBusiness"] = new JArray(account.facebookIdsForBusiness);
            return user;
        }

        private static void AddToWallet(Account account, string currency, float amount)
        {
            float balance;
            account.wallets.TryGetValue(currency, out balance);
            account.wallets[currency] = balance + amount;
        }

        /// <summary>
        /// A use or deposit that arrives before the first balance request (a request replayed
        /// from an earlier run) creates the hint wallet from the client's count after the change,
        /// when the body gives it as LocalAmount. True when it did.
        /// </summary>
        private static bool CreateWalletFromLocalAmount(Call call)
        {
            if (call.Account.wallets.ContainsKey(HintsCurrency) || Get(call.Body, "LocalAmount") == null)
            {
                return false;
            }
            call.Account.wallets[HintsCurrency] = Math.Max(0, Float(call.Body, "LocalAmount"));
            return true;
        }

        private static JObject WalletJson(Account account, string currency)
        {
            float balance;
            account.wallets.TryGetValue(currency, out balance);
            JObject wallet = new JObject();
            wallet["currency"] = currency;
            wallet["amount"] = balance;
            return wallet;
        }

        private static JObject StateAnswer(Account account)
        {
            JObject state = new JObject();
            state["BrainSize"] = account.brainSize;
            state["Progress"] = JArray.FromObject(account.progress);
            state["UsedHints"] = JArray.FromObject(account.usedHints);
            JObject answer = new JObject();
            answer["State"] = state;
            return answer;
        }

        private static JObject PuzzleAnswer(PuzzleRecord puzzle)
        {
            JObject model = new JObject();
            model["PuzzleId"] = puzzle.PuzzleId;
            model["Board"] = puzzle.Board;
            model["Words"] = new JArray(puzzle.Words);
            model["Size"] = puzzle.Size;
            JObject answer = new JObject();
            answer["Puzzle"] = model;
            return answer;
        }

        private static void MoveProgressForward(Account account, string language, int pack, int level)
        {
            ProgressRecord progress = account.progress.FirstOrDefault(p => p.Language == language);
            if (progress == null)
            {
                account.progress.Add(new ProgressRecord { Language = language, CurrentPack = pack, CurrentLevelInPack = level });
            }
            else if (pack > progress.CurrentPack || (pack == progress.CurrentPack && level > progress.CurrentLevelInPack))
            {
                progress.CurrentPack = pack;
                progress.CurrentLevelInPack = level;
            }
        }

        private static UsedHintsRecord GetUsedHints(Account account, string language, int pack, int level)
        {
            UsedHintsRecord used = account.usedHints.FirstOrDefault(u => u.Language == language && u.Pack == pack && u.LevelInPack == level);
            if (used == null)
            {
                used = new UsedHintsRecord { Language = language, Pack = pack, LevelInPack = level, UsedHints = string.Empty };
                account.usedHints.Add(used);
            }
            return used;
        }

        private static List<int> ParseUsedHints(string text)
        {
            List<int> counts = new List<int>();
            if (string.IsNullOrEmpty(text))
            {
                return counts;
            }
            foreach (string part in text.Split(','))
            {
                int count;
                int.TryParse(part, out count);
                counts.Add(count);
            }
            return counts;
        }

        private static string MergeUsedHints(string a, string b)
        {
            List<int> first = ParseUsedHints(a);
            List<int> second = ParseUsedHints(b);
            List<int> merged = new List<int>();
            for (int i = 0; i < Math.Max(first.Count, second.Count); i++)
            {
                merged.Add(Math.Max(i < first.Count ? first[i] : 0, i < second.Count ? second[i] : 0));
            }
            return string.Join(",", merged);
        }

        private static string LevelKey(string language, int pack, int level)
        {
            return (language ?? string.Empty) + "/" + pack + "/" + level;
        }

        private static int Increment(Dictionary<string, int> counts, string key)
        {
            int count;
            counts.TryGetValue(key, out count);
            counts[key] = count + 1;
            return count + 1;
        }

        private static JToken Get(JObject obj, string name)
        {
            return obj == null ? null : obj.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static JObject Obj(JObject obj, string name)
        {
            return Get(obj, name) as JObject ?? new JObject();
        }

        private static string Str(JObject obj, string name)
        {
            JToken token = Get(obj, name);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        private static long Long(JObject obj, string name)
        {
            JToken token = Get(obj, name);
            if (token != null && token.Type == JTokenType.Integer)
            {
                return token.Value<long>();
            }
            double value;
            return TryNumber(token, out value) ? (long)value : 0;
        }

        private static int Int(JObject obj, string name, int defaultValue)
        {
            double value;
            return TryNumber(Get(obj, name), out value) ? (int)value : defaultValue;
        }

        private static float Float(JObject obj, string name)
        {
            double value;
            return TryNumber(Get(obj, name), out value) ? (float)value : 0;
        }

        private static bool TryNumber(JToken token, out double value)
        {
            value = 0;
            if (token == null)
            {
                return false;
            }
            if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
            {
                value = token.Value<double>();
                return true;
            }
            if (token.Type == JTokenType.String)
            {
                return double.TryParse((string)token, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            }
            return false;
        }

        private static List<string> StrList(JObject obj, string name)
        {
            JArray array = Get(obj, name) as JArray;
            return array == null ? new List<string>() : array.Where(t => t.Type != JTokenType.Null).Select(t => t.ToString()).ToList();
        }

        /// <summary>
        /// A string token as it is; any other JSON as compact JSON text; null stays null.
        /// </summary>
        private static string AsString(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token.Type == JTokenType.String)
            {
                return (string)token;
            }
            return token.ToString(Formatting.None);
        }

        private static void Log(string line)
        {
            line = line.Replace('\n', ' ').Replace('\r', ' ');
            if (line.Length > MaxLogLength)
            {
                line = line.Substring(0, MaxLogLength) + "...";
            }
            UnityEngine.Debug.Log("[GameServer] " + line);
        }
    }
}
