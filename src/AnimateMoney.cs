using UnityEngine;

/// <summary>
/// Counts a label from one value to another over about 2 seconds in 0.1-second steps, then removes
/// itself.
/// </summary>
public class AnimateMoney : MonoBehaviour {
	UILabel _thisLabel;

	int currentVal;
	int targetVal;
	
	float time = 2.0F;
	
	int step;

	bool isTargetLower = true;
	
	float timeToDestroy;
	float lastTimeUpdate;
	
	
	public void init (int from, int to) {
		if(_thisLabel == null){
			_thisLabel = gameObject.GetComponent<UILabel>();
		}
		currentVal = from;
		setVal (to);

		// The counter always ends 2 seconds after init; setVal during the run does not extend it.
		timeToDestroy = Time.time + time;
	}

	// forcing new value during animation
	public void setVal(int to){
		targetVal = to;
		// Step covers the gap in 20 ticks: from 0 to 1000 gives 50 per tick. Gaps under 20 give 0,
		// forced to ±1 below; no gap keeps 0.
		step = (int)((targetVal - currentVal)/(time*10.0F));
		
		if(step == 0){
			if(targetVal > currentVal){
				step = 1;
			}else if(targetVal < currentVal){
				step = -1;
			}
		}
		
		isTargetLower = targetVal < currentVal;
	}

	// updating
	void Update () {
		// Runs at most once every 0.1 seconds of game time.
		if(lastTimeUpdate == 0 || Time.time - lastTimeUpdate > 0.1F){
			lastTimeUpdate = Time.time;
			currentVal += step;
			// The label updates only while on the start side of the target; an overshoot is not
			// shown.
			if((isTargetLower && currentVal >= targetVal)){
				_thisLabel.text = Utils.formatCurrency(currentVal,0);
			}else if((!isTargetLower && currentVal <= targetVal)){
				_thisLabel.text = Utils.formatCurrency(currentVal,0);
			}
		}

		// Destroying the component ends the count; OnDestroy then shows the exact target.
		if(Time.time > timeToDestroy){
			Destroy(this);
		}
	}

	// when destroyed, force to update label with target value
	void OnDestroy () {
		// Expects init to have run, since the label is only found there.
		_thisLabel.text = Utils.formatCurrency(targetVal,0);
	}
}
