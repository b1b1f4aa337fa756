/*
 * A clickable rotary switch. Start places labels 0 to maxSteps on a circle and turns the cursor to
 * match. Each click while active plays a sound and advances the value, wrapping to 0 after
 * maxSteps. Labels are 360 / maxInvisibleSteps degrees apart, so with the defaults the five labels
 * cover only half the dial.
 */
using UnityEngine;

public class rotSwitch : FinderBaseClass
{
	private int currentValue;
	private float angleStep;
	private GameObject labelPref;
	private GameObject cursor;
	private float radius;
	public int maxSteps=4;
	public int maxInvisibleSteps=8;
	private bool active;
	
	public int CurrentValue{
		get { return this.currentValue; }
		set { 
			this.currentValue=value;
			refreshCursor();
		}
	}
	
	void Start(){
		initLabels();
		refreshCursor();
	}
	
	private void initLabels(){
		labelPref=getGO("labels/0");
		// Integer division happens before the float is stored; for example, 7 steps gives 51, not
		// 51.43.
		angleStep=360/maxInvisibleSteps;
		radius=GetComponent<BoxCollider>().size.y/1.7f;
		GameObject label;
		Vector3 pos=new Vector3();
		pos=labelPref.transform.position;
		float currentAngle=0;
		for(int i=0;i<maxSteps+1;i++){
			if (i>0){
				label=(GameObject)GameObject.Instantiate(labelPref);
				label.transform.parent=labelPref.transform.parent;
			}else{
				label=labelPref;
			}
			label.name=""+i;
			label.GetComponent<UILabel>().text=""+i;
			currentAngle=i*angleStep;
			// Angle 0 points straight up and angles grow clockwise, matching the cursor's negative
			// z rotation.
			pos.y=radius*Mathf.Cos(Mathf.Deg2Rad*currentAngle);
			pos.x=radius*Mathf.Sin(Mathf.Deg2Rad*currentAngle);
			pos.z=-1;
			label.transform.localPosition=pos;
			label.transform.localScale=labelPref.transform.localScale;
		}
	}
	public bool Active{
		get { return active;}
		set { active=value; }
	}
	
	void OnClick(){
		if(active){
			SoundManager.playFX(soundFX.buttonStandard, false, false);
			this.CurrentValue=(this.currentValue+1)%(maxSteps+1);
		}
	}

	public void refreshCursor(){
		if(cursor==null){
			cursor=getGO("cursor");
		}

		cursor.transform.localRotation=Quaternion.Euler(0, 0, -currentValue*angleStep);
	}
	
	
	
}
