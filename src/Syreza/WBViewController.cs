/*
 * Holds per-screen header settings for a navigation screen: which ScreenName it is, whether it
 * shows the back button and modal shade, and its themed group. It also reports whether the right
 * header button appears, based on the rewarded video config.
 */
using Fenlera;
using UnityEngine;

namespace Syreza {
	public class WBViewController : ViewController {

		/// <summary>
		/// Unity stores m_screen as its integer value, so inserting a name mid-list shifts the
		/// screens already assigned in scenes.
		/// </summary>
		public enum ScreenName { Main, LevelList, PackList, Board, PackComplete, GameComplete, CreatePuzzle, PuzzleCreated, Settings, Language, FetchPuzzle, Tutorial, LevelComplete, Store, Campaign }

                [Tooltip("Should this screen show the back header button?")]
                [SerializeField]
                bool m_showBackButton = true;

                [Tooltip("Should this screen show the right header button? NOT CURRENTLY USED")]
                [SerializeField]
                bool m_showRightButton = false;

                [Tooltip("Should this modal fade the background when appearing?")]
                [SerializeField]
                bool m_useModalShade = true;
                public bool UseModalShade { get { return m_useModalShade; } }

		[SerializeField]
		ScreenName m_screen;
		public ScreenName Screen { get { return m_screen; } }

		[SerializeField]
                ThemedGroup m_themedGroup;
		public bool ShowBackButton { get { return m_showBackButton; } }

		public ThemedGroup ThemedGroup { get { return m_themedGroup; } }

		public void ApplyTheme(ThemeModel themeModel) {
			// Screens without a themed group ignore theme changes.
			if (m_themedGroup != null) {
                                m_themedGroup.ApplyTheme(themeModel);
			}
		}

		public bool ShowRightButton{
		    get{
			// The config is read fresh on each access. Screens with no case here, such as Settings
			// or Store, return false.
			var config = RewardedVideoConfig.GetConfig();
			switch (m_screen) {
			case ScreenName.Main:
			  return config.ShouldShowMainButton;
			case ScreenName.LevelList:
			  return config.ShouldShowLevelListButton;
			case ScreenName.PackList:
			  return config.ShouldShowPackListButton;
			case ScreenName.Board:
			  return config.ShouldShowBoardButton;
			case ScreenName.PackComplete:
			  return config.ShouldShowPackCompleteButton;
			case ScreenName.GameComplete:
			  return config.ShouldShowGameCompleteButton;
			case ScreenName.CreatePuzzle:
			  return config.ShouldShowCreatePuzzleButton;
			case ScreenName.PuzzleCreated:
			  return config.ShouldShowPuzzleCreatedButton;
			}
			return false;
		    }
                }
	}
}
