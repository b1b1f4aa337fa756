using UnityEngine;
using System.Collections;

/// <summary>
/// Knows which scene is shown and which one came before, and loads scenes by name (the name of a
/// Scene member is the name of the scene). Lives on its own object that survives scene loads.
/// </summary>
public class MenuScenesManager : MonoBehaviour
{
	public enum Scene
	{
		none,
		splash,
		mainmenu,
		garage,
		trainingRoom,
		trainingTrack,
		talentScoutRoom,
		quick_race,
		duel_levelSelection,
		regulations,
		tutorialQuickRace,
		generic,
		gpofrome
	}

	private static MenuScenesManager instance = null;

	private Scene currentScene = Scene.none;
	private Scene previousScene = Scene.none;

	// The load started for currentScene, until it is done.
	private AsyncOperation loadingOp = null;

	// A scene loaded in the background and held until ActivatePreparedLevel.
	private AsyncOperation preparedOp = null;
	private Scene preparedScene = Scene.none;

	public static MenuScenesManager getInstance()
	{
		if( instance == null )
		{
			GameObject go = new GameObject( "MenuScenesManager" );
			DontDestroyOnLoad( go );
			instance = go.AddComponent<MenuScenesManager>();
		}
		return instance;
	}

	void OnDestroy()
	{
		if( instance == this )
			instance = null;
	}

	/// <summary>
	/// Loads the scene. While that same scene is still loading, further calls do nothing. A scene
	/// already prepared in the background is activated instead of loaded again.
	/// </summary>
	public void changingSceneTo( Scene scene )
	{
		if( scene == currentScene && isLoading() )
			return;

		if( preparedOp != null )
		{
			if( preparedScene == scene )
			{
				ActivatePreparedLevel( scene );
				return;
			}
			// A load held back would hold every later one: it is let go, and this load follows it.
			preparedOp.allowSceneActivation = true;
			preparedOp = null;
			preparedScene = Scene.none;
		}

		enterScene( scene );
		loadingOp = Application.LoadLevelAsync( scene.ToString() );
	}

	public Scene getCurrentScene()
	{
		return currentScene;
	}

	public Scene getPreviousScene()
	{
		return previousScene;
	}

	/// <summary>
	/// Scene scripts call this when they start; the scene already current is left as it is, so the
	/// previous scene is kept.
	/// </summary>
	public void setCurrentScene( Scene scene )
	{
		if( scene != currentScene )
			enterScene( scene );
	}

	public bool isMenuScene()
	{
		return currentScene == Scene.mainmenu
			|| currentScene == Scene.garage
			|| currentScene == Scene.trainingRoom
			|| currentScene == Scene.talentScoutRoom;
	}

	/// <summary>
	/// The UI-only screens: track selection, duel selection and regulations.
	/// </summary>
	public bool is2DScene()
	{
		return currentScene == Scene.quick_race
			|| currentScene == Scene.duel_levelSelection
			|| currentScene == Scene.regulations;
	}

	/// <summary>
	/// Track scenes and the tutorial race; the simulator track is not a race.
	/// </summary>
	public bool isRaceScene()
	{
		return currentScene == Scene.tutorialQuickRace || isTrackScene( currentScene );
	}

	/// <summary>
	/// Starts loading the scene in the background without showing it; ActivatePreparedLevel shows
	/// it. The callback runs once the load is ready to be shown.
	/// </summary>
	public IEnumerator PrepareLoadAsync( Scene scene, AsyncOperationCallback cb = null )
	{
		// Nothing to prepare for the scene shown (or loading) now, or for one already prepared.
		if( scene == currentScene || ( preparedOp != null && preparedScene == scene ) )
			yield break;

		AsyncOperation op = Application.LoadLevelAsync( scene.ToString() );
		op.allowSceneActivation = false;
		preparedOp = op;
		preparedScene = scene;

		// A held load stops at 0.9 until it is allowed to activate.
		while( !op.isDone && op.progress < 0.9f )
			yield return null;

		if( cb != null )
			cb( op );
	}

	/// <summary>
	/// Shows the scene prepared by PrepareLoadAsync; with no such scene prepared it is loaded now.
	/// The callback runs when the scene has been loaded.
	/// </summary>
	public void ActivatePreparedLevel( Scene scene, AsyncOperationCallback cb = null )
	{
		if( preparedOp != null && preparedScene == scene )
		{
			AsyncOperation op = preparedOp;
			preparedOp = null;
			preparedScene = Scene.none;
			enterScene( scene );
			loadingOp = op;
			op.allowSceneActivation = true;
		}
		else
		{
			changingSceneTo( scene );
		}

		if( cb != null && loadingOp != null )
			StartCoroutine( waitForLoad( loadingOp, cb ) );
	}

	/// <summary>
	/// Loads a scene by name on top of the current one; the callback runs when it is loaded.
	/// </summary>
	public IEnumerator PrepareAdditiveAsync( string sceneName, AsyncOperationCallback cb )
	{
		AsyncOperation op = Application.LoadLevelAdditiveAsync( sceneName );
		yield return op;
		if( cb != null )
			cb( op );
	}

	private IEnumerator waitForLoad( AsyncOperation op, AsyncOperationCallback cb )
	{
		yield return op;
		cb( op );
	}

	private void enterScene( Scene scene )
	{
		previousScene = currentScene;
		currentScene = scene;
	}

	private bool isLoading()
	{
		return loadingOp != null && !loadingOp.isDone;
	}

	private static bool isTrackScene( Scene scene )
	{
		return scene == Scene.gpofrome;
	}
}
