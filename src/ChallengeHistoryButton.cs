/*
 * Shows a badge with the count of new challenges and clears it when the history is opened. The
 * static instance lets other code refresh the badge through RefreshReceivedNotifications. The most
 * recent Awake owns that slot.
 */
using UnityEngine;
using System.Collections;

public class ChallengeHistoryButton : MonoBehaviour {

	private GameObject modal;
	private FinderBaseClass finder;
	private static ChallengeHistoryButton instance;

	void Awake () {
		finder = GetComponent<FinderBaseClass>();
		instance = this;
		RefreshNotifications();
	}

	public void RefreshNotifications() {

		// A count of 0 or below hides the badge.
		if ( common.model.MUser.getInstance().DeltaChallenges > 0 ) {
			finder.getGO("notification").SetActive(true);
			finder.getLabel("notification/Label").text = "" + common.model.MUser.getInstance().DeltaChallenges;
			// Starts the coroutine by name, so the name must match the method below.
			StartCoroutine("RedrawBadge");
		} else {
			finder.getGO("notification").SetActive(false);
		}
	}

	public static void RefreshReceivedNotifications() {
		if ( instance != null ) {
			instance.RefreshNotifications();
		}
	}

	/// <summary>
	/// After the frame has been drawn, recolours the badge sprite, then turns its GameObject off
	/// and on again.
	/// </summary>
	private IEnumerator RedrawBadge () {
		yield return new WaitForEndOfFrame ();
		finder.getSprite("notification/sprite").color = Color.red; 
		finder.getSprite("notification/sprite").gameObject.SetActive(false);
		finder.getSprite("notification/sprite").gameObject.SetActive(true);
	}

	void OnClick() {
		ModalManager.showChallengeHistoryModal();
		finder.getGO("notification").SetActive(false);
		// The count is reset in memory and in PlayerPrefs, and saved at once, so it stays at zero
		// across sessions.
		common.model.MUser.getInstance().DeltaChallenges = 0;
		PlayerPrefs.SetInt(CurrentUserParameters.ppUserDeltaChallenge, 0);
		PlayerPrefs.Save();
	}

	void OnDestroy () {
		// Clears the slot regardless of which button last claimed it.
		instance = null;
	}
}
