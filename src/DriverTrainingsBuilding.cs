/*
 * Training building whose only worker is MasterBuilder's GymDriver. It fills the bottom bar with
 * an enter button, an upgrade button priced by getUpgradeCost and a skip button priced by
 * getUpgradeSkipCost. As the upgrade starts and finishes, it swaps between the upgrade and skip
 * buttons. Entering tweens the main camera to cameraTrainingTarget and, when the rotation tween
 * ends, switches to the training room scene.
 */
using UnityEngine;
using System.Collections;
using common.model;

public class DriverTrainingsBuilding : Building
{
	/**
	 * ----------------------------------------------------------
	 * -------------------- Modifiable setting ------------------
	 * ----------------------------------------------------------
	 */
	
	public GameObject upgradeModalContent;
	public GameObject detailsModalContent;
	public Transform cameraTrainingTarget;
	public bool isDriverTraining = false;

	
	
	/**
	 * ----------------------------------------------------------
	 * -------------------- Generic section ---------------------
	 * ----------------------------------------------------------
	 */
	
	//----- WORKERS + GET & SETTERS DATA -------
	protected override MWorker getBuildingWorker() {
		return MasterBuilder.getInstance().GymDriver;
	}
	
	protected override MWorker[] getWorkers() {
		return new MWorker[]{
			MasterBuilder.getInstance().GymDriver
		};
	}

	/// <summary>
	/// Yields the translated description followed by "(level N)", with the level word lowercased.
	/// </summary>
	protected override string getBuildingLabel() {
		return Translate.l("building.training.description") + " (" 
			+ Translate.l("building.level").ToLower() + " " 
			+ MasterBuilder.getInstance().GymDriver.Level + ")";
	}

	//------------ Worker On state changes ------------
	protected override void buildingButtonsWorkerStart() {
		// Buttons Set Up
		upgradeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
	}

	/// <summary>
	/// Reprices the skip button on each working event of the gym driver.
	/// </summary>
	protected override void buildingButtonsWorkerWorking() {
		MGymDriver w = MasterBuilder.getInstance().GymDriver;
		skipButton.amount.text = Utils.formatCurrency((double)w.getUpgradeSkipCost());
	}

	protected override void buildingButtonsWorkerFinish() {
		MGymDriver w = MasterBuilder.getInstance().GymDriver;
		
		// At the maximum level the upgrade button stays hidden; once work ends, skip is hidden in
		// every case.
		upgradeButton.amount.text = Utils.formatCurrency((double)w.getUpgradeCost());
		
		// Update BUTTONS
		upgradeButton.gameObject.SetActive(w.Level < w.getMaxLevel());
		skipButton.gameObject.SetActive(false);
		
		// Re-position buttons to center them
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
		
		// Label Refreshig
		refreshBuildingLabel();	
	}
	
	//----- BUTTONS SETUP -----
	protected override void setupBuldingButtons() {
		MGymDriver w = MasterBuilder.getInstance().GymDriver;
		
		// Buildings Details Button
		detailsButton.gameObject.SetActive(true);
		detailsButton.label.text = Translate.l("building.button.enter");
		detailsButton.image.spriteName = "icon-enter";
		detailsButton.onClickCallback = delegate() {
				SoundManager.playFX(soundFX.buttonStandard, false, false);
				openDetailsModal();
			};
		
		// Building Upgrade Button
		if(! (w.Level >= w.getMaxLevel())) {
			upgradeButton.gameObject.SetActive(true);
			upgradeButton.label.text = Translate.l("building.button.upgrade");
			upgradeButton.amount.text = Utils.formatCurrency((double)w.getUpgradeCost());
			upgradeButton.image.spriteName = "upgrade_building";
			upgradeButton.onClickCallback = delegate() {
				openUpgradeModal();
			};
		}else {
			upgradeButton.gameObject.SetActive(false);
		}
		
		// Building Skip Button
		skipButton.gameObject.SetActive(false);
		skipButton.label.text = Translate.l("component.skip");
		skipButton.amount.text = Utils.formatCurrency((double)w.getUpgradeSkipCost());
		skipButton.onClickCallback = delegate(){	
			skipWorking();
		};
		
		// A running upgrade overrides the choices above: upgrade is hidden and skip shown,
		// matching buildingButtonsWorkerStart.
		if (w.isWorking()) {			
			upgradeButton.gameObject.SetActive(false);
			skipButton.gameObject.SetActive(true);
		}
	}

	public override void openDetailsModal() {
		Hashtable args = new Hashtable();
		Transform t = this.cameraTrainingTarget;
		// The camera moves to the target's position over 2 seconds.
		args.Add("position", t);
		args.Add("time", 2);
		iTween.MoveTo(Camera.main.gameObject, args);
		
		// The same table is extended for a 1-second rotation toward the target, and iTween sends
		// onCompleteCameraMovement to this object when that rotation ends.
		args.Add("rotation", t);
		args["time"] = 1.0f;
		args.Add("oncompletetarget", this.gameObject);
		args.Add("oncomplete", "onCompleteCameraMovement");
		iTween.RotateTo(Camera.main.gameObject, args);
		//-----------------
		Camera.main.GetComponent<MainMenuCameraManager>().fadeBackground(1f, 1f, true);
	}
	
	
	/// <summary>
	/// Reached as iTween's oncomplete message, so its name must match the string set in
	/// openDetailsModal.
	/// </summary>
	public void onCompleteCameraMovement() {
		//Load driver Menu Scene
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.trainingRoom);
	}
	
	

	public override void openUpgradeModal() {
		// Upgrade building
		ModalManager.showUpgradeBuildingModal(MasterBuilder.getInstance().GymDriver);
	}
	
	public override void skipWorking() {
		MasterBuilder.getInstance().GymDriver.SkipUpgrade();
	}
} 
