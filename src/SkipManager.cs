using UnityEngine;

/// <summary>
/// The race tutorial's skip button; RaceTutorialManager shows and hides it through getInstance.
/// </summary>
public class SkipManager : MonoBehaviour {

	private static SkipManager instance;

	public static SkipManager getInstance () {
		return instance;
	}

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}
}
