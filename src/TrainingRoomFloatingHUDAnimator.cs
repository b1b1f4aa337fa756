/*
 * Floating HUD in the training room that fades and turns when the camera switches between the
 * driver and the simulator, and staggers the notification animations of the three TV screens and
 * the skip button. Start records the starting orientation and plays the enter animation.
 * TrainingCameraManager calls it at each move, and also calls GoToTrainingTrack by name when a
 * camera move ends.
 */
using common.model;
using UnityEngine;

public class TrainingRoomFloatingHUDAnimator : MonoBehaviour {

	public UIPanel panel;

	public skipDriverTrainingButton SkipTrainingButton;

	//for instance method
	private static TrainingRoomFloatingHUDAnimator instance = null;

	public static TrainingRoomFloatingHUDAnimator getInstance() {
		return instance;
	}

	private Vector3 startingRight;
	private Vector3 startingForward;

	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		startingRight = this.gameObject.transform.right;
		startingForward = this.gameObject.transform.forward;
		StartAnimation(true);
	}
	
	void OnDestroy() {
		instance = null;
	}

	public void StartAnimation(bool enable) {
		// Alpha is first set to the opposite of the target, so each fade runs its full range:
		// enabling goes 0 to 1, disabling 1 to 0.
		panel.alpha = enable?0:1;
		TweenAlpha.Begin(panel.gameObject,1,enable?1:0);
		// Enabling faces the HUD along -startingRight and turns it to y=189; disabling faces
		// startingForward and turns it to y=90, over 3.5 seconds.
		this.gameObject.transform.forward = (enable?-startingRight:startingForward);
		iTween.RotateTo(this.gameObject, iTween.Hash("time", 3.5f, "rotation", new Vector3(0,(enable?189:90),0)));
	}
	
	public void OnStartMoveToSimulator() {

        int i = 0;
        // TVs 0, 1 and 2 enter after 0, 0.25 and 0.5 seconds; the loop leaves i at 3, so the skip
        // button follows at 0.75.
        for (i = 0; i < 3; i++ ) {
        	TrainingRoomTvScreen.getTv(i).AnimateNotificationEnter(i/4f);
        }
		SkipTrainingButton.AnimateNotificationEnter(i/4f);                
	}
	
	public void OnStartMoveToDriver() {
		int i = 0;
		// Exit runs in reverse order: the skip button leaves at once, then TVs 0, 1 and 2 after
		// 0.25, 0.5 and 0.75 seconds.
		SkipTrainingButton.AnimateNotificationExit(i/4f);
		for (i =1; i <= 3; i++ ) {
			TrainingRoomTvScreen.getTv(i-1).AnimateNotificationExit(i/4f);
		}
	}

	public void GoToTrainingTrack() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.trainingTrack);
	}
}
