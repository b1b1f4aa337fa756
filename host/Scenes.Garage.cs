// The garage scene (camera, car and livery shop, component slots, HUD) and the prefabs its modals
// load: the components modal, the upgrade modal and the tutorial presenter.
using UnityEngine;
using common.model;

public static partial class Scenes
{
	static void RegisterGarage()
	{
		EngineLoop.RegisterScene("garage", GarageParts.BuildGarage);
		EngineLoop.RegisterPrefab("Modals/ComponentsModal", GarageParts.BuildComponentsModal);
		EngineLoop.RegisterPrefab("Modals/UpgradeModal", GarageParts.BuildUpgradeModal);
		EngineLoop.RegisterPrefab("Tutorial/AngieTutorial", GarageParts.BuildAngieTutorial);
	}

	/// <summary>The builders of this file (kept apart so their helpers' names stay their own).</summary>
	public static class GarageParts
	{
		/// <summary>
		/// Garage: the camera that flies in from HQ, the UI root (HUD, back button, bottom buttons,
		/// notifications, livery shop), the car with its building, and one slot per component.
		/// </summary>
		public static void BuildGarage()
		{
			if (ClockManager.getInstance() == null) BuildPersistent();
			BuildModalManager();

			GameObject hq = new GameObject("StartTransform");
			hq.transform.position = new Vector3(0f, 6f, -25f);
			GameObject view = new GameObject("StartTargetTransform");
			view.transform.position = new Vector3(0f, 1f, -3f);
			view.transform.LookAt(Vector3.zero);
			hq.transform.LookAt(Vector3.zero);

			GarageCameraManager camMan = BuildMainCamera<GarageCameraManager>();
			camMan.StartTransform = hq.transform;
			camMan.StartTargetTransform = view.transform;

			GameObject uiCamGo = BuildUiRoot();
			GameObject ui = uiCamGo.transform.parent.gameObject;
			Child(ui, "HUDRoot").AddComponent<MyGPTHUDRoot>();
			camMan.bgSprite = Add<UISprite>(ui, "Background");
			// The back button stays shown in the full car view (only the buttons panel fades out).
			Add<GarageGoBackButton>(ui, "TopLeftButtonWrapper/GoBackButton");
			Add<UISprite>(ui, "TopLeftButtonWrapper/GoBackButton/Background");

			GameObject buttons = Child(ui, "ButtonsPanel");
			camMan.buttonsPanel = buttons.AddComponent<UIPanel>();
			GameObject bottomRight = Child(buttons, "BottomRightButtonWrapper");
			camMan.bottomRightButtonWrapper = bottomRight;
			GameObject bottom = BuildBottomButtons(buttons);

			GameObject notifications = Child(ui, "NotificationPanel");
			camMan.notificationPanel = notifications.AddComponent<UIPanel>();
			BuildNotifications(notifications, ui, camMan.GetComponent<Camera>(), uiCamGo.GetComponent<Camera>());
			BuildStatusHud(Child(ui, "HUD"));

			GameObject car = BuildCar();
			camMan.target = car.transform;

			GameObject carBuildingGo = Child(car, "CarBuilding");
			carBuildingGo.AddComponent<BoxCollider>();
			GarageCarBuilding carBuilding = carBuildingGo.AddComponent<GarageCarBuilding>();
			carBuilding.id = "garageCar";
			carBuilding.NotificationPanel = notifications;
			carBuilding.BottomRightButtonWrapper = bottomRight;
			carBuilding.bottomButtonWrapper = bottom;
			carBuilding.llWrapper = bottom.GetComponent<UILinearLayout>();
			carBuilding.toolTip = Child(carBuildingGo, "ToolTip");
			carBuilding.toolTip.AddComponent<GOState>();
			carBuilding.statusLight = Child(carBuildingGo, "StatusLight");
			carBuilding.liveryManager = BuildLiveryShop(ui, car.GetComponent<VehicleV3>());
			carBuilding.ColorsPanel = carBuilding.liveryManager.colorSelector.transform.parent.gameObject;

			BuildComponentSlot(MQRComponent.CompType.Chassis, bottom, new Vector3(-2f, 0f, 2f));
			BuildComponentSlot(MQRComponent.CompType.Engine, bottom, new Vector3(0f, 0f, 3f));
			BuildComponentSlot(MQRComponent.CompType.Tyres, bottom, new Vector3(2f, 0f, 2f));
			// UI units (set last: parenting keeps world scale, so children made after would undo it).
			ui.transform.localScale = Vector3.one / 360f;
		}

		/// <summary>
		/// The car at the origin: one hull per model, the driver, wheels and brake lights, and the nose
		/// and wing parts of each school pair (SetCarTexture shows the pair of the driver's school).
		/// </summary>
		static GameObject BuildCar()
		{
			GameObject car = new GameObject("Car");
			VehicleV3 v = car.AddComponent<VehicleV3>();
			for (int i = 0; i < 4; i++) Add<Renderer>(car, "Hull" + i);
			Add<Renderer>(car, "Pilot");
			foreach (string wheel in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" }) Child(car, wheel);
			Child(car, "BrakeLights");
			AddCarPart(car, "muso_dragon", MDriver.Schools.Dragon, true);
			AddCarPart(car, "muso_tiger", MDriver.Schools.Tiger, true);
			AddCarPart(car, "alettone_dragon", MDriver.Schools.Dragon, false);
			AddCarPart(car, "alettone_tiger", MDriver.Schools.Tiger, false);
			car.AddComponent<GetLiveryScript>();
			return car;
		}

		static void AddCarPart(GameObject car, string name, MDriver.Schools school, bool muso)
		{
			GameObject part = Child(car, name);
			part.AddComponent<Renderer>();
			SetCarTexture t = part.AddComponent<SetCarTexture>();
			t.school = school;
			t.muso = muso;
			t.alettone = !muso;
		}

		/// <summary>
		/// The livery shop: the strip of livery buttons (a scroll view over a grid, at UI scale), the
		/// equipped frame, the right panel (title, info, locked icon, buy and equip buttons) and the
		/// colour swatches, each under a button named by its slot.
		/// </summary>
		static LiveryManager BuildLiveryShop(GameObject ui, VehicleV3 car)
		{
			GameObject shop = Child(ui, "LiveryPanel");
			LiveryManager lm = shop.AddComponent<LiveryManager>();
			lm.car = car;
			GameObject strip = Child(shop, "Strip");
			strip.AddComponent<UIPanel>();
			UIScrollView scroll = strip.AddComponent<UIScrollView>();
			lm.grid = Child(strip, "Grid");
			lm.equippedFrame = Add<UISprite>(shop, "EquippedFrame");
			lm.titleLabel = Add<UILabel>(shop, "RightPanel/Title");
			lm.infoLabel = Add<UILabel>(shop, "RightPanel/Info");
			lm.lockedIcon = Child(shop, "RightPanel/Locked");
			Add<UILabel>(lm.lockedIcon, "Label");
			lm.buyButton = Add<UIButton>(shop, "RightPanel/BuyButton");
			Add<UILabel>(lm.buyButton.gameObject, "Label");
			Sends(lm.buyButton.gameObject, shop, "BuyLivery");
			lm.equipButton = Add<UIButton>(shop, "RightPanel/EquipButton");
			Add<UILabel>(lm.equipButton.gameObject, "Label");
			Sends(lm.equipButton.gameObject, shop, "EquipLivery");
			lm.swatches = new UISprite[3];
			for (int i = 0; i < lm.swatches.Length; i++) {
				GameObject slot = Child(shop, "ColorsPanel/" + i);
				Sends(slot, shop, "EquipColor");
				lm.swatches[i] = Add<UISprite>(slot, "Swatch");
			}
			lm.colorSelector = Add<UISprite>(shop, "ColorsPanel/Selector").gameObject;

			GameObject button = Child(shop, "Prefabs/LiveryButton");
			button.transform.parent.gameObject.SetActive(false);
			button.AddComponent<LiveryButton>();
			// A finger on a livery starts the strip's drag, moves it, and its release snaps it.
			Sends(button, shop, "StartDrag", UIButtonMessage.Trigger.OnPress);
			Sends(button, shop, "StopDrag", UIButtonMessage.Trigger.OnRelease);
			button.AddComponent<UIDragScrollView>().scrollView = scroll;
			Add<UILabel>(button, "NameText");
			Child(button, "Locked").SetActive(false);
			Child(button, "Coin").SetActive(false);
			Add<UITexture>(button, "Texture");
			lm.liveryButtonPrefab = button;
			return lm;
		}

		/// <summary>A component slot in the garage, sharing the bottom bar with the other buildings.</summary>
		static void BuildComponentSlot(MQRComponent.CompType type, GameObject bottom, Vector3 position)
		{
			GameObject go = new GameObject(type.ToString());
			go.transform.position = position;
			go.AddComponent<BoxCollider>();
			GarageComponentEle ele = go.AddComponent<GarageComponentEle>();
			ele.compType = type;
			ele.id = "garage" + type;
			ele.modalId = "component";
			ele.bottomButtonWrapper = bottom;
			ele.llWrapper = bottom.GetComponent<UILinearLayout>();
			ele.toolTip = Child(go, "ToolTip");
			ele.toolTip.AddComponent<GOState>();
			ele.statusLight = Child(go, "StatusLight");
			ele.statusLight.SetActive(false);
		}

		/// <summary>
		/// The components modal: component tabs, the two skill rows with plus/minus buttons and
		/// double bars, the car's four bars, the condition bar with repair/skip buttons, and the
		/// upgrade and upgrading areas.
		/// </summary>
		public static GameObject BuildComponentsModal()
		{
			GameObject go = new GameObject("ComponentsModal");
			Window(go, "close", "Title");
			go.AddComponent<ComponentModalMain>();

			AddComponentTab(go, "TabButtons/ChassisButton", MQRComponent.CompType.Chassis);
			AddComponentTab(go, "TabButtons/EngineButton", MQRComponent.CompType.Engine);
			AddComponentTab(go, "TabButtons/TyreButton", MQRComponent.CompType.Tyres);
			foreach (string icon in new[] { "comp_icon_chassis", "comp_icon_engine", "comp_icon_tyre" }) {
				Add<UITexture>(go, icon);
			}
			Add<UILabel>(go, "ComponentLabel");

			foreach (string row in new[] { "FirstSkillCont", "SecondSkillCont" }) {
				string p = "CompSkillCont/" + row + "/";
				Add<UISprite>(go, p + "PlusButton").gameObject.AddComponent<PlusMinusSkillButton>();
				Add<UISprite>(go, p + "MinusButton").gameObject.AddComponent<PlusMinusSkillButton>();
				Add<UILabel>(go, p + "SkillLabel");
				Add<UILabel>(go, p + "actualValue");
				Add<UILabel>(go, p + "futureValue");
				Add<UISprite>(go, p + "arrowSprite");
				AddDoubleSlider(go, p + "SkillProgressBar");
			}
			foreach (string bar in new[] { "Speed", "Acc", "Reliability", "Materials" }) {
				string p = "CarSkillCont/" + bar + "ProgBarSkillCont/";
				Add<UILabel>(go, p + "actualValue");
				Add<UILabel>(go, p + "futureValue");
				Add<UISprite>(go, p + "arrowSprite");
				AddDoubleSlider(go, p + "SkillProgressBar");
			}

			Add<UILabel>(go, "StaminaCont/labelEnergyValue");
			Add<UILabel>(go, "StaminaCont/LabelRepair");
			UISlider energy = Add<UISlider>(go, "StaminaCont/EnergyProgressBar");
			energy.foregroundWidget = Add<UISprite>(go, "StaminaCont/EnergyProgressBar/Foreground");
			Add<UISprite>(go, "StaminaCont/EnergyProgressBar/Background").width = 300;
			Add<UISprite>(go, "StaminaCont/EnergyProgressBar/minimumBar");
			Add<UILabel>(go, "StaminaCont/EnergyProgressBar/timing");
			AddCustomButton(go, "StaminaCont/Button");
			Add<UILabel>(go, "StaminaCont/SkipButton/LabelMoney");

			AddCustomButton(go, "UpgradeContent/Button");
			Add<UILabel>(go, "UpgradingContent/Label");
			Add<UILabel>(go, "UpgradingContent/SkipButton/LabelMoney");
			Add<UIRoundedLoader>(go, "UpgradingContent/AlreRoLoader").loadingSprite = Add<UISprite>(go, "UpgradingContent/AlreRoLoader/Sprite");
			return go;
		}

		static void AddComponentTab(GameObject modal, string path, MQRComponent.CompType type)
		{
			GameObject go = Child(modal, path);
			ComponentsTabButton tab = go.AddComponent<ComponentsTabButton>();
			tab.tabGroup = "components";
			tab.CompType = type;
			tab.label = Add<UILabel>(go, "Label");
			tab.bgSprite = Add<UISprite>(go, "Background").gameObject;
			tab.bottomSprite = Add<UISprite>(go, "Bottom").gameObject;
			tab.iconSelectedSprite = Add<UISprite>(go, "IconSelected").gameObject;
			tab.iconNoSelectedSprite = Add<UISprite>(go, "IconNoSelected").gameObject;
			tab.bottomSprite.SetActive(false);
			tab.iconSelectedSprite.SetActive(false);
		}

		/// <summary>A double bar: the current value's foreground and the planned value's behind it.</summary>
		static void AddDoubleSlider(GameObject modal, string path)
		{
			UIDoubleSlider s = Add<UIDoubleSlider>(modal, path);
			s.firstSlider = Add<UISprite>(modal, path + "/Foreground").transform;
			s.secondSlider = Add<UISprite>(modal, path + "/secondValueBG").transform;
		}

		/// <summary>A green button with its money label.</summary>
		static void AddCustomButton(GameObject modal, string path)
		{
			CustomButton b = Add<CustomButton>(modal, path);
			b.bgSprite = Add<UISprite>(modal, path + "/Background");
			Add<UILabel>(modal, path + "/LabelMoney");
		}

		/// <summary>
		/// The upgrade modal (upgrades, repairs, building upgrades, trainings and hires): time and
		/// price, the start button (its behaviour is added by the caller), the character, the logos,
		/// and the before/after panels of each kind.
		/// </summary>
		public static GameObject BuildUpgradeModal()
		{
			GameObject go = new GameObject("UpgradeModal");
			Window(go, "close", "Title");
			go.AddComponent<UpgradeModalMain>();
			Add<UILabel>(go, "TimingPriceCont/__timeLabel");
			Add<UILabel>(go, "TimingPriceCont/__priceLabel");
			Add<UILabel>(go, "Button/Label");
			Child(go, "repairSpritesContent");
			Add<UISprite>(go, "arrowUpgradeSprite");
			Add<UITexture>(go, "character");
			Add<UILabel>(go, "characterName");
			Add<UISprite>(go, "_upgradingLogoBefore");
			Add<UISprite>(go, "_upgradingLogoAfter");
			foreach (string side in new[] { "Before", "After" }) {
				foreach (string l in new[] { "firstSkillKey", "firstSkillValue", "secondSkillKey", "secondSkillValue" }) {
					Add<UILabel>(go, "DoubleSkill" + side + "/" + l);
				}
				Add<UILabel>(go, "SingleSkill" + side + "/Label");
				foreach (string l in new[] { "nameLabel", "ageValueLabel", "LevelLabel", "schoolValueLabel" }) {
					Add<UILabel>(go, "DriverSkill" + side + "/" + l);
				}
				Add<UISprite>(go, "DriverSkill" + side + "/driver_mini_sprite");
			}
			return go;
		}

		/// <summary>
		/// The tutorial presenter: the manager with the presenter's picture, the speech balloon (its
		/// label, arrow and the event that drives a scene's tutorial), the exit balloon, the dimming
		/// HUD and the skip button.
		/// </summary>
		public static GameObject BuildAngieTutorial()
		{
			GameObject go = new GameObject("AngieTutorial");
			TutorialGeneralManager m = go.AddComponent<TutorialGeneralManager>();
			BalloonManager b = Presenter(m, go);
			m.balloon.AddComponent<TutorialEvent>();
			m.exitBalloon = Child(go, "ExitBalloon");
			m.exitBalloon.SetActive(false);
			b.exitBaloon = m.exitBalloon;
			m.hud = Add<UISprite>(go, "Hud").gameObject;
			m.hud.AddComponent<BoxCollider>();
			m.skipButton = Add<UISprite>(go, "SkipButton").gameObject;
			ExitButtons(go, m.skipButton, m.exitBalloon);
			return go;
		}
	}
}
