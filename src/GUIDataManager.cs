/*
 * Looks up NGUI widgets under this object's transform by child path and caches them, with one
 * Hashtable per widget type, so each path is searched with FindChild only on its first request.
 * GUIDataManager uses those lookups to fill the top bar: the user's name, level and experience
 * bar, the driver's energy, and the car's condition or repair time. It registers itself as a
 * static instance in Awake and clears it in OnDestroy. Start fills all three groups once. After
 * that, Update refreshes only the driver group, no more than once a second, and other code calls
 * the refresh methods, which return the instance for chaining.
 */
using UnityEngine;
using System.Collections;
using common.model;

public class FinderBaseClass : MonoBehaviour {

	/// <summary>
	/// Each table maps a child path to what was found for it. A component lookup caches whatever
	/// GetComponent returned, including null when the child lacks that component, and later calls
	/// return that cached value without searching again.
	/// </summary>
	private Hashtable anchor = new Hashtable();
	private Hashtable layout = new Hashtable();
	private Hashtable labels = new Hashtable();
	private Hashtable sprites = new Hashtable();
	private Hashtable sliders = new Hashtable();
	private Hashtable progress = new Hashtable();
	private Hashtable roundedLoaders = new Hashtable();
	private Hashtable textures = new Hashtable();
	private Hashtable panels = new Hashtable();
	private Hashtable gameobjects = new Hashtable();
	
	/// <summary>
	/// Empties the caches so later lookups search the hierarchy again; the anchor and layout tables
	/// are not cleared and keep their entries.
	/// </summary>
	public void resetHash(){
		labels.Clear();
		sprites.Clear ();
		sliders.Clear ();
		progress.Clear ();
		roundedLoaders.Clear ();
		gameobjects.Clear ();
		textures.Clear ();
		panels.Clear ();
	}
	
	public UISprite getSprite( string spriteName){
		UISprite sprite = null;
		// Every getter checks ContainsKey first, so Hashtable.Add is reached only for a path not
		// yet stored and never meets a duplicate key.
		if( sprites.ContainsKey(spriteName)){
			sprite = (UISprite)sprites[spriteName];
		}else{
			
			GameObject go = gameObject.transform.FindChild(spriteName).gameObject;
			if(go == null) {
				if(Client.debug) {
					Debug.Log ("Null Reference: " + spriteName);
				}				
			}
			else {
				sprite = go.GetComponent<UISprite>();
				sprites.Add( spriteName, sprite );
			}
		}
		return sprite;
	}
	
	public GameObject getGO( string labelName ){
		GameObject obj = null;
		if( gameobjects.ContainsKey(labelName)){
			obj = (GameObject)gameobjects[labelName];
		}else{
			Transform trans = gameObject.transform.FindChild(labelName);
			
			// A missing child is not cached and is logged only when Client.debug is set; the next
			// call with the same path searches the hierarchy again.
			if( trans == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + labelName);
				}				
			}else{
				obj = trans.gameObject;
				
				if( obj != null ){
					gameobjects.Add( labelName, obj );
				}			
			}
		}                
		return obj;
	}
	
	public UILabel getLabel( string labelName ){
		UILabel label = null;
		if( labels.ContainsKey(labelName)){
			label = (UILabel)labels[labelName];
		}else{
			
			Transform trans = gameObject.transform.FindChild(labelName);
			
			if( trans == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + labelName);
				}				
			}else{
				GameObject go = trans.gameObject;
				if( go != null ){
					label = go.GetComponent<UILabel>();
					labels.Add( labelName, label );
				}			
			}
		}                
		return label;
	}
	
	public UIAnchor getAnchor( string anchorName ){
		UIAnchor anchorReference = null;
		if( anchor.ContainsKey(anchorName)){
			anchorReference = (UIAnchor)anchor[anchorName];
		}else{
			
			Transform trans = gameObject.transform.FindChild(anchorName);
			
			if( trans == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + anchorName);
				}				
			}else{
				GameObject go = trans.gameObject;
				if( go != null ){
					anchorReference = go.GetComponent<UIAnchor>();
					anchor.Add( anchorName, anchorReference );
				}			
			}
		}                
		return anchorReference;
	}
	
	public UILinearLayout getLinearLayout( string linearLayoutName ){
		UILinearLayout linearLayoutReference = null;
		if( layout.ContainsKey(linearLayoutName)){
			linearLayoutReference = (UILinearLayout)layout[linearLayoutName];
		}else{
			
			Transform trans = gameObject.transform.FindChild(linearLayoutName);
			
			if( trans == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + linearLayoutName);
				}				
			}else{
				GameObject go = trans.gameObject;
				if( go != null ){
					linearLayoutReference = go.GetComponent<UILinearLayout>();
					layout.Add( linearLayoutName, linearLayoutReference );
				}			
			}
		}                
		return linearLayoutReference;
	}
    
	public UIDoubleSlider getSlider( string sliderName ){
		UIDoubleSlider slider = null;
		if( sliders.ContainsKey(sliderName)){
			slider = (UIDoubleSlider)sliders[sliderName];
		}else{
			GameObject go = gameObject.transform.FindChild(sliderName).gameObject;
			if( go == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + sliderName);
				}                
			}else{
				slider = go.GetComponent<UIDoubleSlider>();
				sliders.Add( sliderName, slider );
			}			
		} 
		return slider;
	}
	
	public UISlider getProgress( string progressName){
		UISlider progressRef = null;
		if( progress.ContainsKey(progressName)){
			progressRef = (UISlider)progress[progressName];
		}else{
			GameObject go = gameObject.transform.FindChild(progressName).gameObject;
			if( go == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + progressName);
				}                
			}else{
				progressRef = go.GetComponent<UISlider>();
				progress.Add( progressName, progressRef );
			}			
		} 
		return progressRef;
	}
	
	public UIRoundedLoader getRoundedLoader( string roundedLoaderName){
		UIRoundedLoader roundedLoaderRef = null;
		if( roundedLoaders.ContainsKey(roundedLoaderName)){
			roundedLoaderRef = (UIRoundedLoader)roundedLoaders[roundedLoaderName];
		}else{
			
			Transform trans = gameObject.transform.FindChild(roundedLoaderName);
			
			if( trans == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + roundedLoaderName);
				}				
			}else{
                
				GameObject go = trans.gameObject;
				if( go != null ){
					roundedLoaderRef = go.GetComponent<UIRoundedLoader>();
					roundedLoaders.Add( roundedLoaderName, roundedLoaderRef );
				}			
			}	
		}                
		return roundedLoaderRef;
	}
    
	public UITexture getTexture( string name){
		UITexture texture = null;
		if( textures.ContainsKey(name)){
			texture = (UITexture)textures[name];
		}else{
			
			Transform trans = gameObject.transform.FindChild(name);
            
			// When the child is missing, nothing is logged, even with Client.debug set, and null
			// is returned without being cached.
			if(trans != null){
				GameObject go = trans.gameObject;
				if( go == null){
					if(Client.debug) {
						Debug.Log ("Null Reference: " + name);
					}
				}else{
					texture = go.GetComponent<UITexture>();
					textures.Add( name, texture );
				}			
			}
		} 
		return texture;
	}
    
	public UIPanel getPanel( string name){
		UIPanel panel = null;
		if( panels.ContainsKey(name)){ 
			panel = (UIPanel)panels[name];
		}else{
            
			GameObject go = gameObject.transform.FindChild(name).gameObject;
			if( go == null){
				if(Client.debug) {
					Debug.Log ("Null Reference: " + name);
				}				
			}else{
				panel = go.GetComponent<UIPanel>();
				panels.Add( name, panel );
			}			
		}      
		return panel;
	}
}

public class GUIDataManager:FinderBaseClass {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so getInstance sees only a live manager.
    /// </summary>
    private static GUIDataManager instance;
    /// <summary>
    /// Taken from ChiefMechanic on the first refreshCar call and reused on every later call.
    /// </summary>
    private MHandyMan handyman;
    private MQRCar car;    
    /// <summary>
    /// Time.time of the last driver refresh; the starting value of 0 makes the first Update refresh
    /// at once.
    /// </summary>
    private float lastTimeUpdate = 0;

    /// <summary>
    /// Paths are relative to this object; the three root strings are prefixes to which each method
    /// appends the widget's name.
    /// </summary>
    private string nameLabel = "TopCenterButtonWrapper/UserStatusWrapper/NameLabel";
    private string levelLabel = "TopCenterButtonWrapper/UserStatusWrapper/LevelLabel";
    private string userRoot = "TopCenterButtonWrapper/UserStatusWrapper/";
    private string driverRoot = "TopRightButtonWrapper/_1DriverStatusWrapper/";
    private string carRoot = "TopRightButtonWrapper/_2CarStatusWrapper/";

    /// <summary>
    /// Returns null before any instance's Awake has run and after that instance is destroyed.
    /// </summary>
    public static GUIDataManager getInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    void Start() {
        refreshUserData();
        refreshGarageData();
        refreshDriverData();
    }

    void Update() {
        // Refreshes only when more than one second has passed, e.g. last refresh at 2.1 and
        // Time.time 3.2 gives 1.1 > 1, so the driver data is refreshed and the time is stored.
        if (lastTimeUpdate == 0 || Time.time - lastTimeUpdate > 1) {
            lastTimeUpdate = Time.time;
            refreshDriverData();
        }
    }

    public GUIDataManager refreshUserTP() {
        // The first getGO call caches the object, so the second call on the next line is answered
        // from the cache.
        if (getGO("BottomRightButtonWrapper/RankingsButton") != null) {
            getGO("BottomRightButtonWrapper/RankingsButton").GetComponent<RankingsButton>().refreshRanking();
        }
        return this;
    }

    public GUIDataManager refreshUserData() {
        MUser user = common.model.MUser.getInstance();
        getLabel(nameLabel).text = user.Nick + " (ID: " + user.Id + ")";
        getLabel(levelLabel).text = Translate.l("user.lvl") + " " + user.Level;
        // With 100 steps, the NGUI slider snaps its value to hundredths.
        getProgress(userRoot + "LevelProgBar").numberOfSteps = 100;
        // Gives the fraction of the current level already earned, e.g. a minimum of 100, a maximum
        // of 300 and a score of 150 give (150 - 100) / (300 - 100) = 0.25.
        getProgress(userRoot + "LevelProgBar").value = (float)(user.Score - MUser.getExpMinByLv(user.Level)) / (float)(MUser.getExpMaxByLv(user.Level) - MUser.getExpMinByLv(user.Level));
        return this;
    }

    public GUIDataManager refreshGarageData() {
        refreshCar();
        return this;
    }

    public GUIDataManager refreshDriverData() {
        MDriver driver = MTalentScout.getInstance().getDriver();

        // The repair button is shown only while the driver's energy is below its maximum.
        if (driver.isMaxEnergy()) {
            getGO(driverRoot + "repairButton").SetActive(false);
        }
        else {
            getGO(driverRoot + "repairButton").SetActive(true);
        }
        
        // Floors the percentage, so an energy fraction of 0.876 shows as 87%.
        getLabel(driverRoot + "StatusLabel").text = Mathf.FloorToInt(driver.getEnergyPerc() * 100) + "%";
        getProgress(driverRoot + "LevelProgBar").numberOfSteps = 100;
        getProgress(driverRoot + "LevelProgBar").value = driver.getEnergyPerc();
        return this;
    }

    public GUIDataManager refreshCar() {
        if (car == null) {
            car = ChiefMechanic.getInstance().getCurrentCar();
        }

        if (handyman == null) {
            handyman = ChiefMechanic.getInstance().Handyman;
        }

        // Both buttons are hidden first, so each call leaves at most one of them visible.
        getGO(carRoot + "repairButton").SetActive(false);
        getGO(carRoot + "skipButton").SetActive(false);

        // Three cases follow. A car at full condition shows its percentage. A damaged car not
        // being repaired shows the repair button and its percentage. A car under repair shows the
        // skip button and the time left.
        if (!car.isMaxCondition()) {
            // Si el coche no esta al máximo
            if (!handyman.isRepairing()) {
                // Y no está trabajando
                getGO(carRoot + "repairButton").SetActive(true);
                getLabel(carRoot + "StatusLabel").text = Mathf.FloorToInt(car.getConditionPerc() * 100) + "%";
                
            }
            else {
                // Pero está trabajando
                getGO(carRoot + "skipButton").SetActive(true);
                // The label shows the handyman's remaining repair time instead of a percentage.
                getLabel(carRoot + "StatusLabel").text = Utils.formatTimeSeconds(handyman.getTimeToCompleteWorking());
            }
        }
        else {
            // Si el coche está al máximo
            getLabel(carRoot + "StatusLabel").text = Mathf.FloorToInt(car.getConditionPerc() * 100) + "%";
        }

        getProgress(carRoot + "LevelProgBar").numberOfSteps = 100;
        getProgress(carRoot + "LevelProgBar").value = car.getConditionPerc();
        return this;
    }
}
