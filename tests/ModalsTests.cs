/*
 * Drives the game's menu UI from a cold start and checks what the player sees after the server's
 * data changes. Each test first calls StartGame, which loads the splash scene and waits until the
 * main menu and a loaded league exist. It then edits the player's record on ServerStandIn.Game
 * through OnServer, asks the game to refetch, and steps the engine with RunUntil, EngineLoop.Frame
 * or RunFor. Click sends OnClick messages; Go, Modal, Text and Menu look UI objects up by path or
 * modal id. The constructor resets static state before every test, and the last two tests build
 * their own scene objects with EngineLoop.Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using common.model;
using UnityEngine;
using viewer.model;
using Xunit;

/// <summary>
/// The league button, rankings and cups, the pop-ups and their queue, the
/// challenge badge and modals, the modal stack, mini modal, store, confirm modals, profile and the
/// UI helpers, from the program's start against the game server stand-in.
/// </summary>
public class ModalsTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so these resets run before every test; the fields
	/// are static and would otherwise keep a previous test's queued notices and check time.
	/// </summary>
	public ModalsTests()
	{
		// A fresh program: the statics the game keeps for its whole run start empty.
		typeof(RankingsButton).GetField("lastTimeCheckLeague", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
		((System.Collections.IList)typeof(NotificationModal).GetField("notificationList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		// Purchases stay unpaid unless a test sets this flag, as the store test does before
		// buying.
		GoogleIAB.purchasesPaid = false;
	}

	// ---------------------------------------------------------------- set-up and steps

	static void StartGame()
	{
		Application.LoadLevel("splash");
		// Twenty is the wait limit passed to RunUntil; reaching the menu needs both the scene name
		// and a live GUIDataManager.
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu" && GUIDataManager.getInstance() != null, 20), "main menu not reached");
		// A league with a positive Duration is taken as the server's league reply having arrived.
		Assert.True(RunUntil(() => MLeagueManager.getInstance().CurrentLeague.Duration > 0), "league not loaded");
		// A few more frames let the menu's start-up UI settle before the tests inspect it.
		EngineLoop.RunFor(0.2f);
	}

	static void OnServer(Action<GameServer.User> change)
	{
		// The change runs under the lock on ServerStandIn.Game, which the tests also take to read
		// the server's users or to hold them back. First throws if no server user has the game's
		// current user id.
		lock (ServerStandIn.Game) change(ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id));
	}

	/// <summary>The player's turbo points on the server (league by them, as after races); the game asks for its league.</summary>
	static void ServerTurboPoints(int tp)
	{
		OnServer(u => {
			u.TurboPoints = tp;
			// The league is derived from the points by the server's own rule, so the record looks
			// as it would after races; 150 TP stays in the starting league (F5), while 600 TP
			// gives F3.
			u.League = GameServer.Rules.LeagueOf(tp);
		});
		UpdateLeague();
	}

	static void UpdateLeague()
	{
		// Clearing the cached league first means the wait below can only be met by the fresh
		// reply. Otherwise the league already loaded would pass at once.
		MLeagueManager.getInstance().CurrentLeague = null;
		Server.getInstance().updateCurrentLeague();
		Assert.True(RunUntil(() => MLeagueManager.getInstance().CurrentLeague.Duration > 0), "league not updated");
	}

	static void Click(GameObject go)
	{
		// SendMessage calls OnClick on every component of the object, the way the UI's buttons
		// receive a tap.
		go.SendMessage("OnClick");
	}

	static GameObject Go(string path)
	{
		GameObject go = GameObject.Find(path);
		// GameObject.Find only returns active objects, so a hidden or missing path fails here with
		// the path in the message.
		Assert.True(go != null, path + " not found");
		return go;
	}

	static GameObject Modal(string id)
	{
		// The tests treat a null result as the modal not being open.
		return ModalManager.getInstance().getModal(id);
	}

	static string Text(Component c, string path)
	{
		// The path is relative to the component's transform, and the child must carry a UILabel.
		return c.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	static GameObject Menu(string name)
	{
		return Go("UI Root/Camera/Anchor/ButtonsPanel/" + name);
	}

	static RankingsModal OpenRankings()
	{
		Click(Menu("LeagueButton"));
		RankingsModal m = Modal("rankingsModal").GetComponent<RankingsModal>();
		// The rows are filled in from a server reply, so the wait ends only once the list has
		// children.
		Assert.True(RunUntil(() => m.usersList.transform.childCount > 0), "no ranking rows");
		// One more frame lets the new rows finish their set-up before they are read.
		EngineLoop.Frame();
		return m;
	}

	static RankingsLine[] Rows(RankingsModal m)
	{
		// Sorting by object name gives every snapshot the same order, so two snapshots can be
		// compared as strings.
		return m.usersList.GetComponentsInChildren<RankingsLine>().OrderBy(r => r.name).ToArray();
	}

	// ---------------------------------------------------------------- Rankings / leagues

	[Fact]
	public void TheLeagueButtonShowsTheCupTheTurboPointsAndTheResetCountdown()
	{
		StartGame();
		RankingsButton b = RankingsButton.getInstance();
		LeagueCup cup = b.cup.GetComponent<LeagueCup>();
		// With 0 TP the player starts in league id 4, labelled F5 with a purple cup.
		Assert.Equal(4, cup.LeagueId);
		Assert.Equal("F5", cup.leagueLabel.text);
		Assert.Equal(LeagueCup.PURPLE, cup.cup.color);
		Assert.Equal("0", b.pointsLabel.text);
		// The frames run for just over a second, so the countdown label is refreshed before it is
		// compared with the league manager's remaining time.
		EngineLoop.RunFor(1.1f);
		Assert.Equal(Utils.formatTimeSeconds(MLeagueManager.getInstance().getTimeToCompleteWorking()), b.leagueResetTimeLabel.text);

		// Races earned 150 TP: 0-200 is three quarters full, and the points punch in.
		ServerTurboPoints(150);
		Assert.Equal("150", b.pointsLabel.text);
		// 150 of the league's 0 to 200 range gives 150 / 200 = 0.75, compared to 3 decimals.
		Assert.Equal(0.75f, b.progressBar.value, 3);
		Assert.False(MUser.getInstance().AnimateTurboPoints);
	}

	[Fact]
	public void LeaguePrizesShowOneNoticePerResetAndAreConsumed()
	{
		StartGame();
		int money = MUser.getInstance().Money;
		OnServer(u => {
			// The server pays the money prizes itself, 10000 + 2500 = 12500. In Prize, the first
			// argument picks money (0) or credits (1) and the third is the place, as the labels
			// below show.
			u.Money += 10000 + 2500;
			u.Prizes.Add(GameServer.Shapes.Prize(0, 10000, 1, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(1, 10, 1, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(0, 2500, 3, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(1, 2, 3, 4));
		});
		UpdateLeague();
		// The money equals the server's total exactly, so showing the notices adds nothing a
		// second time.
		Assert.Equal(money + 12500, MUser.getInstance().Money);
		Assert.True(RunUntil(() => Modal("notificationModal") != null, 3), "no prize notice");
		// The prize list is emptied as soon as the notices are queued, before any of them is
		// closed.
		Assert.Empty(MUser.getInstance().Prizes);
		NotificationModal n = Modal("notificationModal").GetComponent<NotificationModal>();
		Assert.True(n.windowLeague.activeSelf);
		Assert.Equal(Utils.formatCurrency(10000, 0), n.getLabel("WindowLeague/reward/scoreWrapper/LabelMoney").text);
		Assert.Equal(Utils.formatCurrency(10, 0), n.getLabel("WindowLeague/reward/scoreWrapper/LabelCredits").text);
		// Place 1 shows the sprite "number-1" and the suffix "st"; place 3 shows "rd" further
		// down.
		Assert.Equal("number-1", n.getSprite("WindowLeague/rank/positionWrapper/NumberSprite").spriteName);
		Assert.Equal("st", n.getLabel("WindowLeague/rank/positionWrapper/NumberLabel").text);

		// The second reset's notice waits in the queue until the first is closed.
		EngineLoop.RunFor(2.1f);
		// The same NotificationModal object is reused, so after the tap it shows the next reset's
		// prizes rather than closing.
		Click(n.gameObject);
		EngineLoop.Frame();
		Assert.Equal(Utils.formatCurrency(2500, 0), n.getLabel("WindowLeague/reward/scoreWrapper/LabelMoney").text);
		Assert.Equal("rd", n.getLabel("WindowLeague/rank/positionWrapper/NumberLabel").text);
		// The saved user in PlayerPrefs also carries an empty prize list, so the consumed prizes
		// are gone from the stored copy too.
		Assert.Contains("\"prizes\":[]", PlayerPrefs.GetString(MUser.PP_USER));
	}

	// Three resets' prizes, two money prizes first and one of another kind among them,
	// come one notice per reset with its own money, credits and place; the other kind is kept.
	[Fact]
	public void PrizesOfManyResetsShowEachResetsOwnNotice()
	{
		StartGame();
		OnServer(u => {
			// The prizes arrive interleaved: money for places 1 and 2, then a type 2 prize, then
			// the credits, then place 3's pair. They must still be grouped by place.
			u.Prizes.Add(GameServer.Shapes.Prize(0, 10000, 1, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(0, 5000, 2, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(2, 1, 1, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(1, 10, 1, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(1, 5, 2, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(0, 2500, 3, 4));
			u.Prizes.Add(GameServer.Shapes.Prize(1, 2, 3, 4));
		});
		UpdateLeague();
		Assert.True(RunUntil(() => Modal("notificationModal") != null, 3), "no prize notice");
		NotificationModal n = Modal("notificationModal").GetComponent<NotificationModal>();
		// Each triple is the money, the credits and the place expected on one notice, in the order
		// the notices come.
		foreach (int[] notice in new[] { new[] { 10000, 10, 1 }, new[] { 5000, 5, 2 }, new[] { 2500, 2, 3 } }) {
			Assert.Equal(Utils.formatCurrency(notice[0], 0), n.getLabel("WindowLeague/reward/scoreWrapper/LabelMoney").text);
			Assert.Equal(Utils.formatCurrency(notice[1], 0), n.getLabel("WindowLeague/reward/scoreWrapper/LabelCredits").text);
			Assert.Equal("number-" + notice[2], n.getSprite("WindowLeague/rank/positionWrapper/NumberSprite").spriteName);
			EngineLoop.RunFor(2.1f);
			Click(n.gameObject);
			EngineLoop.Frame();
		}
		// After three taps no notice is left, so the type 2 prize made none of its own.
		Assert.Null(Modal("notificationModal"));
		// Single throws unless exactly one prize is left, and that one must be the type 2 prize.
		Assert.Equal(2, MUser.getInstance().Prizes.Single().Type);
	}

	[Fact]
	public void TheRankingsModalListsTheUsersLeagueAndTeachesItTheFirstTime()
	{
		StartGame();
		ServerTurboPoints(150);
		RankingsModal m = OpenRankings();
		// The tab of the player's own league, index 4, is chosen when the modal opens.
		Assert.True(m.tabs[4].value);
		Assert.Equal("TP 150", m.progressBarLabel.text);
		Assert.Equal(0.75f, m.pointsProgressBar.value, 3);
		// The lock icon stays hidden on the player's own league.
		Assert.False(m.lockIcon.gameObject.activeSelf);
		List<GameServer.User> league;
		// The expected order is the server's: league 4 users by turbo points, highest first, ties
		// by ascending id.
		lock (ServerStandIn.Game) league = ServerStandIn.Game.Users.Where(u => u.League == 4).OrderByDescending(u => u.TurboPoints).ThenBy(u => u.Id).ToList();
		// Only rows with a visible rank label are ranked users.
		RankingsLine[] rows = Rows(m).Where(r => r.rankLabel.gameObject.activeSelf).ToArray();
		// Each rank label reads like "7.", so the dot is trimmed before parsing, and the ranks
		// must already be in ascending order.
		Assert.Equal(rows.Select(r => int.Parse(r.rankLabel.text.TrimEnd('.'))).OrderBy(p => p), rows.Select(r => int.Parse(r.rankLabel.text.TrimEnd('.'))));
		// Exactly one row is highlighted, and it belongs to the player.
		RankingsLine mine = rows.Single(r => r.userHighlighter.gameObject.activeSelf);
		Assert.Equal(MUser.getInstance().Nick, mine.usernameLabel.text);
		Assert.Equal("150 pt", mine.pointsLabel.text);
		// FindIndex is zero-based, so a player at index 0 of the server's order must show "1.".
		Assert.Equal((league.FindIndex(u => u.Id == MUser.getInstance().Id) + 1) + ".", mine.rankLabel.text);
		Assert.NotNull(GameObject.Find("Angie tutorialClickOnRanking"));
		// Opening the rankings marks tutorial 3 as completed, which is why the second opening
		// shows no tutorial.
		Assert.Equal(TutorialStatus.Completed, CurrentUserParameters.getInstance().getTutorialStatus(3));
		EngineLoop.RunFor(1.1f);
		Assert.Equal(Utils.formatTimeSeconds(MLeagueManager.getInstance().getTimeToCompleteWorking()), m.getLabel("NextResetTimingLabel").text);

		// Closed and opened again: no tutorial the second time.
		UnityEngine.Object.Destroy(GameObject.Find("Angie tutorialClickOnRanking"));
		Click(m.getGO("CloseButton"));
		EngineLoop.Frame();
		Assert.Null(Modal("rankingsModal"));
		OpenRankings();
		Assert.Null(GameObject.Find("Angie tutorialClickOnRanking"));
	}

	[Fact]
	public void EachLeagueTabShowsItsCupAndRangeAndLocksTheOthers()
	{
		StartGame();
		RankingsModal m = OpenRankings();
		int rows = m.usersList.transform.childCount;
		// The player's own league shows the range 0 to 200.
		Assert.Equal("0 - 200", m.cup.levelsLabel.text);
		Click(m.tabs[0].gameObject);
		Assert.Equal("F1", m.cup.leagueLabel.text);
		Assert.Equal(LeagueCup.GOLD, m.cup.cup.color);
		Assert.Equal("2000 - 5000", m.cup.levelsLabel.text);
		// A league the player is not in shows the lock and an empty progress bar.
		Assert.True(m.lockIcon.gameObject.activeSelf);
		Assert.Equal(0f, m.pointsProgressBar.value);
		// The chosen tab's label is black and the others are grey.
		Assert.Equal(Color.grey, m.tabs[4].GetComponentInChildren<UILabel>().color);
		Assert.Equal(Color.black, m.tabs[0].GetComponentInChildren<UILabel>().color);
		// Half a second lets tab 0's league arrive before the switch back.
		EngineLoop.RunFor(0.5f);

		// Back to the user's league: its rows come from the cache, once each.
		Click(m.tabs[4].gameObject);
		EngineLoop.RunFor(0.2f);
		// The row count matches the first opening, so the cached rows are not added a second time.
		Assert.Equal(rows, m.usersList.transform.childCount);
	}

	// A league that comes after its tab was left leaves the rows of the tab now chosen.
	[Fact]
	public void ALeagueThatComesAfterItsTabWasLeftIsNotShown()
	{
		StartGame();
		RankingsModal m = OpenRankings();
		// Each row's object name and user name are joined into one string, so any change to the
		// rows changes the string.
		string rows = string.Join(",", Rows(m).Select(r => r.name + r.usernameLabel.text));
		// Holding the lock keeps the server's data held back while tab 0 is chosen and left, so
		// its league can only come in after tab 4 is chosen again.
		lock (ServerStandIn.Game) {
			Click(m.tabs[0].gameObject);
			Click(m.tabs[4].gameObject);
			EngineLoop.RunFor(0.2f);
		}
		// RunUntil is expected to fail: for two time units the rows must stay exactly as the
		// snapshot, even after tab 0's late league comes in.
		Assert.False(RunUntil(() => string.Join(",", Rows(m).Select(r => r.name + r.usernameLabel.text)) != rows, 2f), "another league's rows shown");
		// The cup also stays the purple one of the player's own league.
		Assert.Equal(LeagueCup.PURPLE, m.cup.cup.color);
	}

	// ---------------------------------------------------------------- Pop-ups, challenge badge

	[Fact]
	public void LevelAndDriverPopUpsShowOneAtATimeInTheirOrder()
	{
		StartGame();
		OnServer(u => {
			u.Score = 2000;
			u.Level = 2;
			// Raising both the player's level and the driver's level queues two pop-ups, which
			// must come out level first.
			u.Driver.Level = 2;
		});
		Server.getInstance().updateCurrentLeague();
		bool stored = false;
		Server.getInstance().updateStoreHouse(() => stored = true);
		// The new level is taken from the storehouse update, so the wait needs both its callback
		// and the new level.
		Assert.True(RunUntil(() => stored && MUser.getInstance().Level == 2));
		Assert.True(RunUntil(() => Modal("notificationModal") != null, 2), "no pop-up");
		NotificationModal n = Modal("notificationModal").GetComponent<NotificationModal>();
		Assert.Equal(Translate.l("notification.levelUp.title"), n.getLabel("LabelTitle").text);
		// The pop-up starts at the old level 1 and shows 2 only after its bar has filled.
		Assert.Equal("1", n.getLabel("WindowLevelUp/LabelLevelNumber").text);

		// A tap before the bar has filled is ignored.
		Click(n.gameObject);
		Assert.NotNull(Modal("notificationModal"));
		// After 1.6 seconds the bar is full, so the next tap is accepted.
		EngineLoop.RunFor(1.6f);
		Assert.Equal("2", n.getLabel("WindowLevelUp/LabelLevelNumber").text);
		Click(n.gameObject);
		EngineLoop.Frame();
		// The driver pop-up follows in the same object once the level pop-up is closed.
		Assert.Equal(Translate.l("notification.driverUp.title"), n.getLabel("LabelTitle").text);
		EngineLoop.RunFor(1.6f);
		Click(n.gameObject);
		EngineLoop.Frame();
		Assert.Null(Modal("notificationModal"));
		// Closing the last pop-up deactivates the object as well as removing the modal.
		Assert.False(n.gameObject.activeSelf);
	}

	// A better league shows the old cup moving off and then the new one.
	[Fact]
	public void ARankUpShowsTheOldAndTheNewCup()
	{
		StartGame();
		// 600 TP moves the player from F5 to F3, which queues the rank-up pop-up.
		ServerTurboPoints(600);
		Assert.True(RunUntil(() => Modal("notificationModal") != null, 2), "no pop-up");
		NotificationModal n = Modal("notificationModal").GetComponent<NotificationModal>();
		Assert.True(n.windowRanking.activeSelf);
		Assert.Equal("F5", n.getGO("WindowRanking/LeagueCupOld").GetComponent<LeagueCup>().leagueLabel.text);
		// The group holding the new cup stays hidden while the old cup is on screen.
		Assert.False(n.getGO("WindowRanking/group").activeSelf);
		EngineLoop.RunFor(2.3f);
		Assert.Equal("F3", n.getGO("WindowRanking/group/LeagueCupNew").GetComponent<LeagueCup>().leagueLabel.text);
		// By this point the menu's league button also shows the new cup.
		Assert.Equal("F3", RankingsButton.getInstance().cup.GetComponent<LeagueCup>().leagueLabel.text);
		// The extra second comes before the tap that closes the pop-up.
		EngineLoop.RunFor(1.1f);
		Click(n.gameObject);
		EngineLoop.Frame();
		Assert.Null(Modal("notificationModal"));
	}

	// The duel win pop-up (shown by the race results) forgets the opponent once closed.
	[Fact]
	public void ADuelWinPopUpForgetsTheOpponentWhenClosed()
	{
		StartGame();
		MUser.getInstance().OpponentName = "Rival";
		// An empty data dictionary is enough for the duel pop-up, which is opened directly as the
		// race results would.
		NotificationModal n = ModalManager.showNotificationModal(NotificationModal.notificationType.duelWon, new Dictionary<string, object>());
		Assert.True(n.windowDuel.activeSelf);
		// The message is one of two translations, so either one is accepted.
		Assert.Contains(n.getLabel("WindowDuel/Message").text, new[] { Translate.l("notification.duel.message.0"), Translate.l("notification.duel.message.1") });
		Click(n.gameObject);
		// Unlike the level pop-up, a tap closes it at once, with no frames run first.
		Assert.Null(Modal("notificationModal"));
		Assert.Equal(string.Empty, MUser.getInstance().OpponentName);
	}

	[Fact]
	public void TheChallengeBadgeCountsNewChallengesAndItsTapOpensTheHistory()
	{
		StartGame();
		GameObject button = Menu("ChallengeHistoryButton");
		Assert.False(button.transform.FindChild("notification").gameObject.activeSelf);
		// The badge shows the count of new challenges (2); the history shows the count received
		// (5).
		MUser.getInstance().DeltaChallenges = 2;
		MUser.getInstance().ChallengesReceived = 5;
		// Changing the counts alone does not update the badge; the refresh and a frame are needed.
		ChallengeHistoryButton.RefreshReceivedNotifications();
		EngineLoop.Frame();
		Assert.True(button.transform.FindChild("notification").gameObject.activeSelf);
		Assert.Equal("2", Text(button.transform, "notification/Label"));

		Click(button);
		ChallengeHistoryModal h = Modal(ChallengeHistoryModal.MODAL_ID).GetComponent<ChallengeHistoryModal>();
		Assert.True(h.getGO("emptyLabel").activeSelf);
		Assert.Contains("5", h.getLabel("receivedLabel").text);
		// Opening the history clears the badge and stores a delta of 0. The default of -1 makes a
		// missing key fail the check.
		Assert.False(button.transform.FindChild("notification").gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt(CurrentUserParameters.ppUserDeltaChallenge, -1));
		Click(h.getGO("CloseButton"));
		EngineLoop.Frame();
		Assert.Null(Modal(ChallengeHistoryModal.MODAL_ID));
	}

	// ---------------------------------------------------------------- Modals / store

	[Fact]
	public void ModalsStackHidingTheOneBelowTheHudBadgesAndTheSceneInput()
	{
		StartGame();
		// The HUD badges live on the NotificationManager object.
		GameObject badges = NotificationManager.getInstance().gameObject;
		UICamera input = Camera.main.GetComponent<UICamera>();
		ModalManager.showUserModal();
		// The mini modal's button callback closes the topmost modal, which is the mini modal
		// itself.
		ModalManager.showMiniModal("genericAlert.title", "alert.gui.synchronization", "genericAlert.button.Ok", MiniModal.MiniModalButtonType.simple, () => ModalManager.getInstance().closeLast());
		Assert.Equal("miniModal", ModalManager.getInstance().getLast().id);
		// The second modal on the stack sits at base z -2.
		Assert.Equal(-2f, ModalManager.getInstance().getLast().baseZindex);
		Assert.False(Modal("userModal").activeSelf);
		Assert.False(badges.activeSelf);
		// While any modal is open, the modal below it, the HUD badges and the main camera's UI
		// input are all off.
		Assert.False(input.enabled);
		EngineLoop.RunFor(0.4f);
		// The background dims to half alpha after about 0.4 seconds.
		Assert.Equal(0.5f, MenuCameraManager.getInstance().bgSprite.alpha, 2);

		Click(Modal("miniModal").GetComponent<MiniModal>().getGO("Buttons/SimpleButton"));
		// Closing the top modal shows the one below it again, but the badges stay hidden while the
		// stack is not empty.
		Assert.True(Modal("userModal").activeSelf);
		Assert.False(badges.activeSelf);
		TapClose(Modal("userModal").GetComponent<ModalWindow>());
		EngineLoop.RunFor(0.4f);
		// With the stack empty, the badges and the input come back and the background returns to
		// alpha 0.
		Assert.Null(ModalManager.getInstance().getLast());
		Assert.True(badges.activeSelf);
		Assert.True(input.enabled);
		Assert.Equal(0f, MenuCameraManager.getInstance().bgSprite.alpha, 2);
	}

	[Fact]
	public void TheMiniModalShowsTheTextAndAPricedButtonThatRunsItsCallback()
	{
		StartGame();
		int clicks = 0;
		// The false argument goes with CloseButton hidden here, and the true in the second call
		// with it shown; 12 is the price on the currency button.
		ModalManager.showMiniModal("genericAlert.title", "alert.gui.synchronization", "genericAlert.button.Ok", MiniModal.MiniModalButtonType.credits, () => { clicks++; ModalManager.getInstance().closeLast(); }, false, 12);
		MiniModal mo = Modal("miniModal").GetComponent<MiniModal>();
		Assert.Equal(Translate.l("alert.gui.synchronization"), mo.getLabel("text").text);
		Assert.Equal(Translate.l("genericAlert.title"), mo.GetComponent<ModalWindow>().TitleText);
		Assert.False(mo.getGO("CloseButton").activeSelf);
		Assert.False(mo.getGO("Buttons/SimpleButton").activeSelf);
		// A priced button replaces the simple one and shows the price formatted with no decimals.
		Assert.Equal(Utils.formatCurrency(12, 0), mo.getLabel("Buttons/CurrencyButton/price").text);
		Assert.Equal("icon-credits", mo.getSprite("Buttons/CurrencyButton/currencySprite").spriteName);
		Click(mo.getGO("Buttons/CurrencyButton"));
		Assert.Equal(1, clicks);
		// A frame lets the closed mini modal go before the next one is shown.
		EngineLoop.Frame();

		// In T-dollars; with no callback there is no button at all.
		ModalManager.showMiniModal("genericAlert.title", "alert.gui.synchronization", "genericAlert.button.Ok", MiniModal.MiniModalButtonType.tdollars, null, true, 300);
		mo = Modal("miniModal").GetComponent<MiniModal>();
		Assert.Equal("icon-turbodollar", mo.getSprite("Buttons/CurrencyButton/currencySprite").spriteName);
		Assert.False(mo.getGO("Buttons/CurrencyButton").activeSelf);
		Assert.True(mo.getGO("CloseButton").activeSelf);
		TapClose(mo.GetComponent<ModalWindow>());
		Assert.Null(ModalManager.getInstance().getLast());
	}

	[Fact]
	public void TheStoreListsThePacksOfTheChosenTabAndAPaidPackClosesIt()
	{
		StartGame();
		// The store opens on the money tab, shown by that tab's bottom sprite.
		BuyModalMain store = ModalManager.showBuyModal(false);
		EngineLoop.Frame();
		FinderBaseClass f = store.GetComponent<FinderBaseClass>();
		BuyModalTabButton credits = f.getGO("TabButtons/CreditsButton").GetComponent<BuyModalTabButton>();
		BuyModalTabButton money = f.getGO("TabButtons/MoneyButton").GetComponent<BuyModalTabButton>();
		Assert.True(money.bottomSprite.activeSelf);
		Assert.False(credits.bottomSprite.activeSelf);
		// Each tab lists three packs.
		Assert.Equal(3, store.itemsList.transform.childCount);
		Assert.Equal("icon-turbodollar", Pack(store, 0).getSprite("currencySprite").spriteName);

		Click(credits.gameObject);
		EngineLoop.Frame();
		Assert.True(credits.bottomSprite.activeSelf);
		Assert.False(money.bottomSprite.activeSelf);
		Assert.Equal(3, store.itemsList.transform.childCount);
		// The second credits pack gives 150 credits at a price label of "2.49".
		Assert.Equal(Utils.formatCurrency(150.0, 0), Pack(store, 1).getLabel("amountLabel").text);
		Assert.Equal("2.49", Pack(store, 1).getLabel("priceLabel").text);

		// Paid: the pack is consumed and the store closes.
		GoogleIAB.purchasesPaid = true;
		Click(Pack(store, 1).getGO("BuyButton"));
		// The loading cover shows while the purchase is in progress.
		Assert.True(f.getGO("LoadingCont").activeSelf);
		// Success needs both the store closed and no owned purchase left, that is, the pack
		// consumed.
		Assert.True(RunUntil(() => Modal("buyModal") == null && GoogleIAB.ownedPurchases.Count == 0, 5));
	}

	static FinderBaseClass Pack(BuyModalMain store, int i)
	{
		// The packs are taken by their index among itemsList's children.
		return store.itemsList.transform.GetChild(i).GetComponent<FinderBaseClass>();
	}

	// The one confirm window, set up for a building upgrade, then for the car's repair.
	[Fact]
	public void TheConfirmWindowTakesTheCostTimeAndButtonOfEachUse()
	{
		StartGame();
		MBuilding garage = MasterBuilder.getInstance().Garage;
		ModalManager.showUpgradeBuildingModal(garage);
		UpgradeModalMain mo = Modal("upgradeBuilding").GetComponent<UpgradeModalMain>();
		// The price label shows the garage's upgrade cost formatted with no decimals.
		Assert.Equal(Utils.formatCurrency(garage.getUpgradeCost(), 0), mo.getLabel("TimingPriceCont/__priceLabel").text);
		Assert.NotNull(mo.getGO("Button").GetComponent<StartUpgradeBuildingButton>());
		TapClose(mo.GetComponent<ModalWindow>());
		Assert.Null(ModalManager.getInstance().getLast());
		// A frame lets the closed modal finish before the same window is reused.
		EngineLoop.Frame();

		MQRCar car = ChiefMechanic.getInstance().getCurrentCar();
		ModalManager.showCarRepairModal(false);
		// The repair confirm is the same UpgradeModalMain component, opened under the id
		// "confirmRepair".
		mo = Modal("confirmRepair").GetComponent<UpgradeModalMain>();
		Assert.Equal(Utils.formatTimeSeconds(car.getRepairTime()), mo.getLabel("TimingPriceCont/__timeLabel").text);
		Assert.Equal(Utils.formatCurrency(car.getRepairCost(), 0), mo.getLabel("TimingPriceCont/__priceLabel").text);
		Assert.True(mo.getGO("repairSpritesContent").activeSelf);
		// Unity destroys components at the end of a frame, so the upgrade button component is only
		// gone after this frame, leaving the repair button component in its place.
		EngineLoop.Frame();
		Assert.Null(mo.getGO("Button").GetComponent<StartUpgradeBuildingButton>());
		Assert.NotNull(mo.getGO("Button").GetComponent<StartRepairModalButton>());
	}

	static UserModal OpenProfile()
	{
		ModalManager.showUserModal();
		// A frame lets the profile set itself up before UserModal.getInstance is read.
		EngineLoop.Frame();
		return UserModal.getInstance();
	}

	static void EditNick(UserModal m, string nick)
	{
		// The first tap on EditButton swaps the name label for the text field; the second tap
		// submits the typed value.
		Click(m.getGO("EditButton"));
		Assert.True(m.getGO("usernameTextEdit").activeSelf);
		m.getGO("usernameTextEdit").GetComponent<UIInput>().value = nick;
		Click(m.getGO("EditButton"));
	}

	[Fact]
	public void TheProfileShowsLevelAndXpAndChangesTheNickOnTheServer()
	{
		StartGame();
		UserModal m = OpenProfile();
		MUser user = MUser.getInstance();
		Assert.Equal(Translate.l("Level") + " 1", m.getLabel("LevelCont/levelLabel").text);
		// The experience label reads the current points over the span of level 1, that is,
		// getExpMaxByLv(1) minus getExpMinByLv(1).
		Assert.Equal("0/" + (MUser.getExpMaxByLv(1) - MUser.getExpMinByLv(1)), m.getLabel("LevelCont/expLabel").text);
		Assert.Equal(Translate.l("userProfile.loggedAs") + ": " + Translate.l("userProfile.guest"), m.getLabel("realnameLabel").text);

		// Adding the player's id keeps the nick distinct from other users' nicks.
		string nick = "Ace" + user.Id;
		EditNick(m, nick);
		// The loading cover hides when the server's reply has been handled.
		Assert.True(RunUntil(() => !m.getGO("LoadingCont").activeSelf, 5));
		Assert.Equal(nick, user.Nick);
		Assert.Equal(nick + " (ID: " + user.Id + ")", m.getLabel("usernameLabel").text);
		lock (ServerStandIn.Game) Assert.Equal(nick, ServerStandIn.Game.Users.First(u => u.Id == user.Id).Nick);
		// The top bar's name label starts with the new nick, so the change reaches the HUD too.
		Assert.StartsWith(nick, Text(GUIDataManager.getInstance().transform, "TopCenterButtonWrapper/UserStatusWrapper/NameLabel"));
	}

	// An empty nick is not sent; one the server refuses (taken) leaves the old nick.
	[Fact]
	public void AnEmptyOrTakenNickKeepsTheOldOne()
	{
		StartGame();
		string other;
		// A second server user is made through the server's "createUser" handler, and its nick is
		// read from the reply's data so the player can try to take it.
		lock (ServerStandIn.Game) other = (string)ServerStandIn.Game.Handle("createUser", new Dictionary<string, string>())["data"]["nick"];
		UserModal m = OpenProfile();
		MUser user = MUser.getInstance();
		string old = user.Nick;
		// A nick of only spaces counts as empty: no request is sent, so no loading cover shows and
		// the name label returns.
		EditNick(m, "   ");
		Assert.False(m.getGO("LoadingCont").activeSelf);
		Assert.Equal(old, user.Nick);
		Assert.True(m.getGO("usernameLabel").activeSelf);

		EditNick(m, other);
		// One second gives the server time to refuse; afterwards the old nick is kept by the game,
		// in the label and on the server.
		EngineLoop.RunFor(1f);
		Assert.Equal(old, user.Nick);
		Assert.Equal(old + " (ID: " + user.Id + ")", m.getLabel("usernameLabel").text);
		Assert.False(m.getGO("LoadingCont").activeSelf);
		lock (ServerStandIn.Game) Assert.Equal(old, ServerStandIn.Game.Users.First(u => u.Id == user.Id).Nick);
	}

	[Fact]
	public void AChallengeProposalShowsTheTrackAndBothPlayersAndGoStartsIt()
	{
		StartGame();
		MRace race = new MRace();
		race.setTrack(Tracks.getTrackById(1));
		race.setTotalLaps(3);
		// The best time 83456 is in milliseconds and is shown as 83.456 seconds; the rival has no
		// best time and shows "--".
		MRaceUser me = new MRaceUser { UserName = "Me", Level = 3, BestTimes = new[] { new MTrackTimePair { tid = 1, time = 83456 } } };
		MRaceUser rival = new MRaceUser { UserName = "Rival", Level = 5 };
		int go = 0, closed = 0;
		// The first callback counts closes and the second counts starts.
		ModalManager.showChallengeModal(race, me, rival, () => closed++, () => go++);
		EngineLoop.Frame();
		ChallengeModal c = Modal(ChallengeModal.modalid).GetComponent<ChallengeModal>();
		Assert.Equal(Translate.l("track.rome.name"), c.getLabel("TrackCont/TrackName").text);
		Assert.Equal("3", c.getLabel("TrackCont/LapNumLabel").text);
		Assert.Equal("Rival", c.getLabel("P2/NameLabel").text);
		Assert.Equal(Translate.l("user.lvl") + " 5", c.getLabel("P2/LevelLabel").text);
		Assert.Equal(Utils.formatTimeMillis(83.456f), c.getLabel("P1/BestTimeLabel").text);
		Assert.Equal("--", c.getLabel("P2/BestTimeLabel").text);

		Click(c.getGO("GoButton"));
		Assert.Equal(1, go);
		Assert.Null(Modal(ChallengeModal.modalid));
		// Go both runs the start callback and closes the modal, deactivating its object.
		Assert.False(c.gameObject.activeSelf);

		// Proposed again and declined: only the close callback runs.
		ModalManager.showChallengeModal(race, rival, me, () => closed++, () => go++);
		EngineLoop.Frame();
		Assert.Equal("Rival", c.getLabel("P1/NameLabel").text);
		Click(c.getGO("CloseButton"));
		Assert.Equal(1, go);
		// Declining runs only the close callback; the go count stays 1.
		Assert.Equal(1, closed);
		Assert.Null(Modal(ChallengeModal.modalid));
	}

	// The wheel picker shows the option in front, spins with a drag and, released, rests on the nearest option.
	[Fact]
	public void TheWheelPickerSpinsAndRestsOnTheNearestOption()
	{
		StartGame();
		InifiniteScrollView wheel = null;
		// Objects made inside Build get their Start calls in the next frame.
		EngineLoop.Build(() => {
			GameObject go = Scenes.Child(Go("UI Root/Camera/Anchor"), "Wheel");
			// The wheel's Start may run before its options' (Unity sets no order between objects).
			wheel = go.AddComponent<InifiniteScrollView>();
			for (int i = 0; i < 8; i++) {
				// Eight options with indices 0 to 7, each with a sprite and a label child.
				Scenes.Add<InfiniteScrollViewElement>(go, "Option" + i).index = i;
				Scenes.Add<UISprite>(go, "Option" + i + "/Sprite");
				Scenes.Add<UILabel>(go, "Option" + i + "/Label");
			}
		});
		int chosen = -1;
		// onScroll reports the index of the option that comes to rest in front.
		wheel.onScroll += i => chosen = i;
		EngineLoop.Frame();
		// At rest, option 1 is in front, and only its label is shown.
		Assert.Equal(1, chosen);
		Assert.Equal(new[] { 1 }, wheel.elements.Where(e => e.getGO("Label").activeSelf).Select(e => e.index));

		// A drag of a bit less than one option, then released: the wheel goes on to the next option.
		wheel.SendMessage("OnPress", true);
		wheel.SendMessage("OnDrag", new Vector2(0f, 75f));
		EngineLoop.RunFor(1.5f);
		// After the 75-pixel drag, the angle lies between -86 and -78, short of -90, where option
		// 2 rests.
		Assert.InRange(wheel.currentAngle, -86f, -78f);
		wheel.SendMessage("OnPress", false);
		EngineLoop.RunFor(1.5f);
		// On release the wheel settles at -90 and reports option 2, so the options sit 45 degrees
		// apart in these checks (-45 for option 1).
		Assert.Equal(-90f, wheel.currentAngle, 0);
		Assert.Equal(2, chosen);

		// A shorter drag back, released past half an option: the wheel eases on to the next option without passing it.
		wheel.SendMessage("OnPress", true);
		wheel.SendMessage("OnDrag", new Vector2(0f, -55f));
		EngineLoop.RunFor(1.5f);
		// The drag back leaves the angle between -67 and -60; at about -63 it is 18 degrees from
		// -45 and 27 from -90, so -45 is the nearest rest.
		Assert.InRange(wheel.currentAngle, -67f, -60f);
		wheel.SendMessage("OnPress", false);
		float highest = wheel.currentAngle;
		// Forty-five frames track the highest angle reached, to show the easing never goes above
		// -45.
		for (int f = 0; f < 45; f++) {
			EngineLoop.Frame();
			highest = Math.Max(highest, wheel.currentAngle);
		}
		Assert.Equal(-45f, wheel.currentAngle, 0);
		Assert.True(highest <= -45f, "passed the option: " + highest);
		Assert.Equal(1, chosen);
	}

	// A linear layout (as a prefab sets it: a panel, the UI camera on layer 11, two elements) places its children by its alignments.
	[Fact]
	public void TheLinearLayoutPlacesItsChildrenByItsAlignment()
	{
		// Screen 1280 x 720, margins 128 and 72. Returns the children's centres in screen pixels.
		Func<UILinearLayout.lType, UILinearLayout.hAlign, UILinearLayout.vAlign, int, int, Vector3[]> place = (type, h, v, w, ht) => {
			// Each call builds a fresh root: a UIPanel, an orthographic camera that renders only
			// layer 11, and a layout with two sprites of the given size, each marked as a layout
			// element.
			Camera cam = null;
			UILinearLayout layout = null;
			EngineLoop.Build(() => {
				GameObject root = new GameObject("Layout Root");
				root.AddComponent<UIPanel>();
				cam = Scenes.Child(root, "Camera").AddComponent<Camera>();
				cam.gameObject.layer = 11;
				cam.cullingMask = 1 << 11;
				cam.orthographic = true;
				layout = Scenes.Child(root, "Layout").AddComponent<UILinearLayout>();
				layout.layoutType = type;
				layout.horizontalAlign = h;
				layout.verticalAlign = v;
				foreach (string name in new[] { "1", "2" }) {
					UISprite sprite = Scenes.Add<UISprite>(layout.gameObject, name);
					sprite.width = w;
					sprite.height = ht;
					sprite.gameObject.AddComponent<UILinearLayoutElement>();
				}
			});
			// One frame lets the layout place its children.
			EngineLoop.Frame();
			// Each child's world position is turned into screen pixels through the layout's own
			// camera.
			Vector3[] centres = layout.children.Select(c => cam.WorldToScreenPoint(c.transform.position)).ToArray();
			// The root is destroyed and a frame run, so the next call does not find this layout;
			// Unity only destroys objects at the end of a frame.
			UnityEngine.Object.Destroy(layout.transform.parent.gameObject);
			EngineLoop.Frame();
			return centres;
		};

		// Vertical, centred in the middle: 1024 x 204.8 children one margin apart, the column centred on the screen.
		Vector3[] p = place(UILinearLayout.lType.vertical, UILinearLayout.hAlign.center, UILinearLayout.vAlign.middle, 500, 100);
		// The inner width is 1280 - 2 × 128 = 1024, so 500 × 100 sprites scale by 2.048 to 1024 ×
		// 204.8. Both centres lie at x = 640, rounded to one decimal.
		Assert.Equal(new[] { 640f, 640f }, p.Select(c => (float)Math.Round(c.x, 1)));
		Assert.Equal(204.8f + 72f, p[0].y - p[1].y, 1);
		// The two centres are 204.8 + 72 apart and balance around the screen's middle, y = 360.
		Assert.Equal(360f, (p[0].y + p[1].y) / 2, 1);

		// Vertical, top right: children shrunk to fit (207.5 square) hang from the top margin, one margin apart, against the right margin.
		float side = 504f / 1224f * 504f;
		p = place(UILinearLayout.lType.vertical, UILinearLayout.hAlign.right, UILinearLayout.vAlign.top, 100, 100);
		// Against the right margin: 1280 - 128 - 103.8 gives x ≈ 1048.2. Hanging from the top: 720
		// - 72 - 103.8 gives y ≈ 544.2.
		Assert.Equal(1280f - 128f - side / 2, p[0].x, 1);
		Assert.Equal(720f - 72f - side / 2, p[0].y, 1);
		Assert.Equal(side + 72f, p[0].y - p[1].y, 1);

		// Horizontal, right: 144 x 576 children, the second against the right margin, the first one margin left of it.
		p = place(UILinearLayout.lType.horizontal, UILinearLayout.hAlign.right, UILinearLayout.vAlign.middle, 50, 200);
		// A 144-wide child against the right margin has its centre at 1280 - 128 - 72 = 1080.
		Assert.Equal(1280f - 128f - 72f, p[1].x, 1);
		// The centres are one width plus a 128 gap apart, 144 + 128 = 272, which puts the first
		// child's centre at 808.
		Assert.Equal(144f + 128f, p[1].x - p[0].x, 1);
	}
}
