/*
 * Uses one UISlider to drive two foreground widgets. Each setter points foregroundWidget at its
 * own slider and stores its own value. It then passes the value to the base slider and forces an
 * update. Each getter returns its stored value snapped to numberOfSteps.
 */
using UnityEngine;

/**
 * Extends NGUI progression bars to dynamic have two differents sliders
 */

public class UIDoubleSlider : UISlider {

	public Transform firstSlider;
	public Transform secondSlider;
	
	float svalue;
	float fvalue;

	void Awake(){
		svalue=0;
		numberOfSteps=100;
	}

	public new float value {
	
		get {
			float val = fvalue;

			if (numberOfSteps > 1){
				// With 100 steps, 0.1234 becomes round(0.1234 × 99) / 99 = 12 / 99, about 0.1212.
				val = Mathf.Round(val * (numberOfSteps-1)) / (numberOfSteps-1);
			}

			return val;
		}
	
		set {
			this.foregroundWidget = firstSlider.GetComponent<UIWidget>();
			this.fvalue = value;
			base.value=value;
			this.ForceUpdate();
		}
	}

	public float secondValue {
		
		get {
			float val = svalue;
			
			if (numberOfSteps > 1){
				val = Mathf.Round(val * (numberOfSteps-1)) / (numberOfSteps-1);
			}
			
			return val;
		}
		
		set {
			this.foregroundWidget = secondSlider.GetComponent<UIWidget>();
			this.svalue = value;
			base.value=value;
			this.ForceUpdate();
		}
	}

}
