/*
 * Drives the game from its splash scene with sent messages and engine-loop time, then checks
 * settings, Facebook login and invites, tutorials, sound and push notifications against the UI and
 * the server's user record. The constructor gives each test a Facebook user with a random id,
 * quality level 2 and empty Android-call and analytics logs, and Dispose puts the same shared
 * state back. StartGame has to run before the other helpers, because they look up singletons and
 * objects that only exist once the main menu is loaded. Server data is read under a lock on
 * ServerStandIn.Game and matched by the client's current MUser id.
 */
using System;
using System.Linq;
using common.model;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Settings, Facebook (through the Prime31 stand-in), the tutorials, sound
/// and push notifications, from the program's start against the game server stand-in.
/// </summary>
public class SocialTests : GameTest, IDisposable
{
	public SocialTests()
	{
		NewProcess();
		// The id is "fb" followed by the first 12 hex digits of a new Guid, 14 characters in all,
		// so each test logs in with a Facebook id no other test has linked to a player.
		FacebookStandInUser.current = new FacebookStandInUser { id = "fb" + Guid.NewGuid().ToString("N").Substring(0, 12) };
		// Level 2 is what the settings test expects the popup to show as
		// "options.graphicsLevel.high", and the level it expects to stay in force until a
		// relaunch.
		QualitySettings.SetQualityLevel(2);
		// Both logs are cleared so that Contains, DoesNotContain and recordedEvents[0] see only
		// what this test caused.
		AndroidJavaClass.calls.Clear();
		AmazonInsights.recordedEvents.Clear();
	}

	/// <summary>Other tests find the Facebook stand-in and the quality as the program starts them.</summary>
	void IDisposable.Dispose()
	{
		NewProcess();
		// A default user without the random id, so a later test that skips this constructor does
		// not inherit this test's account.
		FacebookStandInUser.current = new FacebookStandInUser();
		QualitySettings.SetQualityLevel(2);
		Dispose();
	}

	// ---------------------------------------------------------------- steps

	/// <summary>What a new process starts without: a Facebook session, a started push service.</summary>
	static void NewProcess()
	{
		FacebookAndroid.logout();
		// serviceStarted is a private static, so it keeps its value from one start to the next; it
		// is set back to false through reflection. If the field is renamed, GetField returns null
		// and SetValue throws.
		typeof(NotificationPlugin).GetField("serviceStarted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	static void StartGame()
	{
		Application.LoadLevel("splash");
		// Waits for both the scene name and GUIDataManager, because the scene can report as loaded
		// before its data manager exists; 20 is RunUntil's limit.
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && GUIDataManager.getInstance() != null, 20), "main menu not reached");
		// Gives the menu another 0.5 of loop time before any test clicks.
		EngineLoop.RunFor(0.5f);
	}

	/// <summary>The program closed and started again: the saved data kept.</summary>
	static void Relaunch()
	{
		// The steps run in this order: loop reset, PlayerPrefs reloaded from what was saved,
		// singletons cleared so getInstance builds new ones, then a fresh start. Only saved values
		// can reach the next start, which is what the relaunch checks depend on.
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		ClearSingletons();
		NewProcess();
		StartGame();
	}

	static void Click(GameObject go)
	{
		// OnClick is sent whatever the object's active state or collider, unlike Tap.
		go.SendMessage("OnClick");
	}

	/// <summary>A finger's tap: NGUI's event camera reaches only a shown object's enabled collider.</summary>
	static void Tap(GameObject go)
	{
		// A hidden object or a disabled collider makes Tap do nothing, so a test can show that a
		// button ignores touches.
		if (go.activeInHierarchy && go.collider.enabled) Click(go);
	}

	/// <summary>A press and, a frame later, its release.</summary>
	static void Press(GameObject go)
	{
		go.SendMessage("OnPress", true);
		// The frame between press and release lets anything that runs in Update see the button
		// held.
		EngineLoop.Frame();
		go.SendMessage("OnPress", false);
	}

	static GameObject Modal(string id)
	{
		return ModalManager.getInstance().getModal(id);
	}

	static GameObject Part(GameObject root, string path)
	{
		// The path is slash-separated below root, for example "FBButtonLogin/Label"; a miss fails
		// the test and names the path.
		Transform t = root.transform.FindChild(path);
		Assert.True(t != null, path + " not found");
		return t.gameObject;
	}

	static T FromServer<T>(Func<GameServer.User, T> read)
	{
		// First throws if no server user has the client's id. Locking ServerStandIn.Game
		// serialises the read with any other code that locks the same object.
		lock (ServerStandIn.Game) return read(ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id));
	}

	/// <summary>The profile from the HUD, then its Facebook button; waits for the server's answer.</summary>
	static GameObject LogIn()
	{
		Click(GameObject.Find("UserStatusWrapper"));
		GameObject profile = Modal("userModal");
		Click(Part(profile, "FBButtonLogin"));
		// Also waits for LoadingCont to hide, because the profile fills in only after the server's
		// answer arrives.
		Assert.True(RunUntil(() => MUser.getInstance().isLoggedIn() && !Part(profile, "LoadingCont").activeSelf), "login not done");
		return profile;
	}

	// ---------------------------------------------------------------- Settings

	[Fact]
	public void SettingsSwitchSoundAtOnceAndKeepTheQualityForTheNextStart()
	{
		StartGame();
		ModalManager.showSettingsModal();
		EngineLoop.Frame();
		GameObject settings = Modal("Settings");
		Assert.True(Part(settings, "MusicCheckbox").GetComponent<UIToggle>().value);
		Assert.Equal("options.graphicsLevel.high", settings.GetComponent<SettingsModal>().QualityPopup.value);
		// The apply button stays disabled while the popup shows the quality that is already
		// running.
		Assert.True(Part(settings, "Button").GetComponent<CustomButton>().disabled);

		// The music and effects toggles act straight away, with no apply step.
		Click(Part(settings, "MusicCheckbox"));
		Click(Part(settings, "SFXCheckbox"));
		Assert.False(SoundManager.getInstance().getMusicPlayer().isPlaying);
		Assert.Equal(0f, SoundManager.getInstance().getSFXPlayer().volume);

		settings.GetComponent<SettingsModal>().QualityPopup.value = Translate.l("options.graphicsLevel.low");
		// Choosing a quality other than the running one enables the apply button.
		Assert.False(Part(settings, "Button").GetComponent<CustomButton>().disabled);
		Click(Part(settings, "Button"));
		Assert.Equal("alert.changingQuality.message", Modal("miniModal").GetComponent<MiniModal>().text);
		Click(Modal("miniModal").GetComponent<MiniModal>().getGO("Buttons/SimpleButton"));
		EngineLoop.Frame();
		Assert.Null(ModalManager.getInstance().getLast());
		// After the confirmation the running level is still 2; the change is only stored for the
		// next start.
		Assert.Equal(2, QualitySettings.GetQualityLevel());

		Relaunch();
		// On relaunch level 0 is applied and the pending key is removed; the -1 default shows the
		// key is absent.
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(-1, PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet, -1));
		Assert.False(SoundManager.getInstance().MusicEnabled);
		Assert.False(SoundManager.getInstance().SFXEnabled);
		// With music turned off, the music volume also reads 0 after the relaunch.
		Assert.Equal(0f, SoundManager.getInstance().getMusicVol());
	}

	[Fact]
	public void PickingTheRunningQualityAgainAsksNothingAndLeavesNothingPending()
	{
		StartGame();
		ModalManager.showSettingsModal();
		EngineLoop.Frame();
		GameObject settings = Modal("Settings");
		UIPopupList quality = settings.GetComponent<SettingsModal>().QualityPopup;
		// Going to low and back to high leaves the popup on the running quality, so the button
		// stays disabled and nothing is stored.
		quality.value = Translate.l("options.graphicsLevel.low");
		quality.value = Translate.l("options.graphicsLevel.high");
		Assert.True(Part(settings, "Button").GetComponent<CustomButton>().disabled);
		Click(Part(settings, "Button"));
		Assert.Null(Modal("miniModal"));
		Assert.Equal(-1, PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet, -1));
		TapClose(settings.GetComponent<ModalWindow>());
		Assert.Null(ModalManager.getInstance().getLast());
	}

	// ---------------------------------------------------------------- Facebook

	[Fact]
	public void LoggingInFillsTheProfileFromFacebookAndLoggingOutForgetsIt()
	{
		// The picture URL points at ServerStandIn, so the profile's image download can complete.
		FacebookStandInUser.current.pictureUrl = ServerStandIn.Url + "picture";
		StartGame();
		int id = MUser.getInstance().Id;
		GameObject profile = LogIn();

		// The Facebook id and name go onto the same server player: the client's id is unchanged
		// after login.
		Assert.Equal(FacebookStandInUser.current.id, FromServer(u => u.FacebookId));
		Assert.Equal("Stand-in User", FromServer(u => u.RealName));
		Assert.Equal(id, MUser.getInstance().Id);
		Assert.Equal(Translate.l("userProfile.loggedAs") + ": Stand-in User", Part(profile, "realnameLabel").GetComponent<UILabel>().text);
		Assert.Equal(Translate.l("Logout"), Part(profile, "FBButtonLogin/Label").GetComponent<UILabel>().text);
		// The picture arrives asynchronously; the test waits up to 5 for its texture.
		Assert.True(RunUntil(() => Part(profile, "UserImage").GetComponent<UITexture>().mainTexture != null, 5));
		Assert.True(Part(profile, "UserImage").activeSelf);

		// The same button logs out once logged in, and one frame later the default image is back.
		Click(Part(profile, "FBButtonLogin"));
		EngineLoop.Frame();
		Assert.False(MUser.getInstance().isLoggedIn());
		Assert.Equal(Translate.l("Login"), Part(profile, "FBButtonLogin/Label").GetComponent<UILabel>().text);
		Assert.True(Part(profile, "DefaultImage").activeSelf);
		Assert.False(Part(profile, "UserImage").activeSelf);
	}

	[Fact]
	public void AFacebookAccountKnownOnAnotherPlayerSwitchesTheGameToThatPlayer()
	{
		StartGame();
		LogIn();
		int first = MUser.getInstance().Id;
		// Deleting every saved pref makes the relaunch create a new player, whose id must differ
		// from the first one.
		PlayerPrefs.DeleteAll();
		Relaunch();
		Assert.NotEqual(first, MUser.getInstance().Id);

		Click(GameObject.Find("UserStatusWrapper"));
		// Logging in with the account already linked to the first player reloads the game through
		// the splash scene as that player.
		Click(Part(Modal("userModal"), "FBButtonLogin"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "splash", 5));
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && GUIDataManager.getInstance() != null, 20));
		Assert.Equal(first, MUser.getInstance().Id);
	}

	[Fact]
	public void AProfileWithoutGenderThatLikesThePageIsKeptWithTheDefaultGender()
	{
		FacebookStandInUser.current.gender = null;
		FacebookStandInUser.current.likesPage = true;
		StartGame();
		LogIn();
		// With no gender from Facebook, the server record holds "x", and the liked page is stored
		// as well.
		Assert.Equal("x", FromServer(u => u.Gender));
		Assert.True(FromServer(u => u.HasLiked));
	}

	[Fact] // A login the server refuses (no Facebook id) shows the error and leaves the profile closable.
	public void ALoginTheServerRefusesShowsTheErrorAndLeavesTheProfileClosable()
	{
		// An empty Facebook id is refused by the server; the test waits for the error modal,
		// dismisses it, and checks the spinner is hidden and the profile closes.
		FacebookStandInUser.current.id = string.Empty;
		StartGame();
		Click(GameObject.Find("UserStatusWrapper"));
		GameObject profile = Modal("userModal");
		Click(Part(profile, "FBButtonLogin"));
		Assert.True(RunUntil(() => Modal("miniModal") != null, 5), "no error shown");
		Click(Modal("miniModal").GetComponent<MiniModal>().getGO("Buttons/SimpleButton"));
		EngineLoop.Frame();
		Assert.False(Part(profile, "LoadingCont").activeSelf);
		TapClose(profile.GetComponent<ModalWindow>());
		EngineLoop.Frame();
		Assert.Null(ModalManager.getInstance().getLast());
	}

	static GameObject OpenInviteFriends()
	{
		FacebookStandInUser.current.pictureUrl = ServerStandIn.Url + "picture";
		ModalManager.showFBInviteModal();
		GameObject modal = Modal(InviteFriendsModal.MODAL_ID);
		UIGrid list = modal.GetComponent<InviteFriendsModal>().challengeList;
		Assert.True(RunUntil(() => list.transform.childCount == 2
			&& list.GetComponentsInChildren<UITexture>().All(t => t.mainTexture != null), 5), "friends not listed");
		return modal;
	}

	[Fact]
	public void InvitingFriendsSendsTheRequestAndCountsTheFriendsAsked()
	{
		StartGame();
		GameObject modal = OpenInviteFriends();
		Click(Part(modal, "InviteButton"));
		Assert.True(RunUntil(() => AmazonInsights.recordedEvents.Count > 0, 2));
		Assert.Equal("fbInviteFriend", AmazonInsights.recordedEvents[0].Key);
		// The analytics event's value is the number of friends asked, here the two listed.
		Assert.Equal("2", AmazonInsights.recordedEvents[0].Value.Value);
	}

	[Fact]
	public void FriendsWhoPlayAreListedWithTheirPicturesAfterTheLoginTheListAsksFor()
	{
		StartGame();
		// The player is not logged in before the list opens; the list still fills with both
		// friends.
		Assert.False(MUser.getInstance().isLoggedIn());
		GameObject modal = OpenInviteFriends();
		Transform list = modal.GetComponent<InviteFriendsModal>().challengeList.transform;
		Assert.Equal("Friend One", Part(list.gameObject, "ROW0/UserName").GetComponent<UILabel>().text);
		Assert.Equal("Friend Two", Part(list.gameObject, "ROW1/UserName").GetComponent<UILabel>().text);
		// ROW1's picture has depth 1.
		Assert.Equal(1, Part(list.gameObject, "ROW1/UserTexture").GetComponent<UITexture>().depth);
		TapClose(modal.GetComponent<ModalWindow>());
		Assert.Null(ModalManager.getInstance().getLast());
	}

	// ---------------------------------------------------------------- Tutorials

	/// <summary>The HQ tutorial on the main menu, with its step (no script makes either) and its first message.</summary>
	static TutorialFSM<TutorialGuy> StartHqTutorial(out MainTutorialManager m)
	{
		StartGame();
		MainTutorialManager built = null;
		EngineLoop.Build(() => built = Scenes.SocialParts.BuildMainTutorial());
		// One frame lets the newly built objects run their start-up before the counter is set.
		EngineLoop.Frame();
		m = built;
		m.setMessageCounter(0);
		TutorialFSM<TutorialGuy> fsm = new TutorialFSM<TutorialGuy>(m.balloon.GetComponent<TutorialGuy>(), new TutorialStepInMenu(), new GlobalState());
		EngineLoop.RunFor(1.8f);
		return fsm;
	}

	/// <summary>A tap on the balloon, as TutorialGuy passes it on (its own Update would run the race's steps).</summary>
	static void Tap(TutorialFSM<TutorialGuy> fsm, bool tapped = true)
	{
		// Marks the balloon tapped (or not), runs one FSM update by hand and then one frame;
		// passing false lets the FSM advance on other input, such as a click on the gate.
		fsm.doUpdate = true;
		TutorialGuy guy = TutorialGeneralManager.getInstance().balloon.GetComponent<TutorialGuy>();
		guy.setTapped(tapped);
		fsm.Update();
		EngineLoop.Frame();
	}

	[Fact]
	public void TheHqTutorialTalksShowsTheRankingFliesToTheGateAndStartsTheTutorialRace()
	{
		MainTutorialManager m;
		TutorialFSM<TutorialGuy> fsm = StartHqTutorial(out m);
		UILabel text = m.getTutorialLabel();
		Assert.Equal(Translate.l("tutorial.tutorialStep1#0"), text.text);
		// Taps 1 to 4 step the messages to #4, the point at which the ranking and Angie's texture
		// are shown.
		for (int i = 1; i <= 4; i++) Tap(fsm);
		Assert.Equal(Translate.l("tutorial.tutorialStep1#4"), text.text);
		Assert.True(m.ranking.activeSelf);
		Assert.Equal("char_angie_0", m.angie.mainTexture.name);
		m.showBottomButtonWrapper(true);
		Assert.True(GameObject.Find("UI Root/Camera/Anchor/ButtonsPanel/BottomButtonWrapper").activeSelf);
		// Taps 5 to 7 hide the ranking and make the gate clickable; 3.2 more brings the camera to
		// within 0.01 of the gate target.
		for (int i = 5; i <= 7; i++) Tap(fsm);
		Assert.False(m.ranking.activeSelf);
		Assert.True(m.gate.activeSelf && m.gate.collider.enabled);
		EngineLoop.RunFor(3.2f);
		MainMenuCameraManager cm = Camera.main.GetComponent<MainMenuCameraManager>();
		Assert.True((cm.transform.position - cm.GateTargetTransform.position).magnitude < 0.01f);

		// The mouse is held down over the gate's screen point while the FSM updates without a
		// balloon tap, so the gate click is what moves the counter to 9.
		Input.SetMouse(Camera.main.WorldToScreenPoint(m.gate.transform.position), true);
		EngineLoop.Frame();
		Tap(fsm, false);
		Input.SetMouse(Vector3.zero, false);
		Assert.Equal(9, m.getMessageCounter());
		Tap(fsm, false);
		// The last step disables the balloon's collider and opens the race tutorial scene.
		Assert.False(m.balloon.collider.enabled);
		Assert.True(RunUntil(() => MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.tutorialQuickRace, 3));
	}

	[Fact]
	public void TheFirstGarageVisitShowsAngieWhoseBalloonGoesOnAtEachTapAndCloses()
	{
		StartGame();
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.garage);
		Assert.True(RunUntil(() => GameObject.Find("Angie tutorialClickOnGarage") != null, 8));
		GameObject angie = GameObject.Find("Angie tutorialClickOnGarage");
		BalloonManager balloon = angie.GetComponentInChildren<BalloonManager>();
		EngineLoop.RunFor(1f);
		Assert.Equal(Translate.l("tutorial.tutorialGarage#0"), balloon.label.text);
		// Each press moves the balloon one message on, from #1 to #3; after that the HUD collider
		// is off and Angie is removed within 3.2.
		for (int i = 1; i <= 3; i++) {
			Press(balloon.gameObject);
			Assert.Equal(Translate.l("tutorial.tutorialGarage#" + i), balloon.label.text);
		}
		Assert.False(angie.GetComponent<TutorialGeneralManager>().hud.GetComponent<BoxCollider>().enabled);
		EngineLoop.RunFor(3.2f);
		Assert.Null(GameObject.Find("Angie tutorialClickOnGarage"));
	}

	[Fact]
	public void TheSkipButtonAsksBeforeLeavingTheTutorialForTheHq()
	{
		StartGame();
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.garage);
		Assert.True(RunUntil(() => GameObject.Find("Angie tutorialClickOnGarage") != null, 8));
		TutorialGeneralManager m = GameObject.Find("Angie tutorialClickOnGarage").GetComponent<TutorialGeneralManager>();
		EngineLoop.RunFor(1f);
		Assert.True(m.skipButton.GetComponent<UISprite>().enabled);
		// Tap respects the collider, so this checks that the skip button can really be touched
		// here.
		Tap(m.skipButton);
		EngineLoop.RunFor(0.6f);
		Assert.True(m.exitBalloon.activeSelf);
		Assert.False(m.balloon.activeSelf);
		Assert.True(m.hud.collider.enabled);

		// Answering No brings the tutorial balloon back and hides both the exit balloon and the
		// HUD.
		Click(m.exitBalloon.transform.FindChild("NoButton").gameObject);
		EngineLoop.RunFor(0.6f);
		Assert.True(m.balloon.activeSelf);
		Assert.False(m.exitBalloon.activeSelf);
		Assert.False(m.hud.activeSelf);

		Tap(m.skipButton);
		EngineLoop.RunFor(0.6f);
		// Answering Yes reloads the main menu with no tutorial manager left.
		Click(m.exitBalloon.transform.FindChild("YesButton").gameObject);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && TutorialGeneralManager.getInstance() == null, 5));

		// In the race tutorial the skip button takes no tap while the overlay fades in, before the
		// presenter is out; then she and her balloon come out and a balloon tap reads on.
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.tutorialQuickRace);
		Assert.True(RunUntil(() => TutorialGeneralManager.getInstance() != null, 5));
		m = TutorialGeneralManager.getInstance();
		EngineLoop.RunFor(0.5f);
		// Tapped only 0.5 into the race tutorial, the skip button opens no exit balloon.
		Tap(m.skipButton);
		EngineLoop.RunFor(0.6f);
		Assert.False(m.exitBalloon.activeSelf);
		Assert.True(RunUntil(() => m.skipButton.GetComponent<UISprite>().enabled, 3));
		Assert.True(m.balloon.activeSelf && m.balloon.collider.enabled);
		Assert.True(m.getTutorialLabel().enabled);
		Press(m.balloon);
		// One balloon press brings the race tutorial's counter to 23.
		Assert.Equal(23, m.getMessageCounter());

		// The hand's glow flashes every 1.5 s until the hand is hidden, and not after.
		RaceTutorialManager r = (RaceTutorialManager)m;
		// Polls up to 60 frames for the glow to show; it returns false if the glow stays hidden
		// the whole time.
		Func<bool> flashes = () => {
			for (int i = 0; i < 60; i++) {
				EngineLoop.Frame();
				if (r.hand_glow.activeSelf) return true;
			}
			return false;
		};
		r.setSimulateClickController(true);
		Assert.True(flashes());
		// One frame passes before hiding the hand, so the glow's next showing has to happen after
		// hideManina.
		EngineLoop.Frame();
		r.hideManina();
		Assert.False(flashes());
	}

	[Fact]
	public void TheTutorialDemosShowATapATracedCurveAndTheBehaviourWheelInLoops()
	{
		StartGame();
		GameObject[] demos = null;
		EngineLoop.Build(() => demos = Scenes.SocialParts.BuildTutorialDemos(GameObject.Find("UI Root/Camera/Anchor")));
		// The demos are activated together, so all of them run on the same clock from here.
		foreach (GameObject d in demos) d.SetActive(true);
		FakeButton button = demos[0].GetComponent<FakeButton>();
		FakeCurve curve = demos[1].GetComponent<FakeCurve>();
		FakeBehaviour wheel = demos[2].GetComponent<FakeBehaviour>();

		EngineLoop.RunFor(0.5f);
		// At 0.5 the tap circle is still animating, with a width somewhere from 119 to 325.
		Assert.InRange(button.circle.GetComponent<UISprite>().width, 119, 325);
		EngineLoop.RunFor(0.6f);
		Assert.True(button.result.activeSelf);
		Assert.Equal(1f, button.hand_glow.GetComponent<UISprite>().alpha);
		Assert.True(curve.curveAccuracyCursor.gameObject.activeSelf);
		Assert.Equal(Color.yellow, curve.curveEndMarker.color);
		// At 1.1 the tap result and full glow are shown, and the curve's yellow end marker sits on
		// path[1].
		Assert.Equal(curve.path[1], curve.curveEndMarker.transform.localPosition);

		EngineLoop.RunFor(1.3f);
		// At 2.4 the cursor has reached path[1], the accuracy cursor is hidden, and the wheel demo
		// is showing.
		Assert.Equal(curve.path[1], curve.curveCursor.transform.localPosition);
		Assert.False(curve.curveAccuracyCursor.gameObject.activeSelf);
		Assert.True(wheel.behaviourContainer.activeSelf);
		EngineLoop.RunFor(0.2f);
		Assert.False(button.result.activeSelf);
		Assert.Equal(0f, button.hand_glow.GetComponent<UISprite>().alpha);

		EngineLoop.RunFor(2.3f);
		// At 4.9 the wheel's hand is at (-60, 150, -20); by 7.9 both looping demos have left their
		// first run and the wheel is hidden.
		Assert.Equal(new Vector3(-60, 150, -20), wheel.manina.transform.localPosition);
		EngineLoop.RunFor(3f);
		Assert.False(wheel.getFirstAnimation());
		Assert.False(curve.getFirstAnimation());
		Assert.False(wheel.behaviourContainer.activeSelf);

		// Hidden and shown again, the tap demo plays on.
		demos[0].SetActive(false);
		demos[0].SetActive(true);
		// Reactivating hides the result, and it comes back after 1.1, the same timing as the first
		// run.
		Assert.False(button.result.activeSelf);
		EngineLoop.RunFor(1.1f);
		Assert.True(button.result.activeSelf);
	}

	// ---------------------------------------------------------------- Sound

	[Fact]
	public void EffectsPlayOnTheirChannelAndMusicStopsInTheRace()
	{
		StartGame();
		SoundManager sound = SoundManager.getInstance();
		Assert.True(sound.getMusicPlayer().isPlaying);
		MinigameSoundPlayer player = new GameObject("MinigameSound").AddComponent<MinigameSoundPlayer>();
		// Effect 3 is "minigame-great"; the back-button effect played next does not replace that
		// clip.
		player.PlaySfx(3);
		Assert.Equal("minigame-great", sound.getSFXPlayer().clip.name);
		SoundManager.playFX(soundFX.buttonBack, true);
		Assert.Equal("minigame-great", sound.getSFXPlayer().clip.name);
		player.PlaySfx(7);
		Assert.Equal("minigame-miss", sound.getSFXPlayer().clip.name);
		// The delayed effect has not started at 0.3 but is playing at 0.6, after its 0.5 delay.
		SoundManager.playDelayedFX(soundFX.earnMoney, false, 0.5f);
		EngineLoop.RunFor(0.3f);
		Assert.Equal("minigame-miss", sound.getSFXPlayer().clip.name);
		EngineLoop.RunFor(0.3f);
		Assert.Equal("earnMoney", sound.getSFXPlayer().clip.name);

		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.tutorialQuickRace);
		Assert.True(RunUntil(() => Application.loadedLevelName == "tutorialQuickRace", 5));
		// Loading the race tutorial stops the music, and the same SoundManager instance survives
		// the scene change.
		Assert.False(sound.getMusicPlayer().isPlaying);
		Assert.Same(sound, SoundManager.getInstance());
	}

	// ---------------------------------------------------------------- Push notifications

	[Fact]
	public void ANewDeviceRegistersForPushTheServerKeepsItsTokenAndTheNextStartOnlyStartsTheService()
	{
		StartGame();
		// A first start calls register on the Android side; the simulated success passes "token-1"
		// to the plugin.
		Assert.Contains(AndroidJavaClass.calls, c => c.EndsWith(".register"));
		GameObject.Find("NotificationPlugin").SendMessage("OnRemoteRegistrationSucceeded", "token-1");
		Assert.True(RunUntil(() => FromServer(u => u.PushTokens.ContainsValue("token-1")), 5));
		// The server stores the token and this device's id on the player.
		Assert.Contains(SystemInfo.deviceUniqueIdentifier, FromServer(u => u.DevicesIds));

		AndroidJavaClass.calls.Clear();
		// Relaunch sets serviceStarted back to false, so the missing register call depends on what
		// the first start saved, not on that flag.
		Relaunch();
		Assert.DoesNotContain(AndroidJavaClass.calls, c => c.EndsWith(".register"));
	}

	[Fact]
	public void AChallengePushCountsOnTheBadgeAndAMessagePushShowsAngie()
	{
		StartGame();
		GameObject plugin = GameObject.Find("NotificationPlugin");
		int before = MUser.getInstance().DeltaChallenges;
		// Type "0" is a challenge push: the badge shows the count plus one, and that count is also
		// saved in PlayerPrefs.
		plugin.SendMessage("setNotificationModalType", "0");
		plugin.SendMessage("showNotificationModal", "");
		EngineLoop.RunFor(0.3f);
		GameObject badge = plugin.GetComponent<NotificationPlugin>().not;
		Assert.True(badge.activeSelf);
		Assert.Equal((before + 1).ToString(), badge.GetComponentInChildren<UILabel>().text);
		Assert.Equal(before + 1, PlayerPrefs.GetInt(CurrentUserParameters.ppUserDeltaChallenge, 0));

		// Type "1" is a message push: Angie shows the text with a trailing newline, and
		// destroyMessage is called on the Android side.
		plugin.SendMessage("setNotificationModalType", "1");
		plugin.SendMessage("setNotificationModalMessage", "Race tonight!");
		plugin.SendMessage("showNotificationModal", "");
		GameObject angie = GameObject.Find("Angie messageFromServer");
		Assert.NotNull(angie);
		Assert.Equal("Race tonight!\n", angie.GetComponentInChildren<BalloonManager>().label.text);
		Assert.Contains(AndroidJavaClass.calls, c => c.EndsWith(".destroyMessage"));
		EngineLoop.RunFor(1f);
		GameObject balloon = angie.GetComponentInChildren<BalloonManager>().gameObject;
		// Pressing the balloon closes the message, and 3.5 later Angie has been removed.
		Press(balloon);
		EngineLoop.RunFor(3.5f);
		Assert.Null(GameObject.Find("Angie messageFromServer"));
	}
}
