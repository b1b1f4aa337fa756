/*
 * Owns the race tutorial. On Start it marks the tutorial quick race scene, builds a state machine
 * from the in-race step and the global tap step, and sets the message counter to 22. Update drives
 * the machine every frame. A new press sets the tap flag and requests one step update, which the
 * steps then consume. The class also offers raycast click checks for two cameras and toggles the
 * background tap collider and arrow.
 */
using UnityEngine;
using System;

public class TutorialGuy : MonoBehaviour {
	
	private TutorialFSM<TutorialGuy> mStateMachine;
	
	private bool mIsTapped;
	private bool mIsPressing;
	
	private bool mBackgroundTap;
	
	private RaycastHit hit;
	private Ray ray;
	
	public Camera camera;
	public Camera menuCamera;
	
	public Transform menu;
	
	public void setTapped(bool tap){
		mIsTapped = tap;	
	}
	
	public bool getTapped(){
		return mIsTapped;
	}
	
	// Use this for initialization
	public void Start () {
		MenuScenesManager.getInstance().setCurrentScene(MenuScenesManager.Scene.tutorialQuickRace);
		mStateMachine = new TutorialFSM<TutorialGuy>(this, new TutorialStepInRace(), new GlobalState());
		hit = new RaycastHit();
		mIsTapped=false;
		mIsPressing=false;
		mBackgroundTap = true;
		TutorialGeneralManager.getInstance().setMessageCounter(22);
	}
	
	// Update is called once per frame
	public void Update () {
		mStateMachine.Update();
	}
	
	public TutorialFSM<TutorialGuy> getFSM(){
		return mStateMachine;
	}
	
	private void OnPress (bool isDown)
    {
        // Only the first down event of a press counts; further downs before release are ignored.
        if (isDown && !this.mIsPressing)
        {
			mIsTapped = true;
			mIsPressing = true;
			
			getFSM().doUpdate = true;
        }
        if (!isDown)
        {	
            mIsPressing = false;
			mIsTapped = false;
        }
    }
	
	public bool getClickOnBuildConfirmation(String name){
		ray = camera.ScreenPointToRay (Input.mousePosition);
		// True only on the frame the left button goes down while the ray's nearest hit has the
		// given object name.
		if (Physics.Raycast (ray, out hit, Mathf.Infinity) && hit.collider.gameObject.name==name && Input.GetMouseButtonDown (0))
			return true;
		return false;
	}
	
	public bool getClickOnMenuConfirmation(String name){
		ray = menuCamera.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit, Mathf.Infinity) && hit.collider.gameObject.name==name && Input.GetMouseButtonDown (0))
			return true;
		return false;
	}
	
	public void setGlobalStateActivity(bool state){
		mBackgroundTap = state;
		if(state){
			TutorialGeneralManager.getInstance().showArrow();
			collider.enabled =true;
		}
		if(!state){
			TutorialGeneralManager.getInstance().hideArrow();
			collider.enabled = false;
		}
	}
	
	public bool getGlobalStateActivity(){
		return mBackgroundTap;
	}
	
	public void moveCameraToMenu(){
		camera.GetComponent<MainMenuCameraManager>().moveCamera(camera.transform, menu, 3.0f, null, string.Empty);
	}
}
