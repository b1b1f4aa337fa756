/*
 * Shows a badge with a count of pending completion messages, each paired with its worker.
 * addMessage appends to the queue and redraws the count with a punch animation. Each click takes
 * the oldest message, shows it as floating HUD text, removes it from the worker's alerts and saves
 * the worker. Once the last message is used up, the badge asks the notification manager to remove
 * it.
 */
using System.Collections.Generic;
using common.model;
using UnityEngine;

public class CompleteNotification : FinderBaseClass
{
	private GameObject toolTip;

	private Transform target;

	private string id;

	private int numOfMessages;

	private List<KeyValuePair<MWorker, string>> messages = new List<KeyValuePair<MWorker, string>>();

	public CompleteNotification setTarget(Transform t)
	{
		this.target = t;
		return this;
	}

	public CompleteNotification setId(string i)
	{
		this.id = i;
		return this;
	}

	public CompleteNotification setTooltip(GameObject g)
	{
		this.toolTip = g;
		return this;
	}

	private void OnClick()
	{
		SoundManager.playFX(soundFX.completeNotificationClick, false, false);
		// Messages are used oldest first: with three queued, one click shows the first, leaves the
		// label at 2 and keeps the other two for later clicks.
		MWorker worker = this.messages[0].Key;
		string message = this.messages[0].Value;
		NotificationManager.getInstance().addHUDTextStandard(this.id, this.target, message, 1f);
		worker.Alerts.Remove(message);
		worker.saveData();
		this.messages.RemoveAt(0);
		this.numOfMessages = this.messages.Count;
		this.refreshCount();
		if (this.messages.Count == 0)
		{
			this.delete();
		}
	}

	public CompleteNotification addMessage(MWorker w, string m)
	{
		this.messages.Add(new KeyValuePair<MWorker, string>(w, m));
		this.numOfMessages = this.messages.Count;
		this.refreshCount();
		return this;
	}

	private CompleteNotification refreshCount()
	{
		this.getLabel("Label").text = this.numOfMessages.ToString();
		this.animate();
		return this;
	}

	public CompleteNotification animate()
	{
		iTween.PunchScale(base.gameObject, new Vector3(3f, 3f, 1f), 1f);
		return this;
	}

	private CompleteNotification delete()
	{
		NotificationManager.getInstance().delCompleteNotification(this.toolTip, this.id);
		return this;
	}
}
