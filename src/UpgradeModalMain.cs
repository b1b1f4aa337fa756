/*
 * Fills an upgrade dialog that compares a before state with an after state for one of five kinds
 * of work: training or hiring a driver, upgrading a building, and upgrading or repairing a car
 * component. The public fields set the kind and its cost, and initContent then picks the logo,
 * character picture, character name and button text, and shows one pair of skill panels. One of
 * setDrivers, setComponents, setCars or setBuilding supplies the two models and writes their
 * values into panels. The setter must match the type, since each one writes into panels that only
 * certain types show. setUpgradeButtonComponent swaps the behaviour on the button.
 */
using common.model;
using UnityEngine;

public class UpgradeModalMain : FinderBaseClass
{
	public MDriver.Schools driverSchool;
	
	public MQRComponent.CompType compType;
	
	public UpgradeModalMain.UpgradeType type;
	
	public Object BeforeObj;
	
	public Object AfterObj;
	
	public float TurboDollar;

	public float time;

	private MDriver currentDriver;

	private MDriver nextDriver;

	private MQRComponent currentComponent;

	private MQRComponent nextComponent;

	private MQRCar currentCar;

	private MQRCar nextCar;

	private MBuilding currentBuilding;

	private MBuilding nextBuilding;

	public T setUpgradeButtonComponent<T>() where T : MonoBehaviour
	{
		// GetComponent<MonoBehaviour> returns the first behaviour on the button, so only that one
		// is removed. Destroy takes effect at the end of the frame, so for the rest of this frame
		// the old behaviour and the new T are both present.
		MonoBehaviour component = this.getGO("Button").GetComponent<MonoBehaviour>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		return this.getGO("Button").AddComponent<T>();
	}

	public void initContent()
	{
		// time is formatted as seconds and TurboDollar with zero decimal places, so both must be
		// set before this call.
		this.getLabel("TimingPriceCont/__timeLabel").text = Utils.formatTimeSeconds(this.time);
		this.getLabel("TimingPriceCont/__priceLabel").text = Utils.formatCurrency(this.TurboDollar, 0);
		string logoSprite = string.Empty;
		string buttonText = Translate.l("component.upgrade");
		Texture2D characterTexture = null;
		string characterName = string.Empty;
		bool showDoubleSkill = false;
		bool showDriverSkill = false;
		// Both objects are reset here so a dialog reused after a repair does not keep the repair
		// sprites; only the RepairComponent case flips them.
		this.getGO("repairSpritesContent").SetActive(false);
		this.getGO("arrowUpgradeSprite").SetActive(true);
		// The defaults above stay for any case that leaves them alone. Building keeps the upgrade
		// button text, and a value outside the switch keeps an empty logo, no picture and an empty
		// name.
		switch (this.type)
		{
		case UpgradeModalMain.UpgradeType.TrainigDriver:
			logoSprite = "upgrade_driver";
			characterName = Translate.l("trainer");
			switch (this.driverSchool)
			{
			case MDriver.Schools.Tiger:
				characterTexture = (Texture2D)Resources.Load("Textures/characters/char_tiger_boss");
				// The name is the translated trainer word, a space and the translated school. Any
				// other school leaves the picture null and the name as just the trainer word.
				characterName = characterName + " " + Translate.l("school.tiger");
				break;
			case MDriver.Schools.Dragon:
				characterTexture = (Texture2D)Resources.Load("Textures/characters/char_dragon_boss");
				characterName = characterName + " " + Translate.l("school.dragon");
				break;
			case MDriver.Schools.Eagle:
				characterTexture = (Texture2D)Resources.Load("Textures/characters/char_eagle_boss");
				characterName = characterName + " " + Translate.l("school.eagle");
				break;
			case MDriver.Schools.Jaguar:
				characterTexture = (Texture2D)Resources.Load("Textures/characters/char_jaguar_boss");
				characterName = characterName + " " + Translate.l("school.jaguar");
				break;
			}
			buttonText = Translate.l("trainingDriver.label.startTraining");
			break;
		case UpgradeModalMain.UpgradeType.Building:
			logoSprite = "upgrade_building";
			characterTexture = (Texture2D)Resources.Load("Textures/characters/char_worker");
			characterName = Translate.l("builder");
			break;
		case UpgradeModalMain.UpgradeType.RepairComponent:
			characterTexture = (Texture2D)Resources.Load("Textures/characters/char_mechanic");
			this.getGO("repairSpritesContent").SetActive(true);
			this.getGO("arrowUpgradeSprite").SetActive(false);
			buttonText = Translate.l("component.repair");
			characterName = Translate.l("mechanic");
			logoSprite = "upgrade_car";
			break;
		case UpgradeModalMain.UpgradeType.UpgradeComponent:
			characterTexture = (Texture2D)Resources.Load("Textures/characters/char_eng");
			showDoubleSkill = true;
			buttonText = Translate.l("component.upgrade");
			characterName = Translate.l("engineer");
			switch (this.compType)
			{
			case MQRComponent.CompType.Engine:
				logoSprite = "upgrade_engine";
				break;
			case MQRComponent.CompType.Chassis:
				logoSprite = "upgrade_chassis";
				break;
			case MQRComponent.CompType.Tyres:
				logoSprite = "upgrade_tyres";
				break;
			}
			break;
		case UpgradeModalMain.UpgradeType.HiringDriver:
			logoSprite = "upgrade_talent";
			characterTexture = (Texture2D)Resources.Load("Textures/characters/char_talent_scout");
			characterName = Translate.l("talentScout");
			showDriverSkill = true;
			buttonText = Translate.l("talentScout.label.hireDriver");
			break;
		}
		this.getLabel("Button/Label").text = buttonText;
		this.getTexture("character").mainTexture = characterTexture;
		this.getLabel("characterName").text = characterName;
		this.getSprite("_upgradingLogoBefore").spriteName = logoSprite;
		this.getSprite("_upgradingLogoAfter").spriteName = logoSprite;
		this.getGO("DoubleSkillAfter").SetActive(showDoubleSkill);
		this.getGO("DoubleSkillBefore").SetActive(showDoubleSkill);
		// One panel pair is shown at a time: Double for UpgradeComponent, Driver for HiringDriver,
		// and Single for training, building and repair, which is where refreshDriversSkill,
		// refreshBuildings and refreshCarCondition write.
		this.getGO("SingleSkillAfter").SetActive(!showDoubleSkill && !showDriverSkill);
		this.getGO("SingleSkillBefore").SetActive(!showDoubleSkill && !showDriverSkill);
		this.getGO("DriverSkillAfter").SetActive(showDriverSkill);
		this.getGO("DriverSkillBefore").SetActive(showDriverSkill);
	}

	private void refreshDriversSkill()
	{
		// Only hiring and training write anything here. For hiring, both drivers fill the full
		// driver panels; for training, only the levels go into the single panels, e.g. level 4
		// before and 5 after.
		if (this.type == UpgradeModalMain.UpgradeType.HiringDriver)
		{
			this.getLabel("DriverSkillBefore/nameLabel").text = this.currentDriver.Name + " " + this.currentDriver.Surname;
			// Adding string.Empty turns the numeric age into text through string concatenation.
			this.getLabel("DriverSkillBefore/ageValueLabel").text = string.Empty + this.currentDriver.Age;
			this.getLabel("DriverSkillBefore/LevelLabel").text = Translate.l("driver.level") + " " + this.currentDriver.Level;
			this.getLabel("DriverSkillBefore/schoolValueLabel").text = this.currentDriver.School.ToString();
			this.getSprite("DriverSkillBefore/driver_mini_sprite").spriteName = CompDriverParameters.getDriverImageSpriteName(this.currentDriver.School, true);
			this.getLabel("DriverSkillAfter/nameLabel").text = this.nextDriver.Name + " " + this.nextDriver.Surname;
			this.getLabel("DriverSkillAfter/ageValueLabel").text = string.Empty + this.nextDriver.Age;
			this.getLabel("DriverSkillAfter/LevelLabel").text = Translate.l("driver.level") + " " + this.nextDriver.Level;
			this.getLabel("DriverSkillAfter/schoolValueLabel").text = this.nextDriver.School.ToString();
			this.getSprite("DriverSkillAfter/driver_mini_sprite").spriteName = CompDriverParameters.getDriverImageSpriteName(this.nextDriver.School, true);
		}
		else if (this.type == UpgradeModalMain.UpgradeType.TrainigDriver)
		{
			this.getLabel("SingleSkillBefore/Label").text = Translate.l("driver.level") + " " + this.currentDriver.Level;
			this.getLabel("SingleSkillAfter/Label").text = Translate.l("driver.level") + " " + this.nextDriver.Level;
		}
	}

	public void setDrivers(MDriver curr, MDriver next)
	{
		this.currentDriver = curr;
		this.nextDriver = next;
		this.refreshDriversSkill();
	}

	private void refreshComponentSkill()
	{
		string skillName = string.Empty;
		// The skill name is used twice, as the suffix of the translation key and as the lookup key
		// on both components. An Engine therefore shows skill.power read from each component's
		// power skill, with weight as the second row.
		switch (this.currentComponent.getType())
		{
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
		this.getLabel("DoubleSkillBefore/firstSkillKey").text = Translate.l("skill." + skillName);
		this.getLabel("DoubleSkillBefore/firstSkillValue").text = this.currentComponent.getSkillByName(skillName).Level.ToString();
		this.getLabel("DoubleSkillBefore/secondSkillKey").text = Translate.l("skill.weight");
		this.getLabel("DoubleSkillBefore/secondSkillValue").text = this.currentComponent.getSkillByName("weight").Level.ToString();
		this.getLabel("DoubleSkillAfter/firstSkillKey").text = Translate.l("skill." + skillName);
		this.getLabel("DoubleSkillAfter/firstSkillValue").text = this.nextComponent.getSkillByName(skillName).Level.ToString();
		this.getLabel("DoubleSkillAfter/secondSkillKey").text = Translate.l("skill.weight");
		this.getLabel("DoubleSkillAfter/secondSkillValue").text = this.nextComponent.getSkillByName("weight").Level.ToString();
	}

	private void refreshCarCondition()
	{
		// The condition is shown with a percent sign added, so 80 before and 100 after read 80%
		// and 100%.
		this.getLabel("SingleSkillAfter/Label").text = this.nextCar.getCondition() + "%";
		this.getLabel("SingleSkillBefore/Label").text = this.currentCar.getCondition() + "%";
	}

	public void setComponents(MQRComponent curr, MQRComponent next)
	{
		this.currentComponent = curr;
		this.nextComponent = next;
		this.refreshComponentSkill();
	}

	public void setCars(MQRCar curr, MQRCar next)
	{
		this.currentCar = curr;
		this.nextCar = next;
		this.refreshCarCondition();
	}

	private void refreshBuildings()
	{
		// Both rows use the same translated prefix followed by the level, e.g. level 2 before and
		// 3 after.
		this.getLabel("SingleSkillBefore/Label").text = Translate.l("building.level") + " " + this.currentBuilding.Level;
		this.getLabel("SingleSkillAfter/Label").text = Translate.l("building.level") + " " + this.nextBuilding.Level;
	}

	public void setBuilding(MBuilding curr, MBuilding next)
	{
		this.currentBuilding = curr;
		this.nextBuilding = next;
		this.refreshBuildings();
	}

	/// <summary>
	/// Unity stores enum fields set in the Inspector by their numeric value, so inserting or
	/// reordering members changes which type existing scenes and prefabs select.
	/// </summary>
	public enum UpgradeType
	{
		TrainigDriver,
		Building,
		UpgradeComponent,
		RepairComponent,
		HiringDriver
	}
}
