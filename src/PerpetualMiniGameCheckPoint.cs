/*
 * Drives one perpetual minigame at a track checkpoint. Each instance registers itself by gameName
 * in a static table and loads its step list from a JSON resource in Start. It starts on trigger,
 * automatically or on call, depending on StartsOn. While running, LateUpdate spawns each step's
 * button or curve prefab once the next step's delay has passed, and spawned steps report back
 * through addScore, which drives the combo multiplier, score and accuracy HUD. When the last step
 * reports, showResult grades the run and applies a bonus; half a second later the result is sent
 * to the server and the spawned objects are cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using common.model;

public class PerpetualMiniGameCheckPoint : MonoBehaviour
{	public int circuitId=1;
		public int gameId=1;
		public int difficultId=1;
		public bool GameEnabled=true;
		public string gameName = string.Empty;
		/// <summary>
		/// OnTriggerEnter waits for the local player's vehicle to enter the collider, AutoStart
		/// starts at the end of initSteps, and OnlyOnCall waits for the public StartGame.
		/// </summary>
		public enum startsOn
		{
				OnTriggerEnter,
				AutoStart,
				OnlyOnCall,
		}

		public bonusType BonusType;
		public float startDelay;
		public startsOn StartsOn;
		
		public GameObject PMGContainer;
		public GameObject PMGButtonPrefab;
		public GameObject PMGCurvePrefab;
		public GameObject HUDContainer;
		public PMGMultiplicator previewsMultiplicator;
		public PMGMultiplicator currentMultiplicator;
		public GameObject PMGResultPrefab;
		
		private bool isRunning = false;

		private float maxScore = 0;
		private float score = 0;
		private bool instanced = false;

		private static GameObject multPrefab;
		public UILabel multiplicator;
		public UILabel superScore;
		public UILabel percentage;
		private float percentageValue;
		/// <summary>
		/// These static HUD totals are shared by every checkpoint and are reset in each instance's
		/// Start.
		/// </summary>
		private static int superScoreTmp;
		private static float percentageTmp;
		private static int multiplicatorTmp = 1;
		private static int numOfButtonTmp;
		private bool scoreAnimation = false;
		private static float previousScoreTmp;
		private bool isMissedAgain = false;
		private bool isNotTutorial;

		/// <summary>
		/// Indexed by the result grade (0-3) from showResult to colour the result panel.
		/// </summary>
		private string[] scoreColors = new string[] {"bd1515", "f36708", "38791d", "38791d"};

		/// <summary>
		/// Both constants feed calcTimeBonus; the worked example is there.
		/// </summary>
		public static float TIME_GAME_BALANCE = 0.4f;
		public static float TIME_GAME_PAD_BONUS = 0.5f;
		/// <summary>
		/// Points awarded per graded step in addScore, before the multiplier is applied.
		/// </summary>
		private static  int PERFECT = 100;
		private static int GREAT = 60;
		private static int NICE = 40;
		private static int BAD = 10;

		private static Hashtable checkPoints;
		
		/// <summary>
		/// Adding under an existing key replaces the earlier checkpoint, so only one live
		/// checkpoint per gameName can be looked up.
		/// </summary>
		public static void addCheckPoint (string key, PerpetualMiniGameCheckPoint p) {
		if(checkPoints == null) {
			checkPoints = new Hashtable();
		}
		if(!checkPoints.ContainsKey(key)) {
			checkPoints.Add(key, p);
		}else{
			checkPoints[key] = p;
		}
	}
	public static void removeCheckPoint (string key) {
		if(checkPoints == null) {
			checkPoints = new Hashtable();
		}
		if(checkPoints.ContainsKey(key)) {
			checkPoints.Remove(key);
		}
	}
	
	/// <summary>
	/// Returns null when nothing is registered or the key is absent.
	/// </summary>
	public static PerpetualMiniGameCheckPoint getCheckPoint(string key){
		if(checkPoints == null) {
			checkPoints = new Hashtable();
			return null;
		}
		if(!checkPoints.ContainsKey(key)) {
			return null;
		}
		return (PerpetualMiniGameCheckPoint)checkPoints[key];
	}
	
	public static void clearCheckPoints () {
		if(checkPoints != null) {
			checkPoints.Clear ();
		}
	}
		
	/// <summary>
	/// Registering in Awake makes the checkpoint findable by name before any Start runs; the
	/// multiplier prefab is loaded once and kept in a static.
	/// </summary>
	void Awake () {
		addCheckPoint(gameName, this);
		if (multPrefab == null) 
			multPrefab = (GameObject)Resources.Load("MulTMP");
		JsonExtend.AddExtensions ();
	}
	
	void OnDestroy () {
		removeCheckPoint(gameName);
	}

	// Use this for initialization
	void Start ()
	{
		superScoreTmp = 0;
		percentageTmp = 0;
		multiplicatorTmp = 1;
		previousScoreTmp = 0;
		numOfButtonTmp = 0;
		initSteps ();
		// Outside the tutorial scene, addScore drives the combo, score and accuracy HUD and pushes
		// totals to the race manager.
		isNotTutorial = (MenuScenesManager.getInstance().getCurrentScene() != MenuScenesManager.Scene.tutorialQuickRace);
	}


	void OnTriggerEnter (Collider c)
	{
		AlreRoVehicle v = c.GetComponent<AlreRoVehicle> ();
		if (v != null && StartsOn == startsOn.OnTriggerEnter && !isRunning && v.isCurrentUserCar())
			startGame ();
	}

	public float getScore(){
		return score;
	}

		void initSteps ()
		{
		// For example, circuitId 1, gameId 2 and difficultId 3 load MiniGamesJson/1_2_3.
		TextAsset jsonAsset =(TextAsset) Resources.Load("MiniGamesJson/"+circuitId+"_"+gameId+"_"+difficultId, typeof(TextAsset));
		string json=jsonAsset.ToString();
		if(Client.debug)
			Debug.Log("DEBUG "+ json);
			loadStepsFromString (json);

		if (StartsOn == startsOn.AutoStart && !isRunning) {
			startGame();
		}
		}
		
		void loadStepsFromString (string s)
		{
				// LitJson fills one PMGJsonMapper per array entry, and getStep converts each into
				// a step in file order.
				PMGJsonMapper[] jsonSteps = JsonMapper.ToObject<PMGJsonMapper[]> (s);
				steps = new aPMGStep[jsonSteps.Length];
				for (int i = 0; i < jsonSteps.Length; i++) {
						steps [i] = jsonSteps [i].getStep ();
				}
		}


		float lastTimeUpdate;

		/// <summary>
		/// Checks run at most every 0.1 s, so a step's delay, measured from when the previous step
		/// was spawned, can fire up to about 0.1 s late. For example, a 0.35 s delay triggers at
		/// the first check after 0.35 s. A nextStepDelay of -1 means no step is left.
		/// </summary>
		void LateUpdate ()
		{
				if (isRunning) {
			// A lastTimeUpdate of 0 lets the first frame check immediately.
			if(lastTimeUpdate == 0 || Time.time-lastTimeUpdate>0.1f) {
				lastTimeUpdate=Time.time;
						if (nextStepDelay != -1 && Time.time - currentStepTime > nextStepDelay) {
								loadNextStep ();	
						}
				}
		}
		}

		void startGame ()
		{
		if (GameEnabled) {
				isRunning = true;
			// HUD references come from NGUIManager at start time, replacing any values set in the
			// inspector.
			PMGResultPrefab=NGUIManager.getInstance().PMGResultPrefab;
			HUDContainer=NGUIManager.getInstance().raceHUDWrapper;
			PMGContainer=NGUIManager.getInstance().PMGPanel;
			multiplicator=NGUIManager.getInstance().multiplicator;
			superScore=NGUIManager.getInstance().superScore;
			percentage=NGUIManager.getInstance().percentage;
		
			loadNextStep ();
				}
		}

		public void setRunning (bool status)
		{
				isRunning = status;
				// animation is the flag handed to each spawned button through setAnimationStatus.
				animation = status;
		}

		public void StartGame ()
		{
				if (StartsOn == startsOn.OnlyOnCall && !isRunning)
						startGame ();
		}

		public void executeSingleStep ()
		{
				// The step spawned here gets animation on; steps spawned later get it off until
				// setRunning(true).
				animation = true;
				loadNextStep ();
				animation = false;
		}

		float currentStepTime;
		float nextStepDelay;
		int stepIndex = 0;

		aPMGStep[]steps;
		aPMGStep currentStep;
		private bool animation = true;

		/// <summary>
		/// Spawns steps[stepIndex] under PMGContainer from the button or curve prefab. The prefab
		/// may carry the NoNGUI component or the NGUI one, and whichever is found receives a copy
		/// of the step, this checkpoint and a zIndex. Buttons get minus the remaining step count:
		/// with 5 steps, step 0 gets -5 and the last gets -1. Curves get 0.
		/// </summary>
		void loadNextStep ()
		{
				if (steps != null)
						if (steps.Length > stepIndex) {
				currentStep = steps [stepIndex];
								currentStepTime = Time.time;
				aPMGStep lastStep=null;
								if (currentStep.GetType () == typeof(PMGButton)) {
										GameObject button = NGUITools.AddChild (PMGContainer, PMGButtonPrefab);
										NoNGUIPMGButton pmgButton = button.GetComponent<NoNGUIPMGButton> ();
										if (pmgButton == null) {
												PMGButton nguiButton = button.GetComponent<PMGButton> ();
												nguiButton.copyFrom (currentStep);
												nguiButton.CheckPoint = this;
												nguiButton.zIndex = -(steps.Length - stepIndex);
												nguiButton.setAnimationStatus (animation);
					lastStep=nguiButton;
										} else {
												pmgButton.copyFrom (currentStep);
												pmgButton.CheckPoint = this;
												pmgButton.zIndex = -(steps.Length - stepIndex);
												pmgButton.setAnimationStatus (animation);
												pmgButton.pixelFix = NGUITools.GetRoot (HUDContainer).transform.localScale.x;
						lastStep=pmgButton;
										}
				// numOfButtonTmp is the divisor of the accuracy percentage; buttons count once and
				// curves twice.
				numOfButtonTmp++;
								} else if (currentStep.GetType () == typeof(PMGCurve)) {
										GameObject button = NGUITools.AddChild (PMGContainer, PMGCurvePrefab);
										NoNGUIPMGCurve pmgButton = button.GetComponent<NoNGUIPMGCurve> ();
										if (pmgButton == null) {
												PMGCurve nguiCurve = button.GetComponent<PMGCurve> ();
												nguiCurve.copyFrom (currentStep);
												nguiCurve.CheckPoint = this;
												nguiCurve.zIndex = 0;
						lastStep=nguiCurve;
										} else {
												pmgButton.pixelFix = NGUITools.GetRoot (HUDContainer).transform.localScale.x;
										pmgButton.copyFrom (currentStep);
										pmgButton.CheckPoint = this;
										pmgButton.zIndex = 0;
						lastStep=pmgButton;
										}
					numOfButtonTmp+=2;
								}
								stepIndex++;
								// The next step's delay is read now. On the final step, the step
								// is flagged IsLastStep so its report ends the game, and running
								// stops.
								if (stepIndex < steps.Length) {
										aPMGStep nextStep = steps [stepIndex];
										nextStepDelay = nextStep.delay;
								} else {
					lastStep.IsLastStep=true;
										nextStepDelay = -1;
										isRunning = false;
								}
						}
		}

		public void previousStep ()
		{
				// Stepping back makes the following loadNextStep spawn the same index again.
				stepIndex--;
		}

		/// <summary>
		/// Ids 0-4 map to miss, bad, nice, great and perfect, matching the grade PMGCurve computes;
		/// any other id plays the miss sound.
		/// </summary>
		public void PlaySfx(int id){
			soundFX fx=soundFX.minigameMiss;
			switch(id){
			case 0:
				fx=soundFX.minigameMiss;
				break;
			case 1:
				fx=soundFX.minigameBad;
				break;
			case 2:
				fx=soundFX.minigameNice;
				break;
			case 3:
				fx=soundFX.minigameGreat;
				break;
			case 4:
				fx=soundFX.minigamePerfect;
				break;
			}
			SoundManager.playFX(fx, false, false);
		}
		
		/// <summary>
		/// s is the points a step earned out of ms. Outside the tutorial, the first zero-score
		/// report resets the multiplier to 1, and isMissedAgain blocks further resets until a hit
		/// clears it.
		/// </summary>
		public void addScore (float s, float ms = 100, bool lastStep = false)
		{

			if(isNotTutorial == true && s == 0 && isMissedAgain == false) {
				multiplicatorTmp = 1;
				isMissedAgain = true;
				setMultiplicatorGui();
			}

				score += s;
				maxScore += ms;
			if(isNotTutorial == true) {
				// The raw percentage is bucketed. For example, s 75 of 100 is 75, above 60, so it
				// earns GREAT (60) points; exactly 90 is also GREAT, and anything at most 1 scores
				// 0.
				float realScore = s/ms*100;
				if (realScore>90) {
					realScore = PERFECT;
				} else if(realScore > 60) {
					realScore = GREAT;
				} else if (realScore > 40) {
					realScore = NICE;
				} else if (realScore > 1) {
					realScore = BAD;
				} else {
					realScore =0;
					// miss
				}
				setScoreGui((int)realScore);
				setPercentageGui(realScore);

				// Any positive s counts as a hit for the combo, even one too small to earn tier
				// points.
				if(s > 0) {
					isMissedAgain = false;
					multiplicatorTmp++;
					setMultiplicatorGui();
				}
			}

				// The last report shows the result, pushes the totals to the race manager outside
				// the tutorial, then starts the delayed send by name.
				if (lastStep) {
						showResult ();

			if(isNotTutorial == true) {
				AlreRoRaceManager.getInstance().setScore(superScoreTmp);
				AlreRoRaceManager.getInstance().accuracyColor = percentage.color;
				AlreRoRaceManager.getInstance().accuracyValue = percentageValue;
				AlreRoRaceManager.getInstance().numOfButtons = numOfButtonTmp;
			}
						
			StartCoroutine("delaySendMiniGame");
								}
		}

		public void setMultiplicatorGui() {


			// The animated multiplier label is created once from the loaded prefab and then
			// reused; create replays its shrink each time.
			if(currentMultiplicator == null) {
				GameObject newMod = (GameObject)Instantiate(multPrefab, multiplicator.transform.position, Quaternion.identity);
				newMod.name = "MultTMP"+multiplicatorTmp;
				newMod.transform.localScale = multiplicator.transform.localScale;
				newMod.transform.parent = multiplicator.transform.parent;
				currentMultiplicator = newMod.GetComponent<PMGMultiplicator>();
			}

			currentMultiplicator.gameObject.SetActive(true);
			currentMultiplicator.create(multiplicator.gameObject, multiplicatorTmp);
			multiplicator.text = " x"+multiplicatorTmp;
		}
		
		public void setScoreGui(int score) {
				// Tier points times the current multiplier go into the static total; the animator
				// is added on first use and counts up from 0.
				if(score>0) {
						superScoreTmp+=score*multiplicatorTmp;
						if (superScore.gameObject.GetComponent<ScoreValueAnimator>() == null)
							superScore.gameObject.AddComponent<ScoreValueAnimator>().init(0,superScoreTmp);
						else
							superScore.gameObject.GetComponent<ScoreValueAnimator>().setVal(superScoreTmp);
				}
		}

		public void setPercentageGui(float score) {
		percentageTmp += score;
		// Mean tier value over spawned items, rounded to two decimals. For example, tiers 100 and
		// 60 with numOfButtonTmp 2 give 80, shown as %80 in colour (0.2, 0.8, 0).
		float fin = Mathf.Round((percentageTmp/numOfButtonTmp)*100)/100;
		percentage.text = "%"+fin;
		percentage.color = new Color(1-fin/100, fin/100,0,1);
		percentageValue = fin;
		}

		private float scoreVal;
		public float ScoreVal {
			get {
				return scoreVal;
			}
		}

		private void showResult ()
		{
		MDriver driver = ChiefMechanic.getInstance().getCurrentCar().getDriver();
		string currentSchool = driver.School.ToString().ToLower();

		// scoreVal is the run's ratio of earned to possible points and decides the grade for every
		// bonus type.
		scoreVal = score / maxScore;
		int result = 0;
		string iconName = string.Empty;
		string imageName = string.Empty;
		string resultTitle = string.Empty;
		string resultDsc = string.Empty;
		switch (BonusType) {
		case bonusType.time:
			// The time bonus needs the lap start position and lap number, read from the race
			// manager's vehicle -1 before calcTimeBonus runs.
			lappos = AlreRoRaceManager.getInstance ().getVehicleById (-1).GetComponent<AlreRoVehicle> ().currentLapStartPosition;
			lapnum = AlreRoRaceManager.getInstance ().getVehicleById (-1).GetComponent<AlreRoVehicle> ().currentLapNum;
			calcTimeBonus ();
			// Time grades stop at 2: above 0.4 gives 2, exactly 0.4 gives 1, and below gives 0
			// with the failure text.
			if (scoreVal > 0.4f)
				result = 2;
			else if (scoreVal == 0.4f)
				result = 1;
			else
				result = 0;
			imageName = "driver_" + currentSchool;
			iconName = "icon_PMG_bonus_time";
			resultTitle = Translate.l ("minigame.time.result."+result);
			string key = "minigame.time.result."+((result==0)?"failure":"success");
			Dictionary<string, string > vars = new Dictionary<string, string >();
			vars.Add("sec", timeBonus.ToString("F3"));
		resultDsc = Translate.l(key, vars, true);
			break;

		case bonusType.carCond:
			if (scoreVal > 0.9f)
				result = 3;
			else if (scoreVal > 0.6f)
				result = 2;
			else if (scoreVal > 0.4f)
				result = 1;
			else
				result = 0;
			// Grades 0-3 give bonuses of -1 to 2, added to minigameUsura; the image index is
			// capped at 2.
			intBonus = (result -1);
			AlreRoRaceManager.getInstance ().minigameUsura += intBonus;
			imageName = "mech_" + ((result > 2) ? 2 : result);
			iconName = "icon_PMG_bonus_car";
			resultTitle = Translate.l("minigame.carcond.result."+result);
			string key1 = "minigame.carcond.result."+((result==0)?"failure":"success");
			Dictionary<string, string > vars1 = new Dictionary<string, string >();
			vars1.Add("per", ""+intBonus+"%");
		resultDsc = Translate.l(key1, vars1, true);
			break;

		case bonusType.driverCond:
			if (scoreVal > 0.9f)
				result = 3;
			else if (scoreVal > 0.6f)
				result = 2;
			else if (scoreVal > 0.4f)
				result = 1;
			else
				result = 0;
			// Driver bonuses are doubled: grades 0-3 give -2, 0, 2 or 4, added to minigameEnergia.
			intBonus = (result - 1) * 2;
			AlreRoRaceManager.getInstance ().minigameEnergia += intBonus;
			imageName = "trainer_" + currentSchool + "_"+((result>2)?2:result);
			iconName = "icon_PMG_bonus_driver";
			resultTitle = Translate.l("minigame.dricond.result."+result);
			string key2 = "minigame.dricond.result."+((result==0)?"failure":"success");
			Dictionary<string, string > vars2 = new Dictionary<string, string >();
			vars2.Add("per", ""+intBonus+"%");
		resultDsc = Translate.l(key2, vars2, true);
			break;

		}
		Color resultColor = Utils.HexToColor (scoreColors [result]);
		
		// The result panel is built at most once per run and never in the tutorial. It moves the
		// HUD to layer 19, hides the timings and notifications, and hides the score labels;
		// resetMiniGame clears instanced.
		if (!instanced && isNotTutorial) {
			instanced = true;
			HUDContainer.layer=19;
			NGUIManager.getInstance().DriverTimingsHUDWrapper.SetActive(false);
			RaceNotificationManager.getInstance().gameObject.SetActive(false);
			if (PMGResultPrefab != null) {
					if(!PMGResultPrefab.activeSelf){
					PMGResultPrefab.SetActive(true);
					}
					__PMGResultPrefab resultPrefab = PMGResultPrefab.GetComponent<__PMGResultPrefab> ();
					if (resultPrefab == null) {
						resultPrefab=PMGResultPrefab.AddComponent<__PMGResultPrefab> ();
					}
					resultPrefab.parent=this;
					resultPrefab.initElements (resultColor, imageName, resultTitle, resultDsc, BonusType);
					
			}
			percentage.gameObject.SetActive(false);
			multiplicator.alpha=0;
			superScore.alpha=0;
				}

		}

		/// <summary>
		/// The server call and the destruction of PMGContainer's children and the multiplier label
		/// happen 0.5 s after the last report.
		/// </summary>
		IEnumerator delaySendMiniGame() {
		yield return new WaitForSeconds(0.5f);
		sendMiniGame ();
		
		Utils.DestroyAllChild(PMGContainer.transform);
		if (currentMultiplicator != null) {
			Destroy (currentMultiplicator.gameObject);
		}
		}

		private int lappos;
		private int lapnum;
		private int intBonus = 0;
		private float timeBonus = 0f;

		private void sendMiniGame ()
		{
		// The callback sets MiniGameSended on the race manager.
		NetworkCallback<double> callback = new NetworkCallback<double> (
						delegate(double obj, ServerPacket<double> response, string json) {
						if (Client.debug)
							Debug.Log ("Minigame sended");
						AlreRoRaceManager.getInstance ().MiniGameSended = true;
		});
		
		// Time results go out with raw score and maxScore only while lapnum is within the race's
		// total laps; condition results send intBonus under their own key.
		if (BonusType == bonusType.time) {
			if(lapnum <= AlreRoRaceManager.getInstance().currentRace.getTotalLaps()){
				ServerRequest.getInstance().sendMinigameResult(lapnum, score, maxScore, callback);
			} else {
				if (Client.debug) {
					Debug.Log("Invio minigame bloccato");
				}
			}
		} else if (BonusType == bonusType.carCond) {
			ServerRequest.getInstance().sendMinigameResult("Condition", intBonus, callback);
		} else if (BonusType == bonusType.driverCond) {
			ServerRequest.getInstance().sendMinigameResult("DriverCondition", intBonus, callback);
		}
		}
		
		
		public void resetMiniGame ()
		{
				// Only per-run fields are reset; the static HUD totals are reset in Start.
				instanced = false;
				isRunning = false;
				score = 0;
				maxScore = 0;
				scoreVal = 0;
				timeBonus = 0;
				stepIndex = 0;
		}
		
		private void calcTimeBonus ()
		{
				float n = lappos;
				float s = n * TIME_GAME_PAD_BONUS * 1000;
				scoreVal = score / maxScore;
				// timeBonus = s/(1-0.4)·(0.4 - scoreVal) in ms. For example, lappos 3 gives s 1500
				// and 1500/0.6 = 2500, so scoreVal 0.8 yields -1000 ms (-1.0 s), 0.4 yields 0, and
				// 0 yields +1.0 s.
				timeBonus = -1 * ((s / (1 - TIME_GAME_BALANCE) * scoreVal) - (s / (1 - TIME_GAME_BALANCE) * TIME_GAME_BALANCE));
				//ms to DECIMAL sec
				timeBonus = timeBonus/1000;
		}
}
