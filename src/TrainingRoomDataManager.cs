/*
 * Shows the scout's current driver in the training room. Awake caches the driver reference, and
 * Start applies the material for the driver's school and fills the floating skill and data panel
 * with its level progress bar. refreshDriver can be called again, but it reuses the driver cached
 * in Awake.
 */
using common.model;
using UnityEngine;

public class TrainingRoomDataManager : MonoBehaviour {

	//for instance method
	private static TrainingRoomDataManager instance = null;
	
	public static TrainingRoomDataManager getInstance() {
		return instance;
	}

	private MDriver currentDriver;

	public FinderBaseClass FloatingSkillsRoot;
	public GameObject DriverMesh;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		currentDriver = MTalentScout.getInstance().getDriver();
	}
	
	void OnDestroy() {
		instance = null;
	}

	// Use this for initialization
	void Start () {
		refreshDriver();
	}
	
	public void refreshDriverSkin() {
		DriverMesh.renderer.material = CompDriverParameters.getDriverMaterialBySchool(currentDriver.School);
	}

	public void refreshSkills() {
		Utils.refreshDriverSkills(FloatingSkillsRoot, string.Empty, currentDriver);
        Utils.refreshDriverData(FloatingSkillsRoot, string.Empty, currentDriver);
		// The bar takes the driver's training percentage toward the next level directly as its
		// value.
		FloatingSkillsRoot.getProgress("DataContainer/LevelProgBar").value = currentDriver.getNextLevelTrainingPercentage();
		
	}

	public void refreshDriver() {
		//update skin
		refreshDriverSkin();
		//update skills
		refreshSkills();
	}

}
