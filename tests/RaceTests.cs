using System;
using System.Collections.Generic;
using System.Linq;
using common.model;
using LitJson;
using UnityEngine;
using viewer.model;
using Xunit;

/// <summary>
/// The race, its results and the race data: a user signed in through the
/// splash takes the race the race room starts (the room's start delay shortened), confirms it and
/// runs it with the game server stand-in; laps are made short through the track's timing. Then the
/// rules the race rests on.
/// </summary>
public class RaceTests : GameTest, IDisposable
{
	readonly List<string> problems = new List<string>();
	readonly int startDelay = GameServer.RaceRoom.StartDelay;

	public RaceTests()
	{
		GameServer.RaceRoom.StartDelay = 1;
		Debug.Logged += OnLogged;
	}

	void IDisposable.Dispose()
	{
		GameServer.RaceRoom.StartDelay = startDelay;
		Debug.Logged -= OnLogged;
		base.Dispose();
	}

	void OnLogged(string line)
	{
		if (line.StartsWith("Exception: ") || line.StartsWith("Error: ")) lock (problems) problems.Add(line);
	}

	void AssertNoProblems()
	{
		lock (problems) Assert.True(problems.Count == 0, string.Join("\n", problems));
	}

	// ---------------------------------------------------------------- set-up

	/// <summary>A new user signed in through the splash, as the game starts; ends in the main menu.</summary>
	static void SignIn()
	{
		Application.LoadLevel("splash");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 20f), "main menu not reached");
	}

	/// <summary>
	/// The race the race room hands over: subscribed through the game's socket to a track (as
	/// LevelSelectionManager does), taken when CHANGE_STATUS_RACE starts it, shortened (laps, lap
	/// time), confirmed to the server as RegulationManager does, then its track scene loaded.
	/// </summary>
	static MRace EnterRace(int laps = 2, float lapSeconds = 6f)
	{
		return Enter(RaceFromTheRoom(1), laps, lapSeconds, 0);
	}

	/// <summary>A duel, made by the game as the duel selection does (no race room), on track 1.</summary>
	static MRace EnterDuel(string opponent, int laps = 1)
	{
		MRace race = new MRace();
		race.setId("duel-" + MUser.getInstance().Id + "-" + (long)Utils.TimestampNow());
		race.TypeInt = (int)MRace.RaceType.duel;
		race.setTrack(Tracks.getTrackById(1));
		MUser.getInstance().OpponentName = opponent;
		return Enter(race, laps, 6f, RaceType.TYPE_AGONISTIC);
	}

	static MRace RaceFromTheRoom(int track)
	{
		MRace race = null;
		bool started = false;
		socket s = socket.getInstance();
		s.setCallback("SUBSCRIBED", json => {
			ServerPacket<MRaceAndUsers> packet = JsonMapper.ToObject<ServerPacket<MRaceAndUsers>>(json);
			race = packet.Data.race;
		});
		s.setCallback("CHANGE_STATUS_RACE", json => { started = race != null && JsonMapper.ToObject<JsonData>(json)["race"].ToString() == race.getId(); });
		bool open = false;
		s.openSocket(ok => open = ok);
		Assert.True(RunUntil(() => open), "race room not reached");
		s.writeSocket("SUBSCRIBE {\"user\":" + MUser.getInstance().Id + ",\"city\":\"" + track + "\",\"cList\":"
			+ ChiefMechanic.getInstance().CurrentCar.getClistJson() + "}");
		Assert.True(RunUntil(() => started, 15f), "race not started by the race room");
		s.closingSocket();
		s.clearCallbacks();
		MTrack local = Tracks.getTrackById(race.getTrack().getId());
		race.getTrack().setImage(local.getImage());
		race.getTrack().setTrackScene(local.getTrackScene());
		return race;
	}

	/// <summary>
	/// The race shortened, confirmed as RegulationManager does and its track loaded (loadFirst: the
	/// track first, which then has no race on the server and must wait for it).
	/// </summary>
	static MRace Enter(MRace race, int laps, float lapSeconds, int type, bool loadFirst = false)
	{
		race.getTrack().setFakeTiming(lapSeconds);
		race.setTotalLaps(laps);
		MUser.getInstance().CurrentSelectedRace = race;
		MUser.getInstance().CurrentRaceId = race.getId();
		MUser.getInstance().CurrentRaceType = type;
		if (loadFirst) {
			LoadTrack(race);
			RunUntil(() => false, 2f);
			Assert.Null(Race.getVehicles());
			Assert.True(Race.raceQualificationSceneWrapper.activeSelf);
		}
		bool confirmed = false;
		string reply = null;
		ServerRequest.getInstance().sendConfSubscribeUser((d, r, j) => { confirmed = r.isResultOp(); reply = j; });
		Assert.True(RunUntil(() => confirmed), "race not confirmed: " + reply);
		if (!loadFirst) LoadTrack(race);
		return race;
	}

	static void LoadTrack(MRace race)
	{
		MenuScenesManager.getInstance().changingSceneTo(race.getTrack().getTrackScene());
		Assert.True(RunUntil(() => AlreRoRaceManager.getInstance() != null), "race scene not loaded");
	}

	static AlreRoRaceManager Race { get { return AlreRoRaceManager.getInstance(); } }

	static NGUIManager Hud { get { return NGUIManager.getInstance(); } }

	static AlreRoVehicle UserCar { get { return Race.getVehicleById(-1).GetComponent<AlreRoVehicle>(); } }

	static AlreRoVehicle[] Cars { get { return Race.getVehicles().Select(v => v.GetComponent<AlreRoVehicle>()).ToArray(); } }

	static GameServer.Race ServerRace()
	{
		return ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id).Race;
	}

	static void Click(GameObject go)
	{
		Assert.True(go.activeInHierarchy, go.name + " is hidden");
		go.SendMessage("OnClick");
		EngineLoop.Frame();
	}

	static void WaitForStart()
	{
		Assert.True(RunUntil(() => Race.getRaceStatus() == 1, 30f), "race not started");
	}

	static void WaitForFinish()
	{
		Assert.True(RunUntil(() => UserCar.hasFinished, 60f), "race not finished; lap " + UserCar.currentLapNum);
	}

	// ---------------------------------------------------------------- the race

	[Fact]
	public void RaceRunsFromQualifyingToTheResults()
	{
		SignIn();
		MDriver driver = MTalentScout.getInstance().getDriver();
		float energy = driver.getEnergy();
		MRace race = EnterRace(2, 10f);
		GameServer.Race server = ServerRace();

		// Set-up and qualifying: the closed path, the cars on the grid behind the line in the
		// server's qualifying order, the times listed; the crowd is heard.
		Assert.True(RunUntil(() => Race.getVehicles() != null), "no qualifying");
		Assert.InRange(Race.pathWay.TotalPathLength, 100f, 105f);
		Assert.Equal(energy, Race.tmpPilotaEnergia);
		Assert.Equal(server.Entrants.OrderBy(e => e.GridPosition).Select(e => e.UserId), Cars.Select(c => c.userId));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Cars.Select(c => c.startPosition));
		float[] grid = Cars.Select(c => c.getTotalPathDistance()).ToArray();
		Assert.True(grid[0] < 0 && grid.SequenceEqual(grid.OrderByDescending(d => d)), string.Join(" ", grid));
		Assert.True(Race.raceQualificationSceneWrapper.activeSelf);
		Transform rows = Hud.qualificationsHUDWrapper.transform;
		for (int i = 0; i < 5; i++) {
			UILabel row = rows.FindChild("qualRow" + i).GetComponent<UILabel>();
			Assert.StartsWith((i + 1) + ". " + Cars[i].carName + "  ", row.text);
			Assert.Equal(Cars[i].isCurrentUserCar() ? Color.yellow : Color.white, row.color);
		}
		EngineLoop.RunFor(0.5f);
		Assert.All(AlreRoAudioManager.getInstance().GetComponentsInChildren<AudioSource>(), a => Assert.True(a.isPlaying));

		// The start: the race view and HUD, the chase camera on the user's car, the title, the
		// start's timing game; then the engines.
		Assert.True(RunUntil(() => Race.raceSceneWrapper.activeSelf, 30f), "race view not shown");
		Assert.False(Race.raceQualificationSceneWrapper.activeSelf);
		Assert.Equal("1/2", Hud.lapLabel.text);
		Assert.Equal(UserCar.startPosition + "/5", Hud.positionLabel.text);
		CameraMover cam = Race.raceSceneWrapper.GetComponentInChildren<CameraMover>();
		Assert.Same(UserCar.transform, cam.target);
		Assert.Equal("GP of Rome", Hud.titleLabel.text);
		Assert.True(PerpetualMiniGameCheckPoint.getCheckPoint("start").enabled && Hud.PMGPanel.transform.childCount == 1);
		Assert.Equal(0f, Cars[0].GetComponent<SteeringBehaviours>().maxWalkSpeed);
		WaitForStart();
		EngineLoop.RunFor(0.5f);
		Assert.All(Cars, c => Assert.True(c.audio.isPlaying));
		Assert.True(AlreRoAudioManager.getInstance().cameraSource.isPlaying);
		AudioSource other = Cars.First(c => !c.isCurrentUserCar()).audio;
		Assert.Equal(0.3f * other.volume, UserCar.audio.volume, 3);
		Assert.True(RunUntil(() => Race.getCurrentTimingFactor() != 1), "no race update");
		float factor = race.getTrack().getFakeTiming() / Cars.Min(c => race.getTimeForVehicleAndLap(c.userId, 1));
		Assert.Equal(factor, Race.getCurrentTimingFactor(), 4);

		// Running: each car keeps to the path and runs its lap in its own server time scaled to
		// the track's; the order follows the distance covered; the position label follows the
		// user's place. The camera turns to the pilot's view and back.
		cam.toggleNormalCamera();
		Assert.Equal("PilotPOV", cam.target.name);
		cam.toggleNormalCamera();
		cam.toggleNormalCamera();
		Assert.Same(UserCar.transform, cam.target);
		Dictionary<int, float> lapStart = new Dictionary<int, float>(), lapTime = new Dictionary<int, float>();
		Assert.True(RunUntil(() => {
			foreach (AlreRoVehicle c in Cars) {
				Vector3 p = c.transform.position;
				Assert.True(Vector3.Distance(p, Race.pathWay.MapPointToPath(p)) < 1f, c.userName + " off the path at " + p);
				if (c.currentLapNum == 1 && !lapStart.ContainsKey(c.userId)) lapStart[c.userId] = Time.time;
				if (c.currentLapNum == 2 && !lapTime.ContainsKey(c.userId)) lapTime[c.userId] = Time.time - lapStart[c.userId];
			}
			return lapTime.Count == 5;
		}, 30f), "first lap not run");
		foreach (AlreRoVehicle c in Cars)
			Assert.InRange(lapTime[c.userId], 0.9f * factor * race.getTimeForVehicleAndLap(c.userId, 1), 1.1f * factor * race.getTimeForVehicleAndLap(c.userId, 1));
		Assert.Equal("2/2", Hud.lapLabel.text);
		Assert.True(RunUntil(() => {
			float[] order = Cars.Select(c => c.getTotalPathDistance()).ToArray();
			return UserCar.currentLapNum == 2 && UserCar.startLapElapsedSeconds > 4f && order.SequenceEqual(order.OrderByDescending(d => d));
		}, 5f), "order not by distance");
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Cars.Select(c => c.currentRacePosition));
		Assert.Equal(UserCar.currentRacePosition + "/5", Hud.positionLabel.text);

		float engine = other.volume;
		// The finish: the laps as the updates brought them (each car's lap and race times are the
		// server's), the banner, then the results with the race sound lowered.
		WaitForFinish();
		Assert.Equal(2, race.getTotalLaps());
		foreach (GameServer.Entrant e in server.Entrants) {
			Assert.Equal((float)e.LapTimes[1], race.getTimeForVehicleAndLap(e.UserId, 2), 2);
			Assert.Equal((float)e.LapTimes.Sum(), race.getTotalTimeForVehicleById(e.UserId), 2);
		}
		Assert.True(Hud.raceFinishedHUDWrapper.activeSelf);
		Assert.True(RunUntil(() => Race.raceResultSceneWrapper.activeSelf, 6f), "no results");
		Assert.False(Race.raceSceneWrapper.activeSelf || Hud.raceHUDWrapper.activeSelf);
		Assert.False(AlreRoAudioManager.getInstance().cameraSource.isPlaying);
		Assert.Equal(engine / 2, other.volume, 3);

		// The results: the drivers by race time (the user's row marked), the rewards counted up
		// to the server's, one more race for the driver, saved.
		EngineLoop.RunFor(0.5f);
		ResultsPanelManager panel = ResultsPanelManager.getInstance();
		AlreRoVehicle[] byTime = Cars.OrderBy(c => c.TotalLapTimeSeconds).ToArray();
		for (int i = 0; i < 5; i++) {
			GameObject row = panel.getGO("gridPanel/DriverRowResult" + (i + 1));
			Assert.Equal(byTime[i].carName, row.GetComponent<DriverRowResult>().getLabel("NameLabel").text);
			Assert.Equal(Utils.formatTimeMillis(byTime[i].TotalLapTimeSeconds), row.GetComponent<DriverRowResult>().getLabel("TimeLabel").text);
			Assert.Equal(byTime[i].isCurrentUserCar(), row.transform.FindChild("CurrentUserSprite").gameObject.activeSelf);
		}
		GameServer.User su = ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id);
		// The race is counted once the server's reply has been counted up (before it, the money agrees too).
		Assert.True(RunUntil(() => driver.NumRaces == 1, 10f), "rewards not counted");
		Assert.Equal(su.Money, MUser.getInstance().Money);
		Assert.Equal(su.Score, MUser.getInstance().Score);
		Assert.Equal(Utils.formatCurrency(su.Money, 0), panel.transform.parent.GetComponent<RaceResultHUDWrapper>().getLabel("LeftWrapper/CoinsWrapper/Label").text);

		// Back to HQ.
		Click(panel.transform.parent.FindChild("GoToHQButton").gameObject);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu"), "HQ not reached");
		AssertNoProblems();
	}

	[Fact]
	public void WithoutARaceTheSceneRunsAnOfflineTestRace()
	{
		SignIn();
		MUser.getInstance().CurrentSelectedRace = null;
		Application.LoadLevel("gpofrome");
		Assert.True(RunUntil(() => Race != null && Race.getRaceStatus() == 1, 20f), "test race not started");
		MTrack track = Tracks.getTrackById(7);
		Assert.Equal(track.getId(), Race.currentRace.getTrack().getId());
		Assert.Equal(new[] { "Vehicle 1", "Vehicle 2", "Vehicle 3", "Vehicle 4", "Vehicle 5" }, Cars.Select(c => c.carName));
		Assert.Same(ChiefMechanic.getInstance().CurrentCar.CurrentLivery, Cars[0].Livery);
		Assert.True(UserCar.userId == 1 && UserCar.isCurrentUserCar());
		Assert.False(Race.raceQualificationSceneWrapper.activeSelf);
		Assert.Equal("1/5", Hud.lapLabel.text);
		Assert.True(RunUntil(() => Cars.All(c => c.currentLapNum == 1 && c.getTotalPathDistance() > 5f), 5f), "cars not running");
		Assert.Equal(Translate.l(track.getName()), Hud.titleLabel.text);
		AssertNoProblems();
	}

	/// <summary>
	/// Plays the timing game's buttons as they come: each is pressed when the given share of its
	/// time has gone (above 0.9 is perfect, 0.4 to 0.6 nice).
	/// </summary>
	static void PlayButtons(params float[] shares)
	{
		Dictionary<PMGButton, float> seen = new Dictionary<PMGButton, float>();
		int pressed = 0;
		Assert.True(RunUntil(() => {
			foreach (PMGButton b in Hud.PMGPanel.GetComponentsInChildren<PMGButton>()) {
				if (!seen.ContainsKey(b)) seen[b] = Time.time + 1f / 30f;
				else if (b.ButtonActive && pressed < shares.Length && Time.time - seen[b] >= shares[pressed] * b.time) {
					b.SendMessage("OnPress", true);
					pressed++;
				}
			}
			return pressed == shares.Length;
		}, 20f), "buttons not played: " + pressed);
	}

	[Fact]
	public void TimingGameScoresAndFiveStarsGiveTheBonus()
	{
		SignIn();
		EnterRace(1);
		Assert.True(RunUntil(() => Race.raceSceneWrapper.activeSelf, 30f), "race view not shown");
		PlayButtons(0.5f, 0.95f, 0.95f);
		// Nice then two perfect: 40 × 1 + 100 × 2 + 100 × 3, and the mean accuracy 80.
		Assert.Equal("%80", Hud.percentage.text);
		Assert.Equal(" x4", Hud.multiplicator.text);
		Assert.True(RunUntil(() => Hud.PMGResultPrefab.activeSelf), "no result popup");
		Assert.Equal(Translate.l("minigame.time.result.2"), Hud.PMGResultPrefab.GetComponent<FinderBaseClass>().getLabel("fumetto/bonusPhrase").text);
		Assert.False(Hud.DriverTimingsHUDWrapper.activeSelf);
		Assert.Equal(540, Race.getScore());
		Assert.Equal(80f, Race.accuracyValue);
		Assert.True(RunUntil(() => ServerRace().User.PendingBonus > 0), "result not sent");
		Assert.True(RunUntil(() => Hud.DriverTimingsHUDWrapper.activeSelf, 4f), "race HUD not back");

		// The results: 540 of 600 is within the tenth of tolerance: five stars, and the bonus
		// from the server counted up after the race's rewards.
		WaitForFinish();
		GameServer.User su = ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id);
		Assert.True(RunUntil(() => ServerRace().StarsBonusGiven, 30f), "no five-star bonus");
		ResultsPanelManager panel = ResultsPanelManager.getInstance();
		Assert.True(RunUntil(() => MUser.getInstance().Money == su.Money && panel.getLabel("scorePanel/Minigame/ScorePan/ScoreVal").text == "540", 30f),
			"bonus not counted: " + MUser.getInstance().Money + " of " + su.Money);
		for (int i = 0; i < 5; i++) Assert.True(panel.getGO("scorePanel/Minigame/ScorePan/Stars/star" + i + "/on").activeSelf, "star " + i);
		Assert.Equal("80%", panel.getLabel("scorePanel/Minigame/AccuracyPan/AccuracyVal").text);
		Assert.StartsWith("+", panel.getLabel("scorePanel/Minigame/ResultsPan/TDollars/dollar").text);
		EngineLoop.RunFor(3f);
		Assert.Equal(1, MTalentScout.getInstance().getDriver().NumRaces);
		Click(panel.transform.parent.FindChild("PlayAgainButton").gameObject);
		Assert.Equal(MenuScenesManager.Scene.quick_race, MenuScenesManager.getInstance().getCurrentScene());
		AssertNoProblems();
	}

	/// <summary>The floating texts over a car.</summary>
	static string[] CarTexts(AlreRoVehicle car)
	{
		Transform t = Hud.raceHUDWrapper.transform.FindChild("HUDText " + car.name);
		return t == null ? new string[0] : t.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	}

	static StartMiniGameButton StartButton()
	{
		StartMiniGameButton b = null;
		Assert.True(RunUntil(() => (b = Hud.raceHUDWrapper.GetComponentInChildren<StartMiniGameButton>()) != null, 20f), "no mini-game button");
		return b;
	}

	/// <summary>A race in which the user's car reaches the starter before the left bend and taps its
	/// button as it counts down; the camera then looks down on the bend.</summary>
	static Camera StartCurveGame()
	{
		SignIn();
		EnterRace(2, 12f);
		WaitForStart();
		Click(StartButton().gameObject);
		Camera cam = Camera.main;
		Assert.True(RunUntil(() => cam.transform.position.y > 14f, 5f), "camera not over the bend");
		return cam;
	}

	[Fact]
	public void CurveDrawnAlongTheBendTakesTimeOff()
	{
		Camera cam = StartCurveGame();
		Assert.Null(Hud.raceHUDWrapper.GetComponentInChildren<StartMiniGameButton>());
		// The player draws the bend with a finger, holding it still for a moment halfway, then
		// lifts it.
		CurveMiniGame game = GameObject.Find("MiniGameContainer").GetComponentInChildren<CurveMiniGame>();
		Vector3[] bend = iTweenPath.GetPathPoints(Scenes.RaceParts.CurvePathName);
		for (int i = 0; i < bend.Length; i++) {
			Input.SetTouches(new Touch { position = cam.WorldToScreenPoint(bend[i]), phase = TouchPhase.Moved });
			EngineLoop.Frame();
			if (i == bend.Length / 2) {
				EngineLoop.RunFor(0.5f);
				Assert.True(game.isRunning(), "drawing ended while the finger rests");
			}
		}
		Input.SetTouches(new Touch { position = cam.WorldToScreenPoint(bend[bend.Length - 1]), phase = TouchPhase.Ended });
		Assert.True(RunUntil(() => !game.isRunning(), 2f), "drawing not ended");
		Assert.InRange(game.getScore() / game.getMaxScore(), 0.9f, 1f);
		Assert.InRange(game.getBonus(), -1000f, -800f);
		Assert.True(game.transform.FindChild("ScoreLine").GetComponent<LineRenderer>().positionCount > 0, "no score line");
		Assert.Contains(Translate.l("minigame.curve.success", new Dictionary<string, string> { { "sec", (game.getBonus() / 1000).ToString("F3") } }), CarTexts(UserCar));
		Assert.Same(UserCar.transform, CameraMover.getInstance().target);
		Assert.True(RunUntil(() => ServerRace().User.PendingBonus > 0), "result not sent");
		Assert.InRange(ServerRace().User.PendingBonus, -game.getBonus() / 1000 - 0.002, -game.getBonus() / 1000 + 0.002);
		AssertNoProblems();
	}

	[Fact]
	public void CurveDrawnOffTheGroundLosesTime()
	{
		Camera cam = StartCurveGame();
		// The player drags across the infield beside the bend, off the ground, then lets go.
		CurveMiniGame game = GameObject.Find("MiniGameContainer").GetComponentInChildren<CurveMiniGame>();
		for (float z = 5f; z >= -5f; z -= 0.5f) {
			Input.SetMouse(cam.WorldToScreenPoint(new Vector3(-4f, 0f, z)), true);
			EngineLoop.Frame();
		}
		Input.SetMouse(Input.mousePosition, false);
		Assert.True(RunUntil(() => !game.isRunning(), 2f), "drawing not ended");
		Assert.Equal(1000f, game.getBonus());
		Assert.Contains(Translate.l("minigame.curve.failure", new Dictionary<string, string> { { "sec", "1.000" } }), CarTexts(UserCar));
		Assert.True(RunUntil(() => ServerRace().User.PendingBonus < 0), "result not sent");
		AssertNoProblems();
	}

	[Fact]
	public void RegulationDialsSetFromMemoryGiveCarCondition()
	{
		SignIn();
		// A long lap: the game is over before the car reaches the curve game's starter.
		EnterRace(1, 40f);
		WaitForStart();
		MiniGameManager.getInstance().generateNewMiniGame(UserCar.currentLapNum);
		Click(StartButton().gameObject);
		FinderBaseClass gui = Hud.raceHUDWrapper.GetComponentInChildren<rotSwitch>().transform.parent.parent.parent.GetComponent<FinderBaseClass>();
		UILabel timer = gui.getLabel("timerLabel");
		// The three targets are shown for a moment, then the dials open.
		Assert.True(RunUntil(() => timer.text.Contains("[-]"), 5f), "targets not shown");
		int[] targets = System.Text.RegularExpressions.Regex.Matches(timer.text, @"\](\d)\[").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(3, targets.Distinct().Count());
		rotSwitch[] dials = Enumerable.Range(1, 3).Select(i => gui.getGO("SwtchContainer/." + i + "SwitchCont/rotSwitch").GetComponent<rotSwitch>()).ToArray();
		Assert.True(RunUntil(() => dials[0].Active, 3f), "dials not open");
		for (int i = 0; i < 3; i++)
			for (int k = 0; k < targets[i]; k++) Click(dials[i].gameObject);
		Assert.Equal(targets, dials.Select(d => d.CurrentValue));
		// At the end the matches are shown green and the car gets its condition back.
		Assert.True(RunUntil(() => !dials[0].Active, 8f), "game not ended");
		Assert.Equal(Color.green, gui.getSprite("SwtchContainer/.2SwitchCont/indicator").color);
		Assert.True(RunUntil(() => CarTexts(UserCar).Contains(Translate.l("minigame.regulation.result.3")), 5f), "no result over the car");
		Assert.True(RunUntil(() => ServerRace().CarBonus > 0), "result not sent");
		Assert.Equal(4, ServerRace().CarBonus);
		AssertNoProblems();
	}

	[Fact]
	public void DrivingStyleChosenInTheBendReachesTheServer()
	{
		SignIn();
		EnterRace(3);
		WaitForStart();
		// In the right bend the style button comes up, with the race sound lowered.
		Assert.True(RunUntil(() => Hud.behaviourButton.activeSelf, 10f), "no style button");
		Click(Hud.behaviourButton);
		Assert.True(Hud.BehaviourContainer.activeSelf);
		Click(Hud.BehaviourContainer.transform.FindChild("beh3").gameObject);
		Assert.Equal(3, ChiefMechanic.getInstance().getPossibleCar().getDriverBehavior());
		Assert.True(RunUntil(() => ServerRace().User.Behaviour == 3), "style not sent");
		Assert.True(RunUntil(() => !Hud.behaviourButton.activeSelf, 3f), "style button not hidden");
		Assert.True(RaceNotificationManager.getInstance().gameObject.activeSelf);
		// A lap later the button comes up again, with its one click handler.
		Assert.True(RunUntil(() => Hud.behaviourButton.activeSelf, 10f), "no style button next lap");
		Assert.Single(Hud.behaviourButton.GetComponents<StartBehaviourSettingButton>());
		AssertNoProblems();
	}

	[Fact]
	public void DuelWonIsSharedAndPlayedAgain()
	{
		SignIn();
		FacebookAndroid.loginWithReadPermissions(new string[0]);
		EnterDuel("Rival", 2);
		// After the first lap the opponent's car breaks down: the user wins.
		GameServer.Entrant rival = ServerRace().Entrants.Single(e => !e.IsUser);
		rival.CarCondition = rival.DriverCondition = 0;
		rival.Power = rival.Canalizing = rival.Grip = 1;
		Assert.True(RunUntil(() => Race.getVehicles() != null), "no qualifying");
		Assert.Equal(2, Cars.Length);
		Assert.Equal("Rival", Cars.Single(c => !c.isCurrentUserCar()).userName);
		WaitForFinish();
		// The notices of the results come one after another: the player closes the others (a
		// level up) until the duel's.
		string duel = Translate.l("notification.duel.title");
		NotificationModal notice = null;
		Assert.True(RunUntil(() => {
			notice = NotificationModal.getInstance();
			if (notice == null || !notice.gameObject.activeSelf) return false;
			if (notice.getLabel("LabelTitle").text == duel) return true;
			NotificationModal.CloseModal();
			return false;
		}, 30f), "no duel notice");
		Assert.Equal(1, UserCar.targetRacePosition);
		Assert.False(ResultsPanelManager.getInstance().getLabel("gridPanel/DriverRowResult1/ptLabel").enabled);

		// Shared on the user's wall (to the opponent, then forgotten), then played again: back to
		// the duel selection.
		MUser.getInstance().OpponentFacebookId = "fbRival";
		string posted = null;
		Action<string> done = url => posted = url;
		FacebookManager.dialogCompletedWithUrlEvent += done;
		try {
			Click(notice.transform.FindChild("WindowDuel/ShareButton").gameObject);
			Assert.True(RunUntil(() => posted != null, 2f), "not shared");
		} finally {
			FacebookManager.dialogCompletedWithUrlEvent -= done;
		}
		Assert.StartsWith("fbconnect://success?post_id=", posted);
		Assert.True(RunUntil(() => !notice.gameObject.activeSelf, 2f), "win window not closed");
		Assert.Equal(string.Empty, MUser.getInstance().OpponentFacebookId);
		Click(ResultsPanelManager.getInstance().transform.parent.FindChild("PlayAgainButton").gameObject);
		Assert.Equal(MenuScenesManager.Scene.duel_levelSelection, MenuScenesManager.getInstance().getCurrentScene());
		AssertNoProblems();
	}

	[Fact]
	public void RaceDataFromTheServerMakeTheRaceTimes()
	{
		SignIn();
		EnterRace();
		GameServer.Race server = ServerRace();
		Assert.True(RunUntil(() => Race.getVehicles() != null), "no qualifying");
		// The qualifying reply: fastest first, the drivers and times as the server made them,
		// and the first lap in milliseconds.
		ReqDataQualAndFirstLap data = null;
		ServerRequest.getInstance().getUsersRaceQualification((d, r, j) => data = d);
		Assert.True(RunUntil(() => data != null), "no reply");
		MQualificationUser[] qual = data.getQualifications();
		GameServer.Entrant[] grid = server.Entrants.OrderBy(e => e.QualTime).ToArray();
		Assert.Equal(grid.Select(e => e.UserId), qual.Select(q => q.getUserId()));
		Assert.Equal(grid.Select(e => (float)e.QualTime), qual.Select(q => q.getQualificationtime()));
		Assert.Equal(grid.Select(e => e.DriverName.Substring(0, 1) + ". " + e.DriverSurname), qual.Select(q => q.getDrivername(true)));
		Assert.Equal(grid.Select(e => e.Nation), qual.Select(q => q.getDriverNation()));
		MLap first = data.getFirstLap();
		Assert.Equal(1, first.getNumLap());
		foreach (GameServer.Entrant e in server.Entrants) Assert.Equal((float)Math.Round(e.LapTimes[0] * 1000), first.getTimeForVehicle(e.UserId));
		first.sortVechicleLap();
		Assert.Equal(server.Entrants.Max(e => e.LapTimes[0]), first.getVehiclesLap()[0].getTime(), 3);
		// Laps handed over as an array (slot 0 unused) count without that slot and stay when one is set.
		MRace race = new MRace();
		race.setLaps(new MLap[] { null, first, null });
		race.setLap(2, new MLap(2, first.getVehiclesLap()));
		Assert.Equal(2, race.getTotalLaps());
		Assert.Same(first, race.getLaps()[1]);

		AssertNoProblems();
	}

	[Fact]
	public void RaceTutorialIsPlayedThroughToHQ()
	{
		SignIn();
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.tutorialQuickRace);
		Assert.True(RunUntil(() => RaceTutorialManager.getInstance() != null), "tutorial not loaded");
		RaceTutorialManager tutorial = (RaceTutorialManager)RaceTutorialManager.getInstance();
		TutorialGuy guy = tutorial.balloon.GetComponent<TutorialGuy>();
		Camera ui = NGUITools.FindCameraForLayer(11);
		Dictionary<PMGButton, float> seen = new Dictionary<PMGButton, float>();
		HashSet<int> counters = new HashSet<int>();
		int buttons = 0, curves = 0, styles = 0;
		float lastTap = 0;
		// The player taps the balloon to read on, plays the games the presenter starts and picks
		// a driving style when the button comes.
		bool home = RunUntil(() => {
			if (Application.loadedLevelName == "mainmenu") return true;
			counters.Add(tutorial.getMessageCounter());
			foreach (PMGButton b in Hud.PMGPanel.GetComponentsInChildren<PMGButton>()) {
				if (!seen.ContainsKey(b)) seen[b] = Time.time + 1f / 30f;
				else if (b.ButtonActive && Time.time - seen[b] >= 0.95f * b.time) { b.SendMessage("OnPress", true); buttons++; }
			}
			foreach (PMGCurveCursor c in Hud.PMGPanel.GetComponentsInChildren<PMGCurveCursor>())
				if (c.cursorEnabled) { Input.SetMouse(ui.WorldToScreenPoint(c.transform.position), true); curves++; }
			BehaviourManager bm = BehaviourManager.getInstance();
			if (bm != null && bm.getCurrentStatus() == BehaviourManager.buttonStatus.showing && Hud.behaviourButton.activeInHierarchy) Hud.behaviourButton.SendMessage("OnClick");
			else if (bm != null && bm.getCurrentStatus() == BehaviourManager.buttonStatus.setting) { Hud.BehaviourContainer.transform.FindChild("beh2").SendMessage("OnClick"); styles++; }
			if (guy.collider.enabled && tutorial.balloon.activeInHierarchy && Time.time - lastTap > 1f) {
				lastTap = Time.time;
				guy.SendMessage("OnPress", true);
				EngineLoop.Frame();
				guy.SendMessage("OnPress", false);
			}
			return false;
		}, 60f);
		Assert.True(home, "HQ not reached; messages " + string.Join(",", counters.OrderBy(c => c)));
		// Every part was shown: the start button (passed twice), the curve, the style, the end.
		Assert.Subset(counters, new HashSet<int> { 22, 28, 34, 39, 44 });
		Assert.True(buttons >= 2 && curves > 0 && styles == 1, buttons + " " + curves + " " + styles);
		AssertNoProblems();
	}

	// ---------------------------------------------------------------- rules

	[Fact]
	public void QualifyingWaitsUntilTheServerHasTheRace()
	{
		SignIn();
		// The track is loaded before the regulations are confirmed: the server has no race for
		// the user yet, and the scene keeps asking without cars or errors.
		Enter(RaceFromTheRoom(1), 1, 6f, 0, true);
		Assert.True(RunUntil(() => Race.getVehicles() != null, 10f), "qualifying not taken up after the confirmation");
		Assert.Equal(5, Cars.Length);
		WaitForStart();
		AssertNoProblems();
	}
}
