using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using viewer.model;

/// <summary>
/// The race scene's HUD: qualification times, lap and position counters, the track title, the
/// finish banner, and a registry of HUD elements that mini-games add and remove by key. The other
/// race scripts read its public widgets directly.
/// </summary>
public class NGUIManager : MonoBehaviour {

	public GameObject raceHUDWrapper;
	public GameObject DriverTimingsHUDWrapper;
	public GameObject PMGPanel;
	public GameObject PMGResultPrefab;
	public GameObject BehaviourContainer;
	public GameObject behaviourButton;
	public UILabel multiplicator;
	public UILabel superScore;
	public UILabel percentage;
	// 0 miss, 1 bad, 2 nice, 3 great, 4 perfect
	public Texture[] resultTextures;

	public GameObject qualificationsHUDWrapper;
	public GameObject raceFinishedHUDWrapper;
	public UILabel lapLabel;
	public UILabel positionLabel;
	public UILabel titleLabel;

	// Vertical distance between two qualification rows, in HUD units.
	private const float ROW_HEIGHT = 30f;
	private const float TITLE_FADE = 0.5f;
	private const float TITLE_SHOWN = 3f;

	private static NGUIManager instance;

	private int lapCount;
	private int maxLapCount;
	private int position;
	private int maxPosition;
	private Dictionary<string, GameObject> elements = new Dictionary<string, GameObject>();

	public static NGUIManager getInstance () {
		return instance;
	}

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}

	public void displayQualificationsCont () {
		if (qualificationsHUDWrapper != null) {
			qualificationsHUDWrapper.SetActive(true);
		}
		if (raceHUDWrapper != null) {
			raceHUDWrapper.SetActive(false);
		}
	}

	/// <summary>
	/// One row per entry in the order given: grid position, driver and qualifying time (seconds).
	/// Rows left from a longer earlier list are hidden.
	/// </summary>
	public void displayQualificationsTimes (MQualificationUser[] qual) {
		if (qualificationsHUDWrapper == null) {
			return;
		}
		int i = 0;
		for (; i < qual.Length; i++) {
			UILabel row = getQualificationRow(i, true);
			row.gameObject.SetActive(true);
			row.text = (i + 1) + ". " + qual[i].getDrivername(true) + "  " + Utils.formatTimeMillis(qual[i].getQualificationtime());
			row.color = qual[i].getUserId() == getCurrentUserId() ? Color.yellow : Color.white;
		}
		UILabel unused;
		while ((unused = getQualificationRow(i, false)) != null) {
			unused.gameObject.SetActive(false);
			i++;
		}
	}

	public void displayRaceGUI () {
		if (qualificationsHUDWrapper != null) {
			qualificationsHUDWrapper.SetActive(false);
		}
		if (raceHUDWrapper != null) {
			raceHUDWrapper.SetActive(true);
		}
		if (DriverTimingsHUDWrapper != null) {
			DriverTimingsHUDWrapper.SetActive(true);
		}
	}

	public void setLapCount (int lap) {
		lapCount = lap;
		refreshLap();
	}

	public void setMaxLapCount (int laps) {
		maxLapCount = laps;
		refreshLap();
	}

	public void setPosition (int pos) {
		position = pos;
		refreshPosition();
	}

	public void setMaxPosition (int pos) {
		maxPosition = pos;
		refreshPosition();
	}

	public void onRaceFinished () {
		if (raceFinishedHUDWrapper != null) {
			raceFinishedHUDWrapper.SetActive(true);
		}
	}

	/// <summary>
	/// Fades in the track's name, keeps it for a few seconds, then fades it out.
	/// </summary>
	public void animateTitle () {
		if (titleLabel == null) {
			return;
		}
		AlreRoRaceManager race = AlreRoRaceManager.getInstance();
		if (race != null && race.currentRace != null && race.currentRace.getTrack() != null
		    && !string.IsNullOrEmpty(race.currentRace.getTrack().getName())) {
			titleLabel.text = Translate.l(race.currentRace.getTrack().getName());
		}
		titleLabel.gameObject.SetActive(true);
		titleLabel.alpha = 0f;
		TweenAlpha.Begin(titleLabel.gameObject, TITLE_FADE, 1f);
		StartCoroutine(hideTitle(TITLE_SHOWN));
	}

	/// <summary>
	/// Instantiates prefab in the race HUD and keeps it under key; an element already under that key
	/// is removed first.
	/// </summary>
	public GameObject addPrefab (string key, GameObject prefab) {
		removeElement(key);
		GameObject go = NGUITools.AddChild(raceHUDWrapper != null ? raceHUDWrapper : gameObject, prefab);
		elements.Add(key, go);
		return go;
	}

	public void removeElement (string key) {
		GameObject go;
		if (elements.TryGetValue(key, out go)) {
			elements.Remove(key);
			if (go != null) {
				Destroy(go);
			}
		}
	}

	private IEnumerator hideTitle (float delay) {
		yield return new WaitForSeconds(delay);
		TweenAlpha.Begin(titleLabel.gameObject, TITLE_FADE, 0f);
	}

	private void refreshLap () {
		if (lapLabel != null) {
			lapLabel.text = lapCount + "/" + maxLapCount;
		}
	}

	private void refreshPosition () {
		if (positionLabel != null) {
			positionLabel.text = position + "/" + maxPosition;
		}
	}

	private int getCurrentUserId () {
		AlreRoRaceManager race = AlreRoRaceManager.getInstance();
		return race != null ? race.getCurrentUserId() : -1;
	}

	/// <summary>
	/// Row i of the qualification list, a label made under the qualifications panel when create is
	/// set; null when it does not exist and create is not set.
	/// </summary>
	private UILabel getQualificationRow (int i, bool create) {
		Transform t = qualificationsHUDWrapper.transform.FindChild("qualRow" + i);
		if (t != null) {
			return t.GetComponent<UILabel>();
		}
		if (!create) {
			return null;
		}
		GameObject go = new GameObject("qualRow" + i);
		go.layer = qualificationsHUDWrapper.layer;
		go.transform.parent = qualificationsHUDWrapper.transform;
		go.transform.localPosition = new Vector3(0, -i * ROW_HEIGHT, 0);
		go.transform.localScale = Vector3.one;
		return go.AddComponent<UILabel>();
	}
}
