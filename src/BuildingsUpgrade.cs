/*
 * Shows the 3D model and baked lightmaps that match the current level of one of three
 * MasterBuilder buildings, chosen by buildingType. Awake reserves six extra lightmap slots once
 * per scene and schedules the first SetLevel for the end of the frame. Later level changes arrive
 * through the building's finish event, which is subscribed on each start and removed once it
 * fires; that call passes true so the model bounces.
 */
using UnityEngine;
using System.Collections;
using common.model;

public class BuildingsUpgrade : FinderBaseClass
{

	public int lightMapBuildingIndex;
	public int lightMapPlaneIndex;
	public MBuilding.BuildingType buildingType;
	public string lightMapPlaneBaseString;
	public string lightMapBuildingBaseString;
	public string modelBaseString;
	public Transform buildingTransform;
	public Transform cameraTransform;
	private GameObject model;
	public GameObject basePlane;

	private MBuilding building;

	/// <summary>
	/// Number of the scene's own lightmaps before the six reserved slots are appended; -1 means the
	/// array has not yet been expanded. OnDestroy resets it.
	/// </summary>
	private static int lightMapCount = -1;
	private int level = -1;

	public bool setLevel;
	public int levelToset;

	// Use this for initialization
	void Awake ()
	{
		int lv = 1;
	
		// Only these three types assign building, and the lines below dereference it.
		if (buildingType == MBuilding.BuildingType.QRGarage) {
			building = MasterBuilder.getInstance().Garage;
		} else if (buildingType == MBuilding.BuildingType.QRGymDrivers) {
			building = MasterBuilder.getInstance().GymDriver;
		} else if (buildingType == MBuilding.BuildingType.QRScoutOffice) {
			building = MasterBuilder.getInstance().ScoutOffice;
		}
		lv = building.Level;
		
		// If the building is already working at load, its start event has passed, so the finish
		// handler is attached now.
		if (building.isWorking()) {
			building.onFinishWorkingEvent += OnFinishWorking;
		}
		building.onStartWorkingEvent += OnStartWorking;
		
		// Example: a scene with 4 lightmaps becomes an array of 10, with slots 4 to 9 holding
		// empty LightmapData; building and plane indices 0 to 5 then map to slots 4 to 9.
		if (lightMapCount == -1) {
			lightMapCount = LightmapSettings.lightmaps.Length;
					
			LightmapData[] ld = LightmapSettings.lightmaps;
			LightmapData[] ld2 = new LightmapData[lightMapCount+6];
			for (int i=0; i<ld2.Length;i++) {
				if (i < ld.Length) {
					ld2[i] = ld[i];
				} else {
					ld2[i] = new LightmapData();
				}
			}
			LightmapSettings.lightmaps = ld2;
		}
		
		// Waits one frame before the first SetLevel; ForceNotification doubles as the flag that
		// animates the model.
		StartCoroutine (AsyncSetLevel(lv, building.ForceNotification));
	}

	
	private void OnStartWorking(MWorker w) {
		building.onFinishWorkingEvent += OnFinishWorking;
	}
	
	private void OnFinishWorking(MWorker w) {
		building.onFinishWorkingEvent -= OnFinishWorking;
		SetLevel(building.Level, true);
	}
	
	IEnumerator AsyncSetLevel(int l, bool anim = false) {
		yield return new WaitForEndOfFrame ();
		SetLevel(l, anim);
	}

	public void SetLevel (int l, bool anim = false)
	{
		// A call with the current level does nothing, so nothing is reloaded unless the level
		// actually changed.
		if (l != level) {
			level = l;
			if (model != null) {
				Destroy (model);
			}
			GameObject prefab = (GameObject)Resources.Load (modelBaseString + level);
			model = (GameObject)Instantiate (prefab, buildingTransform.position, buildingTransform.rotation);
			model.transform.parent = transform;
			model.renderer.lightmapIndex = lightMapCount + lightMapBuildingIndex;
			basePlane.renderer.lightmapIndex = lightMapCount + lightMapPlaneIndex;
			model.layer = gameObject.layer;

			//beware: order is important, we need to change the lightmapindex first
			LightmapData[] ld = LightmapSettings.lightmaps;
			LightmapData planeLightmap = new LightmapData ();
			LightmapData buildingLightmap = new LightmapData ();
			planeLightmap.lightmapFar = (Texture2D)Resources.Load (lightMapPlaneBaseString + level);
			buildingLightmap.lightmapFar = (Texture2D)Resources.Load (lightMapBuildingBaseString + level);
			ld.SetValue (buildingLightmap, lightMapCount + lightMapBuildingIndex);
			ld.SetValue (planeLightmap, lightMapCount + lightMapPlaneIndex);
			LightmapSettings.lightmaps = ld;

			// For level 2, minlv0 to minlv2 are shown and minlv3 to minlv5 hidden, while maxlv0
			// and maxlv1 are hidden and maxlv2 to maxlv5 shown; children that are not found are
			// ignored.
			for (int i=0; i<6; i++) {
				Transform t = this.transform.FindChild ("minlv" + i);
				if (t != null) {
					t.gameObject.SetActive (i <= level);
				}
			}

			for (int i=0; i<6; i++) {
				Transform t = this.transform.FindChild ("maxlv" + i);
				if (t != null) {
					t.gameObject.SetActive (i >= level);
				}
			}
			
			// Clears the forced flag, then punches the new model's scale after 0.3 seconds.
			if(anim == true){
				if(building.ForceNotification)
					building.ForceNotification = false;
				StartCoroutine(delayedAnim(0.3f));
			}
		}
	}
	
	IEnumerator delayedAnim (float time) {
		yield return new WaitForSeconds(time);
		Vector3 scale = model.transform.localScale;
        iTween.PunchScale(model, new Vector3(scale.x, scale.y*1.1f , scale.z),1.1f);
	}
	

	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnDestroy() {
		lightMapCount = -1;
		building.onStartWorkingEvent -= OnStartWorking;
		building.onFinishWorkingEvent -= OnFinishWorking;
	}
}
