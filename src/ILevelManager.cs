/// <summary>
/// The level source a list or board works from: the regular packs or the daily challenge.
/// </summary>
public interface ILevelManager
{
    int GetPackCount();

    Pack GetPack(int? packId);

    int GetLevelCount(int? packId);

    Level GetLevel(int? packId, int levelIndex);

    bool IsLastLevelInPack(Level level);

    bool IsLastPack(int packId);

    bool IsLastLevelInLastPack(Level level);

    void UnlockPack(int? packId);

    void UnlockLevel(int? packId, int levelId);
}
