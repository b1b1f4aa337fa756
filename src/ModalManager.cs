/*
 * Keeps a stack of modal windows, with a dictionary from id to GameObject and a list of ids whose
 * last entry is the top modal. Opening a modal hides the current top. The first modal dims the
 * scene background. Opening also turns off the main camera's UICamera and raises a counter that
 * keeps the notifications panel hidden. unregisterModal pops an entry, then either reveals the new
 * top or undoes the fade and restores input, and finally lowers the counter. The static show
 * methods load each modal prefab once from Resources under the ModalContentWrapper child and cache
 * the instance in a field; Awake must run before any of them. A per-second clock listener turns
 * level, driver and rank-up flags into notification modals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using viewer.model;
using common.model;

/// <summary>
/// Singleton component: getInstance returns the instance set in Awake, and null once OnDestroy has
/// run.
/// </summary>
public class ModalManager : MonoBehaviour
{
	public GameObject NotificationsPanel;

	private static System.Action <string> ml;

	/// <summary>
	/// Raised last in unregisterModal with the removed id, after the stack and background have been
	/// updated. It starts with an empty handler, so it is non-null until every handler is removed.
	/// </summary>
	public event Action<string> OnUnregisterModal = (string obj) => {
	};

	public GameObject upgradeModal;
	public GameObject miniModalPrefab;
	public GameObject buyModalPrefab;
	public GameObject userModalPrefab;
	public GameObject settingsModalPrefab;
	public GameObject rankingsModalPrefab;
	public GameObject notificationModalPrefab;
	public GameObject challengeModal;
	public GameObject challengeHistoryModal;
	public GameObject inviteFriendsModal;

	/// <summary>
	/// Size hint that callers pass to openModal: the mini modal uses micro, the upgrade, repair and
	/// building modals use little, and the others use normal.
	/// </summary>
	public enum dialogDimensions
	{
		little,
		micro,
		normal}

	;

	public UISprite bgSprite;

	/// <summary>
	/// Keyed by modal id; each registered id also appears once in modalOrderId.
	/// </summary>
	public Dictionary<string, GameObject> modalWindows;
	/// <summary>
	/// Ids in opening order, stored untyped and cast back to string on read; the last element is
	/// the visible top modal.
	/// </summary>
	public ArrayList modalOrderId;
	private static ModalManager instance;

	/// <summary>
	/// If the id is already registered, returns the existing object and changes nothing else. So a
	/// repeated open neither reorders the stack nor raises the notification counter. baseZindex is
	/// computed before the add: an empty stack gives -1, and one open modal gives -2.
	/// </summary>
	public GameObject openModal (string id, string title, GameObject content, dialogDimensions dimension = dialogDimensions.normal, bool showCreditsLabel = true, bool showCloseButton = true)
	{
		if (modalWindows.ContainsKey (id)) {
			return modalWindows [id].gameObject;
		}

		// Each new registration raises the notification panel counter once; unregisterModal lowers
		// it once.
		this.disableNotificationPanel ();
		var go = content;
		
		ModalWindow window = go.GetComponent<ModalWindow> ();
		window.TitleText = title;
		window.baseZindex = -(modalWindows.Count + 1);
		window.id = id;
		window.showCreditsLabel = showCreditsLabel;
		// The previous top is both deactivated and told to hide, so only the newest modal is
		// visible.
		if (modalWindows.Count > 0) {
			string lastModal = (string)modalOrderId [modalOrderId.Count - 1];
			modalWindows [lastModal].gameObject.SetActive (false);
			if (modalWindows [lastModal].GetComponent<ModalWindow> () != null)
				modalWindows [lastModal].GetComponent<ModalWindow> ().hide ();
		} else if (!MenuScenesManager.getInstance ().isRaceScene () 
				&& MenuScenesManager.getInstance ().getCurrentScene () != MenuScenesManager.Scene.trainingTrack 
				&& MenuScenesManager.getInstance ().getCurrentScene () != MenuScenesManager.Scene.generic)
				MenuCameraManager.getInstance ().fadeBackground (0.5f, 0.3f);
		modalWindows.Add (id, go);
		modalOrderId.Add (id);
		// Turning off the main camera's UICamera stops scene input while a modal is up.
		// unregisterModal turns it back on only in menu scenes.
		if (Camera.main != null && Camera.main.gameObject.GetComponent<UICamera> () != null) {
			Camera.main.gameObject.GetComponent<UICamera> ().enabled = false;
		}
		go.SetActive (true);
		return go;
	}

	/// <summary>
	/// Returns null when the stack is empty, or when the top object has no ModalWindow component.
	/// </summary>
	public ModalWindow getLast ()
	{
		if (modalOrderId.Count > 0) {
			string lastmodal = (string)modalOrderId [modalOrderId.Count - 1];
			return modalWindows [lastmodal].GetComponent<ModalWindow> ();
		}
		
		return null;
	}

	/// <summary>
	/// Only asks the top window to close and does nothing on an empty stack. The collections change
	/// only when unregisterModal runs.
	/// </summary>
	public void closeLast ()
	{
		if (modalOrderId.Count > 0) {
			string lastmodal = (string)modalOrderId [modalOrderId.Count - 1];
			if (modalWindows.ContainsKey (lastmodal)) {
				modalWindows [lastmodal].GetComponent<ModalWindow> ().close ();
			}
		}
	}

	/// <summary>
	/// Registers a modal that sets itself up: nothing is configured on a ModalWindow, and the
	/// caller activates the object afterwards. Unlike openModal, it has no early return, and the
	/// ContainsKey and Contains guards keep a repeated id to one entry in each collection. In race
	/// scenes the fade goes through RaceCameraManager.
	/// </summary>
	public void openNullModal (string id, GameObject m)
	{
		this.disableNotificationPanel ();
		if (modalWindows.Count > 0) {
			string lastModal = (string)modalOrderId [modalOrderId.Count - 1];
			modalWindows [lastModal].gameObject.SetActive (false);
			if (modalWindows [lastModal].GetComponent<ModalWindow> () != null)
				modalWindows [lastModal].GetComponent<ModalWindow> ().hide ();
		} else if (MenuScenesManager.getInstance ().isRaceScene ()) {
			RaceCameraManager.getInstance ().fadeBackground (0.5f, 0.3f);
		} else if (MenuCameraManager.getInstance () != null) {
			MenuCameraManager.getInstance ().fadeBackground (0.5f, 0.3f);
		}
		if (!modalWindows.ContainsKey (id))
			modalWindows.Add (id, m);
		if (!modalOrderId.Contains (id))
			modalOrderId.Add (id);

		//We don't want UICamera on garage menu scene.
		if (!MenuScenesManager.getInstance ().isRaceScene () 
			&& MenuScenesManager.getInstance ().getCurrentScene () != MenuScenesManager.Scene.trainingTrack
			&& Camera.main != null && Camera.main.gameObject != null && Camera.main.gameObject.GetComponent<UICamera> () != null) {
			Camera.main.gameObject.GetComponent<UICamera> ().enabled = false;
		}
	}

	/// <summary>
	/// Returns null for an unknown id; showNotificationModal uses this to tell whether a
	/// notification is already on screen.
	/// </summary>
	public GameObject getModal (string id)
	{
		if (modalWindows.ContainsKey (id)) {
			return modalWindows [id];
		}
		return null;
	}

	/// <summary>
	/// Remove is a no-op for an id that is not registered, but the panel counter is still lowered;
	/// enableNotificationPanel clamps it at zero.
	/// </summary>
	public void unregisterModal (string id)
	{
		modalWindows.Remove (id);
		modalOrderId.Remove (id);
		// The top left is revealed; if the stack is empty, the background fade is undone and scene
		// input restored.
		if (modalOrderId.Count > 0) {
			string lastModal = (string)modalOrderId [modalOrderId.Count - 1];
			if (modalWindows.ContainsKey (lastModal)) {
				modalWindows [lastModal].GetComponent<ModalWindow> ().reveal ();
			}
		} else {
			// Race scenes clear the race camera fade. Menu and 2D scenes clear the menu fade, and
			// only menu scenes get their UICamera back; other scenes keep their state.
			if (MenuScenesManager.getInstance ().isRaceScene () && RaceCameraManager.getInstance () != null) {
				RaceCameraManager.getInstance ().fadeBackground (0.0f, 0.3f);
			} else if (MenuScenesManager.getInstance ().isMenuScene ()
				|| MenuScenesManager.getInstance ().is2DScene ()) {
				if (MenuScenesManager.getInstance ().isMenuScene ()
					&& Camera.main != null && Camera.main.gameObject.GetComponent<UICamera> () != null) {
					Camera.main.gameObject.GetComponent<UICamera> ().enabled = true;
				}
				MenuCameraManager.getInstance ().fadeBackground (0.0f, 0.3f);
			}
		}
		if (this.OnUnregisterModal != null)
			this.OnUnregisterModal (id);
		enableNotificationPanel ();
	}

	public static ModalManager getInstance ()
	{
		return instance;
	}

	// Use this for initialization
	void Awake ()
	{
		instance = this;
		modalWindows = new Dictionary<string, GameObject> ();
		modalOrderId = new ArrayList ();
	}

	/// <summary>
	/// First call loads the prefab, instantiates it under ModalContentWrapper at local z -20 and
	/// caches it; later calls reuse that object. The credits label is off and the title comes from
	/// a translation key.
	/// </summary>
	public static ModalWindow showFBInviteModal ()
	{
		if (getInstance ().inviteFriendsModal == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/InviteFriendsModal");
			getInstance ().inviteFriendsModal = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().inviteFriendsModal.transform.localPosition = new Vector3 (0, 0, -20);
		}
		ModalWindow w = getInstance ().openModal (InviteFriendsModal.MODAL_ID, Translate.l ("modal.invitefriends.title"), getInstance ().inviteFriendsModal, dialogDimensions.normal, false, true).GetComponent<ModalWindow> ();
		return w;
	}


	/// <summary>
	/// Same lazy load and cache as the invite modal, opened under its class's MODAL_ID.
	/// </summary>
	public static ModalWindow showChallengeHistoryModal ()
	{
		if (getInstance ().challengeHistoryModal == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/ChallengeHistoryModal");
			getInstance ().challengeHistoryModal = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().challengeHistoryModal.transform.localPosition = new Vector3 (0, 0, -20);
		}
		ModalWindow w = getInstance ().openModal (ChallengeHistoryModal.MODAL_ID, Translate.l ("modal.challengehistory.title"), getInstance ().challengeHistoryModal, dialogDimensions.normal, false, true).GetComponent<ModalWindow> ();
		return w;
	}

	/// <summary>
	/// The UserModal singleton is given the window returned by openModal and then refreshed, so its
	/// content is built against the registered window.
	/// </summary>
	public static ModalWindow showUserModal ()
	{
		if (getInstance ().userModalPrefab == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/UserModal");
			getInstance ().userModalPrefab = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().userModalPrefab.transform.localPosition = new Vector3 (0, 0, -20);
		}

		ModalWindow w = getInstance ().openModal ("userModal", Translate.l ("userProfile.title"), getInstance ().userModalPrefab, dialogDimensions.normal, false, true).GetComponent<ModalWindow> ();

		UserModal.getInstance ().Container = w;
		UserModal.getInstance ().refreshContent ();
		return w;
	}

	/// <summary>
	/// Lazily instantiated like the others, but without the z offset; opened under the id
	/// "Settings".
	/// </summary>
	public static ModalWindow showSettingsModal ()
	{
		if (getInstance ().settingsModalPrefab == null) {
			GameObject modal = Resources.Load<GameObject> ("Modals/SettingsModal");
			getInstance ().settingsModalPrefab = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
		}
		
		getInstance ().openModal ("Settings", Translate.l ("options.title"), getInstance ().settingsModalPrefab, dialogDimensions.normal, false, true);	
		
		return null;	
	}

	/// <summary>
	/// A null title falls back to the translated market title. openNullModal runs before SetActive,
	/// so the previous top is already hidden when the buy modal appears, and initModal then gets
	/// the credits flag and title.
	/// </summary>
	public static BuyModalMain showBuyModal (bool credits, string title = null)
	{
		if (getInstance ().buyModalPrefab == null) {
			GameObject modal = Resources.Load<GameObject> ("Modals/BuyModal");
			getInstance ().buyModalPrefab = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().buyModalPrefab.transform.localPosition = new Vector3 (0, 0, -20);
		}
		
		if (title == null) {
			title = Translate.l ("market.title");
		}
		
		BuyModalMain customModal = getInstance ().buyModalPrefab.GetComponent<BuyModalMain> ();	
		getInstance ().openNullModal ("buyModal", customModal.gameObject);
		getInstance ().buyModalPrefab.SetActive (true);
		customModal.initModal (credits, title);
		
		
		return customModal;
	}

	/// <summary>
	/// Returns the ChallengeModal component at once. Registration, activation and init happen in a
	/// coroutine after the current frame ends, so the caller holds the component before init has
	/// run.
	/// </summary>
	public static ChallengeModal showChallengeModal (MRace race, MRaceUser p1, MRaceUser p2, Callback closeCallback = null, Callback goCallback = null)
	{
		if (getInstance ().challengeModal == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/ChallengeModal");
			getInstance ().challengeModal = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().challengeModal.transform.localPosition = new Vector3 (0, 0, -20);
		}
		getInstance ().StartCoroutine (getInstance ().delayedViewChallengeModal (race, p1, p2, closeCallback, goCallback));
		return getInstance ().challengeModal.GetComponent<ChallengeModal> ();
	}

	/// <summary>
	/// Waits for end of frame, then registers, activates and initializes the modal, passing both
	/// callbacks through.
	/// </summary>
	private IEnumerator delayedViewChallengeModal (MRace race, MRaceUser p1, MRaceUser p2, Callback closeCallback = null, Callback goCallback = null)
	{
		yield return new WaitForEndOfFrame ();
		ChallengeModal customModal = getInstance ().challengeModal.GetComponent<ChallengeModal> ();	
		getInstance ().openNullModal (ChallengeModal.modalid, customModal.gameObject);
		getInstance ().challengeModal.SetActive (true);
		customModal.init (race, p1, p2, closeCallback, goCallback);
	}

	/// <summary>
	/// All MiniModal fields are set and init is called before openModal shows the object. The title
	/// argument is a translation key, and the manager is returned.
	/// </summary>
	public static ModalManager showMiniModal (string title, string content, string buttonText, MiniModal.MiniModalButtonType buttonType, Callback click, bool showCloseButton = true, int price = 0)
	{
		if (getInstance ().miniModalPrefab == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/MiniModal");
			getInstance ().miniModalPrefab = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
		}
		MiniModal mo = getInstance ().miniModalPrefab.GetComponent<MiniModal> ();
	
		mo.buttonType = buttonType;
		mo.text = content;
		mo.buttonLabel = buttonText;
		mo.click = click;
		mo.price = price;
		mo.closeButton = showCloseButton;
		mo.init ();

		getInstance ().openModal ("miniModal", Translate.l (title), getInstance ().miniModalPrefab, dialogDimensions.micro, false, showCloseButton);
		
		return getInstance ();	
	}


	/// <summary>
	/// A single upgrade modal object is shared by the component upgrade, car repair and building
	/// upgrade modals. Each call reconfigures its type, values and start button before opening it.
	/// </summary>
	public static GameObject checkUpgradeModal ()
	{
		if (getInstance ().upgradeModal == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/UpgradeModal");
			getInstance ().upgradeModal = NGUITools.AddChild (getInstance ().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance ().upgradeModal.transform.localPosition = new Vector3 (0, 0, -20);
		}
		return getInstance ().upgradeModal;
	}

	/// <summary>
	/// Cost and time come from the candidate component measured against the selected one. The start
	/// button is given the opened window after openModal returns, and ComponentModalMain only when
	/// inModal is true.
	/// </summary>
	public static ModalManager showComponentUpgradeModal (MQRComponent selectedComponent, MQRComponent selectedPossibleComponent, bool inModal = true)
	{
		checkUpgradeModal ();
		UpgradeModalMain mo = getInstance ().upgradeModal.GetComponent<UpgradeModalMain> ();

		mo.type = UpgradeModalMain.UpgradeType.UpgradeComponent;
		mo.compType = selectedComponent.getType ();

		mo.TurboDollar = selectedPossibleComponent.getUpgradeCost (selectedComponent);
		mo.time = selectedPossibleComponent.getUpgradeTime (selectedComponent);
		mo.setComponents (selectedComponent, selectedPossibleComponent);
		
		StartUpgradeModalButton startButton = mo.setUpgradeButtonComponent<StartUpgradeModalButton> ();

		mo.initContent ();
	
		// Built as the translated upgrade word, a space, and the lowercased translation of
		// "component." plus the lowercased type name; a type named Brakes would use key
		// "component.brakes".
		string title = Translate.l ("component.upgrade") + " " + Translate.l ("component." + selectedComponent.getType ().ToString ().ToLower ()).ToLower ();
		ModalWindow newModal = getInstance ().openModal ("confirmUpgrade", title, getInstance ().upgradeModal, dialogDimensions.little, true, true).GetComponent<ModalWindow> ();
		
		startButton.type = selectedComponent.getType ();
		startButton.modal = newModal;
		if (inModal) {
			startButton.main = (ComponentModalMain.getInstance ());
		}
		
		return getInstance ();
	}

	public static ModalManager showCarRepairModal (bool inModal = true)
	{
		checkUpgradeModal ();
		MQRCar currentCar = ChiefMechanic.getInstance ().getCurrentCar ();
		UpgradeModalMain mo = getInstance ().upgradeModal.GetComponent<UpgradeModalMain> ();
		
		mo.type = UpgradeModalMain.UpgradeType.RepairComponent;
		mo.TurboDollar = currentCar.getRepairCost ();
		mo.time = currentCar.getRepairTime ();
		// A clone set to maximum condition is the target state the modal compares with the current
		// car.
		MQRCar maxCondCar = (MQRCar)currentCar.Clone ().setMaxCondition ();
		mo.setCars (currentCar, maxCondCar);
		
		StartRepairModalButton startButton = mo.setUpgradeButtonComponent<StartRepairModalButton> ();

		mo.initContent ();

		string title = Translate.l ("component.repair") + " " + Translate.l ("car").ToLower ();
		ModalWindow newModal = getInstance ().openModal ("confirmRepair", title, getInstance ().upgradeModal, dialogDimensions.little, true, true).GetComponent<ModalWindow> ();
		
		startButton.modal = newModal;
		if (inModal) {
			startButton.main = (ComponentModalMain.getInstance ());
		}
		return getInstance ();
	}

	public static ModalManager showUpgradeBuildingModal (MBuilding building)
	{
		checkUpgradeModal ();
		UpgradeModalMain mo = getInstance ().upgradeModal.GetComponent<UpgradeModalMain> ();
		mo.type = UpgradeModalMain.UpgradeType.Building;
		mo.TurboDollar = building.getUpgradeCost ();
		mo.time = building.getUpgradeTime ();
		// we have to pass a clone, so we clone and increase level
		MBuilding maxLevelBuilding = (MBuilding)building.Clone ();
		// The clone is one level up, so a building at level 3 is shown against level 4 while the
		// original is left unchanged.
		maxLevelBuilding.Level++;
		
		mo.setBuilding (building, maxLevelBuilding);
		StartUpgradeBuildingButton startButton = mo.setUpgradeButtonComponent<StartUpgradeBuildingButton> ();
		mo.initContent ();
		
		string title = Translate.l ("building.button.upgrade") + " " + Translate.l (building.getTranslationKey ()).ToLower ();
		ModalWindow newModal = getInstance ().openModal ("upgradeBuilding", title, getInstance ().upgradeModal, dialogDimensions.little, true, true).GetComponent<ModalWindow> ();
		
		startButton.modal = newModal;
		startButton.building = building;
		return getInstance ();
	}

	/// <summary>
	/// The GOState counter tracks how many modals are keeping the panel hidden. It is shown again
	/// only when the count gets back to zero, and clamping stops extra unregisters from driving it
	/// negative. Two opens give 2; one unregister leaves 1 and the panel stays hidden.
	/// </summary>
	private ModalManager enableNotificationPanel ()
	{
		if (NotificationsPanel != null) {
			GOState state = NotificationsPanel.GetComponent<GOState> ();
			if (state != null) {
				state.counter--;
				if (state.counter <= 0) {
					state.counter = 0;
					NotificationsPanel.SetActive (true);
				}
			}
		}
		return this;
	}

	/// <summary>
	/// Each call adds one to the counter and hides the panel; nothing happens if the panel or its
	/// GOState is missing.
	/// </summary>
	private ModalManager disableNotificationPanel ()
	{
		if (NotificationsPanel != null) {
			GOState state = NotificationsPanel.GetComponent<GOState> ();
			if (state != null) {
				state.counter++;
				if (state.counter > 0) {
					NotificationsPanel.SetActive (false);
				}
			}
		}
		return this;
	}

	/// <summary>
	/// Same flow as showBuyModal: lazy load, register with openNullModal, activate, then initModal.
	/// </summary>
	public RankingsModal showRankingsModal (GameObject go)
	{
		if (getInstance().rankingsModalPrefab == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/RankingsModal");
			getInstance().rankingsModalPrefab = NGUITools.AddChild (getInstance().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance().rankingsModalPrefab.transform.localPosition = new Vector3 (0, 0, -20);
		}
			
		RankingsModal mo = getInstance().rankingsModalPrefab.GetComponent<RankingsModal> ();
		getInstance().openNullModal ("rankingsModal", mo.gameObject);
		getInstance().rankingsModalPrefab.SetActive (true);
		mo.initModal ();
			
		return mo;
	}

	/// <summary>
	/// If a notification modal is already registered, the new one is queued through the static
	/// enqueueModal and the displayed component is returned; otherwise the shared instance is
	/// opened and initialized.
	/// </summary>
	public static NotificationModal showNotificationModal (NotificationModal.notificationType type, Dictionary<string, object> d)
	{
		string modalId = "notificationModal";
		NotificationModal notifModal;
		if (getInstance().notificationModalPrefab == null) {
			GameObject modal = (GameObject)Resources.Load ("Modals/NotificationModal");
			getInstance().notificationModalPrefab = NGUITools.AddChild (getInstance().transform.FindChild ("ModalContentWrapper").gameObject, modal);
			getInstance().notificationModalPrefab.transform.localPosition = new Vector3 (0, 0, -20);
		}

		if (getInstance().getModal (modalId) != null) {	//If notification modal is already on display, push current notification to its queue.
			notifModal = getInstance().getModal (modalId).GetComponent<NotificationModal> ();
			NotificationModal.enqueueModal (type, d);
		} else {
			notifModal = getInstance().notificationModalPrefab.GetComponent<NotificationModal> ();
			getInstance().openNullModal (modalId, notifModal.gameObject);
			getInstance().notificationModalPrefab.SetActive (true);
			notifModal.initModal (type, d);
		}
		return notifModal;
	}

	/// <summary>
	/// Runs once per second through SecondListener. Each flag is cleared before its modal is shown,
	/// so an event produces one notification; several in the same tick are queued by
	/// showNotificationModal.
	/// </summary>
	void working (object clockManager, ClockCallbackArgs args)
	{	
		if (MUser.getInstance ().AnimateLevelUp) {
			MUser.getInstance ().AnimateLevelUp = false;
			ModalManager.showNotificationModal (NotificationModal.notificationType.levelUp, new Dictionary<string, object> ());
		}
		if (MTalentScout.getInstance ().getDriver ().AnimateDriverUp) {
			MTalentScout.getInstance ().getDriver ().AnimateDriverUp = false;
			ModalManager.showNotificationModal (NotificationModal.notificationType.driverUp, new Dictionary<string, object> ());
		}
		
		// Rank-up is only shown in these four scenes; elsewhere the flag stays set until one of
		// them is current.
		if (MenuScenesManager.getInstance ().getCurrentScene () == MenuScenesManager.Scene.mainmenu
			|| MenuScenesManager.getInstance ().getCurrentScene () == MenuScenesManager.Scene.garage
			|| MenuScenesManager.getInstance ().getCurrentScene () == MenuScenesManager.Scene.trainingRoom
			|| MenuScenesManager.getInstance ().getCurrentScene () == MenuScenesManager.Scene.talentScoutRoom) {
			if (MUser.getInstance ().AnimateRankUp) {
				MUser.getInstance ().AnimateRankUp = false;
				ModalManager.showNotificationModal (NotificationModal.notificationType.rankingUp, new Dictionary<string, object> ());
			}
		}
	}

	/// <summary>
	/// Subscribes only if a ClockManager already exists. OnDisable and OnDestroy remove a newly
	/// built delegate, which works because delegates on the same target and method compare equal.
	/// </summary>
	void OnEnable ()
	{
		if (ClockManager.getInstance () != null) {
			
			ClockManager.getInstance ().SecondListener += new EventHandler<ClockCallbackArgs> (working);
		}
	}

	void OnDestroy ()
	{
		if (ClockManager.getInstance () != null) {
			ClockManager.getInstance ().SecondListener -= new EventHandler<ClockCallbackArgs> (working);
		}
		// Clears the singleton, so getInstance returns null after destruction.
		instance = null;
	}

	void OnDisable ()
	{
		if (ClockManager.getInstance () != null) {
			ClockManager.getInstance ().SecondListener -= new EventHandler<ClockCallbackArgs> (working);
		}
	}
	
}
