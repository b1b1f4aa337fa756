using UnityEngine;
using System.Collections;

/// <summary>
/// In-race popup on RaceNotificationManager's prefab: a driver's name, then the bonus that driver
/// got or the driving style it switched to. It sits in a numbered slot, leaves by itself after a
/// few seconds, and tells the manager when it is gone.
/// </summary>
public class RaceNotification : MonoBehaviour {

	public static bool AnimationEnabled = true;

	// Vertical distance between two slots, in HUD units; slot 1 is at the top.
	private const float SLOT_HEIGHT = 50f;
	private const float SHOWN_SECONDS = 4f;
	private const float FADE_SECONDS = 0.3f;

	private int slot;
	private bool shown = false;
	private bool leaving = false;
	private float leaveTime;

	/// <summary>
	/// Fills the labels: the first UILabel under the popup gets the driver's name (yellow for the
	/// current user's driver), the second the message; a one-label popup gets both.
	/// </summary>
	public RaceNotification init (string driverName, float bonus, int behId, bool currentUserDriver) {
		string message;
		if (bonus != 0) {
			message = (bonus > 0 ? "+" : "") + bonus.ToString("0.##");
		} else {
			message = getBehaviourLabel(behId);
		}

		// The manager's panel may be off (a mini-game's result is showing): its labels count too.
		UILabel[] labels = GetComponentsInChildren<UILabel>(true);
		if (labels.Length > 1) {
			labels[0].text = driverName;
			labels[1].text = message;
		} else if (labels.Length == 1) {
			labels[0].text = driverName + " " + message;
		}
		if (labels.Length > 0) {
			labels[0].color = currentUserDriver ? Color.yellow : Color.white;
		}

		if (AnimationEnabled) {
			foreach (UILabel l in labels) {
				l.alpha = 0f;
				TweenAlpha.Begin(l.gameObject, FADE_SECONDS, 1f);
			}
		}
		shown = true;
		leaveTime = Time.time + SHOWN_SECONDS;
		// While the manager's panel is off, OnEnable starts it on the panel's return.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(leaveAfter(SHOWN_SECONDS));
		}
		return this;
	}

	/// <summary>
	/// The manager's panel is switched off during mini-game results, which ends coroutines: on
	/// return the popup takes up its stay, or its leaving, again.
	/// </summary>
	void OnEnable () {
		if (!shown) {
			return;
		}
		StopAllCoroutines();
		if (leaving) {
			StartCoroutine(leave());
		} else {
			StartCoroutine(leaveAfter(Mathf.Max(0, leaveTime - Time.time)));
		}
	}

	public void setPosition (int slot) {
		this.slot = slot;
		transform.localPosition = new Vector3(0, -(slot - 1) * SLOT_HEIGHT, 0);
	}

	/// <summary>
	/// Fades out (when animations are on) and destroys the popup; returns the slot it frees. A popup
	/// already leaving is not sent off twice, and is renamed so the manager's "veh" + id lookup finds
	/// only the popup that replaces it.
	/// </summary>
	public int goAway () {
		if (!leaving) {
			leaving = true;
			gameObject.name += " leaving";
			StopAllCoroutines();
			if (gameObject.activeInHierarchy) {
				StartCoroutine(leave());
			}
		}
		return slot;
	}

	private IEnumerator leaveAfter (float seconds) {
		yield return new WaitForSeconds(seconds);
		goAway();
	}

	private IEnumerator leave () {
		if (AnimationEnabled) {
			foreach (UILabel l in GetComponentsInChildren<UILabel>()) {
				TweenAlpha.Begin(l.gameObject, FADE_SECONDS, 0f);
			}
			yield return new WaitForSeconds(FADE_SECONDS);
		}
		if (RaceNotificationManager.getInstance() != null) {
			RaceNotificationManager.getInstance().subNotificationNum();
		}
		Destroy(gameObject);
	}

	private static string getBehaviourLabel (int behId) {
		switch (behId) {
		case 0: return Translate.l("modal.regulation.driver.conservative");
		case 2: return Translate.l("modal.regulation.driver.pushCurves");
		case 3: return Translate.l("modal.regulation.driver.pushStraights");
		case 4: return Translate.l("modal.regulation.driver.pushOvertaking");
		default: return Translate.l("modal.regulation.driver.normal");
		}
	}
}
