using System.IO;
using System.Linq;
using common.model;
using UnityEngine;
using Xunit;

/// <summary>The start (splash, new user or login, liveries, main menu), local data and the clock.</summary>
public class StartTests : GameTest
{
	/// <summary>
	/// Returns true only if the main menu becomes the loaded level within the limit. A timeout
	/// returns false, which the refused-hash test expects under its 5-second limit.
	/// </summary>
	static bool Boot(float seconds = 30f)
	{
		Application.LoadLevel("splash");
		return RunUntil(() => Application.loadedLevelName == "mainmenu", seconds);
	}

	/// <summary>A second run of the program on the same device: engine and singletons anew, data folder kept.</summary>
	void Restart()
	{
		// Prefs are reloaded before the singletons are cleared, so singletons built on the next
		// boot start from the stored values.
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		ClearSingletons();
	}

	[Fact]
	public void FirstBootCreatesAUserAndOpensTheMainMenu()
	{
		Assert.True(Boot(), "main menu not reached");
		// The default of -1 comes back when no id is saved, so a different value shows that the
		// first boot stored one.
		int id = PlayerPrefs.GetInt("userId", -1);
		Assert.NotEqual(-1, id);
		Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("userHash", "")));
		Assert.NotEmpty(MQRCar.liveries);
		lock (ServerStandIn.Game) Assert.Contains(ServerStandIn.Game.Users, u => u.Id == id);
	}

	[Fact]
	public void SecondBootLogsTheSavedUserIn()
	{
		Assert.True(Boot());
		int id = MUser.getInstance().Id;
		int users;
		// The count is taken before the restart. An equal count afterwards shows that the second
		// boot logged the saved user in rather than registering another.
		lock (ServerStandIn.Game) users = ServerStandIn.Game.Users.Count();
		Restart();
		Assert.True(Boot(), "main menu not reached on the second boot");
		Assert.Equal(id, MUser.getInstance().Id);
		lock (ServerStandIn.Game) Assert.Equal(users, ServerStandIn.Game.Users.Count());
	}

	[Fact] // The server refuses the saved hash, so the splash stays
	public void BootWithARefusedHashStaysOnTheSplash()
	{
		Assert.True(Boot());
		// A wrong hash is saved and the stored user data removed, so the second boot has to ask
		// the server with that hash.
		PlayerPrefs.SetString("userHash", "not-the-hash");
		PlayerPrefs.DeleteKey("MUser.data");
		Restart();
		Assert.False(Boot(5f));
		Assert.Equal("splash", Application.loadedLevelName);
	}

	[Fact]
	public void NoStorageShowsTheAlertThatQuits()
	{
		// This static flag stays set across tests, hence the reset in finally.
		GooglePlayOBBDownloader.storageAvailable = false;
		try {
			Application.LoadLevel("splash");
			EngineLoop.RunFor(0.5f);
			MiniModal modal = ModalManager.getInstance().getModal("miniModal").GetComponent<MiniModal>();
			Assert.Equal("alert.noStorageAvailable.message", modal.text);
			// The alert's button is clicked by message, and the quit request is then read from the
			// engine loop.
			modal.transform.FindChild("Buttons/SimpleButton").gameObject.SendMessage("OnClick");
			Assert.True(EngineLoop.QuitRequested);
		} finally {
			GooglePlayOBBDownloader.storageAvailable = true;
		}
	}

	[Fact] // The expansion file is fetched at the first start, so no alert follows
	public void FirstStartFetchesTheExpansionFile()
	{
		Assert.True(Boot());
		Assert.True(File.Exists(GooglePlayOBBDownloader.GetMainOBBPath(GooglePlayOBBDownloader.GetExpansionFilePath())));
		Assert.False(EngineLoop.QuitRequested);
	}

	[Fact]
	public void PendingPurchasesAreConsumedAndNothingIsPaidOtherwise()
	{
		// Cleared first, so the only pending purchase is the one added after the boot.
		GoogleIAB.ownedPurchases.Clear();
		Assert.True(Boot());
		int credits = MUser.getInstance().Credits;
		GoogleIAB.ownedPurchases.Add(new GooglePurchase { productId = "credits_100", purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
		MUser.getInstance().processPurchases();
		Assert.True(RunUntil(() => GoogleIAB.ownedPurchases.Count == 0, 5f));
		MUser.getInstance().processRefunds();
		EngineLoop.RunFor(0.5f);
		// Credits after the purchases and refunds are processed must equal the amount read before
		// the purchase was added.
		Assert.Equal(credits, MUser.getInstance().Credits);
	}

	[Fact]
	public void AdditiveLoaderLoadsBothScenes()
	{
		// A count of 2, together with both objects being found, shows that the loader built both
		// registered scenes.
		int built = 0;
		EngineLoop.RegisterScene("extraA", () => { built++; new GameObject("A"); });
		EngineLoop.RegisterScene("extraB", () => { built++; new GameObject("B"); });
		EngineLoop.Build(() => {
			AdditiveSceneLoader l = new GameObject("loader").AddComponent<AdditiveSceneLoader>();
			l.sceneToLoad = "extraA";
			l.sceneToLoadAfter = "extraB";
		});
		EngineLoop.RunFor(0.5f);
		Assert.Equal(2, built);
		Assert.NotNull(GameObject.Find("A"));
		Assert.NotNull(GameObject.Find("B"));
	}

	[Fact]
	public void ClientKeepsThePictureAndWipesThePrefs()
	{
		Texture2D t = new Texture2D(4, 3);
		Assert.True(Client.getInstance().saveTexture2DToFile(t, "FBprofileImg.png"));
		UITexture shown = new GameObject("pic").AddComponent<UITexture>();
		Client.getInstance().setUITextureFromFile(shown, "FBprofileImg.png", 1, 1);
		// A width of 4 matches the 4x3 texture saved above, so the texture shown was read back
		// from that file.
		Assert.Equal(4, shown.mainTexture.width);
		PlayerPrefs.SetInt("userId", 7);
		Client.getInstance().deleteLocalData();
		Assert.Equal(-1, PlayerPrefs.GetInt("userId", -1));
	}

	[Fact]
	public void SecondTickerCallsListenersOncePerSecond()
	{
		Assert.True(Boot());
		int ticks = 0;
		ClockManager.getInstance().SecondListener += (s, e) => ticks++;
		// Running 3.05 seconds allows for the first tick not coming at zero: ticks at 1, 2 and 3
		// seconds give 3, and a later first tick gives 2.
		EngineLoop.RunFor(3.05f);
		Assert.InRange(ticks, 2, 3);
	}

	[Fact] // The driver's level up found by the resync pops up over the sync alert
	public void LongPauseLogsInAgainAndRefreshesTheMenu()
	{
		Assert.True(Boot());
		lock (ServerStandIn.Game) {
			GameServer.User user = ServerStandIn.Game.Users.First(u => u.Id == MUser.getInstance().Id);
			user.Money = 1234;
			user.Driver.Level = 2;
		}
		EngineLoop.Pause(true);
		// The private field is set through reflection to refreshSeconds + 1 before now, so the
		// unpause is seen as a long pause.
		typeof(ClockManager).GetField("pauseTimestamp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(ClockManager.getInstance(), Utils.getTimestamp() - ClockManager.refreshSeconds - 1);
		EngineLoop.Pause(false);
		Assert.Equal("alert.gui.synchronization", ModalManager.getInstance().getModal("miniModal").GetComponent<MiniModal>().text);
		Assert.True(RunUntil(() => MUser.getInstance().Money == 1234, 5f), "no login after the pause");
		Assert.True(RunUntil(() => ModalManager.getInstance().getModal("notificationModal") != null, 2f), "no pop-up");

		// The sync's end closes the window on top, the pop-up; the sync alert is shown again and its button closes it.
		Assert.True(RunUntil(() => ModalManager.getInstance().getModal("notificationModal") == null, 5f), "pop-up not closed");
		ModalWindow sync = ModalManager.getInstance().getLast();
		Assert.Equal("miniModal", sync.id);
		Assert.True(sync.gameObject.activeSelf);
		sync.transform.FindChild("Buttons/SimpleButton").gameObject.SendMessage("OnClick");
		// An empty order list means that no modal window is left open.
		Assert.Empty(ModalManager.getInstance().modalOrderId);
	}

	[Fact] // The quit is asked by the splash's no-storage alert, and the host ends the run
	public void PendingQualityIsAppliedOnceAtStartAndAtQuit()
	{
		// Quality 0 is pending before the start. Afterwards the key reads as the -1 default, so it
		// was applied and removed.
		PlayerPrefs.SetInt(CurrentUserParameters.ppQualityToSet, 0);
		GooglePlayOBBDownloader.storageAvailable = false;
		try {
			Application.LoadLevel("splash");
			EngineLoop.RunFor(0.5f);
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.Equal(-1, PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet, -1));
			PlayerPrefs.SetInt(CurrentUserParameters.ppQualityToSet, 3);
			ModalManager.getInstance().getLast().transform.FindChild("Buttons/SimpleButton").gameObject.SendMessage("OnClick");
			// Quality 3 is queued before the quit. Main returning 1 ends the run, and the asserts
			// below check that the quit applied 3 and removed the key.
			Assert.Equal(1, Program.Main(new[] { "1" }));
		} finally {
			GooglePlayOBBDownloader.storageAvailable = true;
		}
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Equal(-1, PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet, -1));
	}
}
