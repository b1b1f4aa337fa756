/*
 * Skips one LateUpdate, then animates the title, gives the main camera a skybox and 60° view, and
 * destroys itself.
 */
using UnityEngine;

public class RaceSceneLoadManager : MonoBehaviour
{
	private bool skipFirstFrame = true;

	private void LateUpdate()
	{
		if (this.skipFirstFrame)
		{
			this.skipFirstFrame = false;
			return;
		}
		NGUIManager.getInstance().animateTitle();
		Camera.main.clearFlags = CameraClearFlags.Skybox;
		Camera.main.fieldOfView = 60f;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
