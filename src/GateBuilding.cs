/*
 * Acts as the race gate building. It has no worker or upgrade, so its building overrides are empty
 * or return nothing. A click runs pre-race checks in a fixed order: driver energy, car condition,
 * then handyman repairs. The first failing check shows its alert and stops. If all pass, the game
 * mode modal opens. Its content is built from a prefab the first time and reused. The duel and
 * race methods each switch to their menu scene.
 */
using UnityEngine;
using common.model;
using System.Collections.Generic;

public class GateBuilding : Building {

	public ModalWindow modal;
	public GameObject modalContent;
	public Transform cameraTarget;

	protected override string getBuildingLabel () {
		return string.Empty;
	}

	protected override void buildingButtonsWorkerStart () { }

	protected override void buildingButtonsWorkerWorking () { }

	protected override void buildingButtonsWorkerFinish () { }

	protected override void setupBuldingButtons () {	}

	public override void openDetailsModal () { }

	public override void openUpgradeModal () { }

	public override void skipWorking () { }

	protected override MWorker getBuildingWorker(){
		// No worker means no upgrade or skip state for the base class to track.
		return null;
	}
	protected override MWorker[] getWorkers(){
		return new MWorker[]{};
	}

	public void OnClick () {
		SoundManager.playFX(soundFX.buttonStandard);

		MDriver driver =  MTalentScout.getInstance().getDriver();
		bool poorDriver = driver.isPoorEnergy();
		bool poorCar = ChiefMechanic.getInstance().getCurrentCar().isPoorCondition();
		bool workingHandyman = ChiefMechanic.getInstance().getHandyman().isWorking();
		
		// Low driver energy is checked first, so it hides any car or repair problem until
		// resolved.
		if ( poorDriver ) {
			MDriver currentDriver = MTalentScout.getInstance().CurrentDriver;
			// The alert shows the time until full energy and offers a credits button priced at
			// getCreditsToTotalEnergy. Pressing it closes the alert and skips the waiting time.
			ModalManager.showMiniModal(
				"genericAlert.title", 
				Translate.l("alert.racecheck.conditionDriver", new System.Collections.Generic.Dictionary<string, string>() {
					{"timeLeft",Utils.formatTimeSeconds(currentDriver.getTimeToTotalEnergy())},
				}, true),
				"alert.racecheck.conditionDriver.button", 
				MiniModal.MiniModalButtonType.credits, 
				() => { ModalManager.getInstance().closeLast(); DriverTrainingsMain.SkipConditionTime(); },
				true, 
				currentDriver.getCreditsToTotalEnergy()
				);
		} else if ( poorCar ) {
			ModalManager.showMiniModal("genericAlert.title", "alert.racecheck.conditionComponent.Car", "alert.racecheck.conditionComponent.button", MiniModal.MiniModalButtonType.simple, () => { ModalManager.getInstance().closeLast();});
		} else if ( workingHandyman ) {
			// Repairs still running block the race even when the car itself is not in poor
			// condition.
			ModalManager.showMiniModal("genericAlert.title", "alert.racecheck.waitRepair", "alert.racecheck.waitRepair.button", MiniModal.MiniModalButtonType.simple, () => { ModalManager.getInstance().closeLast();});
		} else {
			// Built once and kept in modalContent, so later clicks reopen the same content.
			if ( modalContent == null ) {
				GameObject modalPrefab = (GameObject)Resources.Load("Modals/GameModeModal");
				modalContent = NGUITools.AddChild(ModalManager.getInstance().transform.FindChild("ModalContentWrapper").gameObject,modalPrefab);
			}
			GameObject go = ModalManager.getInstance().openModal("gate", 
			                                                     Translate.l("modal.race.title"),
			                                                     modalContent, 
			                                                     ModalManager.dialogDimensions.normal,
			                                                     false);
		}
	}

	public void OnGoToDuelClick() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.duel_levelSelection);
	}


	public void OnGoToRaceClick() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.quick_race);
	}

}
