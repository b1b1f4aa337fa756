/*
 * One of the behaviour choice buttons driven by BehaviourManager. It colours its background by
 * whether its id matches the car's current driver behaviour. A click reaches the manager only
 * during the setting phase. On hiding, it tweens either back to its parent's origin or 300 units
 * down, and both tweens end in the manager's OnCompleteHide.
 */
using UnityEngine;
using System.Collections;

public class BehaviourSelectorButton : FinderBaseClass {

	public int behaviourId;
	
	private static Color blackColor = new Color(0.14117648f, 0.14117648f, 0.14117648f);
	
	/// <summary>
	/// Each enable moves the button back to its parent's origin and restores the unclicked label
	/// sprite, undoing the last round's tween and click.
	/// </summary>
	private void OnEnable()
	{
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.GetComponent<iTweenEvent>().Play();
		
		getSprite ("bg_label").spriteName = "bg_label_beh_selector";
	}
	
	public void refreshStatus(){
		if(behaviourId == common.model.ChiefMechanic.getInstance().getPossibleCar().getDriverBehavior())
			getSprite("bg").color = new Color(0.21568628f, 0.4745098f, 0.8352941f);
		else
			getSprite("bg").color = blackColor;
	}
	
	private void OnClick()
	{
		SoundManager.playFX(soundFX.radioComunication, false, false);
		// In any other phase, such as disappearing, a click only plays the sound.
		if( BehaviourManager.getInstance().getCurrentStatus() == BehaviourManager.buttonStatus.setting){
			getSprite("bg").color = new Color(0.21568628f, 0.54901963f, 0.05490196f);
			getSprite ("bg_label").spriteName = "bg_label_beh_selector_clicked";
			BehaviourManager.getInstance().setDriverBehaviour(behaviourId);
		}
	}
	
	public void goToParent(){
		Hashtable tweens = new Hashtable();
		tweens.Add("position", Vector3.zero);
		tweens.Add("islocal", true);
		tweens.Add("time", 1);
		tweens.Add("oncomplete", "onCompleteGoToParent");
		tweens.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(gameObject, tweens);
	}
	
	public void onCompleteGoToParent(){
		BehaviourManager.getInstance().OnCompleteHide();
	}
	
	public void goAway(){
		Vector3 pos = gameObject.transform.localPosition;
		pos.y-= 300f;
		
		Hashtable tweens = new Hashtable();
		tweens.Add("position", pos);
		tweens.Add("islocal", true);
		tweens.Add("time", 2);
		tweens.Add("oncomplete", "onCompleteGoAway");
		tweens.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(gameObject, tweens);
	}
	
	public void onCompleteGoAway(){
		BehaviourManager.getInstance().OnCompleteHide();
	}
	
}
