using System.Collections.Generic;
using DavinciConnector;

/// <summary>
/// Event kinds sent to the server; the number is the event's id column.
/// </summary>
public enum DavinciEventType
{
    AppStart = 1,
    GuiShown = 2,
    GuiLeft = 3,
    GuiInteraction = 4,
    GuiError = 5
}

public class ServerProgressModel
{
    public string Language;
    public int CurrentPack;
    public int CurrentLevelInPack;
}

public class ServerUsedHintsModel
{
    public string Language;
    public int Pack;
    public int LevelInPack;
    public string UsedHints;
}

public class ServerUserStateModel
{
    public int BrainSize;
    public List<ServerProgressModel> Progress;
    public List<ServerUsedHintsModel> UsedHints;

    public override string ToString()
    {
        return "BrainSize " + BrainSize + ", " + (Progress == null ? 0 : Progress.Count) + " progress, " + (UsedHints == null ? 0 : UsedHints.Count) + " used hints";
    }
}

public class ServerBoardModel
{
    public string Board;
    public List<string> Words;
}

public class ServerPuzzleModel
{
    public string PuzzleId;
    public string Board;
    public List<string> Words;
    public string Size;
}

public class StateResponse : Response
{
    public ServerUserStateModel State;
}

public class StateRequest : Request<StateResponse>
{
    public override string Endpoint { get { return "game/state"; } }

    public override bool Persistent { get { return false; } }
}

public class SyncUserStateRequest : Request<StateResponse>
{
    public long SyncSourceUserId;

    public override string Endpoint { get { return "game/state/sync"; } }
}

public class DepositHintsRequest : Request<CommerceWallet>
{
    public const string FACEBOOK_SHARE = "facebook_share";
    public const string TWITTER_SHARE = "twitter_share";
    public const string SHAKE_IN_ANGER = "shake_in_anger";
    public const string CROSS_PROMO_COMPLETE = "cross_promo_complete";
    public const string STAMPS_CONVERSION = "stamps_conversion";
    public const string PACK_COMPLETE = "pack_complete";
    public const string RATE_APP = "rate_app";

    public int Amount;
    public string Reason;
    public int LocalAmount;

    public override string Endpoint { get { return "game/hints/deposit"; } }
}

public class UseHintResponse : StateResponse
{
    public CommerceWallet Wallet;
}

public class UseHintRequest : Request<UseHintResponse>
{
    public int Amount;
    public string Language;
    public int Pack;
    public int LevelInPack;
    public int WordIndex;
    public int WordCount;
    public int LocalAmount;

    public override string Endpoint { get { return "game/hints/use"; } }
}

public class LevelStartedRequest : Request<Response>
{
    public string Language;
    public int Pack;
    public int Level;
    public int Hints;

    public override string Endpoint { get { return "game/level/started"; } }
}

public class LevelCompletedRequest : Request<StateResponse>
{
    public string Language;
    public int Pack;
    public int Level;
    public int Hints;
    public int UsedHints;
    public int Duration;
    public int BrainSize;

    public override string Endpoint { get { return "game/level/completed"; } }
}

public class SolvedCountsResponse : Response
{
    public int[] SolvedCounts;
}

public class SolvedCountsRequest : Request<SolvedCountsResponse>
{
    public string Language;
    public int Pack;
    public int NumLevels;

    public override string Endpoint { get { return "game/solved-counts"; } }

    public override bool RequiresSession { get { return false; } }
}

public class PuzzleResponse : Response
{
    public ServerPuzzleModel Puzzle;
}

public class GetPuzzleRequest : Request<PuzzleResponse>
{
    public string PuzzleId;

    public override string Endpoint { get { return "game/puzzles/get"; } }

    public override bool RequiresSession { get { return false; } }
}

public class CreatePuzzleRequest : Request<PuzzleResponse>
{
    public string Board;
    public List<string> Words;
    public string Size;

    public override string Endpoint { get { return "game/puzzles/create"; } }

    public override bool Persistent { get { return false; } }
}

public class DailyBoardsResponse : Response
{
    public string Language;
    public int Day;
    public List<ServerBoardModel> Boards;
    public List<int> StampsGivenByLevel;
}

public class DailyBoardsRequest : Request<DailyBoardsResponse>
{
    public string Language;

    public override string Endpoint { get { return "game/daily-boards"; } }

    public override bool RequiresSession { get { return false; } }
}
