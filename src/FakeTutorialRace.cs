/*
 * Runs the scripted tutorial race. Start places both cars on their named paths at zero speed, and
 * callers start, stop and resume them through the speed setters. The finish trigger on this object
 * ends the race: when the user's car enters it, the tutorial state machine advances one step. A
 * coroutine then swaps the race scene for the results scene and finally stops both cars. The
 * static instance exists from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class FakeTutorialRace : MonoBehaviour {
	protected static FakeTutorialRace instance;
	public GameObject raceResultSceneWrapper;
	public GameObject raceSceneWrapper;

	public GameObject RaceResultsHUDWrapper;
	public GameObject RaceFinishedHUDWrapper;

	public bool isRunning;
	public SteeringBehaviours userCar;
	public SteeringBehaviours cpuCar;
	
	private bool collisionDetected;
	
	public Camera mainCamera;
	
	public static FakeTutorialRace getInstance(){
		return instance;
	}
	
	// Use this for initialization
	void Start () {
		//recupera le istanze
		instance = this;

		//setting up the first car
		iTweenPath.FixConstantSpeedPath ("User1", 100, 0.8f);
		// Both paths are adjusted and then looked up by name, so these names must match paths
		// registered with iTweenPath in the scene.
		iTweenPath.FixConstantSpeedPath ("CPU", 100, 0.8f);
		userCar.Path = iTweenPath.GetPath ("User1");
		userCar.pathWay = new UnitySteer.Vector3Pathway(userCar.Path, 1.0f, true);
		userCar.gameObject.GetComponent<VehicleV3> ().LoadPilotTexture (common.model.MDriver.Schools.Tiger);
		userCar.gameObject.GetComponent<VehicleV3> ().LoadHull (common.model.MDriver.Schools.Tiger, false, -1, -1, new Color ());
		
		cpuCar.Path = iTweenPath.GetPath ("CPU");
		cpuCar.pathWay = new UnitySteer.Vector3Pathway(cpuCar.Path, 1.0f, true);
		cpuCar.gameObject.GetComponent<VehicleV3> ().LoadHull (common.model.MDriver.Schools.Dragon, false, -1, -1, new Color ());
		cpuCar.gameObject.GetComponent<VehicleV3> ().LoadPilotTexture (common.model.MDriver.Schools.Dragon);

		// The cars stay still until startRace or resumeRace raises their top speed.
		userCar.maxWalkSpeed = 0;
		cpuCar.maxWalkSpeed = 0;
		
		collisionDetected = false;
	}
	
	public bool getCollisionDetected(){
		return collisionDetected;
	}
	
	void OnTriggerEnter(Collider collision){
		// The match is by object name, so the CPU car or any other collider passing through is
		// ignored.
		if(collision.gameObject.name == "__User_Vehicle v3") {
			TutorialFSM<TutorialGuy>.getInstance().forceOneStep();
			StartCoroutine(goToResultScene(5.0f));
		}
	}
	
	public void setFinishCollider(bool status){
		collider.enabled = status;
	}
	
	public void prepareToRace(){
		// Ends the camera's scripted iTween motion and hands control to CameraMover.
		mainCamera.GetComponent<iTweenEvent>().Stop();
		mainCamera.GetComponent<iTweenEvent>().enabled = false;
		mainCamera.GetComponent<CameraMover>().enabled = true;
	}
	
	public void startRace(){
		userCar.maxWalkSpeed = 5;
		cpuCar.maxWalkSpeed = 5;

		isRunning = true;
	}
	
	public void resumeRace(){
		userCar.maxWalkSpeed = 5;
		// On resume the CPU car runs slightly slower, 4.8 against 5, so the user's car pulls
		// ahead.
		cpuCar.maxWalkSpeed = 4.8f;
		
		isRunning = true;
	}
	
	public void stopRace(){

		userCar.maxWalkSpeed = 0;
		cpuCar.maxWalkSpeed = 0;
		
		isRunning = false;
	}

	public bool getIsRunning(){
		return isRunning;
	}
	
	void OnDestroy(){
		// Clears the registered iTweenPath paths and the static instance so a reloaded scene
		// starts empty.
		iTweenPath.clearPaths();
		instance = null;
	}

	private IEnumerator goToResultScene(float delay){
		collisionDetected = true;

		//this should have been done:
		// 1 - in CpuRaceHUDPanel after the race is finished and we have to transact to the results scene;
		// 2 - in RaceController after the race is finished;
		// but we currently have all things here
		RaceFinishedHUDWrapper.SetActive (true);

		// With delay 5, the results appear 5 seconds after the finish, and the cars are stopped 13
		// seconds after the finish.
		yield return new WaitForSeconds(delay);
		
		userCar.gameObject.SetActive (false);
		cpuCar.gameObject.SetActive (false);

		RaceFinishedHUDWrapper.SetActive (false);
		raceResultSceneWrapper.SetActive (true);
		raceSceneWrapper.SetActive (false);
		NGUIManager.getInstance ().raceHUDWrapper.SetActive (false);
		
		AlreRoAudioManager.getInstance().MultiplyAllSourcesVolume(true);
		AlreRoAudioManager.getInstance().stopCameraSource();
		RaceResultsHUDWrapper.SetActive(true);

		yield return new WaitForSeconds(delay + 3f);

		stopRace ();
	}
}
