/*
 * Shows a HUD countdown and progress bar for whichever registered worker will finish soonest, and
 * lets the player spend credits to skip that worker's job. addWorker registers workers and
 * subscribes to their working and finish events. onWorkerWorking always redraws from firstWorker,
 * whichever worker raised the event. When a worker finishes it is unsubscribed and removed, and
 * the soonest remaining worker takes over the icon; when none remain, the notification asks
 * NotificationManager to delete it using the tooltip and id given earlier. OnEnable and OnDisable
 * resubscribe and unsubscribe with the object's active state, and OnEnable also drops workers that
 * stopped while it was disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using common.model;
public class ProgressNotification : FinderBaseClass
{
	/// <summary>
	/// Child names passed to the FinderBaseClass lookups in Awake; they must match the child
	/// objects under this notification.
	/// </summary>
	static string backgroundName = "Background";
	static string spriteDecoName = "SpriteDeco";
	static string spriteName = "Sprite";
	static string labelName = "Label";
	static string borderName = "Border";
	static string progressBarName = "Progress Bar";

	GameObject toolTip;
	string id;
	/// <summary>
	/// The worker with the smallest time to complete; it drives the label, bar, icon and skip
	/// offer.
	/// </summary>
	MWorker firstWorker;
	List<MWorker> workers = new List<MWorker>();

	UISprite background;
	UISprite spriteDeco;
	UISprite sprite;
	UILabel label;
	UISprite border;
	UISlider progressBar;

	Callback onClickCallback;

	/// <summary>
	/// Caches the widgets once; setTime, setProgress and setCurrentSpriteName write through these
	/// fields.
	/// </summary>
	void Awake()
	{
		background = getSprite( backgroundName );
		spriteDeco = getSprite( spriteDecoName );
		sprite = getSprite( spriteName );
		label = getLabel( labelName );
		border = getSprite( borderName );
		progressBar = getProgress( progressBarName );
	}

	void OnClick()
	{
		// show stays false for any worker that is not one of the four handled types, so a click
		// then does nothing.
		bool show = false;
		int credits = 0;
		string title = "alert.skip.generic.title";
		string message = "alert.skip.generic.message";
		string doit = "alert.skip.generic.button";
		Callback callback = () => {};
		// The skip offered is the one of the worker shown now, even if another is first when the
		// player confirms.
		MWorker worker = firstWorker;

		if( firstWorker is MTalentScout )
		{
			show = true;
			credits = CompDriverParameters.getDriverHiringSkipPrice();
			// Each skip callback first closes the mini modal it was opened from, so the store that
			// a skip opens when credits are short stays on top.
			callback = () => { ModalManager.getInstance().closeLast(); TalentScoutManager.SkipSearchingDriver(); };
		}
		else if( firstWorker is MHandyMan )
		{
			show = true;
			// The cost is read at click time, so the modal shows the price at that moment, not
			// when the player confirms.
			credits = (( MHandyMan ) firstWorker).CurrentCar().getRepairSkipCost();
			callback = () => { ModalManager.getInstance().closeLast(); ComponentModalMain.SkipRepairCar(false); };
		}
		else if( firstWorker is MMechanic )
		{
			show = true;
			credits = (( MMechanic ) firstWorker).CurrentComponent().getUpgradeSkipCost();
			callback = () => { ModalManager.getInstance().closeLast(); ComponentModalMain.SkipUpgradeComponent(( ( MMechanic )worker).CompType, false); };
		}
		else if( firstWorker is MBuilding )
		{
			show = true;
			credits = (( MBuilding ) firstWorker).getUpgradeSkipCost();
			callback = () => { ModalManager.getInstance().closeLast(); (( MBuilding ) worker).SkipUpgrade(); };
		}

		if( show )
		{
			SoundManager.playFX( soundFX.buttonStandard );
			ModalManager.showMiniModal( title, message, doit, MiniModal.MiniModalButtonType.credits, callback, true, credits );
		}
	}

	public ProgressNotification setId( string i )
	{
		id = i;
		return this;
	}

	public ProgressNotification setTooltip( GameObject g )
	{
		toolTip = g;
		return this;
	}

	ProgressNotification setTime( int duration )
	{
		label.text = Utils.formatTimeSeconds( duration );
		return this;
	}

	ProgressNotification setProgress( float progress )
	{
		progressBar.value = progress;
		return this;
	}

	ProgressNotification delete()
	{
		NotificationManager.getInstance().delProgressNotification( toolTip, id );
		return this;
	}

	ProgressNotification setCurrentSpriteName( MWorker w )
	{
		// Reset to the defaults on every call so the icon of a previous first worker never carries
		// over; the deco stays hidden unless one of the four types matches.
		this.sprite.spriteName = "update-house";
		this.spriteDeco.spriteName = "update-house";
		this.spriteDeco.gameObject.SetActive( false );
		if( w is MTalentScout )
		{
			this.sprite.spriteName = "upgrade_talent";
			this.spriteDeco.gameObject.SetActive( true );
		}
		else if( w is MHandyMan )
		{
			this.sprite.spriteName = "upgrade_chassis";
			this.spriteDeco.spriteName = "repair_orange";
			this.spriteDeco.gameObject.SetActive( true );
		}
		else if( w is MMechanic )
		{
			switch( ( ( MMechanic )w ).CompType )
			{
				// Any component type without its own case shows the chassis icon.
				case MQRComponent.CompType.Chassis: default: sprite.spriteName = "upgrade_chassis"; break;
				case MQRComponent.CompType.Engine: sprite.spriteName = "upgrade_engine"; break;
				case MQRComponent.CompType.Tyres: sprite.spriteName = "upgrade_tyres"; break;
			}
			this.spriteDeco.gameObject.SetActive( true );
		}
		else if( w is MBuilding )
		{
			this.sprite.spriteName = "upgrade_building";
			this.spriteDeco.gameObject.SetActive( true );
		}

		return this;
	}

	public ProgressNotification addWorker( MWorker w )
	{
		// A duplicate add is ignored, so a worker is never subscribed twice from here.
		if( !workers.Contains( w ) )
		{
			bool isFirst = true;
			MWorker checkWorking;
			//register to the first working, is always the first in the list;
			for( int i = 0; i < workers.Count; i++ )
			{
				checkWorking = workers[i];
				// The new worker becomes first only if it is not slower than any listed worker,
				// and ties go to the newcomer: with 120 and 60 listed, a new 90 is not first, but
				// a new 60 is.
				if( w.getTimeToCompleteWorking() > checkWorking.getTimeToCompleteWorking() )
				{
					isFirst = false;
					break;
				}
			}

			if( isFirst )
			{
				firstWorker = w;
			}

			workers.Add( w );
			w.onWorkingEvent += onWorkerWorking;
			w.onFinishWorkingEvent += onWorkerFinish;
			setCurrentSpriteName( firstWorker );
			//update first time the notification
			onWorkerWorking( firstWorker );
		}
		return this;
	}

	void OnEnable()
	{
		// Finished workers are collected first because onWorkerFinish removes them from workers,
		// which cannot change while the foreach walks it.
		List<MWorker> toBeRemoved = new List<MWorker>();
		foreach( MWorker w in workers )
		{
			w.onWorkingEvent += onWorkerWorking;
			w.onFinishWorkingEvent += onWorkerFinish;
			if( !w.isWorking() )
			{
				toBeRemoved.Add( w );
			}
		}

		foreach( MWorker w in toBeRemoved )
		{
			onWorkerFinish( w );
		}
		toBeRemoved.Clear();
	}

	void OnDisable()
	{
		foreach( MWorker w in workers )
		{
			w.onWorkingEvent -= onWorkerWorking;
			w.onFinishWorkingEvent -= onWorkerFinish;
		}
	}

	public void onWorkerWorking( MWorker w )
	{
		// The argument is ignored; the display always follows firstWorker. The percentage is
		// scaled to the slider's 0 to 1 range, so 45 becomes 0.45.
		setTime( firstWorker.getTimeToCompleteWorking() );
		setProgress( firstWorker.getWorkingPercentage() / 100f );
	}

	public void onWorkerFinish( MWorker w )
	{
		w.onWorkingEvent -= onWorkerWorking;
		w.onFinishWorkingEvent -= onWorkerFinish;

		workers.Remove( w );

		// The soonest remaining worker is found with a strict less-than, so on a tie the earlier
		// one in the list wins. The label and bar change only on the next working event.
		if( workers.Count > 0 )
		{
			firstWorker = null;
			foreach( MWorker work in workers )
			{
				if( firstWorker == null || work.getTimeToCompleteWorking() < firstWorker.getTimeToCompleteWorking() )
				{
					firstWorker = work;
				}
			}
			setCurrentSpriteName( firstWorker );
		}
		else
		{
			// Removal goes through NotificationManager with the toolTip and id set by setTooltip
			// and setId.
			delete();
		}
	}
}
