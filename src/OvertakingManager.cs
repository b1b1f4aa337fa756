/*
 * Runs the overtaking minigame. It starts both OvertakeVehicles, giving each the other's car,
 * prepares the barrier car, plays a countdown at one second per step once the starting gate is
 * passed, and shows crash particles where vehicles report them. gameMan must be an
 * OvertakingSimulator, since StartMinigame casts it to read the prepare distance. Reset hides
 * every countdown element and restores both cars.
 */
using UnityEngine;
using System.Collections;

public partial class OvertakingManager : SimMinigameManager{
	public Transform raceGfx;
	public GameObject starter;
	public GameObject countDown3;
	public GameObject countDown2;
	public GameObject countDown1;
	public GameObject go;
	public GameObject crashSet;

	void Start(){
		starter.SetActive(false);
		countDown3.SetActive(false);
		countDown2.SetActive(false);
		countDown1.SetActive(false);
		go.SetActive(false);
	}
	
	public override void StartMinigame(SimulatorManager initGameMan, int initDifficulty){
		base.StartMinigame(initGameMan, initDifficulty);
		SoundManager.playFX(soundFX.introMinigame,false,false);
		starter.SetActive(true);
		finishLine.SetActive(true);
		userCar.GetComponent<OvertakeVehicle>().StartRunning(this, opponentCar, difficulty);
		opponentCar.GetComponent<OvertakeVehicle>().StartRunning(this, userCar, difficulty);
		gameMan.barrierCar.Prepare(((OvertakingSimulator)gameMan).prepareDistance);
	}

	public void OnStartingGatePassed(){
		StartCountdown();
	}
	public void StartCountdown(){
		countDown3.SetActive(true);
		// Invoke chain: 3, 2, 1 and go appear one second apart and stay shown until Reset. OnGo
		// hides the race graphics 4 s after the countdown starts.
		Invoke("OnCountDown3", 1f);
	}
	void OnCountDown3(){
		countDown2.SetActive(true);
		Invoke("OnCountDown2", 1f);
	}
	void OnCountDown2(){
		countDown1.SetActive(true);
		Invoke("OnCountDown1", 1f);
	}
	void OnCountDown1(){
		go.SetActive(true);
		Invoke("OnGo", 1f);
	}
	void OnGo(){
		SoundManager.playFX(soundFX.goMinigame,false,false);	
		SoundManager.playFX(soundFX.carEngineStart,false,false);	
		
		raceGfx.gameObject.SetActive(false);
	}

	public void GenerateCrashParticles(Vector3 position){
		crashSet.SetActive(true);
		crashSet.transform.position = position;
		// Moves the one reusable crash set and replays all its child particle systems, so a second
		// crash relocates the first effect.
		foreach(ParticleSystem ps in crashSet.GetComponentsInChildren<ParticleSystem>()){
			ps.Play();	
		}
	}
	
	public override void Reset(){
		base.Reset();
		finishLine.SetActive(false);
		userCar.GetComponent<OvertakeVehicle>().Reset();
		opponentCar.GetComponent<OvertakeVehicle>().Reset();
		starter.SetActive(false);
		countDown3.SetActive(false);
		countDown2.SetActive(false);
		countDown1.SetActive(false);
		go.SetActive(false);
		crashSet.SetActive(false);
		raceGfx.gameObject.SetActive(true);
	}
}
