using UnityEngine;
using Tacticsoft;
using PathologicalGames;
using Fenlera;
using Syreza;

/// <summary>
/// Supplies and recycles the level rows for one TableView, listing either the levels of one pack
/// or, when the manager is a ChallengeManager, all challenges with no pack.
/// </summary>
public class LevelDataSource : MonoBehaviour, ITableViewDataSource, ITableViewRecycler {
	[SerializeField]
	private TableView tableView;

	[SerializeField]
	private LevelCell levelCellPrefab;

	/// <summary>
	/// Null means no pack is selected. For a LevelManager that leaves the list empty; for a
	/// ChallengeManager it is expected to stay null.
	/// </summary>
	private int? m_packId;
	private ILevelManager m_levelManager;

	/// <summary>
	/// Static so that the static Open can push the screen. This assumes a single LevelDataSource in
	/// the scene; a second instance's Awake would overwrite it.
	/// </summary>
	private static WBViewController viewController;

	private void Awake() {
		tableView.dataSource = this;
		viewController = GetComponent<WBViewController>();
	}

	private void Start() {
		// Clamped so a pack id beyond the last pack falls back to the last index. With 10 packs,
		// id 12 becomes 9. Only a LevelManager screen takes the pack; a challenge list keeps none.
		Singleton<LevelManager>.Instance.LevelSetUpdated += (pack) => {
			if (m_levelManager as LevelManager) {
				m_packId = Mathf.Min(pack.Id, m_levelManager.GetPackCount() - 1);
			}
		};
	}

	void OnEnable() {
		// The first time a LevelManager screen is shown without a pack, it defaults to the
		// player's current pack.
		if (m_levelManager != null && (m_levelManager as LevelManager) && !m_packId.HasValue) {
			// This LevelDataSource has a ChallengeManager if and only if it has
			// no packId. If this LevelDataSource redirects from the Levels screen
			// to the Campaign screen then we should never have a packId at all or
			// we'll display whatever LevelData is at that pack.
			m_packId = Mathf.Min(Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack(), m_levelManager.GetPackCount() - 1);
		}

		ReloadData();
	}

	public void Init() {
		ReloadData();
	}

	/// <summary>
	/// Theme first, then row reload, then scroll. The scroll offset depends on the row count that
	/// the reload just produced.
	/// </summary>
	private void ReloadData() {
		if (m_levelManager != null) {
			ThemeModel theme = GetActiveThemeModel();
			viewController.ApplyTheme(theme);
			WBNavigationManager navigationManager = (WBNavigationManager) Singleton<NavigationManager>.Instance;
			navigationManager.headerThemedGroup.ApplyTheme(theme);
		}

		tableView.ReloadData();

		if (m_levelManager != null && m_packId.HasValue) {
			int currentPack = Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack();
			// Packs already finished start at the top; the current or a later pack scrolls toward
			// the current level.
			if (currentPack > m_packId.Value) {
				tableView.scrollY = 0f;
			} else {
				int currentLevelInPack = Singleton<UserProperties>.Instance.playerProgress.GetCurrentLevelInPack();
				// Subtracting 7 keeps about seven rows visible at the bottom. With 20 levels and
				// current level 18, the row is 13. Fewer than 7 levels stay at the top.
				int scrollToRow = Mathf.Clamp(currentLevelInPack, 0, Mathf.Max(0, m_levelManager.GetLevelCount(m_packId.Value) - 7));
				// Every row has the same height, so row * height gives the offset. With height 100
				// and row 13 it is 1302.
				tableView.scrollY = GetHeightForRowInTableView(null, 0) * scrollToRow + 2;
			}
		}
	}

	public int GetNumberOfRowsForTableView(TableView tableView) {
		int levelCount = 0;
		if (m_levelManager != null) {
			// The order of the checks matters: a ChallengeManager counts all of its levels, and a
			// LevelManager counts 0 until a pack id exists.
			if (m_levelManager as ChallengeManager) {
				// No need to specify a packId since Challenges don't have packs.
				levelCount = m_levelManager.GetLevelCount(null);
			} else if (m_levelManager as LevelManager) {
				if (m_packId.HasValue) {
					levelCount = m_levelManager.GetLevelCount(m_packId);
				}
			}
		}
		return levelCount;
	}

	public float GetHeightForRowInTableView(TableView tableView, int row) {
		// The prefab height plus 5 units of spacing. TableView may pass null here, and the
		// argument is never read.
		return ((RectTransform)levelCellPrefab.transform).sizeDelta.y + 5;
	}

	public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
		// Use the object pooling mechanism from PathologicalGames.
		// "TableCells" was configured in Inspector.
		Transform cellTransform = PoolManager.Pools["TableCells"].Spawn(levelCellPrefab.transform);
		LevelCell cell = cellTransform.GetComponent<LevelCell>();
		// Packless challenges pass m_packId as null.
		Level level = m_levelManager.GetLevel(m_packId, row);
		cell.Init(level, row, OnClick);

		ThemeModel activeTheme = Singleton<CampaignManager>.Instance.DefaultTheme();
		if ((m_levelManager as ChallengeManager) && Singleton<CampaignManager>.Instance.HasActiveCampaign()) {
			// We don't call GetActiveThemeModel() because we don't want offers to show up in the row cells.
			activeTheme = Singleton<CampaignManager>.Instance.CampaignTheme();
		}
		ThemedGroup themedGroup = cell.GetComponent<ThemedGroup>();
		themedGroup.ApplyTheme(activeTheme);

		return cell;
	}

	/// <summary>
	/// Cells must go back to the same "TableCells" pool they were spawned from.
	/// </summary>
	public void Recycle(TableViewCell cell) {
		// Use the object pooling mechanism from PathologicalGames.
		// "TableCells" was configured in Inspector.
		PoolManager.Pools["TableCells"].Despawn(cell.transform);
	}

	private void OnClick(int row) {
		WBGameController.Open(m_levelManager, m_packId, row);
	}

	private ThemeModel GetActiveThemeModel() {
		ThemeModel activeTheme = Singleton<CampaignManager>.Instance.DefaultTheme();
		if (m_levelManager != null && (m_levelManager as ChallengeManager) && Singleton<CampaignManager>.Instance.HasActiveCampaign()) {
			activeTheme = Singleton<CampaignManager>.Instance.CampaignTheme();
		}
		return activeTheme;
	}

	public static void Open(ILevelManager levelManager, int? packId = null) {
		Singleton<NavigationManager>.Instance.Push(viewController);

		if (packId.HasValue) {
			Pack pack = levelManager.GetPack(packId);
			// Solved counts are only fetched when the first level still shows zero, so a pack is
			// not updated each time it is opened.
			if (pack.Levels[0].SolvedCount == 0) {
				Singleton<LevelManager>.Instance.UpdateSolvedCountForPack(pack.Id);
			}
		}

		// The fields are set after Push and before Init, so the first reload sees the new manager
		// and pack.
		LevelDataSource levelDataSource = viewController.GetComponent<LevelDataSource>();
		levelDataSource.m_levelManager = levelManager;
		levelDataSource.m_packId = packId;
		levelDataSource.Init();
	}
}
