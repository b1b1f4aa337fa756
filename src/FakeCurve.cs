/*
 * Loops a curve-tracing demo. Each cycle shrinks a circle and flashes the hand glow, then moves
 * the accuracy cursor, the hand and the curve cursor along the same local path over duration
 * seconds. The curve cursor's completion callback shows the result texture and schedules
 * delayRestart. delayRestart returns the hand and clears stopUpdate, so Update starts the next
 * cycle. The path line is drawn only in the first cycle after each enable.
 */
using UnityEngine;
using System.Collections;

public class FakeCurve : MonoBehaviour
{
	public float delay;
	public bool isLastStep;
	public Color color;

	public UITexture ResultTexture;
	public PerpetualMiniGameCheckPoint CheckPoint;
	
	protected bool buttonActive;
	
	/// <summary>
	/// Reads and writes color as a hex string through Utils.
	/// </summary>
	public string colorHex
	{
		get {
			return Utils.ColorToHex(color);
		}
		set {
			this.color = Utils.HexToColor(value);
		}
	}

	private bool pathDrawController = false;
	public GameObject circle;
	public GameObject result;
	public GameObject hand_glow;
	public GameObject manina;
	
	public UISprite curveCursor;
	public UISprite curveAccuracyCursor;
	public UISprite curveEndMarker;
	
	private LineRenderer lineRenderer;
	
	public float time = 1f;
	public Vector3[] path = 
		new Vector3[] {
			new Vector3(100f, 100f, 0f),
			new Vector3(100f, 0f, 0f)
		}
	;
	
	public float duration = 1f;

	private static Vector3 scale;
	private bool stopUpdate = false;
	private bool firstAnimation = true;

	public void OnEnable(){
		hand_glow.SetActive (true);
		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		stopUpdate = false;
		// Asks for one LineRenderer draw for this enable; StartGame clears the flag after drawing.
		pathDrawController = true;
		ResultTexture.gameObject.SetActive (true);
	}

	public void OnDisable(){
		hand_glow.SetActive (false);
	}

	public void Update(){
		if(!stopUpdate){
			stopUpdate=true;
			onUpdateAnimationLevelUp();
		}
	}
	
	public bool getFirstAnimation(){
		return firstAnimation;
	}
	
	void onUpdateAnimationLevelUp() {
		StartCoroutine(click(1.5f));
	}
	private IEnumerator click(float waitTime) {
		// Shrinks the circle to 0.3 over duration seconds; waiting the same time lets the shrink
		// finish before the path motion starts.
		TweenScale.Begin (circle.gameObject,duration,new Vector3(0.3f,0.3f,1));
		yield return new WaitForSeconds(duration);
		hand_glow.GetComponent<UISprite>().alpha = 1.0f;
		result.SetActive (true);
		TweenAlpha.Begin (result,1.0f,0.0f);
		// Fetched before StartGame, which needs it when pathDrawController is set.
		lineRenderer = gameObject.GetComponent<LineRenderer>();
		StartGame();
		yield return new WaitForSeconds(waitTime);
		scale = new Vector3(1,1,1);
		circle.transform.localScale = scale;
		TweenAlpha.Begin (result,0.0f,1.0f);
		result.SetActive (false);
	}
	
	public void StartGame()
	{
		curveCursor.color = color;
		curveCursor.alpha=0.8f;
		curveEndMarker.color = color;
		curveAccuracyCursor.color = color;
		curveCursor.transform.localPosition = new Vector3(0, 0, 0);
		// Reparenting puts the hand in the cursor's local space, so the same local path
		// coordinates move both objects to the same points.
		manina.gameObject.transform.parent =  curveCursor.gameObject.transform.parent;

		curveAccuracyCursor.gameObject.SetActive(true);
		
		iTween.MoveTo(curveAccuracyCursor.gameObject, iTween.Hash(
			"path", this.path,
			"time", this.duration,
			"islocal", true,
			"easetype", iTween.EaseType.linear
			));
		iTween.MoveTo(manina.gameObject, iTween.Hash(
			"path", this.path,
			"time", this.duration,
			"islocal", true,
			"easetype", iTween.EaseType.linear
			));
		// Only this move has a completion callback, so the cycle advances once per trace.
		iTween.MoveTo(curveCursor.gameObject, iTween.Hash(
			"path", this.path,
			"time", this.duration,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteCursorMove"
			));
		
		if (pathDrawController == true) {
			if (path != null) {
				curveEndMarker.transform.localPosition = path[path.Length - 1];
				lineRenderer.SetVertexCount(path.Length);
				Camera uiCam = NGUITools.FindCameraForLayer(11);
				Vector3 LoC = uiCam.WorldToScreenPoint(gameObject.transform.position);
				for (int i = 0; i<path.Length; i++) {
					// Each vertex is this object's world position plus the path offset, with z
					// fixed at 100; with the default path and the object at the origin, the line
					// runs from (100,100,100) to (100,0,100).
					Vector3 p = gameObject.transform.position + path[i];
					p.z = 100;
					lineRenderer.SetPosition(i, p);
				}
			}
			
			pathDrawController = false;
		}	
	}

	void OnCompleteCursorMove()
	{
		// A zero duration sets the result texture to full alpha at once; delayRestart fades it out
		// again over one second.
		TweenAlpha.Begin(ResultTexture.gameObject, 0.0f, 1.0f);

		hand_glow.GetComponent<UISprite>().alpha = 0.0f;
		curveAccuracyCursor.gameObject.SetActive(false);
		StartCoroutine(delayRestart(1f));
	}
	
	private IEnumerator delayRestart(float s){
		yield return new WaitForSeconds(s);
		manina.transform.localPosition = new Vector3(0, 0, -70);
		TweenAlpha.Begin(ResultTexture.gameObject, 1.0f, 0.0f);
		// Lets the next Update start a new cycle.
		stopUpdate = false;
		firstAnimation = false;
	}
}
