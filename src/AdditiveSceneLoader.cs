/*
 * Calls the menu scenes manager's PrepareAdditiveAsync for one scene at start, and from its
 * completion callback does the same for a second scene.
 */
using UnityEngine;
using System.Collections;

public class AdditiveSceneLoader : MonoBehaviour {
 
    public string sceneToLoad;
    public string sceneToLoadAfter;
 
    private void Start()
    {
		StartCoroutine(MenuScenesManager.getInstance().PrepareAdditiveAsync(sceneToLoad, delegate(AsyncOperation async) { 
			// Only an empty name skips the second load.
			if(sceneToLoadAfter!=string.Empty)
				StartCoroutine(MenuScenesManager.getInstance().PrepareAdditiveAsync(sceneToLoadAfter, delegate(AsyncOperation async2) { ; }));
		}));
    }

    IEnumerator activateCameraFlags()
    {
        yield return new WaitForSeconds(.5f);
    }
}
