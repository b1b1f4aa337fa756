/*
 * Building for the garage car view. Its generic button hooks are empty, it has no building worker
 * and it shows no progress bars. Selecting it swaps the notification panel and bottom-right
 * buttons for the livery manager. Start loads the vehicle hull with the current car's selected
 * livery and colour and turns the brake lights off.
 */
using UnityEngine;
using common.model;

public class GarageCarBuilding : Building
{
	public GameObject NotificationPanel;
	public GameObject BottomRightButtonWrapper;
	public LiveryManager liveryManager;
	public GameObject ColorsPanel;
	
	private GarageCameraManager camMan = null;
	/// <summary>
	/// Hides the base field; Awake sets this one and, through base.Awake, Building.instance to the
	/// same object.
	/// </summary>
	protected static new GarageCarBuilding instance;

	//------------ GENERICS Methods -------------
	protected override string getBuildingLabel() {
		return string.Empty; // This will never be call
	}
	
	protected override void buildingButtonsWorkerStart() {
	}
	

	protected override void buildingButtonsWorkerWorking() {
	}

	protected override void buildingButtonsWorkerFinish() {
	}
	
	protected override void setupBuldingButtons() {
	}

	public override void openDetailsModal() {
	}
	
	public override void openUpgradeModal() {
	}
	
	protected override void getProgressBar(MWorker w) {
	
	}
	
	public override void skipWorking() {
	
	}
	
	//----------------------
	protected override MWorker getBuildingWorker() {
		// A null worker never equals a real worker, so the base handlers skip the button hooks,
		// but finish notifications are still posted.
		return null;
	}
	
	protected override MWorker[] getWorkers() {
		// Only the handyman is watched, so its completions are the notifications this view shows.
		return new MWorker[] {
			ChiefMechanic.getInstance().Handyman
		};
	}
	
	public static new GarageCarBuilding getInstance() {
		return instance;
	}

	public override void Awake() {
		instance = this;
		base.Awake();
		camMan = Camera.main.gameObject.GetComponent<GarageCameraManager>();
	
	
	}
	public override void Start() {
		base.Start();
		VehicleV3 veh =  (VehicleV3) FindObjectOfType(typeof(VehicleV3));
		
		MCarLivery selectedLivery = ChiefMechanic.getInstance().CurrentCar.CurrentLivery;
		if(Client.debug){
			UnityEngine.Debug.Log("LIVERY "+selectedLivery.id+" "+selectedLivery.selectedColorIndex);
		}
		veh.LoadHull(MTalentScout.getInstance().getDriver().School, true, selectedLivery.model, selectedLivery.texture,selectedLivery.GetSelectedColorHex());
		veh.ToggleBrakeLights(false);
	
		liveryManager.gameObject.SetActive(false);
	}
	
	public override void selectBuilding() {
		// When no liveries are loaded, the manager's buttons are built first; both paths then
		// activate the manager and call OnEnter.
		if(MQRCar.liveries == null || MQRCar.liveries.Length == 0){
			liveryManager.gameObject.SetActive(true);
			liveryManager.initButtons();
			liveryManager.OnEnter();
		}else{
			liveryManager.gameObject.SetActive(true);
			liveryManager.OnEnter();
		}
		NotificationPanel.SetActive(false);
		bottomButtonWrapper.SetActive(false);
		BottomRightButtonWrapper.SetActive(false);
	}
	
	/// <summary>
	/// Reverses selectBuilding, except that bottomButtonWrapper stays hidden in both states.
	/// </summary>
	public override void unselectBuilding() {
		liveryManager.OnLeave();
		liveryManager.gameObject.SetActive(false);
		NotificationPanel.SetActive(true);
		bottomButtonWrapper.SetActive(false);
		BottomRightButtonWrapper.SetActive(true);
	}

}
