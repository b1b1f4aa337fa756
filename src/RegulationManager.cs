/*
 * Runs the pre-race regulation screen: a driver tab and three component tabs whose slider edits
 * possibleCar, compared against currentCar, while a countdown runs. Awake takes both cars from
 * ChiefMechanic, resolves the track (track 1 when no race is selected) and sets the countdown.
 * LateUpdate ticks about once a second: it counts down, then sends the subscription once, then
 * leaves for race selection if the screen is still up 10 seconds after sending. On a successful
 * reply, goToRace waits 3 seconds and switches to the track scene. Two error codes show a
 * race-expired modal instead.
 */
using System;
using System.Collections;
using UnityEngine;

using common.model;
using common;
using viewer.model;

public class RegulationManager : FinderBaseClass
{
	public enum RegulationTab
	{
		driver,
		engine,
		chassis,
		tyres
	};

	public GameObject DriverBehCont;
	public GameObject CompRegCont;
	public GameObject parent;

	public RegulationTab currentTab;
	MQRCar currentCar, possibleCar;
	MRace currentRace;
	MTrack currentTrack;	

	bool driverSetted;

	/// <summary>
	/// Starts true so the first components-tab view draws the bars; refreshCarSkills clears it
	/// after drawing.
	/// </summary>
	bool carModified = true;

	/// <summary>
	/// Slider position at which the tick sound last played.
	/// </summary>
	float previousSliderValue = 0.5f;

	float startSendingRegToServerTime;

	bool isSending;

	/// <summary>
	/// Seconds left on the countdown; LateUpdate lowers it by one per tick until it passes zero.
	/// </summary>
	int timer;

	float lastUpdateTiming;

	static RegulationManager instance;
	public static RegulationManager getInstance()
	{
		return instance;
	}

	void onBehaviourChange( int index )
	{
		possibleCar.setDriverBehavior( index );
	}
	
	void Awake()
	{
		instance = this;
		refreshView();
		currentCar = ChiefMechanic.getInstance().getCurrentCar();
		possibleCar = ChiefMechanic.getInstance().getPossibleCar();
		// Seeds the editable possible car from the current car before any slider change.
		possibleCar.CopySkillFrom( currentCar );
		currentRace = MUser.getInstance().CurrentSelectedRace;
		if( currentRace == null )
		{
			currentTrack = Tracks.getTrackById( 1 );
		}
		else
		{
			currentTrack = currentRace.getTrack();
		}
		
		Utils.mapRaceToGUI( this, "LeftSide/TrackDetailsWrapper", currentTrack, currentRace != null ? currentRace.getTotalLaps() : currentTrack.getLaps() );
		// The countdown ends 3 seconds before DeltaAssembly (a race's default 30 without a race).
		timer = ( currentRace != null ? currentRace.DeltaAssembly : 30 ) - 3;
	}

	void Start()
	{
		SoundManager.playFX( soundFX.enteringRegulation );
		MenuCameraManager.getInstance().fadeBackground( 0f, 1f, false );
	}

	void OnDestroy()
	{
		resetHash();
		instance = null;
	}

	public void refreshComponentTab( RegulationTab tabtype )
	{
		// Selecting the tab already shown does nothing; a new tab marks the car modified so its
		// bars and slider are redrawn.
		if( tabtype != currentTab )
		{
			currentTab = tabtype;
			carModified = true;
			refreshView();
		}
	}

	void refreshView()
	{
		switch( currentTab )
		{
			case RegulationTab.driver :
			{
				viewDriverTab();
			}
			break;
			
			default :
			{
				viewComponentsTab();
			}
			break;
		}		
	}

	void viewDriverTab()
	{
		getLabel( "CommonContents/_regulationLabel" ).text = Translate.l( "modal.regulation.driver" );
		// The regulation label is hidden on the driver tab; refreshCarSkills shows it again.
		getLabel( "CommonContents/_regulationLabel" ).gameObject.SetActive( false );
		{
			DriverBehCont.SetActive( true );
			CompRegCont.SetActive( false );

			// driverSetted makes the driver details fill only once per screen.
			if( !driverSetted )
			{
				MDriver driver = MTalentScout.getInstance().getDriver();
				//set driver
				string prefix = "DriverBehCont/";
				getTexture( prefix + "DataContainer/_spriteFlag" ).mainTexture = Resources.Load<Texture2D>( "flags/flag-" + driver.Nation );
				// [3E8FCF] ... [-] is NGUI colour markup around the highlighted values.
				getLabel( prefix + "DataContainer/_labelRow1" ).text = driver.Name + " " + driver.Surname + " - [3E8FCF]" + Translate.l( "driver.level" ) + " " + driver.Level + "[-]";
				getLabel( prefix + "DataContainer/_labelRow2" ).text = Translate.l( "driver.age" ) + ": [3E8FCF]" + driver.Age + " " + Translate.l( "driver.yearsOld" ) + "[-] - " + Translate.l( "driver.school" ) + ": [3E8FCF]" + driver.School.ToString() + "[-]";
				driverSetted = true;
			}
		}
	}

	void viewComponentsTab()
	{
		refreshCarSkills();
		DriverBehCont.SetActive( false );
		CompRegCont.SetActive( true );
	}

	void refreshCarSkills()
	{
		// Bars, label and slider position are redrawn only when carModified is set.
		if( carModified )
		{
			Utils.refreshCarProgressBar( this, "CompRegCont/", currentCar, possibleCar, currentTrack );
			carModified = false;
			
			getLabel( "CommonContents/_regulationLabel" ).gameObject.SetActive( true );
			switch( currentTab )
			{
				case RegulationTab.engine:
				{
					getLabel( "CommonContents/_regulationLabel" ).text = Translate.l( "modal.regulation.engine" );
					getProgress( "CompRegCont/Slider" ).value = MQRComponent.mapRegValueToUi( possibleCar.getEngine_regulation() );
					getLabel( "CompRegCont/carRegLabel1" ).text = "+" + Translate.l( "modal.regulation.spd" );
					getLabel( "CompRegCont/carRegLabel2" ).text = "+" + Translate.l( "modal.regulation.acc" );
				}
				break;
				
				case RegulationTab.tyres:
				{
					getLabel( "CommonContents/_regulationLabel" ).text = Translate.l( "modal.regulation.tyres" );
					getProgress( "CompRegCont/Slider" ).value = MQRComponent.mapRegValueToUi( possibleCar.getTyre_regulation() );
				}
				break;
				
				case RegulationTab.chassis:
				{
					getLabel( "CommonContents/_regulationLabel" ).text = Translate.l( "modal.regulation.aerodynamic" );
					getProgress( "CompRegCont/Slider" ).value = MQRComponent.mapRegValueToUi( possibleCar.getAero_regulation() );
					getLabel( "CompRegCont/carRegLabel1" ).text = "+" + Translate.l( "modal.regulation.res" );
					getLabel( "CompRegCont/carRegLabel2" ).text = "-" + Translate.l( "modal.regulation.res" );
				}
				break;
			}
			getProgress( "CompRegCont/Slider" ).ForceUpdate();
		}
	}
	
	public void OnSliderChange()
	{
		float newPosition = getProgress( "CompRegCont/Slider" ).value;
		// The slider snaps to steps of 0.1: a value of 0.46 gives 4.6, rounded to 5, so 0.5.
		float tickValue = Mathf.Round( newPosition / 0.1f );
		newPosition = getProgress( "CompRegCont/Slider" ).value = tickValue * 0.1f;
		carModified = true;
		// The tick sound plays only once the slider has moved at least one step from where it last
		// sounded.
		if( Mathf.Abs( previousSliderValue - newPosition ) >= 0.1f )
		{
			previousSliderValue = newPosition;
			SoundManager.playFX( soundFX.behaviourWheelEffect, true );
		}
		
		switch( currentTab )
		{
			case RegulationTab.engine:
			{
				// The snapped UI position is converted back to a regulation value for the active
				// tab; the driver tab has no case and changes nothing.
				possibleCar.setEngine_regulation( MQRComponent.mapRegUIToValue( newPosition ) );
			}
			break;
			
			case RegulationTab.tyres:
			{
				possibleCar.setTyre_regulation( MQRComponent.mapRegUIToValue( newPosition ) );
			}
			break;
			
			case RegulationTab.chassis:
			{
				possibleCar.setAero_regulation( MQRComponent.mapRegUIToValue( newPosition ) );
			}
			break;
		}
		
		// Bars are redrawn on every slider change, without waiting for carModified.
		Utils.refreshCarProgressBar( this, "CompRegCont/", currentCar, possibleCar, currentTrack );
	}

	void LateUpdate()
	{
		// A zero lastUpdateTiming lets the first frame tick at once; after that a tick needs more
		// than one second to pass.
		if( lastUpdateTiming == 0f || Time.time - lastUpdateTiming > 1 )
		{
			lastUpdateTiming = Time.time;
			// timer 0 is still shown, so with a DeltaAssembly of 30 the timer starts at 27 and the
			// label shows 27 down to 0, 28 ticks, before sending.
			if( timer > -1 )
			{
				getLabel( "LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel" ).text = Utils.formatCountDown( timer );
				timer--;
				return;
			}
			else if( !isSending )
			{
				startSendingRegToServerTime = Time.time;
				sendRegulationServer();
				return;
			}
			else if( Time.time - startSendingRegToServerTime > 10 )
			{
				if( MUser.getInstance().CurrentRaceType == (int)MRace.RaceType.quick_race )
				{
					MenuScenesManager.getInstance().changingSceneTo( MenuScenesManager.Scene.quick_race );
				}
				else
				{
					MenuScenesManager.getInstance().changingSceneTo( MenuScenesManager.Scene.duel_levelSelection );
				}
			}
		}
	}

	void sendRegulationServer()
	{
		// isSending makes the request go out only once per screen.
		if( !isSending )
		{
			isSending = true;
			MenuCameraManager.getInstance().bgSprite.gameObject.SetActive( true );
			Vector3 bgPos;
			bgPos = MenuCameraManager.getInstance().bgSprite.transform.localPosition;
			try
			{
				// The background is brought forward and faded to opaque; any exception is only
				// logged, so the request is still sent.
				MenuCameraManager.getInstance().bgSprite.transform.localPosition = new Vector3( bgPos.x, bgPos.y, - 200f );
				MenuCameraManager.getInstance().fadeBackground( 1f, 0.5f, true );
			}
			catch( Exception e )
			{
				if( Client.debug ) Debug.Log( "RegulationManager: " + e.ToString() );
			}

			ServerRequest.getInstance().sendConfSubscribeUser( new NetworkCallback<string>(( data, response, json ) => 
			{
				// A reply that arrives after the regulations scene has been left is ignored.
				if( MenuScenesManager.getInstance().getCurrentScene() == MenuScenesManager.Scene.regulations )
				{
					if( response.isResultOp() )
					{
						if( Client.hasPro )
						{
							// Pro clients start loading the track scene in the background while
							// goToRace waits.
							StartCoroutine( MenuScenesManager.getInstance().PrepareLoadAsync( currentTrack.getTrackScene(), null ) );
						}
						StartCoroutine( goToRace() );
					}
					else
					{
						if( Client.debug ) Debug.Log( "Race Regulations Error: " + response.getErrorCode() );
						// Only these two codes show the race-expired modal; other errors are just
						// logged and the 10-second fallback applies.
						if( response.getErrorCode() == 1004 || response.getErrorCode() == 1005 )
						{
							ModalManager.showMiniModal( "alert.regulation.raceexpired.title",
													   "alert.regulation.raceexpired.message",
													   "alert.regulation.raceexpired.button",
													   MiniModal.MiniModalButtonType.simple,
													   ()=>{
														ModalManager.getInstance().closeLast();
														if( MUser.getInstance().CurrentRaceType == (int)MRace.RaceType.quick_race )
														{
															MenuScenesManager.getInstance().changingSceneTo( MenuScenesManager.Scene.quick_race );
														}
														else
														{
															MenuScenesManager.getInstance().changingSceneTo( MenuScenesManager.Scene.duel_levelSelection );
														}
													}, true, 0 )
								.getLast().showCloseButton(false);
						}
					}
				}
			} ), null );	
		}
	}

	/// <summary>
	/// Waits 3 seconds, then activates the preloaded scene for pro clients or loads it directly
	/// otherwise, and destroys parent.
	/// </summary>
	public IEnumerator goToRace()
	{
		yield return new WaitForSeconds( 3f );
		if( Client.hasPro )
		{
			MenuScenesManager.getInstance().ActivatePreparedLevel( currentTrack.getTrackScene(), null );
		}
		else
		{
			MenuScenesManager.getInstance().changingSceneTo( currentTrack.getTrackScene() );
		}
		parent.SetActive( false );
		Destroy( parent );
		yield break;
	}
}
