/*
 * A curve-following step. StartGame spawns a button step, set up from this one, in the
 * checkpoint's container; when that button closes, the cursor travels this step's path for
 * duration seconds. Each addScore call adds to score and adds 100 to maxScore. When the cursor
 * arrives, OnCompleteCursorMove grades score / maxScore into one of five result textures, reports
 * both values to the checkpoint, fades the end marker and hides this object.
 */
using UnityEngine;
using System.Collections;

public class NoNGUIPMGCurve : aPMGStep {
	public GameObject curveCursor;
	private LineRenderer lineRenderer;
	public float duration=1.0f;
	public Transform cursor;
	public Transform curveAccuracyCursor;
	public Transform curveEndMarker;
	public Transform resultTexture;
	public float pixelFix;
	private float score;
	private float maxScore;
	public Vector3[] path=new Vector3[] {
		new Vector3(100,100,0),
		new Vector3(100,0,0)
	};
	
	void Start(){
		this.lineRenderer=this.gameObject.GetComponent<LineRenderer>();
		this.StartGame();	
	}
	
	public override void StartGame ()
	{
		base.StartGame ();
		this.position.z= this.zIndex;
		this.transform.localPosition=this.position*this.pixelFix;
		this.curveCursor.transform.localScale=new Vector3(1,1,1)*this.pixelFix;
		this.curveEndMarker.transform.localScale=new Vector3(1,1,1)*this.pixelFix;

		this.cursor.renderer.material.SetColor("_Color",this.color);
		this.curveEndMarker.renderer.material.SetColor("_Color",this.color);
		this.curveAccuracyCursor.renderer.material.SetColor("_Color",this.color);
		
		this.curveCursor.transform.localPosition=Vector3.zero;
		GameObject button=NGUITools.AddChild(this.CheckPoint.PMGContainer,this.CheckPoint.PMGButtonPrefab);
		NoNGUIPMGButton pmgButton=button.GetComponent<NoNGUIPMGButton>();
		pmgButton.pixelFix=this.pixelFix;
		
		// The button's Start, which runs its StartGame, comes after this method returns, so the
		// settings, callback and CheckPoint given here are in place by then.
		pmgButton.copyFrom(this);

		// Runs when the button closes, by press or timeout. It reads this.path only at that point,
		// so the cursor moves linearly along the scaled and smoothed path built below and then
		// calls OnCompleteCursorMove on this object.
		pmgButton.OnCloseCallback=delegate() {
			curveCursor.GetComponentInChildren<PMGCurveCursor>().cursorEnabled=true;
			iTween.MoveTo(this.curveCursor,iTween.Hash("path",this.path,"time",this.duration,"islocal",false,"easetype",iTween.EaseType.linear,"oncompletetarget",this.gameObject,"oncomplete","OnCompleteCursorMove"));
		};
				
		pmgButton.CheckPoint=(CheckPoint);
		if (this.path!=null) {
			for (int i=0;i<this.path.Length;i++) {
				// Scales each point by pixelFix and offsets it by the local position, in place:
				// with pixelFix 2 and local position (20,40,0), the point (100,0,0) becomes
				// (220,40,0). copyFrom assigns the array by reference, so a shared array changes
				// too.
				this.path[i]=this.transform.localPosition+this.path[i]*this.pixelFix;
			}
			this.path=iTweenPath.GetPathPointsFromArray(this.path, 5);
			this.curveEndMarker.transform.localPosition=this.path[this.path.Length-1];
			this.lineRenderer.SetVertexCount(this.path.Length);
			this.lineRenderer.useWorldSpace=true;
			Camera cam=NGUITools.FindCameraForLayer(11);
			Vector3 pos=cam.WorldToScreenPoint(this.gameObject.transform.position);
			for (int i=0;i<this.path.Length;i++) {
				Vector3 pt=this.path[i];
				pt.z=-1;
				this.lineRenderer.SetPosition(i,pt);
			}
		}
	}
	
	void OnCompleteCursorMove() {
		this.curveCursor.GetComponentInChildren<PMGCurveCursor>().cursorEnabled=false;
		int index=0;
		// With no addScore call this is 0 / 0, which is NaN; NaN fails every test and grades 0. A
		// score of 250 out of 300 gives 0.83, graded 3.
		float ss=this.score/this.maxScore;
		if (ss>0.9f) {
			index=4;
		}else if (ss>0.6f) {
			index=3;
		}else if (ss>0.4f) {
			index=2;
		}else if (ss>0.0f) {
			index=1;
		}
		this.resultTexture.renderer.material.mainTexture=NGUIManager.getInstance().resultTextures[index];
		Vector3 pos=this.curveEndMarker.transform.position;
		this.resultTexture.gameObject.transform.position=pos;
		this.resultTexture.gameObject.transform.parent=this.transform.parent;
		this.resultTexture.gameObject.SetActive(true);
		this.CheckPoint.addScore(this.score,this.maxScore,this.IsLastStep);
		this.CheckPoint.PlaySfx(index);
		TweenAlpha.Begin(this.curveEndMarker.gameObject,0.5f,0);

		StartCoroutine (delayDestroy(0.5f));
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
	
	public void addScore(float s) {
		this.score+=s;
		this.maxScore+=100;
	}
	
	public override void copyFrom (aPMGStep from)
	{
		base.copyFrom (from);
		// Throws InvalidCastException unless the source is a PMGCurve.
		PMGCurve fromCurve=((PMGCurve)from);
		this.duration=fromCurve.duration;
		this.path=fromCurve.path;
	}
}
