/*
 * Runs a drag race between the player's and an opponent's DragRaceVehicle. A timed light sequence
 * gives the green, the opponent launches after a delay based on difficulty, and the player
 * launches through StartUserCar. The vehicles report back through OnRaceWon when they cross the
 * finish and through OnRaceLost on a fault. ShowFeedback grades each gear change with a picture.
 * The light coroutine reads the shared flags and stops once raceEnded is set. Reset must run
 * before the next start because it rewinds the light counter.
 */
using UnityEngine;
using System.Collections;

public class DragRaceManager : SimMinigameManager{
	public UIButton startButton;
	public UIButton gearButton;
	public UISprite progressBar;
	public GameObject startingLight; 
	public UISprite[] startingLights;
	public GameObject finishLine;
	public UITexture feedback;
	public Texture2D[] feedbackTextures;
	int lightToTurnOn;
	
	bool raceHasStarted;
	bool raceEnded;
	bool firstArrived;
	bool bothArrived;

	public UIPanel panel;
	
	void Start(){
		startButton.isEnabled = false;
		startButton.UpdateColor(false, true);
		startButton.transform.FindChild("OtherDecorations").gameObject.SetActive(false);
		gearButton.isEnabled = false;
		gearButton.UpdateColor(false, true);
		feedback.gameObject.SetActive(false);
		panel.Refresh();
	}
	
	public override void StartMinigame(SimulatorManager initGameMan, int initDifficulty){
		base.StartMinigame(initGameMan, initDifficulty);
		userCar.GetComponent<DragRaceVehicle>().Init(this, initDifficulty);
		opponentCar.GetComponent<DragRaceVehicle>().Init(this, initDifficulty);
		finishLine.SetActive(true);
		startingLight.SetActive(true);
		foreach(UISprite lightSprite in startingLights){
			lightSprite.color = new Color(0.2f, 0.2f, 0.2f);
		}
		startButton.isEnabled = true;
		startButton.transform.FindChild("OtherDecorations").gameObject.SetActive(true);
		raceEnded = false;
		StartCoroutine(TurnOnLight());
	}
	
	/// <summary>
	/// Runs once per light and schedules the next call. Counter 0 to 2 waits 1 s and turns one
	/// light red; 3 waits a random 1 to 3 s and turns all lights green; 4 waits 1 s and hides the
	/// gantry. The chain stops after 4, or as soon as raceEnded is set.
	/// </summary>
	IEnumerator TurnOnLight(){
		float timeToWait = 1;
		if (lightToTurnOn==3) timeToWait =  Random.Range(1f, 3f);
		yield return new WaitForSeconds(timeToWait);
		if (!raceEnded){
			if (lightToTurnOn < 3){
				startingLights[lightToTurnOn].color = Color.red;
				SoundManager.playFX(soundFX.trafficLightSingle, false, true);
				if (lightToTurnOn == 2) SoundManager.playDelayedFX(soundFX.carEngineStart, false, 1, true);
			}
			if (lightToTurnOn==3){
				foreach(UISprite lightSprite in startingLights){
					lightSprite.color = Color.green;
				}
				SoundManager.playFX(soundFX.trafficLightFinal, false, true);	
				raceHasStarted = true;
				StartCoroutine(StartOpponentCar());
			}
			if (lightToTurnOn==4){
				startingLight.SetActive(false);
			}
			lightToTurnOn++;
			if (lightToTurnOn<5){
				StartCoroutine(TurnOnLight());
			}
		}
	}
	
	IEnumerator StartOpponentCar(){
		// The opponent's reaction time shrinks with difficulty: difficulty 4 waits 0.7 - 0.1 = 0.6
		// s.
		yield return new WaitForSeconds(0.7f - difficulty * 0.025f);
		opponentCar.GetComponent<DragRaceVehicle>().StartRace();	
	}
	
	void StartUserCar(){
		SoundManager.playFX(soundFX.buttonMinigame);
		startButton.isEnabled = false;
		startButton.transform.FindChild("OtherDecorations").gameObject.SetActive(false);
		// Pressing before green is a false start: it shows the worst feedback picture and loses at
		// once.
		if (raceHasStarted){
			gearButton.isEnabled = true;
			userCar.GetComponent<DragRaceVehicle>().StartRace();
		}
		else{
			ShowFeedback(0);
			OnRaceLost();
		}
	}
	
	/// <summary>
	/// Bands of gear fill: under 0.3 gives picture 0, under 0.85 picture 1, under 0.94 picture 2,
	/// under 0.97 picture 3, up to 1 picture 4, and past 1 back to picture 1.
	/// </summary>
	public void ShowFeedback(float amountOnGear){
		feedback.gameObject.SetActive(true);
		if (amountOnGear < 0.3f) {
			feedback.mainTexture = feedbackTextures[0];
		} else if (amountOnGear < 0.85f) {
			feedback.mainTexture = feedbackTextures[1];	
		} else if (amountOnGear < 0.94f) {
			feedback.mainTexture = feedbackTextures[2];	
		} else if (amountOnGear < 0.97f) {
			feedback.mainTexture = feedbackTextures[3];	
		} else if (amountOnGear <= 1f) {
			feedback.mainTexture = feedbackTextures[4];	
		} else {
			feedback.mainTexture = feedbackTextures[1];	
		}
		// Pictures under 0.3 stay up. Others restart a 2 s hide timer, and stopping the earlier
		// timer by name works because it is also started by name.
		if (amountOnGear >= 0.3f){
			StopCoroutine("HideFeedback");
			StartCoroutine("HideFeedback", 2f);	
		}
	}
	
	IEnumerator HideFeedback(float secs = 2){
		yield return new WaitForSeconds(secs);
		feedback.gameObject.SetActive(false);
	}
	
	public void OnRaceWon(DragRaceVehicle whoWon){
		// The first car through decides the result, and won is set true only when that car is the
		// player's. The second arrival ends the race after 3 s.
		if (!firstArrived){
			firstArrived = true;
			if (whoWon.gameObject == userCar) won = true; 
		}else{
			bothArrived = true;
			gearButton.isEnabled = false;
			raceEnded = true;
			StartCoroutine(EndMinigame(3));
		}
	}
	
	public void OnRaceLost(){
		// The loss path ends the race right away with won false, and shuts the opponent down so it
		// stops accelerating.
		opponentCar.GetComponent<DragRaceVehicle>().ShutDownEngine();
		bothArrived = true;
		gearButton.isEnabled = false;
		raceEnded = true;
		won = false;
		StartCoroutine(EndMinigame(3));	
	}
	
	IEnumerator EndMinigame(int wait){
		yield return new WaitForSeconds(wait);
		gameMan.OnMinigameEnd(won);
	}
	
	public override void Reset(){
		base.Reset();
		feedback.gameObject.SetActive(false);
		// Rewinding the counter makes TurnOnLight begin again from the first light.
		lightToTurnOn = 0;
		raceHasStarted = false;
		firstArrived = false;
		bothArrived = false;
		foreach(UISprite lightSprite in startingLights){
			lightSprite.color = new Color(0.2f, 0.2f, 0.2f);
		}
		finishLine.SetActive(false);
		userCar.GetComponent<DragRaceVehicle>().Reset();
		opponentCar.GetComponent<DragRaceVehicle>().Reset();
	}
}
