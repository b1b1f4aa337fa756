using UnityEngine;

/// <summary>
/// Shows the timed driving-style button in a race and sends the chosen style. Status goes hidden,
/// then showing, then setting, then disappearing, and back to hidden.
/// </summary>
public class BehaviourManager : MonoBehaviour {
	
	public enum buttonStatus { hidden, showing, setting, disappearing };
	
	public GameObject startButtonPrefab;
	public GameObject behaviourCont;
	public bool isTutorial;
	public float TimeToShowButton = 10f;
	public string startButtonPrefabKey = "behButton";
	
	//the driver behavior candidate for get set. It should be set in the driver before sending it to the server therefore we keep it local
	private int driverBehaviour;
	/// <summary>
	/// Defaults to hidden, the first enum value.
	/// </summary>
	private buttonStatus currentStatus ;
	
	private GameObject button;
	private UILabel timer;
	private float showButtonTiming; //refer to the time in which we want to shot the button associated with the behaviour
	private float lastTimeUpdate;
	/// <summary>
	/// Color components above 1 clamp to full red.
	/// </summary>
	private Color color= new Color(255,0,0);
	
	public Callback onClickCallbackSelection = null;
	
	private static BehaviourManager instance = null;
	/// <summary>
	/// Returns null when there is no live manager, so callers must check before using it.
	/// </summary>
	public static BehaviourManager getInstance (){
		if(instance != null)
			return instance;
		else
			return null;
	}
	
	void Awake ()
	{
		instance = this;
		// Starts from the car's current behaviour so that sending the same choice is skipped.
		driverBehaviour = common.model.ChiefMechanic.getInstance().getPossibleCar().getDriverBehavior();
	}

	void OnDestroy ()
	{
		instance = null;
	}
	
	public buttonStatus getCurrentStatus(){
		return currentStatus;
	}
	
	/**
	 * shows the button if not showed yet
	 */
	public void showButton (Callback _onBehaviourAttivation= null, Callback _onBehaviourSelection=null)
	{
		// A call while the button is showing, setting or disappearing does nothing.
		if(currentStatus== buttonStatus.hidden)
		{
			if(behaviourCont==null)
				behaviourCont = NGUIManager.getInstance().BehaviourContainer;
			
			if(button==null)
				button = NGUIManager.getInstance().behaviourButton;
				
			button.SetActive(true);

			// The click component added at the first show is reused by the later ones.
			StartBehaviourSettingButton bh = button.GetComponent<StartBehaviourSettingButton>();
			if(bh==null)
				bh = button.AddComponent<StartBehaviourSettingButton>();
			bh.onClickCallbackAttivation = _onBehaviourAttivation;
			this.onClickCallbackSelection = _onBehaviourSelection;
			bh.manager = this;
			
			// The countdown of TimeToShowButton seconds starts here and is not reset when the
			// choice list opens.
			showButtonTiming = Time.time;
			currentStatus = buttonStatus.showing;
			
			AlreRoAudioManager.getInstance().MultiplyAllSourcesVolume(true);
			
			timer = button.GetComponent<FinderBaseClass>().getLabel("tLabel");
		}
	}
	
	/**
	 * function used for hide and show a currently showing button (only in the showing or setting phase)
	 */ 
	public void setButtonVisibility(bool vis)
	{
		// The choice list is toggled only in the setting phase, since it is only open then.
		if(currentStatus!=buttonStatus.hidden && button!=null)
		{
			button.SetActive(vis);
			
			if(currentStatus==buttonStatus.setting){
				behaviourCont.SetActive(vis);
			}
		}
	}
	
	/**
	 *to hide the button
	 */
	public void hideButton()
	{
		// Resets the slide tween so the button animates in again the next time it is shown, then
		// hides it.
		if(currentStatus!=buttonStatus.hidden)
		{
			AlreRoAudioManager.getInstance().MultiplyAllSourcesVolume(false);
			
			TweenPosition t = button.GetComponent<TweenPosition>();
			t.ResetToBeginning();
			t.enabled = true;
			
			button.SetActive(false);
			
			currentStatus = buttonStatus.hidden;
		}
	}
	
	/**
	 * To be called after a click on the starter button for behaviour selection
	 */
	public void showAllButton(){
		
		if(currentStatus!= buttonStatus.setting)
		{
			// Only the local copy of the position is changed; the notification object is just
			// deactivated.
			Vector3 position = RaceNotificationManager.getInstance().transform.position;
			position.z= 1000;
			RaceNotificationManager.getInstance().gameObject.SetActive(false);
			
			currentStatus=buttonStatus.setting;
			behaviourCont.SetActive(true);
			
			// Five choices, named beh0 to beh4, each recolored to mark the car's current
			// behaviour.
			for(int i=0; i<5; i++){
				behaviourCont.GetComponent<FinderBaseClass>().getGO("beh"+i).GetComponent<BehaviourSelectorButton>().refreshStatus();
			}
		}
	}
	
	/**
	 * choise has been made, inform the server and it will be able to compute it shortly
	 */
	public void setDriverBehaviour(int behID){
		// Recolors the previously chosen button before driverBehaviour is overwritten.
		behaviourCont.GetComponent<FinderBaseClass>().getGO("beh"+driverBehaviour).GetComponent<BehaviourSelectorButton>().refreshStatus();
		
		// The server is contacted only when the choice changes and the race objects exist. Vehicle
		// id -1 is used as the player's car here.
		if(driverBehaviour!= behID){
			driverBehaviour = behID;
				if(ServerRequest.getInstance() != null && AlreRoRaceManager.getInstance() != null && AlreRoRaceManager.getInstance().getVehicleById(-1) != null){
				
					common.model.ChiefMechanic.getInstance().getPossibleCar().setDriverBehavior(behID);
					ServerRequest.getInstance().sendDriverBehaviour(driverBehaviour, AlreRoRaceManager.getInstance().getVehicleById(-1).GetComponent<AlreRoVehicle>().currentLapNum, delegate(int obj, ServerPacket<int> response, string json){
						if (Client.debug) Debug.Log("Behaviour sended");
						AlreRoRaceManager.getInstance().MiniGameSended = true;
					},null);
				}
		}
		
		hideAllButtons();
	}
	
	/// <summary>
	/// The chosen button slides back to its parent and the others drop away. The status becomes
	/// disappearing, so LateUpdate fires the selection callback.
	/// </summary>
	public void hideAllButtons(){
		currentStatus= buttonStatus.disappearing;
		RaceNotificationManager.getInstance().gameObject.SetActive(true);
		
		for(int i=0; i<5; i++)
		{
			if(i!= driverBehaviour)
				behaviourCont.GetComponent<FinderBaseClass>().getGO("beh"+i).GetComponent<BehaviourSelectorButton>().goAway();
			else
				behaviourCont.GetComponent<FinderBaseClass>().getGO("beh"+i).GetComponent<BehaviourSelectorButton>().goToParent();
		}
	}
	
	public void OnCompleteHide(){
		hideButton();
		
		behaviourCont.SetActive(false);
	}
	
	void LateUpdate ()
	{
		if(currentStatus != buttonStatus.hidden)
		{
			// The timer text is refreshed at most every 0.2 seconds; a zero lastTimeUpdate forces
			// the first refresh.
			if(lastTimeUpdate==0 || (Time.time - lastTimeUpdate)>0.2f) 
			{
				lastTimeUpdate=Time.time;
				switch(currentStatus)
				{
				case buttonStatus.showing:
					if(!timer.color.Equals(color)){
						timer.color = color;	
					}
					
					// Example: with the 10 second default, after 7.5 seconds the label shows 2.5
					// seconds left, and after 10 seconds the button is hidden.
					if(Time.time-showButtonTiming> TimeToShowButton)
					{
						hideButton();
					}else{
						timer.text = Utils.formatCountDownSeconds(TimeToShowButton-(Time.time-showButtonTiming));
					}
					break;
				case buttonStatus.setting:
					if(Time.time-showButtonTiming> TimeToShowButton)
						hideAllButtons();
					else
						timer.text = Utils.formatCountDownSeconds(TimeToShowButton-(Time.time-showButtonTiming));
					break;
				case buttonStatus.disappearing:
					// This callback fires on every throttled tick until an end-of-tween handler
					// hides the button.
					if(onClickCallbackSelection!=null)
						onClickCallbackSelection();
					break;
				}
			}
		}
	}
}
