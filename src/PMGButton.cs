/*
 * The NGUI version of the timed tap target. The cursor sprite shrinks in whole pixels, a press
 * scores the fraction of time elapsed, and a timeout scores 0. showScoreAndDie runs
 * OnCloseCallback, then grades the score into one of five result textures shown where the button
 * stood. It reports score * 100 out of 100 to the checkpoint and hides this object after a delay.
 */
using UnityEngine;
using System.Collections;
public class PMGButton : aPMGStep {
	public float missCoefficient=0.7f;
	private bool animationStatus;
	public UISprite bgSprite;
	public UISprite secondaryBgSprite;
	public UILabel textLabel;
	public UISprite CursorSprite;
	private bool cursorEnabled;
	private float dimStepAnimation=0;
	private float sizeCircleCounter=1.0f;
	private float startTiming;
	private float timeStep;
	public Callback OnCloseCallback;
	public Callback OnClickCallback;
	void Awake() {
		// Animation is on by default; calling setAnimationStatus(false) before Start keeps the
		// cursor still and disables press and timeout handling.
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
		this.bgSprite.color=this.color;
		this.CursorSprite.color=this.color;
		// The position is used as is, with no pixel scaling, and zIndex becomes the depth of both
		// the button and its label.
		this.transform.localPosition=this.position;
		this.textLabel.text=this.text;
		this.textLabel.transform.localPosition=new Vector3(this.textLabel.transform.localPosition.x,this.textLabel.transform.localPosition.y,this.zIndex);
		this.startTiming=Time.time;
		// Pixels per second, so that 295 pixels shrink away over time seconds.
		this.dimStepAnimation=295/this.time;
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
		this.textLabel.gameObject.SetActive(false);
		this.secondaryBgSprite.gameObject.SetActive(false);
	}
	
	void LateUpdate(){
		if (this.cursorEnabled) {
			// The sprite shrinks in whole pixels; the fraction left over is carried to the next
			// frame, so a slow shrink (295 px over 10 s at 60 fps, about 0.49 px a frame) still
			// gets there.
			this.timeStep+=this.dimStepAnimation*Time.deltaTime;
			this.CursorSprite.width-=(int)this.timeStep;
			this.CursorSprite.height-=(int)this.timeStep;
			this.timeStep-=(int)this.timeStep;
		}
		// Timeout also requires the cursor to be 105 px wide or less, which it reaches by about time.
		if (this.animationStatus && this.CursorSprite.width <= 105 && Time.time-this.startTiming > this.time && this.ButtonActive) {
			this.gameObject.GetComponent<BoxCollider>().enabled=false;
			// A timeout grades 0 with no hiding delay; the collider is disabled first so that no
			// press can follow.
			this.showScoreAndDie(0,0);
		}
	}
	
	public void clicked() {
		// ButtonActive is cleared here, so a second call does nothing. With time 2, a press at 1.3
		// s scores 0.65, is graded 3 and reports 65 out of 100.
		if (this.ButtonActive) {
			this.ButtonActive=false;
			float elapsed=Time.time-this.startTiming;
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
		this.ResultTexture.mainTexture=NGUIManager.getInstance().resultTextures[index];
		Vector3 pos=this.transform.position;
		this.ResultTexture.gameObject.transform.position=pos;
		// Assigning the parent keeps the world position, so the result stays where the button was
		// and remains visible after this object is deactivated.
		this.ResultTexture.gameObject.transform.parent=this.transform.parent;
		this.ResultTexture.gameObject.SetActive(true);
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
