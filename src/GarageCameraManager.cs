/*
 * Drives the garage menu camera, registering itself as the menu camera singleton, marking the
 * garage as the current scene and animating in from a start pose, with a one-time tutorial when
 * the animation completes. switchFullCarView toggles between UI mode and an orbit mode in which
 * Update turns the camera around target from mouse, one-finger drag, auto-rotation and pinch zoom,
 * easing toward the computed pose. fadeHUD tweens both panels and OnCompleteFadePanel deactivates
 * whichever faded out. returnToHQ plays the path backwards and changes to the main menu once it
 * finishes.
 */
using UnityEngine;
using System.Collections;

public class GarageCameraManager : MenuCameraManager {
	
	public UIPanel buttonsPanel;
	public UIPanel notificationPanel;
	public GameObject bottomRightButtonWrapper;
	public float distance = 1.5f;
	public int cameraSpeed = 20;
	public Transform target;
	
	public float xTouchSpeed = 35.0F;
	public float yTouchSpeed = 20.0F;
	public float xMouseSpeed = 15.0F;
	public float yMouseSpeed = 55.0F;
	public int yMinLimit = 10;
	public int yMaxLimit = 80;
	public float minDistance = 0.5f;
	public float maxDistance = 1.5f;
	public float pinchSpeed;
	/// <summary>
	/// Finger spacing from the last pinch frame; comparing it with the current spacing picks zoom
	/// direction.
	/// </summary>
	float lastDist = 0.0f;
	float curDist;
	
	public float MaxAutoRotationSpeed = 3.0f;
	public float MaxAutoRotationAcc = 3.0f;
	/// <summary>
	/// Orbit yaw (x) and pitch (y) in degrees, seeded by initTouch.
	/// </summary>
	private float x = 0.0f;
	private float y = 0.0f;
	private float CurrentAutoRotationSpeed = 0.0f;
	private Touch touch;
	public bool stopTouch = false;
	
	
	private bool touchEnabled = false;
	
	
	void Awake(){
		//Setup Singleton
		MenuCameraManager.instance = this;
	}
	
	void OnDestroy() {
		MenuCameraManager.instance = null;
	}
	
	// Use this for initialization
	void Start () {
		MenuScenesManager scenesManager = MenuScenesManager.getInstance();
		scenesManager.setCurrentScene(MenuScenesManager.Scene.garage);
		
		// The callback name makes the base class call onCompleteEnterAnimation on this object when
		// the move ends.
		moveCamera(StartTransform,StartTargetTransform,2.0f,gameObject, "onCompleteEnterAnimation");
		fadeBackground(0,2.5f,false);
	}
	
	public void returnToHQ(){
		
		moveCamera(StartTargetTransform,StartTransform,2.0f, gameObject, "onCompleteExitAnimation");
		fadeBackground(1,1.0f,true);
	}
	
	void onCompleteExitAnimation(){
		MenuScenesManager scenesManager = MenuScenesManager.getInstance();
		scenesManager.changingSceneTo(MenuScenesManager.Scene.mainmenu);
	}

	void onCompleteEnterAnimation () {
		bgSprite.gameObject.SetActive(false);
        // The tutorial only spawns while the step's status is 0, and is marked completed straight
        // away so it appears once.
        if ( CurrentUserParameters.getInstance().getTutorialStatus(TutorialStep.ClickGarageButton) == 0 ) {
            GameObject tutObj = (GameObject)Instantiate(Resources.Load("Tutorial/AngieTutorial"), Vector3.zero, Quaternion.identity);
            tutObj.name = "Angie tutorialClickOnGarage";
            tutObj.transform.parent = NGUITools.FindCameraForLayer(11).transform;
            tutObj.transform.localPosition = new Vector3(tutObj.transform.localPosition.x, tutObj.transform.localPosition.y, 0f);			
            tutObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            tutObj.GetComponentInChildren<TutorialEvent>().setTutorialEvent(new TutorialClickOnGarage(), "tutorialGarage");
            CurrentUserParameters.getInstance().setTutorialStatus(TutorialStep.ClickGarageButton, TutorialStatus.Completed);
        }
	}
	
	
	public bool isFullViewEnabled()
	{
		return touchEnabled;
	}
	
	public IEnumerator delayedSwitch( bool moveCamera = true,float delay =0 )
	{
		yield return new WaitForSeconds( delay );
		switchFullCarView( moveCamera );
		
	}
	
	/// <summary>
	/// The branch reads the old touchEnabled value before it is flipped. Leaving orbit mode
	/// re-enables UICamera and moves back to the start target, while entering it disables UICamera
	/// and seeds the angles.
	/// </summary>
	public void switchFullCarView( bool moveCamera = true )
	{
		stopTouch = false;
		if(touchEnabled)
		{
			gameObject.GetComponent<UICamera>().enabled = true;
			// The this. prefix is needed because the parameter moveCamera hides the method.
			this.moveCamera(this.transform,this.StartTargetTransform,2.0f);
		}else{
			gameObject.GetComponent<UICamera>().enabled = false;
			initTouch();
		}
		
		touchEnabled = !touchEnabled;
		
		if( moveCamera )
			fadeHUD( !touchEnabled );
	}
	
	public void fadeHUD( bool enable )
	{
		float alpha = 0;
		
		if( enable )
		{
			buttonsPanel.gameObject.SetActive( true );
			notificationPanel.gameObject.SetActive( true );
			alpha = 1;
		}
		
		TweenAlpha ta = UITweener.Begin<TweenAlpha>( buttonsPanel.gameObject, 1.0f);
		// Starting from the current alpha lets a fade interrupted midway continue without a jump.
		ta.from = ta.alpha;
		ta.to = alpha;
		ta.callWhenFinished = "OnCompleteFadePanel";
		ta.eventReceiver = gameObject;
		
		ta = UITweener.Begin<TweenAlpha>( notificationPanel.gameObject, 1.0f);
		ta.from = ta.alpha;
		ta.to = alpha;
		ta.callWhenFinished = "OnCompleteFadePanel";
		ta.eventReceiver = gameObject;
	}
	
	public void OnCompleteFadePanel( TweenAlpha t )
	{
		// Only fade-outs deactivate the panel, so hidden panels stop taking input.
		if( t.to == 0 )
		{
			t.gameObject.SetActive( false );
		}
	}
	
	void initTouch()
	{
		// Seeding from the current angles stops the camera snapping when orbit begins.
		Vector3 angles = transform.eulerAngles;
   		x = angles.y;
		y = angles.x;
		
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
        
	}

	
	void Update () {
        if (target && touchEnabled && !stopTouch)
        {
			// Scroll is scaled by distance, so zoom is proportional: distance 1.0 with scroll 0.1
			// becomes 1.1 before clamping.
			distance += Input.GetAxis("Mouse ScrollWheel")* distance;
			distance = Mathf.Clamp(distance, minDistance, maxDistance);
			
			x+= CurrentAutoRotationSpeed*0.02f;
			
			
		if(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			CurrentAutoRotationSpeed = 0;
			touch = Input.GetTouch(0);
        		x+= touch.deltaPosition.x * xTouchSpeed * 0.02f;
				y-= touch.deltaPosition.y * yTouchSpeed *0.02f;
		}
		else if(Input.GetMouseButton(0) && Input.touchCount == 0)
		{
				CurrentAutoRotationSpeed = 0;
        		x+=Input.GetAxis("Mouse X") * xMouseSpeed * 0.02f;
				y-=Input.GetAxis("Mouse Y") * yMouseSpeed *0.02f;
		}
		
		
		
		// Auto-rotation ramps back after a drag resets it: with acceleration 3 it adds 0.06 per
		// frame, reaching 3 after about 50 frames.
		if(CurrentAutoRotationSpeed<MaxAutoRotationSpeed)
			CurrentAutoRotationSpeed+=MaxAutoRotationAcc*0.02f;
		
		if(Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) )
		{
			Touch touchZero = Input.GetTouch(0);
		    Touch touchOne = Input.GetTouch(1);
		    curDist = Vector2.Distance(touchZero.position, touchOne.position);
		    if(curDist > lastDist)
			{
				// The step size is the length between the two fingers' delta vectors, times
				// pinchSpeed, divided by 10.
				distance += (Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition)*pinchSpeed )/10;
			}
		    else
			{
				distance -= (Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition)*pinchSpeed)/10;
			}
		    lastDist = curDist;
		}
		
		
			
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			Vector3 nDistance = new Vector3(0.0f, 0.0f, -distance);
			// Rotating the backward offset (0,0,-distance) and adding the target position puts the
			// camera on a sphere facing the target.
			Vector3 position = rotation * nDistance + target.position;		
			
			// The camera moves a fraction cameraSpeed*smoothDeltaTime of the way each frame, e.g.
			// 20*0.016 = 0.32.
			transform.position = Vector3.Lerp( transform.position , position , cameraSpeed * Time.smoothDeltaTime );
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, cameraSpeed*Time.smoothDeltaTime);
        }
	}
	
	
	/// <summary>
	/// Wraps the angle back by 360 once and then clamps: 370 becomes 10, then clamps into
	/// [min,max].
	/// </summary>
	static float ClampAngle(float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}

	
}
