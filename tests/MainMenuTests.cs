/*
 * Drives the HQ main menu end to end through the engine loop, tapping objects by sending them
 * OnClick and reading the labels, models and modals that result. StartGame goes from the splash
 * level to a loaded main menu. Server state is changed or read under the server's lock through
 * OnServer and FromServer, which find the account by the client's MUser id, so they work only
 * after login. Client state is compared only after Resync has run the game's own login and pulled
 * those changes in. Relaunch drops the engine and the singletons but keeps PlayerPrefs, so the
 * next StartGame comes back to the same account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.model;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu (HQ) from the program's start - its camera, the
/// buildings with their upgrades, the HUD and the work badges - against the game server stand-in.
/// </summary>
public class MainMenuTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this resets the static recorders before every
	/// test; Contains and DoesNotContain checks on the recorded calls and events then see only this
	/// test's activity.
	/// </summary>
	public MainMenuTests()
	{
		NotificationPlugin.numOfMessageUnread = 0;
		AndroidJavaClass.calls.Clear();
		AmazonInsights.recordedEvents.Clear();
	}

	// ---------------------------------------------------------------- set-up and steps

	/// <summary>The program's start: splash (new player on the server), then the main menu up and running.</summary>
	static void StartGame()
	{
		Application.LoadLevel("splash");
		// Runs until the main menu level is loaded and its GUIDataManager exists, with 20 as the
		// wait limit; failing that, the test stops with the message.
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && GUIDataManager.getInstance() != null, 20), "main menu not reached");
		// A few more frames, so the freshly loaded menu has run before a test reads it.
		EngineLoop.RunFor(0.2f);
	}

	/// <summary>The player's account on the server; changed under the server's lock.</summary>
	static void OnServer(Action<GameServer.User> change)
	{
		// First throws if no user has the client's id, so this needs a finished login; locking the
		// same Game object the server locks keeps the change from interleaving with other code
		// holding that lock.
		lock (GameTest.ServerStandIn.Game) change(GameTest.ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id));
	}

	static T FromServer<T>(Func<GameServer.User, T> read)
	{
		// The read runs inside the lock; a value type comes back as a copy taken at that moment.
		lock (GameTest.ServerStandIn.Game) return read(GameTest.ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id));
	}

	/// <summary>The game's own resync (as after a long pause): login, store house, buildings.</summary>
	static void Resync()
	{
		bool done = false;
		// The callback only sets the flag; RunUntil below keeps the engine running until the
		// asynchronous login chain calls it.
		Server.getInstance().login(() => done = true, false);
		Assert.True(RunUntil(() => done), "resync not done");
	}

	/// <summary>As if time passed on the server: every job there has `left` seconds to go; then the game resyncs.</summary>
	static void ServerJobsEndIn(int left)
	{
		// Read once, so every running job gets the same end; with now = 1000 and left = 2, each
		// UpgradeEnd becomes 1002.
		long now = GameServer.Clock.Now();
		OnServer(u => {
			// Only buildings with UpgradeEnd > 0 have a job running; idle ones keep 0 and stay
			// idle.
			foreach (GameServer.Building b in u.Buildings.Values)
				if (b.UpgradeEnd > 0) b.UpgradeEnd = now + left;
		});
		// The client learns the new end times only through this login.
		Resync();
	}

	static void Click(GameObject go)
	{
		// Unity's SendMessage calls OnClick on every script of the object that defines it.
		go.SendMessage("OnClick");
	}

	static GameObject Go(string name)
	{
		// GameObject.Find only returns active objects, so the assert also fails for a hidden one.
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, name + " not found");
		return go;
	}

	static GameObject Modal(string id)
	{
		// Tests rely on this being null when that modal is not open.
		return ModalManager.getInstance().getModal(id);
	}

	static bool Near(Vector3 a, Vector3 b)
	{
		// Tolerance of 0.01 world units: (0,0,0) and (0.005,0,0) are near, (0,0,0) and (0.02,0,0)
		// are not.
		return (a - b).magnitude < 0.01f;
	}

	/// <summary>A part of the bottom bar (found even while the bar is hidden).</summary>
	static GameObject Part(string name)
	{
		// The bar is reached through the garage building, yet tests read it after selecting other
		// buildings and find their text in it.
		Building b = (Building)UnityEngine.Object.FindObjectOfType(typeof(GarageBuilding));
		// Transform.FindChild also finds inactive children and takes paths such as
		// "2BuildingUpgradeButton/Money/Amount", so bar parts can be checked while hidden.
		return b.bottomButtonWrapper.transform.FindChild(name).gameObject;
	}

	static GameObject Notifications()
	{
		return NotificationManager.getInstance().gameObject;
	}

	static T Badge<T>() where T : Component
	{
		// Without the includeInactive flag only active badges are returned, so a hidden badge
		// counts as absent.
		T[] all = Notifications().GetComponentsInChildren<T>();
		// Null when none is found; tests use that to assert a badge has gone.
		return all.Length > 0 ? all[0] : null;
	}

	/// <summary>Taps the building, its upgrade button, then the modal's confirm button; waits for the work to start.</summary>
	static void StartUpgrade(string building, MBuilding b)
	{
		// The building is tapped first so the bar's upgrade button acts on it.
		Click(Go(building));
		Click(Part("2BuildingUpgradeButton"));
		Click(Modal("upgradeBuilding").GetComponent<UpgradeModalMain>().getGO("Button"));
		// Both conditions are required, so a job flagged as working but with no time yet does not
		// count as started.
		Assert.True(RunUntil(() => b.isWorking() && b.getTimeToCompleteWorking() > 0), "upgrade not started");
	}

	/// <summary>Taps the mini modal's button (its simple or its priced one).</summary>
	static void ConfirmMiniModal()
	{
		MiniModal mo = Modal("miniModal").GetComponent<MiniModal>();
		// Every button type other than simple, such as credits, uses the priced button.
		GameObject button = mo.getGO(mo.buttonType == MiniModal.MiniModalButtonType.simple ? "Buttons/SimpleButton" : "Buttons/CurrencyButton");
		Click(button);
	}

	/// <summary>The program closed and started again: engine and game objects gone, the saved data kept.</summary>
	static void Relaunch()
	{
		// Engine objects and loaded levels go; server users stay as they are.
		EngineLoop.Reset();
		// Reads the saved preferences back, as a fresh start would.
		PlayerPrefs.Reload();
		// Each getInstance afterwards builds a fresh object, so tests must fetch models again
		// after a relaunch, as they do with MasterBuilder.
		ClearSingletons();
	}

	// ---------------------------------------------------------------- HQ camera intro

	[Fact]
	public void OnAFreshStartTheCameraFliesInTheBackdropFadesAndUnreadPushMessagesShow()
	{
		StartGame();
		MainMenuCameraManager cm = Camera.main.GetComponent<MainMenuCameraManager>();
		// No previous scene marks a fresh start, the case where the camera starts away from its
		// target.
		Assert.Equal(MenuScenesManager.Scene.none, MenuScenesManager.getInstance().getPreviousScene());
		Assert.False(Near(cm.transform.position, cm.StartTargetTransform.position));
		// The unread count arrives as a string message on the plugin's object.
		Go("NotificationPlugin").SendMessage("setNumOfMessageUnread", "2");

		// 3.2 seconds covers the whole flight.
		EngineLoop.RunFor(3.2f);
		// Arrived at the start target, the backdrop sprite is switched off and the unread messages
		// are asked for through a Java call.
		Assert.True(Near(cm.transform.position, cm.StartTargetTransform.position));
		Assert.False(cm.bgSprite.gameObject.activeSelf);
		Assert.Contains(AndroidJavaClass.calls, c => c.EndsWith(".getAndShowMessageUnread"));
	}

	/// <summary>
	/// The counterpart of the fresh start: coming back from a room asks for no unread messages even
	/// when some are waiting.
	/// </summary>
	[Fact]
	public void BackFromARoomTheCameraFliesInFromThatRoom()
	{
		StartGame();
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.garage);
		Assert.True(RunUntil(() => Application.loadedLevelName == "garage"));
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && MenuCameraManager.getInstance() != null));
		// Set before the first frame of the returned menu, so the menu sees two unread messages
		// from its start.
		NotificationPlugin.numOfMessageUnread = 2;
		EngineLoop.Frame();

		MainMenuCameraManager cm = (MainMenuCameraManager)MenuCameraManager.getInstance();
		// On the first frame the camera is within 1 unit of the garage target, where it flies
		// from.
		Assert.True((cm.transform.position - cm.GarageTargetTransform.position).magnitude < 1f);
		EngineLoop.RunFor(3.2f);
		Assert.True(Near(cm.transform.position, cm.StartTargetTransform.position));
		// Unlike the fresh start, no unread-messages call is made despite the count of 2.
		Assert.DoesNotContain(AndroidJavaClass.calls, c => c.EndsWith(".getAndShowMessageUnread"));
	}

	// ---------------------------------------------------------------- Selecting, the model by level

	[Fact]
	public void TappingABuildingSelectsItAndFillsTheBottomBar()
	{
		StartGame();
		GarageBuilding garage = Go("Garage").GetComponent<GarageBuilding>();
		DriverTrainingsBuilding training = Go("DriverTrainings").GetComponent<DriverTrainingsBuilding>();
		Click(garage.gameObject);
		// The status light marks the selected building.
		Assert.True(garage.statusLight.activeSelf);
		// With a description "Garage" and a level word "Level", the label reads "Garage (level
		// 1)".
		Assert.Equal(Translate.l("building.garage.description") + " (" + Translate.l("building.level").ToLower() + " 1)", Part("BuildingLabel").GetComponent<UILabel>().text);
		Assert.True(Part("1BuildingDetailsButton").activeSelf);
		Assert.True(Part("2BuildingUpgradeButton").activeSelf);
		Assert.Equal(Utils.formatCurrency(MasterBuilder.getInstance().Garage.getUpgradeCost()), Part("2BuildingUpgradeButton/Money/Amount").GetComponent<UILabel>().text);
		// The skip button only shows while a job is running.
		Assert.False(Part("3BuildingSkipButton").activeSelf);

		// Another building takes the selection; tapping it again clears it.
		Click(training.gameObject);
		// Only one building holds the selection at a time.
		Assert.False(garage.statusLight.activeSelf);
		Assert.True(training.statusLight.activeSelf);
		Assert.StartsWith(Translate.l("building.training.description"), Part("BuildingLabel").GetComponent<UILabel>().text);
		Click(training.gameObject);
		Assert.False(training.statusLight.activeSelf);
		// activeInHierarchy, since clearing the selection can hide the bar around the label while
		// the label itself stays active.
		Assert.False(Part("BuildingLabel").activeInHierarchy);
	}

	[Fact]
	public void EachBuildingShowsTheModelOfItsLevelAndTheTopLevelOffersNoUpgrade()
	{
		StartGame();
		GameObject garage = Go("Garage/Structure");
		// Instantiated models carry Unity's "(Clone)" suffix, one model per level.
		Assert.NotNull(garage.transform.FindChild("garage_lv1(Clone)"));
		Renderer model = garage.transform.FindChild("garage_lv1(Clone)").GetComponent<Renderer>();
		BuildingsUpgrade up = garage.GetComponent<BuildingsUpgrade>();
		// Each level model has its own lightmap.
		Assert.Equal("garage_lightmap_lv1", LightmapSettings.lightmaps[model.lightmapIndex].lightmapFar.name);
		// The base plane uses the lightmap right after the model's.
		Assert.Equal(model.lightmapIndex + 1, up.basePlane.GetComponent<Renderer>().lightmapIndex);
		// The maxlv1 and minlv2 children switch with the level: level 1 shows maxlv1, level 3
		// shows minlv2.
		Assert.True(garage.transform.FindChild("maxlv1").gameObject.activeSelf);
		Assert.False(garage.transform.FindChild("minlv2").gameObject.activeSelf);

		// Levels come from the server at the next start.
		OnServer(u => { u.Buildings["QRGarage"].Level = 3; u.Buildings["QRGymDrivers"].Level = 5; });
		// The new levels only reach the client through the login of the next start.
		Relaunch();
		StartGame();
		garage = Go("Garage/Structure");
		Assert.NotNull(garage.transform.FindChild("garage_lv3(Clone)"));
		// The level 1 model is gone, not just hidden.
		Assert.Null(garage.transform.FindChild("garage_lv1(Clone)"));
		Assert.True(garage.transform.FindChild("minlv2").gameObject.activeSelf);
		Assert.False(garage.transform.FindChild("maxlv1").gameObject.activeSelf);
		Assert.NotNull(Go("DriverTrainings/Structure").transform.FindChild("training_lv5(Clone)"));
		Click(Go("DriverTrainings"));
		// At level 5, which this test treats as the top, the bar offers no upgrade.
		Assert.False(Part("2BuildingUpgradeButton").activeSelf);
	}

	// ---------------------------------------------------------------- Entering the rooms

	[Theory]
	[InlineData("Garage", MenuScenesManager.Scene.garage)]
	[InlineData("DriverTrainings", MenuScenesManager.Scene.trainingRoom)]
	[InlineData("TalentScout", MenuScenesManager.Scene.talentScoutRoom)]
	public void EnteringABuildingFliesTheCameraThereAndLoadsItsRoom(string building, MenuScenesManager.Scene room)
	{
		StartGame();
		// Lets the intro flight end first, so the flight to the building does not overlap it.
		EngineLoop.RunFor(3f);
		MainMenuCameraManager cm = Camera.main.GetComponent<MainMenuCameraManager>();
		Click(Go(building));
		Click(Part("1BuildingDetailsButton"));
		// The scene switch comes within 5; the backdrop has faded in above 0.9 by then.
		Assert.True(RunUntil(() => MenuScenesManager.getInstance().getCurrentScene() == room, 5));
		Assert.True(cm.bgSprite.alpha > 0.9f);
		// The level name equals the enum name, so the enum's ToString must match the level.
		Assert.True(RunUntil(() => Application.loadedLevelName == room.ToString()));
	}

	// ---------------------------------------------------------------- Upgrading, skipping

	[Fact]
	public void AnUpgradeIsPaidOnTheServerAndTimedByTheClock()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		// Captured before the tap, to compare after payment.
		int cost = g.getUpgradeCost(), time = g.getUpgradeTime(), money = MUser.getInstance().Money;
		Click(Go("Garage"));
		Click(Part("2BuildingUpgradeButton"));
		UpgradeModalMain mo = Modal("upgradeBuilding").GetComponent<UpgradeModalMain>();
		Assert.Equal(Utils.formatCurrency(cost, 0), mo.getLabel("TimingPriceCont/__priceLabel").text);
		Assert.Equal(Utils.formatTimeSeconds(time), mo.getLabel("TimingPriceCont/__timeLabel").text);
		Click(mo.getGO("Button"));
		Assert.True(RunUntil(() => g.isWorking() && g.getTimeToCompleteWorking() > 0));

		Assert.Null(Modal("upgradeBuilding"));
		// Paid at once, on the client and on the server alike.
		Assert.Equal(money - cost, MUser.getInstance().Money);
		Assert.Equal(money - cost, FromServer(u => u.Money));
		// Two seconds of slack for time passing between the server's start and this read.
		Assert.InRange(g.getTimeToCompleteWorking(), time - 2, time);
		Assert.False(Part("2BuildingUpgradeButton").activeSelf);
		Assert.True(Part("3BuildingSkipButton").activeSelf);
		// Two seconds on the level is still 1: it rises only when the job ends.
		EngineLoop.RunFor(2f);
		Assert.True(g.isWorking());
		Assert.Equal(1, g.Level);
		// While working, the skip button shows the skip cost in credits.
		Assert.Equal(Utils.formatCurrency(g.getUpgradeSkipCost()), Part("3BuildingSkipButton/Money").GetComponent<UILabel>().text);
	}

	[Fact]
	public void AnUpgradeIsRefusedWhileItsWorkersAreBusyAndOpensTheStoreWhenMoneyIsShort()
	{
		// Two buildings are kept busy through their workers: an engine upgrade for the garage and
		// a driver being hired for the scout office; money is cut to 100.
		StartGame();
		long now = GameServer.Clock.Now();
		OnServer(u => {
			GameServer.Component engine = u.Components["Engine"];
			// A copy of the engine's skills with power raised to 2 is the upgrade target.
			engine.UpgradeTo = new Dictionary<string, int>(engine.Skills) { ["power"] = 2 };
			engine.UpgradeDuration = 600;
			engine.UpgradeEnd = now + 600;
			u.Hiring = new GameServer.Driver { Id = 999, Level = 2 };
			u.Hiring.ResetSessions();
			u.HiringDuration = 600;
			u.HiringEnd = now + 600;
			u.Money = 100;
		});
		// The client only sees the busy workers after this login.
		Resync();
		foreach (string building in new[] { "Garage", "TalentScout" }) {
			Click(Go(building));
			Click(Part("2BuildingUpgradeButton"));
			// A busy building opens no upgrade window, only the mini modal with the wait message.
			Assert.Null(Modal("upgradeBuilding"));
			Assert.Equal("alert.upgrading.mustWaitUpgrade", Modal("miniModal").GetComponent<MiniModal>().text);
			ConfirmMiniModal();
			Assert.Null(Modal("miniModal"));
		}

		// Short of money: the store opens on its money tab and nothing is sent.
		Click(Go("DriverTrainings"));
		Click(Part("2BuildingUpgradeButton"));
		// The training building is idle, so its window opens; confirming with 100 money opens the
		// store instead.
		Click(Modal("upgradeBuilding").GetComponent<UpgradeModalMain>().getGO("Button"));
		EngineLoop.RunFor(0.5f);
		GameObject store = Modal("buyModal");
		Assert.True(store != null && store.activeSelf);
		// No job starts and the server money stays at 100: nothing was sent.
		Assert.False(MasterBuilder.getInstance().GymDriver.isWorking());
		Assert.Equal(100, FromServer(u => u.Money));
		// The store is on top of the modal stack.
		Assert.Equal(store.GetComponent<ModalWindow>(), ModalManager.getInstance().getLast());

		// A pack the billing does not pay: the alert shows over the store.
		Click(store.GetComponent<BuyModalMain>().itemsList.transform.GetChild(0).FindChild("BuyButton").gameObject);
		// The first pack's purchase fails here, so the failure alert comes within 2.
		Assert.True(RunUntil(() => Modal("miniModal") != null, 2));
		Assert.Equal("market.purchaseFailed", Modal("miniModal").GetComponent<MiniModal>().text);
		Assert.True(Modal("miniModal").activeSelf);

		// The alert's button, then the store's close button: the HQ is back.
		ConfirmMiniModal();
		// Confirming the alert leaves the store open under it.
		Assert.True(store.activeSelf);
		TapClose(store.GetComponent<ModalWindow>());
		EngineLoop.RunFor(0.4f);
		// After the store closes the modal stack is empty, the badges show again, taps reach the
		// scene and the backdrop is back at alpha 0 to two decimal places.
		Assert.Null(ModalManager.getInstance().getLast());
		Assert.True(Notifications().activeSelf);
		Assert.True(Camera.main.GetComponent<UICamera>().enabled);
		Assert.Equal(0f, MenuCameraManager.getInstance().bgSprite.alpha, 2);
	}

	[Fact]
	public void SkippingAnUpgradeWithCreditsFinishesItAtOnce()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		// The skip cost is read while the job runs, before the tap changes it.
		int skip = g.getUpgradeSkipCost(), credits = MUser.getInstance().Credits;
		Click(Part("3BuildingSkipButton"));
		Assert.True(RunUntil(() => !g.isWorking(), 5));
		Assert.Equal(2, g.Level);
		Assert.Equal(credits - skip, MUser.getInstance().Credits);
		Assert.Equal(credits - skip, FromServer(u => u.Credits));
		// The skip ends the job on the server too, at level 2.
		Assert.Equal(2, FromServer(u => u.Buildings["QRGarage"].Level));
		// Finishing by a skip records the event as True; an upgrade that ended during a restart
		// records False further down.
		Assert.Contains(AmazonInsights.recordedEvents, e => e.Key == "upgradedGarage" && e.Value.Value == "True");
	}

	[Fact]
	public void WithCreditsShortTheSkipOpensTheStoreFromTheBarAndFromTheBadge()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		// Credits are cut on the server after the job starts, then pulled in by the login.
		OnServer(u => u.Credits = 0);
		Resync();

		// From the bar, the skip goes straight to the store.
		Click(Part("3BuildingSkipButton"));
		GameObject store = Modal("buyModal");
		Assert.True(store != null && store.activeSelf);
		TapClose(store.GetComponent<ModalWindow>());
		EngineLoop.Frame();

		// From the badge, a priced mini modal comes first, and its button opens the store.
		Click(Badge<ProgressNotification>().gameObject);
		Assert.Equal(g.getUpgradeSkipCost(), Modal("miniModal").GetComponent<MiniModal>().price);
		ConfirmMiniModal();
		EngineLoop.Frame();
		store = Modal("buyModal");
		Assert.True(store != null && store.activeSelf);
		Assert.Null(Modal("miniModal"));
		// Neither path stops the running job.
		Assert.True(g.isWorking());
	}

	// ---------------------------------------------------------------- The end of an upgrade

	[Fact]
	public void WhenAnUpgradeEndsTheBuildingLevelsUpWithSoundAlertAndItsNextModel()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		// The server counts whole seconds: 2 leave the game at least one to finish the work itself.
		ServerJobsEndIn(2);
		// The game ends the job within 5 once the server's end is two seconds away.
		Assert.True(RunUntil(() => !g.isWorking(), 5));

		Assert.Equal(2, g.Level);
		Assert.Equal("completeNotificationPopup", SoundManager.getInstance().getSFXPlayer().clip.name);
		// Exactly one alert, the finish message.
		Assert.Equal(new[] { g.getFinishString() }, g.Alerts.ToArray());
		// The done badge counts the alerts: 1 here.
		Assert.Equal("1", Badge<CompleteNotification>().getLabel("Label").text);
		Assert.StartsWith(Translate.l("building.garage.description"), Part("BuildingLabel").GetComponent<UILabel>().text);
		// The garage is still selected, so the bar goes back to the upgrade button and hides the
		// skip.
		Assert.True(Part("2BuildingUpgradeButton").activeSelf);
		Assert.False(Part("3BuildingSkipButton").activeSelf);

		// The next model punches in (checked first: waiting on the server runs frames for real time).
		EngineLoop.RunFor(0.5f);
		Transform structure = Go("Garage/Structure").transform;
		Assert.Null(structure.FindChild("garage_lv1(Clone)"));
		// The level 2 model comes with an iTween, the punch-in animation.
		Assert.NotNull(structure.FindChild("garage_lv2(Clone)").GetComponent<iTween>());
		Assert.True(structure.FindChild("minlv2").gameObject.activeSelf);
		// The server record shows the level raised and no end time left, within 3.
		Assert.True(RunUntil(() => FromServer(u => u.Buildings["QRGarage"].Level) == 2 && FromServer(u => u.Buildings["QRGarage"].UpgradeEnd) == 0, 3));
	}

	[Fact]
	public void WhenTheScoutOfficeIsUpgradedTheScoutProposesDriversFromMoreSchools()
	{
		StartGame();
		MTalentScout scout = MTalentScout.getInstance();
		// The dragon school's last proposal, kept to compare identity after the upgrade.
		MDriver before = scout.LastCiroScouting[MDriver.Schools.Dragon];
		// At level 1 one school is open.
		Assert.Equal(1, scout.LastScoutingContains.Values.Count(open => open));
		MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
		StartUpgrade("TalentScout", office);
		Click(Part("3BuildingSkipButton"));
		Assert.True(RunUntil(() => !office.isWorking(), 5));

		Assert.Equal(2, office.Level);
		// Level 2 opens a second school, in line with the schools table in the building rules test
		// below.
		Assert.Equal(2, scout.LastScoutingContains.Values.Count(open => open));
		// NotSame: a new proposal object replaced the old one, not just changed values.
		Assert.NotSame(before, scout.LastCiroScouting[MDriver.Schools.Dragon]);
	}

	// ---------------------------------------------------------------- The gate

	[Theory]
	[InlineData("QuickRaceButton", "quick_race")]
	[InlineData("DuelButton", "duel_levelSelection")]
	public void TheGateOpensTheRaceModesAndEachFliesToTheGateThenLoadsItsScene(string button, string scene)
	{
		StartGame();
		// Lets the intro flight end first.
		EngineLoop.RunFor(3f);
		Click(Go("Gate"));
		// Closing the modes modal leaves no modal open.
		TapClose(Modal("gate").GetComponent<ModalWindow>());
		Assert.Null(ModalManager.getInstance().getLast());
		Click(Go("Gate"));
		GameObject modes = Modal("gate");
		Assert.True(modes != null && modes.activeSelf);
		Click(modes.transform.FindChild(button).gameObject);
		// Picking a mode closes the modal and hides the badges before the flight.
		Assert.Null(Modal("gate"));
		Assert.False(Notifications().activeSelf);
		Transform camera = Camera.main.transform, target = Go("Gate").GetComponent<GateBuilding>().cameraTarget;
		Assert.True(RunUntil(() => Near(camera.position, target.position), 5));
		// The scene only changes after the camera reaches the gate target.
		Assert.Equal(MenuScenesManager.Scene.mainmenu, MenuScenesManager.getInstance().getCurrentScene());
		Assert.True(RunUntil(() => MenuScenesManager.getInstance().getCurrentScene().ToString() == scene, 5));
		// The scene name equals the level name.
		Assert.True(RunUntil(() => Application.loadedLevelName == scene));
	}

	[Fact]
	public void TheGateFirstChecksTheDriversEnergyThenTheCarThenARepair()
	{
		StartGame();
		// The checks come in order: a tired driver first, then the car's condition, then a running
		// repair.
		long now = GameServer.Clock.Now();
		// The driver's condition is set to 10 at the current time.
		OnServer(u => u.Driver.SetCondition(10, now));
		Resync();
		Click(Go("Gate"));
		MiniModal mo = Modal("miniModal").GetComponent<MiniModal>();
		// For the tired driver the gate offers a credits refill priced at the full energy cost.
		Assert.Equal(MiniModal.MiniModalButtonType.credits, mo.buttonType);
		Assert.Equal(MTalentScout.getInstance().getDriver().getCreditsToTotalEnergy(), mo.price);
		TapClose(mo.GetComponent<ModalWindow>());
		Assert.True(RunUntil(() => Modal("miniModal") == null, 3));

		// The driver is back to 100, so the check reaches the car, whose parts are now at 10.
		OnServer(u => {
			u.Driver.SetCondition(100, now);
			foreach (GameServer.Component c in u.Car) c.Condition = 10;
		});
		Resync();
		Click(Go("Gate"));
		Assert.Equal("alert.racecheck.conditionComponent.Car", Modal("miniModal").GetComponent<MiniModal>().text);
		ConfirmMiniModal();
		Assert.True(RunUntil(() => Modal("miniModal") == null, 3));

		// Parts at 80 pass the car check, so the running repair is what stops the race.
		OnServer(u => {
			foreach (GameServer.Component c in u.Car) {
				c.Condition = 80;
				u.RepairStart[c.Type] = 80;
			}
			u.RepairDuration = 600;
			u.RepairEnd = now + 600;
		});
		Resync();
		// A second on, the repair the server runs keeps the car's condition (it goes on from 80).
		EngineLoop.RunFor(1.1f);
		Click(Go("Gate"));
		Assert.Equal("alert.racecheck.waitRepair", Modal("miniModal").GetComponent<MiniModal>().text);
		// No race modes open while the repair runs.
		Assert.Null(Modal("gate"));
	}

	// ---------------------------------------------------------------- HUD

	[Fact]
	public void TheHudShowsPlayerDriverCarAndMoneyAndCountsPaymentsDown()
	{
		StartGame();
		MUser user = MUser.getInstance();
		GameObject hud = GUIDataManager.getInstance().gameObject;
		Func<string, string> text = path => hud.transform.FindChild(path).GetComponent<UILabel>().text;
		// The name label joins nick and id, such as "Nick (ID: 12)".
		Assert.Equal(user.Nick + " (ID: " + user.Id + ")", text("TopCenterButtonWrapper/UserStatusWrapper/NameLabel"));
		Assert.Equal(Translate.l("user.lvl") + " 1", text("TopCenterButtonWrapper/UserStatusWrapper/LevelLabel"));
		Assert.Equal("100%", text("TopRightButtonWrapper/_1DriverStatusWrapper/StatusLabel"));
		// The driver's rest button only shows when energy is below full.
		Assert.False(hud.transform.FindChild("TopRightButtonWrapper/_1DriverStatusWrapper/repairButton").gameObject.activeSelf);
		Assert.Equal("100%", text("TopRightButtonWrapper/_2CarStatusWrapper/StatusLabel"));
		// A new player starts with 40000 money and 30 credits.
		Assert.Equal(Utils.formatCurrency(40000.0, 0), text("TopLeftButtonWrapper/CoinsWrapper/Label"));
		Assert.Equal(Utils.formatCurrency(30.0, 0), text("TopLeftButtonWrapper/CreditsWrapper/Label"));

		// The driver tires on the server: the energy bar follows within a second of the resync.
		OnServer(u => u.Driver.SetCondition(50, GameServer.Clock.Now()));
		Resync();
		// The energy label updates within a second of the login.
		EngineLoop.RunFor(1.1f);
		Assert.Equal("50%", text("TopRightButtonWrapper/_1DriverStatusWrapper/StatusLabel"));
		Assert.True(hud.transform.FindChild("TopRightButtonWrapper/_1DriverStatusWrapper/repairButton").gameObject.activeSelf);

		// A payment: the money label counts down to the new balance.
		StartUpgrade("Garage", MasterBuilder.getInstance().Garage);
		EngineLoop.RunFor(0.5f);
		string counting = text("TopLeftButtonWrapper/CoinsWrapper/Label");
		Assert.NotEqual(Utils.formatCurrency(40000.0, 0), counting);
		// Half a second after paying, the label is neither the old amount nor the new one: it is
		// counting down.
		Assert.NotEqual(Utils.formatCurrency(user.Money, 0), counting);
		EngineLoop.RunFor(2f);
		// Two seconds later it has reached the new balance.
		Assert.Equal(Utils.formatCurrency(user.Money, 0), text("TopLeftButtonWrapper/CoinsWrapper/Label"));
	}

	[Fact]
	public void TheHudMoneyCreditsAndProfileButtonsOpenTheStoreAndTheProfile()
	{
		StartGame();
		GameObject hud = GUIDataManager.getInstance().gameObject;
		Click(hud.transform.FindChild("TopLeftButtonWrapper/CoinsWrapper").gameObject);
		GameObject store = Modal("buyModal");
		Assert.True(store.activeSelf);
		// The coins button opens the store on its money packs; the first is 25000.
		Assert.Equal(Utils.formatCurrency(25000.0, 0), store.GetComponent<BuyModalMain>().itemsList.transform.GetChild(0).GetComponent<FinderBaseClass>().getLabel("amountLabel").text);
		TapClose(store.GetComponent<ModalWindow>());
		EngineLoop.Frame();

		Click(hud.transform.FindChild("TopLeftButtonWrapper/CreditsWrapper").gameObject);
		store = Modal("buyModal");
		// The credits button opens it on credit packs; the first is 50.
		Assert.Equal(Utils.formatCurrency(50.0, 0), store.GetComponent<BuyModalMain>().itemsList.transform.GetChild(0).GetComponent<FinderBaseClass>().getLabel("amountLabel").text);
		TapClose(store.GetComponent<ModalWindow>());
		EngineLoop.Frame();

		Click(hud.transform.FindChild("TopCenterButtonWrapper/UserStatusWrapper").gameObject);
		GameObject profile = Modal("userModal");
		Assert.True(profile.activeSelf);
		// The profile shows the same name and id as the HUD.
		Assert.Equal(MUser.getInstance().Nick + " (ID: " + MUser.getInstance().Id + ")", profile.GetComponent<UserModal>().getLabel("usernameLabel").text);
	}

	[Fact]
	public void TheHudDriverAndCarButtonsRestTheDriverAndRepairOrSkipTheRepairOfTheCar()
	{
		StartGame();
		long now = GameServer.Clock.Now();
		OnServer(u => {
			// Driver at 30 and car parts at 60, so both HUD buttons have work to do.
			u.Driver.SetCondition(30, now);
			foreach (GameServer.Component c in u.Car) c.Condition = 60;
		});
		Resync();
		// The garage data is refreshed and a second passes, so the HUD buttons match the new
		// state.
		GUIDataManager.getInstance().refreshGarageData();
		EngineLoop.RunFor(1.1f);
		GameObject hud = GUIDataManager.getInstance().gameObject;
		int credits = MUser.getInstance().Credits;
		// The refill price is read before paying it.
		int rest = MTalentScout.getInstance().getDriver().getCreditsToTotalEnergy();
		Click(hud.transform.FindChild("TopRightButtonWrapper/_1DriverStatusWrapper/repairButton").gameObject);
		ConfirmMiniModal();
		// Resting fills the driver's energy, paid in credits on the server.
		Assert.True(RunUntil(() => MTalentScout.getInstance().getDriver().isMaxEnergy(), 3));
		Assert.Equal(credits - rest, FromServer(u => u.Credits));

		int money = MUser.getInstance().Money, repair = ChiefMechanic.getInstance().getCurrentCar().getRepairCost();
		Click(hud.transform.FindChild("TopRightButtonWrapper/_2CarStatusWrapper/repairButton").gameObject);
		// The repair confirm uses the same window type as the upgrade.
		UpgradeModalMain mo = Modal("confirmRepair").GetComponent<UpgradeModalMain>();
		Click(mo.getGO("Button"));
		MHandyMan handyman = ChiefMechanic.getInstance().getHandyman();
		// The repair runs on the handyman as a timed job, paid in money.
		Assert.True(RunUntil(() => handyman.isWorking() && handyman.getTimeToCompleteWorking() > 0, 3));
		Assert.Equal(money - repair, FromServer(u => u.Money));
		GameObject skip = hud.transform.FindChild("TopRightButtonWrapper/_2CarStatusWrapper/skipButton").gameObject;
		// While the repair runs the car's skip button shows.
		Assert.True(skip.activeSelf);

		Click(skip);
		ConfirmMiniModal();
		// Skipping ends the repair at full condition, and the server keeps no end time.
		Assert.True(RunUntil(() => !handyman.isWorking() && ChiefMechanic.getInstance().getCurrentCar().isMaxCondition(), 5));
		Assert.True(FromServer(u => u.RepairEnd) == 0);
	}

	// ---------------------------------------------------------------- Badges

	[Fact]
	public void AProgressBadgeShowsTheWorkLeftAndItsTapSkipsItForCredits()
	{
		StartGame();
		MGymDriver gym = MasterBuilder.getInstance().GymDriver;
		StartUpgrade("DriverTrainings", gym);
		DriverTrainingsBuilding training = Go("DriverTrainings").GetComponent<DriverTrainingsBuilding>();
		ProgressNotification badge = Badge<ProgressNotification>();
		EngineLoop.RunFor(1.1f);
		// After a tick the badge shows the time left, formatted as seconds.
		Assert.Equal(Utils.formatTimeSeconds(gym.getTimeToCompleteWorking()), badge.getLabel("Label").text);
		Assert.Equal("upgrade_building", badge.getSprite("Sprite").spriteName);
		// The badge follows the building's progress point on screen.
		Assert.Same(training.progressPosition.transform, badge.GetComponent<UIFollowTarget>().target);
		// The building's tooltip stays hidden while a badge is over it.
		Assert.False(training.toolTip.activeSelf);

		int credits = MUser.getInstance().Credits, skip = gym.getUpgradeSkipCost();
		Click(badge.gameObject);
		// Tapping the badge asks for the skip price in a mini modal.
		Assert.Equal(skip, Modal("miniModal").GetComponent<MiniModal>().price);
		ConfirmMiniModal();
		Assert.True(RunUntil(() => !gym.isWorking(), 5));
		EngineLoop.Frame();
		// One frame after the job ends the progress badge is gone.
		Assert.Null(Badge<ProgressNotification>());
		Assert.Equal(credits - skip, FromServer(u => u.Credits));
	}

	[Fact]
	public void ADoneBadgeCountsFinishedWorkAndItsTapShowsTheMessageAndClearsTheAlert()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		Click(Part("3BuildingSkipButton"));
		Assert.True(RunUntil(() => !g.isWorking(), 5));
		GarageBuilding garage = Go("Garage").GetComponent<GarageBuilding>();
		CompleteNotification badge = Badge<CompleteNotification>();
		// The count is 1 and the tooltip stays hidden under the badge.
		Assert.Equal("1", badge.getLabel("Label").text);
		Assert.False(garage.toolTip.activeSelf);

		Click(badge.gameObject);
		HUDText hudText = MyGPTHUDRoot.go.GetComponentInChildren<HUDText>();
		// Tapping shows the finish message as floating HUD text.
		Assert.Equal(g.getFinishString(), hudText.GetComponentInChildren<UILabel>().text);
		// Reading the message clears the alert right away.
		Assert.Empty(g.Alerts);
		EngineLoop.Frame();
		// The badge goes on the next frame and the tooltip comes back.
		Assert.Null(Badge<CompleteNotification>());
		Assert.True(garage.toolTip.activeSelf);
	}

	[Fact]
	public void AnUnreadDoneBadgeOutlivesOpeningTheUpgradeWindowAndLeavingTheHq()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		Click(Part("3BuildingSkipButton"));
		Assert.True(RunUntil(() => !g.isWorking(), 5));
		// The bar's upgrade button, after the upgrade, opens the next level's window; closing it
		// must not count as reading the alert.
		Click(Part("2BuildingUpgradeButton"));
		TapClose(Modal("upgradeBuilding").GetComponent<ModalWindow>());
		EngineLoop.Frame();

		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.trainingRoom);
		Assert.True(RunUntil(() => Application.loadedLevelName == "trainingRoom"));
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && NotificationManager.getInstance() != null));
		EngineLoop.RunFor(0.2f);
		// The alert was kept in the model through the room trip, so the rebuilt badge shows 1
		// again.
		Assert.Equal("1", Badge<CompleteNotification>().getLabel("Label").text);
	}

	[Fact]
	public void ASimpleDoneBadgeShowsEachMessageForTwoSecondsAndHidesWhenEmpty()
	{
		StartGame();
		SimpleCompleteNotification badge = null;
		// The badge is built with the Label child it needs, inside the engine loop.
		EngineLoop.Build(() => {
			GameObject go = new GameObject("SimpleBadge");
			Scenes.Add<UILabel>(go, "Label");
			badge = go.AddComponent<SimpleCompleteNotification>();
		});
		int left = -1;
		// The event passes the number of messages still waiting.
		badge.onClickEvent += n => left = n;
		// addMessage returns the badge, so calls chain.
		badge.addMessage(1, "first").addMessage(2, "second");
		Assert.Equal("2", badge.getLabel("Label").text);

		Click(badge.gameObject);
		// The first tap shows the oldest message and leaves one waiting.
		Assert.Equal(1, left);
		UILabel shown = badge.tooltip.GetComponent<UILabel>();
		Assert.Equal("first", shown.text);
		EngineLoop.RunFor(1.9f);
		// At 1.9 seconds the message is still fully shown, as it stays for two.
		Assert.Equal(1f, shown.alpha);
		Click(badge.gameObject);
		Assert.Equal(0, left);
		// With no messages left the badge hides.
		Assert.False(badge.gameObject.activeSelf);

		// A later message shows the badge again.
		badge.addMessage(3, "third");
		// Adding a message shows it again, with a count of 1.
		Assert.True(badge.gameObject.activeSelf);
		Assert.Equal("1", badge.getLabel("Label").text);
	}

	// ---------------------------------------------------------------- Models

	[Fact]
	public void AnUpgradeOutlivesARestartAndOneThatEndedMeanwhileIsReportedAtTheNextStart()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		// The finish time, kept to compare after the restart.
		long finish = g.getFinishWorkingTimestamp();

		Relaunch();
		StartGame();
		g = MasterBuilder.getInstance().Garage;
		Assert.True(g.isWorking());
		// Two seconds of slack either way for the timestamp's rounding over the login.
		Assert.InRange(g.getFinishWorkingTimestamp(), finish - 2, finish + 2);
		// A running job gets its progress badge again at start.
		Assert.NotNull(Badge<ProgressNotification>());

		// The job's end moved one second into the past, as if it ended while the program was
		// closed.
		OnServer(u => u.Buildings["QRGarage"].UpgradeEnd = GameServer.Clock.Now() - 1);
		Relaunch();
		StartGame();
		g = MasterBuilder.getInstance().Garage;
		Assert.False(g.isWorking());
		Assert.Equal(2, g.Level);
		// The job that ended while closed is reported at start with a done badge.
		Assert.Equal("1", Badge<CompleteNotification>().getLabel("Label").text);
		Assert.Null(Badge<ProgressNotification>());
		EngineLoop.RunFor(0.5f);
		// The next model still punches in.
		Assert.NotNull(Go("Garage/Structure").transform.FindChild("garage_lv2(Clone)").GetComponent<iTween>());
		Assert.Contains(AmazonInsights.recordedEvents, e => e.Key == "upgradedGarage" && e.Value.Value == "False");
	}

	[Fact]
	public void AResyncWhileWorkingKeepsOneTickASecond()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		StartUpgrade("Garage", g);
		// Two logins in a row while the job runs; neither should add a second timer.
		Resync();
		Resync();
		// One settling second before counting.
		EngineLoop.RunFor(1.1f);
		int ticks = 0;
		g.onWorkingEvent += w => ticks++;
		EngineLoop.RunFor(3f);
		// Over 3 seconds, one tick a second gives 2 or 3 ticks, depending on where counting
		// starts.
		Assert.InRange(ticks, 2, 3);
	}

	// A job started by the worker itself runs its whole time, not just to the next tick.
	[Fact]
	public void AStartedJobRunsItsWholeTime()
	{
		StartGame();
		MGarage g = MasterBuilder.getInstance().Garage;
		// Started on the model itself, with no server involved.
		g.startWorking();
		EngineLoop.RunFor(1.1f);
		Assert.True(g.isWorking());
		// After a second it still runs, with nearly its full time left.
		Assert.InRange(g.getTimeToCompleteWorking(), g.getUpgradeTime() - 2, g.getUpgradeTime());
	}

	[Fact]
	public void BuildingsCostMoreAndAllowMoreAtEachLevelAsTheServerCharges()
	{
		// Fresh models, outside any scene.
		MGarage garage = new MGarage();
		MGymDriver gym = new MGymDriver();
		MScoutOffice office = new MScoutOffice();
		// Per-level caps, indexed by level - 1: level 3 reads caps[2] = 10 and schools[2] = 3.
		int[] caps = { 3, 6, 10, 14, 20 };
		int[] schools = { 1, 2, 3, 3, 4 };
		int lastCost = 0, lastTime = 0;
		for (int level = 1; level <= MBuilding.MAX_STRUCTURE_LEVEL; level++) {
			garage.Level = gym.Level = office.Level = level;
			// Cost and time match the server's rules at each level.
			Assert.Equal(GameServer.Rules.BuildingCost(level), garage.getUpgradeCost());
			Assert.Equal(GameServer.Rules.BuildingTime(level), gym.getUpgradeTime());
			Assert.Equal(garage.getUpgradeCost(), office.getUpgradeCost());
			// Both rise strictly from level to level.
			Assert.True(garage.getUpgradeCost() > lastCost && garage.getUpgradeTime() > lastTime);
			lastCost = garage.getUpgradeCost();
			lastTime = garage.getUpgradeTime();
			Assert.Equal(caps[level - 1], garage.getMaxComponentLevel());
			Assert.Equal(caps[level - 1], gym.getMaxDriverLevel());
			Assert.Equal(schools[level - 1], office.getAvailableSchools().Count);
			// The age range for improving drivers stays valid at each level.
			Assert.True(office.getImproveMinAge() <= office.getImproveMaxAge());
		}
		garage.Level = 9;
		// A level above the top is held at MAX_STRUCTURE_LEVEL.
		Assert.Equal(MBuilding.MAX_STRUCTURE_LEVEL, garage.Level);
		// A building at the top level that is not working has a skip cost of 0.
		Assert.Equal(0, garage.getUpgradeSkipCost());
	}

	[Fact]
	public void ALoginTakesTheServersBuildingsDriverCarAndTheirTimers()
	{
		// Every kind of timer is started on the server, so one login must take them all.
		StartGame();
		long now = GameServer.Clock.Now();
		OnServer(u => {
			u.Buildings["QRGarage"].Level = 3;
			GameServer.Building gym = u.Buildings["QRGymDrivers"];
			gym.UpgradeDuration = 1000;
			// The gym job is half done, with 500 of 1000 seconds left.
			gym.UpgradeEnd = now + 500;
			u.Hiring = new GameServer.Driver { Id = 999, Name = "Ada", Level = 2 };
			u.Hiring.ResetSessions();
			u.HiringDuration = 600;
			u.HiringEnd = now + 300;
			GameServer.Component engine = u.Components["Engine"];
			engine.UpgradeTo = new Dictionary<string, int>(engine.Skills) { ["power"] = 2 };
			engine.UpgradeDuration = 400;
			engine.UpgradeEnd = now + 200;
			foreach (GameServer.Component c in u.Car) {
				c.Condition = 70;
				u.RepairStart[c.Type] = 70;
			}
			u.RepairDuration = 150;
			u.RepairEnd = now + 100;
			u.Driver.SetCondition(50, now);
		});
		// One login brings it all in.
		Resync();

		MasterBuilder mb = MasterBuilder.getInstance();
		ChiefMechanic cm = ChiefMechanic.getInstance();
		MTalentScout scout = MTalentScout.getInstance();
		Assert.Equal(3, mb.Garage.Level);
		// Level 3 with no end time set, so the garage is idle.
		Assert.False(mb.Garage.isWorking());
		// Each window allows up to three seconds for time passing since the server values were
		// set.
		Assert.InRange(mb.GymDriver.getTimeToCompleteWorking(), 497, 500);
		Assert.InRange(mb.GymDriver.getWorkingPercentage(), 0f, 100f);
		Assert.InRange(scout.getTimeToCompleteWorking(), 297, 300);
		Assert.Equal("Ada", scout.CurrentSearchingDriver.Name);
		Assert.InRange(cm.getMechanicByType(MQRComponent.CompType.Engine).getTimeToCompleteWorking(), 197, 200);
		Assert.InRange(cm.getHandyman().getTimeToCompleteWorking(), 97, 100);
		// The driver's condition, set to 50, read within one point.
		Assert.InRange(scout.getDriver().Condition, 49f, 51f);

		// The server has nothing running any more: the timers stop.
		OnServer(u => {
			u.Buildings["QRGymDrivers"].UpgradeEnd = 0;
			u.Hiring = null;
			u.Components["Engine"].UpgradeTo = null;
			u.Components["Engine"].UpgradeEnd = 0;
			u.RepairEnd = 0;
		});
		Resync();
		// With nothing running on the server, the login stops every timer.
		Assert.False(mb.GymDriver.isWorking() || scout.isWorking() || cm.isUpgrading() || cm.isRepairing());
		// The percentage goes back to 0.
		Assert.Equal(0f, mb.GymDriver.getWorkingPercentage());
	}
}
