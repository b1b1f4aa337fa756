/*
 * Bridges Android push notifications into the game. Start loads a Java notification class and
 * either registers the device or starts the notification service. The public string methods
 * receive registration results and the parts of a notification. The setters store type, title and
 * message. showNotificationModal then shows an Angie tutorial popup for type "1" or bumps the
 * challenge badge for type "0". The counters are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;

public class NotificationPlugin : MonoBehaviour
{
	
	private FinderBaseClass finder;
	public GameObject not;
	private static AndroidJavaClass notificationJavaClass = null;
	private string type;
	private string title;
	private string message;
	
	public static int numOfMessageUnread = 0;
	public static int notificationCounter = 0;

	private bool ignoreClass = false;
	private static bool serviceStarted = false;

	void Awake(){
		finder = GetComponent<FinderBaseClass>();
		// Seeds the badge count from the user's pending challenges and clamps it, so a stored -2
		// shows as 0.
		notificationCounter = common.model.MUser.getInstance().DeltaChallenges;
		if(notificationCounter < 0)
			notificationCounter = 0;
	}

	void Start () {
		if (!ignoreClass) {
			AndroidJNI.AttachCurrentThread();
			notificationJavaClass = new AndroidJavaClass ("com.fenlanix.mygpteam.turbo.Notification");
			
			// A device not yet in the user's device list is registered; saveTokenId then adds it,
			// so later starts take the service branch instead.
			if (!common.model.MUser.getInstance ().DevicesIds.Contains (SystemInfo.deviceUniqueIdentifier)) {
				notificationJavaClass.CallStatic ("register");
				if (Client.debug)
					Debug.LogWarning ("Avvio Notification Plugin Register");
			} else if (!serviceStarted) {
				// serviceStarted is static, so the service is started at most once per app run,
				// even if this component is created again.
				notificationJavaClass.CallStatic ("startService");
				serviceStarted = true;
				if (Client.debug)
					Debug.LogWarning ("Start Service");
			}
			
		}	
	}
	
	void OnRemoteRegistrationSucceeded(string message) {
		Debug.Log("Success: " + message);
		saveTokenId(message);
	}
	 
	void OnRemoteRegistrationFailed(string message) {
		Debug.Log("Failed: " + message);
	}
	
	public void saveTokenId(string id) {
		Client.getInstance().pushToken = id;
		// Recording the device here is what lets Start skip registration next time.
		common.model.MUser.getInstance().DevicesIds.Add(SystemInfo.deviceUniqueIdentifier);
		Server.getInstance().saveNotificationToken();
	}
	
	public void setNotificationModalType(string message){
		if (Client.debug)
			Debug.Log(" Message: " + message);
		type = message;
	}
	
	public void setNotificationModalTitle(string message){
		if (Client.debug)
			Debug.Log(" Message: " + message);
		title = message;
	}
	
	public void setNotificationModalMessage(string message){
		if (Client.debug)
			Debug.Log(" Message: " + message);
		this.message = message;
	}
	
	public void showNotificationModal(string message){
		// Dispatches on the stored type; the argument is not used, and types other than "0" and
		// "1" show nothing.
		if (type.CompareTo("1") == 0) {
			showNotificationAngie();
		} else if (type.CompareTo("0") == 0) {
			addChallengeNotifications();
		}
	}
	
	public void setNumOfMessageUnread(string num){
		numOfMessageUnread = int.Parse(num);
		Debug.Log("Numero di messaggi da unity non letti: " + numOfMessageUnread);
	}
	
	public static void showMessageUnread(){
		// Static, and uses the class loaded in Start, so Start must have run on some instance
		// first.
		notificationJavaClass.CallStatic ("getAndShowMessageUnread");
		notificationJavaClass.CallStatic ("destroyLastNotification");
	}
	
	public void showNotificationAngie () {
		// The popup is parented under the camera found for layer 11, its z is set to 0, and it is
		// scaled to 0.8 before it shows the stored message.
		GameObject obj = (GameObject)Instantiate (Resources.Load ("Tutorial/AngieTutorial"), Vector3.zero, Quaternion.identity);
		obj.name = "Angie messageFromServer";
		obj.transform.parent = NGUITools.FindCameraForLayer (11).transform;
		obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, 0);
		obj.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
		obj.GetComponentInChildren<TutorialEvent> ().setTutorialLabel (message + "\n");
		notificationJavaClass.CallStatic ("destroyMessage");
	}

	public void addChallengeNotifications() {
		// Started by name through StartCoroutine.
		StartCoroutine ("AnimateChallengeBadge");
	}
	
	IEnumerator  AnimateChallengeBadge() {
		// When challenges were just synchronised, this notification is absorbed by clearing the
		// flag instead of counting it.
		if (!common.model.MUser.getInstance ().IsChallengesSync) {
			not.SetActive(true);
			yield return new WaitForEndOfFrame();
			not.GetComponentInChildren<UISprite>().color = Color.red;
			TweenScale.Begin (not, 0.1f, new Vector3 (1.2f, 1.2f, 1.2f));
			yield return new WaitForSeconds(0.1f);
			// For example, a count of 3 shows as 4 on the badge, while ChallengesReceived and
			// DeltaChallenges each rise by one and are saved to PlayerPrefs.
			notificationCounter ++;
			not.GetComponentInChildren<UILabel>().text = "" + notificationCounter;
			TweenScale.Begin (not, 0.1f, new Vector3 (1, 1, 1));
			string prefName = CurrentUserParameters.ppUserChalReceived;
			int n = ++ common.model.MUser.getInstance ().ChallengesReceived;
			PlayerPrefs.SetInt (prefName, n);
			prefName = CurrentUserParameters.ppUserDeltaChallenge;               
			n = ++ common.model.MUser.getInstance ().DeltaChallenges; 
			PlayerPrefs.SetInt (prefName, n);
			PlayerPrefs.Save ();
		} else {
			common.model.MUser.getInstance().IsChallengesSync = false;
		}
	}
}
