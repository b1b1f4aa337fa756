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
		Add<AudioSource>(sound, "MusicPlayer");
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

	/// <summary>The mini modal: a ModalWindow with its text, close button and two button kinds.</summary>
	public static GameObject BuildMiniModal()
	{
		GameObject go = new GameObject("MiniModal");
		ModalWindow w = go.AddComponent<ModalWindow>();
		w.title = Add<UILabel>(go, "title");
		go.AddComponent<MiniModal>();
		Add<UILabel>(go, "text");
		Child(go, "CloseButton");
		Add<UILabel>(go, "Buttons/SimpleButton/Label");
		Add<UILabel>(go, "Buttons/CurrencyButton/Label");
		Add<UILabel>(go, "Buttons/CurrencyButton/price");
		Add<UISprite>(go, "Buttons/CurrencyButton/currencySprite");
		return go;
	}
}
