/*
 * Toggles Facebook login. The label shows Logout or Login and is refreshed in Update only after
 * LoggedIn is set. Clicking either logs out and notifies the user modal, or starts a
 * single-sign-on login with read permissions.
 */
using UnityEngine;

public class FacebookLoginButton : FinderBaseClass {

	bool loggedIn;
	public bool LoggedIn{
		get{return loggedIn;}
		set{loggedIn = value; refresh = true;}
	}

	bool refresh = true;

	void Awake(){
		refresh = true;
		refreshButton();
	}

	void Update(){
		refreshButton();
	}

	public void refreshButton(){
		// The refresh flag limits label rewrites to one per assignment of LoggedIn.
		if(refresh){
			refresh = false;
		if(loggedIn){
				getLabel("Label").text = Translate.l("Logout");
			}
			else{
				getLabel("Label").text = Translate.l("Login");
			}
		}
	}


	public void OnClick()
    {
        SoundManager.playFX(soundFX.buttonStandard);
		if(LoggedIn){
			FacebookAndroid.logout();
			FacebookAndroid.init(false);
			UserModal.getInstance().loggedOut();
		}
		else{
			FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOONLY);
			FacebookAndroid.loginWithReadPermissions( new string[] { "email", "user_likes", "user_friends" } );
		}
    }
}
