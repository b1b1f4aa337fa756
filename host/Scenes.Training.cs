// The talent scout room, the training room and the simulator ("trainingTrack") with its three
// mini-games. The prefabs their modals load ("Modals/UpgradeModal", "Tutorial/AngieTutorial") are
// the garage's (Scenes.Garage.cs), "Modals/MiniModal" the splash's.
using common.model;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterTraining()
	{
		EngineLoop.RegisterScene("talentScoutRoom", TrainingParts.BuildTalentScoutRoom);
		EngineLoop.RegisterScene("trainingRoom", TrainingParts.BuildTrainingRoom);
		EngineLoop.RegisterScene("trainingTrack", TrainingParts.BuildTrainingTrack);
		EngineLoop.RegisterPrefab(TrainingParts.CheckpointPrefab, TrainingParts.BuildCurveCheckpoint);
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class TrainingParts
	{
		/// <summary>The curves mini-game's arrow (an inspector prefab in the game; a host-only path here).</summary>
		public const string CheckpointPrefab = "Simulator/CurveCheckpoint";
		public const string CurvesPathName = "curves";
		public static readonly string[] SessionTypes = { "curveability", "straightability", "overtackingability" };

		// ---------------------------------------------------------------- shared parts

		/// <summary>A button: a collider (NGUI clicks need one) and, when given, the message it sends.</summary>
		public static GameObject Button(GameObject parent, string path, GameObject target, string function)
		{
			GameObject go = Child(parent, path);
			if (go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
			if (function != null) {
				UIButtonMessage m = go.AddComponent<UIButtonMessage>();
				m.target = target;
				m.functionName = function;
			}
			return go;
		}

		/// <summary>
		/// A menu scene's cameras: the main camera (with the scene's camera manager, its start and
		/// target transforms and the backdrop it fades) and the UI camera with the HUD; the modal
		/// stack. Returns the UI camera's object, under which the scene's UI goes.
		/// </summary>
		static GameObject MenuCameras<T>(out T cm) where T : MenuCameraManager
		{
			cm = BuildMainCamera<T>();
			cm.StartTransform = new GameObject("CameraStart").transform;
			cm.StartTransform.position = new Vector3(0f, 6f, -30f);
			cm.StartTargetTransform = new GameObject("CameraTarget").transform;
			cm.StartTargetTransform.position = new Vector3(0f, 2f, -8f);

			GameObject uiCam = BuildUiRoot();
			cm.bgSprite = Add<UISprite>(uiCam, "Background");
			BuildModalManager();
			BuildStatusHud(Child(uiCam, "HUD"));
			return uiCam;
		}

		/// <summary>A driver panel (Utils.refreshDriverSkills / refreshCompareDriverSkill / refreshDriverData paths).</summary>
		static FinderBaseClass DriverPanel(GameObject parent, string path)
		{
			FinderBaseClass root = Add<FinderBaseClass>(parent, path);
			GameObject go = root.gameObject;
			foreach (string[] skill in new[] {
				new[] { "Bends", "Bends", "Bends" }, new[] { "Straight", "Straights", "Straigths" }, new[] { "Overtaking", "Overtakings", "Overtakings" } }) {
				string bar = "SkillsContainer/_progressBar" + skill[0];
				UIDoubleSlider slider = Add<UIDoubleSlider>(go, bar);
				slider.firstSlider = Add<UISprite>(go, bar + "/firstValue").transform;
				slider.secondSlider = Add<UISprite>(go, bar + "/secondValueBG").transform;
				Add<UILabel>(go, "SkillsContainer/_labelDriver" + skill[1] + "Value");
				Add<UILabel>(go, "SkillsContainer/__labelDriver" + skill[1] + "UpgradeValue");
				Add<UISprite>(go, "SkillsContainer/__spriteDriverUpgrade" + skill[2] + "Arrow");
			}
			Add<UILabel>(go, "DataContainer/_labelDriverName");
			Add<UILabel>(go, "DataContainer/_labelDriverLevel");
			Add<UILabel>(go, "DataContainer/_labelDriverSchool");
			Add<UILabel>(go, "DataContainer/_labelDriverAge");
			Add<UITexture>(go, "DataContainer/_spriteFlag");
			Add<UISlider>(go, "DataContainer/LevelProgBar");
			return root;
		}

		static GameObject DriverMesh(GameObject parent)
		{
			GameObject mesh = Child(parent, "DriverMesh");
			mesh.AddComponent<Renderer>();
			return mesh;
		}

		// ---------------------------------------------------------------- talent scout room

		/// <summary>
		/// Camera and back button; the four school buttons (each sends ChooseSchool with itself, and
		/// has its searching icon); the candidate panel (skills against the current driver, turning
		/// stats) and the right column: hire button, search progress with its skip button, locked.
		/// </summary>
		public static void BuildTalentScoutRoom()
		{
			TalentScoutCameraManager cm;
			GameObject ui = MenuCameras(out cm);
			Button(ui, "BackButton", cm.gameObject, "GoToMainMenu");

			GameObject go = new GameObject("TalentScoutManager");
			TalentScoutManager tsm = go.AddComponent<TalentScoutManager>();
			tsm.selector = Child(ui, "Schools/Selector");
			tsm.buttonContainer = Add<FinderBaseClass>(ui, "Schools");
			int i = 0;
			foreach (MDriver.Schools school in System.Enum.GetValues(typeof(MDriver.Schools))) {
				GameObject b = Button(tsm.buttonContainer.gameObject, school.ToString(), go, "ChooseSchool");
				b.transform.localPosition = new Vector3(-300f + 200f * i++, 250f, 0f);
				Child(b, "searching_icon");
			}

			tsm.dataMan = Add<TalentScoutDataManager>(go, "Candidate");
			tsm.dataMan.FloatingSkillsRoot = DriverPanel(ui, "CandidatePanel");
			tsm.dataMan.rotatingStats = tsm.dataMan.FloatingSkillsRoot.gameObject.AddComponent<RotatingStats>();
			tsm.dataMan.DriverMesh = DriverMesh(go);

			tsm.rightWrapper = Add<FinderBaseClass>(ui, "RightWrapper");
			GameObject right = tsm.rightWrapper.gameObject;
			Add<UILabel>(Button(right, "UpgradeContent/StartUpgradeButton", go, "OpenConfirmSearchModal"), "Label");
			Add<UILabel>(Button(right, "UpgradingContent/SkipButton", null, null), "LabelMoney");
			Add<UIRoundedLoader>(right, "UpgradingContent/AlreRoLoader").loadingSprite = Add<UISprite>(right, "UpgradingContent/AlreRoLoader/Sprite");
			Add<UILabel>(right, "UpgradingContent/Label");
			Button(right, "LockedContent/LockedButton", go, "ShowMiniModalDriverLocked");
		}

		// ---------------------------------------------------------------- training room

		/// <summary>
		/// Camera (with the simulator and track views) and the floating driver HUD with its panel;
		/// the simulator button (TrainingRoomManager) and the back button; three TVs, one per session
		/// type, with their session badges; the recovery skip button beside them.
		/// </summary>
		public static void BuildTrainingRoom()
		{
			TrainingCameraManager cm;
			GameObject ui = MenuCameras(out cm);
			cm.TrainingTrackTransform = new GameObject("SimulatorView").transform;
			cm.TrainingTrackTransform.position = new Vector3(8f, 2f, -4f);
			cm.TrainingTrackTargetTransform = new GameObject("TrainingTrackView").transform;
			cm.TrainingTrackTargetTransform.position = new Vector3(10f, 1.5f, 0f);

			GameObject hud = Child(ui, "FloatingHUD");
			TrainingRoomFloatingHUDAnimator animator = hud.AddComponent<TrainingRoomFloatingHUDAnimator>();
			animator.panel = hud.AddComponent<UIPanel>();
			TrainingRoomDataManager data = hud.AddComponent<TrainingRoomDataManager>();
			data.FloatingSkillsRoot = DriverPanel(hud, "Skills");
			data.DriverMesh = DriverMesh(hud);

			GameObject simulator = Button(ui, "SimulatorButton", null, null);
			simulator.AddComponent<TrainingRoomManager>();
			Button(ui, "BackButton", simulator, "goBack");

			GameObject skip = Button(ui, "SkipTrainingButton", null, null);
			animator.SkipTrainingButton = skip.AddComponent<skipDriverTrainingButton>();
			skip.AddComponent<TweenPosition>().enabled = false;
			skip.AddComponent<GUIButton>().type = GUIButton.Type.driver;

			MTrainingSession.SessionType[] types = {
				MTrainingSession.SessionType.curveAbility, MTrainingSession.SessionType.straightAbility, MTrainingSession.SessionType.overtackingAbility };
			for (int i = 0; i < types.Length; i++) {
				GameObject tv = Child(null, "TV" + i);
				tv.transform.position = new Vector3(9f + 1.5f * i, 1.5f, 2f);
				tv.AddComponent<BoxCollider>();
				tv.AddComponent<Renderer>();
				TrainingRoomTvScreen screen = tv.AddComponent<TrainingRoomTvScreen>();
				screen.trainingType = types[i];
				screen.trainingTypeId = i;
				screen.screenUIPanel = Add<FinderBaseClass>(tv, "Screen");
				Add<TweenPosition>(tv, "Screen/SessionNotification").enabled = false;
				Add<UILabel>(tv, "Screen/SessionNotification/Label");
				Add<UISprite>(tv, "Screen/SessionNotification/bg");
			}
		}

		// ---------------------------------------------------------------- simulator

		/// <summary>
		/// The simulator: its manager (an OvertakingSimulator, as the overtaking game casts it), the
		/// intro camera, the modal stack (for its hard-error alert), the GUI (intro, help pages, the
		/// three games' panels, results) and the three games' worlds (100 units apart), each with its
		/// manager on an active object and its cars and props hidden.
		/// </summary>
		public static void BuildTrainingTrack()
		{
			OvertakingSimulator sim = new GameObject("Simulator").AddComponent<OvertakingSimulator>();
			sim.audioSources = new AudioSource[] { sim.gameObject.AddComponent<AudioSource>() };
			sim.prepareDistance = 25f;
			GameObject intro = new GameObject("IntroCamera");
			intro.AddComponent<Camera>();
			intro.AddComponent<Animation>();
			BuildModalManager();

			sim.guiMan = BuildSimulatorGui(sim.gameObject);
			BuildCurves(sim.guiMan);
			BuildDragRace(sim.guiMan);
			sim.barrierCar = BuildOvertaking(sim.guiMan);
		}

		static SimulatorGUIManager BuildSimulatorGui(GameObject sim)
		{
			GameObject gui = Child(null, "SimulatorGUI");
			gui.layer = 11;
			Camera cam = Add<Camera>(gui, "Camera");
			cam.gameObject.layer = 11;
			cam.cullingMask = 1 << 11;
			SimulatorGUIManager g = gui.AddComponent<SimulatorGUIManager>();

			g.introPanel = Add<UIPanel>(gui, "Intro");
			Button(gui, "Intro/StartButton", sim, "StartCurrentMinigame");
			Button(gui, "Intro/HelpButton", sim, "OpenCurrentHelp");
			Button(gui, "Intro/ExitButton", sim, "Exit");

			g.explanationsPanel = Add<UIPanel>(gui, "Help");
			GameObject help = g.explanationsPanel.gameObject;
			SimulatorTutorialManager t = help.AddComponent<SimulatorTutorialManager>();
			t.maxSteps = 2;
			t.descriptionBase = "trainings.description.";
			Add<UILabel>(help, "TopBar/LeftAnchor/TitleResult");
			Add<UILabel>(help, "CenterLeftAnchor/Description");
			Add<UILabel>(help, "PagesLabel");
			Button(help, "ForwardButton", help, "goForward");
			Button(help, "BackButton", help, "goBack");
			Button(help, "CloseButton", help, "Close");
			foreach (string type in SessionTypes)
				for (int step = 1; step <= t.maxSteps; step++)
					Child(help, "CenterLeftAnchor/ill_" + type + "/" + step).SetActive(false);

			g.curveGamePanel = Add<UIPanel>(gui, "CurvesGame");
			g.dragRaceGamePanel = Add<UIPanel>(gui, "DragRaceGame");
			g.overtakeGamePanel = Add<UIPanel>(gui, "OvertakeGame");

			g.resultsPanel = Add<UIPanel>(gui, "Results");
			GameObject results = g.resultsPanel.gameObject;
			results.AddComponent<FinderBaseClass>();
			Add<UILabel>(results, "TopBar/LeftAnchor/LabelResult");
			Add<UILabel>(results, "TopBar/LeftAnchor/TitleResult");
			string[][] replay = { new[] { "Curves", "StartCurvesMinigame", "OpenCurvesHelp" },
				new[] { "Drag", "StartDragMinigame", "OpenDragHelp" }, new[] { "Overtaking", "StartOvertakingMinigame", "OpenOvertakingHelp" } };
			foreach (string[] r in replay) {
				GameObject b = Button(results, "ReplayBar/" + r[0] + "BtnMinigame", sim, r[1]);
				b.AddComponent<UIButton>();
				Add<UILabel>(b, "TriesLeft");
				Add<UISprite>(b, "RedBadge");
				Button(results, "HelpBar/" + r[0] + "Help", sim, r[2]);
			}
			Button(results, "ExitButton", sim, "Exit");
			return g;
		}

		/// <summary>A mini-game car: looks (VehicleV3), a body moved by velocity, a solid box, its engine sound.</summary>
		static GameObject Car(GameObject parent, string name, Vector3 position, float drag)
		{
			GameObject car = Child(parent, name);
			car.transform.localPosition = position;
			car.AddComponent<VehicleV3>();
			car.AddComponent<Rigidbody>().drag = drag;
			car.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.5f, 0.8f);
			car.AddComponent<AudioSource>();
			return car;
		}

		static Texture2D[] Feedback(int n)
		{
			Texture2D[] t = new Texture2D[n];
			for (int i = 0; i < n; i++) t[i] = new Texture2D(1, 1) { name = "feedback" + i };
			return t;
		}

		/// <summary>
		/// Curves: the car at the origin facing +z; the track (hidden until a run) holds the named
		/// path (200 points a unit apart, weaving 3 units either side) and the road's edges, 2.5
		/// units either side of it, as triggers tagged RoadColliderTag.
		/// </summary>
		static void BuildCurves(SimulatorGUIManager gui)
		{
			GameObject root = new GameObject("Curves");
			CurvesManager m = root.AddComponent<CurvesManager>();
			m.userCar = Car(root, "UserCar", Vector3.zero, 10f);
			CurvesVehicle v = m.userCar.AddComponent<CurvesVehicle>();
			v.SPEED_MULT = 0.4f;
			m.userCar.SetActive(false);
			m.gameCamera = Child(root, "GameCamera");
			m.gameCamera.AddComponent<Camera>();
			m.gameCamera.SetActive(false);
			m.aerialViewCamera = Child(root, "AerialCamera");
			m.aerialViewCamera.AddComponent<Camera>();
			m.aerialViewCamera.SetActive(false);

			m.curvesContainer = Child(root, "Track");
			m.curvesPath = m.curvesContainer.AddComponent<iTweenPath>();
			m.curvesPath.pathName = CurvesPathName;
			for (int i = 0; i < 200; i++)
				m.curvesPath.nodes.Add(new Vector3(3f * Mathf.Sin(i / 8f), 0f, i + 2f));
			for (int i = 0; i < 200; i += 4) {
				foreach (float side in new[] { -2.5f, 2.5f }) {
					GameObject wall = Child(m.curvesContainer, "Road/" + (side < 0 ? "L" : "R") + i);
					wall.tag = "RoadColliderTag";
					wall.transform.localPosition = m.curvesPath.nodes[i] + new Vector3(side, 0f, 0f);
					BoxCollider c = wall.AddComponent<BoxCollider>();
					c.isTrigger = true;
					c.size = new Vector3(0.3f, 2f, 4f);
				}
			}
			m.curvesContainer.SetActive(false);
			m.curveCheckpointPrefab = Resources.Load(CheckpointPrefab) as GameObject;
			m.feedback = Add<UITexture>(gui.curveGamePanel.gameObject, "Feedback");
			m.feedbackTextures = Feedback(4);
		}

		/// <summary>An arrow: a thin trigger across the road, its tinted model first child.</summary>
		public static GameObject BuildCurveCheckpoint()
		{
			GameObject go = new GameObject("CurveCheckpoint");
			BoxCollider c = go.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = new Vector3(3f, 1f, 0.2f);
			Add<Renderer>(go, "Arrow");
			return go;
		}

		/// <summary>
		/// Drag race: two lanes 3 units apart, the finish line trigger 150 units ahead; the lights,
		/// start and gear buttons and the rev bar in the game's panel. Only the user's car has a bar
		/// and a gear button.
		/// </summary>
		static void BuildDragRace(SimulatorGUIManager gui)
		{
			GameObject root = new GameObject("DragRace");
			root.transform.position = new Vector3(100f, 0f, 0f);
			DragRaceManager m = root.AddComponent<DragRaceManager>();
			GameObject panel = gui.dragRaceGamePanel.gameObject;
			m.panel = gui.dragRaceGamePanel;
			m.userCar = Car(root, "UserCar", new Vector3(-1.5f, 0f, 0f), 5f);
			m.opponentCar = Car(root, "CpuCar", new Vector3(1.5f, 0f, 0f), 5f);
			m.startButton = Button(panel, "StartButton", root, "StartUserCar").AddComponent<UIButton>();
			Add<UISprite>(m.startButton.gameObject, "OtherDecorations");
			m.gearButton = Button(panel, "GearButton", m.userCar, "ChangeGear").AddComponent<UIButton>();
			Add<UISprite>(m.gearButton.gameObject, "Background");
			m.progressBar = Add<UISprite>(panel, "RevBar");
			m.startingLight = Child(panel, "Lights");
			m.startingLights = new UISprite[3];
			for (int i = 0; i < 3; i++) m.startingLights[i] = Add<UISprite>(m.startingLight, "Light" + i);
			m.startingLight.SetActive(false);
			m.feedback = Add<UITexture>(panel, "Feedback");
			m.feedbackTextures = Feedback(5);

			DragRaceVehicle user = m.userCar.AddComponent<DragRaceVehicle>();
			user.bar = m.progressBar;
			user.gearButton = m.gearButton;
			m.opponentCar.AddComponent<DragRaceVehicle>().isCPU = true;
			m.userCar.SetActive(false);
			m.opponentCar.SetActive(false);

			m.finishLine = Child(root, "FinishLine");
			m.finishLine.transform.localPosition = new Vector3(0f, 0f, 150f);
			BoxCollider c = m.finishLine.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = new Vector3(10f, 2f, 0.5f);
			m.finishLine.SetActive(false);
			m.gameCamera = Child(root, "GameCamera");
			m.gameCamera.AddComponent<Camera>();
			m.gameCamera.SetActive(false);
		}

		/// <summary>
		/// Overtaking: the user's car at the origin, the CPU's 4 units ahead in the same lane, the
		/// barrier car in the left lane (moved prepareDistance ahead when a run starts), the finish
		/// line (tagged Finish) 80 units ahead; the countdown graphics, the crash set and the
		/// accelerate button (press and release) in the game's panel.
		/// </summary>
		static BarrierCar BuildOvertaking(SimulatorGUIManager gui)
		{
			GameObject root = new GameObject("Overtaking");
			root.transform.position = new Vector3(200f, 0f, 0f);
			OvertakingManager m = root.AddComponent<OvertakingManager>();
			m.userCar = Car(root, "UserCar", Vector3.zero, 1f);
			m.opponentCar = Car(root, "CpuCar", new Vector3(0f, 0f, 4f), 1f);
			m.userCar.AddComponent<OvertakeVehicle>();
			m.opponentCar.AddComponent<OvertakeVehicle>().isCPU = true;
			m.userCar.SetActive(false);
			m.opponentCar.SetActive(false);

			GameObject barrier = Child(root, "BarrierCar");
			barrier.transform.localPosition = new Vector3(-2f, 0f, 0f);
			barrier.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.5f, 1f);
			BarrierCar b = barrier.AddComponent<BarrierCar>();
			barrier.SetActive(false);

			m.finishLine = Child(root, "FinishLine");
			m.finishLine.tag = "Finish";
			m.finishLine.transform.localPosition = new Vector3(0f, 0f, 80f);
			BoxCollider c = m.finishLine.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = new Vector3(20f, 2f, 0.5f);
			m.finishLine.SetActive(false);

			m.raceGfx = Child(root, "RaceGfx").transform;
			m.starter = Child(root, "RaceGfx/Starter");
			m.countDown3 = Child(root, "RaceGfx/CountDown3");
			m.countDown2 = Child(root, "RaceGfx/CountDown2");
			m.countDown1 = Child(root, "RaceGfx/CountDown1");
			m.go = Child(root, "RaceGfx/Go");
			m.crashSet = Child(root, "CrashSet");
			Add<ParticleSystem>(m.crashSet, "Sparks");
			m.crashSet.SetActive(false);
			m.crashParticles = m.crashSet;
			m.gameCamera = Child(root, "GameCamera");
			m.gameCamera.AddComponent<Camera>();
			m.gameCamera.SetActive(false);

			GameObject accelerate = Button(gui.overtakeGamePanel.gameObject, "AccelerateButton", m.userCar, "OnAcceleration");
			accelerate.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
			UIButtonMessage release = accelerate.AddComponent<UIButtonMessage>();
			release.target = m.userCar;
			release.functionName = "OnAccelerationRelease";
			release.trigger = UIButtonMessage.Trigger.OnRelease;
			return b;
		}
	}
}
