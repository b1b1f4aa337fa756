/*
 * A timed tap target drawn with plain renderers. Its cursor shrinks from its own scale to the
 * background's over time seconds. The fraction of that time elapsed at the press is the score, and
 * a timeout scores 0. showScoreAndDie first runs OnCloseCallback, which NoNGUIPMGCurve uses to
 * start its cursor. It then grades the score into one of five result textures, reports score * 100
 * out of 100 to the checkpoint and hides the object after a delay.
 */
using UnityEngine;
using System.Collections;

public class NoNGUIPMGButton : aPMGStep {
	public float missCoefficient=0.7f;
	private bool animationStatus;
	public Transform bgSprite;
	public Transform secondaryBgSprite;
	public Transform CursorSprite;
	public Transform resultTexture;
	private bool cursorEnabled;
	private Vector3 dimStepAnimation=Vector3.zero;
	private float sizeCircleCounter=1.0f;
	private float startTiming;
	private int timeStep;
	public Callback OnCloseCallback;
	public float pixelFix;
	public Callback OnClickCallback;
	void Awake() {
		// Animation is on by default; calling setAnimationStatus(false) before Start keeps the
		// cursor still and disables both press and timeout handling.
		this.animationStatus=true;
	}

	void Start(){
		this.StartGame ();
	}
	
	IEnumerator delayStart() {
		yield return new WaitForSeconds(this.delay);
		this.StartGame();
	}
	
	public void setAnimationStatus(bool status) {
		this.animationStatus=status;
	}
	public override void StartGame ()
	{
		base.StartGame ();
		this.position.z= this.zIndex;
		this.bgSprite.renderer.material.SetColor("_Color",this.color);
		this.CursorSprite.renderer.material.SetColor("_Color",this.color);
		this.transform.localPosition=this.position*this.pixelFix;
		this.startTiming=Time.time;
		// Scale change per second that brings the cursor to the background's scale after time
		// seconds: a cursor scale of 3, a background scale of 1 and a time of 2 give a change of 1
		// per second.
		this.dimStepAnimation=(this.CursorSprite.localScale-this.bgSprite.localScale)/this.time;
		if (this.animationStatus) {
			this.cursorEnabled=true;
		}
	}
	
	void OnPress(bool isDown) {
		if (this.animationStatus && isDown && this.ButtonActive) {
			this.showClickAnimation ();
			clicked ();
			this.gameObject.GetComponent<BoxCollider>().enabled=false;
			this.cursorEnabled=false;			
		}
	}
	
	void showClickAnimation() {
		this.bgSprite.gameObject.AddComponent<PMGbgSpriteDestroyAnimation>();

		this.secondaryBgSprite.gameObject.SetActive(false);
	}
	
	void LateUpdate(){
		if (this.cursorEnabled) {
			this.CursorSprite.localScale-=this.dimStepAnimation*Time.deltaTime;
		}
		// If there is no press after time seconds, the step grades 0 and hides with no delay.
		if (this.animationStatus && Time.time-this.startTiming > this.time && this.ButtonActive) {
			this.gameObject.GetComponent<BoxCollider>().enabled=false;
			this.showScoreAndDie(0,0);
		}
	}
	
	public void clicked() {
		if (this.ButtonActive) {
			this.ButtonActive=false;
			float elapsed=Time.time-this.startTiming;
			// The score is the elapsed fraction of time: with time 2, a press at 1.9 s gives 0.95,
			// graded 4, and a press at 0.5 s gives 0.25, graded 1.
			this.showScoreAndDie(elapsed/this.time);
			iTween.Stop(this.CursorSprite.gameObject);
			TweenAlpha.Begin(this.CursorSprite.gameObject,0.5f,0);
		}
	}
	
	private void showScoreAndDie(float score,float delay=1.0f) {
		if (this.OnCloseCallback!=null) {
			this.OnCloseCallback();
		}
		int index=0;
		if (score>0.9f) {
			index=4;
		}else if (score>0.6f) {
			index=3;
		}else if (score>0.4f) {
			index=2;
		}else if (score>0.0f) {
			index=1;
		}
		this.resultTexture.renderer.material.mainTexture=NGUIManager.getInstance().resultTextures[index];
		this.resultTexture.gameObject.transform.parent=this.transform.parent;
		this.resultTexture.gameObject.SetActive(true);
		this.CheckPoint.addScore(score*100,100,this.IsLastStep);
		this.CheckPoint.PlaySfx(index);
		StartCoroutine (delayDestroy(delay));
	}
	
	IEnumerator delayDestroy(float s) {
		yield return new WaitForSeconds(s);
		this.gameObject.SetActive(false);
	}
	public override float getMaxScore ()
	{
		throw new System.NotImplementedException ();
	}
	
	public override float getScore ()
	{
		throw new System.NotImplementedException ();
	}
}
