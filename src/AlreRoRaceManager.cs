/*
 * Runs one race scene: it builds the circuit paths and starting grid, spawns the cars, then moves
 * through the qualification, start and in-race phases by polling the server, and switches scene
 * wrappers to the results when the user's car finishes. LateUpdate picks the phase from the race
 * status and the readyForRace flag. While waiting and not ready, it polls qualifications, which
 * load the vehicles and seed every lap. While waiting and ready, it polls for a start delay that
 * launches the startRace coroutine. In race, it reorders the cars and fetches lap updates every 2
 * s. Laps are counted in OnTriggerEnter, and the static instance lives from Awake to OnDestroy.
 */
using UnityEngine;
using viewer.model;
using common.model;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class AlreRoRaceManager : MonoBehaviour {
    /// <summary>
    /// loadVehicles overwrites this with the qualification count. loadGridPoints runs earlier, in
    /// Start, and sizes startGridPoints from the inspector value, so the number of qualifiers must
    /// not exceed it. The fake path uses the inspector value directly.
    /// </summary>
    public int vehicleNum;


    /// <summary>
    /// Stays 0 until the guarded block in startRace sets it to 1. manageVehicles only reorders cars
    /// once it is 1.
    /// </summary>
    protected int raceStatus;

    protected Vector3 startPoint;
    protected Vector3 lastPoint;
    protected Vector3[] startGridPoints;

	public GameObject vehiclePrefab;

	public GameObject raceResultSceneWrapper;
	public GameObject raceSceneWrapper;
	public GameObject raceQualificationSceneWrapper;


	protected static AlreRoRaceManager instance;

	/// <summary>
	/// Stored multiplied by 23 and divided back on read. For example, setScore(4) stores 92 and
	/// getScore returns 92 / 23 = 4.
	/// </summary>
	int score;
    public int getScore()
    {
        return score / 23;
    }
    public void setScore(int myValue)
    {
        this.score = myValue * 23;
    }

    Color _accuracyColor;

    public Color accuracyColor
    {
        get { return _accuracyColor; }
        set { _accuracyColor = value; }
    }

    float _accuracyValue;

    public float accuracyValue
    {
        get { return _accuracyValue; }
        set { _accuracyValue = value; }
    }


    int _minigameUsura;

    public int minigameUsura
    {
        get { return _minigameUsura; }
        set { _minigameUsura = value; }
    }


    int _minigameEnergia;

    public int minigameEnergia
    {
        get { return _minigameEnergia; }
        set { _minigameEnergia = value; }
    }

    float _tmpCarUsura;

    public float tmpCarUsura
    {
        get { return _tmpCarUsura; }
        set { _tmpCarUsura = value; }
    }

    float _tmpPilotaEnergia;

    public float tmpPilotaEnergia
    {
        get { return _tmpPilotaEnergia; }
        set { _tmpPilotaEnergia = value; }
    }


    int _numOfButtons;
    public int numOfButtons
    {
        get { return _numOfButtons; }
        set { _numOfButtons = value; }
    }


	/// <summary>
	/// Set from MUser in Awake and replaced by fakeUserId on the fake path. getVehicleById(-1)
	/// resolves to this id.
	/// </summary>
	protected int currentUserId = 1;

	public static bool isTesting = true;

	public int fakeUserId = 1;
	public int fakeLapCount = 5;
	public NGUIManager GUIMan;
	public MRace currentRace;

	/// <summary>
	/// Lateral spread of the grid. loadGridPoints scales it by m_scale and uses a quarter of it for
	/// the first slot and half of it for each step sideways.
	/// </summary>
	protected float startGridWidth = 20f;

	public static float m_scale = 0.125f;

	public Vector3[] Path;
	public Vector3[] AggressivePath;
	public UnitySteer.Vector3Pathway pathWay;
	public UnitySteer.Vector3Pathway aggressivePathWay;

	protected GameObject[] vehicles;
	public AlreRoVehicle lastFirstVehicle;

	/// <summary>
	/// Ratio of the track's fake timing to a real lap time. Both the duel tick in LateUpdate and
	/// each lap update recompute it.
	/// </summary>
	protected float currentTimingFactor = 1;

	/// <summary>
	/// Seconds between position refreshes in manageVehicles.
	/// </summary>
	public float VehiclePositionUpdateRatio = 2;

	protected float lastVehiclePositionUpdateTime = 0;
	public float getCurrentTimingFactor()
	{
		return this.currentTimingFactor;
	}
	/// <summary>
	/// Float division: fTiming 40 and rTiming 50 give 0.8. An rTiming of 0 gives infinity, or NaN
	/// if both are 0.
	/// </summary>
	public void setCurrentTimingFactor(float fTiming, float rTiming)
	{
		this.currentTimingFactor = fTiming / rTiming;
	}

	protected int whoIsOvertaking = -1;
	public int WhoIsOvertaking{
		get{return whoIsOvertaking;}
		set{whoIsOvertaking = value;}
	}

    [HideInInspector]
	public bool initRaceDataRequested = false;

	/// <summary>
	/// Null before Awake runs and after OnDestroy.
	/// </summary>
	public static AlreRoRaceManager getInstance()
	{
		return instance;
	}

	/// <summary>
	/// lastTimeCheckStartRace and requestingStartRace throttle goToRace, and the Qual pair below
	/// does the same for manageQualifications. timeForStartRace records when qualification data
	/// arrived.
	/// </summary>
	private float lastTimeCheckStartRace = 0;
	private bool requestingStartRace = false;

    private float raceUpdateTiming = 0;
	private bool isRequestingRaceUpdate = false;

	private bool qualificationStarted = false;
	private bool miniGameSended = false;
	private float timeForStartRace = 0;

	private float lastTimeCheckQual = 0;
	private bool requestingQual = false;
	private bool readyForRace = false;

	private Vector3 startDirection;

	void Awake () {
		instance = this;

		this.currentUserId = MUser.getInstance().Id;
	}

	/// <summary>
	/// initCircuit must run first because it builds the grid points and start direction that
	/// vehicle placement reads.
	/// </summary>
	void Start () {
		initCircuit ();

		Application.targetFrameRate = 60;

		this.currentRace = MUser.getInstance().CurrentSelectedRace;

		// A set flag lets the first duel tick in LateUpdate send a race update request instead of
		// only recomputing the timing factor.
		MiniGameSended = true;

		// With no selected race, the scene runs on local data. The in-race status and readyForRace
		// send LateUpdate straight to the race branch, and isRequestingRaceUpdate left true keeps
		// it from ever sending a lap update request.
		if (this.currentRace == null) {
			this.isRequestingRaceUpdate = true;
			this.initRaceDataRequested = true;

			this.currentUserId = this.fakeUserId;

			// loadFakeLaps replaces this object with its own MRace, so the track set below lands
			// on that one.
			this.currentRace = new MRace ();
			loadFakeLaps ();
			this.currentRace.setTrack (Tracks.getTrackById(7));
			// Uses the inspector vehicleNum, which matches the grid built in initCircuit.
			loadFakeVehicle ();

			this.raceQualificationSceneWrapper.SetActive (false);

			this.currentRace.setStatus( MRace.STATUS_IN_RACE );
			this.readyForRace = true;
			StartCoroutine (startRace (3));
		} 
	}
	/// <summary>
	/// Both named paths are resampled before being read, and the two pathways are built from the
	/// results. It then copies the driver's energy and the car's condition into the tmp fields and
	/// builds the grid, which reads Path, so the path must already be assigned.
	/// </summary>
	void initCircuit(){
		iTweenPath.FixConstantSpeedPath("circuito", 100, 0.8f);
		iTweenPath.FixConstantSpeedPath("aggressive", 100, 0.8f);
		
		this.Path = iTweenPath.GetPath("circuito");
		this.AggressivePath = iTweenPath.GetPath("aggressive");
		
		this.pathWay = new UnitySteer.Vector3Pathway (this.Path, 1, true);
		this.aggressivePathWay = new UnitySteer.Vector3Pathway (this.AggressivePath, 1, true);
		
		if (Client.debug) {
			Debug.Log ("PATH LENGTH: " + this.pathWay.TotalPathLength);
		}
		
		MDriver d = MTalentScout.getInstance ().getDriver ();
		MQRCar c = ChiefMechanic.getInstance ().getCurrentCar ();

		this.tmpPilotaEnergia = d.getEnergy();
		this.tmpCarUsura = c.getCondition();
		loadGridPoints ();

	}
	
	private void goToQualifications(){
        SoundManager.playFX(soundFX.enteringQualification);

		this.GUIMan.displayQualificationsCont ();
		this.raceQualificationSceneWrapper.SetActive (true);

		AlreRoAudioManager.getInstance().enableSources(AlreRoAudioManager.AudioLists.CROWD);
	}

	private void goToRace(){
		// Returns until 6 s have passed since manageQualifications stored timeForStartRace.
		if (Time.time - timeForStartRace < 6) {
			return;
		}
		// Polls at most every 0.5 s, and requestingStartRace keeps only one request in flight; a
		// reply of -1 clears the flag so the next poll asks again; a refusal (the race is gone on
		// the server) shows the race as cancelled, as a network error does.
		if (this.lastTimeCheckStartRace == 0 || Time.time - lastTimeCheckStartRace > 0.5f){
			this.lastTimeCheckStartRace = Time.time;
			if (!this.requestingStartRace){
				this.requestingStartRace = true;
				NetworkErrorCallback raceCancelled = delegate (WWW www){
					ModalManager.showMiniModal(
						"alert.raceCancelled.title", 
						"alert.raceCancelled.message", 
						"alert.raceCancelled.button",
						MiniModal.MiniModalButtonType.simple,
						delegate {
							MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
						}
					);
				           
				};
				// resp is the delay in seconds handed to startRace. On success requestingStartRace
				// stays true, so no further request is sent while the status is still waiting for
				// startRace to change it.
				ServerRequest.getInstance().getRaceStartDelay(delegate(System.Int32 resp, ServerPacket<System.Int32> response, string json ){
					if (response.isResultOp()){
						if (resp != -1){
							StartCoroutine ( startRace(resp) );
						} else {
							this.requestingStartRace = false;
						}
					} else {
						raceCancelled(null);
					}
				},
				raceCancelled
				);

			}
		}
	}

	/// <summary>
	/// Requires the current user's car among the vehicles, since getVehicleById(-1) is dereferenced
	/// twice. The race camera starts from the qualification camera's pose, and the qualification
	/// wrapper is only turned off afterwards so its camera can still be read.
	/// </summary>
	public void displayRaceScene(){
		this.raceSceneWrapper.SetActive (true);

		this.GUIMan.displayRaceGUI ();
		this.GUIMan.setLapCount (1);
		this.GUIMan.setMaxLapCount (this.currentRace.getTotalLaps () );
		this.GUIMan.setMaxPosition (this.vehicleNum);
		this.GUIMan.setPosition (this.getVehicleById (-1).GetComponent<AlreRoVehicle>().currentRacePosition);

		//taking camera position and directio from Qual Scene
		FinderBaseClass gb = this.raceQualificationSceneWrapper.GetComponent<FinderBaseClass>();
		Transform qualCameraT = gb.getGO ("MainCamera").transform;

		CameraMover cm = CameraMover.getInstance();
		if (cm == null) //quando gioco diretto da simulatore in debug
		{
			cm = this.raceSceneWrapper.GetComponent<FinderBaseClass>().getGO ("MainCamera").GetComponent<CameraMover>();
		}

		cm.gameObject.transform.position = qualCameraT.position;
		cm.gameObject.transform.rotation = qualCameraT.rotation;
		cm.setTarget( this.getVehicleById(-1).transform );

		this.raceQualificationSceneWrapper.SetActive (false);

        SoundManager.playFX(soundFX.enteringRace);
        SoundManager.playDelayedFX(soundFX.carEngineStart, false, 2f);

	}

	/// <summary>
	/// Waits delay seconds, shows the race scene and starts the "start" checkpoint game, then waits
	/// 4 more seconds before releasing the cars. Cars are spawned with maxWalkSpeed 0, so they stay
	/// still until this sets 5. Their engine sources are registered, and the user's own engine is
	/// cut to 30% volume.
	/// </summary>
	public IEnumerator startRace(int delay){
		Debug.Log ("Start race in " + delay);
		yield return new WaitForSeconds (delay);
		this.displayRaceScene ();

		PerpetualMiniGameCheckPoint.getCheckPoint("start").StartGame();

		yield return new WaitForSeconds(4);
		if (this.raceStatus == 0){ //certify that is only one procedure to start the race
			Debug.Log ("Starting Race!");

			this.currentRace.setStatus( MRace.STATUS_IN_RACE );
			this.raceStatus = 1;

			SteeringBehaviours vbeh = null;
			foreach (GameObject v in this.vehicles){
				vbeh = v.GetComponent<SteeringBehaviours>();
				vbeh.maxWalkSpeed = 5f;
                AlreRoAudioManager.getInstance().addSource(v.GetComponent<AudioSource>(), AlreRoAudioManager.AudioLists.ENGINES);
			}
			AlreRoAudioManager.getInstance().enableSources(AlreRoAudioManager.AudioLists.ENGINES);

			AlreRoAudioManager.getInstance().playCameraSource();

			this.getVehicleById(-1).audio.volume *= 0.3f;
		}
	}
	/// <summary>
	/// After the delay, swaps to the result wrapper, hides the race HUD and restores audio volumes.
	/// </summary>
	private IEnumerator goToResultScene(float delay){
		yield return new WaitForSeconds(delay);
		this.raceResultSceneWrapper.SetActive (true);
		this.raceSceneWrapper.SetActive (false);
        NGUIManager.getInstance().raceHUDWrapper.SetActive(false);

		//REPLACE AUDIO VOLUME Cars HUD
		AlreRoAudioManager.getInstance().MultiplyAllSourcesVolume( true);
		AlreRoAudioManager.getInstance().stopCameraSource();
	}

    //Lap finished
	void OnTriggerEnter (Collider other) {
        // The entering collider must carry an AlreRoVehicle, or v is null. Cars start on lap 0, so
        // the first crossing makes lap 1. With 5 total laps, the sixth crossing sets currentLapNum
        // to 6 and finishes the car.
        AlreRoVehicle v = other.GetComponent<AlreRoVehicle>();

		// A value at or below -1 is raised by one on each crossing.
		if (v.LastLapTimeSeconds <= -1) {
			v.LastLapTimeSeconds++;
		}

		v.currentLapNum++;

		if (v.currentLapNum > 1){
			v.currentLapStartPosition = v.currentRacePosition;
		}

        // The HUD lap counter stops at the total, so the finishing crossing does not show lap 6 of
        // 5.
        if (v.isCurrentUserCar() && v.currentLapNum <= this.currentRace.getTotalLaps())
        {
            NGUIManager.getInstance().setLapCount(v.currentLapNum);
        }
        if (v.currentLapNum <= this.currentRace.getTotalLaps())
        {
            v.CurrentLapTimeSeconds = getTimeForVehicleAndLap(v.userId, v.currentLapNum);
        }

		v.startLapTimeSeconds = Time.time;

		if ( v.isCurrentUserCar() ){

				//Enabling/Disabling laps minigame points
			if (v.currentLapNum > 1 && v.currentLapNum <= this.currentRace.getTotalLaps()) { // no nella prima lap
				PerpetualMiniGameCheckPoint.getCheckPoint ("otherLapsTime").GameEnabled = true;
			} else {
				PerpetualMiniGameCheckPoint.getCheckPoint ("otherLapsTime").GameEnabled = false;
			}

		}

        // Only the user's car triggers the result scene. Other cars are just marked finished.
        if (v.currentLapNum > this.currentRace.getTotalLaps())
        {//finish race

             v.hasFinished = true;
             if ( v.isCurrentUserCar() ){
				NGUIManager.getInstance().onRaceFinished();

                 StartCoroutine( goToResultScene(4.5f) );
             }
        }

        // Uses the position from the last manageVehicles pass, not one updated by this crossing.
        if (v.currentRacePosition == 1 )
        {
            lastFirstVehicle = v;
        }
	}

	public bool MiniGameSended{
		get{return this.miniGameSended;}
		set{this.miniGameSended = value;}
	}

    /// <summary>
    /// Stays idle until initRaceDataRequested is set. On the first frame where NGUIManager exists,
    /// the qualification view is shown once.
    /// </summary>
    void LateUpdate()
    {
		if (this.currentRace == null || !this.initRaceDataRequested) {
			return;
		}
		if (NGUIManager.getInstance() != null && !this.qualificationStarted) {
			this.GUIMan = NGUIManager.getInstance ();
			this.qualificationStarted = true;

            goToQualifications();
		}

		// readyForRace splits the waiting status: false polls qualifications, and true polls for
		// the start delay.
		if (this.currentRace.getStatus() == MRace.STATUS_WAIT && !this.readyForRace) {
			manageQualifications ();
		} else if (this.currentRace.getStatus() == MRace.STATUS_WAIT && this.readyForRace) {
			this.goToRace();
		} else if (this.currentRace.getStatus() == MRace.STATUS_IN_RACE && this.readyForRace){


            manageVehicles();
			// Everything below runs at most once every 2 s.
			if (this.raceUpdateTiming == 0 || Time.time - this.raceUpdateTiming > 2) {

								
				this.raceUpdateTiming = Time.time;
			 
	            if (this.currentRace.TypeInt == (int)MRace.RaceType.duel)
	            {
	                // A set flag is consumed and the tick goes on to request an update. Otherwise
	                // a duel tick only recomputes the timing factor from the leader's lap time and
	                // returns. Only Start and the property setter set the flag again.
	                if (this.MiniGameSended)
	                {
	                    this.MiniGameSended = false;
	                }
	                else
	                {
	                    AlreRoVehicle v = this.getVehicleByPosition(1).GetComponent<AlreRoVehicle>();
	                    this.setCurrentTimingFactor(currentRace.getTrack().getFakeTiming(), v.currentLapTimeSeconds);
	                    return;
	                }
	            }
		
	            // After sortVehicle, index 0 is the car furthest along the path.
	            AlreRoVehicle v1 = this.vehicles[0].GetComponent<AlreRoVehicle>();
	            // faccio richiesta di update del passo di gara
	            if (!isRequestingRaceUpdate && v1.currentLapNum <= this.currentRace.getTotalLaps())
				{
					// Asks for the next lap, except on the last lap, which is asked for again.
					// With 5 laps, lap 3 requests 4 and lap 5 requests 5. Lap 0 requests 1.
					int requestLap = (v1.currentLapNum == this.currentRace.getTotalLaps() ? v1.currentLapNum : v1.currentLapNum + 1);
					isRequestingRaceUpdate = true;
					ServerRequest.getInstance().getRaceUpdate(this.currentRace.getId(),
	                                       requestLap,
	                                       this.currentRace.getVersion(), 
	                                       delegate(MLap[] resp, ServerPacket<MLap[]> response, string json)
					{
						// Cleared before the result check, so a failed result still allows a
						// retry, as the error callback does.
						this.isRequestingRaceUpdate = false;

						if (response.isResultOp ()) {
							foreach (MLap lap in resp) {
								// The stored version is sent back with the next request.
								this.currentRace.setVersion (lap.getVersion ());
								lap.sortVechicleLap ();
								// The divisor is the time of the last entry after sortVechicleLap.
								this.setCurrentTimingFactor(currentRace.getTrack().getFakeTiming(), lap.getVehiclesLap()[ lap.getVehiclesLap().Count - 1 ].getTime() );
								this.currentRace.setLap (lap.getNumLap (), lap);

								// faccio apparire la notifica per velicoli che hanno attivato un bonus
								if (lap.getNumLap () == this.getVehicleById (-1).GetComponent<AlreRoVehicle> ().currentLapNum)
								{
										foreach( MVehicleLap vl in lap.getVehiclesLap() ){
											if ( vl.getBonusActived() || vl.BehChanged() ){
												AlreRoVehicle vehicle = this.getVehicleById(vl.getUserId()).GetComponent<AlreRoVehicle>();
												
												RaceNotificationManager.getInstance().
													addNotification(vehicle.userId, 
					                                            vehicle.carName,
					                                            (float) vl.getBonus(),
					                                            vl.getBehaviour(),
					                                            vehicle.isCurrentUserCar());
											}
								    	}
								}
							}

							this.refreshTimings();
						}

	                }, 
						delegate(WWW www)
						{
							this.isRequestingRaceUpdate = false;
						}
					);
	            }
	        }


        }



    }

    /// <summary>
    /// On success, it loads the vehicles, stores the first lap as lap 1 and builds laps 2 to total
    /// from the same vehicle-lap list. requestingQual then stays true, so qualifications are
    /// fetched only once. A failed result clears the flag so the next poll retries, and a network
    /// error sends the user back to the main menu.
    /// </summary>
    void manageQualifications()
    {
        //Qualificazioni dinamiche, effettua continue richieste quali al server, senza tempi fissi.
        if (this.lastTimeCheckQual == 0 || Time.time - lastTimeCheckQual > 0.5f)
        {
            this.lastTimeCheckQual = Time.time;
            if (!this.requestingQual)
            {
                this.requestingQual = true;
                ServerRequest.getInstance().getUsersRaceQualification(
				delegate(ReqDataQualAndFirstLap req, ServerPacket<ReqDataQualAndFirstLap> response, string json)
				{
					if (response.isResultOp () )
					{
	                    loadVehicles( req.getQualifications() );

	                    currentRace.setLap(1, req.getFirstLap() ); // faccio giro zero...come primo giro

	                    for ( int i = 2; i <= this.currentRace.getTotalLaps(); i++ )
	                    {
	                        this.currentRace.setLap(i, new MLap(i, req.getFirstLap().getVehiclesLap()) );
	                    }

	                    if (this.GUIMan == null)
	                    {
	                        this.GUIMan = NGUIManager.getInstance();
	                    }

	                    this.GUIMan.displayQualificationsTimes(req.getQualifications());

						this.readyForRace = true;

						timeForStartRace = Time.time;
	                }
	                else
	                {
	                    requestingQual = false;
	                }
	
	            },
				delegate( WWW www ) 
				 {
					ModalManager.showMiniModal(
						"alert.connectionError.title", 
						"alert.connectionError.message", 
						"alert.connectionError.button",
						MiniModal.MiniModalButtonType.simple,
						delegate {
							MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
						}
					);

				 });
            }
        }

    }

    public void refreshTimings()
    {
        AlreRoVehicle vComp = null;
        foreach (GameObject v in this.vehicles)
        {
            vComp = v.GetComponent<AlreRoVehicle>();
            // Lap 0 means the car has not crossed the line yet, and past the last lap it has finished: no lap to time.
            if (vComp.currentLapNum > 0 && vComp.currentLapNum <= this.currentRace.getTotalLaps())
            {
                vComp.CurrentLapTimeSeconds = this.getTimeForVehicleAndLap(vComp.userId, vComp.currentLapNum);
            }
        }
    }

	/// <summary>
	/// Sorts descending by total path distance, so a car at 120 comes before one at 80. Equal
	/// distances compare as 0.
	/// </summary>
	void sortVehicle(){
		Array.Sort(this.vehicles, delegate(GameObject v1, GameObject v2) {
			float d1 = v1.GetComponent<AlreRoVehicle>().getTotalPathDistance();
			float d2 = v2.GetComponent<AlreRoVehicle>().getTotalPathDistance();
			if (d1 < d2){
				return 1;
			} else if (d1 > d2){
				return -1;
			} else {
				return 0;
			}
		});
	 }

	/// <summary>
	/// The interval timer only advances once raceStatus is 1, so the check repeats every frame
	/// before that. The array is re-sorted only when the leader is over 3 s into its lap and its
	/// predictedEndTime exceeds 3. Positions then follow array order, and each car's nextV links to
	/// the car just ahead of it. The leader's nextV is left unchanged.
	/// </summary>
	private void manageVehicles()
	{
        //Vehicle position update
        if( this.lastVehiclePositionUpdateTime == 0 || Time.time - this.lastVehiclePositionUpdateTime > VehiclePositionUpdateRatio) {

            if (raceStatus == 1)
            {

                this.lastVehiclePositionUpdateTime = Time.time;

                AlreRoVehicle firstv =  this.getVehicleByPosition(1).GetComponent<AlreRoVehicle>();
                if ( firstv.startLapElapsedSeconds > 3 && firstv.predictedEndTime > 3 ){
              		sortVehicle();
              	}

                int currentPosition = 1;
                AlreRoVehicle currentVehicle = null;
                AlreRoVehicle nextVehicle = null;
				// Reset after each car, so only the cars whose position moved refresh their HUD
				// row.
				bool changed = false;

				foreach( GameObject v in this.vehicles){ 
					currentVehicle = (v).GetComponent("AlreRoVehicle") as AlreRoVehicle;
					
					// The HUD is told the user's new position only when it differs from the stored
					// one.
					if (currentVehicle.currentRacePosition != currentPosition ){
						changed = true;
						if ( currentVehicle.isCurrentUserCar() ){
							NGUIManager.getInstance().setPosition(currentPosition);
						}
					
					}
					currentVehicle.currentRacePosition = currentPosition;

					this.setNextPosition(currentVehicle);

					if (changed){
						v.GetComponent<alreRoVehicleHUDManager>().updateVehicleRowPosition();
					}

					currentPosition++;
					
					if (nextVehicle != null){
						currentVehicle.nextV = nextVehicle.gameObject;
					}
					
					nextVehicle = currentVehicle;
					changed = false;
				}
            }
        }

	}
	/// <summary>
	/// Position is 1 plus the number of cars on a later lap, plus the cars on the same lap with a
	/// smaller TotalLapTimeSeconds. v itself never counts, and equal times share a position. For
	/// example, v on lap 3 at 100 s, with others on lap 4, lap 3 at 95 s, lap 3 at 110 s and lap 2,
	/// gives p = 3.
	/// </summary>
	public void setNextPosition(AlreRoVehicle v){
		float lapNum = v.currentLapNum;
		float s;
		int p = 1;
		AlreRoVehicle currentVehicle;
		for (int i = 0; i<this.vehicles.Length; i++){
            currentVehicle = this.vehicles[i].GetComponent<AlreRoVehicle>();
			if ( currentVehicle.currentLapNum == lapNum ){
				s = currentVehicle.TotalLapTimeSeconds;
				if (s < v.TotalLapTimeSeconds ){
					p++;
				}
			}
			else if ( currentVehicle.currentLapNum > lapNum ){
				p++;
			}
		}
		v.targetRacePosition = p;
	}

    public void manageVehiclesOvertake(AlreRoVehicle v1, AlreRoVehicle v2)
    {
        Debug.Log("Sorpasso avvenuto: " + v1.currentRacePosition + " " + v2.currentRacePosition);
    }

	/// <summary>
	/// Returns the field itself, so callers see the reordering done by sortVehicle.
	/// </summary>
	public GameObject[] getVehicles(){
		return this.vehicles;
	}

	public int getRaceStatus(){
		return this.raceStatus;
	}

    public int getCurrentUserId(){
        return this.currentUserId;
    }
	public void setCurrentUserId(int i){
		this.currentUserId = i;
	}
	/// <summary>
	/// -1 means the current user. Returns null when no vehicles are loaded or no userId matches.
	/// </summary>
	public GameObject getVehicleById( int id ){
		if (id == -1) {
			id = this.currentUserId;
		}

		if (this.vehicles != null) {
			AlreRoVehicle v;
			foreach( GameObject g in this.vehicles ){
				v = g.GetComponent<AlreRoVehicle>();
				if (v.userId == id) {
					return g;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Positions are 1-based and follow the array order left by the last sort. Out-of-range values
	/// give null.
	/// </summary>
	public GameObject getVehicleByPosition(int pos){
		if (pos > 0 && pos < this.vehicles.Length + 1) {
			return this.vehicles[pos - 1];
		}
		return null;
	}

	/// <summary>
	/// Qualification order is grid order: qual[0] takes startGridPoints[0]. Each car starts with
	/// maxWalkSpeed 0, facing startDirection, and parented under the race wrapper.
	/// </summary>
	private void loadVehicles(MQualificationUser[] qual){
		GameObject prefab;
		AlreRoVehicle vComp;
		alreRoVehicleHUDManager vHUDComp;
		SteeringBehaviours vBehComp;
		
		this.vehicleNum = qual.Length;
		this.vehicles = new GameObject[this.vehicleNum];
		
		for(int i = 0; i < this.vehicleNum; i++){
			prefab = (GameObject)Instantiate(this.vehiclePrefab);
			vComp = prefab.AddComponent<AlreRoVehicle>();

			vComp.currentRacePosition = i + 1;
			vComp.startPosition = i + 1;

			vComp.userId = qual[i].getUserId();
			vComp.carName = qual[i].getDrivername(true);
            vComp.carShortName = qual[i].getDriverShortString();
			vComp.userName = qual[i].getUsername();
			vComp.nation = qual[i].getDriverNation();
			vComp.School = qual[i].getDriverSchool();
			vComp.Livery = qual[i].Livery;
			prefab.name = qual[i].getUsername();
		
			vHUDComp = prefab.AddComponent<alreRoVehicleHUDManager>();
            vHUDComp.HUDTarget = prefab.transform.FindChild("txtTarget");

			vBehComp = prefab.GetComponent<SteeringBehaviours>();
            vBehComp.enabled = true;

            vComp.currentLapStartPosition = i + 1;
		    

			vBehComp.maxWalkSpeed = 0f;
			
			this.vehicles[i] = prefab;
			
			prefab.transform.parent = this.raceSceneWrapper.transform;
			prefab.transform.position = this.startGridPoints[i];
			prefab.transform.LookAt(this.startGridPoints[i] + this.startDirection);
		}
	}
    /// <summary>
    /// vStart is the horizontal unit direction from the second-to-last path point to the first, and
    /// vParallel is sideways to it. With m_scale 0.125 and width 20, the first slot sits 0.625
    /// behind the start and 0.625 to one side. Each next slot flips side, moves 1.25 further back
    /// and 1.25 across, landing 0.625 on the other side, which gives a staggered two-column grid.
    /// </summary>
    private void loadGridPoints()
    {
		this.startGridPoints = new Vector3[this.vehicleNum];
		Vector3[] path = iTweenPath.GetPath("circuito");
		this.startPoint = path[0];
		this.lastPoint = path[path.Length - 2];
		Vector3 vStart = new Vector3(startPoint.x - lastPoint.x, 0, startPoint.z - lastPoint.z).normalized;
		Vector3 vParallel = Vector3.Cross(vStart, Vector3.up);

		float x = startPoint.x - vStart.x * 5 * AlreRoRaceManager.m_scale + AlreRoRaceManager.m_scale * vParallel.x * this.startGridWidth/ 4;
		// Slightly raised above the start point.
		float y = startPoint.y + 0.01f;
		float z = startPoint.z - vStart.z * 5 * AlreRoRaceManager.m_scale + AlreRoRaceManager.m_scale * vParallel.z * this.startGridWidth/ 4;
		
		this.startGridPoints[0] = new Vector3(x, y, z);

		for( int i=1; i<this.vehicleNum; i++){
			vParallel *= -1;

			x = x - vStart.x * 10 * AlreRoRaceManager.m_scale + AlreRoRaceManager.m_scale * vParallel.x * this.startGridWidth/ 2;
			z = z - vStart.z * 10 * AlreRoRaceManager.m_scale + AlreRoRaceManager.m_scale * vParallel.z * this.startGridWidth/ 2;
			
			this.startGridPoints[i] = new Vector3(x,y,z);
		}

		// Cars face along the last segment of the path.
		this.startDirection = (this.Path[this.Path.Length-1] - this.Path[this.Path.Length-2]).normalized;
	}
	public float getTimeForVehicleAndLap(int vehicleid, int lapcount){
        return this.currentRace.getTimeForVehicleAndLap(vehicleid, lapcount);
	}

	/// <summary>
	/// Reuses an existing vehicles array if one is allocated. User ids run from 1 to vehicleNum.
	/// Short names, nations and schools cycle over their lists. The first car gets the player's
	/// current livery, and the others get a random one from the JSON resource, which is loaded
	/// once.
	/// </summary>
	void loadFakeVehicle(){
		GameObject prefab;
		AlreRoVehicle vComp;
		alreRoVehicleHUDManager vHUDComp;
		SteeringBehaviours vBehComp;
		
		if (this.vehicles == null) {
			this.vehicles = new GameObject[this.vehicleNum];
		}

		if (MQRCar.liveries == null) {
			MQRCar.liveries = JsonMapper.ToObject<MCarLivery[]> (Resources.Load ("jsonFake/liveries", typeof(TextAsset)).ToString());
		}

		string[] names = new string[]  {"RIV", "SER", "PIR", "PAX", "FIO"};
		string[] nats = new string[] {"uk", "br", "it"};

		for(int i = 0; i < this.vehicleNum; i++){
			prefab = (GameObject)Instantiate(this.vehiclePrefab);
			vComp = prefab.AddComponent<AlreRoVehicle>();
			
			vComp.currentRacePosition = i + 1;
			vComp.startPosition = i + 1;

			vComp.userId = i + 1;
			vComp.carName = "Vehicle " + (i + 1);
			prefab.name = vComp.carName;
            vComp.carShortName = names[i%names.Length];
			vComp.nation = nats[i%nats.Length];
			vComp.School = i % System.Enum.GetNames(typeof(MDriver.Schools)).Length;
			if (i == 0) {
				vComp.Livery =  ChiefMechanic.getInstance ().CurrentCar.CurrentLivery;
			} else {
				vComp.Livery = MQRCar.liveries [UnityEngine.Random.Range (0, MQRCar.liveries.Length)];

			}
			
            vComp.currentLapStartPosition = i + 1;

			vHUDComp = prefab.AddComponent<alreRoVehicleHUDManager>();
            vHUDComp.HUDTarget = prefab.transform.FindChild("txtTarget");
			
			vBehComp = prefab.GetComponent<SteeringBehaviours>();
            vBehComp.enabled = true;
		
			vBehComp.maxWalkSpeed = 0f;
			
			this.vehicles[i] = prefab;
			
			prefab.transform.parent = this.raceSceneWrapper.transform;
			prefab.transform.position = this.startGridPoints[i];
			prefab.transform.LookAt(this.startGridPoints[i] + this.startDirection);
		}
	}

	/// <summary>
	/// Replaces currentRace and fills laps 1 to fakeLapCount.
	/// </summary>
	void loadFakeLaps(){
		int laps = this.fakeLapCount;
		this.currentRace =  new MRace();
		
		this.currentRace.setTotalLaps ( laps );
		this.currentRace.setTrack ( new MTrack() );

        for (int i = 1; i < laps + 1; i++)
        {
            this.currentRace.setLap(i, new MLap(i, getLaps()));
			
        }
	}

    /// <summary>
    /// Always five entries, for user ids 1 to 5, whatever vehicleNum is. The integer Random.Range
    /// excludes 100, so with a base of 40 the times fall between 40.00 and 40.99.
    /// </summary>
    private List<MVehicleLap> getLaps()
    {
        List<MVehicleLap> lapsList = new List<MVehicleLap>();
        for (int i = 0; i < 5; i++)
        {

			lapsList.Add(new MVehicleLap(this.fakeLapsBaseTime+ UnityEngine.Random.Range(0, 100)/100f, i + 1));
        }
        return lapsList;
    }
    public float fakeLapsBaseTime = 40;

    /// <summary>
    /// Restores the 30 fps cap, drops the registered paths and clears the singleton so getInstance
    /// returns null.
    /// </summary>
    void OnDestroy()
    {
		Application.targetFrameRate = 30;
		
		iTweenPath.clearPaths();
		instance = null;
	}

}
