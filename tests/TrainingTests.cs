using System.Linq;
using common.model;
using UnityEngine;
using Xunit;

/// <summary>
/// The talent scout room, the training room and the simulator with its three mini-games,
/// and the driver's rules, run from the splash with the server stand-in.
/// </summary>
public class TrainingTests : GameTest
{
	// ---------------------------------------------------------------- set-up

	/// <summary>The program's start: splash (new user on the server) until the main menu is loaded.</summary>
	static void Start()
	{
		Assert.NotNull(ServerStandIn);
		Application.LoadLevel("splash");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 30f), "main menu not reached");
		EngineLoop.RunFor(1f);
	}

	static void GoTo(MenuScenesManager.Scene scene)
	{
		MenuScenesManager.getInstance().changingSceneTo(scene);
		Assert.True(RunUntil(() => Application.loadedLevelName == scene.ToString(), 5f), scene + " not loaded");
	}

	/// <summary>The tutorials already seen, so the rooms open straight on their content.</summary>
	static void TutorialsSeen()
	{
		CurrentUserParameters.getInstance().setTutorialStatus(0, TutorialStatus.Completed);
		CurrentUserParameters.getInstance().setTutorialStatus(2, TutorialStatus.Completed);
	}

	static void Click(GameObject go)
	{
		Assert.True(go.activeInHierarchy, go.name + " is hidden");
		Collider c = go.GetComponent<Collider>();
		Assert.True(c == null || c.enabled, go.name + " is disabled");
		go.SendMessage("OnClick");
		EngineLoop.Frame();
	}

	static GameObject Ui(string path)
	{
		Transform t = GameObject.Find("UI Root").transform.FindChild("Camera/" + path);
		Assert.True(t != null, path + " missing");
		return t.gameObject;
	}

	static GameObject Modal(string id)
	{
		return ModalManager.getInstance().getModal(id);
	}

	static string MiniModalText()
	{
		GameObject m = Modal("miniModal");
		Assert.NotNull(m);
		return m.transform.FindChild("text").GetComponent<UILabel>().text;
	}

	static void ClickMiniModal(string button)
	{
		Click(Modal("miniModal").transform.FindChild("Buttons/" + button).gameObject);
	}

	static GameServer.User ServerUser()
	{
		return ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id);
	}

	static MDriver Driver { get { return MTalentScout.getInstance().getDriver(); } }

	// ---------------------------------------------------------------- talent scout

	// The room flies in from the main menu, shows Angie's tutorial the first time only,
	// and its back button flies out to the main menu.
	[Fact]
	public void ScoutRoomFliesInShowsTheTutorialOnceAndGoesBack()
	{
		Start();
		GoTo(MenuScenesManager.Scene.talentScoutRoom);
		TalentScoutCameraManager cm = (TalentScoutCameraManager)MenuCameraManager.getInstance();
		Assert.True(RunUntil(() => GameObject.Find("Angie tutorialClickOnTalentScout") != null, 5f));
		Assert.True(Vector3.Distance(cm.transform.position, cm.StartTargetTransform.position) < 0.01f);
		Assert.Equal(TutorialStatus.Completed, CurrentUserParameters.getInstance().getTutorialStatus(0));
		Assert.False(cm.bgSprite.gameObject.activeSelf);

		Click(Ui("BackButton"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 3f));
		GoTo(MenuScenesManager.Scene.talentScoutRoom);
		EngineLoop.RunFor(4f);
		Assert.Null(GameObject.Find("Angie tutorialClickOnTalentScout"));
	}

	// The candidate of the driver's school is shown against the driver with the hire
	// price; a school the office does not reach shows the lock, whose alert asks for the office's
	// next level.
	[Fact]
	public void BrowsingSchoolsShowsCandidatesAndTheLockedAlert()
	{
		Start();
		TutorialsSeen();
		GoTo(MenuScenesManager.Scene.talentScoutRoom);
		EngineLoop.Frame();
		MTalentScout scout = MTalentScout.getInstance();
		MDriver tiger = scout.LastCiroScouting[MDriver.Schools.Tiger];
		Assert.Equal(Driver.Level + 1, tiger.Level);
		Assert.Equal(tiger.Name + " " + tiger.Surname, Ui("CandidatePanel/DataContainer/_labelDriverName").GetComponent<UILabel>().text);
		Assert.Equal(Driver.getSkill(MDriver.Skills.curveAbility).ToString("F0"),
			Ui("CandidatePanel/SkillsContainer/_labelDriverBendsValue").GetComponent<UILabel>().text);
		Assert.True(Ui("RightWrapper/UpgradeContent").activeSelf);
		Assert.Equal(Utils.formatCurrency(CompDriverParameters.getDriverHiringPrice(tiger.Level), 0),
			Ui("RightWrapper/UpgradeContent/StartUpgradeButton/Label").GetComponent<UILabel>().text);

		GameObject dragon = Ui("Schools/Dragon");
		Click(dragon);
		Assert.Equal(dragon.transform.position, Ui("Schools/Selector").transform.position);
		MDriver candidate = scout.LastCiroScouting[MDriver.Schools.Dragon];
		Assert.Equal(candidate.Name + " " + candidate.Surname, Ui("CandidatePanel/DataContainer/_labelDriverName").GetComponent<UILabel>().text);
		Assert.True(Ui("RightWrapper/LockedContent").activeSelf);
		Assert.False(Ui("RightWrapper/UpgradeContent").activeSelf);

		Click(Ui("RightWrapper/LockedContent/LockedButton"));
		Assert.Contains("2", MiniModalText());
		ClickMiniModal("SimpleButton");
		Assert.Null(Modal("miniModal"));
	}

	// Hiring pays the price and starts the timed search (the school shows its
	// searching icon, the loader counts down, other schools say to wait); skipping it pays credits
	// and the candidate becomes the driver.
	[Fact]
	public void HiringADriverIsPaidTimedAndSkippedToTheNewDriver()
	{
		Start();
		TutorialsSeen();
		GoTo(MenuScenesManager.Scene.talentScoutRoom);
		EngineLoop.Frame();
		MTalentScout scout = MTalentScout.getInstance();
		MDriver candidate = scout.LastCiroScouting[MDriver.Schools.Tiger];
		int price = CompDriverParameters.getDriverHiringPrice(candidate.Level);
		int money = MUser.getInstance().Money;

		Click(Ui("RightWrapper/UpgradeContent/StartUpgradeButton"));
		if (Modal("miniModal") != null) ClickMiniModal("SimpleButton");  // the driver's training would be lost
		GameObject confirm = Modal("confirmHiring");
		Assert.NotNull(confirm);
		Assert.Equal(candidate.Name + " " + candidate.Surname, confirm.transform.FindChild("DriverSkillAfter/nameLabel").GetComponent<UILabel>().text);
		Click(confirm.transform.FindChild("Button").gameObject);
		Assert.True(RunUntil(() => scout.isWorking(), 5f));

		Assert.Equal(money - price, MUser.getInstance().Money);
		Assert.Equal(money - price, ServerUser().Money);
		Assert.InRange(scout.getTimeToCompleteWorking(), (int)CompDriverParameters.getDriverHiringTime(candidate.Level) - 2, (int)CompDriverParameters.getDriverHiringTime(candidate.Level));
		Assert.True(Ui("Schools/Tiger/searching_icon").activeSelf);
		Assert.True(Ui("RightWrapper/UpgradingContent").activeSelf);
		Assert.True(RunUntil(() => Ui("RightWrapper/UpgradingContent/Label").GetComponent<UILabel>().text.Length > 0, 3f));

		Click(Ui("Schools/Dragon"));
		Click(Ui("RightWrapper/LockedContent/LockedButton"));
		Assert.Equal(Translate.l("alert.waitingHiring"), MiniModalText());
		ClickMiniModal("SimpleButton");
		Click(Ui("Schools/Tiger"));

		int skip = CompDriverParameters.getDriverHiringSkipPrice();
		int credits = MUser.getInstance().Credits;
		Assert.Equal(Utils.formatCurrency(skip, 0), Ui("RightWrapper/UpgradingContent/SkipButton/LabelMoney").GetComponent<UILabel>().text);
		Click(Ui("RightWrapper/UpgradingContent/SkipButton"));
		Assert.True(RunUntil(() => !scout.isWorking(), 5f));
		Assert.Equal(credits - skip, ServerUser().Credits);
		Assert.Equal(credits - skip, MUser.getInstance().Credits);
		Assert.Equal(candidate.Name, Driver.Name);
		Assert.Equal(candidate.Level, Driver.Level);
		Assert.Equal(candidate.Level, ServerUser().Driver.Level);
		Assert.True(Ui("RightWrapper/UpgradeContent").activeSelf);
		Assert.False(Ui("Schools/Tiger/searching_icon").activeSelf);
	}

	// Short of money the hire button opens the store: nothing is paid, no search starts.
	[Fact]
	public void HiringShortOfMoneyOpensTheStore()
	{
		Start();
		TutorialsSeen();
		GoTo(MenuScenesManager.Scene.talentScoutRoom);
		EngineLoop.Frame();
		MUser.getInstance().Money = 100;
		int money = ServerUser().Money;
		Click(Ui("RightWrapper/UpgradeContent/StartUpgradeButton"));
		Assert.NotNull(Modal("buyModal"));
		Assert.Null(Modal("confirmHiring"));
		EngineLoop.RunFor(1f);
		Assert.False(MTalentScout.getInstance().isWorking());
		Assert.Equal(money, ServerUser().Money);
	}

	// ---------------------------------------------------------------- training room

	// The room shows the driver's panel and the first-visit tutorial; the floating HUD
	// enters from the same side each time the view comes back to the driver.
	[Fact]
	public void TrainingRoomShowsTheDriverPanel()
	{
		Start();
		GoTo(MenuScenesManager.Scene.trainingRoom);
		Assert.True(RunUntil(() => GameObject.Find("Angie tutorialClickOnTraining") != null, 5f));
		GameObject skills = Ui("FloatingHUD/Skills");
		Assert.Equal(Driver.Name + " " + Driver.Surname, skills.transform.FindChild("DataContainer/_labelDriverName").GetComponent<UILabel>().text);
		Assert.Equal(Driver.getNextLevelTrainingPercentage(), skills.transform.FindChild("DataContainer/LevelProgBar").GetComponent<UISlider>().value, 2);
		Assert.Equal(Driver.getSkill(MDriver.Skills.straightAbility).ToString("F0"),
			skills.transform.FindChild("SkillsContainer/_labelDriverStraightsValue").GetComponent<UILabel>().text);

		Transform hud = Ui("FloatingHUD").transform;
		hud.rotation = Quaternion.identity;
		TrainingRoomFloatingHUDAnimator.getInstance().StartAnimation(true);
		Vector3 first = hud.forward;
		Click(Ui("SimulatorButton"));
		EngineLoop.RunFor(4f);
		TrainingRoomManager.getInstance().goToDriver();
		Assert.True(Vector3.Distance(first, hud.forward) < 0.01f, "HUD enters from " + hud.forward + ", first from " + first);
	}

	// The simulator view opens only for a driver below the top level, allowed by the
	// gym, rested and not being replaced; a tired driver's alert offers the credits skip, which
	// pays on the server and fills the energy.
	[Fact]
	public void OpeningTheSimulatorChecksTheDriverAndSkipsRecoveryWithCredits()
	{
		Start();
		TutorialsSeen();
		GoTo(MenuScenesManager.Scene.trainingRoom);
		EngineLoop.Frame();
		GameObject button = Ui("SimulatorButton");

		Driver.Level = Driver.MaxLevel;
		Click(button);
		Assert.Equal(Translate.l("alert.trainingDriver.maxLevelReached"), MiniModalText());
		ClickMiniModal("SimpleButton");
		Driver.Level = 3;
		Click(button);
		Assert.Contains("2", MiniModalText());
		ClickMiniModal("SimpleButton");
		Driver.Level = 1;
		Assert.False(TrainingRoomManager.getInstance().IsSimulatorSelected());

		// 16 keeps the price off a rounding midpoint (at 15 it is 25.5 credits' worth of time).
		ServerUser().Driver.SetCondition(16, GameServer.Clock.Now());
		Driver.Condition = 16;
		int price = Driver.getCreditsToTotalEnergy();
		int credits = MUser.getInstance().Credits;
		Click(button);
		Assert.Equal(Utils.formatCurrency(price, 0), Modal("miniModal").transform.FindChild("Buttons/CurrencyButton/price").GetComponent<UILabel>().text);
		ClickMiniModal("CurrencyButton");
		Assert.True(RunUntil(() => Driver.isMaxEnergy(), 5f));
		Assert.Equal(credits - price, MUser.getInstance().Credits);
		Assert.Equal(credits - price, ServerUser().Credits);
		Assert.Equal(100, ServerUser().Driver.Condition(GameServer.Clock.Now()), 1);

		Click(button);
		Assert.True(TrainingRoomManager.getInstance().IsSimulatorSelected());
	}

	// In the simulator view each TV shows its sessions left; a TV picks its session and
	// flies into the simulator.
	[Fact]
	public void ATvPicksItsSessionAndOpensTheSimulator()
	{
		Start();
		TutorialsSeen();
		GoTo(MenuScenesManager.Scene.trainingRoom);
		EngineLoop.Frame();
		Click(Ui("SimulatorButton"));
		EngineLoop.RunFor(1.5f);
		GameObject tv = GameObject.Find("TV1");
		int left = Driver.TrainingSessions[MTrainingSession.SessionType.straightAbility].ToDo();
		Assert.Equal("" + left, tv.transform.FindChild("Screen/SessionNotification/Label").GetComponent<UILabel>().text);
		Assert.True(tv.transform.FindChild("Screen/SessionNotification/Label").gameObject.activeSelf);

		Click(tv);
		Assert.Equal(MTrainingSession.SessionType.straightAbility, Driver.CurrentSelectedMiniGame);
		Assert.True(RunUntil(() => Application.loadedLevelName == "trainingTrack", 4f));
		Assert.Equal(MenuScenesManager.Scene.trainingTrack, MenuScenesManager.getInstance().getCurrentScene());
	}

	// ---------------------------------------------------------------- simulator

	SimulatorManager EnterSimulator(MTrainingSession.SessionType type)
	{
		Start();
		Driver.CurrentSelectedMiniGame = type;
		GoTo(MenuScenesManager.Scene.trainingTrack);
		EngineLoop.Frame();
		return UnityEngine.Object.FindObjectOfType<SimulatorManager>();
	}

	static GameObject Gui(string path)
	{
		return GameObject.Find("SimulatorGUI").transform.FindChild(path).gameObject;
	}

	static string Label(string path)
	{
		return Gui(path).GetComponent<UILabel>().text;
	}

	/// <summary>From the intro's start button to the running game (after the server's start reply).</summary>
	static void StartFromIntro()
	{
		Click(Gui("Intro/StartButton"));
	}

	// The first time, the help pages open on page 1 of 2 with the session's title; forward
	// and back page through, and closing gives way to the intro, whose help button opens them again.
	[Fact]
	public void HelpPagesPageThroughAndCloseToTheIntro()
	{
		EnterSimulator(MTrainingSession.SessionType.curveAbility);
		Assert.True(Gui("Help").activeSelf);
		Assert.Equal("1/2", Label("Help/PagesLabel"));
		Assert.Equal(Translate.l("trainings.label.curveability"), Label("Help/TopBar/LeftAnchor/TitleResult"));
		Assert.Equal(Translate.l("trainings.description.curveability.1"), Label("Help/CenterLeftAnchor/Description"));
		Assert.False(Gui("Help/BackButton").activeSelf);
		Assert.True(Gui("Help/CenterLeftAnchor/ill_curveability/1").activeSelf);

		Click(Gui("Help/ForwardButton"));
		Assert.Equal("2/2", Label("Help/PagesLabel"));
		Assert.False(Gui("Help/ForwardButton").activeSelf);
		Assert.False(Gui("Help/CenterLeftAnchor/ill_curveability/1").activeSelf);
		Click(Gui("Help/BackButton"));
		Assert.Equal("1/2", Label("Help/PagesLabel"));
		Click(Gui("Help/CloseButton"));
		Assert.False(Gui("Help").activeSelf);
		Assert.True(Gui("Intro").activeSelf);

		Click(Gui("Intro/HelpButton"));
		Assert.True(Gui("Help").activeSelf);
		Assert.False(Gui("Intro").activeSelf);
		Assert.Equal("1/2", Label("Help/PagesLabel"));
		Click(Gui("Help/ForwardButton"));
		Assert.True(Gui("Help/CenterLeftAnchor/ill_curveability/2").activeSelf);
		Click(Gui("Help/CloseButton"));
		Assert.False(Gui("Help/CenterLeftAnchor/ill_curveability/2").activeSelf);
		Assert.True(Gui("Intro").activeSelf);
	}

	// A start the server refuses (its driver too tired) ends in the hard-error alert,
	// whose button goes back to the main menu; the game does not start.
	[Fact]
	public void SessionRefusedByTheServerGoesBackToTheMainMenu()
	{
		DragRaceManager m = EnterDragRace();
		ServerUser().Driver.SetCondition(15, GameServer.Clock.Now());
		StartFromIntro();
		Assert.True(RunUntil(() => Modal("miniModal") != null, 5f));
		Assert.Equal(Translate.l("genericAlert.message.hardError"), MiniModalText());
		Assert.False(m.startButton.isEnabled);
		ClickMiniModal("SimpleButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 3f));
	}

	// ---- curves

	/// <summary>The player's tilt: at most 0.2 (more bleeds speed), toward the nearest arrow ahead.</summary>
	static void SteerToNextArrow(CurvesManager m)
	{
		Transform car = m.userCar.transform;
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform a in m.curvesContainer.transform) {
			int n;
			if (!int.TryParse(a.name, out n)) continue;
			Vector3 d = a.position - car.position;
			if (Vector3.Dot(d, car.forward) < 0.2f || d.magnitude >= bestDist) continue;
			best = a;
			bestDist = d.magnitude;
		}
		float tilt = 0f;
		if (best != null) {
			Vector3 d = (best.position - car.position).normalized;
			float side = Vector3.Dot(d, car.right);
			tilt = Mathf.Clamp(side * 2f, -0.2f, 0.2f);
		}
		Input.SetAcceleration(new Vector3(tilt, 0f, 0f));
	}

	// A curves session from the intro: steering through every arrow passes it; the
	// server counts the session and the results show the sessions left; exit goes back to the
	// training room.
	[Fact]
	public void CurvesSessionPlayedThroughTheArrowsIsPassed()
	{
		SimulatorManager sim = EnterSimulator(MTrainingSession.SessionType.curveAbility);
		Click(Gui("Help/CloseButton"));
		CurvesManager m = UnityEngine.Object.FindObjectOfType<CurvesManager>();
		int before = ServerUser().Driver.Sessions["curveAbility"][1];
		int score = ServerUser().Score;
		double energy = ServerUser().Driver.Condition(GameServer.Clock.Now());
		StartFromIntro();
		Assert.True(RunUntil(() => m.curvesContainer.transform.FindChild("9") != null, 5f));
		Assert.Equal(energy - 10, ServerUser().Driver.Condition(GameServer.Clock.Now()), 0);
		Assert.True(RunUntil(() => { SteerToNextArrow(m); return Gui("Results").activeSelf; }, 40f), "no result");
		Assert.True(RunUntil(() => ServerUser().Driver.Sessions["curveAbility"][1] == before + 1, 5f));
		Assert.Equal(Translate.l("trainings.label.sessioncompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
		Assert.True(RunUntil(() => Label("Results/ReplayBar/CurvesBtnMinigame/TriesLeft") == "" + Driver.TrainingSessions[MTrainingSession.SessionType.curveAbility].ToDo(), 3f));
		Assert.Equal(score + 40, ServerUser().Score);
		Assert.Equal(ServerUser().Score, MUser.getInstance().Score);

		Click(Gui("Results/ExitButton"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "trainingRoom", 3f));
	}

	// A hard left tilt leaves tyre marks and the road: the run is lost, nothing is sent.
	[Fact]
	public void CurvesLeavingTheRoadLoses()
	{
		EnterSimulator(MTrainingSession.SessionType.curveAbility);
		Click(Gui("Help/CloseButton"));
		CurvesManager m = UnityEngine.Object.FindObjectOfType<CurvesManager>();
		int before = ServerUser().Driver.Sessions["curveAbility"][1];
		StartFromIntro();
		Assert.True(RunUntil(() => m.curvesContainer.transform.FindChild("9") != null, 5f));
		Input.SetAcceleration(Vector3.zero);
		EngineLoop.RunFor(1f);
		Input.SetAcceleration(new Vector3(-0.5f, 0f, 0f));
		EngineLoop.Frame();
		Assert.True(m.userCar.GetComponent<VehicleV3>().tyreMarksOn);
		Input.SetAcceleration(new Vector3(-0.2f, 0f, 0f));
		Assert.True(RunUntil(() => Gui("Results").activeSelf, 30f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessionnotcompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
		EngineLoop.RunFor(1f);
		Assert.Equal(before, ServerUser().Driver.Sessions["curveAbility"][1]);
	}

	// ---- drag race

	/// <summary>The drag race's simulator, its help pages closed (the intro shows).</summary>
	DragRaceManager EnterDragRace()
	{
		EnterSimulator(MTrainingSession.SessionType.straightAbility);
		Click(Gui("Help/CloseButton"));
		return UnityEngine.Object.FindObjectOfType<DragRaceManager>();
	}

	static bool LightsGreen(DragRaceManager m)
	{
		return m.startingLights.All(l => l.color == Color.green);
	}

	// Start on the green and shift at the top of each band: the user's car beats the CPU,
	// which shifts once per gear.
	[Fact]
	public void DragRaceStartedOnGreenAndShiftedAtTheTopIsWon()
	{
		DragRaceManager m = EnterDragRace();
		int before = ServerUser().Driver.Sessions["straightAbility"][1];
		StartFromIntro();
		Assert.True(RunUntil(() => LightsGreen(m), 10f));
		Click(m.startButton.gameObject);
		Assert.True(RunUntil(() => ShiftAtTheTop(m) && Gui("Results").activeSelf, 60f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessioncompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
		Assert.True(RunUntil(() => ServerUser().Driver.Sessions["straightAbility"][1] == before + 1, 5f));
		Assert.InRange(m.opponentCar.GetComponent<VehicleV3>().sparkShots, 1, 7);
	}

	/// <summary>The player's gear shift at the top of the band (true, to chain a wait's condition).</summary>
	static bool ShiftAtTheTop(DragRaceManager m)
	{
		if (m.gearButton.isEnabled && m.progressBar.fillAmount >= 0.76f) m.gearButton.SendMessage("OnClick");
		return true;
	}

	// A pass that the server refuses to count (it no longer holds the started session) ends
	// in the hard-error alert, whose button goes back to the main menu.
	[Fact]
	public void APassTheServerRefusesEndsInTheHardErrorAlert()
	{
		DragRaceManager m = EnterDragRace();
		StartFromIntro();
		Assert.True(RunUntil(() => LightsGreen(m), 10f));
		ServerUser().Training = false;
		Click(m.startButton.gameObject);
		Assert.True(RunUntil(() => ShiftAtTheTop(m) && Modal("miniModal") != null, 60f), "no alert");
		Assert.Equal(Translate.l("genericAlert.message.hardError"), MiniModalText());
		ClickMiniModal("SimpleButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 3f));
	}

	// Pressing start before the green is a jump start; shifting low in the band stalls:
	// both lose (and stop the CPU).
	[Fact]
	public void DragRaceJumpStartOrStallLoses()
	{
		DragRaceManager m = EnterDragRace();
		StartFromIntro();
		Assert.True(RunUntil(() => m.startButton.isEnabled, 5f));
		Click(m.startButton.gameObject);
		Assert.False(m.gearButton.isEnabled);
		Assert.True(RunUntil(() => Gui("Results").activeSelf, 10f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessionnotcompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));

		Click(Gui("Results/ReplayBar/DragBtnMinigame"));
		Assert.True(RunUntil(() => LightsGreen(m), 10f));
		Click(m.startButton.gameObject);
		EngineLoop.RunFor(0.1f);
		Click(m.gearButton.gameObject);
		Assert.True(RunUntil(() => Gui("Results").activeSelf, 10f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessionnotcompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
	}

	// ---- overtaking

	static void Press(GameObject go, bool down)
	{
		go.SendMessage("OnPress", down);
	}

	// Lure the blocking CPU into the barrier car's lane, swerve out at the last moment so
	// that it crashes, then pass it with the accelerator held: the finish line is reached and the
	// session passed.
	[Fact]
	public void OvertakingPastTheCpuToTheFinishIsWon()
	{
		EnterSimulator(MTrainingSession.SessionType.overtackingAbility);
		Click(Gui("Help/CloseButton"));
		OvertakingManager m = UnityEngine.Object.FindObjectOfType<OvertakingManager>();
		int before = ServerUser().Driver.Sessions["overtackingAbility"][1];
		StartFromIntro();
		Transform user = m.userCar.transform, cpu = m.opponentCar.transform;
		Assert.True(RunUntil(() => m.userCar.GetComponent<OvertakeVehicle>().isRunning, 5f));
		Assert.True(m.finishLine.activeSelf);
		Transform barrier = UnityEngine.Object.FindObjectOfType<BarrierCar>().transform;
		OvertakeVehicle cpuCar = m.opponentCar.GetComponent<OvertakeVehicle>();
		bool swerved = false, pressed = false;
		Assert.True(RunUntil(() => {
			if (!swerved && cpu.localPosition.z > barrier.localPosition.z - 2.5f) swerved = true;
			if (!cpuCar.isRunning && !pressed) {
				Press(Gui("OvertakeGame/AccelerateButton"), true);
				pressed = true;
			}
			float targetX = swerved ? 1f : barrier.localPosition.x;
			Input.SetAcceleration(new Vector3(Mathf.Clamp((targetX - user.localPosition.x) * 2f, -1f, 1f), 0f, 0f));
			return Gui("Results").activeSelf;
		}, 40f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessioncompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
		Assert.True(RunUntil(() => ServerUser().Driver.Sessions["overtackingAbility"][1] == before + 1, 5f));
	}

	// Driving into the CPU's back is a crash: the run is lost, with the crash shown.
	[Fact]
	public void OvertakingCrashIntoTheCpuLoses()
	{
		EnterSimulator(MTrainingSession.SessionType.overtackingAbility);
		Click(Gui("Help/CloseButton"));
		OvertakingManager m = UnityEngine.Object.FindObjectOfType<OvertakingManager>();
		StartFromIntro();
		Assert.True(RunUntil(() => m.userCar.GetComponent<OvertakeVehicle>().isRunning, 5f));
		Input.SetAcceleration(Vector3.zero);
		Press(Gui("OvertakeGame/AccelerateButton"), true);
		Assert.True(RunUntil(() => !m.userCar.GetComponent<OvertakeVehicle>().isRunning, 20f));
		Assert.True(m.crashSet.activeSelf);
		Assert.False(m.opponentCar.GetComponent<OvertakeVehicle>().isRunning);
		Assert.True(RunUntil(() => Gui("Results").activeSelf, 10f), "no result");
		Assert.Equal(Translate.l("trainings.label.sessionnotcompleted"), Label("Results/TopBar/LeftAnchor/TitleResult"));
		Assert.False(m.crashSet.activeSelf);
	}

	// ---------------------------------------------------------------- the driver's rules

	// Skills follow the school's caps (a school's own skill reaches 100 at level 20);
	// energy regenerates 100 points in MAX_TIME_REGEN seconds; the recovery price follows the time
	// to full energy; sessions left and the level's training share.
	[Fact]
	public void DriverSkillsEnergyAndSessions()
	{
		MDriver d = new MDriver();
		d.School = MDriver.Schools.Dragon;
		d.Level = 20;
		d.initSkill();
		Assert.Equal(100f, d.getSkill(MDriver.Skills.curveAbility), 3);
		Assert.Equal(80f, d.getSkill(MDriver.Skills.straightAbility), 3);
		Assert.True(d.getSkill(MDriver.Skills.curveAbility, 10) < d.getSkill(MDriver.Skills.curveAbility));
		MDriver copy = d.Clone();
		copy.Level = 10;
		copy.initSkill();
		Assert.Equal(100f, d.getSkill(MDriver.Skills.curveAbility), 3);

		d.Condition = 40;
		d.LastTimeEnergyCheck -= 3000;
		Assert.Equal(65f, d.Condition, 1);
		Assert.False(d.isPoorCondition());
		d.Condition = 20;
		Assert.True(d.isPoorCondition());
		Assert.Equal(Mathf.RoundToInt(80 * MDriver.MAX_TIME_REGEN / 100 / MDriver.BOOST_TIME_ADAPTER) + 1, d.getCreditsToTotalEnergy());

		d.addTrainingSession(new MTrainingSession(MTrainingSession.SessionType.curveAbility, 4, 1));
		d.addTrainingSession(new MTrainingSession(MTrainingSession.SessionType.straightAbility, 4, 3));
		d.addTrainingSession(new MTrainingSession(MTrainingSession.SessionType.overtackingAbility, 4, 4));
		Assert.Equal(4, d.countTrainingSessionsLeft());
		Assert.Equal(8f / 12f, d.getNextLevelTrainingPercentage(), 3);
	}

	// Copying a driver keeps its energy (regenerated once, not twice) and its sessions;
	// a copy from another driver (new id) does not animate a level-up, the same driver's new level does.
	[Fact]
	public void DriverCopyKeepsEnergyAndAnimatesOnlyItsOwnLevelUp()
	{
		MDriver from = new MDriver();
		from.Id = 7;
		from.Condition = 40;
		from.LastTimeEnergyCheck -= 3000;
		from.addTrainingSession(new MTrainingSession(MTrainingSession.SessionType.curveAbility, 5, 2));

		MDriver to = new MDriver();
		to.copyFrom(from);
		Assert.Equal(65f, to.Condition, 1);
		Assert.Equal(2, to.TrainingSessions[MTrainingSession.SessionType.curveAbility].Completed);
		Assert.False(to.AnimateDriverUp);

		MDriver up = from.Clone();
		up.Level = 2;
		from.copyFrom(up);
		Assert.True(from.AnimateDriverUp);
		Assert.Equal(2, from.Level);
	}
}
