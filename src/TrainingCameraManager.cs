/*
 * Camera controller for the training room, built on MenuCameraManager and storing itself in the
 * inherited static instance so the static methods used by TrainingRoomManager can move it. Start
 * fades in and picks an entry move from the previous scene. It moves the camera between the driver
 * view at StartTargetTransform and the simulator view at TrainingTrackTransform. Leaving for the
 * main menu or a training track passes moveCamera an object and a method name, and that method
 * changes scene.
 */
using UnityEngine;

public class TrainingCameraManager : MenuCameraManager  {

	public Transform TrainingTrackTargetTransform;
	public Transform TrainingTrackTransform;

	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		this.fadeBackground(0f, 2.5f, false);

		MenuScenesManager sceneMan = MenuScenesManager.getInstance();
		// Coming from no scene or the main menu plays the full entry move with the tutorial
		// callback; coming back from the training track starts at the track target without it; any
		// other previous scene gets no move.
		if (sceneMan.getPreviousScene() == MenuScenesManager.Scene.none ||
		    sceneMan.getPreviousScene() == MenuScenesManager.Scene.mainmenu) {
			this.moveCamera(this.StartTransform, this.StartTargetTransform, 3f, this.gameObject, "onCompleteFadingAnimation");
		} else if (sceneMan.getPreviousScene() == MenuScenesManager.Scene.trainingTrack) {
			this.moveCamera(TrainingTrackTargetTransform, this.StartTargetTransform, 3f);
		}
	
	}

	public void onCompleteFadingAnimation() {
		// Tutorial slot 2 at status 0 spawns the tutorial prefab on the layer 11 camera with z
		// reset to 0, then sets the status to 1 so it appears only once.
		if (CurrentUserParameters.getInstance().getTutorialStatus(2) == 0) {

			GameObject GO_tutorialClickOnTraining = (GameObject)Instantiate(Resources.Load("Tutorial/AngieTutorial"), Vector3.zero, Quaternion.identity);
			GO_tutorialClickOnTraining.name = "Angie tutorialClickOnTraining";
			GO_tutorialClickOnTraining.transform.parent = NGUITools.FindCameraForLayer(11).transform;
			GO_tutorialClickOnTraining.transform.localPosition = new Vector3(GO_tutorialClickOnTraining.transform.localPosition.x, GO_tutorialClickOnTraining.transform.localPosition.y, 0);
			GO_tutorialClickOnTraining.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			GO_tutorialClickOnTraining.GetComponentInChildren<TutorialEvent>().setTutorialEvent(new TutorialClickOnTraining(), "tutorialTraining");

			CurrentUserParameters.getInstance().setTutorialStatus(2, 1);
		} 
	}
	
	public static void goToSimulator() {
		if (instance != null) {
			// The cast is needed because instance is declared in the base class; the null check
			// covers calls after OnDestroy cleared it.
			TrainingCameraManager cm = (TrainingCameraManager)instance;
			TrainingRoomFloatingHUDAnimator.getInstance().OnStartMoveToSimulator();
            cm.moveCamera(cm.StartTargetTransform, cm.TrainingTrackTransform, 1f);
			TrainingRoomFloatingHUDAnimator.getInstance().StartAnimation(false);
		}
	}
	
	public static void goToDriver() {
		if (instance != null) {
			TrainingCameraManager cm = (TrainingCameraManager)instance;
			TrainingRoomFloatingHUDAnimator.getInstance().OnStartMoveToDriver();
            cm.moveCamera(cm.TrainingTrackTransform, cm.StartTargetTransform, 1f);
			TrainingRoomFloatingHUDAnimator.getInstance().StartAnimation(true);
		}
	}

	public static void goToMainMenu() {
		if (instance != null) {
			TrainingCameraManager cm = (TrainingCameraManager)instance;
			// The scene change happens in OnCompleteMoveCameraToMain, once the move has finished.
			cm.moveCamera(cm.StartTargetTransform, cm.StartTransform, 1f, cm.gameObject, "OnCompleteMoveCameraToMain");
			cm.fadeBackground(1f, 1f, true);
		}
	}

	public static void goToTrainingTrack(Transform t) {
		if (instance != null) {
			TrainingCameraManager cm = (TrainingCameraManager)instance;
            // Here the completion method is GoToTrainingTrack on the HUD animator, which loads the
            // training track scene.
            cm.moveCamera(cm.TrainingTrackTransform, t, 1.3f, TrainingRoomFloatingHUDAnimator.getInstance().gameObject, "GoToTrainingTrack");
			cm.fadeBackground(1f, 0.5f, true);
		}
	}

	void OnCompleteMoveCameraToMain() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
	}

	void OnDestroy(){
		instance = null;
	}
	
}
