// The track selection scenes ("quick_race", and "duel_levelSelection" with its opponent list) with
// the race room, and the regulations scene ("regulations") before the race.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterRaceRoom()
	{
		EngineLoop.RegisterScene("quick_race", () => RaceRoomParts.BuildLevelSelection(false));
		EngineLoop.RegisterScene("duel_levelSelection", () => RaceRoomParts.BuildLevelSelection(true));
		EngineLoop.RegisterScene("regulations", RaceRoomParts.BuildRegulations);
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class RaceRoomParts
	{
		/// <summary>The race tracks of each map (Tracks: 0-4 on europe, 5-7 on south america).</summary>
		static readonly int[][] MapTracks = { new[] { 0, 1, 2, 3, 4 }, new[] { 5, 6, 7 } };

		static GameObject Button(GameObject parent, string path)
		{
			return TrainingParts.Button(parent, path, null, null);
		}

		/// <summary>A track's panel: image, bends, laps, name and the countdown.</summary>
		static void TrackDetails(GameObject go)
		{
			string d = "LeftSide/TrackDetailsWrapper/";
			Add<UITexture>(go, d + "circuitTexture");
			Add<UILabel>(go, d + "BendsNumLabel");
			Add<UILabel>(go, d + "LapNumLabel");
			Add<UILabel>(go, d + "TrackName");
			Add<UILabel>(go, d + "TimingWrapper/TimerLabel");
		}

		/// <summary>
		/// Track selection: the two maps (their tracks, and the button to the other map), the track
		/// panel with the race button, the race room (searching, five player rows, count), the back
		/// and profile buttons, the HUD. The duel form adds the opponent list (own camera, row template) and
		/// its two tabs.
		/// </summary>
		public static void BuildLevelSelection(bool duel)
		{
			if (ClockManager.getInstance() == null) BuildPersistent();
			Build2DCamera();
			BuildModalManager();
			GameObject go = new GameObject("LevelSelection");
			LevelSelectionManager manager = duel ? go.AddComponent<DuelLevelSelectionManager>() : go.AddComponent<LevelSelectionManager>();
			for (int map = 0; map < 2; map++) {
				GameObject level = Child(go, "LevelsWrapper/Level" + (map + 1));
				foreach (int id in MapTracks[map]) {
					TrackSelectionButton t = Button(level, "Track" + id).AddComponent<TrackSelectionButton>();
					t.trackId = id;
					t.glow = Child(t.gameObject, "Glow");
					t.glow.SetActive(false);
				}
				MapSelectionButton m = Button(level, "MapButton").AddComponent<MapSelectionButton>();
				m.goToMap = map == 0 ? MapSelectionButton.maps.southAmerica : MapSelectionButton.maps.europe;
				m.positionTransform = Child(level, "MapButtonPosition").transform;
			}
			TrackDetails(go);
			Button(go, "LeftSide/TrackDetailsWrapper/Button").AddComponent<PartecipateButtonScript>();
			Child(go, "LeftSide/trackNoSelectionDetailsWrapper");
			for (int i = 1; i <= 5; i++) {
				string p = "RaceRoomWrapper/PlayerList/Player" + i + "/";
				Add<UILabel>(go, p + "Name");
				Add<UILabel>(go, p + "Level");
				Add<UISprite>(go, p + "Sprite (bg)");
				Add<UISprite>(go, p + "Sprite (line)");
			}
			Add<UILabel>(go, "RaceRoomWrapper/PlayerList/LoadingCont/currPlayerLabel");
			Child(go, "RaceRoomWrapper/SearchingCont");
			Button(go, "BackButton").AddComponent<ButtonBackToHQ>();
			Button(go, "UserButton").AddComponent<OpenUserModalButton>();
			BuildStatusHud(Child(go, "HUD"));
			if (!duel) return;

			DuelLevelSelectionManager d = (DuelLevelSelectionManager)manager;
			d.friendsContainerCamera = Add<Camera>(go, "FriendsCamera");
			d.friendsList = Add<UIGrid>(go, "FriendsCamera/FriendsList");
			GameObject template = Child(go, "RowTemplate");
			template.SetActive(false);
			d.userlinePrefab = Button(template, "UserLine");
			d.userlinePrefab.AddComponent<FinderBaseClass>();
			d.userlinePrefab.AddComponent<DuelButtonScript>();
			Add<UILabel>(d.userlinePrefab, "UserName");
			Add<UITexture>(d.userlinePrefab, "UserTexture");
			foreach (bool random in new[] { false, true }) {
				DuelTabButton tab = Button(go, random ? "Tabs/RandomButton" : "Tabs/FriendsButton").AddComponent<DuelTabButton>();
				tab.tabGroup = "duel";
				tab.random = random;
				tab.label = Add<UILabel>(tab.gameObject, "Label");
				tab.bgSprite = Child(tab.gameObject, "Background");
				tab.iconSprite = Add<UISprite>(tab.gameObject, "Icon");
			}
		}

		/// <summary>
		/// Regulations: the track panel, the driver tab (driver data, the five driving styles and the
		/// chosen style's texts), the component tab (regulation slider that reports to the manager,
		/// its two labels, the car's four bars), the tab's title and a button per tab.
		/// </summary>
		public static void BuildRegulations()
		{
			if (ClockManager.getInstance() == null) BuildPersistent();
			Build2DCamera();
			BuildModalManager();
			GameObject go = new GameObject("Regulations");
			RegulationManager r = go.AddComponent<RegulationManager>();
			r.parent = go;
			TrackDetails(go);
			Add<UILabel>(go, "CommonContents/_regulationLabel");
			foreach (RegulationManager.RegulationTab tab in System.Enum.GetValues(typeof(RegulationManager.RegulationTab))) {
				RegulationTabButton t = Button(go, "TabButtons/" + tab + "Button").AddComponent<RegulationTabButton>();
				t.tabGroup = "regulations";
				t.tab = tab;
			}

			r.DriverBehCont = Child(go, "DriverBehCont");
			Add<UITexture>(go, "DriverBehCont/DataContainer/_spriteFlag");
			Add<UILabel>(go, "DriverBehCont/DataContainer/_labelRow1");
			Add<UILabel>(go, "DriverBehCont/DataContainer/_labelRow2");
			for (int i = 0; i < 5; i++) {
				BehaviourButton b = Button(r.DriverBehCont, "Behaviours/Behaviour" + i).AddComponent<BehaviourButton>();
				b.driverBehavior = i;
				b.clicked = i == 1;
				Add<UISprite>(b.gameObject, b.bgSpriteName);
				Add<UISprite>(b.gameObject, b.fxSpriteName);
				Add<UISprite>(b.gameObject, b.SpriteName).spriteName = "behaviour" + i;
				b.currentBehaviourSprite = Add<UISprite>(r.DriverBehCont, "Current/Sprite");
				b.currentBehaviourTextSprite = Add<UITexture>(r.DriverBehCont, "Current/TextSprite");
				b.currentBehaviourLabel = Add<UILabel>(r.DriverBehCont, "Current/Label");
				b.currentBehaviourText = Add<UILabel>(r.DriverBehCont, "Current/Text");
			}

			r.CompRegCont = Child(go, "CompRegCont");
			Add<UISlider>(go, "CompRegCont/Slider").eventReceiver = go;
			Add<UILabel>(go, "CompRegCont/carRegLabel1");
			Add<UILabel>(go, "CompRegCont/carRegLabel2");
			foreach (string bar in new[] { "Speed", "Acc", "Reliability", "Materials" }) {
				string p = "CompRegCont/CarSkillCont/" + bar + "ProgBarSkillCont/";
				Add<UILabel>(go, p + "futureValue");
				Add<UISprite>(go, p + "arrowSprite");
				UIDoubleSlider s = Add<UIDoubleSlider>(go, p + "SkillProgressBar");
				s.firstSlider = Add<UISprite>(go, p + "SkillProgressBar/Foreground").transform;
				s.secondSlider = Add<UISprite>(go, p + "SkillProgressBar/secondValueBG").transform;
			}
		}
	}
}
