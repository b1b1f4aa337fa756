/*
 * Drives the main-menu part of the tutorial by switching pieces of the scene on and off as
 * tutorial steps require. Most methods take an enum naming a building, window or screen region and
 * map it through a switch to one or more objects, reached through inspector fields or by passing
 * the hierarchy path strings below to getGO, then set their active flag or collider. Scene
 * transitions run as coroutines that fade the inherited hud before acting: one leaves for the
 * quick-race tutorial, the other clears the hud and brings the tutorial balloon back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MainTutorialManager : TutorialGeneralManager {
	/// <summary>
	/// Screen regions for setGuiVisibility; all switches every corner wrapper at once.
	/// </summary>
	public enum Gui
	{
		all,
		bottomLeft,
		bottomRight,
		topCenter,
		topLeft,
		topRight
	}
	public GameObject driversTraining;
	public GameObject gate;
	public GameObject garage;
	public GameObject talentScount;
	public GameObject spriteModalBack;
	public GameObject gateTooltip;
	public GameObject ranking;
	public Camera mainCamera;
	
	// userStatusWrapper root: Camera/Anchor/ButtonsPanel/TopCenterButtonWrapper/UserStatusWrapper/
	private string nameLabel = "Camera/Anchor/ButtonsPanel/TopCenterButtonWrapper/UserStatusWrapper/NameLabel";
	private string levelLabel = "Camera/Anchor/ButtonsPanel/TopCenterButtonWrapper/UserStatusWrapper/LevelLabel";
	/// <summary>
	/// Each path handed to getGO has to match the scene hierarchy exactly, so moving or renaming
	/// one of these objects in the scene means updating its string here.
	/// </summary>
	private string turboDollarLabel = "Camera/Anchor/ButtonsPanel/TopLeftButtonWrapper/CoinsWrapper/Label";
	private string creditsLabel = "Camera/Anchor/ButtonsPanel/TopLeftButtonWrapper/CreditsWrapper/Label";
	private string userRoot = "Camera/Anchor/ButtonsPanel/TopCenterButtonWrapper/UserStatusWrapper/";
	private string driverRoot = "Camera/Anchor/ButtonsPanel/TopRightButtonWrapper/_1DriverStatusWrapper/";
	private string carRoot = "Camera/Anchor/ButtonsPanel/TopRightButtonWrapper/_2CarStatusWrapper/";
	private string bottomButtonWrapper = "Camera/Anchor/ButtonsPanel/BottomButtonWrapper";
	private string bottomLeftButtonWrapper = "Camera/Anchor/ButtonsPanel/BottomLeftButtonWrapper";
	private string bottomRightButtonWrapper = "Camera/Anchor/ButtonsPanel/BottomRightButtonWrapper";
	private string topCenterButtonWrapper = "Camera/Anchor/ButtonsPanel/TopCenterButtonWrapper";
	private string topLeftButtonWrapper = "Camera/Anchor/ButtonsPanel/TopLeftButtonWrapper";
	private string topRightButtonWrapper = "Camera/Anchor/ButtonsPanel/TopRightButtonWrapper";
	private string tooltipDriver = "Camera/Anchor/NotificationsPanel/Tooltip Driver";
	private string tooltipGarage = "Camera/Anchor/NotificationsPanel/Tooltip Garage";
	private string tooltipGate = "Camera/Anchor/NotificationsPanel/Tooltip Gate";
	private string tooltipTalentScout = "Camera/Anchor/NotificationsPanel/Tooltip TalentScout";
	private string windowModal = "Camera/Anchor/ModalsPanel/ModalContentWrapper/DriverTrainingsDetailsModal";
	private string windowDriver = "Camera/Anchor/ModalsPanel/ModalContentWrapper/DriverTrainingsDetailsModal";
	private string upgradeButtonBuilding = "Camera/Anchor/ButtonsPanel/BottomButtonWrapper/2BuildingUpgradeButton";
	private string upgradeButtonDriver = "Camera/Anchor/ModalsPanel/ModalContentWrapper/DriverTrainingsDetailsModal/UpgradeContent/StartUpgradeButton";
	private string upgradeButtonScout = "Camera/Anchor/ModalsPanel/ModalContentWrapper/TalentScoutDetailsModal/UpgradeContent/StartUpgradeButton";
	private string upgradeTabDragon = "Camera/Anchor/ModalsPanel/ModalContentWrapper/TalentScoutDetailsModal/TabButtons/DragonButton";
	private string upgradeTabEagle = "Camera/Anchor/ModalsPanel/ModalContentWrapper/TalentScoutDetailsModal/TabButtons/EagleButton";
	private string upgradeTabJaguar = "Camera/Anchor/ModalsPanel/ModalContentWrapper/TalentScoutDetailsModal/TabButtons/JaguarButton";
	private string upgradeTabTiger = "Camera/Anchor/ModalsPanel/ModalContentWrapper/TalentScoutDetailsModal/TabButtons/TigerButton";
	
	/// <summary>
	/// Targets for buildingsVisibility and buildingsAttivation; all fans out to the four buildings.
	/// </summary>
	public enum Buildings
	{
		all,
		driver,
		garage,
		gate,
		scout
	}
	/// <summary>
	/// Targets for windowsVisibility and windowsAttivation; unlike Buildings it has no all value.
	/// </summary>
	public enum Windows
	{
		driver,
		garage,
		gate,
		scout
	}
	/// <summary>
	/// Publishes this object through the inherited static instance, which getInstance returns to
	/// the other tutorial classes.
	/// </summary>
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
	}
	/// <summary>
	/// Shows or hides the notification tooltips over the buildings. The gate case differs from the
	/// rest: it uses the gateTooltip and gate inspector fields and also switches the gate object
	/// itself, while all only toggles the four tooltip paths and leaves the gate object untouched.
	/// </summary>
	public void buildingsVisibility(Buildings id, bool status) 
	{
		switch (id)
		{
			case Buildings.all:
				getGO (tooltipDriver).SetActive (status);
				getGO (tooltipGarage).SetActive (status);
				getGO (tooltipGate).SetActive (status);
				getGO (tooltipTalentScout).SetActive (status);
			break;
			case Buildings.driver:
				getGO (tooltipDriver).SetActive (status);
			break;
			case Buildings.garage:
				getGO (tooltipGarage).SetActive (status);
			break;
			case Buildings.gate:
				gateTooltip.SetActive (status);
				gate.SetActive(status);
			break;
			case Buildings.scout:
				getGO (tooltipTalentScout).SetActive (status);
			break;
			default:
			break;
		}
	}
	/// <summary>
	/// Turns the building colliders on or off, which decides whether raycast-based input can hit
	/// them while their objects stay visible.
	/// </summary>
	public void buildingsAttivation(Buildings id, bool status)
	{
		switch (id)
		{
			case Buildings.all:
				driversTraining.collider.enabled = status;
				gate.collider.enabled = status;
				garage.collider.enabled = status;
				talentScount.collider.enabled = status;
			break;
			case Buildings.driver:
				driversTraining.collider.enabled = status;
			break;
			case Buildings.garage:
				garage.collider.enabled = status;
			break;
			case Buildings.gate:
				gate.collider.enabled = status;
			break;
			case Buildings.scout:
				talentScount.collider.enabled = status;
			break;
			default:
			break;
		}
	}
	/// <summary>
	/// The driver, garage and scout cases all toggle the collider of the same building upgrade
	/// button, so disabling it for one also locks it for the other two; only gate works on a
	/// tooltip instead.
	/// </summary>
	public void windowsVisibility(Windows id, bool status)
	{
		switch (id)
		{
			case Windows.driver:
				getGO (upgradeButtonBuilding).collider.enabled = status;
			break;
			case Windows.garage:
				getGO (upgradeButtonBuilding).collider.enabled = status;
			break;
			case Windows.gate:
				getGO (tooltipGate).SetActive (status);
			break;
			case Windows.scout:
				getGO (upgradeButtonBuilding).collider.enabled = status;
			break;
			default:
			break;
		}
	}
	/// <summary>
	/// Locks or unlocks controls inside the opened windows: driver reaches the upgrade button of
	/// the driver training modal, scout reaches the talent scout modal's upgrade button and its
	/// four tab buttons, while garage and gate toggle tooltips.
	/// </summary>
	public void windowsAttivation(Windows id, bool status)
	{
		switch (id)
		{
		case Windows.driver:
			getGO (upgradeButtonDriver).collider.enabled = status;
			break;
		case Windows.garage:
			getGO (tooltipGarage).SetActive (status);
			break;
		case Windows.gate:
			getGO (tooltipGate).SetActive (status);
			break;
		case Windows.scout:
			getGO (upgradeButtonScout).collider.enabled = status;
			getGO (upgradeTabDragon).collider.enabled = status;
			getGO (upgradeTabEagle).collider.enabled = status;
			getGO (upgradeTabJaguar).collider.enabled = status;
			getGO (upgradeTabTiger).collider.enabled = status;
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Neither overload touches the bottom button wrapper; showBottomButtonWrapper handles that one
	/// separately.
	/// </summary>
	public void setGuiVisibility(Gui id, bool status)
	{
		switch(id) 
		{
			case Gui.all: 
				getGO(bottomLeftButtonWrapper).SetActive(status);
				getGO(bottomRightButtonWrapper).SetActive(status);
				getGO(topCenterButtonWrapper).SetActive(status);
				getGO(topLeftButtonWrapper).SetActive(status);
				getGO(topRightButtonWrapper).SetActive(status);
					break;
			case Gui.bottomLeft: 
				getGO(bottomLeftButtonWrapper).SetActive(status);
					break;
			case Gui.bottomRight: 
				getGO(bottomRightButtonWrapper).SetActive(status);
					break;
			case Gui.topCenter: 
				getGO(topCenterButtonWrapper).SetActive(status);
					break;
			case Gui.topLeft: 
				getGO(topLeftButtonWrapper).SetActive(status);
					break;
			case Gui.topRight: 
				getGO(topRightButtonWrapper).SetActive(status);
					break;
			default: 
					break;
		}
	}
	/// <summary>
	/// Same effect as setGuiVisibility(Gui.all, status).
	/// </summary>
	public void setGuiVisibility(bool status)
	{
		getGO(bottomLeftButtonWrapper).SetActive(status);
		getGO(bottomRightButtonWrapper).SetActive(status);
		getGO(topCenterButtonWrapper).SetActive(status);
		getGO(topLeftButtonWrapper).SetActive(status);
		getGO(topRightButtonWrapper).SetActive(status);
	}
	/// <summary>
	/// Opening activates the backdrop, starts fading it to half alpha over 0.5 s and shows the
	/// ranking at once; closing deactivates both immediately without a fade.
	/// </summary>
	public void setRankingVisibility(bool status)
	{
		if (status) {
			spriteModalBack.SetActive(true);
			TweenAlpha.Begin(spriteModalBack, 0.5f, 0.5f);
				ranking.SetActive(true);
		}
		if (!status)
		{
			spriteModalBack.SetActive(false);
			ranking.SetActive(false);
		}
	}
	public void goToGate()
	{
		// Sends the camera from the start target to the gate target over 3 seconds, reading both
		// transforms from the MainMenuCameraManager on the same camera; the last two arguments are
		// passed as null and an empty string.
		mainCamera.GetComponent<MenuCameraManager>().moveCamera(mainCamera.GetComponent<MainMenuCameraManager>().StartTargetTransform, mainCamera.GetComponent<MainMenuCameraManager>().GateTargetTransform, 3f, null, string.Empty);
	}
	public void showBottomButtonWrapper(bool status)
	{
		getGO(bottomButtonWrapper).SetActive(status);
	}
	public void waitBeforeChangeScene(float wait)
	{
		StartCoroutine(loadQuickRace(wait));
	}
	/// <summary>
	/// Fades the hud to fully opaque over 1 s, then requests the quick-race tutorial scene once
	/// waitTime has passed; with a wait under 1 s the scene change is requested before the fade
	/// ends.
	/// </summary>
	private IEnumerator loadQuickRace(float waitTime)
	{
		hud.SetActive(true);
		TweenAlpha.Begin(hud, 1.0f, 1f);
		yield return new WaitForSeconds(waitTime);
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.tutorialQuickRace);
	}
	public void openSceneTutorial(float wait)
	{
		StartCoroutine(openScene(wait));
	}
	/// <summary>
	/// Fades the hud out over 1 s, deactivates it after waitTime, then brings in the tutorial and
	/// refreshes the label. A wait of at least 1 s lets the fade finish; openSceneTutorial(0.5f)
	/// switches the hud off before it has faded out fully.
	/// </summary>
	private IEnumerator openScene(float waitTime)
	{
		hud.SetActive(true);
		TweenAlpha.Begin(hud, 1.0f, 0f);
		yield return new WaitForSeconds(waitTime);
		hud.SetActive(false);
		showTutorial(true);
		updateTutorialLabel();
	}

}
