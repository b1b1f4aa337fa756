/*
 * A badge that queues (worker id, text) messages and shows their count. Each click pops the oldest
 * message, shows its text as floating HUD text for 2 seconds and passes the remaining count to
 * onClickEvent. The badge hides when the queue empties, and addMessage shows it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using common.model;
public class SimpleCompleteNotification : FinderBaseClass
{
	GameObject toolTip;
	string id;
	List<KeyValuePair<int, string>> messages = new List<KeyValuePair<int, string>>();
	int numOfMessages;
	public GameObject tooltip;

	public event Action<int> onClickEvent = ( a ) => {};

	void OnClick()
	{
		SoundManager.playFX( soundFX.completeNotificationClick );
		int idWorker = messages[0].Key;
		string message = messages[0].Value;
		this.messages.RemoveAt( 0 );
		this.numOfMessages = this.messages.Count;
		refreshCount();
		// The key uses the count left after removal, so popping one of three messages gives
		// "msg_2".
		this.tooltip = NotificationManager.getInstance().addHUDTextStandard( "msg_" + messages.Count, transform, message, 2f );
		this.tooltip.GetComponentInChildren<UILabel>().transform.localScale = new Vector3( 20f, 20f, 20f );
		if( this.messages.Count == 0 )
		{
			delete();
		}

		if( onClickEvent != null )
		{
			onClickEvent( this.numOfMessages );
		}
	}

	public SimpleCompleteNotification addMessage( int w, string m )
	{
		this.messages.Add( new KeyValuePair<int, string>( w, m ) );
		gameObject.SetActive( true );
		this.numOfMessages = this.messages.Count;
		refreshCount();
		return this;
	}

	public SimpleCompleteNotification clearMessages()
	{
		this.messages.Clear();
		this.numOfMessages = this.messages.Count;
		refreshCount();
		return this;
	}

	SimpleCompleteNotification refreshCount()
	{
		getLabel( "Label" ).text = numOfMessages.ToString();
		animate();
		return this;
	}

	public SimpleCompleteNotification animate()
	{
		return this;
	}

	SimpleCompleteNotification delete()
	{
		gameObject.SetActive( false );
		return this;
	}
}
