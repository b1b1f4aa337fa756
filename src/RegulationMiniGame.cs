using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Memory mini-game: three target values are shown, then the player turns three dials to match them
/// before the countdown ends. Status runs init, view, game, result.
/// </summary>
public class RegulationMiniGame : IMiniGame  {
	// gui data
	[System.NonSerialized]
	public GameObject startButtonPrefab;
	private string startButtonPrefabKey = "RegulationMiniGameButton";
	public GameObject regulationGUI;

	// regulation GUI instance
	private FinderBaseClass regulationGUIInstance;

	// target panel container
	public GameObject Panel;

	// status change time borders (sec.s)
	public float initTime = 3;
	public float viewTime = 1;
	public float gameTime = 5;
	/// <summary>
	/// The result phase waits a fixed 3 s in update, not resutlTime.
	/// </summary>
	public float resutlTime = 1;

	// status
	private regStatus status;

	// current player vehicle
	private GameObject currVehicle;


	// regulation status states
	public enum regStatus {
		init,
		view,
		game,
		result
	};

	public enum types {
		grip,
		trq,
		fwing
	};

	/// <summary>
	/// Value type: copies in elements and elementsByType are separate, so later edits to one do not
	/// reach the other.
	/// </summary>
	private struct regElement {
		public types type;
		public int val;
		public int max;
		public Color color;
		public int position;
	}

	[System.NonSerialized]
	public int gripMax = 4;
	[System.NonSerialized]
	public int trqMax = 4;
	[System.NonSerialized]
	public int fwingMax = 4;

	public bool randomPosition = false;
	public bool randomColor = false;

	public Color color1 = new Color (255f/255f,104f/255f,4f/255f);
	public Color color2 = new Color (0f/255f,174f/255f,255f/255f);
	public Color color3 = new Color (255f/255f,252f/255f,0f/255f);

	private float startGameTime = 0;

	// hold ui values
	private regElement[] elements = new regElement[3];
	/// <summary>
	/// Boxed regElement keyed by types; lets calcBonus look elements up by type whatever order
	/// elements was shuffled into.
	/// </summary>
	private Hashtable elementsByType;

	// generated values (switch)
	private int gripVal;
	private int trqVal;
	private int fwingVal;


	// ending game success/failure messages
	private string gameString = String.Empty;

	// remember last state change time elapsed
	private float lastStatusChange = 0f;
	private float lastTimeUpdate = 0f;

	// player no. correct ativations
	private int score = 0;


	/*
	 * Init/Start only when a miniGame ready to start
	 */
	public override void activateGame() 
	{
		// Create start button gui
		GameActive = true;
		// The prefab's local position is restored after addPrefab so the button keeps its designed
		// place.
		Vector3 prevPosition = startButtonPrefab.transform.localPosition;
		GameObject startButton = NGUIManager.getInstance().addPrefab(
			startButtonPrefabKey,
			startButtonPrefab
		);
		startButton.transform.localPosition = prevPosition;
		startButton.GetComponent<StartMiniGameButton>().miniGameObject = this;
	}
		
	// generate random values
	private void generateRandomValues() {
		// Random.Range with ints excludes the upper bound, so +1 makes each value run from 1 to
		// its max.
		gripVal = UnityEngine.Random.Range(1, gripMax+1);

		// generate a no different random value for trq
		do {
			// The loops force three distinct values; with all maxima at 4 this ends, but a max
			// below 3 could make the fwing loop never end.
			trqVal = UnityEngine.Random.Range(1, trqMax+1);
		} while (gripVal == trqVal);

		// generate a no different random value for fwing
		do {
			fwingVal = UnityEngine.Random.Range(1, fwingMax+1);
		} while (gripVal == fwingVal || trqVal == fwingVal);
		
	}

	public override void updateButton(float time) {
	}

	public override void startGame() {

		// A fresh GUI instance is made each start; disposeGame destroys it.
		this.regulationGUIInstance = NGUITools.AddChild(this.Panel, this.regulationGUI).GetComponent<FinderBaseClass>();
		this.currVehicle = AlreRoRaceManager.getInstance().getVehicleById(-1);

		// Delete play button (from elements list)
		NGUIManager.getInstance().removeElement(this.startButtonPrefabKey);

		// record starting time (for countdown in init status)
		this.startGameTime = UnityEngine.Time.time;
		this.lastStatusChange = this.startGameTime;

		// generate random values
		this.generateRandomValues ();

		// populate elementes ui order (every time max count is different -> random assignment play)
		types[] keys = new types[] {types.grip, types.trq, types.fwing};
		// Max and values are keyed by type so they stay with the right type after keys is
		// shuffled.
		Hashtable max = new Hashtable();
		max.Add (types.grip, this.gripMax);
		max.Add (types.trq, this.trqMax);
		max.Add (types.fwing, this.fwingMax);
		Hashtable values = new Hashtable ();
		values.Add (types.grip, this.gripVal);
		values.Add (types.trq, this.trqVal);
		values.Add (types.fwing, this.fwingVal);
		Color[] colors = new Color[] { this.color1, this.color2, this.color3 };

		if (this.randomColor) {
			Utils.arrayShuffle<Color> (colors);
		}

		// Shuffling keys changes which dial slot (position) each type uses; colours shuffle on
		// their own.
		if (this.randomPosition) {
			Utils.arrayShuffle<types> (keys);
		}
		 
		this.elementsByType = new Hashtable();
		for (int i=0; i < keys.Length; i++) {		
			regElement e = new regElement();
			
			e.type = keys[i];
			e.color = colors[i];
			e.max = (int) max[e.type];
			e.position = i;
			e.val = (int) values[e.type];

			// push element in array to use for countdown and display (sorted)
			elements[i] = e;

			// push element in hash to retrieve at later time (from type)
			// this way, even if the array becames shuffled by the random
			// mechanism we can retriece value by type
			elementsByType.Add(e.type, e);
			
		}


		// activate MiniGame
		running = true;
	}
	
	public override void update() {

#region update_checks
		// game started, do we should stop it?
		// - no if game duration is not elapsed

		// NOTE: These prevent unnecessary checks (max 10 per second)
		/**
		 * 
		 * -------memory save
		 */
		if (lastTimeUpdate == 0 || (Time.time - lastTimeUpdate) > 0.1f) {
			// Checks run at most 10 times a second, so phase ends can come up to about 0.1 s late.
			lastTimeUpdate = Time.time;

			switch (this.status) {
			case regStatus.init:
#region init

				// wait for initTime
				if ((UnityEngine.Time.time - this.lastStatusChange) < this.initTime) {
					// update countdown timer
					this.regulationGUIInstance.getLabel("timerLabel").text = Utils.formatCountDownSeconds(this.initTime - (UnityEngine.Time.time - this.lastStatusChange));
				}
				else {

					// prepare values to show
					for (int i=0; i < this.elements.Length; i++) {
						// gameString is only appended to; disposeGame clears it, otherwise a
						// second round would repeat the old values.
						this.gameString += "[" + Utils.ColorToHex(elements[i].color) + "]" + elements[i].val + "[-]";
						if (i < (this.elements.Length-1)) {
							this.gameString += "  ";
						}
					}

					// update countdown timer with final message
					this.regulationGUIInstance.getLabel("timerLabel").text = gameString;

					// switch to next step
					this.lastStatusChange = UnityEngine.Time.time;
					this.status = regStatus.view;
				}

				break;
#endregion
			case regStatus.view:
#region view
				// wait for viewTime
				if ((UnityEngine.Time.time - this.lastStatusChange) < this.viewTime) {
				}
				else {

					// switch to next step
					this.lastStatusChange = UnityEngine.Time.time;
					this.status = regStatus.game;
					// The targets are replaced by a timer, so the player must now play from
					// memory.
					this.regulationGUIInstance.getLabel("timerLabel").text = "00:00";

					// feed GameUI switch colors
					// randomly assigned to the table graphical boxes
					initSwitchColors();
				}

				break;
#endregion
			case regStatus.game:
#region game
				// wait for gameTime
				if ((UnityEngine.Time.time - this.lastStatusChange) < this.gameTime) {
					this.regulationGUIInstance.getLabel("timerLabel").text = Utils.formatCountDownSeconds(this.gameTime - (UnityEngine.Time.time - this.lastStatusChange));
				}
				else {

					this.lastStatusChange = UnityEngine.Time.time;
					this.status = regStatus.result;

					// Status is changed before calcBonus so the scoring runs only once.
					calcBonus();

				}

				break;
#endregion

			case regStatus.result:
#region result
				if ((UnityEngine.Time.time - this.lastStatusChange) < 3)
				{
				}
				else
				{
					endGameAndReturnToRace();
				}
				break;
			} // end of update switch 
#endregion 
		} // end of memory save condition
#endregion
	}

	// calc bonus value
	private void calcBonus() {
		// (max score is three corrections)

		string s = String.Empty;
		
		// 3 states
		this.score = 0;

		regElement element;
		int i = 0;
		// Scoring goes in enum order with dial slot i = 1,2,3, so grip is checked against slot 1
		// whatever its shuffled position.
		int numIteration = Enum.GetValues(typeof(types)).Length;
		foreach (types type in Enum.GetValues(typeof(types))) {
			i++;

			// deactivate each switch (not useful at this time)
			regulationGUIInstance.getGO("SwtchContainer/."+i+"SwitchCont/rotSwitch").GetComponent<rotSwitch>().Active = false;

			// reorder elements to follow type order
			element = (regElement) this.elementsByType[type];

			// display value
			s += "[" + Utils.ColorToHex(element.color) + "]" + element.val + "[-]";
			if (i < numIteration) {
				s += "  ";
			}

			// compare target value with switch value
			if (element.val == regulationGUIInstance.getGO("SwtchContainer/."+i+"SwitchCont/rotSwitch").GetComponent<rotSwitch>().CurrentValue) {
				// score counts matching dials, from 0 to 3.
				this.score ++;
				regulationGUIInstance.getSprite("SwtchContainer/."+i+"SwitchCont/indicator").color = Color.green;
				regulationGUIInstance.getTexture("SwtchContainer/."+i+"SwitchCont/line").color = Color.green;
			}
			else {
				regulationGUIInstance.getSprite("SwtchContainer/."+i+"SwitchCont/indicator").color = Color.red;
				regulationGUIInstance.getTexture("SwtchContainer/."+i+"SwitchCont/line").color = Color.red;
			}
			
		}

		// set final message
		regulationGUIInstance.getLabel("timerLabel").text = s;
	}

	public void initSwitchColors() {

		foreach (regElement e in this.elements) {
			// Each element's slot is turned on by its position, but the background colour is
			// chosen by type, slot 1 for grip, 2 for trq, 3 for fwing.
			regulationGUIInstance.getGO("SwtchContainer/."+(e.position+1)+"SwitchCont/rotSwitch").GetComponent<rotSwitch>().Active = true;

			switch (e.type) {
				case types.grip:
					regulationGUIInstance.getSprite("SwtchContainer/.1SwitchCont/rotSwitch/bgSprite").color = e.color;
				break;
				case types.trq:
					regulationGUIInstance.getSprite("SwtchContainer/.2SwitchCont/rotSwitch/bgSprite").color = e.color;
				break;
				case types.fwing:
					regulationGUIInstance.getSprite("SwtchContainer/.3SwitchCont/rotSwitch/bgSprite").color = e.color;
				break;
			}
		}
		
	}


	// game ends, deinit internal parameters
	public override void disposeGame() {
		// do not run and show the result anymore
		this.running = false;

		// clear gui
		this.GameActive = false;
		this.status = regStatus.init;
		this.gameString = String.Empty;

		// remove start button gui
		NGUIManager.getInstance().removeElement(this.startButtonPrefabKey);

		// The GUI instance exists only after startGame, so disposing before a start must skip it.
		if (this.regulationGUIInstance != null) {
			UnityEngine.Object.Destroy(this.regulationGUIInstance.gameObject);
		}
	}

	// send result code
	public override void sendResult() {
		// not implemented
	}

	/**
	 * Default functions for MiniGames
	 */
	// End current game and dismiss player (do not retry)
	public override void endGameAndReturnToRace() {
		Color msgColor = Color.green;

		// 0 matches shows red, 1 yellow, 2 or 3 green.
		if (this.score == 0) {
			msgColor = Color.red;
		}
		else if (this.score == 1) {
			msgColor = Color.yellow;
		}

		this.currVehicle.GetComponent<alreRoVehicleHUDManager>().addText(Translate.l("minigame.regulation.result." + this.score + ""), msgColor, 2f);
		// The mini-game is disposed before the result is sent; the response is ignored.
		MiniGameManager.getInstance().disposeCurrentMiniGame();

		// then try to send data to server
		ServerRequest.getInstance().sendOtherMinigameResult(this, delegate(double req, ServerPacket<double> response, string json) {
			// discard
			if (response.isResultOp()) {
				// success
			}
		}, null);
	}

	// MiniGame running type
	public override string getMGType() {
		return "condition";
	}

	#region unused context
	// draw Gizmos
	public override void DrawGizmos() {
		// NOTE: not implemented
	}
	
	/// <summary>
	/// One point per switch type, i.e. 3.
	/// </summary>
	public override float getMaxScore() {
		return Enum.GetValues(typeof(types)).Length;
	}

	public override float getScore() {

		// Gives score minus one, so 0 to 3 matches map to -1 to 2.
		return this.score - 1;
	}

	// MiniGame return bonus score earned when finish
	public override float getBonus() {
		// NOTE: score is calculated from gui results
		return 0;
	}
	
	public override bool isRunning() {
		return this.running;
	}

	public override bool isGameActive() {
		return true;
	}
	
	
	public override int getLap() {
		// not implemented
		return 0;
	}
	public override void setLap(int l) {
		// not implemented
	}
	#endregion

}
