/*
 * Drives the tutorial speech balloon: callers choose the text by setting the static message
 * counter, passing an event name or passing ready text, and each update restarts an arrow
 * animation. The animation shrinks the arrow, grows it back and then pulses it in a loop. The
 * counter is static, so it carries over when a new instance replaces the one getInstance returns.
 */
using UnityEngine;
using System.Collections;

public class BalloonManager : MonoBehaviour {
	
	//this script has been redesigned, since now the balloon label is a multi-step item
	protected static int mMessageCounter;

	protected static BalloonManager instance = null;
	
	public UILabel label;
	public UISprite arrow;
	public GameObject exitBaloon;
	
	public static BalloonManager getInstance(){
		// Holds the most recently awakened instance, or null before any Awake has run.
		return instance; //facile :D
	}
	
	void Awake(){
		instance = this; //set the instance as soon as it is awake
	}


	public UILabel getTutorialLabel(){
		return label;
	}
	
	public void updateTutorialLabel(){
		// Cancels a running arrowFadeAnimation so the arrow restarts from its shrunken state; with
		// counter 3 the key read is "tutorial.tutorialStep1#3".
		StopAllCoroutines();
		label.text = Translate.l ("tutorial.tutorialStep1#"+mMessageCounter);
		StartCoroutine(arrowFadeAnimation(2));
	}

	public void updateTutorialLabelOnEvent(string eventName){
		StopAllCoroutines();
		label.text = Translate.l ("tutorial."+eventName+"#"+mMessageCounter);
		StartCoroutine(arrowFadeAnimation(2));
	}
	
	public void updateTutorialLabelOnMessageEvent(string label){
		StopAllCoroutines();
		this.label.text = label;
		StartCoroutine(arrowFadeAnimation(2));
	}

	IEnumerator arrowFadeAnimation(float val){
		// StopAllCoroutines does not stop iTween tweens, so the looping punch is cleared here
		// before rescaling. With val 2 the arrow waits 2s, grows from 0.01 to full size between 3s
		// and 4s, and starts pulsing in a loop at about 5s.
		iTween.Stop (arrow.gameObject);
		arrow.transform.localScale = new Vector3(0.01f, 0.01f, 1);
		yield return new WaitForSeconds(val);
		iTween.ScaleTo (arrow.gameObject, iTween.Hash ("scale",new Vector3 (1, 1, 1),"time", 1f, "delay", val-1));
		yield return new WaitForSeconds(val);
		iTween.PunchScale (arrow.gameObject,iTween.Hash("amount",new Vector3 (1f,1f, 1f),"time", 1f,"delay", 1f,"looptype", iTween.LoopType.loop));
	}

	public void setMessageCounter(int counter){
		mMessageCounter = counter;
	}
	
	public void incrementMessageCounter(){
		mMessageCounter ++;
		if(Client.debug)
			Debug.Log(mMessageCounter);
	}
	
	public void decrementMessageCounter(){
		mMessageCounter--;
		if(Client.debug)
			Debug.Log(mMessageCounter);
	}
	
	public int getMessageCounter(){
		return mMessageCounter;
	}

	public void showArrow(){
		arrow.gameObject.SetActive (true);
	}
	
	public void hideArrow(){
		arrow.gameObject.SetActive (false);
	}
}
