/*
 * Runs one curve-tracing step of the minigame. It colours and places the curve sprites and draws
 * the path with a LineRenderer. It also spawns a PMGButton copy of itself, and that button's close
 * callback starts an iTween moving the cursor along the path. While the cursor moves,
 * PMGCurveCursor feeds per-frame accuracy into addScore. When the tween ends, OnCompleteCursorMove
 * turns the score ratio into a grade from 0 to 4, shows the result texture, reports to the
 * checkpoint and hides the step after half a second.
 */
using UnityEngine;
using System.Collections;

public class PMGCurve : aPMGStep
{
		public GameObject curveCursor;
		public UISprite cursor;
		public UISprite curveAccuracyCursor;
		public UISprite curveEndMarker;
		public float duration=1f;
		private LineRenderer lineRenderer;
		public Vector3[] path = {new Vector3(100, 100, 0), new Vector3(100,   0, 0)};

		private float score;
		private float maxScore;


		void Start ()
		{	
				lineRenderer = base.gameObject.GetComponent<LineRenderer> ();
					
			StartGame ();
		}
		
		public override void StartGame ()
		{
		base.StartGame();
		position.z = zIndex;
		base.transform.localPosition = position;
		cursor.color = color;
		curveEndMarker.color = color;
		curveAccuracyCursor.color = color;
		curveCursor.transform.localPosition = Vector3.zero;

		GameObject button = NGUITools.AddChild(CheckPoint.PMGContainer, CheckPoint.PMGButtonPrefab);
		PMGButton pmgButton = button.GetComponent<PMGButton>();
		// zIndex is raised while the button copies this step and lowered again once the callback
		// and checkpoint are set.
		zIndex++;
		pmgButton.copyFrom(this);
		// The delegate reads the path field when it runs, so if it fires after StartGame returns,
		// the tween follows the resampled points assigned below.
		pmgButton.OnCloseCallback = delegate() {
		curveCursor.GetComponentInChildren<PMGCurveCursor>().cursorEnabled=true;
		iTween.MoveTo(curveCursor.gameObject, 
		              iTween.Hash("path", path,
		"time", duration,
		"islocal",true,
		"easetype", iTween.EaseType.linear, 
		"oncompletetarget", gameObject, 
		"oncomplete", "OnCompleteCursorMove"));;};
		pmgButton.CheckPoint = CheckPoint;
		zIndex--;
		
		if (path != null) {
						path = iTweenPath.GetPathPointsFromArray (path, 5);
						curveEndMarker.transform.localPosition=path[path.Length-1];
				lineRenderer.SetVertexCount (path.Length);
				lineRenderer.useWorldSpace = false;
				Camera cam = NGUITools.FindCameraForLayer(11);
				Vector3 screenPos = cam.WorldToScreenPoint(gameObject.transform.position);
				for (int i = 0; i < path.Length; i++) {
						Vector3 posPath =new Vector3();
						posPath = cam.ScreenToWorldPoint(screenPos+path [i]);
						// Each vertex is the object's world position offset by the path point,
						// with z fixed at -1.
						posPath = gameObject.transform.position + path [i];
						posPath.z = -1;
						lineRenderer.SetPosition (i, posPath);
				}
		}
		}

		void OnCompleteCursorMove(){
		curveCursor.GetComponentInChildren<PMGCurveCursor>().cursorEnabled=false;
		int id=0;
		// score/maxScore is the mean per-frame accuracy. For example, 2700 over 30 frames
		// (maxScore 3000) gives 0.9, which is not above 0.9, so id is 3. With no samples, 0/0 is
		// NaN, every test fails and id stays 0.
		float val=score / maxScore;
		if (val> 0.9f)
		{
			id=4;
		} 
		else if (val > 0.6f)
		{
			id=3;
		} 
		else if (val > 0.4f)
		{
			id=2;
		} 
		else if (val > 0.0f)
		{
			id=1;
		}
		

		ResultTexture.mainTexture=NGUIManager.getInstance().resultTextures[id];
		Vector3 endMarkerPos=curveEndMarker.transform.position;
		ResultTexture.gameObject.transform.position=endMarkerPos;
		ResultTexture.gameObject.transform.parent=transform.parent;
		ResultTexture.gameObject.SetActive(true);
		CheckPoint.addScore (score, maxScore, IsLastStep);
		CheckPoint.PlaySfx(id);
		TweenAlpha.Begin(curveEndMarker.gameObject,0.5f,0);
		StartCoroutine(delayDestroy(0.5f));
		}

		IEnumerator delayDestroy (float s)
		{
		yield return new WaitForSeconds (s);
		gameObject.SetActive (false);
		}
		
		public void addScore (float s)
		{
				score += s;
				// Each sample weighs 100, so score/maxScore averages the percentages passed in.
				maxScore += 100;
		}

public override void copyFrom (aPMGStep from)
		{
				base.copyFrom (from);
				PMGCurve vFrom=(PMGCurve)from;
				duration=vFrom.duration;
				// The array reference is shared; StartGame later assigns a new resampled array to
				// the field rather than editing this one.
				path = vFrom.path;
		}

		public override float getMaxScore ()
		{
				return maxScore;
		}

		public override float getScore ()
		{
				return score;
		}
}
