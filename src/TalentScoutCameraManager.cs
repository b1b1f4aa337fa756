/*
 * Fades the talent scout scene in and, when arriving from the main menu or from no previous scene,
 * moves the camera from StartTransform to StartTargetTransform. When that move ends, the
 * first-time tutorial is spawned. GoToMainMenu reverses the move while fading to opaque and
 * changes scene when the move completes.
 */
using UnityEngine;

public class TalentScoutCameraManager : MenuCameraManager {
		
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		//fade in
		fadeBackground( 0f, 2.5f, false );
		
		MenuScenesManager msm = MenuScenesManager.getInstance();
		if( msm.getPreviousScene() == MenuScenesManager.Scene.none || msm.getPreviousScene() == MenuScenesManager.Scene.mainmenu )
		{
			moveCamera( StartTransform, StartTargetTransform, 3f, this.gameObject, "onCompleteFadingAnimation" );
		}
	}
	
	public void onCompleteFadingAnimation()
	{
		//check if the tutorial is already performed
		var status = CurrentUserParameters.getInstance().getTutorialStatus( 0 );
		
		// Status 1 is written as soon as the tutorial is spawned, so it appears only on the first
		// arrival.
		if( status == 0 )
		{
			//activate tutorial click on talentscout
			GameObject go = ( GameObject ) Instantiate( Resources.Load( "Tutorial/AngieTutorial" ), Vector3.zero, Quaternion.identity );
			go.name = "Angie tutorialClickOnTalentScout";
			go.transform.parent = NGUITools.FindCameraForLayer( 11 ).transform;
			go.transform.localPosition = new Vector3( go.transform.localPosition.x, go.transform.localPosition.y, 0f );
			go.transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
			go.GetComponentInChildren<TutorialEvent>().setTutorialEvent( new TutorialClickOnTalentScout(), "tutorialTalentScout" );
			CurrentUserParameters.getInstance().setTutorialStatus( 0, 1 );
		}
	}
	
	public void GoToMainMenu()
	{
		SoundManager.playFX( soundFX.buttonStandard );
		moveCamera( StartTargetTransform, StartTransform, 1f, this.gameObject, "OnCompleteMoveCameraToMain" );
		fadeBackground( 1f, 1f, true );
	}
	
	void OnCompleteMoveCameraToMain()
	{
		MenuScenesManager.getInstance().changingSceneTo( MenuScenesManager.Scene.mainmenu );
	}
	
	void OnDestroy()
	{
		instance = null;
	}
}
