/*
 * Represents one car component type, set by compType, as a garage building. The element registers
 * in a static dictionary keyed by that type so getInstance(type) can find it. Its worker is the
 * mechanic for the type, looked up again on each call. The button hooks show a details button and
 * an upgrade button while below max level. They show a skip button instead while the mechanic is
 * working. Upgrade prices come from cloning the current component and applying upgradeSimple to
 * the copy, which leaves the real component untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using common.model;

public class GarageComponentEle : Building {

	public ModalWindow modal;
	public GameObject upgradeModalContent;
	public GameObject detailsModalContent;
	public MQRComponent.CompType compType;

	private MQRComponent component;
	private static Dictionary<MQRComponent.CompType,GarageComponentEle> instances = new Dictionary<MQRComponent.CompType,GarageComponentEle>();
	private ChiefMechanic chiefM;
	private bool isMechUpgrading;

	/// <summary>
	/// Looked up on every call rather than cached, so it follows whatever ChiefMechanic currently
	/// returns.
	/// </summary>
	private MMechanic mech (){
		return ChiefMechanic.getInstance().getMechanicByType(compType);
	}

	/// <summary>
	/// Returns null when no element for the type has been registered, or after it has been
	/// destroyed.
	/// </summary>
	public static GarageComponentEle getInstance(MQRComponent.CompType type) {
		
		if ( instances.ContainsKey(type) ) {
			return instances[type];
		} else {
			return null;
		}
	}

	protected override MWorker getBuildingWorker (){
		return mech();
	}

	protected override MWorker[] getWorkers (){
		return new MWorker[]{mech()};
	}

	public override void Awake (){
		base.Awake();
		// Only the first element of each type registers. A later one with the same compType stays
		// out of the dictionary.
		if ( !instances.ContainsKey(compType) ) {
			instances.Add(compType, this);
		}
	}

	public void OnDestroy() {
		// Only the registered instance removes itself; an unregistered duplicate leaves it.
		if (getInstance(compType) == this)
			instances.Remove(compType);
	}

	// Use this for initialization
	public override void Start () {
		// Runs base.Start first, then caches the component and whether its mechanic is busy at
		// start.
		base.Start();
		chiefM = ChiefMechanic.getInstance();
		component = chiefM.getComponentByType(compType);
		isMechUpgrading = mech().isWorking();
	}

	public override void openDetailsModal() {
		// The modal content is built from the prefab only the first time and reused on later
		// opens. It is placed at local z -20 under the modal wrapper.
		if ( detailsModalContent == null ) {
			GameObject detailsModal = (GameObject)Resources.Load("Modals/ComponentsModal");
			detailsModalContent = NGUITools.AddChild(ModalManager.getInstance().transform.FindChild("ModalContentWrapper").gameObject,detailsModal);
			detailsModalContent.transform.localPosition = new Vector3(0,0,-20);
		} 
				
		GameObject go = ModalManager.getInstance().openModal( modalId + "main", Translate.l("building.garage.description"),detailsModalContent,ModalManager.dialogDimensions.normal,true);
		// Makes the shared components modal open on this element's component type.
		go.GetComponent<ModalWindow>().GetComponent<ComponentModalMain>().forceCategory(compType);
		
	}

	public override void openUpgradeModal() {

		// A clone upgraded once stands for the next level. The real component and the possible one
		// are left unchanged until the last branch.
		MQRComponent original = ChiefMechanic.getInstance().getComponentByType(compType);
		MQRComponent possible = ChiefMechanic.getInstance().getPossibleComponentByType(compType);
		MQRComponent upgradedTesterComponent = original.Clone();
		upgradedTesterComponent.upgradeSimple();

		MGarage garage = MasterBuilder.getInstance().Garage;

		// If the next level is above what the garage allows, the player is asked to reach garage
		// level Level+1. For example, a level 3 component with a garage max of 3 tests as 4 and is
		// blocked.
		if (upgradedTesterComponent.getLevel() > MasterBuilder.getInstance().Garage.getMaxComponentLevel()) {
			ModalManager.showMiniModal(
				"genericAlert.title", 
				Translate.l("alert.upgrading.mustUpgradeBuilding", new System.Collections.Generic.Dictionary<string, string>() {{"buildingLevel", (garage.Level+1).ToString()}}, true), 
				"alert.upgrading.mustUpgradeBuilding.button", 
				MiniModal.MiniModalButtonType.simple, 
				() => { ModalManager.getInstance().closeLast();}
			);
		} else if ( MasterBuilder.getInstance().Garage.isWorking() ) {
			// Even within the level limit, an upgrade cannot start while the garage itself is
			// upgrading.
			ModalManager.showMiniModal(
				"genericAlert.title", 
				"alert.upgrading.mustWaitBuildingUpgrade", 
				"alert.upgrading.mustWaitBuildingUpgrade.button", 
				MiniModal.MiniModalButtonType.simple, 
				() => { ModalManager.getInstance().closeLast();}
			);
		} else {
			// Gives the possible component the upgraded clone's skills so the modal can compare
			// current and next values.
			possible.copySkills(upgradedTesterComponent);
			ModalManager.showComponentUpgradeModal( original, possible);
		}
	}


	protected override string getBuildingLabel() {
		// Builds the label from the translated component name, then the lowercased translated
		// level word and the current level in parentheses.
		return Translate.l("component."+compType.ToString().ToLower()) + " (" + Translate.l("skill.level").ToLower() + " " + ChiefMechanic.getInstance().getComponentByType(compType).getLevel() + ")";
	}

	protected override void buildingButtonsWorkerStart () {
		// Upgrade and skip are shown one at a time, so the layout is repositioned after each swap.
		upgradeButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
	}

	protected override void buildingButtonsWorkerWorking () {
		MQRComponent currentComp = mech().CurrentComponent();
		// Refreshes the skip price on each working update from the component the mechanic is
		// working on.
		skipButton.amount.text = Utils.formatCurrency(currentComp.getUpgradeSkipCost(),0);
	}

	protected override void buildingButtonsWorkerFinish () {

		MQRComponent currentComp = mech().CurrentComponent();
		// The finished component has a new level, so the next-level clone, the price and the label
		// are all recomputed.
		MQRComponent possibleComp = mech().CurrentComponent().Clone();
		possibleComp.upgradeSimple();

		upgradeButton.amount.text = Utils.formatCurrency(possibleComp.getUpgradeCost(currentComp),0);
		// The upgrade button is hidden once the component reaches its maximum level.
		upgradeButton.gameObject.SetActive(currentComp.getLevel() < currentComp.MaxLevel);
		skipButton.gameObject.SetActive(false);
		bottomButtonWrapper.GetComponent<UILinearLayout>().reposition();
		refreshBuildingLabel();

	}

	protected override void setupBuldingButtons () {
		MMechanic mech = this.mech();
		MQRComponent currentComp = this.mech().CurrentComponent();
		MQRComponent possibleComp = this.mech().CurrentComponent().Clone();
		possibleComp.upgradeSimple();

		detailsButton.gameObject.SetActive(true);
		detailsButton.label.text = Translate.l("component.detail");
		detailsButton.image.spriteName = "details-icon";
		detailsButton.onClickCallback = () => {openDetailsModal();};
		if ( currentComp.getLevel() < currentComp.getMaxLevel() ) {
			string upgradeImageName = "upgrade_building";
			// Chassis, Engine and Tyres get their own icon. Any other type keeps the generic
			// building icon.
			switch(currentComp.getType()){
			case MQRComponent.CompType.Chassis:
				upgradeImageName = "upgrade_chassis";
				break;
			case MQRComponent.CompType.Engine:
				upgradeImageName = "upgrade_engine";
				break;
			case MQRComponent.CompType.Tyres:
				upgradeImageName = "upgrade_tyres";
				break;
			}
			
			upgradeButton.gameObject.SetActive(true);
			upgradeButton.image.spriteName = upgradeImageName;
			upgradeButton.label.text = Translate.l("component.upgrade");
			upgradeButton.amount.text = Utils.formatCurrency(possibleComp.getUpgradeCost(currentComp),0);
			upgradeButton.image.spriteName = upgradeImageName;
			upgradeButton.onClickCallback = () => {openUpgradeModal();};

		} else {
			upgradeButton.gameObject.SetActive(false);
		}

		// The skip button is configured even while hidden, so the worker hooks only need to toggle
		// it and update its price.
		skipButton.gameObject.SetActive(false);
		skipButton.label.text = Translate.l("component.skip");
		skipButton.amount.text = Utils.formatCurrency(currentComp.getUpgradeSkipCost(),0);
		skipButton.onClickCallback = () => {skipWorking();};
		// A working mechanic overrides the choice above, so only skip is visible.
		if ( mech.isWorking() ) {
			upgradeButton.gameObject.SetActive(false);
			skipButton.gameObject.SetActive(true);
		}
	}

	public override void skipWorking () {
		// Hands the skip to the components modal's static routine, passing false as its second
		// argument.
		ComponentModalMain.SkipUpgradeComponent(compType, false);
	}

}
