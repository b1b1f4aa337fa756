/*
 * Abstract base for clickable menu buildings. Subclasses supply their workers, label text and
 * button wiring. While enabled, this class listens to each worker's start, working and finish
 * events and turns them into progress bars, completion notifications and button updates. On Start
 * it posts a progress bar for every working worker and a notification for each stored alert.
 * Clicking toggles selection through MenuManager so that one building at a time stays activated,
 * and selecting clears and rebuilds the bottom buttons and shows the status light.
 */
using UnityEngine;
using common.model;

public abstract class Building :  FinderBaseClass
{
	public GameObject toolTip;
	public GameObject notificationPosition;
	public GameObject progressPosition;
	public GameObject bottomButtonWrapper;
	
	protected BuildingDetailsScript detailsButton;
	protected BuildingUpgradeScript upgradeButton;
	protected BuildingSkipScript skipButton;	
	protected UILabel buildingLabel;
	
	public UILinearLayout llWrapper;
	public GameObject statusLight;
	public bool lightEnabled;
	public string id = string.Empty;
	public string modalId = string.Empty;
	
	/// <summary>
	/// Shared by every subclass and set in Awake, so with several buildings in a scene it holds
	/// whichever one woke last; any building's OnDestroy sets it back to null.
	/// </summary>
	protected static Building instance = null;
	
	// -----------------------------
	public bool activated = false;
	
	// Alows to redefine some section to adapt other scenes
	protected abstract string getBuildingLabel();
	protected abstract void buildingButtonsWorkerStart();
	protected abstract void buildingButtonsWorkerWorking();
	protected abstract void buildingButtonsWorkerFinish();
	protected abstract void setupBuldingButtons();
	protected abstract MWorker[] getWorkers();
	protected abstract MWorker getBuildingWorker();
	public abstract void openDetailsModal();
	public abstract void openUpgradeModal();
	public abstract void skipWorking();
	
	public static Building getInstance() {
		return instance;
	}
	
	protected void getNotifications() { 
		MWorker[] list = getWorkers();
		foreach (MWorker worker in list) {
			getNotifications(worker);
		}
	}
	
	protected void getProgressBar() {
		MWorker[] list = getWorkers();
		foreach (MWorker worker in list) {
			getProgressBar(worker);
		}
	}
	
	/// <summary>
	/// Delegates built from the same method and target compare equal, so OnDisable can remove these
	/// handlers using fresh Action instances.
	/// </summary>
	private void OnEnable() {
		MWorker[] list = getWorkers();
		foreach (MWorker worker in list) {
			worker.onStartWorkingEvent += new System.Action<MWorker>(onWorkerStart);
			worker.onWorkingEvent += new System.Action<MWorker>(onWorkerWorking);
			worker.onFinishWorkingEvent += new System.Action<MWorker>(onWorkerFinish);
		}
	}
	
	private void OnDisable() {
		MWorker[] list = getWorkers();
		foreach (MWorker worker in list) {
			worker.onStartWorkingEvent -= new System.Action<MWorker>(onWorkerStart);
			worker.onWorkingEvent -= new System.Action<MWorker>(onWorkerWorking);
			worker.onFinishWorkingEvent -= new System.Action<MWorker>(onWorkerFinish);		
		}
	}
	
	public virtual void Awake() {
		instance = this;
		lightEnabled = false;
		
		// The four child lookups run only when a wrapper is assigned; without one the button
		// fields stay null, and clearBuildingButtons null-checks each of them.
		if(bottomButtonWrapper != null) {
			FinderBaseClass finderWrapper = bottomButtonWrapper.GetComponent<FinderBaseClass>();
			detailsButton = finderWrapper.getGO("1BuildingDetailsButton").GetComponent<BuildingDetailsScript>();
			upgradeButton = finderWrapper.getGO("2BuildingUpgradeButton").GetComponent<BuildingUpgradeScript>();
			skipButton = finderWrapper.getGO("3BuildingSkipButton").GetComponent<BuildingSkipScript>();
			buildingLabel = finderWrapper.getGO("BuildingLabel").GetComponent<UILabel>();
		}
	}
	
	public virtual void Start() {
		getProgressBar();
		getNotifications();
	}
	
	public void setActivated(bool value) {
		activated = value;
		refreshActivationState();
	}
	
	public bool getActivated() {
		return activated;
	}
	
	/// <summary>
	/// Button hooks fire only for the building's own worker, but every watched worker gets a
	/// progress bar when it starts.
	/// </summary>
	protected virtual void onWorkerStart(MWorker w) {
		if(w == getBuildingWorker()){
			buildingButtonsWorkerStart();
		}
		getProgressBar(w);
	}
	
	protected virtual void onWorkerWorking(MWorker w) {
		if(w == getBuildingWorker()) {
			buildingButtonsWorkerWorking();
		}
	}
	
	protected virtual void onWorkerFinish(MWorker w) {
		// The finish button update runs only while this building is selected; the notification is
		// posted either way and carries the last entry of the worker's Alerts list.
		if(w == getBuildingWorker() && getActivated() == true) {
			buildingButtonsWorkerFinish();
		}
		NotificationManager.getInstance().addCompleteNotification(toolTip, w, id, getNotificationPosition(), w.Alerts[w.Alerts.Count - 1]);
	}
	
	/// <summary>
	/// Falls back to the building's own transform when no anchor object is assigned;
	/// getProgressBarPosition does the same for progress bars.
	/// </summary>
	protected Transform getNotificationPosition() {
		if (notificationPosition != null) {
			return notificationPosition.transform;
		}
		return this.gameObject.transform;
	}
	
	/// <summary>
	/// Posts one completion notification per stored alert, so a worker holding three alerts yields
	/// three notifications; null workers are skipped.
	/// </summary>
	protected virtual void getNotifications(MWorker w) {
		if(w != null){
			foreach (string a in w.Alerts) {
				NotificationManager.getInstance().addCompleteNotification(
					toolTip, w, id, getNotificationPosition(), a);
			}
		}
	}
	
	protected Transform getProgressBarPosition() {
		if(progressPosition != null) {
			return progressPosition.transform;
		}
		return this.gameObject.transform;
	}
	
	protected virtual void getProgressBar(MWorker w) {
		if(w != null) {
			if(w.isWorking()) {
				NotificationManager.getInstance().addProgressNotification(
				toolTip, w, id, getProgressBarPosition());
			}
		}
	}
	
	
	//----- CLICK PROCESS ----
	public virtual void OnClick() {
		SoundManager.playFX(soundFX.buttonStandard, false, false);
		// Activated State
		activated = !activated;
		
		//Un-activate all buildings
		Building current = MenuManager.getInstance().getCurrentBuilding();
		// Clicking A then B: here A is set inactive and unselected, then B becomes current and,
		// now activated, is selected. Clicking the same building twice skips this branch and
		// simply toggles it off.
		if (current != null && current != this) {
			current.activated = false;
			current.refreshActivationState();
		}
		
		// Set the current building
		MenuManager.getInstance().setCurrentBuilding(this);
		
		refreshActivationState();
	}
	
	public virtual void refreshActivationState() {
		if (activated) {
			selectBuilding();
		} else {
			unselectBuilding();
		}
	}
	
	/// <summary>
	/// Hides all three buttons and drops their callbacks so that the next selection rewires them
	/// from scratch.
	/// </summary>
	public virtual void clearBuildingButtons() {
		if(buildingLabel)
			buildingLabel.text = string.Empty;
		
		if(detailsButton){
			detailsButton.gameObject.SetActive(false);
			detailsButton.onClickCallback = null;
		}
		
		if(upgradeButton){
			upgradeButton.gameObject.SetActive(false);
			upgradeButton.onClickCallback = null;
		}
		
		if(skipButton){
			skipButton.gameObject.SetActive(false);
			skipButton.onClickCallback = null;
		}
	}
	
	/// <summary>
	/// Clearing first removes stale callbacks, then the subclass re-enables the buttons it needs,
	/// and only afterwards does the layout reposition the visible ones.
	/// </summary>
	public virtual void selectBuilding() {
		clearBuildingButtons();
		refreshBuildingLabel();
		setupBuldingButtons();
		
		bottomButtonWrapper.SetActive(true);
		llWrapper.reposition();
		
		statusLight.gameObject.SetActive(true);
	}

	public virtual void refreshBuildingLabel() {
		buildingLabel.text = getBuildingLabel();
	}
	
	public virtual void unselectBuilding() {
		bottomButtonWrapper.SetActive(false);
		
		clearBuildingButtons();
		
		statusLight.gameObject.SetActive(false);
		// Along with hiding the light, destroys any iTween component attached to it.
		Destroy(statusLight.gameObject.GetComponent<iTween>());
		
		llWrapper.Reset();
	}
	
	private void OnDestroy() {
		instance = null;
	}
}
