// The race scene ("gpofrome": qualifying, the race, its mini-games and the results) and the race
// tutorial ("tutorialQuickRace"), with the "MulTMP" prefab the timing mini-game loads. The cars
// run on an oval of about 100 units; how long a lap lasts comes from the race's track (its
// fakeTiming), as the race data gives it.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterRace()
	{
		EngineLoop.RegisterScene("gpofrome", RaceParts.BuildRace);
		EngineLoop.RegisterScene("tutorialQuickRace", RaceParts.BuildRaceTutorial);
		EngineLoop.RegisterPrefab("MulTMP", RaceParts.BuildMultiplicator);
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class RaceParts
	{
		public const string CurvePathName = "curva1";

		// The oval: straights of 20 along x at z = -10 and z = 10, bends of radius 10; the start
		// line is at (0, 0, -10) with the cars going +x. The first node is the last too (closed).
		static readonly Vector3[] Oval = {
			new Vector3(0f, 0f, -10f), new Vector3(10f, 0f, -10f), new Vector3(17.07f, 0f, -7.07f), new Vector3(20f, 0f, 0f),
			new Vector3(17.07f, 0f, 7.07f), new Vector3(10f, 0f, 10f), new Vector3(0f, 0f, 10f), new Vector3(-10f, 0f, 10f),
			new Vector3(-17.07f, 0f, 7.07f), new Vector3(-20f, 0f, 0f), new Vector3(-17.07f, 0f, -7.07f), new Vector3(-10f, 0f, -10f),
			new Vector3(0f, 0f, -10f),
		};

		// The curve mini-game's bend: the left one, from the top straight to the bottom one.
		static readonly Vector3[] LeftBend = {
			new Vector3(-10f, 0f, 10f), new Vector3(-17.07f, 0f, 7.07f), new Vector3(-20f, 0f, 0f),
			new Vector3(-17.07f, 0f, -7.07f), new Vector3(-10f, 0f, -10f),
		};

		// ---------------------------------------------------------------- shared parts

		static Vector3[] Offset(Vector3[] nodes, float inward)
		{
			Vector3[] r = new Vector3[nodes.Length];
			for (int i = 0; i < nodes.Length; i++) {
				Vector3 n = nodes[i];
				Vector3 centre = new Vector3(Mathf.Clamp(n.x, -10f, 10f), 0f, 0f);
				r[i] = n + (centre - n).normalized * inward;
			}
			return r;
		}

		static void Path(GameObject parent, string name, Vector3[] nodes)
		{
			iTweenPath p = Child(parent, name).AddComponent<iTweenPath>();
			p.pathName = name;
			p.nodes.AddRange(nodes);
		}

		/// <summary>A box trigger at a world position (NGUI and the race count on triggers).</summary>
		static BoxCollider Trigger(GameObject go, Vector3 position, Vector3 size)
		{
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			return box;
		}

		static AudioSource Source(GameObject go, string clip)
		{
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = Resources.Load("SoundFX/" + clip, typeof(AudioClip)) as AudioClip;
			return s;
		}

		static UILabel Label(GameObject parent, string path)
		{
			return Add<UILabel>(parent, path);
		}

		static GameObject Clickable(GameObject parent, string path)
		{
			GameObject go = Child(parent, path);
			if (go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
			return go;
		}

		/// <summary>The UI root on layer 11 (far from the track, so no ray or trigger of the race meets it) and its camera.</summary>
		static GameObject UiRoot(out Camera uiCamera)
		{
			GameObject ui = new GameObject("UI Root");
			ui.layer = 11;
			ui.AddComponent<UIRoot>();
			ui.transform.position = new Vector3(0f, 200f, 0f);
			ui.transform.localScale = Vector3.one / 360f;
			GameObject camGo = Child(ui, "Camera");
			camGo.layer = 11;
			uiCamera = camGo.AddComponent<Camera>();
			uiCamera.cullingMask = 1 << 11;
			uiCamera.orthographic = true;
			uiCamera.orthographicSize = 1f;
			camGo.AddComponent<UICamera>();
			return ui;
		}

		/// <summary>A car: steering along the race path, visuals, engine sound, HUD target and pilot view.</summary>
		static GameObject Car(GameObject parent, string name)
		{
			GameObject car = Child(parent, name);
			car.tag = "Vehicles";
			car.AddComponent<Rigidbody>().isKinematic = true;
			BoxCollider box = car.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.15f, 0f);
			box.size = new Vector3(0.4f, 0.3f, 0.8f);
			Source(car, "carEngineBackground");
			car.AddComponent<VehicleV3>();
			SteeringBehaviours sb = car.AddComponent<SteeringBehaviours>();
			sb.defaultBehaviour = SteeringBehaviour.FollowPath;
			sb.behaviour = SteeringBehaviour.FollowPath;
			sb.newObstacleAvoidance = 0.5f;
			// The oval's path points are about a unit apart: the car aims two ahead of it.
			sb.minDistToPathPoint = 2f;
			Child(car, "txtTarget").transform.localPosition = new Vector3(0f, 0.5f, 0f);
			Child(car, "PilotPOV").transform.localPosition = new Vector3(0f, 0.2f, 0.1f);
			return car;
		}

		/// <summary>
		/// The race HUD: qualification list, lap/position counters, title, finish banner, driver
		/// timings, the mini-games' panel and labels, their result popup, the driving-style button and
		/// choices, and the race notifications.
		/// </summary>
		static NGUIManager Hud(GameObject ui, GameObject templates)
		{
			GameObject go = Child(ui, "HUD");
			NGUIManager gui = go.AddComponent<NGUIManager>();
			gui.qualificationsHUDWrapper = Child(go, "QualificationsHUD");
			gui.qualificationsHUDWrapper.SetActive(false);
			gui.raceHUDWrapper = Child(go, "RaceHUD");
			gui.lapLabel = Label(gui.raceHUDWrapper, "LapLabel");
			gui.positionLabel = Label(gui.raceHUDWrapper, "PositionLabel");
			gui.multiplicator = Label(gui.raceHUDWrapper, "Multiplicator");
			gui.superScore = Label(gui.raceHUDWrapper, "SuperScore");
			gui.percentage = Label(gui.raceHUDWrapper, "Percentage");
			gui.PMGPanel = Child(gui.raceHUDWrapper, "PMGPanel");
			gui.DriverTimingsHUDWrapper = Child(go, "DriverTimings");
			gui.titleLabel = Label(go, "TitleLabel");
			gui.titleLabel.gameObject.SetActive(false);
			gui.raceFinishedHUDWrapper = Child(go, "RaceFinished");
			gui.raceFinishedHUDWrapper.SetActive(false);

			string[] results = { "minigame-miss", "minigame-bad", "minigame-nice", "minigame-great", "minigame-perfect" };
			gui.resultTextures = new Texture[results.Length];
			for (int i = 0; i < results.Length; i++) gui.resultTextures[i] = Resources.Load("Textures/PMG/" + results[i], typeof(Texture)) as Texture;

			GameObject popup = Child(go, "PMGResult");
			popup.AddComponent<FinderBaseClass>();
			Add<UISprite>(popup, "bgTexture").gameObject.AddComponent<TweenPosition>();
			Add<UITexture>(popup, "charTexture").gameObject.AddComponent<TweenPosition>();
			GameObject balloon = Child(popup, "fumetto");
			balloon.AddComponent<UIAnchor>();
			balloon.AddComponent<TweenScale>();
			Label(balloon, "bonusPhrase");
			Label(balloon, "bonusResult");
			popup.SetActive(false);
			gui.PMGResultPrefab = popup;

			GameObject behButton = Clickable(go, "BehaviourButton");
			behButton.AddComponent<FinderBaseClass>();
			behButton.AddComponent<TweenPosition>();
			Label(behButton, "tLabel");
			behButton.SetActive(false);
			gui.behaviourButton = behButton;
			GameObject choices = Child(go, "BehaviourContainer");
			choices.AddComponent<FinderBaseClass>();
			for (int i = 0; i < 5; i++) {
				GameObject beh = Clickable(choices, "beh" + i);
				beh.AddComponent<iTweenEvent>();
				beh.AddComponent<BehaviourSelectorButton>().behaviourId = i;
				Add<UISprite>(beh, "bg");
				Add<UISprite>(beh, "bg_label");
			}
			choices.SetActive(false);
			gui.BehaviourContainer = choices;

			GameObject notifications = Child(go, "RaceNotifications");
			RaceNotificationManager rnm = notifications.AddComponent<RaceNotificationManager>();
			GameObject notification = Child(templates, "RaceNotification");
			notification.AddComponent<RaceNotification>();
			Label(notification, "DriverLabel");
			Label(notification, "MessageLabel");
			rnm.raceNotificationPrefab = notification;
			return gui;
		}

		/// <summary>
		/// A timed button step of the perpetual mini-game: its collider, background sprites, the
		/// shrinking cursor (400 px, gone to 105 px when its time is up), text and result icon.
		/// </summary>
		static GameObject PmgButton(GameObject templates)
		{
			GameObject go = Clickable(templates, "PMGButton");
			PMGButton b = go.AddComponent<PMGButton>();
			b.bgSprite = Add<UISprite>(go, "bg");
			b.secondaryBgSprite = Add<UISprite>(go, "bg2");
			b.textLabel = Label(go, "text");
			b.CursorSprite = Add<UISprite>(go, "cursor");
			b.CursorSprite.width = 400;
			b.CursorSprite.height = 400;
			b.ResultTexture = Add<UITexture>(go, "result");
			b.ResultTexture.gameObject.AddComponent<PMGResult>();
			b.ResultTexture.gameObject.SetActive(false);
			return go;
		}

		/// <summary>A curve step: the line, the cursor that runs along the path (80 px) and its accuracy ring, the end marker, the result icon.</summary>
		static GameObject PmgCurve(GameObject templates)
		{
			GameObject go = Child(templates, "PMGCurve");
			PMGCurve c = go.AddComponent<PMGCurve>();
			go.AddComponent<LineRenderer>();
			c.curveCursor = Child(go, "curveCursor");
			c.cursor = Add<UISprite>(c.curveCursor, "cursor");
			c.cursor.width = 80;
			c.cursor.height = 80;
			PMGCurveCursor cc = c.cursor.gameObject.AddComponent<PMGCurveCursor>();
			cc.parent = c;
			c.curveAccuracyCursor = Add<UISprite>(go, "accuracy");
			cc.accuracyCursor = c.curveAccuracyCursor.gameObject;
			c.curveEndMarker = Add<UISprite>(go, "endMarker");
			c.ResultTexture = Add<UITexture>(go, "result");
			c.ResultTexture.gameObject.AddComponent<PMGResult>();
			c.ResultTexture.gameObject.SetActive(false);
			return go;
		}

		static PerpetualMiniGameCheckPoint Checkpoint(GameObject go, string name, int circuit, int game, bonusType bonus,
			PerpetualMiniGameCheckPoint.startsOn startsOn, NGUIManager gui, GameObject button, GameObject curve)
		{
			PerpetualMiniGameCheckPoint p = go.AddComponent<PerpetualMiniGameCheckPoint>();
			p.gameName = name;
			p.circuitId = circuit;
			p.gameId = game;
			p.difficultId = 1;
			p.BonusType = bonus;
			p.StartsOn = startsOn;
			p.PMGButtonPrefab = button;
			p.PMGCurvePrefab = curve;
			// Set in the inspector: the checkpoints that the tutorial runs without startGame use them.
			p.PMGContainer = gui.PMGPanel;
			p.HUDContainer = gui.raceHUDWrapper;
			p.PMGResultPrefab = gui.PMGResultPrefab;
			p.multiplicator = gui.multiplicator;
			p.superScore = gui.superScore;
			p.percentage = gui.percentage;
			return p;
		}

		static AlreRoAudioManager Audio(string clip)
		{
			GameObject go = new GameObject("AudioManager");
			AlreRoAudioManager am = go.AddComponent<AlreRoAudioManager>();
			// The camera source is not one of the children, which Awake takes for the crowd.
			am.cameraSource = Source(new GameObject("CameraSource"), clip);
			Source(Child(go, "Crowd1"), "fans");
			Source(Child(go, "Crowd2"), "fansClapping");
			return am;
		}

		static RaceCameraManager FadeManager(GameObject ui)
		{
			RaceCameraManager rcm = new GameObject("RaceCameraManager").AddComponent<RaceCameraManager>();
			rcm.bgSprite = Add<UISprite>(ui, "Background");
			rcm.bgSprite.gameObject.SetActive(false);
			return rcm;
		}

		/// <summary>The driving-style manager, its checkpoint on the right bend, and its start-button prefab.</summary>
		static BehaviourManager Behaviours(GameObject templates, bool tutorial)
		{
			BehaviourManager bm = new GameObject("BehaviourManager").AddComponent<BehaviourManager>();
			bm.isTutorial = tutorial;
			bm.startButtonPrefab = Child(templates, "BehaviourStartButton");
			return bm;
		}

		// ---------------------------------------------------------------- the race

		/// <summary>
		/// gpofrome: the paths, the race manager on the start line (its trigger counts the laps), the
		/// car prefab, the qualification view, the race view with the chase camera, the HUD, the
		/// timing mini-game checkpoints, the driving-style checkpoint, the curve and regulation
		/// mini-games, sound, fades, and the results.
		/// </summary>
		public static void BuildRace()
		{
			if (ClockManager.getInstance() == null) BuildPersistent();
			BuildModalManager();

			GameObject paths = new GameObject("Paths");
			Path(paths, "circuito", Oval);
			Path(paths, "aggressive", Offset(Oval, 0.5f));
			Path(paths, CurvePathName, LeftBend);

			GameObject templates = new GameObject("Prefabs");
			templates.SetActive(false);

			Camera uiCamera;
			GameObject ui = UiRoot(out uiCamera);
			NGUIManager gui = Hud(ui, templates);
			GameObject pmgButton = PmgButton(templates);
			GameObject pmgCurve = PmgCurve(templates);

			GameObject qual = new GameObject("QualificationScene");
			qual.AddComponent<FinderBaseClass>();
			GameObject qualCam = Child(qual, "MainCamera");
			qualCam.tag = "MainCamera";
			qualCam.AddComponent<Camera>().cullingMask = ~(1 << 11);
			qualCam.transform.position = new Vector3(-4f, 3f, -16f);
			qualCam.transform.LookAt(new Vector3(-2f, 0f, -10f));
			qual.SetActive(false);

			GameObject race = new GameObject("RaceScene");
			race.AddComponent<FinderBaseClass>();
			GameObject raceCam = Child(race, "MainCamera");
			raceCam.tag = "MainCamera";
			raceCam.AddComponent<Camera>().cullingMask = ~(1 << 11);
			raceCam.AddComponent<CameraMover>();
			race.SetActive(false);

			GameObject results = new GameObject("RaceResultScene");
			BuildResults(results);
			results.SetActive(false);

			GameObject managerGo = new GameObject("RaceManager");
			Trigger(managerGo, new Vector3(0f, 0.5f, -10f), new Vector3(0.6f, 1f, 4f));
			AlreRoRaceManager manager = managerGo.AddComponent<AlreRoRaceManager>();
			manager.vehicleNum = 5;
			manager.vehiclePrefab = Car(templates, "Vehicle");
			manager.raceQualificationSceneWrapper = qual;
			manager.raceSceneWrapper = race;
			manager.raceResultSceneWrapper = results;
			// Hidden in the inspector but kept in the scene: the race data is asked for from the start.
			manager.initRaceDataRequested = true;

			Checkpoint(new GameObject("PMGStart"), "start", 1, 1, bonusType.time,
				PerpetualMiniGameCheckPoint.startsOn.OnlyOnCall, gui, pmgButton, pmgCurve);
			GameObject otherLaps = new GameObject("PMGOtherLaps");
			Trigger(otherLaps, new Vector3(0f, 0.5f, 10f), new Vector3(0.6f, 1f, 4f));
			Checkpoint(otherLaps, "otherLapsTime", 1, 1, bonusType.time,
				PerpetualMiniGameCheckPoint.startsOn.OnTriggerEnter, gui, pmgButton, pmgCurve);

			Behaviours(templates, false);
			GameObject behCheck = new GameObject("BehCheckPoint");
			Trigger(behCheck, new Vector3(20f, 0.5f, 0f), new Vector3(4f, 1f, 0.6f));
			behCheck.AddComponent<BehCheckPoint>().timeToShowButton = 5f;

			BuildMiniGames(gui, templates);

			Audio("carEngineBackground");
			FadeManager(ui);
			new GameObject("RaceSceneLoadManager").AddComponent<RaceSceneLoadManager>();
		}

		/// <summary>
		/// The "MiniGameContainer" (the regulation dial first, the curve drawing second: the track's
		/// starter asks for game 1), the starter on the top straight before the left bend, and the
		/// ground ("Terrain") the curve is drawn on.
		/// </summary>
		static void BuildMiniGames(NGUIManager gui, GameObject templates)
		{
			new GameObject("MiniGameManager").AddComponent<MiniGameManager>();
			GameObject container = new GameObject("MiniGameContainer");

			GameObject regGo = Child(container, "RegulationMiniGame");
			RegulationMiniGame reg = regGo.AddComponent<RegulationMiniGame>();
			reg.startButtonPrefab = StartButton(templates, "RegulationStartButton");
			reg.regulationGUI = RegulationGui(templates);
			reg.Panel = gui.raceHUDWrapper;

			GameObject curveGo = Child(container, "CurveMiniGame");
			CurveMiniGame curve = curveGo.AddComponent<CurveMiniGame>();
			curve.PathName = CurvePathName;
			curve.startButtonPrefab = StartButton(templates, "CurveStartButton");
			Child(curveGo, "InputLine").AddComponent<LineRenderer>();
			Child(curveGo, "ScoreLine").AddComponent<LineRenderer>();
			GameObject m1 = new GameObject("cameraMarker");
			m1.transform.parent = curveGo.transform;
			m1.transform.position = new Vector3(-15f, 0f, 10f);
			GameObject m2 = new GameObject("cameraMarker");
			m2.transform.parent = curveGo.transform;
			m2.transform.position = new Vector3(-15f, 0f, -10f);
			Child(curveGo, "target").transform.position = new Vector3(-15f, 0f, 0f);

			GameObject starter = new GameObject("MiniGameStarter");
			Trigger(starter, new Vector3(-4f, 0.5f, 10f), new Vector3(0.6f, 1f, 4f));
			starter.AddComponent<miniGameStarter>();

			GameObject ground = new GameObject("Terrain");
			ground.tag = "Terrain";
			ground.transform.position = new Vector3(-15f, -0.55f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(14f, 1f, 26f);
		}

		static GameObject StartButton(GameObject templates, string name)
		{
			GameObject go = Clickable(templates, name);
			go.AddComponent<StartMiniGameButton>().notification = Child(go, "notification");
			Label(go, "tLabel");
			return go;
		}

		/// <summary>The dials' panel: the timer/targets label and three switches with cursor, labels, indicator and line.</summary>
		static GameObject RegulationGui(GameObject templates)
		{
			GameObject go = Child(templates, "RegulationGUI");
			go.AddComponent<FinderBaseClass>();
			Label(go, "timerLabel");
			for (int i = 1; i <= 3; i++) {
				string cont = "SwtchContainer/." + i + "SwitchCont/";
				GameObject sw = Clickable(go, cont + "rotSwitch");
				sw.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
				sw.AddComponent<rotSwitch>();
				Label(sw, "labels/0");
				Child(sw, "cursor");
				Add<UISprite>(sw, "bgSprite");
				Add<UISprite>(go, cont + "indicator");
				Add<UITexture>(go, cont + "line");
			}
			return go;
		}

		/// <summary>
		/// The results: the title, the player's level, money and credits, the race gains, the
		/// buttons, and the results panel (five driver rows; energy, wear and score with its stars).
		/// </summary>
		static void BuildResults(GameObject wrapper)
		{
			GameObject go = Child(wrapper, "RaceResultHUD");
			GameObject panel = Child(go, "ResultPanel");
			// Added first: its Start (which finds its panels) runs before the wrapper's asks for the grid.
			ResultsPanelManager rpm = panel.AddComponent<ResultsPanelManager>();
			go.AddComponent<RaceResultHUDWrapper>();
			Label(go, "Title/GPTitle");
			Label(go, "Title/ModeTitle");
			Label(go, "LeftWrapper/UserStatusWrapper/LevelLabel");
			Label(go, "LeftWrapper/UserStatusWrapper/NameLabel");
			Add<UISlider>(go, "LeftWrapper/UserStatusWrapper/LevelProgBar");
			Label(go, "LeftWrapper/CoinsWrapper/Label");
			Label(go, "LeftWrapper/CreditsWrapper/Label");
			Label(go, "RacePriceLabels/CreditsLabel");
			Label(go, "RacePriceLabels/ExpLabel");
			Label(go, "RacePriceLabels/TDollarsLabel");
			Clickable(go, "GoToHQButton").AddComponent<ReturnToMotorHomeButton>();
			Clickable(go, "PlayAgainButton").AddComponent<PlayAgainButton>();
			Child(go, "LoadingCont");

			GameObject grid = Child(panel, "gridPanel");
			grid.AddComponent<UIPanel>();
			for (int i = 1; i <= 5; i++) {
				GameObject row = Child(grid, "DriverRowResult" + i);
				row.AddComponent<DriverRowResult>();
				Label(row, "NameLabel");
				Label(row, "TimeLabel");
				Label(row, "UserLabel");
				Label(row, "ptLabel");
				Add<UITexture>(row, "Flag");
				Add<UISprite>(row, "BgSprite");
				Add<UISprite>(row, "CurrentUserSprite");
				Add<UISprite>(row, "Sprite (bg_head_right)");
			}
			GameObject arrows = Clickable(panel, "arrowsPanel");
			arrows.AddComponent<UIPanel>();
			arrows.AddComponent<ResultsActionListener>();
			arrows.GetComponent<BoxCollider>().enabled = false;
			Clickable(arrows, "leftArrow");
			Clickable(arrows, "rightArrow");

			GameObject stats = Child(panel, "scorePanel/Stats");
			stats.AddComponent<UIPanel>();
			StatColumn(stats, "EnergiaPan", "Energia", "iconEnergia");
			StatColumn(stats, "UsuraPan", "Usura", "iconUsura");

			GameObject mg = Child(panel, "scorePanel/Minigame");
			mg.AddComponent<UIPanel>();
			Label(mg, "ScorePan/ScoreVal");
			for (int i = 0; i <= 4; i++) {
				GameObject star = Child(mg, "ScorePan/Stars/star" + i);
				Add<UISprite>(star, "off");
				Add<UISprite>(star, "on").gameObject.SetActive(false);
				GameObject effect = Child(star, "effect");
				effect.AddComponent<ParticleSystem>();
				effect.SetActive(false);
			}
			Label(mg, "AccuracyPan/AccuracyVal");
			Child(mg, "ResultsPan").AddComponent<UIPanel>();
			Label(mg, "ResultsPan/TDollars/dollar");
			Label(mg, "ResultsPan/Experience/exp");
		}

		/// <summary>One column of the results' stats: race, mini-game and total values, the double bar with its label, the icon.</summary>
		static void StatColumn(GameObject stats, string pan, string name, string icon)
		{
			Label(stats, pan + "/" + name + "/" + name + "Value");
			Label(stats, pan + "/Minigame/MinigameValue");
			Label(stats, pan + "/Tot/TotValue");
			GameObject slider = Child(stats, pan + "/" + name + "Slider");
			Label(slider, "Label");
			UIDoubleSlider bar = Add<UIDoubleSlider>(slider, "LevelProgBar");
			bar.firstSlider = Add<UISprite>(bar.gameObject, "First").transform;
			bar.secondSlider = Add<UISprite>(bar.gameObject, "Second").transform;
			Add<UISprite>(stats, pan + "/" + icon);
		}

		/// <summary>The multiplier popup of the timing mini-game.</summary>
		public static GameObject BuildMultiplicator()
		{
			GameObject go = new GameObject("MulTMP");
			go.AddComponent<UILabel>();
			go.AddComponent<PMGMultiplicator>();
			return go;
		}

		// ---------------------------------------------------------------- the race tutorial

		/// <summary>
		/// tutorialQuickRace: the player's car and a CPU car on their own paths, the finish trigger
		/// (off until the tutorial's last part), the camera that becomes a chase camera, a trackside
		/// camera, the race HUD with the tutorial's timing checkpoints, the driving-style manager,
		/// the presenter (balloon with the tutorial's state machine, hand, skip button) and the
		/// tutorial's result panel.
		/// </summary>
		public static void BuildRaceTutorial()
		{
			if (ClockManager.getInstance() == null) BuildPersistent();
			BuildModalManager();

			GameObject paths = new GameObject("Paths");
			Path(paths, "User1", Oval);
			Path(paths, "CPU", Offset(Oval, 1f));

			GameObject templates = new GameObject("Prefabs");
			templates.SetActive(false);

			Camera uiCamera;
			GameObject ui = UiRoot(out uiCamera);
			NGUIManager gui = Hud(ui, templates);
			GameObject pmgButton = PmgButton(templates);
			GameObject pmgCurve = PmgCurve(templates);

			GameObject race = new GameObject("RaceScene");
			GameObject user = Car(race, "__User_Vehicle v3");
			user.tag = "Player";
			user.transform.position = new Vector3(-0.6f, 0.01f, -9.4f);
			user.transform.LookAt(new Vector3(10f, 0.01f, -9.4f));
			user.GetComponent<SteeringBehaviours>().fake = true;
			user.GetComponent<SteeringBehaviours>().LoopPath = true;
			GameObject cpu = Car(race, "__CPU_Vehicle v3");
			cpu.transform.position = new Vector3(-1.9f, 0.01f, -9f);
			cpu.transform.LookAt(new Vector3(10f, 0.01f, -9f));
			cpu.GetComponent<SteeringBehaviours>().fake = true;
			cpu.GetComponent<SteeringBehaviours>().LoopPath = true;

			GameObject camGo = Child(race, "MainCamera");
			camGo.tag = "MainCamera";
			Camera cam = camGo.AddComponent<Camera>();
			cam.cullingMask = ~(1 << 11);
			camGo.transform.position = new Vector3(-4f, 3f, -16f);
			camGo.transform.LookAt(new Vector3(-1f, 0f, -9.5f));
			camGo.AddComponent<iTweenEvent>();
			CameraMover mover = camGo.AddComponent<CameraMover>();
			mover.target = user.transform;
			mover.enabled = false;

			GameObject fixedGo = new GameObject("FixedCamera");
			Trigger(fixedGo, new Vector3(20f, 0.5f, 0f), new Vector3(4f, 1f, 2f));
			fixedGo.AddComponent<Camera>().cullingMask = ~(1 << 11);
			fixedGo.AddComponent<FixedCamera>().mainCamera = camGo;

			GameObject results = new GameObject("RaceResultScene");
			results.SetActive(false);
			GameObject resultsHud = Child(ui, "TutorialResultsHUD");
			Label(resultsHud, "Label");
			resultsHud.SetActive(false);

			GameObject finish = new GameObject("FakeTutorialRace");
			BoxCollider finishBox = Trigger(finish, new Vector3(0f, 0.5f, -10f), new Vector3(0.6f, 1f, 5f));
			finishBox.enabled = false;
			FakeTutorialRace ftr = finish.AddComponent<FakeTutorialRace>();
			ftr.userCar = user.GetComponent<SteeringBehaviours>();
			ftr.cpuCar = cpu.GetComponent<SteeringBehaviours>();
			ftr.mainCamera = cam;
			ftr.raceSceneWrapper = race;
			ftr.raceResultSceneWrapper = results;
			ftr.RaceResultsHUDWrapper = resultsHud;
			ftr.RaceFinishedHUDWrapper = gui.raceFinishedHUDWrapper;

			// The tutorial's timing games: the one it starts to teach the button (and the curve), and
			// the three that run while the race goes on. None of them gives a race bonus.
			PerpetualMiniGameCheckPoint.startsOn call = PerpetualMiniGameCheckPoint.startsOn.OnlyOnCall;
			GameObject tutButton = new GameObject("TutorialButtonCheckPoint");
			Checkpoint(tutButton, "tutorialButton", 0, 1, bonusType.none, call, gui, pmgButton, pmgCurve).enabled = false;
			GameObject tutCurve = new GameObject("TutorialCurveCheckPoint");
			Checkpoint(tutCurve, "tutorialCurve", 0, 2, bonusType.none, call, gui, pmgButton, pmgCurve).enabled = false;
			GameObject[] parts = new GameObject[3];
			for (int i = 0; i < 3; i++) {
				parts[i] = new GameObject("TutorialPart" + (i + 1));
				Checkpoint(parts[i], "tutorialPart" + (i + 1), 0, 1, bonusType.none, call, gui, pmgButton, pmgCurve).enabled = false;
			}

			Behaviours(templates, true);
			Audio("carEngineBackground");
			FadeManager(ui);
			new GameObject("SkipButton").AddComponent<SkipManager>();
			new GameObject("RaceSceneLoadManager").AddComponent<RaceSceneLoadManager>();

			GameObject presenter = Child(ui, "Tutorial");
			GameObject hud = Clickable(presenter, "Fade");
			hud.AddComponent<UISprite>();
			hud.SetActive(false);
			GameObject balloon = Clickable(presenter, "Balloon");
			BalloonManager bmgr = balloon.AddComponent<BalloonManager>();
			bmgr.label = Label(balloon, "Label");
			bmgr.arrow = Add<UISprite>(balloon, "Arrow");
			TutorialGuy guy = balloon.AddComponent<TutorialGuy>();
			guy.camera = cam;
			guy.menuCamera = uiCamera;
			GameObject exitBalloon = Child(presenter, "ExitBalloon");
			exitBalloon.SetActive(false);
			bmgr.exitBaloon = exitBalloon;

			RaceTutorialManager rtm = presenter.AddComponent<RaceTutorialManager>();
			rtm.hud = hud;
			rtm.balloon = balloon;
			rtm.exitBalloon = exitBalloon;
			rtm.angie = Add<UITexture>(presenter, "Angie");
			rtm.angie.gameObject.AddComponent<UIAnchor>();
			GameObject skip = Clickable(presenter, "SkipButton");
			skip.AddComponent<UISprite>();
			rtm.skipButton = skip;
			ExitButtons(presenter, skip, exitBalloon);
			rtm.manina = Child(presenter, "Hand");
			rtm.manina.SetActive(false);
			rtm.hand_glow = Child(rtm.manina, "Glow");
			rtm.tutorialButtonCheckPoint = tutButton;
			rtm.tutorialCurveCheckPoint = tutCurve;
			rtm.tutorialFirstPart = parts[0];
			rtm.tutorialSecondPart = parts[1];
			rtm.tutorialThirdPart = parts[2];
			GameObject[] demos = SocialParts.BuildTutorialDemos(presenter);
			rtm.firstButton = demos[0];
			rtm.firstCurve = demos[1];
			rtm.firstBehaviour = demos[2];
			rtm.firstBehaviourCont = Child(presenter, "FirstBehaviourCont");
			rtm.raceHudWrapper = gui.raceHUDWrapper;
		}
	}
}
