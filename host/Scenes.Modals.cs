// The modals of the rankings, the pop-ups and the duels (Modals/RankingsModal, NotificationModal,
// ChallengeModal, ChallengeHistoryModal), and the main menu's league and challenge history buttons.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterModals()
	{
		EngineLoop.RegisterPrefab("Modals/RankingsModal", ModalsParts.BuildRankingsModal);
		EngineLoop.RegisterPrefab("Modals/NotificationModal", ModalsParts.BuildNotificationModal);
		EngineLoop.RegisterPrefab("Modals/ChallengeModal", ModalsParts.BuildChallengeModal);
		EngineLoop.RegisterPrefab("Modals/ChallengeHistoryModal", ModalsParts.BuildChallengeHistoryModal);
	}

	/// <summary>The builders of this file.</summary>
	public static class ModalsParts
	{
		/// <summary>A league cup: tinted cup, "F" label, range label (and the button sprite of the menu's cup).</summary>
		static LeagueCup Cup(GameObject parent, string path, bool isButton)
		{
			LeagueCup cup = Add<LeagueCup>(parent, path);
			cup.isButton = isButton;
			cup.cup = Add<UISprite>(cup.gameObject, "Cup");
			cup.leagueLabel = Add<UILabel>(cup.gameObject, "LeagueLabel");
			cup.levelsLabel = Add<UILabel>(cup.gameObject, "LevelsLabel");
			if (isButton) cup.button = Add<UISprite>(cup.gameObject, "Button");
			return cup;
		}

		/// <summary>A scroll view with its grid and, hidden, the row template rows are copied from.</summary>
		static GameObject List(GameObject go, out UIScrollView panel, out UIGrid grid)
		{
			panel = Add<UIScrollView>(go, "Scroll View");
			grid = Add<UIGrid>(go, "Scroll View/Grid");
			grid.sorted = true;
			GameObject template = Child(go, "RowTemplate");
			template.SetActive(false);
			return Child(template, "Row");
		}

		/// <summary>
		/// The leagues: a toggle tab per league (sending OnTabPressed0..4), the cup, the TP bar with
		/// its label and lock, the reset countdown, and the ranking rows.
		/// </summary>
		public static GameObject BuildRankingsModal()
		{
			GameObject go = new GameObject("RankingsModal");
			Window(go, "CloseModal").id = "rankingsModal";
			RankingsModal m = go.AddComponent<RankingsModal>();
			m.tabs = new UIToggle[5];
			for (int i = 0; i < 5; i++) {
				m.tabs[i] = Add<UIToggle>(go, "Tabs/Tab" + i);
				m.tabs[i].gameObject.AddComponent<BoxCollider>();
				m.tabs[i].group = 1;
				m.tabs[i].eventReceiver = go;
				m.tabs[i].functionName = "OnTabPressed" + i;
				Add<UILabel>(go, "Tabs/Tab" + i + "/Label");
			}
			m.cup = Cup(go, "LeagueCup", false);
			m.pointsProgressBar = Add<UISlider>(go, "ProgressBar");
			m.progressBarLabel = Add<UILabel>(go, "ProgressBar/Label");
			m.lockIcon = Add<UISprite>(go, "ProgressBar/Lock");
			Add<UILabel>(go, "NextResetTimingLabel");
			GameObject row = List(go, out m.panel, out m.usersList);
			RankingsLine line = row.AddComponent<RankingsLine>();
			line.background = Add<UISprite>(row, "Background");
			line.positionHighlighter = Add<UISprite>(row, "PositionHighlighter");
			line.userHighlighter = Add<UISprite>(row, "UserHighlighter");
			line.userHighlighter.gameObject.SetActive(false);
			line.pointsBackground = Add<UISprite>(row, "PointsBackground");
			line.usernameLabel = Add<UILabel>(row, "Username");
			line.rankLabel = Add<UILabel>(row, "Rank");
			line.pointsLabel = Add<UILabel>(row, "Points");
			m.userlinePrefab = row;
			return go;
		}

		/// <summary>
		/// The pop-up (a tap closes it once its animation is over): title, text, character, and a
		/// window per kind - level bar, league change (old and new cup), league prize (cup, rank,
		/// money and credits sliding in their clipped panels), duel win.
		/// </summary>
		public static GameObject BuildNotificationModal()
		{
			GameObject go = new GameObject("NotificationModal");
			Window(go, null).id = "notificationModal";
			go.AddComponent<BoxCollider>();
			NotificationModal m = go.AddComponent<NotificationModal>();
			Add<UILabel>(go, "LabelTitle");
			Add<UILabel>(go, "LabelText");
			Add<UITexture>(go, "Character");

			m.windowLevelUp = Child(go, "WindowLevelUp");
			Add<UISlider>(go, "WindowLevelUp/ProgressBarExp");
			Add<UISprite>(go, "WindowLevelUp/ProgressBarExp/ProgressBarBar");
			Add<UISprite>(go, "WindowLevelUp/ProgressBarExp/PulsingGlow").gameObject.AddComponent<TweenAlpha>();
			Add<UILabel>(go, "WindowLevelUp/LabelLevelNumber");

			m.windowRanking = Child(go, "WindowRanking");
			Cup(go, "WindowRanking/LeagueCupOld", false);
			Add<UISprite>(go, "WindowRanking/group/ArrowSprite");
			Cup(go, "WindowRanking/group/LeagueCupNew", false);

			m.windowLeague = Child(go, "WindowLeague");
			Cup(go, "WindowLeague/LeagueCup", false);
			Add<UIPanel>(go, "WindowLeague/rank").clipRange.z = 100f;
			Add<UIPanel>(go, "WindowLeague/reward").clipRange.w = 100f;
			Add<UILabel>(go, "WindowLeague/rank/positionWrapper/NumberLabel");
			Add<UISprite>(go, "WindowLeague/rank/positionWrapper/NumberSprite");
			Add<UILabel>(go, "WindowLeague/reward/scoreWrapper/LabelMoney");
			Add<UILabel>(go, "WindowLeague/reward/scoreWrapper/LabelCredits");

			m.windowDuel = Child(go, "WindowDuel");
			Add<UILabel>(go, "WindowDuel/Message");
			SocialParts.AddShareButton(go);
			return go;
		}

		/// <summary>The 1vs1 proposal: the track, each player (name, level, best time, picture), go and close.</summary>
		public static GameObject BuildChallengeModal()
		{
			GameObject go = new GameObject("ChallengeModal");
			Window(go, null).CloseButton.gameObject.AddComponent<BoxCollider>();
			go.AddComponent<ChallengeModal>();
			Add<UITexture>(go, "TrackCont/circuitTexture");
			Add<UILabel>(go, "TrackCont/BendsNumLabel");
			Add<UILabel>(go, "TrackCont/LapNumLabel");
			Add<UILabel>(go, "TrackCont/TrackName");
			foreach (string p in new[] { "P1", "P2" }) {
				Add<UILabel>(go, p + "/NameLabel");
				Add<UILabel>(go, p + "/LevelLabel");
				Add<UILabel>(go, p + "/BestTimeLabel");
				Add<UITexture>(go, p + "/UserTexture");
			}
			Add<UILabel>(go, "GoButton/Label");
			Child(go, "GoButton").AddComponent<BoxCollider>();
			return go;
		}

		/// <summary>The past duels: a row each (names, times, track, date, result, wins, picture), the empty and received labels.</summary>
		public static GameObject BuildChallengeHistoryModal()
		{
			GameObject go = new GameObject("ChallengeHistoryModal");
			Window(go);
			ChallengeHistoryModal m = go.AddComponent<ChallengeHistoryModal>();
			Add<UILabel>(go, "emptyLabel");
			Add<UILabel>(go, "receivedLabel");
			GameObject row = List(go, out m.panel, out m.challengeList);
			row.AddComponent<FinderBaseClass>();
			foreach (string label in new[] { "YouName", "OtherName", "YourTime", "OtherTime", "TrackName", "Date", "Result", "Wins" })
				Add<UILabel>(row, label);
			Add<UITexture>(row, "OtherTexture");
			m.userlinePrefab = row;
			return go;
		}

		/// <summary>
		/// The HQ's league button (cup, TP, progress to the next league, reset countdown; a tap
		/// opens the rankings through the modal stack) and the challenge history button with its
		/// count badge.
		/// </summary>
		public static void BuildMenuButtons(GameObject buttons, GameObject modals)
		{
			GameObject league = Child(buttons, "LeagueButton");
			league.AddComponent<BoxCollider>();
			UIButtonMessage open = league.AddComponent<UIButtonMessage>();
			open.target = modals;
			open.functionName = "showRankingsModal";
			RankingsButton rb = league.AddComponent<RankingsButton>();
			rb.cup = Cup(league, "LeagueCup", true).gameObject;
			rb.pointsLabel = Add<UILabel>(league, "PointsLabel");
			rb.progressBar = Add<UISlider>(league, "ProgressBar");
			rb.progressBarLabel = Add<UILabel>(league, "ProgressBar/Label");
			rb.leagueResetTimeLabel = Add<UILabel>(league, "ResetTimeLabel");

			GameObject history = Child(buttons, "ChallengeHistoryButton");
			history.AddComponent<BoxCollider>();
			history.AddComponent<FinderBaseClass>();
			Add<UILabel>(history, "notification/Label");
			Add<UISprite>(history, "notification/sprite");
			history.AddComponent<ChallengeHistoryButton>();
		}
	}
}
