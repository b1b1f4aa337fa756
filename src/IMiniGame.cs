/*
 * Abstract base for mini games. MiniGameManager activates one, calls its update while isRunning is
 * true and otherwise passes the seconds left to updateButton, then disposes it; subclasses keep
 * their state in running and GameActive.
 */
using UnityEngine;
public abstract class IMiniGame : MonoBehaviour {
	protected bool running;
	protected bool GameActive;
	public abstract void startGame();
	public abstract void update();
	public abstract void DrawGizmos();
	public abstract string getMGType();
	public abstract bool isRunning();
	public abstract bool isGameActive();
	public abstract void activateGame();
	public abstract int getLap();
	public abstract void setLap(int l);
	public abstract void sendResult();
	public abstract void endGameAndReturnToRace();
	public abstract float getMaxScore();
	public abstract float getScore();
	public abstract float getBonus();
	public abstract void disposeGame();
	public abstract void updateButton(float time);
}
