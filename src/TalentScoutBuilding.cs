/*
 * Acts as the scout office building. The office is its worker, and the talent scout is tracked as
 * a second worker. Its enter button turns the camera toward cameraTarget and then loads the talent
 * scout room. Upgrade and skip follow the office's level and work state. An upgrade cannot start
 * while the talent scout is busy.
 */
using UnityEngine;
using System.Collections;
using System;
using common.model;

public class TalentScoutBuilding : Building {

	public GameObject upgradeModalContent;
	public GameObject detailsModalContent;

	public Transform cameraTarget;

	protected override MWorker getBuildingWorker () {
		return MasterBuilder.getInstance().ScoutOffice;
	}

	protected override MWorker[] getWorkers () {
		// Both the office and the talent scout are returned, so the base class can follow either
		// one's work.
		return new MWorker[]{MasterBuilder.getInstance().ScoutOffice,MTalentScout.getInstance()};
	}

	protected override string getBuildingLabel () {
		// Builds the label from the translated description and the lowercased level word, followed
		// by the office level.
		return Translate.l("building.talentScout.description") + " (" + Translate.l("building.level").ToLower() + " " + MasterBuilder.getInstance().ScoutOffice.Level + ")";
	}

	protected override void buildingButtonsWorkerStart () {
		upgradeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
	}

	protected override void buildingButtonsWorkerWorking () {
		MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
		// Refreshes the skip price on each working update while the office upgrades.
		skipButton.amount.text = Utils.formatCurrency(office.getUpgradeSkipCost(),0);
	}

	protected override void buildingButtonsWorkerFinish () {
		MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
		
		upgradeButton.amount.text = Utils.formatCurrency(office.getUpgradeCost(),0);
		// The upgrade button hides once the office reaches its maximum level. The label is
		// refreshed because the level changed.
		upgradeButton.gameObject.SetActive(office.Level < office.getMaxLevel());
		skipButton.gameObject.SetActive(false);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
		refreshBuildingLabel();
	}

	protected override void setupBuldingButtons () {
		MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
		
		detailsButton.gameObject.SetActive(true);
		detailsButton.label.text = Translate.l("building.button.enter");
		detailsButton.image.spriteName = "icon-enter";
		detailsButton.onClickCallback = () => {
			SoundManager.playFX(soundFX.buttonStandard);
			openDetailsModal();
		};
		
		// The upgrade button appears only below the maximum level. A working office hides it again
		// further down.
		if ( office.Level < office.getMaxLevel() ) {
			upgradeButton.gameObject.SetActive(true);
			upgradeButton.label.text = Translate.l("building.button.upgrade");
			upgradeButton.amount.text = Utils.formatCurrency(office.getUpgradeCost(),0);
			upgradeButton.image.spriteName = "upgrade_building";
			upgradeButton.onClickCallback = () => {openUpgradeModal();};
		} else {
			upgradeButton.gameObject.SetActive(false);
		}
		
		// The skip button is configured even while hidden, so the hooks only need to toggle it and
		// update its price.
		skipButton.gameObject.SetActive(false);
		skipButton.label.text = Translate.l("component.skip");
		skipButton.amount.text = Utils.formatCurrency(office.getUpgradeSkipCost(),0);
		skipButton.onClickCallback = () => {skipWorking();};
		if ( office.isWorking() ) {
			Debug.Log("UFFICIO TALENT SCOUT WORKING");
			
			upgradeButton.gameObject.SetActive(false);
			skipButton.gameObject.SetActive(true);
		}
	}

	public override void openDetailsModal () {
		// MoveTo starts with position and a time of 2. The same table then gets rotation, a time
		// of 1 and a completion callback on this object before RotateTo is called. So the scene
		// changes when the rotation completes.
		Hashtable t = new Hashtable();
		
		Transform target = cameraTarget;
		t.Add("position", target);
		t.Add("time", 2);
		iTween.MoveTo(Camera.main.gameObject, t);
		
		t.Add("rotation", target);
		t["time"] = 1.0f;
		t.Add("oncompletetarget", this.gameObject);
		t.Add("oncomplete", "onCompleteCameraMovement");
		iTween.RotateTo(Camera.main.gameObject, t);
		
		Camera.main.GetComponent<MainMenuCameraManager>().fadeBackground(1f, 1f);
	}

	/// <summary>
	/// Called by name from the rotation's completion, so renaming it would stop the scene change.
	/// </summary>
	public void onCompleteCameraMovement() {
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.talentScoutRoom);
	}

	public override void openUpgradeModal() {
		//controllare se il talent scout è occupato con altri scout
		if ( MTalentScout.getInstance().isWorking() ) {
			ModalManager.showMiniModal("genericAlert.title", "alert.upgrading.mustWaitUpgrade", "alert.upgrading.mustWaitUpgrade.button", MiniModal.MiniModalButtonType.simple, () => { ModalManager.getInstance().closeLast();});
		} else {
			ModalManager.showUpgradeBuildingModal(MasterBuilder.getInstance().ScoutOffice);
		}
	}
	
	public override void skipWorking() {
		// Skips the office upgrade directly on the model.
		MasterBuilder.getInstance().ScoutOffice.SkipUpgrade();
	}


}
