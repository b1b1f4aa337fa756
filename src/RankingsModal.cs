using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using common.model;

public class RankingsModal : FinderBaseClass {

	public GameObject userlinePrefab;
	public UIScrollView panel;
	public UIGrid usersList;
	public UIToggle[] tabs;
	public LeagueCup cup;
	public UISlider pointsProgressBar;
	public UILabel progressBarLabel;
	public UISprite lockIcon;
	private int lastSelectedTabId;

	#region LeagueUsers hashtable cache
	/// <summary>
	/// League id to user list; filled after each server reply so revisiting a tab makes no request.
	/// </summary>
	Hashtable LeagueUsers = new Hashtable ();
	#endregion

	#region TimeToReset
	private int nextResetTime = 0;
	#endregion

	/// <summary>
	/// Must run after creation: selects the tab of the user's own league, which also triggers
	/// OnTabPressed for that tab.
	/// </summary>
	public void initModal(){ //called outside at modal creation
		LeagueUsers.Clear ();
		int userLeague = MUser.getInstance().League; //starting league is the same as user
		
		//Enabling flag from modal opening
		tabs[userLeague].GetComponent<UIToggle>().isChecked = true;
		lastSelectedTabId = userLeague;

		ResetPanelPosition ();
	}

	/// <summary>
	/// Waits a frame so the collider is sized from the rows just added.
	/// </summary>
	IEnumerator UpdateCollider(){
		yield return new WaitForEndOfFrame();
		NGUITools.AddWidgetCollider(this.usersList.gameObject);
	}

	/// <summary>
	/// Waits a frame so rows destroyed by EmptyRows are gone before the cached rows are added.
	/// </summary>
	IEnumerator DisplayNewLeague(int leagueId){
		yield return new WaitForEndOfFrame();
		PopulateRows ((List<LeagueUser>)LeagueUsers[leagueId]);
	}

	public void CloseModal(){
		ModalManager.getInstance().unregisterModal("rankingsModal");
		Destroy (gameObject);
	}

	private void getUsersByLeague(int leagueId){
		EmptyRows ();

		if (!LeagueUsers.Contains (leagueId)) {
			ServerRequest.getInstance().getLeague(leagueId, new NetworkCallback<LeagueRequest>(
				(LeagueRequest obj, ServerPacket<LeagueRequest> response, string json)=>{
					// The modal may be closed, or another tab chosen, before the reply comes.
					if(this == null || leagueId != lastSelectedTabId){
						return;
					}
					// check League
					if(leagueId==MUser.getInstance().League){ // if requested league is same as current user's one
						nextResetTime = MLeagueManager.getInstance().CurrentLeague.DeltaTime; // reflect current next reset time
					} else {
						nextResetTime = obj.DeltaTime; // else set time given by server (that is scalable)
					}

					// retrieving and storing the list of users
					EmptyRows (); // empty row grid
					LeagueUsers[leagueId] = obj.list; // store league (in cache) to avoid reload the sort value when changing tabs

					PopulateRows(obj.list); // push the new obtained list
					startTutorial();
				}
			),
			null
			);
		} else {
			StartCoroutine(DisplayNewLeague(leagueId));
		}
	}

	public void startTutorial(){
		// if tutorial has never started then start it
		if (CurrentUserParameters.getInstance().getTutorialStatus (3) == 0) {
			GameObject tutorial = (GameObject)GameObject.Instantiate (Resources.Load("Tutorial/AngieTutorial"), Vector3.zero, Quaternion.identity);
			tutorial.name = "Angie tutorialClickOnRanking";
			tutorial.transform.parent = NGUITools.FindCameraForLayer(11).transform;
			tutorial.transform.localPosition = new Vector3(tutorial.transform.localPosition.x, tutorial.transform.localPosition.y,0);
			tutorial.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
			tutorial.GetComponentInChildren<TutorialEvent> ().setTutorialEvent (new TutorialClickOnRanking(), "tutorialRanking");
			CurrentUserParameters.getInstance ().setTutorialStatus(3, TutorialStatus.Completed);
		}
	}

	public void PopulateRows(List<LeagueUser> lUsers){
		GameObject usr;
		LeagueUser lUser;
		int lastPos = 0;
		// Names sort rows in the grid: "1Top" rows come first, then "2Separator", then "3Bottom".
		string toppers = "1Top";

		for(int i=0; i<lUsers.Count; i++){
			lUser = lUsers[i];
			string display = Utils.formatMillis(i);
			// A gap in positions inserts a separator row; later rows are named as bottom rows.
			if (lUser.position != lastPos+1){
				usr = NGUITools.AddChild(usersList.gameObject,userlinePrefab);
				usr.name="2Separator";
				usr.GetComponent<RankingsLine>().Init(-1, "...", -1, false, true);
				toppers= "3Bottom";

			}
			usr = NGUITools.AddChild(usersList.gameObject,userlinePrefab);
			usr.name=toppers+"User "+display;
			usr.GetComponent<RankingsLine>().Init(lUser.position, lUser.username, lUser.score, lUser.userid == MUser.getInstance ().Id);
			lastPos = lUser.position;
		}
		ResetPanelPosition ();
		StartCoroutine(UpdateCollider ());
	}

	/// <summary>
	/// Repositions twice, before and after resetting the scroll view, so the grid and scroll
	/// position agree.
	/// </summary>
	private void ResetPanelPosition(){
		usersList.Reposition ();
		panel.ResetPosition ();
		usersList.Reposition ();
	}

	public void EmptyRows(){
		for (int i=0; i< usersList.transform.childCount; i++) {
			// Destroy is deferred to the end of the frame, so the children stay countable and the
			// loop visits all of them.
			Destroy (usersList.transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// NGUI toggle callbacks, one per tab; tab indexes 0 to 4 are also league ids.
	/// </summary>
	private void OnTabPressed0(bool isChecked){
		OnTabPressed (0, isChecked);
	}
	private void OnTabPressed1(bool isChecked){
		OnTabPressed (1, isChecked);
	}
	private void OnTabPressed2(bool isChecked){
		OnTabPressed (2, isChecked);
	}
	private void OnTabPressed3(bool isChecked){
		OnTabPressed (3, isChecked);
	}
	private void OnTabPressed4(bool isChecked){
		OnTabPressed (4, isChecked);
	}
	
	private void OnTabPressed(int tabNo, bool isChecked){
		if (isChecked) {
			tabs[lastSelectedTabId].transform.GetComponentInChildren<UILabel> ().color = Color.grey;
			tabs[tabNo].transform.GetComponentInChildren<UILabel> ().color = Color.black;

			// updating cup league id (sprite)
			cup.LeagueId = tabNo; // updating cup (ui)
			lastSelectedTabId = tabNo;

			MUser user = MUser.getInstance ();
			if (user.League == tabNo && MLeagueManager.getInstance().Leagues != null) { // current user league has different color filling and unlocked
				float min = MLeagueManager.getInstance().Leagues[user.League].min; // retrieving min of current user league
				float max = MLeagueManager.getInstance().Leagues[user.League].max; // retrieving max of current user league
				// Progress within the current league: with min 100, max 300 and 200 TP the bar is
				// at 0.5. Equal min and max would divide by zero.
				pointsProgressBar.value = (user.TurboPoints - min)/(max - min); // counting progress bar ratio
				progressBarLabel.gameObject.SetActive(true); // show the progress bar
				lockIcon.gameObject.SetActive(false); // hide the lock
				progressBarLabel.text = "TP "+user.TurboPoints; // filling text
			} else { // else display empty progress and lock icon
				pointsProgressBar.value = 0; // empty bar
				progressBarLabel.gameObject.SetActive(false); // hide progress bar
				lockIcon.gameObject.SetActive(true); // show lock icon
			}

			getUsersByLeague (tabNo);
		} else {
			tabs[tabNo].transform.GetComponentInChildren<UILabel> ().color = Color.grey;
		}
		
	}

	/// <summary>
	/// Called once a second by ClockManager while enabled; counts down to 0, then shows "...".
	/// </summary>
	private void updateResetTime (object clockManager, ClockCallbackArgs args) {
		if (nextResetTime > 0) {
			nextResetTime--;
			getLabel ("NextResetTimingLabel").text = Utils.formatTimeSeconds (nextResetTime);
		} else {
			getLabel ("NextResetTimingLabel").text = "...";
		}
	}

	/// <summary>
	/// Subscribed only while enabled, so a disabled modal's countdown does not advance.
	/// </summary>
	void OnEnable () {
		ClockManager.getInstance().SecondListener += updateResetTime;
	}

	void OnDisable () {
		ClockManager.getInstance().SecondListener -= updateResetTime;
	}
}
