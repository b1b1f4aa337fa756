/*
 * Tracks whether the training room camera is on the simulator or on the driver, and sends every
 * button and TV screen click through manageClick. From the simulator, a click returns to the
 * driver. From the driver view, checks run in order: max level, gym building level, poor
 * condition, then a running talent search. Only when all of them pass does it move to the
 * simulator. The flag is static, reset in Awake, and set right after each camera call.
 */
using UnityEngine;

public class TrainingRoomManager : MonoBehaviour {

	private static TrainingRoomManager instance = null;
	private static bool simulatorSelected;
	
	public static TrainingRoomManager getInstance() {
		return instance;
	}

	void Awake() {
		simulatorSelected = false;
		instance = this;
	}

	public bool IsSimulatorSelected() {
		return simulatorSelected;
	}
	
	public void goToSimulator() {
		TrainingCameraManager.goToSimulator();
		simulatorSelected = true;
	}
	
	public void goToDriver() {
		TrainingCameraManager.goToDriver();
		simulatorSelected = false;
	}

	public void goToMainMenu() {
		TrainingCameraManager.goToMainMenu();
		simulatorSelected = false;
	}
	
	//called from buttons
	public void OnClick() {
		SoundManager.playFX(soundFX.buttonStandard,false,false);
		manageClick();
	}

	//called from tv screens
	public void manageClick() {
		if (simulatorSelected) {
			goToDriver();
		} else {
			common.model.MDriver driver = common.model.MTalentScout.getInstance().getDriver();
			
			// A driver at max level returns early, so none of the later alerts can appear.
			if (driver.Level >= driver.MaxLevel) {
				ModalManager.showMiniModal("genericAlert.title", "alert.trainingDriver.maxLevelReached","alert.trainingDriver.maxLevelReached.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
					ModalManager.getInstance().closeLast();
				}));
				return;
			}
			
			if (!common.model.MTalentScout.getInstance().getDriver().isTrainingBuildingLevelEnough()) {
				ModalManager.showMiniModal("genericAlert.title",
			                           Translate.l("alert.training.mustUpgradeBuilding",
				            new System.Collections.Generic.Dictionary<string, string>(){{"buildingLevel",(common.model.MasterBuilder.getInstance().GymDriver.Level+1).ToString()}}, true),
				                           "alert.training.mustUpgradeBuilding.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
					ModalManager.getInstance().closeLast();
				}));
			}
			else if (common.model.MTalentScout.getInstance().getDriver().isPoorCondition()) {
				ModalManager.showMiniModal("genericAlert.title",
				                           Translate.l("alert.trainingcheck.conditionDriver",
				                                       new System.Collections.Generic.Dictionary<string, string>(){{"timeLeft",
				                                           Utils.formatTimeSeconds(driver.getTimeToTotalEnergy())}}, true),
				                           "alert.trainingcheck.conditionDriver.button", MiniModal.MiniModalButtonType.credits ,new Callback (() => {
					ModalManager.getInstance().closeLast();
					DriverTrainingsMain.SkipConditionTime();
				}), true, driver.getCreditsToTotalEnergy());
			} else if (common.model.MTalentScout.getInstance().isWorking()) {
				ModalManager.showMiniModal("genericAlert.title", "alert.waitingHiring","alert.waitingHiring.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
					ModalManager.getInstance().closeLast();
				}));
			} else {
				goToSimulator();
			}
		}
	}

	private void goBack() {
		SoundManager.playFX(soundFX.buttonStandard,false,false);
		// Back goes from the simulator to the driver, and from the driver to the main menu.
		if (simulatorSelected) {
			goToDriver();
		} else {
			goToMainMenu();
		}
	}
}
