/*
 * Garage building that watches MasterBuilder's Garage, the chief mechanic's handyman and every
 * mechanic, so progress bars and completion notifications cover all of them while the bottom
 * buttons follow only the garage upgrade. Its buttons mirror the training building's: enter,
 * upgrade priced by getUpgradeCost and hidden at the maximum level, and skip shown while the
 * garage is working. Upgrading is refused with an alert while the chief mechanic is upgrading.
 * Entering tweens the camera to cameraGarageTarget before switching to the garage scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using common.model;

public class GarageBuilding : Building
{
	private static Callback jc;
	
	/**
	 * ----------------------------------------------------------
	 * -------------------- Modifiable setting ------------------
	 * ----------------------------------------------------------
	 */
	
	public GameObject upgradeModalContent;
	public Transform cameraGarageTarget;
	public bool isChiefMechUpgrading = false;
	
	/**
	 * ----------------------------------------------------------
	 * -------------------- Generic section ---------------------
	 * ----------------------------------------------------------
	 */
	
	//----- WORKERS + GET & SETTERS DATA -------
	protected override MWorker getBuildingWorker() {
		return MasterBuilder.getInstance().Garage;
	}
	
	/// <summary>
	/// Order is garage, then handyman, then each mechanic from the Mechanics dictionary; with three
	/// mechanics this returns five workers.
	/// </summary>
	protected override MWorker[] getWorkers() {
		List<MWorker> ws = new List<MWorker>();
		ws.Add(MasterBuilder.getInstance().Garage);
		ws.Add(ChiefMechanic.getInstance().getHandyman());
		
		foreach(KeyValuePair<MQRComponent.CompType ,MMechanic> e in ChiefMechanic.getInstance().Mechanics) {
			ws.Add(e.Value);
		}
		return ws.ToArray();
	}

	protected override string getBuildingLabel() {
		return Translate.l("building.garage.description") + " (" 
			+ Translate.l("building.level").ToLower() + " " 
				+ MasterBuilder.getInstance().Garage.Level + ")";
	}

	//------------ Worker On state changes ------------
	protected override void buildingButtonsWorkerStart() {
		// Buttons Set Up
		upgradeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
	}

	protected override void buildingButtonsWorkerWorking() {
		MGarage w = MasterBuilder.getInstance().Garage;
		// Reprices the skip button on each working event of the garage; mechanics' events don't
		// reach here because onWorkerWorking filters by getBuildingWorker.
		skipButton.amount.text = Utils.formatCurrency(w.getUpgradeSkipCost());
	}

	protected override void buildingButtonsWorkerFinish() {
		MGarage w = MasterBuilder.getInstance().Garage;
		
		upgradeButton.amount.text = Utils.formatCurrency(w.getUpgradeCost());
		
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
		MGarage w = MasterBuilder.getInstance().Garage;
		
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
			upgradeButton.amount.text = Utils.formatCurrency(w.getUpgradeCost());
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
		skipButton.amount.text = Utils.formatCurrency(w.getUpgradeSkipCost());
		skipButton.onClickCallback = delegate(){	
			skipWorking();
		};
		
		// While the garage upgrade runs, skip replaces upgrade, as in buildingButtonsWorkerStart.
		if (w.isWorking()) {			
			upgradeButton.gameObject.SetActive(false);
			skipButton.gameObject.SetActive(true);
		}
	}

	public override void openDetailsModal() {
		
		Hashtable args = new Hashtable();
				Transform t = this.cameraGarageTarget;
				args.Add("position", t);
				args.Add("time", 2);
				iTween.MoveTo(Camera.main.gameObject, args);
				
				// Reuses the move table, adding a rotation and a 1-second time; when the rotation
				// completes, onCompleteCameraMovement is sent to this object.
				args.Add("rotation", t);
				args["time"] = 1.0f;
				args.Add("oncompletetarget", this.gameObject);
				args.Add("oncomplete", "onCompleteCameraMovement");
				iTween.RotateTo(Camera.main.gameObject, args);
					//-----------------
				Camera.main.GetComponent<MainMenuCameraManager>().fadeBackground(1f, 1f, true);
		
	}
	
	public override void openUpgradeModal() {	
		// If the chief mechanic reports an upgrade in progress, a mini modal asks the player to
		// wait and its button closes it; otherwise the garage upgrade modal opens.
		if(ChiefMechanic.getInstance().isUpgrading()){
			
				ModalManager.showMiniModal(
				"genericAlert.title", 
				"alert.upgrading.mustWaitUpgrade", 
				"alert.upgrading.mustWaitUpgrade.button", 
				MiniModal.MiniModalButtonType.simple, delegate() {
					ModalManager.getInstance().closeLast();
				}, false, 0);
			
		}else {
			// Upgrade building
			ModalManager.showUpgradeBuildingModal(MasterBuilder.getInstance().Garage);
		}
		
	}
	
	/// <summary>
	/// Target of iTween's oncomplete string in openDetailsModal, so the two names must stay the
	/// same.
	/// </summary>
	public void onCompleteCameraMovement() {
		//Load garage Menu Scene
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.garage);
	}
	
	protected override void getProgressBar(MWorker w) {
		// Compares the exact runtime type, so only workers whose type is exactly MHandyMan get no
		// bar, while the garage and mechanics show one whenever they are working.
		if(w.isWorking() && w.GetType() != typeof(MHandyMan)) {
			NotificationManager.getInstance().addProgressNotification(
				toolTip, w, id, getProgressBarPosition());
		}
	}
	public override void skipWorking() {
		MasterBuilder.getInstance().Garage.SkipUpgrade();
	}
}
