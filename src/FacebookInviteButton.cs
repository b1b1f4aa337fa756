/*
 * On click, opens a Facebook app-request dialog with a translated invite message, and listens for
 * the dialog's completion or failure while enabled. On completion it counts the invited friends
 * and records the count as a custom analytics event. Failures are only logged when debug logging
 * is on.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FacebookInviteButton : MonoBehaviour {

	void OnEnable()
	{
		FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent += dialogFailedEvent;
	}


	void OnDisable()
	{
		FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent -= dialogFailedEvent;
	}
	
	
	void OnClick(){
        SoundManager.playFX(soundFX.buttonStandard);

		var args = new Dictionary<string, string>()
		{
			{ "app_id", "YOUR_FACEBOOK_APP_ID" },
			{ "message", Translate.l("modal.challengehistory.inviteMessage") }
		};
		FacebookAndroid.showDialog( "apprequests", args );
	}

	void dialogCompletedWithUrlEvent( string url )
	{
		if (Client.debug)
			Debug.Log("FACEBOOK dialogCompletedWithUrlEvent: " + url);
		
		var parsed = url.parseQueryString();

		int friends = 0;
		// Each query key starting with "to" counts as one invited recipient, so a URL with to[0]
		// and to[1] gives 2.
		foreach(var pair in parsed){
			if(pair.Key.StartsWith("to")){
				friends++;
			}
		}

		AmazonInsights.registerCustomEvent("fbInviteFriend", 
		                                      new KeyValuePair<string, string>("Friends", friends.ToString()));
	}

	void dialogFailedEvent( P31Error error )
	{
		if (Client.debug){
			Debug.Log("FACEBOOK dialogFailedEvent: " + error);
			Prime31.Utils.logObject( error );
		}
	}
	
}
