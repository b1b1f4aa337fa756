/*
 * Keeps one current mini game, chosen by index from those under the MiniGameContainer object, and
 * drives it every physics step. generateNewMiniGame activates the game and starts the clock. While
 * the game is not running, the seconds left go to updateButton. After miniGameEndTime seconds the
 * game is disposed, which also shows the behaviour button again.
 */
using UnityEngine;

public class MiniGameManager : MonoBehaviour {
	private IMiniGame currentMiniGame;
	
	private IMiniGame[] miniGameObjects;
	public float miniGameEndTime=20;

	private float lastMiniGameTime=0;

	public static MiniGameManager instance = null;

	public static MiniGameManager getInstance()
	{
		return instance;
	}

	void Start () {
		instance = this;
		miniGameObjects=GameObject.Find("MiniGameContainer").GetComponentsInChildren<IMiniGame>();
	}
	
	void OnDestroy(){
		instance = null;
	}

	public void generateNewMiniGame(int lap, int index=0) {
		this.lastMiniGameTime=Time.time;
		this.currentMiniGame = this.miniGameObjects [index];
		this.currentMiniGame.setLap(lap);
		this.currentMiniGame.activateGame ();
	}
	
	public IMiniGame getCurrentMiniGame() {
		return this.currentMiniGame;
	}
	private void FixedUpdate() {
		if (this.currentMiniGame!=null) {
			if (this.currentMiniGame.isRunning()) {
				this.currentMiniGame.update();
			}else {
				// For example, a game activated at time 100 with miniGameEndTime 20 gets 8 s
				// passed to updateButton at time 112 and is disposed after time 120.
				if ((Time.time-this.lastMiniGameTime)>this.miniGameEndTime) {
					this.disposeCurrentMiniGame();
				}else {
					this.currentMiniGame.updateButton(this.miniGameEndTime-(Time.time-this.lastMiniGameTime));
				}
			}
		}
	}
	
	private void OnDrawGizmos(){
		if (this.currentMiniGame!=null && this.currentMiniGame.isRunning()) {
			this.currentMiniGame.DrawGizmos();
		}
	}
	
	public void startingMiniGame() {
		BehaviourManager.getInstance().setButtonVisibility(false);
	}
	
	public void viewScore() {
	}
	public void disposeCurrentMiniGame(){
		this.currentMiniGame.disposeGame();
		this.currentMiniGame = null;
		BehaviourManager.getInstance().setButtonVisibility(true);
	}
}
