/*
 * Drives the game from the splash scene through the quick-race and duel track selection, the race
 * room reached over the game's socket, and the regulations scene, checking UI parts found under
 * whichever selection or regulation manager is live. Each test starts with StartGame or
 * ToRegulations, then moves on through Enter, Join and Subscribed, reading the hierarchy with
 * Part, Shown and Text. Several tests change the static RaceRoom settings StartDelay and MinUsers,
 * or stop and replace ServerStandIn.Game.Room, so Dispose puts those back. Waits use RunUntil, or
 * AtTheClocksPace where the game's timeouts must match the server's wall-clock timing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using common.model;
using viewer.model;
using LitJson;
using UnityEngine;
using Xunit;
using Room = GameServer.RaceRoom;

/// <summary>
/// The quick race and duel track selection with the race room over the socket, and the
/// regulations before the race, from the program's start against the game server stand-in.
/// </summary>
public class RaceRoomTests : GameTest, IDisposable
{
	/// <summary>
	/// Captured at construction so Dispose can restore the shared static Room.StartDelay; without
	/// it, a test that shortened the delay to 1 second would leave that delay for every later test.
	/// </summary>
	readonly int startDelay = Room.StartDelay;

	public RaceRoomTests()
	{
		// Kept in memory for the program's run; a start has the first map.
		CurrentUserParameters.lastLevelSelected = MapSelectionButton.maps.europe;
	}

	/// <summary>
	/// Closes the socket singleton first so no connection opened here carries into the next test.
	/// MinUsers goes back to a fixed 1 rather than a captured value.
	/// </summary>
	void IDisposable.Dispose()
	{
		socket.getInstance().closingSocket();
		Room.StartDelay = startDelay;
		Room.MinUsers = 1;
		// The unqualified call cannot reach this explicit interface implementation, so it runs the
		// inherited Dispose of GameTest.
		Dispose();
	}

	// ---------------------------------------------------------------- Track selection

	[Fact]
	public void TheGateOpensTheTrackSelectionOnTheLastMapWithNoTrackChosen()
	{
		StartGame();
		// Set after StartGame, overriding the constructor's europe, so the selection must open on
		// the second map: Level2 is expected shown and Level1 hidden.
		CurrentUserParameters.lastLevelSelected = MapSelectionButton.maps.southAmerica;
		EngineLoop.RunFor(3f);
		Click(GameObject.Find("Gate"));
		// The gate click opens a modal with id "gate"; its QuickRaceButton child is what leads to
		// the selection scene.
		Click(ModalManager.getInstance().getModal("gate").transform.FindChild("QuickRaceButton").gameObject);
		Assert.True(RunUntil(() => LevelSelectionManager.getInstance() != null, 10f), "selection not reached");
		EngineLoop.Frame();
		Assert.True(Shown("LevelsWrapper/Level2"));
		Assert.False(Shown("LevelsWrapper/Level1"));
		Assert.True(Shown("LeftSide/trackNoSelectionDetailsWrapper"));
		Assert.False(Shown("LeftSide/TrackDetailsWrapper"));
		Assert.False(Shown("RaceRoomWrapper"));
		Assert.Null(MUser.getInstance().CurrentSelectedRace);
	}

	[Fact] // With the room out of reach the game says so, and its retry connects again.
	public void ARaceRoomOutOfReachOffersARetryThatReconnects()
	{
		StartGame();
		// With the room stopped the selection's socket cannot connect, which produces the
		// no-internet alert checked below.
		ServerStandIn.Game.Room.Stop();
		try {
			MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.quick_race);
			Assert.True(RunUntil(() => LevelSelectionManager.getInstance() != null && Modal() != null, 12f), "no alert");
			Assert.Equal("alert.noInternet.message", Modal().GetComponent<MiniModal>().text);
		} finally {
			// Runs even when an assertion fails, so the retry below and every later test find a
			// fresh Room on the server.
			ServerStandIn.Game.Room = new Room(ServerStandIn.Game);
		}
		// Confirming the alert triggers the retry; WaitForSocket then Subscribed(2) show that the
		// reconnection works by getting the player listed.
		ConfirmMiniModal();
		WaitForSocket();
		Subscribed(2);
	}

	[Fact]
	public void SwitchingMapsClearsTheTrackAndTheMapIsKeptForTheNextVisit()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		Click(Part("LevelsWrapper/Level1/Track2"));
		Click(Part("LevelsWrapper/Level1/MapButton"));
		Assert.False(Shown("LevelsWrapper/Level1"));
		Assert.True(Shown("LevelsWrapper/Level2"));
		// -1 in currentSelectedTrack means no track is chosen, the state the map switch must
		// return to.
		Assert.Equal(-1, LevelSelectionManager.getInstance().currentSelectedTrack);
		Assert.False(Part("LevelsWrapper/Level1/Track2/Glow").activeSelf);
		Assert.True(Shown("LeftSide/trackNoSelectionDetailsWrapper"));

		// Leaving to the main menu and coming back checks that the map choice survives the scene
		// change in CurrentUserParameters: Level2 is still the one shown.
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 5f));
		Enter(MenuScenesManager.Scene.quick_race);
		Assert.True(Shown("LevelsWrapper/Level2"));
		Assert.False(Shown("LevelsWrapper/Level1"));
	}

	[Fact]
	public void SelectingATrackShowsItsPanelAndSelectingItAgainClearsIt()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		Click(Part("LevelsWrapper/Level1/Track3"));
		Assert.True(Shown("LeftSide/TrackDetailsWrapper"));
		Assert.False(Shown("LeftSide/trackNoSelectionDetailsWrapper"));
		Assert.Equal(Translate.l("track.paris.name"), Text("LeftSide/TrackDetailsWrapper/TrackName"));
		// The track's bend share and lap count as the details panel formats them for track 3.
		Assert.Equal("60%", Text("LeftSide/TrackDetailsWrapper/BendsNumLabel"));
		Assert.Equal("4", Text("LeftSide/TrackDetailsWrapper/LapNumLabel"));
		Assert.Equal("4", Text("LeftSide/TrackDetailsWrapper/LapNumLabel"));
		Assert.NotNull(Part("LeftSide/TrackDetailsWrapper/circuitTexture").GetComponent<UITexture>().mainTexture);
		Assert.True(Part("LevelsWrapper/Level1/Track3/Glow").activeSelf);

		Click(Part("LevelsWrapper/Level1/Track1"));
		Assert.False(Part("LevelsWrapper/Level1/Track3/Glow").activeSelf);
		Assert.True(Part("LevelsWrapper/Level1/Track1/Glow").activeSelf);
		Assert.Equal(Translate.l("track.rome.name"), Text("LeftSide/TrackDetailsWrapper/TrackName"));

		// A second click on the already selected track deselects it, back to -1 and the
		// no-selection panel.
		Click(Part("LevelsWrapper/Level1/Track1"));
		Assert.Equal(-1, LevelSelectionManager.getInstance().currentSelectedTrack);
		Assert.False(Part("LevelsWrapper/Level1/Track1/Glow").activeSelf);
		Assert.True(Shown("LeftSide/trackNoSelectionDetailsWrapper"));
	}

	// ---------------------------------------------------------------- Race room

	[Fact] // The room takes only the player's own car as cList.
	public void JoiningTheRaceRoomSubscribesWithTheCarAndListsThePlayer()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		// Before the server answers, the level list is hidden and the searching panel shows; once
		// subscribed, Player1 replaces it.
		Join(2);
		Assert.False(Shown("LevelsWrapper"));
		Assert.True(Shown("RaceRoomWrapper/SearchingCont"));
		Assert.False(Shown("LeftSide/TrackDetailsWrapper/Button"));
		Assert.True(Shown("LeftSide/TrackDetailsWrapper/TimingWrapper"));
		Assert.True(RunUntil(() => Shown("RaceRoomWrapper/PlayerList/Player1")), "not subscribed");
		Assert.False(Shown("RaceRoomWrapper/SearchingCont"));
		Assert.Equal(MUser.getInstance().Nick, Text("RaceRoomWrapper/PlayerList/Player1/Name"));
		Assert.Equal(2, MUser.getInstance().CurrentSelectedRace.getTrack().getId());
		Assert.Equal("track_london", MUser.getInstance().CurrentSelectedRace.getTrack().getImage());
	}

	[Fact] // The tutorial track goes to the tutorial race, not to the room.
	public void TheTutorialTrackGoesToTheTutorialRace()
	{
		EngineLoop.RegisterScene("tutorialQuickRace", () => { });   // the race's own scene (RaceTests)
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		// Track 0 is the tutorial track: no race is selected and the tutorial scene loads instead
		// of the room.
		Join(0);
		Assert.True(RunUntil(() => Application.loadedLevelName == "tutorialQuickRace", 5f));
		Assert.Null(MUser.getInstance().CurrentSelectedRace);
	}

	[Fact]
	public void TheRoomListsWhoJoinsAndLeavesWithTheCountdown()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		Subscribed(4);
		Assert.Equal("1", Text("RaceRoomWrapper/PlayerList/LoadingCont/currPlayerLabel"));
		Assert.True(Shown("RaceRoomWrapper/PlayerList/Player1/Sprite (bg)"));
		// Accepts any of three consecutive countdown values, since a second or two can pass
		// between joining and reading the label.
		Assert.Contains(Text("LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel"), new[] { 30, 29, 28 }.Select(s => Utils.formatCountDown(s)));
		// Disposing the TcpClient at the end of the using block closes the other player's
		// connection, and that is what removes them from the list at the next check.
		using (TcpClient other = OtherJoins(4)) {
			Assert.True(RunUntil(() => Shown("RaceRoomWrapper/PlayerList/Player2")), "other player not listed");
			Assert.Equal("2", Text("RaceRoomWrapper/PlayerList/LoadingCont/currPlayerLabel"));
			Assert.False(Shown("RaceRoomWrapper/PlayerList/Player2/Sprite (bg)"));
			Assert.True(Shown("RaceRoomWrapper/PlayerList/Player2/Sprite (line)"));
			// The other player is a fresh account, so their level label reads zero.
			Assert.Equal(Translate.l("user.tp") + " 0", Text("RaceRoomWrapper/PlayerList/Player2/Level"));
		}
		Assert.True(RunUntil(() => !Shown("RaceRoomWrapper/PlayerList/Player2")), "other player still listed");
		Assert.Equal("1", Text("RaceRoomWrapper/PlayerList/LoadingCont/currPlayerLabel"));
	}

	[Fact] // A room lost before the start ends in the connection error, even when the game was held up past the timeout.
	public void ARoomLostBeforeTheStartEndsInAConnectionError()
	{
		StartGame();
		// A 3-second start delay, so the race would start well within the sleep below if the room
		// were still running.
		Room.StartDelay = 3;
		Enter(MenuScenesManager.Scene.quick_race);
		Subscribed(1);
		ServerStandIn.Game.Room.Stop();
		try {
			// Blocks the thread, so no frames run while real time passes the game's timeout; the
			// assertions then check the error still shows once frames resume.
			System.Threading.Thread.Sleep(14500);
			Assert.True(RunUntil(() => Modal() != null, 3f), "no connection error");
			EngineLoop.RunFor(2f);
			// Only one MiniModal may be stacked even though the timeout and the lost socket could
			// each raise an alert.
			Assert.Single(ModalManager.getInstance().GetComponentsInChildren<MiniModal>());
			Assert.Equal("alert.connectionError.message", Modal().GetComponent<MiniModal>().text);
		} finally {
			ServerStandIn.Game.Room = new Room(ServerStandIn.Game);
		}
		ConfirmMiniModal();
		Assert.True(RunUntil(() => LevelSelectionManager.getInstance() != null && Shown("LevelsWrapper"), 5f));
	}

	[Fact]
	public void WhenTheRaceStartsTheGameGoesToItsRegulations()
	{
		StartGame();
		// With a 1-second delay the room starts the race right after the join, so regulations
		// follow within the 10-second wait.
		Room.StartDelay = 1;
		Enter(MenuScenesManager.Scene.quick_race);
		Join(1);
		Assert.True(RunUntil(() => Application.loadedLevelName == "regulations", 10f), "regulations not reached");
		MUser u = MUser.getInstance();
		Assert.StartsWith("race", u.CurrentRaceId);
		Assert.Equal(u.CurrentSelectedRace.getId(), u.CurrentRaceId);
		Assert.Equal(0, u.CurrentRaceType);
	}

	[Fact] // A race aborted at its start (too few players) is followed by the track's next one.
	public void AnAbortedRaceIsFollowedByTheNextOne()
	{
		StartGame();
		Room.StartDelay = 1;
		// With MinUsers at 2 and only this player joined, the race aborts at its start; the player
		// must then be subscribed to a new race id.
		Room.MinUsers = 2;
		Enter(MenuScenesManager.Scene.quick_race);
		Join(3);
		Assert.True(RunUntil(() => MUser.getInstance().CurrentSelectedRace != null), "not subscribed");
		string first = MUser.getInstance().CurrentSelectedRace.getId();
		Assert.True(AtTheClocksPace(() => MUser.getInstance().CurrentSelectedRace.getId() != first, 5f), "not subscribed again");
		// Lowered only after the resubscribe is seen, so the next race can start and lead to the
		// regulations.
		Room.MinUsers = 1;
		Assert.True(AtTheClocksPace(() => Application.loadedLevelName == "regulations", 5f), "regulations not reached");
		Assert.NotEqual(first, MUser.getInstance().CurrentRaceId);
	}

	[Fact] // A subscribe as the track's race starts is refused (1008); the game asks again and gets the next race.
	public void ASubscribeRefusedAsTheRaceStartsIsSentAgain()
	{
		StartGame();
		Room.StartDelay = 1;
		Enter(MenuScenesManager.Scene.quick_race);
		Click(Part("LevelsWrapper/Level1/Track4"));
		using (TcpClient other = OtherJoins(4)) {
			// The first line the server sends the other connection is a command word, a space,
			// then JSON whose data.race.id names the race the other player joined.
			string line = new StreamReader(other.GetStream()).ReadLine();
			string otherRace = (string)JsonMapper.ToObject(line.Substring(line.IndexOf(' ') + 1))["data"]["race"]["id"];
			Click(Part("LeftSide/TrackDetailsWrapper/Button"));
			Assert.True(RunUntil(() => Application.loadedLevelName == "regulations", 10f), "regulations not reached");
			// The player, subscribing just after the other player and with a 1-second start delay,
			// ends up in a different race from the one the other player joined.
			Assert.NotEqual(otherRace, MUser.getInstance().CurrentRaceId);
		}
	}

	[Fact]
	public void LeavingTheRoomUnsubscribesAndGoesBackToHQ()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		Subscribed(2);
		// The first Back press opens a modal that is tapped closed; the player must still be
		// listed, so closing it does not leave the room.
		Click(Part("BackButton"));
		TapClose(Modal());
		Assert.Null(Modal());
		Assert.True(Shown("RaceRoomWrapper/PlayerList/Player1"));
		// The second Back press brings the abandon-race alert; confirming it unsubscribes and
		// returns to the main menu.
		Click(Part("BackButton"));
		Assert.Equal("alert.abandonRace.message", Modal().GetComponent<MiniModal>().text);
		ConfirmMiniModal();
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 5f), "HQ not reached");
		// A new player joining track 2 is the only user in the SUBSCRIBED data, which shows the
		// first player really left the room.
		using (TcpClient other = OtherJoins(2)) {
			string line = new StreamReader(other.GetStream()).ReadLine();
			Assert.Equal(1, JsonMapper.ToObject(line.Substring(line.IndexOf(' ') + 1))["data"]["users"].Count);
		}
	}

	// ---------------------------------------------------------------- Duel

	[Fact]
	public void TheRandomOpponentTabStartsADuelOnTheChosenTrack()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.duel_levelSelection);
		Click(Part("Tabs/RandomButton"));
		// ROW-1 is the row the Random tab adds for a random opponent; clicking it after choosing
		// track 4 starts the duel.
		GameObject row = Part("FriendsCamera/FriendsList/ROW-1");
		Assert.Equal(Translate.l("duel.randomOpponent"), row.transform.FindChild("UserName").GetComponent<UILabel>().text);
		Click(Part("LevelsWrapper/Level1/Track4"));
		Click(row);
		Assert.True(RunUntil(() => RegulationManager.getInstance() != null, 5f), "regulations not reached");
		MUser u = MUser.getInstance();
		Assert.Equal(RaceType.TYPE_AGONISTIC, u.CurrentRaceType);
		Assert.Equal(4, u.CurrentSelectedRace.getTrack().getId());
		Assert.Equal(u.CurrentSelectedRace.getId(), u.CurrentRaceId);
		// A random opponent leaves OpponentName empty.
		Assert.Equal("", u.OpponentName);
	}

	[Fact]
	public void TheProfileFromTheDuelSelectionSignsInAndListsTheFriends()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.duel_levelSelection);
		Click(Part("UserButton"));
		// Opening the profile hides the friends camera until the modal is closed again.
		Assert.False(Part("FriendsCamera").activeSelf);
		Assert.Equal("userModal", Modal().id);
		Click(Modal().transform.FindChild("FBButtonLogin").gameObject);
		EngineLoop.RunFor(1f);
		TapClose(Modal());
		// After signing in through the modal's login button, the friends list must fill with two
		// rows once the modal is closed.
		Assert.True(RunUntil(() => Part("FriendsCamera").activeSelf && Part("FriendsCamera/FriendsList").transform.childCount == 2, 5f), "no friends listed");
		Assert.Equal("Friend One", Text("FriendsCamera/FriendsList/ROW0/UserName"));
	}

	[Fact] // The quick race's profile button opens the profile (it has no opponent list).
	public void TheQuickRaceProfileButtonOpensTheProfile()
	{
		StartGame();
		Enter(MenuScenesManager.Scene.quick_race);
		Click(Part("UserButton"));
		Assert.Equal("userModal", Modal().id);
	}

	// ---------------------------------------------------------------- Regulations

	[Fact]
	public void TheRegulationsShowTheTrackTheDriverAndTheCountdown()
	{
		ToRegulations(3);
		EngineLoop.Frame();
		MRace race = MUser.getInstance().CurrentSelectedRace;
		Assert.Equal(Translate.l("track.paris.name"), Text("LeftSide/TrackDetailsWrapper/TrackName"));
		Assert.Equal("60%", Text("LeftSide/TrackDetailsWrapper/BendsNumLabel"));
		Assert.Equal("4", Text("LeftSide/TrackDetailsWrapper/LapNumLabel"));
		MDriver d = MTalentScout.getInstance().getDriver();
		Assert.StartsWith(d.Name + " " + d.Surname, Text("DriverBehCont/DataContainer/_labelRow1"));
		Assert.True(Shown("DriverBehCont"));
		Assert.False(Shown("CompRegCont"));
		// After a further 1.1 seconds of frames the label must show one second less.
		Assert.Equal(Utils.formatCountDown(race.DeltaAssembly - 3), Text("LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel"));
		EngineLoop.RunFor(1.1f);
		Assert.Equal(Utils.formatCountDown(race.DeltaAssembly - 4), Text("LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel"));
	}

	[Fact]
	public void TheRegulationSliderSetsTheCarsRegulationAndItsBarsAndTheConfirmationSendsIt()
	{
		EngineLoop.RegisterScene("gpofrome", () => { });
		ToRegulations(2);
		Click(Part("TabButtons/engineButton"));
		Assert.False(Shown("DriverBehCont"));
		Assert.True(Shown("CompRegCont"));
		Assert.Equal(Translate.l("modal.regulation.engine"), Text("CommonContents/_regulationLabel"));
		Assert.Equal("+" + Translate.l("modal.regulation.spd"), Text("CompRegCont/carRegLabel1"));
		UISlider slider = Part("CompRegCont/Slider").GetComponent<UISlider>();
		// Each regulation tab opens with its slider at the middle value.
		Assert.Equal(0.5f, slider.value);
		slider.value = 0.83f;
		// Setting 0.83 reads back as 0.8, checked to three decimals, so the slider keeps to fixed
		// steps.
		Assert.Equal(0.8f, slider.value, 3);
		MQRCar current = ChiefMechanic.getInstance().getCurrentCar(), possible = ChiefMechanic.getInstance().getPossibleCar();
		// Only the possible car takes the regulation; the current car keeps 0 until the race is
		// confirmed.
		Assert.Equal(MQRComponent.mapRegUIToValue(0.8f), possible.getEngine_regulation());
		Assert.Equal(0, current.getEngine_regulation());
		Assert.Equal(Utils.getPercDiff(current.getAvgSpeedTrack(45), possible.getAvgSpeedTrack(45)),
			Text("CompRegCont/CarSkillCont/SpeedProgBarSkillCont/futureValue"));
		Assert.True(Part("CompRegCont/CarSkillCont/SpeedProgBarSkillCont/arrowSprite").activeSelf);

		Click(Part("TabButtons/chassisButton"));
		Assert.Equal(Translate.l("modal.regulation.aerodynamic"), Text("CommonContents/_regulationLabel"));
		// The chassis tab shows its own slider value, yet the engine regulation already set on the
		// possible car is kept.
		Assert.Equal(0.5f, slider.value);
		Assert.Equal(MQRComponent.mapRegUIToValue(0.8f), possible.getEngine_regulation());
		Click(Part("TabButtons/driverButton"));
		Assert.True(Shown("DriverBehCont"));

		Assert.True(ConfirmAtTheClocksPace(() => Application.loadedLevelName == "gpofrome"), "track not loaded");
		// Read under a lock on the server's Game, the same object OtherJoins locks while creating
		// a user.
		lock (ServerStandIn.Game) Assert.Equal(MQRComponent.mapRegUIToValue(0.8f), ServerStandIn.Game.Users.Single(u => u.Id == MUser.getInstance().Id).Race.Entrants.Single(e => e.IsUser).EngineReg);
	}

	[Fact]
	public void PressingADrivingStyleSetsItOnTheCarAndShowsItsTexts()
	{
		ToRegulations(1);
		EngineLoop.Frame();
		GameObject push = Part("DriverBehCont/Behaviours/Behaviour2");
		push.SendMessage("OnPress", true);
		Assert.Equal(2, ChiefMechanic.getInstance().getPossibleCar().getDriverBehavior());
		Assert.True(push.transform.FindChild("beh_fx_sprite").gameObject.activeSelf);
		Assert.False(Part("DriverBehCont/Behaviours/Behaviour1/beh_fx_sprite").activeSelf);
		// The style's label, text and sprite update after a short delay, so 0.6 seconds of frames
		// run before they are read.
		EngineLoop.RunFor(0.6f);
		Assert.Equal(Translate.l("modal.regulation.driver.pushCurves"), Text("DriverBehCont/Current/Label"));
		Assert.Equal(Translate.l("modal.regulation.driver.pushCurves.description"), Text("DriverBehCont/Current/Text"));
		Assert.Equal("behaviour2", Part("DriverBehCont/Current/Sprite").GetComponent<UISprite>().spriteName);
	}

	[Fact] // The track scene is the race's own (RaceTests): here only its load is seen.
	public void AtTheEndOfTheCountdownTheRegulationsAreConfirmedAndTheTrackLoads()
	{
		EngineLoop.RegisterScene("gpofrome", () => { });
		ToRegulations(1);
		Part("DriverBehCont/Behaviours/Behaviour3").SendMessage("OnPress", true);
		Assert.True(ConfirmAtTheClocksPace(() => Application.loadedLevelName == "gpofrome"), "track not loaded");
		GameServer.Race race;
		lock (ServerStandIn.Game) race = ServerStandIn.Game.Users.Single(u => u.Id == MUser.getInstance().Id).Race;
		Assert.Equal(MUser.getInstance().CurrentRaceId, race.Id);
		Assert.Equal(3, race.Entrants.Single(e => e.IsUser).Behaviour);
	}

	[Fact] // A race the server no longer holds (its room restarted) has expired: back to the selection.
	public void AnExpiredRaceSendsThePlayerBackToTheSelection()
	{
		ToRegulations(4);
		// Replacing the room leaves the server with no race under the player's id, so confirming
		// at the end of the countdown brings the expired-race alert.
		ServerStandIn.Game.Room.Stop();
		ServerStandIn.Game.Room = new Room(ServerStandIn.Game);
		Assert.True(ConfirmAtTheClocksPace(() => Modal() != null), "no alert");
		Assert.Equal("alert.regulation.raceexpired.message", Modal().GetComponent<MiniModal>().text);
		ConfirmMiniModal();
		Assert.True(RunUntil(() => Application.loadedLevelName == "quick_race" && LevelSelectionManager.getInstance() != null, 5f));
	}

	// ---------------------------------------------------------------- steps

	/// <summary>The program's start: splash (a new player on the server), then the main menu.</summary>
	static void StartGame()
	{
		// The splash creates a new player on the server; 30 seconds covers that sign-up before the
		// main menu.
		Application.LoadLevel("splash");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 30f), "main menu not reached");
		EngineLoop.RunFor(0.2f);
	}

	/// <summary>Goes to a selection scene as the gate does; waits for its socket.</summary>
	static LevelSelectionManager Enter(MenuScenesManager.Scene scene)
	{
		MenuScenesManager.getInstance().changingSceneTo(scene);
		// The enum name doubles as the scene name, and the manager instance must also exist before
		// Part can find anything.
		Assert.True(RunUntil(() => Application.loadedLevelName == scene.ToString() && LevelSelectionManager.getInstance() != null, 5f));
		WaitForSocket();
		return LevelSelectionManager.getInstance();
	}

	/// <summary>Runs until the selection's socket is open.</summary>
	static void WaitForSocket()
	{
		// Reads the private socketReady field by reflection. RunUntil's result is ignored, so if
		// the socket never opens, the following steps are the ones that fail.
		System.Reflection.FieldInfo ready = typeof(LevelSelectionManager).GetField("socketReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		RunUntil(() => (bool)ready.GetValue(LevelSelectionManager.getInstance()), 5f);
	}

	/// <summary>Selects a track of the map shown and enters its race room.</summary>
	static void Join(int track)
	{
		// Always uses the first map's Level1 wrapper, so only tracks of the map shown at the start
		// can be joined this way.
		Click(Part("LevelsWrapper/Level1/Track" + track));
		Click(Part("LeftSide/TrackDetailsWrapper/Button"));
	}

	/// <summary>Enters a track's race room and waits to be listed there.</summary>
	static void Subscribed(int track)
	{
		Join(track);
		Assert.True(RunUntil(() => Shown("RaceRoomWrapper/PlayerList/Player1")), "not subscribed");
	}

	static bool Shown(string path)
	{
		// activeInHierarchy, so a part under a hidden parent counts as hidden even if itself
		// active.
		return Part(path).activeInHierarchy;
	}

	/// <summary>From the start to the regulations of a quick race on a track of the first map.</summary>
	static RegulationManager ToRegulations(int track)
	{
		StartGame();
		Room.StartDelay = 1;
		Enter(MenuScenesManager.Scene.quick_race);
		Join(track);
		// Paced by the clock because the room's start delay runs in real time on the server.
		Assert.True(AtTheClocksPace(() => RegulationManager.getInstance() != null, 10f), "regulations not reached");
		return RegulationManager.getInstance();
	}

	/// <summary>Another player (a new account) subscribing to a track's room over their own connection.</summary>
	static TcpClient OtherJoins(int track)
	{
		GameServer.Game game = ServerStandIn.Game;
		GameServer.User u;
		// The user is created and read back inside one lock on the Game, taking the highest Id as
		// the newest user.
		lock (game) {
			game.Handle("createUser", new System.Collections.Generic.Dictionary<string, string>());
			u = game.Users.OrderBy(x => x.Id).Last();
		}
		JsonData settings = JsonMapper.ToObject((Resources.Load("settings") as TextAsset).text);
		TcpClient c = new TcpClient((string)settings["socketHost"], (int)settings["socketPort"]);
		// Reads on this connection give up after 5000 ms instead of blocking a test forever.
		c.ReceiveTimeout = 5000;
		// Built from the new user's component and driver ids, for example
		// {"aero_id":7,"engine_id":8,"tyres_id":9,"driver_id":3}.
		string car = "{\"aero_id\":" + u.Components["Chassis"].Id + ",\"engine_id\":" + u.Components["Engine"].Id
			+ ",\"tyres_id\":" + u.Components["Tyres"].Id + ",\"driver_id\":" + u.Driver.Id + "}";
		// AutoFlush sends the command at once, and the trailing newline ends it; the caller owns
		// the returned client and closes the connection by disposing it.
		new StreamWriter(c.GetStream()) { AutoFlush = true }.Write("SUBSCRIBE {\"user\":" + u.Id + ",\"city\":\"" + track + "\",\"cList\":" + car + "}\n");
		return c;
	}

	static GameObject Part(string path)
	{
		// The cast gives both operands of ?? one type; the selection manager wins when both exist,
		// otherwise parts are looked up under the regulations.
		MonoBehaviour root = (MonoBehaviour)LevelSelectionManager.getInstance() ?? RegulationManager.getInstance();
		Transform t = root.transform.FindChild(path);
		Assert.True(t != null, "no " + path);
		return t.gameObject;
	}

	/// <summary>
	/// Runs the regulations' countdown to its end, then frames at the clock's pace until cond holds:
	/// the game gives the server's reply to the confirmation ten seconds of its own time.
	/// </summary>
	static bool ConfirmAtTheClocksPace(Func<bool> cond)
	{
		// Waits up to 60 seconds for the timer to read 00:00; the 20 seconds that follow cover the
		// reply time the game allows.
		Assert.True(RunUntil(() => Text("LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel") == "00:00", 60f), "countdown not ended");
		return AtTheClocksPace(cond, 20f);
	}

	/// <summary>Frames at the clock's pace: the game's own timeouts then last as long as the server's replies may.</summary>
	static bool AtTheClocksPace(Func<bool> cond, float seconds)
	{
		// Each pass runs one 1/30-second frame and then sleeps 33 ms, so game time keeps near wall
		// time: 5 seconds is about 150 frames. It returns false on timeout instead of asserting.
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end) {
			EngineLoop.Frame(1f / 30f);
			if (cond()) return true;
			System.Threading.Thread.Sleep(33);
		}
		return false;
	}

	static string Text(string path)
	{
		return Part(path).GetComponent<UILabel>().text;
	}

	static void Click(GameObject go)
	{
		go.SendMessage("OnClick");
	}

	static ModalWindow Modal()
	{
		// The topmost modal; the tests expect null when none is open.
		return ModalManager.getInstance().getLast();
	}

	static void ConfirmMiniModal()
	{
		// Presses the mini modal's single button, which both confirms alerts and triggers their
		// follow-up action.
		Click(Modal().GetComponent<MiniModal>().getGO("Buttons/SimpleButton"));
	}
}
