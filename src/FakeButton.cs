/*
 * Loops a button-press demo: a circle sprite shrinks from 326 to 118 pixels over one second, while
 * click flashes the hand glow and fades a result image out. The circle is then reset and the cycle
 * repeats. Start begins the first loop.
 */
using UnityEngine;
using System.Collections;

public class FakeButton : MonoBehaviour 
{
	public GameObject circle;
	public GameObject result;
	public GameObject hand_glow;
	
	private bool stopUpdate = false;
	private bool animationStatus = false;
	private bool firstAnimation = true;
	private bool started = false;

	public void OnEnable(){
		hand_glow.SetActive (true);
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		stopUpdate = false;
		// Deactivation stopped the loop and Start does not run again: the demo starts over here.
		if(started)
			Start();
	}

	public void OnDisable(){
		hand_glow.SetActive (false);
	}

	void Start () {
		started = true;
		// iTween calls onUpdateAnimationLevelUp each frame with the current value, so width and
		// height both follow it, e.g. 222 halfway through.
		iTween.ValueTo(gameObject,iTween.Hash("name","example","from",326,"to",118,"time", 1f,
		
		                                    "onupdate","onUpdateAnimationLevelUp"));
		StartCoroutine(click(1.5f));
	}
	
	public bool getFirstAnimation(){
		return firstAnimation;
	}
	
	void onUpdateAnimationLevelUp(float val) {
		circle.GetComponent<UISprite> ().width = (int)val;
		circle.GetComponent<UISprite> ().height = (int)val;
	}
	
	private IEnumerator click(float waitTime) {
		// With waitTime 1.5 the glow appears 1 second in, once the circle has reached 118;
		// TweenAlpha then fades the result from 1 to 0 over 1 second.
		yield return new WaitForSeconds(waitTime-0.5f);
		hand_glow.GetComponent<UISprite>().alpha = 1.0f;
		result.SetActive (true);
		result.GetComponent<UITexture>().alpha = 1.0f;
		TweenAlpha.Begin (result,1.0f,0.0f);
		yield return new WaitForSeconds(waitTime);
		// Restoring 326 before the next shrink makes every cycle start from the same size.
		circle.GetComponent<UISprite>().width = 326;
		circle.GetComponent<UISprite>().height = 326;
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		firstAnimation = false;
		result.SetActive (false);
		iTween.ValueTo(gameObject,iTween.Hash("name","example","from",326,"to",118,"time", 1f, "onupdate","onUpdateAnimationLevelUp"));
		// The coroutine restarts itself, so the demo loops for as long as this object is active.
		StartCoroutine(click(1.5f));
	}
}
