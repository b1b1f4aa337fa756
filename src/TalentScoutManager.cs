/*
 * Runs the talent scout screen, where the player picks a driver school, sees the last scouted
 * candidate for it next to the current driver, and starts or skips a paid search. Awake reads the
 * current driver and candidate from the MTalentScout singleton, selects a school button, and draws
 * the right panel and the per-school searching icons. The right panel shows one of three content
 * groups, chosen by whether the school is unlocked and whether a search is running. Hiring runs
 * OpenConfirmSearchModal, then ShowUpgradeDialog, then StartSearchingDriverModalConfirm.OnClick,
 * then StartSearchingDriver. Skipping is static and reaches the screen through the static
 * instance; search progress and completion arrive through the scout events subscribed in OnEnable.
 */
using UnityEngine;
using System;
using common.model;

public class TalentScoutManager : MonoBehaviour {

	public GameObject selector;
	public FinderBaseClass buttonContainer;
	public TalentScoutDataManager dataMan;
	public FinderBaseClass rightWrapper;

	private MTalentScout talentScout;
	private MDriver currentDriver;
	/// <summary>
	/// Candidate for currentSchool, taken from LastCiroScouting by school;
	/// RefreshTalentScoutStatusButtons dereferences it, so it must not be null when that runs.
	/// </summary>
	private MDriver possibleDriver;
	private MDriver.Schools currentSchool;
	/// <summary>
	/// hirePrice and hireTime are written only in the hire-offer branch of
	/// RefreshTalentScoutStatusButtons; other branches keep the previous values, which the confirm,
	/// dialog and purchase methods then read.
	/// </summary>
	private int hirePrice;
	private float hireTime;

	//for instance method
	private static TalentScoutManager instance = null;

	public static TalentScoutManager GetInstance() {
		return instance;
	}
	
	private void Awake() {
		instance = this;
		
		//estrae il driver che l'utente sta guardando
		talentScout = MTalentScout.getInstance();
		currentDriver = MTalentScout.getInstance().getDriver();
		
		currentSchool = MTalentScout.getInstance().getDriver().School;
		possibleDriver = MTalentScout.getInstance().CurrentSearchingDriver;

		//if no scouting has been done yet, use currentschool
		if (possibleDriver == null) {
			possibleDriver = talentScout.LastCiroScouting[currentSchool];
		}

		

		// A running search wins, so the screen opens on the school being searched; otherwise the
		// candidate's school is used, or the current driver's school when there is no candidate.
		MDriver.Schools startingSchool = MDriver.Schools.Tiger;
		if (MTalentScout.getInstance().isWorking()) {
			startingSchool = talentScout.CurrentSearchingDriver.School;
		} else {
			startingSchool = possibleDriver != null ? possibleDriver.School : currentDriver.School;
		}
		
		// The button is looked up by the school's enum name, because ChooseSchool parses go.name
		// back into MDriver.Schools.
		ChooseSchool(buttonContainer.getGO(startingSchool.ToString()));
		RefreshSearchingIcons();
	}	
	
	private void OnEnable() {
		// Handlers write into rightWrapper, so they are attached only while this component is
		// enabled and removed again in OnDisable.
		MTalentScout.getInstance().onWorkingEvent += onWorkerWorking;
		MTalentScout.getInstance().onFinishWorkingEvent += onWorkerFinish;
		
		if (talentScout == null) {
			talentScout = MTalentScout.getInstance();
		}
		if (currentDriver == null) {
			currentDriver = MTalentScout.getInstance().getDriver();
		}
	}
	
	private void OnDisable() {
		MTalentScout.getInstance().onWorkingEvent -= onWorkerWorking;
		MTalentScout.getInstance().onFinishWorkingEvent -= onWorkerFinish;
	}

	/// <summary>
	/// possibleDriver is replaced first and currentSchool set before the status refresh, because
	/// RefreshTalentScoutStatusButtons reads both.
	/// </summary>
	public void RefreshDriverAndButton(MDriver.Schools school) {
		possibleDriver = talentScout.LastCiroScouting[school];
		dataMan.RefreshDriver(possibleDriver, currentDriver);
		currentSchool = school;
		RefreshTalentScoutStatusButtons();
	}

	void ChooseSchool(GameObject go) {
		selector.transform.position = go.transform.position;
		// Enum.Parse throws if the object's name is not exactly a Schools member.
		MDriver.Schools school = (MDriver.Schools)Enum.Parse(typeof(MDriver.Schools), go.name);
		RefreshDriverAndButton(school);
	}

	void RefreshSearchingIcons() {
		foreach (MDriver.Schools school in Enum.GetValues(typeof(MDriver.Schools))) {
			if (talentScout.isWorking()) {
				// Each button has a child "<School>/searching_icon"; while a search runs only the
				// searched school's icon is on, e.g. searching Tiger turns Tiger's on and every
				// other off.
				buttonContainer.getGO(""+school.ToString()+"/searching_icon").SetActive(talentScout.CurrentSearchingDriver.School == school);
			} else {
				buttonContainer.getGO(""+school.ToString()+"/searching_icon").SetActive(false);
			}
		}
	}

	/// <summary>
	/// Branch order matters: a locked candidate school shows Locked first; a search on this school
	/// shows the progress and skip panel; a search on another school also shows Locked; only with
	/// no search running is the hire offer shown and priced.
	/// </summary>
	public void RefreshTalentScoutStatusButtons() {
		if (!talentScout.LastScoutingContains[possibleDriver.School]) {
			rightWrapper.getGO("UpgradeContent").SetActive(false);
			rightWrapper.getGO("UpgradingContent").SetActive(false);
			rightWrapper.getGO("LockedContent").SetActive(true);
		} else if (talentScout.isWorking() && talentScout.CurrentSearchingDriver.School == currentSchool) {
			rightWrapper.getGO("UpgradeContent").SetActive(false);
			rightWrapper.getGO("UpgradingContent").SetActive(true);
			rightWrapper.getGO("LockedContent").SetActive(false);

			rightWrapper.getLabel("UpgradingContent/SkipButton/LabelMoney").text = Utils.formatCurrency((double)CompDriverParameters.getDriverHiringSkipPrice(),0);
			SkipSearchingButton skipButton = rightWrapper.getGO("UpgradingContent/SkipButton").GetComponent<SkipSearchingButton>();
			// The skip button script is added the first time this branch runs and reused
			// afterwards.
			if (skipButton == null) {
				skipButton = rightWrapper.getGO("UpgradingContent/SkipButton").AddComponent<SkipSearchingButton>();
			}
		} else if (talentScout.isWorking()) {
			rightWrapper.getGO("UpgradeContent").SetActive(false);
			rightWrapper.getGO("UpgradingContent").SetActive(false);
			rightWrapper.getGO("LockedContent").SetActive(true);
		} else {
			rightWrapper.getGO("UpgradeContent").SetActive(true);
			rightWrapper.getGO("UpgradingContent").SetActive(false);
			rightWrapper.getGO("LockedContent").SetActive(false);
			
			// Price and duration both come from the candidate's level.
			hirePrice = CompDriverParameters.getDriverHiringPrice(possibleDriver.Level);
			hireTime = CompDriverParameters.getDriverHiringTime(possibleDriver.Level);
			rightWrapper.getLabel("UpgradeContent/StartUpgradeButton/Label").text = Utils.formatCurrency ((double)hirePrice,0);
		}
	}//refreshTalentScoutStatusButtons()


	#region Search button clicked
	/// <summary>
	/// The lock message depends on the cause: a running search, or a scout office too low, where
	/// the text asks for level so.Level+1, e.g. level 2 asks for 3.
	/// </summary>
	public void ShowMiniModalDriverLocked() {
		SoundManager.playFX(soundFX.buttonError,false,false);
		if (MTalentScout.getInstance().isWorking()) {
			ModalManager.showMiniModal("genericAlert.title", "alert.waitingHiring","alert.waitingHiring.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
				ModalManager.getInstance().closeLast();
			}));
		} else {
			MScoutOffice so = MasterBuilder.getInstance().ScoutOffice;
			ModalManager.showMiniModal("genericAlert.title",
			                           Translate.l("alert.upgrading.mustUpgradeBuilding",
			            new System.Collections.Generic.Dictionary<string, string>(){{"buildingLevel",(so.Level+1).ToString()}}, true),
			                           "alert.upgrading.mustUpgradeBuilding.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
				ModalManager.getInstance().closeLast();
			}));
		}

	}



	public void OpenConfirmSearchModal() {
		SoundManager.playFX(soundFX.buttonStandard,false,false);

		// Checks run in order: office upgrade in progress, then not enough money (opens the money
		// shop), then a warning if the current driver has training progress above 0, whose confirm
		// continues to the hiring dialog.
		if (MasterBuilder.getInstance().ScoutOffice.isWorking()) {
			ModalManager.showMiniModal("genericAlert.title","alert.upgrading.mustWaitBuildingUpgrade","alert.upgrading.mustWaitBuildingUpgrade.button", MiniModal.MiniModalButtonType.simple ,new Callback (() => {
				ModalManager.getInstance().closeLast();
			}));
		}  else if (hirePrice > MUser.getInstance().Money) {
			ModalManager.showBuyModal(false, Translate.l("market.title.money"));
		} else {
			if (MTalentScout.getInstance().getDriver().getNextLevelTrainingPercentage() > 0) {
				ModalManager.showMiniModal("alert.changingDriver.title","alert.changingDriver.message","alert.changingDriver.button", MiniModal.MiniModalButtonType.simple, new Callback(() => {
					ModalManager.getInstance().closeLast();
					ShowUpgradeDialog();
				}),true);
			} else {
				ShowUpgradeDialog();
			}
		}
	}

	/// <summary>
	/// Fills the shared upgrade modal with the hiring data and attaches the confirm script;
	/// confirmButton.modal is set only after openModal, since the window exists only from then on.
	/// </summary>
	public void ShowUpgradeDialog() {
		GameObject uModal = ModalManager.checkUpgradeModal();
		UpgradeModalMain um = uModal.GetComponent<UpgradeModalMain>();
		
		um.type = UpgradeModalMain.UpgradeType.HiringDriver;
		um.driverSchool = currentSchool;
		um.TurboDollar = hirePrice;
		um.time = hireTime;
		um.setDrivers(currentDriver,possibleDriver);
		StartSearchingDriverModalConfirm confirmButton = um.setUpgradeButtonComponent<StartSearchingDriverModalConfirm>();
		confirmButton.main = this;
		
		um.initContent();
		ModalWindow window = ModalManager.getInstance().openModal(
			"confirmHiring",Translate.l("talentScout.label.title"),uModal,ModalManager.dialogDimensions.little).GetComponent<ModalWindow>();
		confirmButton.modal = window;
	}

	/// <summary>
	/// Repeats the funds check from OpenConfirmSearchModal; when it fails here, only a log line is
	/// written.
	/// </summary>
	public void StartSearchingDriver() {
		//check funds
		if (hirePrice > MUser.getInstance().Money) {
			Debug.Log("minimodal: ricarica tdollars");
		} else {
			// Local state changes only if the server reports success and the local money deduction
			// also succeeds; otherwise nothing is copied or started.
			ServerRequest.getInstance().sendBuyDriver(possibleDriver, new NetworkCallback<MDriverUser>((obj, response, json) => {
				if (response.isResultOp()) {
					//get new user and driver data
					//copy user
					if (CurrentUserParameters.getInstance().spendUserTDollars(hirePrice)) {
						MUser.getInstance().copyFrom(obj.getUser(), true);
						possibleDriver.copyFrom(obj.getDriver(), true);

						GUIDataManager.getInstance().refreshUserData();

						talentScout.startWorking(possibleDriver);

						LitJson.JsonData reply = LitJson.JsonMapper.ToObject<LitJson.JsonData>(json);
						// The finish time is now plus data.driver.deltaTime from the raw reply,
						// e.g. now 1000 and deltaTime 3600 gives 4600.
						talentScout.setFinishWorkTimestamp(Utils.getTimestamp() + long.Parse(reply["data"]["driver"]["deltaTime"].ToString()));
						RefreshDriverAndButton(currentSchool);
						RefreshSearchingIcons();
					}
				}
			}), null);
		}
	}

	/// <summary>
	/// Static so the runtime-added SkipSearchingButton can call it without a reference; it checks
	/// and spends Credits, not Money.
	/// </summary>
	public static void SkipSearchingDriver() {
		int skipPrice = CompDriverParameters.getDriverHiringSkipPrice();
		//check funds
		if (skipPrice > MUser.getInstance().Credits) {
			ModalManager.showBuyModal(true, Translate.l("market.title.credits"));
		} else {
			ServerRequest.getInstance().sendSkipBuyDriver(new NetworkCallback<MUser>((obj, response, json) => {
				if (response.isResultOp()) {
					if (CurrentUserParameters.getInstance().spendUserCredits(skipPrice)) {
						MUser.getInstance().copyFrom(obj,true);
						CurrentUserParameters.getInstance().saveCurrentUser();
						// GUIDataManager is null-checked here before each use.
						if (GUIDataManager.getInstance() != null) {
							GUIDataManager.getInstance().refreshUserData();
						}
					
						MTalentScout.getInstance().skipWorking();

						if (GUIDataManager.getInstance() != null) {
							GUIDataManager.getInstance().refreshUserTP();
						}

						//refresh labels on buttons
						if (MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.talentScoutRoom) {
							GetInstance().RefreshDriverAndButton(GetInstance().currentSchool);
						}
					}
				}
			}), null);
		}
	}
	#endregion

	/// <summary>
	/// The scout's percentage runs 0–100 and is divided by 100 for the loader; the label shows the
	/// remaining time formatted from seconds.
	/// </summary>
	public void onWorkerWorking(MWorker w) {
		rightWrapper.getGO("UpgradingContent/AlreRoLoader").GetComponent<UIRoundedLoader>()
			.setProgress(talentScout.getWorkingPercentage()/100f);
		rightWrapper.getLabel("UpgradingContent/Label").text = Utils.formatTimeSeconds(MTalentScout.getInstance().getTimeToCompleteWorking());
	}

	public void onWorkerFinish(MWorker w) {
		RefreshDriverAndButton(currentSchool);
		RefreshSearchingIcons();
		
	}
}

/// <summary>
/// Put on the dialog's confirm button by ShowUpgradeDialog, which sets both main and modal before a
/// click can happen.
/// </summary>
public class StartSearchingDriverModalConfirm : MonoBehaviour {
	public TalentScoutManager main;
	public ModalWindow modal;

	/// <summary>
	/// The search request is sent before the modal closes; the result is applied later in the
	/// network callback.
	/// </summary>
	public void OnClick () {
		SoundManager.playFX(soundFX.buttonSpecial,false,false);
		main.StartSearchingDriver();
		modal.close();
	}
}

	/// <summary>
	/// Added at runtime by RefreshTalentScoutStatusButtons; the click goes through the static
	/// SkipSearchingDriver.
	/// </summary>
	public class SkipSearchingButton : MonoBehaviour {

		public TalentScoutMain main;

		public void OnClick() {
			SoundManager.playFX(soundFX.buttonStandard,false,false);
			TalentScoutManager.SkipSearchingDriver();
		}
	}
