// Stands in for the game's server storage: the accounts, sessions, wallets, progress, solved
// counts and puzzles the in-process server stand-in keeps in one JSON file of the data folder.
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class ServerState
    {
        public long nextUserId = 1;
        public long nextPuzzleId = 1000;
        public List<Account> accounts = new List<Account>();
        /// <summary>
        /// session -> user id
        /// </summary>
        public Dictionary<string, long> sessions = new Dictionary<string, long>();
        /// <summary>
        /// "language/pack/level" -> how many players solved it
        /// </summary>
        public Dictionary<string, int> solvedCounts = new Dictionary<string, int>();
        public List<string> usedReceipts = new List<string>();
        public List<PuzzleRecord> puzzles = new List<PuzzleRecord>();
    }

    public partial class Account
    {
        public long userId;
        public string username;
        public string password;
        public string email;
        public List<string> deviceIds = new List<string>();
        public string advertisingId;
        public string deviceToken;
        public string firebaseToken;
        public string facebookId;
        public string facebookName;
        public string facebookAccessToken;
        public string facebookTokenForBusiness;
        public List<string> facebookIdsForBusiness = new List<string>();
        public bool payer;
        public long createdAt;
        /// <summary>
        /// currency id -> amount; "7" is hints. A wallet is created by the first balance request.
        /// </summary>
        public Dictionary<string, float> wallets = new Dictionary<string, float>();
        public int brainSize;
        public List<ProgressRecord> progress = new List<ProgressRecord>();
        public List<UsedHintsRecord> usedHints = new List<UsedHintsRecord>();
        /// <summary>
        /// "language/pack/level" -> times started / completed
        /// </summary>
        public Dictionary<string, int> levelsStarted = new Dictionary<string, int>();
        public Dictionary<string, int> levelsCompleted = new Dictionary<string, int>();
        public List<DepositRecord> deposits = new List<DepositRecord>();
        public List<PurchaseRecord> purchases = new List<PurchaseRecord>();
        public int eventsLogged;
        public Dictionary<string, int> customEvents = new Dictionary<string, int>();
    }

    /// <summary>
    /// The last level completed in a language (the client moves on to the next one).
    /// </summary>
    public partial class ProgressRecord
    {
        public string Language;
        public int CurrentPack;
        public int CurrentLevelInPack;
    }

    /// <summary>
    /// Hints used on one level, per word: "0,2,1".
    /// </summary>
    public partial class UsedHintsRecord
    {
        public string Language;
        public int Pack;
        public int LevelInPack;
        public string UsedHints;
    }

    public partial class DepositRecord
    {
        public int amount;
        public string reason;
        public long time;
    }

    public partial class PurchaseRecord
    {
        public long productId;
        public string productName;
        public float walletAmount;
        public string receiptTransactionId;
        public string purchaseCurrency;
        public int purchasePrice;
        public string campaignKey;
        public int level;
        public long time;
    }

    public partial class PuzzleRecord
    {
        public string PuzzleId;
        public string Board;
        public List<string> Words = new List<string>();
        public string Size;
        public long CreatorUserId;
        public long CreatedAt;
        public int Plays;
    }
}
