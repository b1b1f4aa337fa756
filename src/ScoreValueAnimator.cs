/*
 * Simple animator as co-router for scores
 */
using UnityEngine;

/// <summary>
/// Counts a UILabel from one value to another in at most about 10 steps per second, ending on the
/// exact target once time runs out.
/// </summary>
public class ScoreValueAnimator : MonoBehaviour {

	private UILabel _thisLabel;
	private int currentVal;
	private int targetVal;
	private int step;
	private float time = 1; // 1sec by default (will be overridden)
	private float timeToDestroy;
	private bool isTargetLower = true; //  target value lower than current value?
	private bool blockUpdate = true;
	private float lastTimeUpdate = 0;

	// Initialize
	public void init(int from, int to)
	{
		if (_thisLabel == null) {
			_thisLabel = gameObject.GetComponent<UILabel>();
		}

		currentVal = from;
		// setVal also clears blockUpdate, so init starts the count-up straight away.
		setVal(to);

		timeToDestroy = Time.time + time;
	}

	public void setVal(int to)
	{
		blockUpdate = false;

		targetVal = to;
		// Splits the distance into time*10 steps; e.g. 0 to 250 over 1 s gives a step of 25.
		// Integer division truncates, so the end value comes from _block.
		step      = (int) ((targetVal - currentVal) / (time * 10));

		// Min step is 1
		if (step == 0) {
			// Distances smaller than time*10 would give a step of 0 and never move, so the step
			// becomes at least 1 in the right direction.
			step = targetVal > currentVal ? 1 : -1;
		}

		// Recalculate self-destroy time
		timeToDestroy = Time.time + time;

		// Increment or decrement?
		isTargetLower = (targetVal < currentVal);
	}
		
	void Update () {
		if (blockUpdate) 
		{
			return;
		}

		/*
		 * Coroutine has a maximum of 10 increment/decrement per second,
		 * avoiding not visible steps and GC collector every frame tick.
		 */
		if (lastTimeUpdate == 0 || (Time.time - lastTimeUpdate) > 0.1f) {
			lastTimeUpdate = Time.time;

			// Perform changes
			currentVal += step;
		
			// The label is only written when currentVal has not run past the target in the wrong
			// direction as seen by isTargetLower.
			if (isTargetLower && currentVal >= targetVal) {
				_thisLabel.text = Utils.formatCurrency(currentVal, 0);
			}
			else if (!isTargetLower && currentVal <= targetVal) {
				_thisLabel.text = Utils.formatCurrency(currentVal, 0);
			}
		}

		// End process
		if (Time.time > timeToDestroy) {
			// Past the deadline the label is forced to the exact target and updates stop until
			// setVal is called again.
			_block();
		}
	}


	void _block() 
	{
		// Last value approx
		_thisLabel.text = Utils.formatCurrency(targetVal, 0);

		// Enf of the game
		blockUpdate = true;
	}

}
