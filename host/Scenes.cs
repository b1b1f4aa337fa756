// The host's scene and prefab builders: engine scenes and prefabs are not files here, so each
// builder creates only the objects and fields that the scene's scripts look up.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers every scene and prefab builder with the engine stand-in: each file of this class
	/// has its own static Register… method, called here.
	/// </summary>
	public static void RegisterAll()
	{
		foreach (System.Reflection.MethodInfo m in typeof(Scenes).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)) {
			if (m.Name.StartsWith("Register") && m.GetParameters().Length == 0) m.Invoke(null, null);
		}
	}

	static void RegisterSplash()
	{
		EngineLoop.RegisterScene("splash", BuildSplash);
		EngineLoop.RegisterPrefab("Modals/MiniModal", BuildMiniModal);
	}

	/// <summary>Returns the object at path under parent, creating the missing parts of the path.</summary>
	public static GameObject Child(GameObject parent, string path)
	{
		GameObject go = parent;
		foreach (string name in path.Split('/')) {
			Transform t = go == null ? null : go.transform.FindChild(name);
			GameObject next = t != null ? t.gameObject : new GameObject(name);
			if (t == null && go != null) next.transform.parent = go.transform;
			go = next;
		}
		return go;
	}

	/// <summary>Adds a T on the object at path under parent (created as needed).</summary>
	public static T Add<T>(GameObject parent, string path) where T : Component
	{
		GameObject go = Child(parent, path);
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	/// <summary>The objects that live through every scene: clock, sound and the modal stack.</summary>
	static void BuildPersistent()
	{
		new GameObject("ClockManager").AddComponent<ClockManager>();
		GameObject sound = new GameObject("SoundManager");
		sound.AddComponent<SoundManager>();
		Add<AudioSource>(sound, "MusicPlayer").clip = (AudioClip)Resources.Load("Music/theme", typeof(AudioClip));
		Add<AudioSource>(sound, "SFXPlayer");
	}

	static void BuildModalManager()
	{
		GameObject root = new GameObject("ModalManager");
		root.AddComponent<ModalManager>();
		Child(root, "ModalContentWrapper");
	}

	/// <summary>A 2D screen's camera: the modal backdrop fades through its camera manager.</summary>
	static void Build2DCamera()
	{
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<RegMenuCameraManager>().bgSprite = Add<UISprite>(cam, "bgSprite");
	}

	/// <summary>Splash: Init with its progress bar and status label, the camera and the modal stack.</summary>
	public static void BuildSplash()
	{
		if (ClockManager.getInstance() == null) BuildPersistent();
		Build2DCamera();
		BuildModalManager();
		GameObject go = new GameObject("Init");
		Init init = go.AddComponent<Init>();
		init.progbar = Add<UISlider>(go, "ProgressBar");
		init.statusLabel = Add<UILabel>(go, "StatusLabel");
	}

	/// <summary>
	/// A modal's window on go: its title (at titlePath) and its close button, which a tap sends
	/// callback to go (the window's close, or the modal's own; null: the modal wires it itself).
	/// </summary>
	static ModalWindow Window(GameObject go, string callback = "close", string titlePath = "title")
	{
		ModalWindow w = go.AddComponent<ModalWindow>();
		w.title = Add<UILabel>(go, titlePath);
		w.CloseButton = Add<UISprite>(go, "CloseButton");
		if (callback != null) Sends(w.CloseButton.gameObject, go, callback);
		return w;
	}

	/// <summary>A button (given a collider) sending function to target on a tap, or on the trigger given.</summary>
	static void Sends(GameObject button, GameObject target, string function, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		if (button.GetComponent<BoxCollider>() == null) button.AddComponent<BoxCollider>();
		UIButtonMessage msg = button.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = function;
		msg.trigger = trigger;
	}

	/// <summary>The mini modal: a ModalWindow with its text, close button and two button kinds.</summary>
	public static GameObject BuildMiniModal()
	{
		GameObject go = new GameObject("MiniModal");
		Window(go);
		go.AddComponent<MiniModal>();
		Add<UILabel>(go, "text");
		Add<UILabel>(go, "Buttons/SimpleButton/Label");
		Add<UILabel>(go, "Buttons/CurrencyButton/Label");
		Add<UILabel>(go, "Buttons/CurrencyButton/price");
		Add<UISprite>(go, "Buttons/CurrencyButton/currencySprite");
		return go;
	}

	// ---------------------------------------------------------------- parts of the menu scenes (HQ, garage, rooms)

	/// <summary>A menu scene's main camera (tagged; the UI layer 11 left to the UI camera) with its camera manager.</summary>
	static T BuildMainCamera<T>() where T : MenuCameraManager
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>().cullingMask = ~(1 << 11);
		go.AddComponent<UICamera>();
		return go.AddComponent<T>();
	}

	/// <summary>The UI root on layer 11 and its orthographic UI camera; returns the camera's object.</summary>
	static GameObject BuildUiRoot()
	{
		GameObject ui = new GameObject("UI Root");
		ui.layer = 11;
		ui.AddComponent<UIRoot>();
		GameObject cam = Child(ui, "Camera");
		cam.layer = 11;
		Camera c = cam.AddComponent<Camera>();
		c.cullingMask = 1 << 11;
		c.orthographic = true;
		cam.AddComponent<UICamera>();
		return cam;
	}

	/// <summary>A tutorial's presenter under parent: Angie, and the tappable balloon with its text and arrow.</summary>
	static BalloonManager Presenter(TutorialGeneralManager m, GameObject parent)
	{
		m.angie = Add<UITexture>(parent, "Angie");
		m.angie.gameObject.AddComponent<UIAnchor>();
		m.balloon = Child(parent, "Balloon");
		m.balloon.AddComponent<BoxCollider>();
		BalloonManager b = m.balloon.AddComponent<BalloonManager>();
		b.label = Add<UILabel>(m.balloon, "Label");
		b.arrow = Add<UISprite>(m.balloon, "Arrow");
		return b;
	}

	/// <summary>
	/// A presenter's way out (its manager on manager): the skip button asks, and the exit balloon's
	/// yes leaves the tutorial while its no goes back to it. The skip button starts hidden (sprite
	/// and collider off): the manager shows it once the presenter is out.
	/// </summary>
	static void ExitButtons(GameObject manager, GameObject skip, GameObject exitBalloon)
	{
		Sends(skip, manager, "showExitConfirmation");
		skip.GetComponent<UISprite>().enabled = false;
		skip.GetComponent<BoxCollider>().enabled = false;
		Sends(Child(exitBalloon, "YesButton"), manager, "exitTutorial");
		Sends(Child(exitBalloon, "NoButton"), manager, "hideExitConfirmation");
	}

	/// <summary>
	/// The top HUD (GUIDataManager) on hud: user (opens the profile), driver energy (its button offers
	/// the credits skip) and car (repair, or skip while repairing).
	/// </summary>
	static void BuildStatusHud(GameObject hud)
	{
		hud.AddComponent<GUIDataManager>();
		string user = "TopCenterButtonWrapper/UserStatusWrapper";
		HudButton(hud, user, GUIButton.Type.user, false);
		Add<UILabel>(hud, user + "/NameLabel");
		Add<UILabel>(hud, user + "/LevelLabel");
		Add<UISlider>(hud, user + "/LevelProgBar");
		string driver = "TopRightButtonWrapper/_1DriverStatusWrapper/";
		HudButton(hud, driver + "repairButton", GUIButton.Type.driver, false);
		Add<UILabel>(hud, driver + "StatusLabel");
		Add<UISlider>(hud, driver + "LevelProgBar");
		string car = "TopRightButtonWrapper/_2CarStatusWrapper/";
		HudButton(hud, car + "repairButton", GUIButton.Type.car, false);
		HudButton(hud, car + "skipButton", GUIButton.Type.car, true);
		Add<UILabel>(hud, car + "StatusLabel");
		Add<UISlider>(hud, car + "LevelProgBar");
	}

	static void HudButton(GameObject parent, string path, GUIButton.Type type, bool skip)
	{
		GameObject go = Child(parent, path);
		go.AddComponent<BoxCollider>();
		GUIButton b = go.AddComponent<GUIButton>();
		b.type = type;
		b.skip = skip;
	}

	/// <summary>
	/// The bottom bar the selected building (or garage slot) fills: details, upgrade and skip
	/// buttons, and its label. It starts shown (the buttons find their parts in Awake).
	/// </summary>
	static GameObject BuildBottomButtons(GameObject panel)
	{
		GameObject bottom = Child(panel, "BottomButtonWrapper");
		bottom.AddComponent<FinderBaseClass>();
		bottom.AddComponent<UILinearLayout>();
		GameObject details = BottomButton(bottom, "1BuildingDetailsButton");
		Add<UILabel>(details, "Label");
		details.AddComponent<BuildingDetailsScript>();
		GameObject upgrade = BottomButton(bottom, "2BuildingUpgradeButton");
		Add<UISprite>(upgrade, "DecoSprite");
		Add<UILabel>(upgrade, "Label");
		Add<UILabel>(upgrade, "Money/Amount");
		Add<UISprite>(upgrade, "Money/Sprite");
		upgrade.AddComponent<BuildingUpgradeScript>();
		GameObject skip = BottomButton(bottom, "3BuildingSkipButton");
		Add<UILabel>(skip, "Label");
		Add<UILabel>(skip, "Money");
		skip.AddComponent<BuildingSkipScript>();
		Add<UILabel>(bottom, "BuildingLabel");
		return bottom;
	}

	static GameObject BottomButton(GameObject bottom, string name)
	{
		GameObject go = Child(bottom, name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UILinearLayoutElement>();
		Add<UISprite>(go, "Background");
		Add<UISprite>(go, "Image");
		return go;
	}

	/// <summary>
	/// The work badges' manager on panel, its templates (hidden, under templatesParent): the
	/// progress badge (icon, time left, progress bar), the counter of finished work, the HUD text.
	/// </summary>
	static NotificationManager BuildNotifications(GameObject panel, GameObject templatesParent, Camera gameCamera, Camera uiCamera)
	{
		NotificationManager nm = panel.AddComponent<NotificationManager>();
		nm.GameCamera = gameCamera;
		nm.uiCamera = uiCamera;
		GameObject templates = Child(templatesParent, "Prefabs");
		templates.SetActive(false);
		GameObject progress = Child(templates, "ProgressNotification");
		Add<UISprite>(progress, "Background");
		Add<UISprite>(progress, "SpriteDeco");
		Add<UISprite>(progress, "Sprite");
		Add<UILabel>(progress, "Label");
		Add<UISprite>(progress, "Border");
		Add<UISlider>(progress, "Progress Bar").foregroundWidget = Add<UISprite>(progress, "Progress Bar/Foreground");
		progress.AddComponent<UIFollowTarget>();
		progress.AddComponent<BoxCollider>();
		progress.AddComponent<ProgressNotification>();
		nm.ProgressNotificationPrefab = progress;
		GameObject done = Child(templates, "CompleteNotification");
		Add<UILabel>(done, "Label");
		done.AddComponent<UIFollowTarget>();
		done.AddComponent<BoxCollider>();
		done.AddComponent<CompleteNotification>();
		nm.CompleteNotificationPrefab = done;
		nm.HUDprefab = Child(templates, "HUDText");
		nm.HUDprefab.AddComponent<HUDText>();
		return nm;
	}
}
