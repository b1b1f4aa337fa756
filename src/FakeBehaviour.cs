/*
 * Loops a hand-gesture demo while the object is enabled: Update starts one click cycle, and the
 * cycle clears stopUpdate at its end so the next frame starts another. Each cycle lasts about 6.2
 * seconds. It flashes the glow, shows the container, slides the hand in and out, and then hides
 * the container. firstAnimation turns false after the first full cycle.
 */
using UnityEngine;
using System.Collections;

public class FakeBehaviour : MonoBehaviour {
	public GameObject hand_glow;
	public GameObject behaviourContainer;
	public GameObject manina;
	public UILabel tLabel;

	private bool stopUpdate = false;
	private bool firstAnimation = true;

	public void OnEnable(){
		hand_glow.SetActive (true);
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		// Lets the first Update after re-enabling start a fresh cycle.
		stopUpdate = false;
	}

	public void OnDisable(){
		hand_glow.SetActive (false);
	}

	public void Update(){
		if(!stopUpdate){
			// The flag keeps this to one coroutine per cycle instead of one per frame.
			StartCoroutine(click(2.2f)); 
			stopUpdate = true;
		}
	}
						 
	private IEnumerator click(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		hand_glow.GetComponent<UISprite>().alpha = 1.0f;
		behaviourContainer.SetActive (true);
		yield return new WaitForSeconds(0.5f);
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		yield return new WaitForSeconds(1.0f);
		iTween.MoveTo (manina.gameObject,  iTween.Hash ("position", new Vector3 (-60, 150, -20),"time", 0.8f, "islocal",true, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(1.0f);
		hand_glow.GetComponent<UISprite>().alpha = 1.0f;
		yield return new WaitForSeconds(0.5f);
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		behaviourContainer.SetActive (false);
		iTween.MoveTo (manina.gameObject, iTween.Hash ("position", new Vector3 (350, 150, -20),"time", 1f, "islocal",true, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(1.0f);
		stopUpdate = false;
		firstAnimation = false;
	}
	
	public bool getFirstAnimation(){
		return firstAnimation;
	}
}
