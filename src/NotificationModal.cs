/*
 * Shows one notification at a time in a shared modal: initModal picks a window by type, fills
 * title, text and character image, then starts that window's animation. Each animation ends by
 * setting animationCompleted, and until then the close button does nothing, while CloseModal(true)
 * closes regardless. Further notifications wait in a static queue, and closing hands the head of
 * that queue to ModalManager. The live instance is published in Awake and cleared in OnDestroy, so
 * the static CloseModal works only while one exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using common.model;

public class NotificationModal : FinderBaseClass {
	public enum notificationType{levelUp,rankingUp,winLeague,driverUp,duelWon};
	/// <summary>
	/// Static FIFO queue of pending notifications with their data, shared by every instance and
	/// kept when the modal object is destroyed.
	/// </summary>
	private static List<KeyValuePair<NotificationModal.notificationType,Dictionary<string, System.Object>>> notificationList=new List<KeyValuePair<NotificationModal.notificationType,Dictionary<string, System.Object>>>();
	#region instance
	static NotificationModal instance = null;
	public static NotificationModal getInstance(){
		return instance;
	}
	#endregion

	/// <summary>
	/// Gate for closeModal: false from resetModal until the active window's animation sets it, so
	/// early clicks are ignored.
	/// </summary>
	private bool animationCompleted = false;
	private notificationType type;
	public GameObject windowLevelUp;
	public GameObject windowRanking;
	public GameObject windowLeague;
	public GameObject windowDuel;

	#region AnimationLevelUp
	private UISprite levelUpBar;
	private UISlider levelUpSlider;
	private UISprite levelUpGlow;
	private UILabel levelUpLevel;
	/// <summary>
	/// Reused each tween update to place the progress bar sprite.
	/// </summary>
	private Vector3 tmp;
	#endregion

	#region AnimationRanking
	private GameObject rankingLeagueCupOld;
	private GameObject groupedObjects;
	#endregion

	#region AnimationLeague
	private GameObject positionWrapper;
	private GameObject scoreWrapper;
	private Vector3 tmpPosition;
	private Vector3 tmpScore;
	#endregion

	#region modal interface
	// private method called at every awake
	void Awake () {
		instance = this;
		// Every window starts hidden; initModal then activates only the one it needs.
		resetModal ();
	}

	void OnDestroy(){
		instance = null;
	}
	
	public void resetModal(){
		animationCompleted = false;
		windowLeague.SetActive (false);
		windowRanking.SetActive (false);
		windowLevelUp.SetActive (false);
		windowDuel.SetActive (false);
	}
	
	// static interface called from ModalManager
	public static NotificationModal CloseModal(bool forceClose = false){
		// With no live instance nothing is closed and null is returned.
		if(getInstance())getInstance ().closeModal(forceClose);
		return getInstance ();
	}

	// non-static closing implementation
	private void closeModal(bool forceClose = false){
		if (animationCompleted || forceClose) {
			// A won duel clears the stored opponent name and Facebook id so they do not carry
			// over.
			if(type == notificationType.duelWon){
				MUser.getInstance().OpponentName = string.Empty;
				MUser.getInstance().OpponentFacebookId = string.Empty;
			}
			ModalManager.getInstance ().unregisterModal ("notificationModal");
			gameObject.SetActive(false);
			// The next queued notification is shown only after this one is unregistered and
			// deactivated; the head is read first and removed after the call.
			if(notificationList.Count>0){
				ModalManager.showNotificationModal(notificationList[0].Key,notificationList[0].Value);
				notificationList.RemoveAt(0);
			}
		}
	}	

	// enqueue new notifications
	public static void enqueueModal(NotificationModal.notificationType type, Dictionary<string, System.Object> d){
		// Only appends; the entry is shown once the current modal closes.
		notificationList.Add(new KeyValuePair<notificationType, Dictionary<string, object>>(type,d));
	}

	// init notification
	public void initModal(notificationType type, Dictionary<string, System.Object> data){
		this.type = type;
		// Resetting here also clears animationCompleted, so a reused modal cannot be closed early
		// because of the previous notification.
		resetModal ();
		switch (this.type) {
		case notificationType.winLeague:
			this.getLabel("LabelTitle").text = Translate.l("notification.league.title");
			this.getLabel("LabelText").text = Translate.l("notification.league.text");
			this.getTexture("Character").mainTexture = (Texture2D)Resources.Load("Textures/PMGChars/char_angie_0");
			// data must hold int values under money, credits, league and position; a missing key
			// throws in the Dictionary indexer and a non-int fails the cast.
			updateWindowLeague((int)data["money"], (int)data["credits"],(int)data["league"],(int)data["position"]); //league start from 0, position start from 1
			break;
		case notificationType.levelUp:
			this.getLabel("LabelTitle").text = Translate.l("notification.levelUp.title");
			this.getLabel("LabelText").text = Translate.l("notification.levelUp.text");
			this.getTexture("Character").mainTexture = (Texture2D)Resources.Load("Textures/PMGChars/char_angie_0");
			updateWindowLevelUp();
			break;
		case notificationType.rankingUp:
			this.getLabel("LabelTitle").text = Translate.l("notification.ranking.title");
			this.getLabel("LabelText").text = Translate.l("notification.ranking.text");
			this.getTexture("Character").mainTexture = (Texture2D)Resources.Load("Textures/PMGChars/char_angie_0");
			updateWindowRanking();
			break;
		case notificationType.driverUp:
			this.getLabel("LabelTitle").text = Translate.l("notification.driverUp.title");
			this.getLabel("LabelText").text = Translate.l("notification.driverUp.text");
			// The driver's school, lowercased, becomes part of the trainer texture path.
			string school = MTalentScout.getInstance().getDriver().School.ToString().ToLower();
			this.getTexture("Character").mainTexture = (Texture2D)Resources.Load("Textures/PMGChars/trainer_"+school+"_2");
			updateWindowLevelUp(true);
			break;
		case notificationType.duelWon:
			this.getLabel("LabelTitle").text = Translate.l("notification.duel.title");
			this.getLabel("LabelText").text = Translate.l("notification.duel.text");
			this.getTexture("Character").mainTexture = (Texture2D)Resources.Load("Textures/PMGChars/char_angie_0");
			updateWindowDuelWon();
			break;
		default:
			// Any type without a case closes the modal at once, skipping the animation gate.
			CloseModal(true);
			break;
		}
		// Optional string entries title and text replace the translated defaults set above, for
		// every type.
		if (data.ContainsKey("title")) {
			this.getLabel("LabelTitle").text = (string)data["title"];
		}
		if (data.ContainsKey("text")) {
			this.getLabel("LabelText").text = (string)data["text"];
		}
	}

	// "close" button
	private void OnClick(){
		// No force flag, so this does nothing until animationCompleted is true.
		closeModal (); // closing at first click (blocking animations!)
	}
	#endregion


	#region modal animations
	public void updateWindowDuelWon(){
		windowDuel.SetActive (true);
		// Random.Range with ints excludes the upper bound, so the key ends in 0 or 1.
		getLabel ("WindowDuel/Message").text = Translate.l("notification.duel.message."+Random.Range(0,2));
		// This window has no animation, so it can be closed immediately.
		animationCompleted = true;
	}
	
	public void updateWindowLeague(int money, int credits, int league, int position){
		// Ordinal suffix shown next to the position sprite.
		string rank = "st";
		switch (position){
		case 1:
			rank = "st";
			break;
		case 2:
			rank = "nd";
			break;
		case 3:
			rank = "rd";
			break;
		}
		getGO ("WindowLeague/LeagueCup").GetComponent<LeagueCup>().LeagueId = league;
		getLabel ("WindowLeague/reward/scoreWrapper/LabelMoney").text = Utils.formatCurrency(money, 0);
		getLabel ("WindowLeague/reward/scoreWrapper/LabelCredits").text = Utils.formatCurrency(credits, 0);
		getLabel ("WindowLeague/rank/positionWrapper/NumberLabel").text = rank;
		UISprite sprite = getSprite ("WindowLeague/rank/positionWrapper/NumberSprite");
		sprite.spriteName = "number-"+position;

		// saving wrapper object from rank and reward
		positionWrapper = getGO ("WindowLeague/rank/positionWrapper");
		scoreWrapper = getGO ("WindowLeague/reward/scoreWrapper");

		// retrieving their clipping range
		float clipRangePosition = getPanel ("WindowLeague/rank").clipRange.z;
		float clipRangeScore = getPanel ("WindowLeague/reward").clipRange.w; // this clip is vertical
		float xposScore = scoreWrapper.transform.localPosition.x;
		float yposPosition = positionWrapper.transform.localPosition.y;

		// saving starting positions
		Vector3 tmpPosition = positionWrapper.transform.localPosition;
		Vector3 tmpScore = scoreWrapper.transform.localPosition;

		// reset position to start animation from
		positionWrapper.transform.localPosition = new Vector3 (tmpPosition.x, tmpPosition.y - clipRangePosition, tmpPosition.z);
		// Each wrapper starts one clip dimension away from its saved place, position lowered by
		// the rank panel's width, score shifted right by the reward panel's height, and then
		// tweens back.
		scoreWrapper.transform.localPosition = new Vector3 (tmpScore.x + clipRangeScore, tmpScore.y, tmpScore.z);

		windowLeague.SetActive(true);
		float time=1;
		float delayPosition = 0.75F;
		float delayScore = 1;
		// Tweens return the wrappers to the saved y and x with an elastic ease.
		iTween.MoveTo (positionWrapper, iTween.Hash ("y", yposPosition, "islocal", true, "time", time, "delay",delayPosition, "easeType", iTween.EaseType.easeInOutElastic));
		iTween.MoveTo (scoreWrapper, iTween.Hash ("x", xposScore, "islocal", true, "time", time, "delay",delayScore, "easeType", iTween.EaseType.easeInOutElastic));

		// With delays 0.75 and 1 and a duration of 1, the wait is max(0.75, 1) + 1 = 2 seconds.
		StartCoroutine (completeAnimationAfter (Mathf.Max (delayPosition, delayScore) + time)); // When both above r complete
	}

	// Method to call to complete animation after (used to minimize the time the modal is in animation)
	IEnumerator completeAnimationAfter (float wait){
		yield return new WaitForSeconds (wait);
		animationCompleted = true;

	}

	/// <summary>
	/// Shows the old league cup sliding from the arrow to its place, then fades in the group
	/// holding the new cup.
	/// </summary>
	public void updateWindowRanking(){
		// cache of grouped objects and cup (to avoid lookups)
		groupedObjects = getGO ("WindowRanking/group");
		rankingLeagueCupOld = getGO ("WindowRanking/LeagueCupOld");

		// cache arrow
		GameObject arrow = getGO("WindowRanking/group/ArrowSprite");

		// reset alpha to hide all
		TweenAlpha.Begin(groupedObjects,0,0);

		// disable grouped objects until the cup animation is over
		groupedObjects.SetActive (false);

		// retrieve cup horizontal position
		float newPos = rankingLeagueCupOld.transform.position.x;

		// move league cup on the old position (in local interfaces)
		rankingLeagueCupOld.transform.position = arrow.transform.position;
		windowRanking.SetActive(true);
		// The moving cup shows the user's previous league; the new league is set later inside the
		// group.
		rankingLeagueCupOld.GetComponent<LeagueCup> ().LeagueId = MUser.getInstance().OldLeague;

		// move cup back to the new position
		iTween.MoveTo (rankingLeagueCupOld.gameObject, iTween.Hash ("x", newPos, "islocal", false, "time", 1.8f, "delay", 1));

		// The cup tween runs from 1 s to 2.8 s, the coroutine reveals the group at 2.2 s and marks
		// completion 1 s later, at 3.2 s.
		StartCoroutine (completeAnimationRankingNewCup ());
	}

	IEnumerator completeAnimationRankingNewCup(){
		// The group stays inactive and fully transparent until this wait ends.
		yield return new WaitForSeconds (2.2f);
		// rank up arrow (with family)
		groupedObjects.SetActive (true);

		// update cup with new value
		getGO ("WindowRanking/group/LeagueCupNew").GetComponent<LeagueCup>().LeagueId = MUser.getInstance().League;

		// fadein grouped objects
		TweenAlpha.Begin(groupedObjects,1.5f,1);
		
		// after animation, allow the modal to be closed
		StartCoroutine (completeAnimationAfter (1));
	}
	
	/// <summary>
	/// driver selects the talent scout driver's level instead of the user's, for the driverUp
	/// notification.
	/// </summary>
	public void updateWindowLevelUp(bool driver=false){
		// caching objects (to not do multiple gameobject lookup calls)
		levelUpBar = getSprite ("WindowLevelUp/ProgressBarExp/ProgressBarBar");
		levelUpSlider = getProgress ("WindowLevelUp/ProgressBarExp");
		levelUpGlow = getSprite ("WindowLevelUp/ProgressBarExp/PulsingGlow");
		levelUpLevel = getLabel ("WindowLevelUp/LabelLevelNumber");

		// resetting progress bar to start animation
		levelUpSlider.value = 0;
		levelUpBar.transform.localPosition = new Vector3(0,0,0);
		// show the glow while updating
		levelUpGlow.gameObject.SetActive (true);
		levelUpGlow.GetComponent<TweenAlpha> ().duration = 0.5F;

		// saving previous level (displaying)
		if (driver) {
			// Shows the level minus one, because completeAnimationLevelUp adds one when the bar
			// fills.
			levelUpLevel.text = (MTalentScout.getInstance().getDriver().Level - 1).ToString();
		} else {
			levelUpLevel.text = (MUser.getInstance().Level - 1).ToString();
		}

		windowLevelUp.SetActive(true);
		// Drives onUpdateAnimationLevelUp with values from 0 to 1 over one second.
		iTween.ValueTo (this.gameObject, iTween.Hash("from",0F,"to",1F,"time",1.0F,"onupdate","onUpdateAnimationLevelUp","easeType",iTween.EaseType.easeInSine));
	}

	#region levelup
	// animating progress bar
	void onUpdateAnimationLevelUp(float val){
		levelUpSlider.value = val;
		// Glow pulse duration shrinks from 1.1 s at start to 0.1 s when full; at val 0.5 it is 0.6
		// s.
		levelUpGlow.GetComponent<TweenAlpha> ().duration = 1.1F - val;
		// The bar sprite slides 180 local units across as val goes from 0 to 1, 90 at the
		// midpoint.
		tmp = new Vector3 (180 * val, 0, 0);
		levelUpBar.transform.localPosition = tmp;

		// check if last update of the bar
		if (val == 1.0F) {
			// Runs once the tween reports its end value 1.
			completeAnimationLevelUp();
		}
	}

	// animating level label
	public void completeAnimationLevelUp(){
		//updating level
		levelUpLevel.text = (int.Parse(levelUpLevel.text) + 1).ToString();

		// animation of new level
		Vector3 tmpScale = levelUpLevel.gameObject.transform.localScale;
		// Doubles x and y, keeps z; the original scale goes to the coroutine so it can be
		// restored.
		iTween.ScaleTo(levelUpLevel.gameObject,iTween.Hash ("scale", new Vector3(tmpScale.x * 2, tmpScale.y * 2, tmpScale.z), "time", 0.75F));
		StartCoroutine (completeAnimationLevelUpLabel(tmpScale));
	}

	/// <summary>
	/// After 0.5 s scales the label back over 0.25 s, resets the bar and glow, and allows closing.
	/// </summary>
	IEnumerator completeAnimationLevelUpLabel(Vector3 scale){
		// delay
		yield return new WaitForSeconds(0.5F);
		
		// scaling back to start
		iTween.ScaleTo(levelUpLevel.gameObject,iTween.Hash ("scale", scale, "time", 0.25F));

		// reset levelupbar to start (without animation)
		levelUpSlider.value = 0;
		levelUpBar.transform.localPosition = new Vector3(0,0,0);
		levelUpGlow.gameObject.SetActive (false);

		// setting animationCompleted flag (so modal can be dismissed)
		animationCompleted = true;
	}
	#endregion
	#endregion
}
