/*
 * Feeds the level pack table from an ILevelManager passed to the static Open. It reports one row
 * per pack and spawns pooled, themed LevelPackCell rows. On recycle it despawns them. On reload it
 * scrolls toward the player's current pack, and it hands pack clicks to LevelDataSource.Open. With
 * no manager set, the table has no rows.
 */
using Fenlera;
using PathologicalGames;
using Tacticsoft;
using UnityEngine;

public class LevelPackDataSource : MonoBehaviour, ITableViewDataSource, ITableViewRecycler {

    [SerializeField] TableView tableView;
    [SerializeField] LevelPackCell packCellPrefab;

	ILevelManager m_levelManager;
    /// <summary>
    /// Static and assigned in Awake, so Open works only after an instance of this component has
    /// woken. A later instance replaces the reference.
    /// </summary>
    static Syreza.WBViewController viewController;

	void Awake() {
		tableView.dataSource = this;
		viewController = GetComponent<Syreza.WBViewController>();
	}

	void Start() {
		Singleton<Localization>.Instance.LocalizationChanged += OnLocalizationChanged;
	}

	void OnDestroy() {
		if (Singleton<Localization>.Instance != null) {
			Singleton<Localization>.Instance.LocalizationChanged -= OnLocalizationChanged;
		}
	}

	void OnLocalizationChanged(Language lang) {
		tableView.ReloadData();
	}

    void OnEnable() {
        ReloadData();
    }

	void Init() {
		ReloadData();
	}

	void ReloadData() {
		// The screen and header are themed only once a manager exists, because the campaign theme
		// depends on the manager's type.
		if(m_levelManager != null){
			var themeModel = GetActiveThemeModel();
			viewController.ApplyTheme(themeModel);
			((WBNavigationManager)Singleton<NavigationManager>.Instance).headerThemedGroup.ApplyTheme(themeModel);
		}
        	tableView.ReloadData();
        	if(m_levelManager != null){
			var currentPack = Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack();
			// Keeps the current pack near the top but no further than 7 rows from the end. For
			// example, with 20 packs, current pack 18 clamps to 13; fewer than 7 packs stay at the top.
			currentPack = Mathf.Clamp(currentPack, 0, Mathf.Max(0, m_levelManager.GetPackCount() - 7));
			Debug.Log("Current pack " + currentPack);
			// Every row has the same height, so row height times pack index gives the scroll
			// offset. For example, 95-unit rows and current pack 4 give 382.
			tableView.scrollY = GetHeightForRowInTableView(null, 0) * currentPack + 2;
        	}
	}

	#region ITableViewDataSource

	public int GetNumberOfRowsForTableView(TableView tableView) {
		return m_levelManager != null ? m_levelManager.GetPackCount() : 0;
	}

	public float GetHeightForRowInTableView(TableView tableView, int row) {
		// Prefab height plus 5 units of spacing. It is read from the prefab, so it is valid before
		// any cell exists.
		return (packCellPrefab.transform as RectTransform).sizeDelta.y + 5;
	}

	public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
		var cellTransform = PoolManager.Pools["TableCells"].Spawn(packCellPrefab.transform);
		var packCell = cellTransform.GetComponent<LevelPackCell>();
		packCell.Init(m_levelManager.GetPack(row), OnClick);
		var themedGroup = packCell.GetComponent<ThemedGroup>();
		themedGroup.ApplyTheme(GetActiveThemeModel());
		return packCell;
	}

	ThemeModel GetActiveThemeModel(){
		var themeModel = Singleton<CampaignManager>.Instance.DefaultTheme();
		// The campaign theme applies only to a ChallengeManager while a campaign is active.
		// Everything else gets the default theme.
		if (m_levelManager != null && m_levelManager is ChallengeManager && Singleton<CampaignManager>.Instance.HasActiveCampaign()) {
			themeModel = Singleton<CampaignManager>.Instance.CampaignTheme();
		}
		return themeModel;
	}

	#endregion

	#region ITableViewRecycler

	public void Recycle(TableViewCell cell) {
		PoolManager.Pools["TableCells"].Despawn(cell.transform);
	}

	#endregion

	#region Touch Handling

	void OnClick(int row) {
		LevelDataSource.Open(m_levelManager, row);
	}

	#endregion

	public static void Open(ILevelManager levelManager) {
		Singleton<NavigationManager>.Instance.Push(viewController);
		var levelPackDataSource = viewController.GetComponent<LevelPackDataSource>();
		// The manager is set before Init so that the reload counts rows and picks the theme from
		// it.
		levelPackDataSource.m_levelManager = levelManager;
		levelPackDataSource.Init();
	}
}
