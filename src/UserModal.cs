/*
 * Drives the user profile dialog, which shows the player's nick, id, level, experience, Facebook
 * login state and profile picture, and lets the player rename themselves. refreshContent redraws
 * everything from the MUser singleton and runs after most state changes, including inside
 * startLoading and finishLoading. Facebook login runs as a chain: loggedIn requests the profile
 * from the Graph API, then parseLoginData stores the fields on MUser, downloads the picture to a
 * file and sends the data to the game server. The picture on screen is loaded from that file in
 * Update whenever settedFBProfileImg has been cleared.
 */
using System;
using System.Collections.Generic;
using common.model;
using Prime31;
using UnityEngine;

public class UserModal : ModalContentBase
{
	public const int FBProfileImgWidth = 200;

	public const int FBProfileImgHeight = 200;

	public const string FBProfileImgFileName = "FBprofileImg.png";

	private static UserModal instance = null;

	public string lastUsername = string.Empty;

	private bool settedFBProfileImg;

	private bool refresh;

	private FacebookLoginButton loginButton;

	private ModalWindow container;

	private bool editorActive;

	public GameObject textEdit;

	public GameObject textLabel;

	private static Callback mo;

	public override void onWorkerWorking(MWorker w)
	{
	}

	public override void onWorkerFinish(MWorker w)
	{
	}

	public ModalWindow Container
	{
		get
		{
			return this.container;
		}
		set
		{
			this.container = value;
		}
	}

	public static UserModal getInstance()
	{
		return UserModal.instance;
	}

	private void Awake()
	{
		UserModal.instance = this;
	}

	private void Start()
	{
		// Container must be assigned before Start, since finishLoading reads its close button; the
		// content is redrawn twice here, once inside finishLoading and once directly.
		this.finishLoading();
		this.refreshContent();
		this.refresh = true;
	}

	private void Update()
	{
		// Loads the picture once each time the flag is cleared. Both refreshContent and a finished
		// picture download clear it, so the next frame reloads the saved file.
		if (!this.settedFBProfileImg)
		{
			this.settedFBProfileImg = true;
			Client.getInstance().setUITextureFromFile(this.getTexture("UserImage"), UserModal.FBProfileImgFileName, UserModal.FBProfileImgWidth, UserModal.FBProfileImgHeight);
		}
	}

	private void OnDestroy()
	{
		UserModal.instance = null;
	}

	// The login button opens the Facebook session; once it is open the profile is fetched.
	private void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += this.onSessionOpened;
	}

	private void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= this.onSessionOpened;
	}

	private void onSessionOpened()
	{
		this.loggedIn();
	}

	public void refreshContent()
	{
		this.settedFBProfileImg = false;
		

			if (this.loginButton == null)
			{
				this.loginButton = getGO("FBButtonLogin").GetComponent<FacebookLoginButton>();
			}
			this.loginButton.refreshButton();
			MUser user = MUser.getInstance();
			if (user.isLoggedIn())
			{
				this.loginButton.LoggedIn = true;
			}
			else
			{
				this.loginButton.LoggedIn = false;
			}
			this.getTexture("UserImage").gameObject.SetActive(MUser.getInstance().isLoggedIn());
			this.getTexture("DefaultImage").gameObject.SetActive(!MUser.getInstance().isLoggedIn());
			this.getLabel("usernameLabel").text = user.Nick + " (ID: " + user.Id + ")";
			if (user.isLoggedIn())
			{
				this.getLabel("realnameLabel").text = Translate.l("userProfile.loggedAs") + ": " + user.RealName;
			}
			else
			{
				this.getLabel("realnameLabel").text = Translate.l("userProfile.loggedAs") + ": " + Translate.l("userProfile.guest");
			}
			this.getLabel("LevelCont/levelLabel").text = Translate.l("Level") + " " + user.Level;
			// The bar shows progress within the current level: with a level range of 100 to 300
			// and a score of 150, the value is 50/200 = 0.25 and the label reads 50/200.
			this.getProgress("LevelCont/levelProgBar").value = (float)(user.Score - MUser.getExpMinByLv(user.Level)) / (float)(MUser.getExpMaxByLv(user.Level) - MUser.getExpMinByLv(user.Level));
			this.getLabel("LevelCont/expLabel").text = string.Concat(new object[]
			{
				string.Empty,
				user.Score - MUser.getExpMinByLv(user.Level),
				"/",
				MUser.getExpMaxByLv(user.Level) - MUser.getExpMinByLv(user.Level)
			});
			this.editorActive = false;
			this.refreshTextEditor();
		
	}

	public void OnEditUsernameButtonClick()
	{
			// The same button opens and saves: the first click shows the input, and the second
			// hides it and then sends the name.
			this.editorActive = !this.editorActive;
			this.refreshTextEditor();
			if (!this.editorActive)
			{
				string newNick = this.getGO("usernameTextEdit").GetComponent<UIInput>().value;
				// A name that is empty or only spaces is ignored and the editor just closes;
				// otherwise the text is stored exactly as typed, spaces included.
				if (!string.IsNullOrEmpty(newNick.Trim()) && newNick.Trim().Length >= 1)
				{
					// The nick is sent from MUser.Nick, so it is set first and put back if the server refuses it.
					this.lastUsername = MUser.getInstance().Nick;
					MUser.getInstance().Nick = newNick;
					this.getLabel("usernameLabel").text = MUser.getInstance().Nick + " (ID: " + MUser.getInstance().Id + ")";
					this.getGO("LoadingCont").SetActive(true);
					Action<string, ServerPacket<string>, string> onResponse = delegate(string resp, ServerPacket<string> response, string json)
					{
						if (!response.isResultOp())
						{
							MUser.getInstance().Nick = this.lastUsername;
							this.getLabel("usernameLabel").text = this.lastUsername + " (ID: " + MUser.getInstance().Id + ")";
						}
						this.getGO("LoadingCont").SetActive(false);
						GUIDataManager.getInstance().refreshUserData();
					};
					NetworkCallback<string> callback = new NetworkCallback<string>(onResponse);
					// A network failure puts the old nick back the same way as a refused change.
					Action<WWW> onNetworkError = delegate(WWW www)
					{
						MUser.getInstance().Nick = this.lastUsername;
						this.getLabel("usernameLabel").text = this.lastUsername + " (ID: " + MUser.getInstance().Id + ")";
						this.getGO("LoadingCont").SetActive(false);
						GUIDataManager.getInstance().refreshUserData();
					};
					ServerRequest.getInstance().changeUsername(callback, new NetworkErrorCallback(onNetworkError));
				}
			}
		
	}

	public void refreshTextEditor()
	{
		this.getSprite("EditButton/editSprite").spriteName = ((!this.editorActive) ? "icon_btn_edit" : "icon_btn_save");
		this.getGO("usernameTextEdit").SetActive(this.editorActive);
		this.getGO("usernameLabel").SetActive(!this.editorActive);
		if (this.editorActive)
		{
			UIInput input = this.getGO("usernameTextEdit").GetComponent<UIInput>();
			// Opening the editor fills it with the current nick and focuses it, so the input
			// starts from the saved name rather than an earlier edit.
			input.text = MUser.getInstance().Nick;
			input.selected = true;
		}
	}

	public UserModal loggedIn()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// The fields ask for id, name, email, gender, locale, likes limited to one page, and a
		// square 200 by 200 picture; parseLoginData reads these keys.
		parameters.Add("fields", string.Concat(new object[]
		{
			"id,name,email,gender,locale,likes.target_id(",
			"YOUR_FACEBOOK_PAGE_ID",
			"),picture.width(",
			UserModal.FBProfileImgWidth,
			").height(",
			UserModal.FBProfileImgHeight,
			").type(square)"
		}));
		// startLoading hides the close button and shows the loading overlay until an error path or
		// the server reply calls finishLoading.
		this.startLoading();
		Facebook.instance.graphRequest("me", HTTPVerb.GET, parameters, new Action<string, object>(this.parseLoginData));
		return this;
	}

	private void showErrorMiniModalLogin()
	{
		Callback callback = new Callback(delegate()
		{
			ModalManager.getInstance().closeLast();
		});
		ModalManager.showMiniModal("alert.facebookLogin.title", "alert.facebookLogin.message", "alert.facebookLogin.button", MiniModal.MiniModalButtonType.simple, callback, false, 0);
	}

	public void parseLoginData(string error, object result)
	{
		if (Client.debug)
		{
			Prime31.Utils.logObject(result);
		}
		// id, name, email and locale are read with the indexer, so each must be present in a
		// successful reply.
		Dictionary<string, object> data = (Dictionary<string, object>)result;
		if (error != null)
		{
			this.showErrorMiniModalLogin();
			this.loginButton.LoggedIn = false;
			this.finishLoading();
		}
		else
		{
			MUser user = MUser.getInstance();
			user.FacebookId = data["id"].ToString();
			user.RealName = data["name"].ToString();
			user.Email = data["email"].ToString();
			if (data.ContainsKey("gender"))
			{
				user.Gender = data["gender"].ToString();
			}
			else
			{
				// A missing gender is stored as x. HasLiked is true whenever the reply has a likes
				// entry, which the request limits to one page.
				user.Gender = "x";
			}
			user.Locale = data["locale"].ToString();
			if (data.ContainsKey("likes"))
			{
				user.HasLiked = true;
			}
			else
			{
				user.HasLiked = false;
			}
			string pictureUrl = string.Empty;
			try
			{
				// The URL sits at picture.data.url. A missing level or a wrong type is caught and
				// leaves the URL empty, so no download starts.
				pictureUrl = ((System.Collections.IDictionary)((System.Collections.IDictionary)data["picture"])["data"])["url"].ToString();
			}
			catch (Exception)
			{
				pictureUrl = string.Empty;
			}
			if (!string.IsNullOrEmpty(pictureUrl))
			{
				http.getInstance().GetTexture(pictureUrl, new NetworkCallback(delegate(WWW www)
				{
					Client.getInstance().saveTexture2DToFile(www.texture, UserModal.FBProfileImgFileName);
					this.settedFBProfileImg = false;
				}), null);
			}
			this.loginButton.LoggedIn = true;
			Action<MUser, ServerPacket<MUser>, string> onResponse = delegate(MUser obj, ServerPacket<MUser> response, string json)
			{
				if (response.isResultOp())
				{
					bool userChanged = false;
					// When the server returns a user whose id differs from the local one, that
					// user is copied in and the game returns to the splash scene with a background
					// fade.
					if (user.Id != obj.Id)
					{
						userChanged = true;
					}
					user.copyFrom(obj, true);
					CurrentUserParameters.getInstance().saveCurrentUser();
					if (userChanged)
					{
						MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.splash);
						MenuCameraManager.getInstance().fadeBackground(1f, 2f, true);
					}
					this.finishLoading();
				}
				else
				{
					this.showErrorMiniModalLogin();
					this.finishLoading();
				}
			};
			NetworkCallback<MUser> callback = new NetworkCallback<MUser>(onResponse);
			Action<WWW> onNetworkError = delegate(WWW www)
			{
				this.showErrorMiniModalLogin();
				this.finishLoading();
			};
			ServerRequest.getInstance().sendFacebookInfo(callback, new NetworkErrorCallback(onNetworkError));
		}
		// This runs just after the server request is sent, before its reply arrives, and also
		// after a Facebook error.
		GUIDataManager.getInstance().refreshUserData();
	}

	public UserModal startLoading()
	{
		this.refreshContent();
		// While loading, the close button is hidden, so the dialog stays open until finishLoading
		// shows the button again.
		this.container.CloseButton.gameObject.SetActive(false);
		this.getGO("LoadingCont").SetActive(true);
		return this;
	}

	public UserModal finishLoading()
	{
		this.container.CloseButton.gameObject.SetActive(true);
		this.getGO("LoadingCont").SetActive(false);
		this.refreshContent();
		return this;
	}

	public UserModal loggedOut()
	{
		// The button is marked logged out and the content redrawn; if MUser then reports no login,
		// the default image and the guest label appear.
		MUser.getInstance().logout();
		this.loginButton.LoggedIn = false;
		this.refreshContent();
		return this;
	}
}
