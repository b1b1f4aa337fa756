/*
 * A TV screen per training type in the training room, showing how many sessions of that type
 * remain and starting that mini game. Each screen registers itself in a static map by
 * trainingTypeId, so the HUD animator can reach screens 0 to 2 with getTv. The badge shows the
 * count on red, or "ok!" on green at zero, and the screen is tinted grey when no sessions are
 * left. Clicks in the driver view go to TrainingRoomManager.manageClick. In the simulator view a
 * click picks this mini game and moves the camera to the track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainingRoomTvScreen : MonoBehaviour {

	//keep track of all trainingScreens
	private static Dictionary<int, TrainingRoomTvScreen> tvs = new Dictionary<int, TrainingRoomTvScreen>();
	private static bool changingScene = false;

	public static TrainingRoomTvScreen getTv(int training) {
		if (tvs.ContainsKey(training)) {
			return tvs[training];
		}
		return null;
	}

	public common.model.MTrainingSession.SessionType trainingType;
	public int trainingTypeId;
	/// <summary>
	/// The default is overwritten by refreshSessionNumber, which uses 3 when the driver has no
	/// entry for this training type.
	/// </summary>
	public int sessionsToDo = 2;

	public FinderBaseClass screenUIPanel;

	private Color red, green;
	private TweenPosition sessionNotificationPosition;

	void Awake() {
		if (!tvs.ContainsKey(this.trainingTypeId)) {
			tvs.Add(this.trainingTypeId, this);
		}
		red = Utils.HexToColor(0xCA0B18,1f);
		green = Utils.HexToColor(0x41B012,1f);
	}
	
	public void refreshSessionNumber() {
		common.model.MDriver driver = common.model.MTalentScout.getInstance().getDriver();
		if (driver.TrainingSessions.ContainsKey(this.trainingType)) {
			this.sessionsToDo = driver.TrainingSessions[this.trainingType].ToDo();
		} else {
			this.sessionsToDo = 3;
		}
		screenUIPanel.getLabel("SessionNotification/Label").text = (sessionsToDo!=0) ? ""+sessionsToDo : "ok!";
		screenUIPanel.getSprite("SessionNotification/bg").color = (sessionsToDo!=0) ? red : green;
		// Negative counts are possible here: they get a red badge with the number but a grey
		// screen, like zero.
		if (sessionsToDo > 0) renderer.material.color = Color.white;
		else renderer.material.color = Color.grey;
	}
	
	// Use this for initialization
	void Start() {
		refreshSessionNumber();
		// Cleared on Start, so the screens in a newly loaded room accept a click again.
		changingScene = false;
		// The label is hidden and the tween stopped until the HUD's enter animation shows them.
		screenUIPanel.getLabel("SessionNotification/Label").gameObject.SetActive(false);
		sessionNotificationPosition = screenUIPanel.getGO("SessionNotification").GetComponent<TweenPosition>();
		sessionNotificationPosition.enabled = false;
	}
	
	void OnDestroy() {
		tvs.Clear();
	}
	
	private void OnClick() {
		if (!TrainingRoomManager.getInstance().IsSimulatorSelected()) {
			TrainingRoomManager.getInstance().manageClick();
		} else {
			// Only one scene change is started even with several clicks, and screens with no
			// sessions left ignore clicks.
			if (!changingScene && this.sessionsToDo != 0) {
				changingScene = true;
				common.model.MTalentScout.getInstance().CurrentDriver.CurrentSelectedMiniGame = this.trainingType;
				TrainingCameraManager.goToTrainingTrack(this.transform);
			}
		}
	}

	public void AnimateNotificationExit(float delay) {
		// Exit reloads the count from the driver; enter reuses the last count loaded.
		refreshSessionNumber();
		StartCoroutine(DelayAnimate(delay,false));
	}
	
	public void AnimateNotificationEnter(float delay) {

		StartCoroutine(DelayAnimate(delay,true));
	}

	IEnumerator DelayAnimate(float delay, bool enter) {
		yield return new WaitForSeconds(delay);
		if (enter) {
			screenUIPanel.getLabel("SessionNotification/Label").gameObject.SetActive(true);
			screenUIPanel.getLabel("SessionNotification/Label").text = (sessionsToDo!=0) ? ""+sessionsToDo : "ok!";
			screenUIPanel.getSprite("SessionNotification/bg").color = (sessionsToDo!=0) ? red : green;
			// The tween is fetched here if Start has not yet stored it.
			if (sessionNotificationPosition == null) sessionNotificationPosition = screenUIPanel.getGO("SessionNotification").GetComponent<TweenPosition>();
			sessionNotificationPosition.Play(true);
		} else {
			screenUIPanel.getLabel("SessionNotification/Label").gameObject.SetActive(false);
			if (sessionNotificationPosition == null) sessionNotificationPosition = screenUIPanel.getGO("SessionNotification").GetComponent<TweenPosition>();
			sessionNotificationPosition.Play(false);
		}
	}
}
