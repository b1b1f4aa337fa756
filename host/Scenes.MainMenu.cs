// The main menu (HQ): the camera that flies in, the four buildings (garage, training room, talent
// scout office, race gate) with their level models, the HUD, the bottom buttons of the selected
// building, the work badges and the modal stack; and the prefabs its modals and buildings load.
using common.model;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterMainMenu()
	{
		EngineLoop.RegisterScene("mainmenu", MainMenuParts.BuildMainMenu);
		EngineLoop.RegisterPrefab("Modals/GameModeModal", MainMenuParts.BuildGameModeModal);
		EngineLoop.RegisterPrefab("Modals/BuyModal", MainMenuParts.BuildBuyModal);
		EngineLoop.RegisterPrefab("Modals/UserModal", MainMenuParts.BuildUserModal);
		foreach (string model in MainMenuParts.ModelBases) {
			for (int level = 1; level <= MBuilding.MAX_STRUCTURE_LEVEL; level++) {
				string path = model + level;
				EngineLoop.RegisterPrefab(path, () => MainMenuParts.BuildBuildingModel(path));
			}
		}
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class MainMenuParts
	{
		/// <summary>BuildingsUpgrade's modelBaseString of each building (the level is appended).</summary>
		public static readonly string[] ModelBases = { "HQ/Garage/garage_lv", "HQ/Training/training_lv", "HQ/TalentScout/talentscout_lv" };

		/// <summary>An empty object placed at position, looking at the HQ's centre.</summary>
		static Transform Point(GameObject parent, string name, Vector3 position)
		{
			Transform t = (parent == null ? new GameObject(name) : Child(parent, name)).transform;
			t.position = position;
			t.LookAt(Vector3.zero);
			return t;
		}

		/// <summary>
		/// HQ: the main camera (MainMenuCameraManager with the start view and each room's view), the
		/// UI root (backdrop, HUD, bottom buttons, notifications with the buildings' tooltips, HUD
		/// texts, modal stack), the push plug-in, and the buildings.
		/// </summary>
		public static void BuildMainMenu()
		{
			if (ClockManager.getInstance() == null) BuildPersistent();

			MainMenuCameraManager cm = BuildMainCamera<MainMenuCameraManager>();
			GameObject views = new GameObject("CameraViews");
			cm.StartTransform = Point(views, "Start", new Vector3(0f, 40f, -90f));
			cm.StartTargetTransform = Point(views, "HQ", new Vector3(0f, 18f, -45f));
			cm.GarageTargetTransform = Point(views, "GarageView", new Vector3(-20f, 4f, -8f));
			cm.TrainingTargetTransform = Point(views, "TrainingView", new Vector3(20f, 4f, -8f));
			cm.TalentTargetTransform = Point(views, "TalentScoutView", new Vector3(0f, 4f, 12f));
			cm.GateTargetTransform = Point(views, "GateView", new Vector3(0f, 3f, -20f));

			GameObject uiCamGo = BuildUiRoot();
			uiCamGo.transform.parent.localScale = Vector3.one / 360f;
			GameObject anchor = Child(uiCamGo, "Anchor");

			GameObject backdrop = Child(anchor, "BackgroundPanel");
			backdrop.AddComponent<UIPanel>();
			cm.bgSprite = backdrop.AddComponent<UISprite>();

			GameObject buttons = Child(anchor, "ButtonsPanel");
			buttons.AddComponent<UIPanel>();
			BuildStatusHud(buttons);
			GameObject money = Child(buttons, "TopLeftButtonWrapper");
			money.AddComponent<TDCWrapper>();
			HudButton(money, "CoinsWrapper", GUIButton.Type.money, false);
			Add<UILabel>(money, "CoinsWrapper/Label");
			HudButton(money, "CreditsWrapper", GUIButton.Type.credits, false);
			Add<UILabel>(money, "CreditsWrapper/Label");
			GameObject bottom = BuildBottomButtons(buttons);

			GameObject notifications = Child(anchor, "NotificationsPanel");
			notifications.AddComponent<UIPanel>();
			notifications.AddComponent<GOState>();
			BuildNotifications(notifications, anchor, cm.GetComponent<Camera>(), uiCamGo.GetComponent<Camera>());
			Child(anchor, "HUDTextRoot").AddComponent<MyGPTHUDRoot>();

			GameObject modals = Child(anchor, "ModalsPanel");
			ModalManager mm = modals.AddComponent<ModalManager>();
			mm.NotificationsPanel = notifications;
			Child(modals, "ModalContentWrapper");
			ModalsParts.BuildMenuButtons(buttons, modals);

			NotificationPlugin push = new GameObject("NotificationPlugin").AddComponent<NotificationPlugin>();
			push.not = buttons.transform.FindChild("ChallengeHistoryButton/notification").gameObject;

			GameObject hq = new GameObject("Buildings");
			GarageBuilding garage = Add<GarageBuilding>(hq, "Garage");
			garage.cameraGarageTarget = cm.GarageTargetTransform;
			SetUpBuilding(garage, "garage", "Tooltip Garage", new Vector3(-20f, 0f, 0f), notifications, bottom);
			AddLevels(garage.gameObject, MBuilding.BuildingType.QRGarage, 0, 0, 1);

			DriverTrainingsBuilding training = Add<DriverTrainingsBuilding>(hq, "DriverTrainings");
			training.cameraTrainingTarget = cm.TrainingTargetTransform;
			SetUpBuilding(training, "training", "Tooltip Driver", new Vector3(20f, 0f, 0f), notifications, bottom);
			AddLevels(training.gameObject, MBuilding.BuildingType.QRGymDrivers, 1, 2, 3);

			TalentScoutBuilding scout = Add<TalentScoutBuilding>(hq, "TalentScout");
			scout.cameraTarget = cm.TalentTargetTransform;
			SetUpBuilding(scout, "talentScout", "Tooltip TalentScout", new Vector3(0f, 0f, 20f), notifications, bottom);
			AddLevels(scout.gameObject, MBuilding.BuildingType.QRScoutOffice, 2, 4, 5);

			// The gate wakes last: GoToQuickRaceButton takes Building.getInstance() as the gate.
			GateBuilding gate = Add<GateBuilding>(hq, "Gate");
			gate.cameraTarget = cm.GateTargetTransform;
			SetUpBuilding(gate, "gate", "Tooltip Gate", new Vector3(0f, 0f, -10f), notifications, bottom);
		}

		/// <summary>
		/// A building's collider (taps reach OnClick), its place, tooltip (hidden while a badge
		/// shows), status light, badge anchors, and the bottom bar it fills when selected.
		/// </summary>
		static void SetUpBuilding(Building b, string id, string tooltip, Vector3 position, GameObject notifications, GameObject bottom)
		{
			GameObject go = b.gameObject;
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = new Vector3(10f, 8f, 10f);
			b.id = id;
			b.toolTip = Child(notifications, tooltip);
			b.toolTip.AddComponent<GOState>();
			Add<UILabel>(b.toolTip, "Label");
			b.notificationPosition = Child(go, "NotificationPosition");
			b.notificationPosition.transform.localPosition = new Vector3(0f, 10f, 0f);
			b.progressPosition = Child(go, "ProgressPosition");
			b.progressPosition.transform.localPosition = new Vector3(0f, 8f, 0f);
			b.statusLight = Child(go, "StatusLight");
			b.statusLight.SetActive(false);
			b.bottomButtonWrapper = bottom;
			b.llWrapper = bottom.GetComponent<UILinearLayout>();
		}

		/// <summary>
		/// The level model of an upgradable building (BuildingsUpgrade): the model is loaded under
		/// "Structure" by level, on the base plane; the garage also has a part shown from level 2
		/// and one shown up to level 1. Returns the structure.
		/// </summary>
		static GameObject AddLevels(GameObject building, MBuilding.BuildingType type, int modelIndex, int buildingLightmap, int planeLightmap)
		{
			GameObject structure = Child(building, "Structure");
			BuildingsUpgrade up = structure.AddComponent<BuildingsUpgrade>();
			up.buildingType = type;
			up.modelBaseString = ModelBases[modelIndex];
			up.lightMapBuildingBaseString = ModelBases[modelIndex].Replace("_lv", "_lightmap_lv");
			up.lightMapPlaneBaseString = ModelBases[modelIndex].Replace("_lv", "_plane_lightmap_lv");
			up.lightMapBuildingIndex = buildingLightmap;
			up.lightMapPlaneIndex = planeLightmap;
			up.buildingTransform = structure.transform;
			up.basePlane = Child(structure, "BasePlane");
			up.basePlane.AddComponent<Renderer>();
			if (type == MBuilding.BuildingType.QRGarage) {
				Child(structure, "minlv2");
				Child(structure, "maxlv1");
			}
			return structure;
		}

		/// <summary>A building's model at one level (a renderer that takes the level's lightmap).</summary>
		public static GameObject BuildBuildingModel(string path)
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.AddComponent<Renderer>();
			return go;
		}

		/// <summary>
		/// The gate's race mode window: quick race and duel, each flying the camera to the gate and
		/// then sending its scene change to the gate.
		/// </summary>
		public static GameObject BuildGameModeModal()
		{
			GameObject go = new GameObject("GameModeModal");
			Window(go);
			GameModeButton(go, "QuickRaceButton", "OnGoToRaceClick");
			GameModeButton(go, "DuelButton", "OnGoToDuelClick");
			return go;
		}

		static void GameModeButton(GameObject modal, string name, string callback)
		{
			GameObject go = Child(modal, name);
			go.AddComponent<BoxCollider>();
			Add<UILabel>(go, "Label");
			GoToQuickRaceButton b = go.AddComponent<GoToQuickRaceButton>();
			b.bgSprite = Add<UISprite>(go, "Background");
			b.OnCompleteCallBack = callback;
		}

		/// <summary>
		/// The store: its window, a tab per currency, the pack list (a row per pack: amount, price,
		/// currency, buy button), the empty label and the loading cover.
		/// </summary>
		public static GameObject BuildBuyModal()
		{
			GameObject go = new GameObject("BuyModal");
			Window(go);
			go.AddComponent<FinderBaseClass>();
			BuyModalMain store = go.AddComponent<BuyModalMain>();
			StoreTab(go, "TabButtons/CreditsButton", true);
			StoreTab(go, "TabButtons/MoneyButton", false);
			store.panel = Add<UIScrollView>(go, "Scroll View");
			store.itemsList = Add<UIGrid>(go, "Scroll View/Grid");
			GameObject row = Child(go, "RowTemplate");
			row.SetActive(false);
			store.itemPrefab = Child(row, "Row");
			store.itemPrefab.AddComponent<FinderBaseClass>();
			Add<UILabel>(store.itemPrefab, "amountLabel");
			Add<UILabel>(store.itemPrefab, "priceLabel");
			Add<UISprite>(store.itemPrefab, "currencySprite");
			Child(store.itemPrefab, "BuyButton").AddComponent<BoxCollider>();
			Add<UILabel>(go, "emptyLabel");
			Child(go, "LoadingCont");
			return go;
		}

		static void StoreTab(GameObject store, string path, bool credits)
		{
			GameObject go = Child(store, path);
			go.AddComponent<BoxCollider>();
			BuyModalTabButton tab = go.AddComponent<BuyModalTabButton>();
			tab.tabGroup = "store";
			tab.credits = credits;
			tab.label = Add<UILabel>(go, "Label");
			tab.bgSprite = Child(go, "Background");
			tab.bottomSprite = Child(go, "BottomSprite");
		}

		/// <summary>
		/// The profile: its window, the Facebook button, the pictures, nick (label, editor and edit
		/// button), real name, level with its progress, and the loading cover.
		/// </summary>
		public static GameObject BuildUserModal()
		{
			GameObject go = new GameObject("UserModal");
			Window(go);
			go.AddComponent<UserModal>();
			Add<UILabel>(go, "FBButtonLogin/Label");
			Add<FacebookLoginButton>(go, "FBButtonLogin").gameObject.AddComponent<BoxCollider>();
			Add<UITexture>(go, "UserImage");
			Add<UITexture>(go, "DefaultImage");
			Add<UILabel>(go, "usernameLabel");
			Add<UIInput>(go, "usernameTextEdit");
			Add<UISprite>(go, "EditButton/editSprite");
			UIButtonMessage edit = Add<UIButtonMessage>(go, "EditButton");
			edit.gameObject.AddComponent<BoxCollider>();
			edit.target = go;
			edit.functionName = "OnEditUsernameButtonClick";
			Add<UILabel>(go, "realnameLabel");
			Add<UILabel>(go, "LevelCont/levelLabel");
			Add<UISlider>(go, "LevelCont/levelProgBar");
			Add<UILabel>(go, "LevelCont/expLabel");
			Child(go, "LoadingCont");
			return go;
		}
	}
}
