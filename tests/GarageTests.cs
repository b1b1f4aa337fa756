using System;
using System.Collections.Generic;
using System.Linq;
using common.model;
using UnityEngine;
using Xunit;

/// <summary>
/// The garage scene (camera, component slots, components modal, upgrades,
/// repairs, the car and the livery shop) through the game's own classes against the server
/// stand-in; then the car, component and skill rules.
/// </summary>
public class GarageTests : GameTest
{
	// ------------------------------------------------------------------ camera

	[Fact]
	public void CameraFliesInOrbitsTheCarAndGoesBackToHQ()
	{
		StartGame();
		GarageCameraManager cam = EnterGarage();
		Assert.Equal(MenuScenesManager.Scene.garage, MenuScenesManager.getInstance().getCurrentScene());
		// EnterGarage has already run 2.5 s, so the fly-in must be over by then, with the camera
		// within 0.01 units of its start target.
		Assert.True(Vector3.Distance(cam.transform.position, cam.StartTargetTransform.position) < 0.01f);
		Assert.False(cam.bgSprite.gameObject.activeSelf);
		// On this first visit from a new account the tutorial object is present and the
		// garage-click step is already marked completed; the last lines re-enter to check that it
		// is not shown again.
		Assert.NotNull(GameObject.Find("Angie tutorialClickOnGarage"));
		Assert.Equal(TutorialStatus.Completed, CurrentUserParameters.getInstance().getTutorialStatus(TutorialStep.ClickGarageButton));

		cam.switchFullCarView(true);
		// After 1.2 s the switch into the free view is over: the UI camera and the buttons panel
		// are off, so touches turn the view instead of reaching buttons.
		EngineLoop.RunFor(1.2f);
		Assert.True(cam.isFullViewEnabled());
		Assert.False(cam.GetComponent<UICamera>().enabled);
		Assert.False(cam.buttonsPanel.gameObject.activeSelf);
		float yaw = cam.transform.eulerAngles.y;
		// One moved touch of 40 units to the right, held over the next second, must turn the yaw
		// by 25 to 40 degrees.
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40f, 0f) });
		EngineLoop.RunFor(1f);
		// The difference is folded into -180..180, so a wrap past 0/360 still counts: going from
		// 350 to 20 gives (20 - 350 + 540) % 360 - 180 = 30.
		Assert.InRange((cam.transform.eulerAngles.y - yaw + 540f) % 360f - 180f, 25f, 40f);
		// Orbiting keeps the distance to the target within the camera's own limits, with 0.01 of
		// slack at the top.
		Assert.InRange(Vector3.Distance(cam.transform.position, cam.target.position), cam.minDistance, cam.maxDistance + 0.01f);

		// The back button leaves the free view first, then flies back to HQ.
		GameObject back = UI("TopLeftButtonWrapper/GoBackButton");
		Click(back);
		EngineLoop.RunFor(1.2f);
		Assert.False(cam.isFullViewEnabled());
		Assert.True(cam.GetComponent<UICamera>().enabled);
		Assert.True(cam.buttonsPanel.gameObject.activeSelf);
		// Out of the free view, the same button now loads the main menu; up to 5 s are allowed.
		Click(back);
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 5f));

		// The tutorial step was completed on the first visit, so a second entry must not create
		// the tutorial object.
		EnterGarage();
		Assert.Null(GameObject.Find("Angie tutorialClickOnGarage"));
	}

	// ------------------------------------------------------------------ component slots

	[Fact]
	public void ComponentSlotOffersItsDetailsAndUpgrade()
	{
		StartGame();
		EnterGarage();
		// Clicking a slot by its object name fills the bottom button bar for that component.
		Click(GameObject.Find("Engine"));
		MQRComponent engine = ChiefMechanic.getInstance().getComponentByType(MQRComponent.CompType.Engine);
		// upgradeSimple works on a clone, so the owned engine stays at level 1; the bar's price is
		// the clone's cost measured against the owned engine.
		MQRComponent next = engine.Clone().upgradeSimple();
		Assert.Equal(Translate.l("component.engine") + " (" + Translate.l("skill.level").ToLower() + " 1)", Text(Bottom(), "BuildingLabel"));
		Assert.True(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject.activeSelf);
		Assert.Equal(Utils.formatCurrency(next.getUpgradeCost(engine), 0), Text(Bottom(), "2BuildingUpgradeButton/Money/Amount"));
		// The skip button only shows while a mechanic works on the slot, as
		// ComponentUpgradesAreSkippedFromTheBadgeAndTheSlot checks.
		Assert.False(Bottom().transform.FindChild("3BuildingSkipButton").gameObject.activeSelf);

		Click(Bottom().transform.FindChild("1BuildingDetailsButton").gameObject);
		EngineLoop.Frame();
		Assert.Equal("componentmain", ModalManager.getInstance().getLast().id);
		Assert.Equal(MQRComponent.CompType.Engine, ComponentModalMain.getInstance().selectedComponent.getType());
		// The modal is closed and a frame run so the next click lands on the bar, not on the
		// modal.
		TapClose(ModalManager.getInstance().getLast());
		EngineLoop.Frame();

		Click(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject);
		EngineLoop.Frame();
		ModalWindow upgrade = ModalManager.getInstance().getLast();
		Assert.Equal("confirmUpgrade", upgrade.id);
		Assert.Equal(Utils.formatCurrency(next.getUpgradeCost(engine), 0), Text(upgrade.gameObject, "TimingPriceCont/__priceLabel"));
		// "2" because upgradeSimple raises both engine skills from 1 to 2, as the rules test below
		// asserts.
		Assert.Equal("2", Text(upgrade.gameObject, "DoubleSkillAfter/firstSkillValue"));
	}

	// The garage's level caps a component, and a garage being upgraded blocks its slots.
	[Fact]
	public void ComponentSlotUpgradeWaitsForTheGarage()
	{
		StartGame();
		// Both engine skills at 3 put the engine at level 3, the cap of a level-1 garage, so any
		// further upgrade asks for garage level 2.
		OnServer(u => {
			u.Components["Engine"].Skills["power"] = 3;
			u.Components["Engine"].Skills["weight"] = 3;
		});
		EnterGarage();
		Click(GameObject.Find("Engine"));
		Click(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject);
		EngineLoop.Frame();
		Assert.Equal("miniModal", ModalManager.getInstance().getLast().id);
		Assert.Equal(Translate.l("alert.upgrading.mustUpgradeBuilding", new Dictionary<string, string> { { "buildingLevel", "2" } }, true),
			Text(ModalManager.getInstance().getLast().gameObject, "text"));
		TapClose(ModalManager.getInstance().getLast());
		EngineLoop.Frame();

		OnServer(u => {
			u.Buildings["QRGarage"].UpgradeDuration = 600;
			u.Buildings["QRGarage"].UpgradeEnd = GameServer.Clock.Now() + 600;
		});
		Assert.True(MasterBuilder.getInstance().Garage.isWorking());
		Click(GameObject.Find("Tyres"));
		Click(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject);
		EngineLoop.Frame();
		Assert.Equal("miniModal", ModalManager.getInstance().getLast().id);
		Assert.Equal(Translate.l("alert.upgrading.mustWaitBuildingUpgrade"), Text(ModalManager.getInstance().getLast().gameObject, "text"));
	}

	// ------------------------------------------------------------------ components modal

	[Fact]
	public void ComponentsModalShowsATabsSkillsAndTheCar()
	{
		StartGame();
		EnterGarage();
		GameObject modal = OpenComponents("Chassis");
		MQRCar car = ChiefMechanic.getInstance().getCurrentCar();
		// The selected tab shows its Bottom child and the other tabs hide theirs.
		Assert.True(Go(modal, "TabButtons/ChassisButton/Bottom").activeSelf);
		Assert.False(Go(modal, "TabButtons/EngineButton/Bottom").activeSelf);
		Assert.Equal("Chassis [" + Translate.l("skill.level") + " 1]", Text(modal, "ComponentLabel"));
		Assert.Equal(Translate.l("skill.canalizing"), Text(modal, "CompSkillCont/FirstSkillCont/SkillLabel"));
		Assert.Equal(Translate.l("skill.materials"), Text(modal, "CompSkillCont/SecondSkillCont/SkillLabel"));
		// Skill values are shown with two digits through pad2, so level 1 reads "01".
		Assert.Equal("01", Text(modal, "CompSkillCont/FirstSkillCont/actualValue"));
		// futureValue stays hidden until a higher level is planned, as
		// PlannedSkillStaysWithinTheGarageCap shows.
		Assert.False(Go(modal, "CompSkillCont/FirstSkillCont/futureValue").activeSelf);
		// The speed figure is the floor of getMaxSpeedDisplay, padded to two digits.
		Assert.Equal(Utils.pad2((int)Mathf.Floor(car.getMaxSpeedDisplay())), Text(modal, "CarSkillCont/SpeedProgBarSkillCont/actualValue"));
		UIDoubleSlider speed = Go(modal, "CarSkillCont/SpeedProgBarSkillCont/SkillProgressBar").GetComponent<UIDoubleSlider>();
		// With nothing planned, the double slider's value equals the fill of its first sprite.
		Assert.Equal(speed.firstSlider.GetComponent<UISprite>().fillAmount, speed.value);
		Assert.Equal("100%", Text(modal, "StaminaCont/labelEnergyValue"));
		// At 100% condition there is nothing to repair: the repair button is disabled and, with no
		// repair running, its skip button is hidden.
		Assert.True(Go(modal, "StaminaCont/Button").GetComponent<CustomButton>().disabled);
		Assert.False(Go(modal, "StaminaCont/SkipButton").activeSelf);

		// Switching tab moves the marker and relabels the modal in place, without opening a new
		// modal.
		Click(Go(modal, "TabButtons/TyreButton"));
		Assert.True(Go(modal, "TabButtons/TyreButton/Bottom").activeSelf);
		Assert.False(Go(modal, "TabButtons/ChassisButton/Bottom").activeSelf);
		Assert.Equal("Tyres [" + Translate.l("skill.level") + " 1]", Text(modal, "ComponentLabel"));
		Assert.Equal(Translate.l("skill.grip"), Text(modal, "CompSkillCont/FirstSkillCont/SkillLabel"));
	}

	[Fact]
	public void PlannedSkillStaysWithinTheGarageCap()
	{
		StartGame();
		EnterGarage();
		GameObject modal = OpenComponents("Tyres");
		MQRComponent current = ChiefMechanic.getInstance().getComponentByType(MQRComponent.CompType.Tyres);
		// planned is the possible component that the plus and minus buttons edit; current keeps
		// the owned levels, so the price is always planned against current.
		MQRComponent planned = ChiefMechanic.getInstance().getPossibleComponentByType(MQRComponent.CompType.Tyres);
		GameObject plus = Go(modal, "CompSkillCont/FirstSkillCont/PlusButton");
		GameObject minus = Go(modal, "CompSkillCont/FirstSkillCont/MinusButton");

		// One plus takes grip from 1 to 2, shows "02" as the future value and enables the upgrade
		// button at the planned cost.
		Click(plus);
		Assert.Equal(2, planned.getSkillByName("grip").Level);
		Assert.Equal("02", Text(modal, "CompSkillCont/FirstSkillCont/futureValue"));
		Assert.Equal(Utils.formatCurrency(planned.getUpgradeCost(current), 0), Text(modal, "UpgradeContent/Button/LabelMoney"));
		Assert.False(Go(modal, "UpgradeContent/Button").GetComponent<CustomButton>().disabled);

		// Grip 6 keeps the tyres at level 3 (the cap of a level-1 garage); grip 7 would make 4.
		for (int i = 0; i < 5; i++) Click(plus);
		// Six clicks in all from grip 1 would reach 7, but the sixth is refused with a mini-modal
		// and grip stays at 6; with weight at 1, (6+1)/2 = 3.5 fits level 3 and (7+1)/2 = 4 would
		// pass the cap, if the level is the floor of the skills' average, as the rules test's
		// numbers fit.
		Assert.Equal(6, planned.getSkillByName("grip").Level);
		Assert.Equal("miniModal", ModalManager.getInstance().getLast().id);
		// The mini-modal's simple button closes it, and the frame lets it go before the minus
		// clicks.
		Click(Go(ModalManager.getInstance().getLast().gameObject, "Buttons/SimpleButton"));
		EngineLoop.Frame();

		// Seven clicks from 6 go past the owned level on purpose: grip stops at 1 and the minus
		// button turns disabled.
		for (int i = 0; i < 7; i++) Click(minus);
		Assert.Equal(1, planned.getSkillByName("grip").Level);
		Assert.True(minus.GetComponent<PlusMinusSkillButton>().disabled);
		// Back at the owned skills the plan costs 0 and the upgrade button is disabled.
		Assert.Equal(Utils.formatCurrency(0, 0), Text(modal, "UpgradeContent/Button/LabelMoney"));
		Assert.True(Go(modal, "UpgradeContent/Button").GetComponent<CustomButton>().disabled);
	}

	// ------------------------------------------------------------------ upgrades

	[Fact]
	public void UpgradingAComponentPaysAndStartsItsMechanic()
	{
		StartGame();
		EnterGarage();
		// Money is read before the upgrade so the charge can be checked on both sides.
		int money = MUser.getInstance().Money;
		GameObject modal = OpenComponents("Tyres");
		MQRComponent current = ChiefMechanic.getInstance().getComponentByType(MQRComponent.CompType.Tyres);
		MQRComponent planned = ChiefMechanic.getInstance().getPossibleComponentByType(MQRComponent.CompType.Tyres);
		Click(Go(modal, "CompSkillCont/SecondSkillCont/PlusButton"));
		// Cost and time are read after the plus click, so they price weight going from 1 to 2.
		int cost = planned.getUpgradeCost(current);
		int time = planned.getUpgradeTime(current);

		Click(Go(modal, "UpgradeContent/Button"));
		EngineLoop.Frame();
		ModalWindow confirm = ModalManager.getInstance().getLast();
		Assert.Equal("confirmUpgrade", confirm.id);
		Assert.Equal(Utils.formatCurrency(cost, 0), Text(confirm.gameObject, "TimingPriceCont/__priceLabel"));
		Assert.Equal(Utils.formatTimeSeconds(time), Text(confirm.gameObject, "TimingPriceCont/__timeLabel"));
		Assert.Equal("2", Text(confirm.gameObject, "DoubleSkillAfter/secondSkillValue"));
		// The confirmation sends the request; the mechanic only works once the server has
		// answered, hence the wait.
		Click(Go(confirm.gameObject, "Button"));

		MMechanic mechanic = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Tyres);
		Assert.True(RunUntil(() => mechanic.isWorking()));
		Assert.Equal(money - cost, MUser.getInstance().Money);
		Assert.Equal(money - cost, ServerUser().Money);
		// While the work runs the server keeps the target level in UpgradeTo; the owned skill
		// stays at 1 until the job ends, as the check on current shows.
		Assert.Equal(2, ServerUser().Components["Tyres"].UpgradeTo["weight"]);
		// The frames run since the start may have taken up to 2 s off the remaining time.
		Assert.InRange(mechanic.getTimeToCompleteWorking(), time - 2, time);
		Assert.Equal(1, current.getSkillByName("weight").Level);
		// During the job the modal shows its upgrading area in place of the upgrade area, and a
		// progress badge appears in the scene.
		Assert.True(Go(modal, "UpgradingContent").activeSelf);
		Assert.False(Go(modal, "UpgradeContent").activeSelf);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ProgressNotification>());
	}

	// Nothing is sent when the upgrade or the repair cannot be paid; the store opens.
	[Fact]
	public void UpgradeAndRepairAreRefusedWhenMoneyIsShort()
	{
		StartGame();
		// 100 is less than the tyre upgrade and less than the 450 that a chassis at 70 costs to
		// repair, as RepairingTheCarPaysAndStartsTheHandyman asserts.
		OnServer(u => {
			u.Money = 100;
			u.Components["Chassis"].Condition = 70;
		});
		EnterGarage();
		GameObject modal = OpenComponents("Tyres");
		// With nothing planned the upgrade click does nothing: no modal opens over componentmain.
		Click(Go(modal, "UpgradeContent/Button"));
		Assert.Equal("componentmain", ModalManager.getInstance().getLast().id);

		Click(Go(modal, "CompSkillCont/SecondSkillCont/PlusButton"));
		Click(Go(modal, "UpgradeContent/Button"));
		EngineLoop.Frame();
		// Short of money, the store modal opens in place of the confirmation.
		Assert.NotNull(ModalManager.getInstance().getModal("buyModal"));
		TapClose(ModalManager.getInstance().getLast());
		EngineLoop.Frame();

		Click(Go(modal, "StaminaCont/Button"));
		EngineLoop.Frame();
		Assert.NotNull(ModalManager.getInstance().getModal("buyModal"));
		RunFor(1f);
		Assert.False(ChiefMechanic.getInstance().isUpgrading());
		Assert.False(ChiefMechanic.getInstance().isRepairing());
		Assert.Equal(100, ServerUser().Money);
	}

	[Fact]
	public void SkippingAComponentUpgradePaysCreditsAndFinishesIt()
	{
		StartGame();
		EnterGarage();
		GameObject modal = OpenComponents("Tyres");
		StartUpgrade(modal, "SecondSkillCont");
		MMechanic mechanic = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Tyres);
		int credits = MUser.getInstance().Credits;
		// The skip cost is read from the possible component, the one that holds the levels being
		// worked on.
		int skip = ChiefMechanic.getInstance().getPossibleComponentByType(MQRComponent.CompType.Tyres).getUpgradeSkipCost();
		Assert.Equal(Utils.formatCurrency(skip, 0), Text(modal, "UpgradingContent/SkipButton/LabelMoney"));

		Click(Go(modal, "UpgradingContent/SkipButton"));
		// A skip ends the job at once: credits are taken on both sides, weight 2 is in place on
		// client and server, and the modal is back on its upgrade area.
		Assert.True(RunUntil(() => !mechanic.isWorking()));
		Assert.Equal(credits - skip, MUser.getInstance().Credits);
		Assert.Equal(credits - skip, ServerUser().Credits);
		Assert.Equal(2, ChiefMechanic.getInstance().getComponentByType(MQRComponent.CompType.Tyres).getSkillByName("weight").Level);
		Assert.Equal(2, ServerUser().Components["Tyres"].Skills["weight"]);
		Assert.True(Go(modal, "UpgradeContent").activeSelf);
		Assert.False(Go(modal, "UpgradingContent").activeSelf);
	}

	/// <summary>From the start, the garage's tyres (10 s) and chassis (14 s) upgraded, the components window closed.</summary>
	void UpgradeTyresAndChassis()
	{
		// The new account's money covers both upgrades; the helper relies on that, and on
		// StartUpgrade's wait, to return with both mechanics working.
		StartGame();
		EnterGarage();
		GameObject modal = OpenComponents("Tyres");
		StartUpgrade(modal, "SecondSkillCont");
		Click(Go(modal, "TabButtons/ChassisButton"));
		StartUpgrade(modal, "SecondSkillCont");
		// The modal is closed so the badge and the slots can be clicked next.
		TapClose(ModalManager.getInstance().getLast());
	}

	// The badge over the garage (the work that ends first) and the slot's skip button skip too.
	[Fact]
	public void ComponentUpgradesAreSkippedFromTheBadgeAndTheSlot()
	{
		UpgradeTyresAndChassis();
		// One frame lets the badge refresh after the modal has closed.
		EngineLoop.Frame();
		MMechanic tyres = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Tyres);
		MMechanic chassis = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Chassis);

		// The badge offers the job that ends first: the tyres (10 s against 14 s); then the other.
		ProgressNotification badge = UnityEngine.Object.FindObjectOfType<ProgressNotification>();
		// The badge shows the job that ends first; its mini-modal asks the working tyres' skip
		// cost.
		Assert.Equal("upgrade_tyres", badge.getSprite("Sprite").spriteName);
		Click(badge.gameObject);
		EngineLoop.Frame();
		GameObject mini = ModalManager.getInstance().getLast().gameObject;
		Assert.Equal(Utils.formatCurrency(tyres.CurrentComponent().getUpgradeSkipCost(), 0), Text(mini, "Buttons/CurrencyButton/price"));
		Click(Go(mini, "Buttons/CurrencyButton"));
		// Skipping the tyres leaves the chassis running, and the badge then switches to the
		// chassis sprite.
		Assert.True(RunUntil(() => !tyres.isWorking()));
		Assert.True(chassis.isWorking());
		Assert.Equal("upgrade_chassis", UnityEngine.Object.FindObjectOfType<ProgressNotification>().getSprite("Sprite").spriteName);

		Click(GameObject.Find("Chassis"));
		// With the chassis mechanic working, its slot shows the skip button in place of the
		// upgrade button.
		GameObject skip = Bottom().transform.FindChild("3BuildingSkipButton").gameObject;
		Assert.True(skip.activeSelf);
		Assert.False(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject.activeSelf);
		Click(skip);
		Assert.True(RunUntil(() => !chassis.isWorking()));
		Assert.Equal(2, ServerUser().Components["Chassis"].Skills["weight"]);
		Assert.Equal(2, ServerUser().Components["Tyres"].Skills["weight"]);
		// Once the chassis is done both parts are at weight 2 on the server and the slot offers
		// the upgrade again.
		Assert.True(Bottom().transform.FindChild("2BuildingUpgradeButton").gameObject.activeSelf);
	}

	// Back at HQ, the garage's badge offers the tyres; they end while its skip is asked, and the confirmation skips no other job.
	[Fact]
	public void ABadgeSkipConfirmedAfterItsJobEndedSkipsNoOtherJob()
	{
		UpgradeTyresAndChassis();
		// At HQ the garage building shows the badge; up to 5 s are allowed for the scene load.
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<ProgressNotification>() != null, 5f));
		MMechanic chassis = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Chassis);

		Click(UnityEngine.Object.FindObjectOfType<ProgressNotification>().gameObject);
		EngineLoop.Frame();
		GameObject mini = ModalManager.getInstance().getLast().gameObject;
		// The wait of up to 15 s lets the 10 s tyre job end on the server while the skip
		// confirmation is still open.
		Assert.True(RunUntil(() => ServerUser().Components["Tyres"].UpgradeTo == null, 15f));
		int credits = ServerUser().Credits;
		// Confirming now must charge nothing and must not skip the chassis, which still has time
		// left on its 14 s.
		Click(Go(mini, "Buttons/CurrencyButton"));
		RunFor(1f);
		Assert.True(chassis.isWorking());
		Assert.Equal(credits, ServerUser().Credits);
	}

	[Fact]
	public void AFinishedUpgradeIsAppliedAcceptedAndReported()
	{
		StartGame();
		EnterGarage();
		GameObject modal = OpenComponents("Tyres");
		StartUpgrade(modal, "SecondSkillCont");
		int money = MUser.getInstance().Money;
		MMechanic mechanic = ChiefMechanic.getInstance().getMechanicByType(MQRComponent.CompType.Tyres);

		// 20 s covers the 10 s tyre job; the server then has up to 5 s more to accept the report
		// and clear UpgradeTo.
		Assert.True(RunUntil(() => !mechanic.isWorking(), 20f));
		Assert.True(RunUntil(() => ServerUser().Components["Tyres"].UpgradeTo == null, 5f));
		Assert.Equal(2, mechanic.CurrentComponent().getSkillByName("weight").Level);
		Assert.Equal(2, ServerUser().Components["Tyres"].Skills["weight"]);
		// The end is reported twice: as the mechanic's last alert and as a completion badge
		// counting one job.
		Assert.Equal(mechanic.getFinishString(), mechanic.Alerts.Last());
		Assert.Equal("1", Text(UnityEngine.Object.FindObjectOfType<CompleteNotification>().gameObject, "Label"));
		// Money is only taken when the job starts, so it is unchanged at the end.
		Assert.Equal(money, MUser.getInstance().Money);
		Assert.True(Go(modal, "UpgradeContent").activeSelf);
	}

	// ------------------------------------------------------------------ repairs

	// The car's cost is charged, whatever the tab the repair is asked from.
	[Fact]
	public void RepairingTheCarPaysAndStartsTheHandyman()
	{
		StartGame();
		// 1000 covers the 450 repair, leaving 550 to check afterwards.
		OnServer(u => {
			u.Money = 1000;
			u.Components["Chassis"].Condition = 70;
		});
		EnterGarage();
		MQRCar car = ChiefMechanic.getInstance().getCurrentCar();
		int cost = car.getRepairCost();
		// 450 is the same cost that the rules test finds for a car at 90.
		Assert.Equal(450, cost);
		GameObject modal = OpenComponents("Chassis");
		// The damaged chassis alone sets the car's condition to 90%, so the repair is about the
		// car, shown here on the chassis tab.
		Assert.Equal("90%", Text(modal, "StaminaCont/labelEnergyValue"));
		Assert.False(Go(modal, "StaminaCont/Button").GetComponent<CustomButton>().disabled);
		Assert.Equal(Utils.formatCurrency(cost, 0), Text(modal, "StaminaCont/Button/LabelMoney"));

		Click(Go(modal, "StaminaCont/Button"));
		EngineLoop.Frame();
		ModalWindow confirm = ModalManager.getInstance().getLast();
		Assert.Equal("confirmRepair", confirm.id);
		Assert.Equal(Utils.formatCurrency(cost, 0), Text(confirm.gameObject, "TimingPriceCont/__priceLabel"));
		Assert.Equal("90%", Text(confirm.gameObject, "SingleSkillBefore/Label"));
		Assert.Equal("100%", Text(confirm.gameObject, "SingleSkillAfter/Label"));
		Click(Go(confirm.gameObject, "Button"));

		MHandyMan handyman = ChiefMechanic.getInstance().getHandyman();
		// The handyman only works after the server's answer; the same cost is then gone on both
		// sides.
		Assert.True(RunUntil(() => handyman.isWorking()));
		Assert.Equal(1000 - cost, MUser.getInstance().Money);
		Assert.Equal(1000 - cost, ServerUser().Money);
		// While repairing, skip buttons show both in the stamina area and on the HUD's car status.
		Assert.True(Go(modal, "StaminaCont/SkipButton").activeSelf);
		Assert.False(Go(modal, "StaminaCont/Button").activeSelf);
		Assert.True(UI("HUD/TopRightButtonWrapper/_2CarStatusWrapper/skipButton").activeSelf);
	}

	[Fact]
	public void SkippingTheRepairPaysCreditsAndRestoresTheCar()
	{
		StartGame();
		// An engine at 40 makes a long repair, so the skip is still available when it is clicked.
		OnServer(u => u.Components["Engine"].Condition = 40);
		EnterGarage();
		GameObject modal = OpenComponents("Engine");
		Click(Go(modal, "StaminaCont/Button"));
		EngineLoop.Frame();
		Click(Go(ModalManager.getInstance().getLast().gameObject, "Button"));
		MHandyMan handyman = ChiefMechanic.getInstance().getHandyman();
		Assert.True(RunUntil(() => handyman.isWorking()));
		int credits = MUser.getInstance().Credits;
		// The skip cost is read from the current car while it is still damaged.
		int skip = ChiefMechanic.getInstance().getCurrentCar().getRepairSkipCost();
		Assert.Equal(Utils.formatCurrency(skip, 0), Text(modal, "StaminaCont/SkipButton/LabelMoney"));

		Click(Go(modal, "StaminaCont/SkipButton"));
		Assert.True(RunUntil(() => !handyman.isWorking()));
		Assert.Equal(credits - skip, MUser.getInstance().Credits);
		Assert.Equal(credits - skip, ServerUser().Credits);
		Assert.True(ChiefMechanic.getInstance().getCurrentCar().isMaxCondition());
		// After the skip every part of the car on the server stands at 100 or more.
		Assert.True(ServerUser().Car.All(c => c.Condition >= 100));
		Assert.Equal("100%", Text(modal, "StaminaCont/labelEnergyValue"));
		Assert.True(Go(modal, "StaminaCont/Button").activeSelf);
	}

	[Fact]
	public void ARepairRestoresTheConditionWhenItsTimeIsUp()
	{
		StartGame();
		// All parts at 99.9 keep the repair short enough for the 15 s wait below.
		OnServer(u => { foreach (GameServer.Component c in u.Car) c.Condition = 99.9; });
		EnterGarage();
		int money = MUser.getInstance().Money;
		GameObject modal = OpenComponents("Engine");
		Click(Go(modal, "StaminaCont/Button"));
		EngineLoop.Frame();
		Click(Go(ModalManager.getInstance().getLast().gameObject, "Button"));
		MHandyMan handyman = ChiefMechanic.getInstance().getHandyman();
		Assert.True(RunUntil(() => handyman.isWorking()));
		// The charge is read as the drop in money, not computed, and is checked once more against
		// the server at the end.
		int cost = money - MUser.getInstance().Money;
		// Once some progress exists, the progress bar shows a timing label given in seconds.
		Assert.True(RunUntil(() => handyman.getWorkingPercentage() > 0f, 5f));
		Assert.True(Go(modal, "StaminaCont/EnergyProgressBar/timing").activeSelf);
		Assert.EndsWith("s", Text(modal, "StaminaCont/EnergyProgressBar/timing"));

		Assert.True(RunUntil(() => !handyman.isWorking(), 15f));
		Assert.True(ChiefMechanic.getInstance().getCurrentCar().isMaxCondition());
		// The repair reaches both the current car and the possible car that the modal plans on.
		Assert.True(ChiefMechanic.getInstance().getPossibleCar().isMaxCondition());
		Assert.Equal(Translate.l("car.repaired"), handyman.Alerts.Last());
		Assert.Equal("100%", Text(modal, "StaminaCont/labelEnergyValue"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CompleteNotification>());
		RunFor(1f);
		// A second after the end, the server has cleared RepairEnd and has charged only the one
		// repair.
		Assert.Equal(0, ServerUser().RepairEnd);
		Assert.Equal(money - cost, ServerUser().Money);
	}

	// ------------------------------------------------------------------ car and liveries

	[Fact]
	public void TheCarShowsTheEquippedLiveryAndTheDriversSchool()
	{
		StartGame();
		// The driver's school is changed on the server; OnServer's re-login brings it to the
		// client.
		OnServer(u => u.Driver.School = (int)MDriver.Schools.Dragon);
		// The livery is set on the client's current car before entering, so the garage builds the
		// car from it.
		ChiefMechanic.getInstance().CurrentCar.CurrentLivery = new MCarLivery { id = 2, model = 1, texture = 2, selectedColorIndex = 1 };
		EnterGarage();
		VehicleV3 car = UnityEngine.Object.FindObjectOfType<VehicleV3>();
		// Model 1 makes Hull1 visible and hides Hull0; texture 2 loads the livery_2 texture.
		Assert.Equal(1, car.hullModel);
		Assert.True(Go(car.gameObject, "Hull1").activeSelf);
		Assert.False(Go(car.gameObject, "Hull0").activeSelf);
		Assert.Equal("livery_2", car.hullMaterial.mainTexture.name);
		Assert.Equal(Utils.HexToColor(MCarLivery.colorValues[4]), car.color);
		Assert.False(car.brakeLightsOn);
		// The Dragon school picks the dragon nose and wing parts and hides the tiger ones.
		Assert.True(Go(car.gameObject, "muso_dragon").activeSelf);
		Assert.False(Go(car.gameObject, "muso_tiger").activeSelf);
		Assert.True(Go(car.gameObject, "alettone_dragon").activeSelf);
		Assert.False(Go(car.gameObject, "alettone_tiger").activeSelf);
		Assert.Equal("body_1", Go(car.gameObject, "muso_dragon").GetComponent<Renderer>().materials[0].mainTexture.name);
		// The livery panel stays hidden until the car is selected.
		Assert.False(UI("LiveryPanel").activeSelf);
	}

	[Fact]
	public void TheLiveryStripScrollsAndPreviewsEachLivery()
	{
		StartGame();
		GarageCameraManager cam = EnterGarage();
		LiveryManager shop = OpenShop();
		VehicleV3 car = shop.car;
		// The shop opens on the equipped livery, Tiger, with no colour selector; after 2.2 s the
		// camera is in the free view.
		Assert.Equal("Tiger", shop.titleLabel.text);
		Assert.False(shop.colorSelector.activeSelf);
		EngineLoop.RunFor(2.2f);
		Assert.True(cam.isFullViewEnabled());

		// A drag past half a button snaps to the next livery: Flame, on sale.
		Drag(shop, -150f);
		Assert.Equal("Flame", shop.titleLabel.text);
		Assert.Equal(1, car.hullTexture);
		Assert.Equal("livery_1", car.hullMaterial.mainTexture.name);
		Assert.True(shop.buyButton.gameObject.activeSelf);
		Assert.True(shop.buyButton.isEnabled);
		Assert.False(shop.equipButton.gameObject.activeSelf);
		// Flame costs 10 credits, shown on the buy button, and its colour selector shows swatch 1
		// in colorValues[1].
		Assert.Equal(Utils.formatCurrency(10, 0), Text(shop.buyButton.gameObject, "Label"));
		Assert.Equal(Translate.l("garage.shop.buyLivery"), shop.infoLabel.text);
		Assert.True(shop.colorSelector.activeSelf);
		Assert.Equal(Utils.HexToColor(MCarLivery.colorValues[1]), shop.swatches[1].color);

		// A short drag falls back; two more reach Storm, locked below league F4.
		Drag(shop, -80f);
		Assert.Equal("Flame", shop.titleLabel.text);
		Drag(shop, -220f);
		Drag(shop, -220f);
		Assert.Equal("Storm", shop.titleLabel.text);
		// Storm shows a locked icon with the league it needs, and its buy button is disabled.
		Assert.True(shop.lockedIcon.activeSelf);
		Assert.Equal("F4", Text(shop.lockedIcon, "Label"));
		Assert.False(shop.buyButton.isEnabled);
		Assert.Equal(Translate.l("garage.shop.requiredLeague") + " F4", shop.infoLabel.text);

		// Back the other way, past the school livery to the end of the strip.
		Drag(shop, 220f);
		Drag(shop, 220f);
		Drag(shop, 220f);
		// Three drags back from Storm pass the livery between Storm and Flame, then Flame itself,
		// and stop on Tiger; one more reaches Crown at the end of the strip.
		Assert.Equal("Tiger", shop.titleLabel.text);
		Drag(shop, 220f);
		Assert.Equal("Crown", shop.titleLabel.text);
	}

	[Fact]
	public void BuyingALiveryPaysCreditsAndOwnsIt()
	{
		StartGame();
		EnterGarage();
		LiveryManager shop = OpenShop();
		// A drag of -220 moves exactly one livery from Tiger, to Flame, which has id 1.
		Drag(shop, -220f);
		int credits = MUser.getInstance().Credits;
		// Recorded events are cleared so the check below only sees this purchase.
		AmazonInsights.recordedEvents.Clear();

		Click(shop.buyButton.gameObject);
		// The purchase waits for the server's answer before the client's credits drop by 10.
		Assert.True(RunUntil(() => MUser.getInstance().Credits == credits - 10));
		Assert.Contains(1, ServerUser().OwnedLiveries);
		Assert.Equal(credits - 10, ServerUser().Credits);
		Assert.True(LiveryManager.getLiveryById(1).owned);
		Assert.False(shop.buyButton.gameObject.activeSelf);
		Assert.True(shop.equipButton.gameObject.activeSelf);
		Assert.True(shop.equipButton.isEnabled);
		Assert.Equal(Translate.l("garage.shop.alreadyOwned"), shop.infoLabel.text);
		// Once owned, the livery's strip button no longer shows its coin icon.
		Assert.False(Go(ButtonOf(shop, 1), "Coin").activeSelf);
		Assert.Contains(AmazonInsights.recordedEvents, e => e.Key == "boughtLivery" && e.Value.Value == "Flame");
	}

	// Short of credits (on the device or on the server) opens the store instead.
	[Fact]
	public void BuyingALiveryIsRefusedWhenCreditsAreShort()
	{
		StartGame();
		// 5 credits are less than Flame's 10, so the device refuses on its own.
		OnServer(u => u.Credits = 5);
		GarageCameraManager cam = EnterGarage();
		LiveryManager shop = OpenShop();
		Drag(shop, -220f);
		Click(shop.buyButton.gameObject);
		EngineLoop.Frame();
		Assert.NotNull(ModalManager.getInstance().getModal("buyModal"));
		// The store hides the shop; closing the store brings the shop back on the same livery and,
		// after 2.2 s, the camera back into the free view.
		Assert.False(shop.gameObject.activeSelf);
		TapClose(ModalManager.getInstance().getLast());
		EngineLoop.Frame();
		Assert.True(shop.gameObject.activeSelf);
		Assert.Equal("Flame", shop.titleLabel.text);
		EngineLoop.RunFor(2.2f);
		Assert.True(cam.isFullViewEnabled());

		// The device still counts 30 credits, the server 5: the server refuses.
		MUser.getInstance().Credits = 30;
		// With 30 on the device the local check passes and the request is sent; the server's
		// refusal then hides the shop and opens the store.
		Click(shop.buyButton.gameObject);
		Assert.True(RunUntil(() => !shop.gameObject.activeSelf));
		Assert.NotNull(ModalManager.getInstance().getModal("buyModal"));
		Assert.DoesNotContain(1, ServerUser().OwnedLiveries);
		Assert.False(LiveryManager.getLiveryById(1).owned);
		// Closing the store shows the shop again, as after the device's own refusal.
		TapClose(ModalManager.getInstance().getLast());
		EngineLoop.Frame();
		Assert.True(shop.gameObject.activeSelf);
	}

	[Fact]
	public void EquippingALiveryAndAColourSavesThemAndRecoloursTheCar()
	{
		StartGame();
		EnterGarage();
		LiveryManager shop = OpenShop();
		Drag(shop, -220f);
		Click(shop.buyButton.gameObject);
		// The wait lasts until the purchase is done and the buy button has given way to equip.
		Assert.True(RunUntil(() => !shop.buyButton.gameObject.activeSelf));
		MQRCar car = ChiefMechanic.getInstance().CurrentCar;

		// A swatch click only tries the colour on the displayed car; nothing is saved until equip.
		Click(Swatch(shop, 2));
		Assert.Equal(Utils.HexToColor(MCarLivery.colorValues[2]), shop.car.color);
		Assert.True(shop.equipButton.isEnabled);
		// Equip writes the livery and colour to the current car, the possible car and PlayerPrefs,
		// then disables itself because nothing differs any more.
		Click(shop.equipButton.gameObject);
		Assert.Equal(1, car.CurrentLivery.id);
		Assert.Equal(2, car.CurrentLivery.selectedColorIndex);
		Assert.Equal(1, ChiefMechanic.getInstance().PossibleCar.CurrentLivery.id);
		Assert.Equal(1, PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryId, -1));
		Assert.Equal(2, PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryColor, -1));
		Assert.False(shop.equipButton.isEnabled);

		// A colour only tried on is dropped when the shop is left.
		Click(Swatch(shop, 0));
		Assert.Equal(Color.white, shop.car.color);
		// Clicking the car again closes the shop, and the car returns to the saved colour 2.
		Click(GameObject.Find("CarBuilding"));
		Assert.False(shop.gameObject.activeSelf);
		Assert.Equal(2, car.CurrentLivery.selectedColorIndex);
		Assert.Equal(2, PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryColor, -1));
		Assert.Equal(Utils.HexToColor(MCarLivery.colorValues[2]), shop.car.color);
	}

	// ------------------------------------------------------------------ rules

	[Fact]
	public void CarStatsFollowItsComponentsSkills()
	{
		// A new car built with its default components, with no scene and no server.
		MQRCar car = new MQRCar();
		Assert.Equal(14.5f, car.getTotalWeight(), 3);
		Assert.Equal(30f + 8.6275f + 2.465f + 1.2325f, car.getMaxSpeed(), 3);
		Assert.Equal(5f + 145f * 9f * 0.3f / 1000f + 14.5f * 9f * 0.6f / 100f + 14.5f * 0.1f * 9f / 100f, car.getMaxAcceleration(), 3);
		Assert.Equal(14.5f * 0.25f + 14.5f * 0.25f + 14.5f * 0.5f, car.getReliability(), 3);

		// Cached until resetSkills; a top engine reaches at most MAX_SPEED.
		float speed = car.getMaxSpeed();
		car.getEngine().setSkillLevel("power", MSkill.MAX_LEVEL);
		Assert.Equal(speed, car.getMaxSpeed());
		car.resetSkills();
		Assert.True(car.getMaxSpeed() > speed);
		// All skills of the three types are set to the top level, so speed and reliability reach
		// their caps.
		foreach (MQRComponent.CompType t in new[] { MQRComponent.CompType.Chassis, MQRComponent.CompType.Engine, MQRComponent.CompType.Tyres }) {
			foreach (MSkill s in car.getComponentByType(t).getSkills().Values) s.setLevel(MSkill.MAX_LEVEL);
		}
		car.resetSkills();
		Assert.Equal(MQRCar.MAX_SPEED, car.getMaxSpeed());
		Assert.Equal(MQRCar.MAX_REL, car.getReliability());

		// Regulations: an engine set for speed gains on straights and loses acceleration in bends.
		MQRCar tuned = new MQRCar();
		float straight = tuned.getAvgSpeedTrack(0f), bendsAcc = tuned.getAvgAccTrack(100f);
		// 50 is the top of the regulation range, as mapRegUIToValue maps 1 to 50.
		tuned.setEngine_regulation(50);
		Assert.True(tuned.getAvgSpeedTrack(0f) > straight);
		Assert.True(tuned.getAvgAccTrack(100f) < bendsAcc);
		Assert.True(tuned.getReliabilityConf() < tuned.getReliability());
		// The JSON lists every regulation, with the unset ones at 0.
		Assert.Equal("{\"aerodynamic_reg\":0,\"engine_reg\":50,\"tyres_reg\":0,\"driver_beh\":0}", tuned.getRegJson());
	}

	[Fact]
	public void CarConditionSetsTheRepairCostTimeAndSkip()
	{
		MQRCar car = new MQRCar();
		// At full condition the repair costs nothing and the skip costs nothing.
		car.setMaxCondition();
		Assert.True(car.isMaxCondition());
		Assert.Equal(0, car.getRepairCost());
		Assert.Equal(0, car.getRepairSkipCost());

		car.getAero().Condition = 70;
		// With the other parts at 100, an aero part at 70 gives 90, which fits the mean of the
		// three parts: (70 + 100 + 100) / 3 = 90.
		Assert.Equal(90f, car.getCondition());
		Assert.Equal(0.9f, car.getConditionPerc(), 4);
		Assert.Equal(450, car.getRepairCost());
		Assert.Equal(600, car.getRepairTime());
		Assert.Equal(3, car.getRepairSkipCost());
		Assert.False(car.isPoorCondition());

		car.getAero().Condition = 10;
		car.getEngine().Condition = 0;
		car.getTyre().Condition = 0;
		Assert.True(car.isPoorCondition());
		// From a mean of (10 + 0 + 0) / 3, about 3.3, the result is 50 and not 53.3, so
		// repairConditionPerc brings the car to that share of full condition.
		car.repairConditionPerc(0.5f);
		Assert.Equal(50f, car.getCondition());
		// The clone is separate: bringing the copy to full leaves the original at 50.
		MQRCar copy = car.Clone();
		copy.setMaxCondition();
		Assert.Equal(50f, car.getCondition());
	}

	[Fact]
	public void CarLiveryIsKeptAndSentWithTheCarsParts()
	{
		MQRCar car = new MQRCar();
		// Setting CurrentLivery also writes its id to PlayerPrefs.
		car.CurrentLivery = new MCarLivery { id = 4, model = 1, texture = 4, selectedColorIndex = 1 };
		Assert.Equal(4, PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryId, -1));

		// A new car reads the saved livery back, so its parts list JSON sends livery_id 4 and its
		// livery keeps colour index 1 and texture 4.
		MQRCar restored = new MQRCar();
		// The aero id is set on the first car only, and only that car's JSON carries aero_id 11.
		car.getAero().Id = 11;
		LitJson.JsonData sent = LitJson.JsonMapper.ToObject(restored.getClistJson());
		Assert.Equal(4, (int)sent["livery_id"]);
		Assert.Equal(1, restored.CurrentLivery.selectedColorIndex);
		Assert.Equal(4, restored.CurrentLivery.texture);
		Assert.Equal(11, (int)LitJson.JsonMapper.ToObject(car.getClistJson())["aero_id"]);
	}

	[Fact]
	public void SkillValueCostAndTimeFollowItsLevel()
	{
		MSkill power = new MSkill("power", 5);
		Assert.Equal(325f, power.getValue());
		Assert.Equal(0.25f, power.getLevelPercentage());
		// At level 5 the engine's time is 12 squared, 144.
		Assert.Equal(12f * 12f, power.getTime(MQRComponent.CompType.Engine));
		// The asserted costs fit 20 raised to the level share times a factor for each type:
		// 20^0.25 × 3000 for the engine at level 5 (share 0.25), and 20^0.5 × 1000 = 4472.1,
		// floored to 4472, for tyres at level 10, against 1300 for the chassis.
		Assert.Equal(Mathf.Floor(Mathf.Pow(20f, 0.25f) * 3000f), power.getCost(MQRComponent.CompType.Engine));
		MSkill weight = new MSkill("weight", 10);
		Assert.Equal(4472f, weight.getCost(MQRComponent.CompType.Tyres));
		Assert.Equal(Mathf.Floor(Mathf.Pow(20f, 0.5f) * 1300f), weight.getCost(MQRComponent.CompType.Chassis));

		// Level 0 is raised to 1; level 25 gives 1000 for power.
		power.setLevel(0);
		Assert.Equal(1, power.Level);
		power.setLevel(25);
		Assert.Equal(1000f, power.getValue());
	}

	[Fact]
	public void ComponentLevelUpgradeCostAndUpgradeFollowItsSkills()
	{
		MQREngine engine = new MQREngine();
		MQRComponent next = engine.Clone().upgradeSimple();
		Assert.Equal(2, next.getSkillByName("power").Level);
		Assert.Equal(2, next.getSkillByName("weight").Level);
		Assert.Equal(1, engine.getSkillByName("power").Level);
		// The upgrade costs the sum of the new skills' own costs, and its time is the sum of their
		// times.
		int cost = (int)(new MSkill("power", 2).getCost(MQRComponent.CompType.Engine) + new MSkill("weight", 2).getCost(MQRComponent.CompType.Engine));
		Assert.Equal(cost, next.getUpgradeCost(engine));
		Assert.Equal((int)(new MSkill("power", 2).getTime(MQRComponent.CompType.Engine) + new MSkill("weight", 2).getTime(MQRComponent.CompType.Engine)), next.getUpgradeTime(engine));
		// The same skills cost nothing, and a component of another type gives int.MaxValue.
		Assert.Equal(0, engine.getUpgradeCost(engine.Clone()));
		Assert.Equal(int.MaxValue, new MQRTyre().getUpgradeCost(engine));

		// Uneven skills: only the lowest rises, until the average reaches the next level.
		engine.setSkillLevel("power", 4);
		// Power 4 with weight 1 gives level 2, which fits the floor of (4 + 1) / 2 = 2.5;
		// upgradeSimple then raises only weight, to 2, and (4 + 2) / 2 = 3 gives level 3.
		Assert.Equal(2, engine.getLevel());
		engine.upgradeSimple();
		Assert.Equal(4, engine.getSkillByName("power").Level);
		Assert.Equal(2, engine.getSkillByName("weight").Level);
		Assert.Equal(3, engine.getLevel());

		// The upgrade takes skills, id and name, never the condition; the same skills are the same part.
		next.Condition = 40;
		next.Id = 9;
		// After the upgrade the engine keeps its own condition of 85, not the 40 set on next.
		engine.upgradeFrom(next);
		Assert.Equal(9, engine.Id);
		Assert.Equal(85f, engine.Condition);
		Assert.True(engine.sameComponent(next));
		Assert.False(engine.sameComponent(new MQRTyre()));

		// Repair: 45 a point at level 1, more at higher levels; regulations map 0..1 to -50..50.
		MQRTyre tyre = new MQRTyre();
		// At 45 a point, 675 is 15 points missing from 100; the repair time of 900 is 60 s for
		// each of those points.
		Assert.Equal(675, tyre.getRepairCost());
		Assert.Equal(900, tyre.getRepairTime());
		tyre.setSkillLevel("grip", 10);
		tyre.setSkillLevel("weight", 10);
		// At level 10 the repair cost grows with the base-20 logarithm of the level.
		Assert.Equal(Mathf.FloorToInt(Mathf.Log(10, 20) * 300f * 15f), tyre.getRepairCost());
		// Regulations map linearly: 0.75 × 100 − 50 = 25, and 25 maps back to 0.75.
		Assert.Equal(25, MQRComponent.mapRegUIToValue(0.75f));
		Assert.Equal(0.75f, MQRComponent.mapRegValueToUi(25));
	}

	// ------------------------------------------------------------------ set-up

	/// <summary>Starts the game at the splash: a new account on the server stand-in, then the main menu.</summary>
	void StartGame()
	{
		Assert.NotNull(GameTest.ServerStandIn);
		Application.LoadLevel("splash");
		// 30 s covers the splash, the login and the load of the main menu.
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 30f), "main menu not reached");
	}

	/// <summary>The player's account on the server stand-in.</summary>
	static GameServer.User ServerUser()
	{
		// Single fails unless exactly one server user has the client's id, so this only works
		// after the login.
		return GameTest.ServerStandIn.Game.Users.Single(u => u.Id == MUser.getInstance().Id);
	}

	/// <summary>Changes the account on the server (as a race or another device would), then logs in again as the game does after a pause.</summary>
	void OnServer(Action<GameServer.User> change)
	{
		// The change goes straight into the server's record, and the client does not see it until
		// the next login.
		change(ServerUser());
		bool done = false;
		// The callback sets done; without the wait, the test would go on with the client's stale
		// data.
		global::Server.getInstance().login(() => done = true, false);
		Assert.True(RunUntil(() => done), "login failed");
	}

	/// <summary>Goes to the garage as HQ does and lets the camera's fly-in end.</summary>
	GarageCameraManager EnterGarage()
	{
		// The scene change goes through the menu manager, the same route HQ uses.
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.garage);
		Assert.True(RunUntil(() => Application.loadedLevelName == "garage", 5f), "garage not loaded");
		// 2.5 s let the camera's fly-in end; the cast holds only while the garage camera is the
		// menu camera.
		EngineLoop.RunFor(2.5f);
		return (GarageCameraManager)MenuCameraManager.getInstance();
	}

	/// <summary>Selects a component's slot and opens its details: the components modal on that tab.</summary>
	GameObject OpenComponents(string slot)
	{
		// The slot is found by its object name, then opened by the same details button that
		// ComponentSlotOffersItsDetailsAndUpgrade uses.
		Click(GameObject.Find(slot));
		Click(Bottom().transform.FindChild("1BuildingDetailsButton").gameObject);
		EngineLoop.Frame();
		Assert.Equal("componentmain", ModalManager.getInstance().getLast().id);
		return ComponentModalMain.getInstance().gameObject;
	}

	/// <summary>Plans one more level of the row's skill and confirms and starts the upgrade.</summary>
	void StartUpgrade(GameObject modal, string row)
	{
		// The type is read before the clicks so the wait watches the mechanic of this tab; the
		// plan must be affordable or the wait fails.
		MQRComponent.CompType type = ComponentModalMain.getInstance().selectedComponent.getType();
		Click(Go(modal, "CompSkillCont/" + row + "/PlusButton"));
		Click(Go(modal, "UpgradeContent/Button"));
		EngineLoop.Frame();
		Click(Go(ModalManager.getInstance().getLast().gameObject, "Button"));
		Assert.True(RunUntil(() => ChiefMechanic.getInstance().getMechanicByType(type).isWorking()), "upgrade not started");
	}

	/// <summary>Selects the car: the livery shop opens on the equipped livery.</summary>
	LiveryManager OpenShop()
	{
		// Clicking the car opens the shop; the frame lets it become active before it is looked up.
		Click(GameObject.Find("CarBuilding"));
		EngineLoop.Frame();
		LiveryManager shop = UnityEngine.Object.FindObjectOfType<LiveryManager>();
		Assert.NotNull(shop);
		return shop;
	}

	/// <summary>A finger on a livery of the strip drags it by dx (UI units) and lifts; the strip snaps.</summary>
	static void Drag(LiveryManager shop, float dx)
	{
		// The first livery button serves as the finger, since dragging any button drags the whole
		// strip.
		GameObject finger = shop.grid.GetComponentInChildren<LiveryButton>().gameObject;
		finger.SendMessage("OnPress", true);
		finger.SendMessage("OnDrag", new Vector2(dx, 0f));
		EngineLoop.Frame();
		finger.SendMessage("OnPress", false);
		// Releasing starts the snap; one second lets it end and the preview update.
		EngineLoop.RunFor(1f);
	}

	/// <summary>The strip's button of a livery.</summary>
	static GameObject ButtonOf(LiveryManager shop, int liveryId)
	{
		// Single fails unless the strip holds exactly one button for the id.
		return shop.grid.GetComponentsInChildren<LiveryButton>().Single(b => b.livery.id == liveryId).gameObject;
	}

	static GameObject Swatch(LiveryManager shop, int slot)
	{
		// The click goes to the swatch sprite's parent object.
		return shop.swatches[slot].transform.parent.gameObject;
	}

	static void RunFor(float seconds)
	{
		// The condition is never true, so RunUntil runs for the whole time and its result is
		// ignored.
		RunUntil(() => false, seconds);
	}

	static GameObject Bottom()
	{
		return UI("ButtonsPanel/BottomButtonWrapper");
	}

	static GameObject UI(string path)
	{
		// The leading slash makes Find look only at the top-level UI Root object.
		return Go(GameObject.Find("/UI Root"), path);
	}

	static GameObject Go(GameObject root, string path)
	{
		Transform t = root.transform.FindChild(path);
		// Asserting with the path and the root's name makes a missing object fail with a clear
		// message instead of a null reference.
		Assert.True(t != null, "no " + path + " under " + root.name);
		return t.gameObject;
	}

	static string Text(GameObject root, string path)
	{
		// The object at the path must carry a UILabel.
		return Go(root, path).GetComponent<UILabel>().text;
	}

	static void Click(GameObject go)
	{
		// SendMessage calls every OnClick handler on the object directly, with no touch or hit
		// test in between.
		go.SendMessage("OnClick");
	}
}
