using UnityEngine;
using common.model;

/// <summary>
/// The player's settings and saved state on the device: PlayerPrefs key names, restoring the
/// models at start, saving them, spending money after a server OK, and tutorial progress.
/// </summary>
public class CurrentUserParameters
{
	// PlayerPrefs keys.
	public static string ppQualityToSet = "qualityToSet";
	public static string ppMusicEnabled = "musicEnabled";
	public static string ppSFXEnabled = "sfxEnabled";
	public static string ppUserDeltaChallenge = "userDeltaChallenge";
	public static string ppUserChalReceived = "userChalReceived";
	public static string ppUserLiveryId = "userLiveryId";
	public static string ppUserLiveryColor = "userLiveryColor";
	public static string ppUserLiveryModel = "userLiveryModel";
	public static string ppUserLiveryTexture = "userLiveryTexture";
	public static string ppTutorialStatus = "tutorialStatus";

	/// <summary>
	/// The map last shown in track selection (this run only).
	/// </summary>
	public static MapSelectionButton.maps lastLevelSelected { get; set; }

	private static CurrentUserParameters instance = null;

	private CurrentUserParameters()
	{
	}

	public static CurrentUserParameters getInstance()
	{
		if (instance == null) {
			instance = new CurrentUserParameters();
		}
		return instance;
	}

	/// <summary>
	/// Loads what was saved on this device: the user (Id, Hash, balances, …), the cars, the
	/// buildings and the drivers, then the challenge counters the push plug-in keeps. Whatever
	/// was never saved keeps its default (a new car, level-1 buildings, a level-1 driver).
	/// </summary>
	public void restoreUserData()
	{
		MUser user = MUser.getInstance();
		user.loadData();
		ChiefMechanic.getInstance().loadData();
		MasterBuilder.getInstance().loadData();
		MTalentScout.getInstance().loadData();
		user.DeltaChallenges = PlayerPrefs.GetInt(ppUserDeltaChallenge, user.DeltaChallenges);
		user.ChallengesReceived = PlayerPrefs.GetInt(ppUserChalReceived, user.ChallengesReceived);
	}

	// The three below go through Client, which holds the same save methods.
	public bool saveCurrentUser()
	{
		return Client.getInstance().saveCurrentUser();
	}

	public bool saveCurrentTalentScout()
	{
		return Client.getInstance().saveCurrentTalentScout();
	}

	public bool saveMasterBuilder()
	{
		return Client.getInstance().saveMasterBuilder();
	}

	/// <summary>
	/// Saves directly: Client.saveCurrentChiefMechanic writes nothing.
	/// </summary>
	public bool saveChiefMechanic()
	{
		return ChiefMechanic.getInstance().saveData();
	}

	/// <summary>
	/// Takes T-dollars from the user; false, with nothing taken, when there are not enough.
	/// </summary>
	public bool spendUserTDollars(int amount)
	{
		MUser user = MUser.getInstance();
		if (amount > user.Money) {
			return false;
		}
		user.Money -= amount;
		user.saveData();
		return true;
	}

	/// <summary>
	/// Takes credits from the user; false, with nothing taken, when there are not enough.
	/// </summary>
	public bool spendUserCredits(int amount)
	{
		MUser user = MUser.getInstance();
		if (amount > user.Credits) {
			return false;
		}
		user.Credits -= amount;
		user.saveData();
		return true;
	}

	/// <summary>
	/// Slot: 0 talent scout, 1 garage, 2 training room, 3 rankings. Status: 0 not shown yet,
	/// 1 completed.
	/// </summary>
	public int getTutorialStatus(int slot)
	{
		return PlayerPrefs.GetInt(ppTutorialStatus + slot, 0);
	}

	public void setTutorialStatus(int slot, int status)
	{
		PlayerPrefs.SetInt(ppTutorialStatus + slot, status);
		PlayerPrefs.Save();
	}
}
