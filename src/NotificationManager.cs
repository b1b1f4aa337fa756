/*
 * Keeps at most one progress badge, one completion badge and one floating HUD text object per id,
 * and each follows a world transform through UIFollowTarget using the game and UI cameras. Other
 * code reaches it through the static instance set in Awake and cleared in OnDestroy, so calls work
 * only while it exists. Adding a badge for a new id creates it and hides the given tooltip, while
 * adding for a known id only adds to the existing badge. Deleting removes the entry, destroys the
 * badge and lets the tooltip show again.
 */
using System.Collections.Generic;
using common.model;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	public GameObject ProgressNotificationPrefab;

	public GameObject CompleteNotificationPrefab;

	public Camera GameCamera;

	public Camera uiCamera;

	public GameObject HUDprefab;

	private static NotificationManager instance;

	private Dictionary<string, ProgressNotification> progressNotifications = new Dictionary<string, ProgressNotification>();

	private Dictionary<string, CompleteNotification> completeNotifications = new Dictionary<string, CompleteNotification>();

	private Dictionary<string, GameObject> HUDTextHash = new Dictionary<string, GameObject>();

	public static NotificationManager getInstance()
	{
		return NotificationManager.instance;
	}

	private void Awake()
	{
		NotificationManager.instance = this;
	}

	private void OnDestroy()
	{
		NotificationManager.instance = null;
	}

	public CompleteNotification addCompleteNotification(GameObject g, MWorker w, string id, Transform target, string message)
	{
		// The HUD text object for this id is created before the badge, so the badge's click can
		// later show its message through addHUDTextStandard.
		this.checkHUDPrefab(id, target);
		CompleteNotification completeNotification = null;
		if (!this.completeNotifications.ContainsKey(id))
		{
			this.disableTooltip(g);
			GameObject badge = NGUITools.AddChild(base.gameObject, this.CompleteNotificationPrefab);
			UIFollowTarget component = badge.GetComponent<UIFollowTarget>();
			component.gameCamera = this.GameCamera;
			component.uiCamera = this.uiCamera;
			component.target = target;
			completeNotification = badge.GetComponent<CompleteNotification>();
			this.completeNotifications.Add(id, completeNotification);
			// The id, target and tooltip are set before addMessage, since a later click and delete
			// read them; the first message makes the label read 1.
			completeNotification.setId(id).setTarget(target).setTooltip(g).addMessage(w, message).animate();
		}
		else
		{
			completeNotification = this.completeNotifications[id];
			completeNotification.addMessage(w, message);
		}
		return completeNotification;
	}

	public NotificationManager delCompleteNotification(GameObject g, string id)
	{
		if (this.completeNotifications.ContainsKey(id))
		{
			this.enableTooltip(g);
			CompleteNotification notification = this.completeNotifications[id];
			this.completeNotifications.Remove(id);
			// Unity runs Destroy at the end of the frame, so the removed badge can still run for
			// the rest of this frame.
			Object.Destroy(notification.gameObject);
		}
		return this;
	}

	/// <summary>
	/// The text is always red.
	/// </summary>
	public GameObject addHUDTextStandard(string id, Transform target, string txt, float time = 1)
	{
		return this.addHUDText(id, target, txt, Color.red, time);
	}

	public GameObject addHUDText(string id, Transform target, string txt, Color c, float time)
	{
		this.checkHUDPrefab(id, target);
		if (this.HUDTextHash.ContainsKey(id))
		{
			return this.HUDTextHash[id].GetComponent<HUDText>().Add(txt, c, time);
		}
		return null;
	}

	private GameObject checkHUDPrefab(string id, Transform target)
	{
		if (!this.HUDTextHash.ContainsKey(id))
		{
			// UIFollowTarget is added at runtime here, while the badge prefabs must already carry
			// one, since the add methods fetch it with GetComponent.
			GameObject hudText = NGUITools.AddChild(MyGPTHUDRoot.go, this.HUDprefab);
			UIFollowTarget uifollowTarget = hudText.AddComponent<UIFollowTarget>();
			uifollowTarget.gameCamera = this.GameCamera;
			uifollowTarget.uiCamera = this.uiCamera;
			uifollowTarget.target = target;
			this.HUDTextHash.Add(id, hudText);
			return hudText;
		}
		return this.HUDTextHash[id];
	}

	public ProgressNotification addProgressNotification(GameObject g, MWorker w, string id, Transform target)
	{
		this.checkHUDPrefab(id, target);
		ProgressNotification progressNotification = null;
		if (!this.progressNotifications.ContainsKey(id))
		{
			this.disableTooltip(g);
			GameObject badge = NGUITools.AddChild(base.gameObject, this.ProgressNotificationPrefab);
			UIFollowTarget component = badge.GetComponent<UIFollowTarget>();
			component.gameCamera = this.GameCamera;
			component.uiCamera = this.uiCamera;
			component.target = target;
			progressNotification = badge.GetComponent<ProgressNotification>();
			this.progressNotifications.Add(id, progressNotification);
			progressNotification.setId(id).setTooltip(g).addWorker(w);
		}
		else
		{
			progressNotification = this.progressNotifications[id];
			progressNotification.addWorker(w);
		}
		return progressNotification;
	}

	public NotificationManager delProgressNotification(GameObject g, string id)
	{
		if (this.progressNotifications.ContainsKey(id))
		{
			this.enableTooltip(g);
			ProgressNotification progressNotification = this.progressNotifications[id];
			this.progressNotifications.Remove(id);
			// Unity's equality treats a destroyed object as null, so this skips a badge whose
			// object is already gone.
			if (progressNotification != null && progressNotification.gameObject != null)
			{
				Object.Destroy(progressNotification.gameObject);
			}
		}
		return this;
	}

	private NotificationManager enableTooltip(GameObject g)
	{
		if (g != null)
		{
			GOState component = g.GetComponent<GOState>();
			if (component != null)
			{
				// The counter holds how many badges hide the same tooltip. With a progress badge
				// and a completion badge on it, the counter is 2; deleting one leaves 1 and the
				// tooltip stays hidden, and deleting the other reaches 0 and shows it. Clamping at
				// 0 keeps extra enable calls from making it negative.
				component.counter--;
				if (component.counter <= 0)
				{
					component.counter = 0;
					g.SetActive(true);
				}
			}
		}
		return this;
	}

	private NotificationManager disableTooltip(GameObject g)
	{
		if (g != null)
		{
			GOState component = g.GetComponent<GOState>();
			if (component != null)
			{
				component.counter++;
				if (component.counter > 0)
				{
					g.SetActive(false);
				}
			}
		}
		return this;
	}
}
