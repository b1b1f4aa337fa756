/*
 * Drives the training simulator scene. Start reads the driver's level, selected minigame and
 * school, then plays the intro or starts the minigame at once. StartMinigame finds the scene's
 * manager for the type, marks the type as played and swaps the UI before setting up the cars. It
 * then asks the server to start the training when the user has an id, or just waits two seconds.
 * Minigame managers call OnMinigameEnd, which resets the scene, reports passed sessions and
 * refreshes the results panel. comingFromIntro decides where closing the tutorial returns to.
 */
using UnityEngine;
using System.Collections;
using common.model;
using System.Collections.Generic;

public class SimulatorManager : MonoBehaviour {
	public SimulatorGUIManager guiMan;
	GameObject introCamera;
	SimMinigameManager currentMinigameManager;
	public AudioSource[] audioSources;
	public BarrierCar barrierCar;

	/// <summary>
	/// Set by StartIntro and cleared at the end of OnMinigameEnd; CloseHelp reopens the intro while
	/// it is true and the results otherwise.
	/// </summary>
	bool comingFromIntro = false;

	int difficultyLevel;
	MTrainingSession.SessionType minigameType;
	MDriver.Schools pilotSchool;

	public bool skipIntro;

	void Start() {
		introCamera = GameObject.Find("IntroCamera");
		foreach(AudioSource source in audioSources) {
			source.volume = SoundManager.getInstance().getSFXVol();
		}

		difficultyLevel = MTalentScout.getInstance().getDriver().Level;
		minigameType = MTalentScout.getInstance().getDriver().CurrentSelectedMiniGame;
		pilotSchool = MTalentScout.getInstance().getDriver().School;

		if(!skipIntro)
			StartIntro();
		else StartCoroutine(StartMinigame(minigameType));
	}
	
	void StartIntro() {
		introCamera.animation.Play();
		string statKey = System.Enum.GetName(typeof(MTrainingSession.SessionType), minigameType);
		// The per-type hashed key is set to 1 in StartMinigame, so the full tutorial opens only
		// until that type has been started once.
		bool playedBefore = PlayerPrefs.GetInt(Utils.hash("EverPlayed"+statKey),0) == 1;
		if(playedBefore) // open shortcut explaination
			guiMan.ToggleIntroUI(true);
		else // open complete explaination
			guiMan.ToggleHelpUI(true).GetComponent<SimulatorTutorialManager>().InitTutorial(minigameType,this);

		comingFromIntro = true;
	}
	
	public void RefreshTrainingSessions(bool passed, bool canContinue = true) {		
		guiMan.ToggleResultsUI(true);
		MDriver d = MTalentScout.getInstance().getDriver();
		guiMan.RefreshTrainingSessionsNumber(d.TrainingSessions[MTrainingSession.SessionType.curveAbility].ToDo(),d.TrainingSessions[MTrainingSession.SessionType.straightAbility].ToDo(),d.TrainingSessions[MTrainingSession.SessionType.overtackingAbility].ToDo(), this.minigameType, canContinue);
		guiMan.RefreshLastMiniGameResult(passed);

		// When no more training is allowed, the results stay visible for two seconds before moving
		// to the training room.
		if(!canContinue) StartCoroutine(DelayExit(2));
	}
	
	void OpenCurvesHelp() { OpenHelp(MTrainingSession.SessionType.curveAbility); }
	void OpenDragHelp() { OpenHelp(MTrainingSession.SessionType.straightAbility); }
	void OpenOvertakingHelp() { OpenHelp(MTrainingSession.SessionType.overtackingAbility); }
	void OpenCurrentHelp() { OpenHelp(minigameType); }
	/// <summary>
	/// Closes intro and results before opening the tutorial, so only the tutorial panel is visible.
	/// </summary>
	void OpenHelp(MTrainingSession.SessionType miniToOpen) {
		guiMan.ToggleIntroUI(false);
		guiMan.ToggleResultsUI(false);
		guiMan.ToggleHelpUI(true).GetComponent<SimulatorTutorialManager>().InitTutorial(miniToOpen, this);
	}
	
	public void CloseHelp() {
		guiMan.ToggleHelpUI(false);
		if(comingFromIntro)
			guiMan.ToggleIntroUI(true);
		else guiMan.ToggleResultsUI(true);
	}

	void StartCurvesMinigame() {
		StartCoroutine(StartMinigame(MTrainingSession.SessionType.curveAbility));
	}

	void StartDragMinigame() {
		StartCoroutine(StartMinigame(MTrainingSession.SessionType.straightAbility));
	}

	void StartOvertakingMinigame() {
		StartCoroutine(StartMinigame(MTrainingSession.SessionType.overtackingAbility));
	}

	void StartCurrentMinigame() {
		StartCoroutine(StartMinigame(minigameType));
	}

	IEnumerator StartMinigame(MTrainingSession.SessionType miniToPlay) {
		// Re-read on each start because a passed session can raise the driver's level through
		// copyFrom in OnMinigameEnd.
		difficultyLevel = MTalentScout.getInstance().getDriver().Level;
		minigameType = miniToPlay;

		introCamera.animation.Stop();
		introCamera.SetActive(false);

		switch(minigameType) {
			case MTrainingSession.SessionType.curveAbility:
				currentMinigameManager = (SimMinigameManager)FindObjectOfType(typeof(CurvesManager));
				break;
			case MTrainingSession.SessionType.straightAbility:
				currentMinigameManager = (SimMinigameManager)FindObjectOfType(typeof(DragRaceManager));
			break;
			case MTrainingSession.SessionType.overtackingAbility:
				currentMinigameManager = (SimMinigameManager)FindObjectOfType(typeof(OvertakingManager));
			break;
		}

		string enumName = System.Enum.GetName(typeof(MTrainingSession.SessionType), minigameType);
		// Saved here so the intro check in StartIntro sees this type as played next time.
		PlayerPrefs.SetInt(Utils.hash("EverPlayed"+enumName),1);
		PlayerPrefs.Save();

		guiMan.ToggleResultsUI(false);
		guiMan.ToggleIntroUI(false);
		currentMinigameManager.SetupMinigame(pilotSchool);
		guiMan.ToggleMiniUI(minigameType,true);

		// An Id of -1 means no server user: no training request is sent and the game starts after
		// two seconds.
		if(MUser.getInstance().Id != -1) {
			yield return new WaitForSeconds(1);
			ServerRequest.getInstance().sendStartDriverTraining(miniToPlay, new NetworkCallback<MDriver>(delegate(MDriver data, ServerPacket<MDriver> response, string json) {
				if(response.isResultOp()) {
					// The driver data is refreshed from the server before starting, but
					// difficultyLevel was read above and is not updated by this copy.
					MTalentScout.getInstance().getDriver().copyFrom(data);
					currentMinigameManager.StartMinigame(this,difficultyLevel);
				} else {
					Debug.LogError("ERRORE "+json);
					ShowHardError();
				}
			}), delegate(WWW www) { ShowHardError(); });
		} else {
			yield return new WaitForSeconds(2);
			currentMinigameManager.StartMinigame(this, difficultyLevel);
		}
	}

	public void OnMinigameEnd(bool passed) {
		if(Client.debug) Debug.Log(minigameType + " has ended, result: " + ((passed) ? "passed" : "not passed"));

		guiMan.ToggleMiniUI(minigameType, false);
		currentMinigameManager.Reset();
		introCamera.animation.Play();
		introCamera.SetActive(true);

		if(MUser.getInstance().Id != -1) {
			// Only passed sessions are reported; a failed one refreshes the results from the local
			// driver data.
			if(passed) {
				ServerRequest.getInstance().sendEndDriverTraining(minigameType, new NetworkCallback<MDriverUser>(delegate(MDriverUser data, ServerPacket<MDriverUser> response, string json) {
					if(response.isResultOp()) {
						MUser.getInstance().copyFrom(data.User);
						CurrentUserParameters.getInstance().saveCurrentUser();
						// Compared before the copy below, because after copyFrom both levels would
						// be equal and the upgrade would never be noticed.
						if(data.Driver.Level > MTalentScout.getInstance().getDriver().Level) {
							AmazonInsights.registerCustomEvent("upgradedDriver", new KeyValuePair<string, string>("skipped","False"));
						}
						MTalentScout.getInstance().getDriver().copyFrom(data.Driver);
						CurrentUserParameters.getInstance().saveCurrentTalentScout();
						// Continuing needs the driver not in poor condition and the training
						// building level to be enough for the current driver.
						bool canContinue = (!(MTalentScout.getInstance().getDriver().isPoorCondition()) && MTalentScout.getInstance().CurrentDriver.isTrainingBuildingLevelEnough());
						RefreshTrainingSessions(passed, canContinue);
					} else {
						Debug.LogError("ERRORE "+json);
						ShowHardError();
					}
				}), delegate(WWW www) { ShowHardError(); });
			} else {
				bool canContinue = (!(MTalentScout.getInstance().getDriver().isPoorCondition()) && MTalentScout.getInstance().CurrentDriver.isTrainingBuildingLevelEnough());
				RefreshTrainingSessions(passed, canContinue);
			}
		} else {
			// Without a server user canContinue keeps its default of true, so no automatic exit is
			// scheduled.
			RefreshTrainingSessions(passed);
		}

		comingFromIntro = false;
	}

	void ShowHardError() {
		// The modal's button closes it and returns to the main menu, abandoning the simulator.
		ModalManager.showMiniModal("genericAlert.title", "genericAlert.message.hardError","genericAlert.button.Ok", MiniModal.MiniModalButtonType.simple, delegate() {
			ModalManager.getInstance().closeLast();
			MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		}, false);
	}

	public IEnumerator DelayExit(float sec) {
		yield return new WaitForSeconds(sec);
		Exit();
	}
	
	public void Exit() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.trainingRoom);
	}
}
