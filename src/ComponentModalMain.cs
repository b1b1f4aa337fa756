/*
 * Runs a garage modal that compares a car's current state with a planned "possible" copy, one
 * component type at a time, and lets the player raise or lower planned skill levels, repair the
 * car, and start or skip upgrades. Awake caches the chief mechanic's two cars and the handyman.
 * OnEnable attaches the four action button behaviours and subscribes to every worker's events.
 * refreshComponentTab then sets the current type, the selected components and the mechanic that
 * every later redraw reads. The static Start and Skip methods check the player's funds and send a
 * server request; on a successful reply they charge the user, start or end the worker's job and
 * redraw the modal through the static instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using common.model;
using LitJson;

public class ComponentModalMain : ModalContentBase
{

	/// <summary>
	/// Shared source of cars, components, mechanics and the handyman, cached once in Awake and
	/// reused by the instance methods.
	/// </summary>
	ChiefMechanic cm;
	/// <summary>
	/// Mechanic for the tab being shown; it is assigned only in refreshComponentTab, so
	/// refreshUpgradeArea and setUpgradeAreaRunning need a tab to have been opened first.
	/// </summary>
	MMechanic mechanic;
	MHandyMan handyman;
	/// <summary>
	/// currentCar is the car as it is now; possibleCar is the planned car whose skill levels
	/// plusMinusButtonClick edits. Every "future" value and every upgrade price comes from
	/// comparing the two.
	/// </summary>
	MQRCar currentCar;
	MQRCar possibleCar;
	/// <summary>
	/// Tab being displayed; while it equals none, refresh does nothing and refreshProgressBar skips
	/// its work.
	/// </summary>
	MQRComponent.CompType currentType;

	/// <summary>
	/// Components of currentType taken from the current and the planned car and re-read on every
	/// tab change; upgrade prices are the planned one priced against the current one.
	/// </summary>
	public MQRComponent selectedComponent;
	public MQRComponent selectedPossibleComponent;

	UIRoundedLoader roundedLoader;

	/// <summary>
	/// Button behaviours are added at runtime in OnEnable and receive their component type from
	/// refreshComponentTab.
	/// </summary>
	ConfirmUpgradeComponentButton upgradeButton;
	SkipUpgradeComponentButton upgradeSkipButton;

	ConfirmRepairComponentButton	repairButton;
	SkipRepairComponentButton		repairSkipButton;

	/// <summary>
	/// The one live modal, set in Awake and cleared in OnDestroy; the static server methods reach
	/// the UI only through it, so getInstance returns null while no modal exists.
	/// </summary>
	static ComponentModalMain instance;

	/// <summary>
	/// Opacity and texture of the most recent fadeTexture call, read by OnCompleteFade when a tween
	/// ends; each later fade overwrites them.
	/// </summary>
	float targetOpacity;
	UITexture currentSprite;

	public static ComponentModalMain getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;

		// The cars and handyman are cached before refresh runs; refresh itself only redraws once
		// currentType is something other than none.
		cm = ChiefMechanic.getInstance ();
		currentCar = cm.getCurrentCar();
		possibleCar = cm.getPossibleCar();
		handyman = cm.getHandyman ();
		refresh ();
	}

	void Start(){

		// Places the minimum marker 20 percent of the energy bar's width to the right of the
		// background's x. For example, a background at x = -150 with bounds 300 wide gives -150 +
		// 300/100*20 = -90; the marker keeps its own y and z.
		UnityEngine.Bounds progressBarSpace = NGUIMath.CalculateRelativeWidgetBounds(getGO("StaminaCont").transform, getGO("StaminaCont/EnergyProgressBar/Background").transform);
		float barX = getGO("StaminaCont/EnergyProgressBar/Background").transform.localPosition.x;


		float targetPosition = barX +  (progressBarSpace.size.x/100f*20f);

		Vector3 initialMinBarPosition = getGO("StaminaCont/EnergyProgressBar/minimumBar").transform.localPosition;

		getGO("StaminaCont/EnergyProgressBar/minimumBar").transform.localPosition = new Vector3( 
		                                                                                targetPosition,													            
		                                                                                initialMinBarPosition.y, 													                 
		                                                                                initialMinBarPosition.z);

	}


	/// <summary>
	/// Every mechanic and the handyman are subscribed, so any worker's progress redraws both areas,
	/// not just the current tab's. Each button behaviour is added only if it is missing, so on a
	/// later enable the fields keep the components made the first time; main lets each button call
	/// back into this modal.
	/// </summary>
	void OnEnable() {
		foreach (KeyValuePair<MQRComponent.CompType, MMechanic> entry in cm.Mechanics)
		{
			entry.Value.onWorkingEvent		+= new Action<MWorker>(onWorkerWorking);
			entry.Value.onFinishWorkingEvent	+= new Action<MWorker>(onWorkerFinish);
		}
		cm.Handyman.onWorkingEvent		+= new Action<MWorker>(onWorkerWorking);
		cm.Handyman.onFinishWorkingEvent	+= new Action<MWorker>(onWorkerFinish);

		if (getGO ("StaminaCont/Button").GetComponent<ConfirmRepairComponentButton> () == null) {
			repairButton = getGO("StaminaCont/Button").AddComponent<ConfirmRepairComponentButton>();
			repairButton.main = this;
		}

		if (getGO ("StaminaCont/SkipButton").GetComponent<SkipRepairComponentButton> () == null) {
			repairSkipButton = getGO("StaminaCont/SkipButton").AddComponent<SkipRepairComponentButton>();
			repairSkipButton.main = this;
		}

		if (getGO ("UpgradeContent/Button").GetComponent<ConfirmUpgradeComponentButton> () == null) {
			upgradeButton = getGO ("UpgradeContent/Button").AddComponent<ConfirmUpgradeComponentButton> ();
			upgradeButton.main = this;
		}

		if (getGO ("UpgradingContent/SkipButton").GetComponent<SkipUpgradeComponentButton> () == null) {
			upgradeSkipButton = getGO ("UpgradingContent/SkipButton").AddComponent<SkipUpgradeComponentButton> ();
			upgradeSkipButton.main = this;
		}
	}

	/// <summary>
	/// Removing a freshly built delegate works because C# delegate equality compares target and
	/// method, so these lines undo the OnEnable subscriptions and a hidden modal stops redrawing.
	/// </summary>
	void OnDisable() {
		foreach (KeyValuePair<MQRComponent.CompType, MMechanic> entry in cm.Mechanics)
		{
			entry.Value.onWorkingEvent		-= new Action<MWorker>(onWorkerWorking);
			entry.Value.onFinishWorkingEvent	-= new Action<MWorker>(onWorkerFinish);
		}
		cm.Handyman.onWorkingEvent		-= new Action<MWorker>(onWorkerWorking);
		cm.Handyman.onFinishWorkingEvent	-= new Action<MWorker>(onWorkerFinish);
	}

	void OnDestroy(){
		instance = null;
	}

	/// <summary>
	/// Returns this so calls can chain, as onWorkerFinish does with refresh().refreshAreas().
	/// </summary>
	public ComponentModalMain refresh() {
		if (currentType != MQRComponent.CompType.none)
			refreshComponentTab (currentType);
		return this;
	}

	/// <summary>
	/// Types other than the three listed fall back to the chassis button. The switch goes through
	/// the tab button's forceClick rather than calling refreshComponentTab directly.
	/// </summary>
	public void forceCategory(MQRComponent.CompType t){
		string buttonname = "TabButtons/ChassisButton";


		switch(t){
			case MQRComponent.CompType.Chassis:
				buttonname = "TabButtons/ChassisButton";
			break;
			case MQRComponent.CompType.Engine:
				buttonname = "TabButtons/EngineButton";
			break;
			case MQRComponent.CompType.Tyres:
				buttonname = "TabButtons/TyreButton";
			break;
		}

		getGO (buttonname).GetComponent<ComponentsTabButton> ().forceClick ();

	}
	/// <summary>
	/// Central redraw for a tab. It re-reads both components and the mechanic for newType and
	/// retypes all four buttons. It then fills the component label, both skill rows, the car-wide
	/// rows and the upgrade price, and finally the repair and upgrade areas. Icons crossfade only
	/// when the tab actually changes: the old one fades out over 0.4 s before the new one fades in
	/// over 0.6 s.
	/// </summary>
	public ComponentModalMain refreshComponentTab(MQRComponent.CompType newType) {
		string skillName = string.Empty;
		// previousType must be captured before currentType is overwritten, because it decides
		// which icon fades out and whether any fade happens at all.
		MQRComponent.CompType previousType = currentType;
		currentType = newType;
		selectedComponent = currentCar.getComponentByType (currentType);
		selectedPossibleComponent = possibleCar.getComponentByType (currentType);
		mechanic = cm.getMechanicByType (currentType);

		repairButton.type = currentType;
		repairSkipButton.type = currentType;
		upgradeButton.type = currentType;
		upgradeSkipButton.type = currentType;

		bool isSameTab = previousType == newType;

		UITexture lastSelectedTabTexture = null;

		// A previousType of none, or any other unlisted value, falls into the shared
		// Engine/default branch and picks the engine icon.
		switch(previousType){
			case MQRComponent.CompType.Chassis:
				lastSelectedTabTexture = getTexture("comp_icon_chassis");
				break;

			case MQRComponent.CompType.Engine:
			default:
				lastSelectedTabTexture = getTexture("comp_icon_engine");
				break;

			case MQRComponent.CompType.Tyres:
				lastSelectedTabTexture = getTexture("comp_icon_tyre");
				break;
		}

		UITexture currentSelectedTabTexture = null;
		// The first skill row follows the type: chassis uses canalizing, tyres use grip, and
		// engine or any other value uses power. The second row is always weight.
		switch(currentType){
			case MQRComponent.CompType.Chassis:
				currentSelectedTabTexture = getTexture("comp_icon_chassis");
				skillName = "canalizing";
				break;

			case MQRComponent.CompType.Engine:
			default:
				currentSelectedTabTexture = getTexture("comp_icon_engine");
				skillName = "power";
				break;

			case MQRComponent.CompType.Tyres:
				currentSelectedTabTexture = getTexture("comp_icon_tyre");
				skillName = "grip";
				break;
		}

		if(!isSameTab)
		{
			if(lastSelectedTabTexture!=null)
			fadeTexture(lastSelectedTabTexture, 0, 0.4f);
		}

		getLabel ("ComponentLabel").text = selectedComponent.Name + " ["+Translate.l("skill.level")+" "+selectedComponent.getLevel()+"]";

		refreshProgressBar(skillName, "FirstSkillCont");
		refreshProgressBar("weight", "SecondSkillCont");

		refreshCarProgressBar ();

		// The price is the planned component's upgrade cost against the current one, formatted
		// with no decimals.
		getLabel ("UpgradeContent/Button/LabelMoney").text = Utils.formatCurrency (selectedPossibleComponent.getUpgradeCost(selectedComponent), 0);

		refreshAreas ();

		if(!isSameTab)
		{
			if(currentSelectedTabTexture!=null)
				fadeTexture(currentSelectedTabTexture, 1, 0.6f);
		}

		return this;
	}


	/// <summary>
	/// Shows the handyman's running job when the chief mechanic reports a repair, otherwise the
	/// idle repair button. Condition is floored to a whole percent for the label, so 0.734 shows as
	/// 73%, while the bar gets the raw 0.734. Poor condition switches the bar foreground to the
	/// red-progress sprite.
	/// </summary>
	public ComponentModalMain refreshRepairArea() {
		ChiefMechanic cm = ChiefMechanic.getInstance ();
		MQRCar currentCar = cm.getCurrentCar();

		if (cm.isRepairing())
			setRepairAreaRunning ();
		else
			setRepairAreaIdle ();

		getLabel("StaminaCont/labelEnergyValue").text = Mathf.Floor(currentCar.getConditionPerc()*100) + "%";
		getProgress("StaminaCont/EnergyProgressBar").value = currentCar.getConditionPerc();

		if (currentCar.isPoorCondition ()) {
			getSprite("StaminaCont/EnergyProgressBar/Foreground").spriteName = "red-progress";
		} else {
			getSprite("StaminaCont/EnergyProgressBar/Foreground").spriteName = "progress-bar-blu-1";
		}

		return this;
	}

	/// <summary>
	/// Reads the mechanic field, which refreshComponentTab must already have set for the current
	/// tab.
	/// </summary>
	public ComponentModalMain refreshUpgradeArea() {
		if (mechanic.isUpgrading ())
			setUpgradeAreaRunning ();
		else
			setUpgradeAreaIdle ();

		return this;
	}

	/// <summary>
	/// Maps the container to a skill: FirstSkillCont uses the current type's skill and
	/// SecondSkillCont uses weight. Any other container, or any action other than plus or minus,
	/// returns with nothing changed.
	/// </summary>
	public ComponentModalMain plusMinusButtonClick(string skillContainer, string action) {
		string skillName = string.Empty;

		if (skillContainer.Equals ("FirstSkillCont")) {
			switch (currentType) {
			case MQRComponent.CompType.Engine:
				skillName = "power";
				break;
			case MQRComponent.CompType.Chassis:
				skillName = "canalizing";
				break;
			case MQRComponent.CompType.Tyres:
				skillName = "grip";
				break;
			}
		} else if (skillContainer.Equals ("SecondSkillCont")) {
			skillName = "weight";
		} else
			return this;

		if (!string.IsNullOrEmpty (skillName)) {
			MSkill currentSkill = currentCar.getComponentByType (currentType).getSkillByName (skillName);
			MSkill possibleSkill = possibleCar.getComponentByType (currentType).getSkillByName (skillName);

			// The planned level moves one step and is clamped to the range from the current level
			// to the max level. With current 2, planned 3 and max 5: plus gives 4, plus at 5 stays
			// 5, minus gives 2, and minus at 2 stays 2.
			int plannedLevel = possibleSkill.Level;

			if (action.Equals ("plus")) {
				plannedLevel++;
				if (plannedLevel >= possibleSkill.getMaxLevel ()) {
					plannedLevel = possibleSkill.getMaxLevel ();
				}
			} else if (action.Equals ("minus")) {
				plannedLevel--;
				if (plannedLevel <= currentSkill.Level) {
					plannedLevel = currentSkill.Level;				
				}
			} else
				return this;


			// The planned car's skills are reset right after the level change, before any car-wide
			// value is read from possibleCar.
			possibleSkill.setLevel (plannedLevel);
			possibleCar.resetSkills ();


			MGarage garage = MasterBuilder.getInstance ().Garage;
			// If the planned component now exceeds the garage's max component level, the method
			// calls itself with minus to take this step back, which also redraws. It then shows an
			// alert naming garage.Level + 1; a garage at level 2 fills buildingLevel with "3".
			if (selectedPossibleComponent.getLevel () > garage.getMaxComponentLevel ()) {
				plusMinusButtonClick (skillContainer, "minus");
				ModalManager.showMiniModal ("genericAlert.title",
				                            Translate.l ("alert.upgrading.mustUpgradeBuilding", new Dictionary<string, string>() {{"buildingLevel", (garage.Level+1).ToString()}}, true),
				                            "alert.upgrading.mustUpgradeBuilding.button",
				                            MiniModal.MiniModalButtonType.simple,
				                            () =>{
					ModalManager.getInstance().closeLast();
				},
				                            false,
				                            0
				);
			}

			// Redraws the changed skill row, the upgrade area and the car-wide rows, then the
			// price, because all of them depend on the new planned level.
			refreshProgressBar (skillName, skillContainer).refreshUpgradeArea ().refreshCarProgressBar ();				
			getLabel ("UpgradeContent/Button/LabelMoney").text = Utils.formatCurrency (selectedPossibleComponent.getUpgradeCost(selectedComponent), 0);
		}
		


		return this;
	}

	/// <summary>
	/// Activates the object so the tween is visible, then tweens alpha from its present value to
	/// opacity over time seconds. NGUI calls OnCompleteFade on this object by name when the tween
	/// ends. Only a fade to 0 records its texture for hiding.
	/// </summary>
	public void fadeTexture(UITexture s, float opacity, float time = 2){
		s.gameObject.SetActive (true);
		TweenAlpha t = UITweener.Begin<TweenAlpha> (s.gameObject, time);
		t.from  = t.alpha;
		t.to = opacity;
		t.callWhenFinished = "OnCompleteFade";
		t.eventReceiver = gameObject;
		targetOpacity = opacity;
		if (targetOpacity == 0)
			currentSprite = s;
	}

	/// <summary>
	/// Deactivates the last faded-out texture when a tween ends, but only while the latest
	/// fadeTexture call targeted zero opacity.
	/// </summary>
	public void OnCompleteFade(){
		if(targetOpacity==0)
		{
			currentSprite.gameObject.SetActive(false);
		}
	}

	public void ConfirmRepairComponent(){
		// Here the money check only chooses between the buy screen and the repair confirmation;
		// the charge itself (the whole car's cost) happens in StartRepairCar.
		if (currentCar.getRepairCost() > MUser.getInstance ().Money)
			ModalManager.showBuyModal (false, Translate.l ("market.title.money"));
		else
			ModalManager.showCarRepairModal (true);
	}

	/// <summary>
	/// The checks run in order and the first match wins. A planned component above the garage's max
	/// level shows the upgrade-building alert. A working garage shows the wait alert. Too little
	/// money opens the money shop. Otherwise the upgrade confirmation opens.
	/// </summary>
	public void ConfirmUpgradeComponent(){
		MGarage garage = MasterBuilder.getInstance ().Garage;
		if (selectedPossibleComponent.getLevel () > garage.getMaxComponentLevel ()) {
			ModalManager.showMiniModal ("genericAlert.title",
				Translate.l ("alert.upgrading.mustUpgradeBuilding",new Dictionary<string, string>() {{"buildingLevel", (garage.Level+1).ToString()}}, true),
	        	                            "alert.upgrading.mustUpgradeBuilding.button",
	            	                        MiniModal.MiniModalButtonType.simple,
	                	                    () =>{
				ModalManager.getInstance().closeLast();
			},
	                	                    false,
	                	                    0
		);		
		}
		else if (MasterBuilder.getInstance().Garage.isWorking()) {				
				ModalManager.showMiniModal(  "genericAlert.title",
				                             "alert.upgrading.mustWaitBuildingUpgrade", 
				                             "alert.upgrading.mustWaitBuildingUpgrade.button",
				                             MiniModal.MiniModalButtonType.simple,
				                             () =>{ModalManager.getInstance().closeLast();},
				                             false,
				                             0
				                             );		
		}
		else if (selectedPossibleComponent.getUpgradeCost (selectedComponent) > MUser.getInstance ().Money)
			ModalManager.showBuyModal (false, Translate.l ("market.title.money"));
		else 
			ModalManager.showComponentUpgradeModal (selectedComponent, selectedPossibleComponent, true);
	}


	// instance public methods	
	public static ComponentModalMain StartRepairCar(bool inModal = true){
		// The money check is repeated here, so a caller that skips the confirmation modal still
		// falls back to the shop. The server reply arrives later, so the returned instance
		// reflects nothing from it and may be null when no modal is open.
		MQRCar currentCar = ChiefMechanic.getInstance().getCurrentCar();

		if (currentCar.getRepairCost () > MUser.getInstance ().Money){
			ModalManager.showBuyModal (false, Translate.l ("market.title.money"));
		} else {
			ServerRequest.getInstance().sendRepairCar (

				new NetworkCallback<MCarUser> ((obj, response, json) => {
					// The user is charged locally only after the server reports success; if the
					// reply fails or spendUserTDollars returns false, nothing else in the callback
					// runs.
					if (response.isResultOp() && CurrentUserParameters.getInstance().spendUserTDollars(currentCar.getRepairCost())) {
						MUser.getInstance ().copyFrom (obj.User, true);
						if (GUIDataManager.getInstance () != null) {
							GUIDataManager.getInstance ().refreshUserData ();
						}

						MHandyMan handyman	= ChiefMechanic.getInstance().getHandyman();

						handyman.startWorking (currentCar);

						JsonData jsonObj	= JsonMapper.ToObject<JsonData> (json);
						// The finish time is Utils.getTimestamp plus the reply's
						// data.car.deltaTimeReg, so a timestamp of 1000 and a delta of 300 give
						// 1300.
						handyman.setFinishWorkTimestamp (Utils.getTimestamp () + long.Parse (jsonObj ["data"] ["car"] ["deltaTimeReg"].ToString ()));

						// With inModal true, the static instance must still exist when the reply
						// arrives, because it is used without a null check.
						if (inModal) {
							getInstance ().setRepairAreaRunning ();
						}
						if (GUIDataManager.getInstance () != null)
							GUIDataManager.getInstance ().refreshGarageData ();
					}
				}),
				null
			);
		}

		return getInstance();
	}

	/// <summary>
	/// A type of none sends nothing and just returns the instance.
	/// </summary>
	public static ComponentModalMain StartUpgradingComponent(MQRComponent.CompType componentType, bool inModal = true){
		if (componentType != MQRComponent.CompType.none) {
			MQRComponent current  = ChiefMechanic.getInstance().getComponentByType(componentType);
			MQRComponent possible = ChiefMechanic.getInstance().getPossibleComponentByType(componentType);
			if (possible.getUpgradeCost (current) > MUser.getInstance ().Money){
				ModalManager.showBuyModal (false, Translate.l ("market.title.money"));
			} else {
				ServerRequest.getInstance().sendImproveComponent (componentType, 
					new NetworkCallback<MComponentUser>((obj, response, json) => {
						if (response.isResultOp() && CurrentUserParameters.getInstance().spendUserTDollars(possible.getUpgradeCost(current))) {
							// The server's component is merged into the planned component before
							// the mechanic starts working on it.
							possible.upgradeFrom (obj.getComponent());
							MUser.getInstance ().copyFrom (obj.getUser(), true);
							if (GUIDataManager.getInstance () != null) {
								GUIDataManager.getInstance ().refreshUserData ();
							}
							MMechanic mechanic = ChiefMechanic.getInstance().getMechanicByType(componentType);
							mechanic.startWorking (possible);

							JsonData data = JsonMapper.ToObject<JsonData>(json);

							// The finish time here is DateTime.Now converted by
							// Utils.DateTimeToUnixTimestamp plus the reply's
							// data.component.deltaTime, so 1000 plus 600 gives 1600.
							mechanic.setFinishWorkTimestamp ((long)Utils.DateTimeToUnixTimestamp(DateTime.Now) +  long.Parse (data["data"]["component"]["deltaTime"].ToString()));

							if (inModal) {
								getInstance().setUpgradeAreaRunning();
							}
							if (GUIDataManager.getInstance () != null)
								GUIDataManager.getInstance ().refreshGarageData ();
						}
					}),
					null
				);
			}
		}
		return getInstance ();
	}



	/// <summary>
	/// Skips are priced in credits rather than money, with the credits shop as the fallback. The
	/// modal is redrawn only in the garage scene and only when inModal is true.
	/// </summary>
	public static ComponentModalMain SkipRepairCar(bool inModal = true){
		MQRCar currentCar 	= ChiefMechanic.getInstance().getCurrentCar();
		MQRCar possibleCar	= ChiefMechanic.getInstance().getPossibleCar();
		if (currentCar.getRepairSkipCost() > MUser.getInstance ().Credits) {
			ModalManager.showBuyModal (true, Translate.l ("market.title.credits"));
		} else {
			ServerRequest.getInstance().sendSkipRepairCar (
				new NetworkCallback<MUser>((obj, response, json) => {
					if (response.isResultOp() && CurrentUserParameters.getInstance().spendUserCredits(currentCar.getRepairSkipCost())) {
						MUser.getInstance ().copyFrom (obj, true);
						if (GUIDataManager.getInstance () != null) 
						{
							GUIDataManager.getInstance ().refreshUserData();
						}
						// The handyman's job is ended before refreshRepairArea runs, so that call
						// sees no repair running.
						ChiefMechanic.getInstance().getHandyman().skipWorking ();

						if (MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.garage && inModal) {
							getInstance().refreshRepairArea().setRepairAreaIdle();
						}
						if (GUIDataManager.getInstance () != null)
							GUIDataManager.getInstance ().refreshGarageData();
					}
				}),
				null
			);
		}

		return getInstance();
	}

	/// <summary>
	/// The component comes from the planned car, since that is where the skip price is read.
	/// </summary>
	public static ComponentModalMain SkipUpgradeComponent(MQRComponent.CompType componentType, bool inModal = true){
		if (componentType != MQRComponent.CompType.none) {
			MQRComponent selectedPossibleComponent = ChiefMechanic.getInstance().getPossibleCar().getComponentByType(componentType);
			if (selectedPossibleComponent.getUpgradeSkipCost() > MUser.getInstance ().Credits) {
				ModalManager.showBuyModal (true, Translate.l ("market.title.credits"));
			} else {
				ServerRequest.getInstance().sendSkipImproveComponent (componentType, 
					new NetworkCallback<MUser>((obj, response, json) => {
						if (response.isResultOp() && CurrentUserParameters.getInstance().spendUserCredits(selectedPossibleComponent.getUpgradeSkipCost())) {
							MUser.getInstance ().copyFrom (obj, true);
							// Here the copied user is also saved locally, and the TP display is
							// refreshed alongside the user data before the mechanic's job ends.
							CurrentUserParameters.getInstance().saveCurrentUser();
							if (GUIDataManager.getInstance () != null) {
								GUIDataManager.getInstance ().refreshUserData ();
								GUIDataManager.getInstance ().refreshUserTP ();
							}
							ChiefMechanic.getInstance().getMechanicByType(componentType).skipWorking();

							if (MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.garage && inModal) {
								// refresh redraws the whole tab first, then the upgrade area is
								// forced idle.
								ComponentModalMain.getInstance().refresh ();
								getInstance().refreshUpgradeArea().setUpgradeAreaIdle ();
							}
							if (GUIDataManager.getInstance () != null)
								GUIDataManager.getInstance ().refreshGarageData ();
						}
					}),
					null
				);
			}
		}

		return getInstance();
	}

	// update content methods block

	public override void onWorkerWorking(MWorker w) {
		// Any worker's working event, for any component type or the handyman, redraws both areas.
		refreshAreas ();
	}

	/// <summary>
	/// A finished job redraws the whole tab first, so the skill rows and price are updated as well
	/// as both areas.
	/// </summary>
	public override void onWorkerFinish(MWorker w) {
		refresh().refreshAreas ();
	}

	/// <summary>
	/// Fills four car-wide rows (speed, acceleration, reliability and weight) the same way. Both
	/// cars are reset, each display value is floored, and deltaPerc of current against planned
	/// picks the look. Zero hides the future value and arrow; a positive delta shows arrow-green
	/// with its colour; a negative one shows arrow-red with its colour. For example, 120.7 and
	/// 128.2 floor to 120 and 128, giving a positive delta and arrow-green. Each bar gets current
	/// as value and planned as secondValue, in 100 steps.
	/// </summary>
	public ComponentModalMain refreshCarProgressBar(){
		currentCar.resetSkills ();
		possibleCar.resetSkills ();

		float actualValue = Mathf.Floor(currentCar.getMaxSpeedDisplay());
		float possibleValue = Mathf.Floor(possibleCar.getMaxSpeedDisplay());
		float tempPerc = Utils.deltaPerc (actualValue, possibleValue, true);

		bool showPossible = true;
		string arrow = "arrow-green";


		// With a zero delta the label's colour is left as it was, since the label is hidden
		// anyway.
		if (tempPerc == 0) {
			showPossible = false;
		} else if (tempPerc > 0) {
			arrow = "arrow-green";
			getLabel("CarSkillCont/SpeedProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0x5ee121, 1f);
		} else if (tempPerc < 0) {
			arrow = "arrow-red";
			getLabel("CarSkillCont/SpeedProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0xca0b18, 1f);
		}

		getLabel("CarSkillCont/SpeedProgBarSkillCont/futureValue").gameObject.SetActive(showPossible);
		getSprite("CarSkillCont/SpeedProgBarSkillCont/arrowSprite").spriteName = arrow;
		getSprite("CarSkillCont/SpeedProgBarSkillCont/arrowSprite").gameObject.SetActive(showPossible);

		// Floored values are cast to int and padded by Utils.pad2.
		getLabel ("CarSkillCont/SpeedProgBarSkillCont/actualValue").text = Utils.pad2((int)actualValue);
		getLabel ("CarSkillCont/SpeedProgBarSkillCont/futureValue").text = Utils.pad2((int)possibleValue);

		getSlider ("CarSkillCont/SpeedProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
		getSlider ("CarSkillCont/SpeedProgBarSkillCont/SkillProgressBar").value = currentCar.getMaxSpeedPerc ();
		getSlider ("CarSkillCont/SpeedProgBarSkillCont/SkillProgressBar").secondValue = possibleCar.getMaxSpeedPerc ();

		actualValue 	= Mathf.Floor(currentCar.getMaxAccelerationDisplay());
		possibleValue 	= Mathf.Floor(possibleCar.getMaxAccelerationDisplay());
		tempPerc 		= Utils.deltaPerc (actualValue, possibleValue, true);

		showPossible 	= true;
		arrow = "arrow-green";

		if (tempPerc == 0) {
			showPossible = false;
		} else if (tempPerc > 0) {
			arrow = "arrow-green";
			getLabel("CarSkillCont/AccProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0x5ee121, 1f);
		} else if (tempPerc < 0) {
			arrow = "arrow-red";
			getLabel("CarSkillCont/AccProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0xca0b18, 1f);
		}

		getLabel("CarSkillCont/AccProgBarSkillCont/futureValue").gameObject.SetActive(showPossible);
		getSprite("CarSkillCont/AccProgBarSkillCont/arrowSprite").spriteName = arrow;
		getSprite("CarSkillCont/AccProgBarSkillCont/arrowSprite").gameObject.SetActive(showPossible);

		getLabel ("CarSkillCont/AccProgBarSkillCont/actualValue").text = Utils.pad2((int)actualValue);
		getLabel ("CarSkillCont/AccProgBarSkillCont/futureValue").text = Utils.pad2((int)possibleValue);

		getSlider ("CarSkillCont/AccProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
		getSlider ("CarSkillCont/AccProgBarSkillCont/SkillProgressBar").value = currentCar.getMaxAccelerationPerc ();
		getSlider ("CarSkillCont/AccProgBarSkillCont/SkillProgressBar").secondValue = possibleCar.getMaxAccelerationPerc ();

		actualValue 	= Mathf.Floor(currentCar.getReliabilityDisplay());
		possibleValue 	= Mathf.Floor(possibleCar.getReliabilityDisplay());
		tempPerc 		= Utils.deltaPerc (actualValue, possibleValue, true);

		showPossible 	= true;
		arrow = "arrow-green";

		if (tempPerc == 0) {
			showPossible = false;
		} else if (tempPerc > 0) {
			arrow = "arrow-green";
			getLabel("CarSkillCont/ReliabilityProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0x5ee121, 1f);
		} else if (tempPerc < 0) {
			arrow = "arrow-red";
			getLabel("CarSkillCont/ReliabilityProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0xca0b18, 1f);
		}

		getLabel("CarSkillCont/ReliabilityProgBarSkillCont/futureValue").gameObject.SetActive(showPossible);
		getSprite("CarSkillCont/ReliabilityProgBarSkillCont/arrowSprite").spriteName = arrow;
		getSprite("CarSkillCont/ReliabilityProgBarSkillCont/arrowSprite").gameObject.SetActive(showPossible);

		getLabel ("CarSkillCont/ReliabilityProgBarSkillCont/actualValue").text = Utils.pad2((int)actualValue);
		getLabel ("CarSkillCont/ReliabilityProgBarSkillCont/futureValue").text = Utils.pad2((int)possibleValue);

		getSlider ("CarSkillCont/ReliabilityProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
		getSlider ("CarSkillCont/ReliabilityProgBarSkillCont/SkillProgressBar").value = currentCar.getReliabilityPerc ();
		getSlider ("CarSkillCont/ReliabilityProgBarSkillCont/SkillProgressBar").secondValue = possibleCar.getReliabilityPerc ();

		actualValue 	= Mathf.Floor(currentCar.getTotalWeightDisplay());
		possibleValue 	= Mathf.Floor(possibleCar.getTotalWeightDisplay());
		tempPerc 		= Utils.deltaPerc (actualValue, possibleValue, true);

		showPossible 	= true;
		arrow = "arrow-green";

		if (tempPerc == 0) {
			showPossible = false;
		} else if (tempPerc > 0) {
			arrow = "arrow-green";
			getLabel("CarSkillCont/MaterialsProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0x5ee121, 1f);
		} else if (tempPerc < 0) {
			arrow = "arrow-red";
			getLabel("CarSkillCont/MaterialsProgBarSkillCont/futureValue").GetComponent<UILabel>().color = Utils.HexToColor(0xca0b18, 1f);
		}

		getLabel("CarSkillCont/MaterialsProgBarSkillCont/futureValue").gameObject.SetActive(showPossible);
		getSprite("CarSkillCont/MaterialsProgBarSkillCont/arrowSprite").spriteName = arrow;
		getSprite("CarSkillCont/MaterialsProgBarSkillCont/arrowSprite").gameObject.SetActive(showPossible);

		getLabel ("CarSkillCont/MaterialsProgBarSkillCont/actualValue").text = Utils.pad2((int)actualValue);
		getLabel ("CarSkillCont/MaterialsProgBarSkillCont/futureValue").text = Utils.pad2((int)possibleValue);

		getSlider ("CarSkillCont/MaterialsProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
		getSlider ("CarSkillCont/MaterialsProgBarSkillCont/SkillProgressBar").value = currentCar.getTotalWeightPerc ();
		getSlider ("CarSkillCont/MaterialsProgBarSkillCont/SkillProgressBar").secondValue = possibleCar.getTotalWeightPerc ();

		return this;
	}

	/// <summary>
	/// Plus is disabled when the planned component already exceeds the garage's max component level
	/// or the skill is at its max. Minus is disabled when the planned level is not above the
	/// current one. These match the clamps in plusMinusButtonClick.
	/// </summary>
	private ComponentModalMain refreshProgressBar(string skillName, string skillContainer) {
		if (currentType != MQRComponent.CompType.none) {
			
			MSkill currentSkill 	= selectedComponent.getSkillByName (skillName);
			MSkill possibleSkill 	= selectedPossibleComponent.getSkillByName (skillName);
			

			// PLUS BUTTON check
			if (selectedPossibleComponent.getLevel () > MasterBuilder.getInstance().Garage.getMaxComponentLevel()
				|| possibleSkill.Level >= possibleSkill.getMaxLevel ()) 
			{					
				getSprite("CompSkillCont/"+skillContainer+"/PlusButton").GetComponent<PlusMinusSkillButton>().disabled = true;
			}
			else
				getSprite("CompSkillCont/"+skillContainer+"/PlusButton").GetComponent<PlusMinusSkillButton>().disabled = false;
			
			
			// MINUS BUTTON check
			if (possibleSkill.Level <= currentSkill.Level) 
			{
				getSprite("CompSkillCont/"+skillContainer+"/MinusButton").GetComponent<PlusMinusSkillButton>().disabled = true;
			}
			else
				getSprite("CompSkillCont/"+skillContainer+"/MinusButton").GetComponent<PlusMinusSkillButton>().disabled = false;	
			
			// The weight skill is labelled with the translation key skill.materials; every other
			// skill uses skill. followed by its own name.
			string niceName = currentSkill.Name;
			if (niceName.Equals ("weight")) niceName = "materials";

			getLabel ("CompSkillCont/"+skillContainer+"/SkillLabel").text = Translate.l("skill." + niceName);
			getLabel ("CompSkillCont/"+skillContainer+"/actualValue").text = Utils.pad2(currentSkill.Level);
			getLabel ("CompSkillCont/"+skillContainer+"/futureValue").text = Utils.pad2(possibleSkill.Level);
			
			getSlider ("CompSkillCont/"+skillContainer+"/SkillProgressBar").numberOfSteps		= 100;			
			getSlider ("CompSkillCont/"+skillContainer+"/SkillProgressBar").value				= currentSkill.getLevelPercentage ();
			getSlider ("CompSkillCont/"+skillContainer+"/SkillProgressBar").secondValue		= possibleSkill.getLevelPercentage ();			
			
			
			// The future value and arrow appear only when the two levels differ. Unlike the
			// car-wide rows, this row always uses the positive colour, because
			// plusMinusButtonClick never lowers a planned level below the current one.
			bool showNextLevel = true;
			
			if (possibleSkill.Level == currentSkill.Level) {
				showNextLevel = false;
			}

			getLabel("CompSkillCont/"+skillContainer+"/futureValue").GetComponent<UILabel> ().color = Utils.HexToColor( 0x5ee121, 1f );

			getLabel("CompSkillCont/"+skillContainer+"/futureValue").gameObject.SetActive(showNextLevel);		

			getSprite("CompSkillCont/"+skillContainer+"/arrowSprite").gameObject.SetActive(showNextLevel);
		}
		return this;
	}


	/// <summary>
	/// Repair area first, then upgrade area; the upgrade part needs the mechanic field set.
	/// </summary>
	public ComponentModalMain refreshAreas() {
		refreshRepairArea ().refreshUpgradeArea ();
		return this;
	}

	/// <summary>
	/// The local currentCar, fetched fresh from ChiefMechanic, feeds the bar, while the skip price
	/// reads the cached field through this.currentCar. The repair button is swapped for the skip
	/// button, and the timer shows the handyman's remaining time.
	/// </summary>
	ComponentModalMain setRepairAreaRunning() {
		MQRCar currentCar = ChiefMechanic.getInstance().getCurrentCar();

		getGO("StaminaCont/Button").SetActive (false);
		getGO("StaminaCont/SkipButton").SetActive (true);
		getGO("StaminaCont/EnergyProgressBar/timing").SetActive (true);

		getLabel("StaminaCont/LabelRepair").text = Translate.l("component.skip");
		getLabel("StaminaCont/EnergyProgressBar/timing").text = Utils.formatTimeSeconds(handyman.getTimeToCompleteWorking ());

		getLabel("StaminaCont/SkipButton/LabelMoney").text = Utils.formatCurrency(this.currentCar.getRepairSkipCost(), 0);
		getProgress("StaminaCont/EnergyProgressBar").value = currentCar.getConditionPerc ();

		return this;
	}

	/// <summary>
	/// At full condition the repair button stays visible but disabled; it shows the repair cost
	/// while the skip button and timer are hidden.
	/// </summary>
	ComponentModalMain setRepairAreaIdle() {

		getGO("StaminaCont/Button").SetActive(true);
		if (currentCar.isMaxCondition ())
		{
			getGO ("StaminaCont/Button").GetComponent<CustomButton>().disabled = true;
		}
		else
		{
			getGO ("StaminaCont/Button").GetComponent<CustomButton>().disabled = false;
		}

		getLabel("StaminaCont/LabelRepair").text = Translate.l("component.repair");
		getLabel("StaminaCont/Button/LabelMoney").text = Utils.formatCurrency(currentCar.getRepairCost(), 0);
		getGO("StaminaCont/SkipButton").SetActive (false);
		getGO("StaminaCont/EnergyProgressBar/timing").SetActive (false);

		return this;
	}

	/// <summary>
	/// All four plus/minus buttons are locked while an upgrade runs, so planned levels cannot
	/// change mid-job. The idle content is swapped for the upgrading content. The rounded loader
	/// takes the working percentage divided by 100, so 45 becomes 0.45.
	/// </summary>
	ComponentModalMain setUpgradeAreaRunning() {

		getSprite("CompSkillCont/FirstSkillCont/PlusButton").GetComponent<PlusMinusSkillButton>().disabled = true;
		getSprite("CompSkillCont/FirstSkillCont/MinusButton").GetComponent<PlusMinusSkillButton>().disabled = true;

		getSprite("CompSkillCont/SecondSkillCont/PlusButton").GetComponent<PlusMinusSkillButton>().disabled = true;
		getSprite("CompSkillCont/SecondSkillCont/MinusButton").GetComponent<PlusMinusSkillButton>().disabled = true;		

		getGO("UpgradeContent").SetActive(false);
		getGO("UpgradingContent").SetActive(true);

	    getLabel("UpgradingContent/Label").text = Utils.formatTimeSeconds(mechanic.getTimeToCompleteWorking());
		getLabel("UpgradingContent/SkipButton/LabelMoney").text = Utils.formatCurrency(selectedPossibleComponent.getUpgradeSkipCost(), 0);		
		getRoundedLoader("UpgradingContent/AlreRoLoader").setProgress( mechanic.getWorkingPercentage () / 100f);

        return this;
	}

	/// <summary>
	/// The skill rows are redrawn first, which re-enables plus and minus under refreshProgressBar's
	/// rules after setUpgradeAreaRunning locked them. An unlisted type skips the first row, but the
	/// weight row is always redrawn. When the planned component equals the current one, the upgrade
	/// button is disabled and shows a price of 0; otherwise it is enabled and shows the
	/// planned-against-current price.
	/// </summary>
	ComponentModalMain setUpgradeAreaIdle() {

		bool sameComponent = selectedComponent.sameComponent (selectedPossibleComponent);

		string skillName = null;
		switch (selectedComponent.getType ()) {
			case MQRComponent.CompType.Chassis:
				skillName = "canalizing";
				break;
			case MQRComponent.CompType.Engine:
				skillName = "power";
				break;
			case MQRComponent.CompType.Tyres:
				skillName = "grip";
				break;
		}
		if (skillName != null) {
			refreshProgressBar (skillName, "FirstSkillCont");
		}
		refreshProgressBar ("weight", "SecondSkillCont");

		if (sameComponent) {
			getGO ("UpgradeContent/Button").GetComponent<CustomButton>().disabled = true;
			if (sameComponent)
            			getLabel ("UpgradeContent/Button/LabelMoney").text = Utils.formatCurrency (0, 0);
			else
            			getLabel ("UpgradeContent/Button/LabelMoney").text = Utils.formatCurrency (selectedPossibleComponent.getUpgradeCost(selectedComponent), 0);
		} else {
			getGO ("UpgradeContent/Button").GetComponent<CustomButton>().disabled = false;
			getLabel ("UpgradeContent/Button/LabelMoney").text = Utils.formatCurrency (selectedPossibleComponent.getUpgradeCost(selectedComponent), 0);
		}

		getGO("UpgradeContent").SetActive(true);
		getGO("UpgradingContent").SetActive(false);

		return this;
	}
}
