/*
 * Runs a cornering minigame: it lays arrow checkpoints along a named iTween path, starts the
 * player's CurvesVehicle, grades each checkpoint the vehicle reports, then shows an aerial view
 * and a feedback picture before reporting the result to the SimulatorManager. Scoring is driven by
 * the vehicle's calls to OnCheckPoint and EndMiniGame. Checkpoints must be hit in index order.
 * EndMiniGame chains two coroutines that switch cameras and then report. Reset destroys the arrows
 * that StartMinigame created, so StartMinigame must have run first.
 */
using UnityEngine;
using System.Collections;

public class CurvesManager : SimMinigameManager{
	private const float MIN_FOR_GREEN = 0.8f;
	private const float MIN_FOR_ORANGE = 2f;
	public GameObject curveCheckpointPrefab;
	public GameObject curvesContainer; 
	public GameObject aerialViewCamera;
	public iTweenPath curvesPath;
	/// <summary>
	/// EndMiniGame empties this again after clearing the paths, so each run reads the path afresh.
	/// </summary>
	private Vector3[] curvesArray = new Vector3[0];
	private GameObject[] arrows;
	public Texture2D[] feedbackTextures;
	public UITexture feedback;
	private int nextCheckpointNo;
	private float score;
	
	private void Start(){
		feedback.gameObject.SetActive(false);
	}
	
	public override void StartMinigame (SimulatorManager initGameMan, int initDifficulty){
		curvesContainer.SetActive(true);
		base.StartMinigame(initGameMan, initDifficulty);

		if (Client.debug) Debug.Log("CURVES ARRAY LENGTH " + curvesArray.Length);
		curvesArray = iTweenPath.GetPath(curvesPath.pathName);
		if (Client.debug) Debug.Log("CURVES ARRAY LENGTH " + curvesArray.Length);
		// Ten arrows per difficulty step, one per path point. The path must hold at least that
		// many points; for example, difficulty 3 needs 30.
		arrows = new GameObject[initDifficulty*10];
		for (int i=0; i<initDifficulty*10; i++){
			Vector3 p1 = curvesArray[i];	
			GameObject arrow = (GameObject) Object.Instantiate(curveCheckpointPrefab, p1 + new Vector3(0,0.02f,0), Quaternion.identity);
			// CurvesVehicle gets the checkpoint number back from this name with int.Parse.
			arrow.name = i.ToString();
			arrow.transform.parent = curvesContainer.transform;
			Vector3 vec;
			if (i>0){
				vec = (curvesArray[i] - curvesArray[i-1]).normalized;
			} else {
				vec = userCar.transform.forward;	
			}
			// The arrow's right axis is set opposite to the direction from the previous point. The
			// first arrow has no previous point, so it uses the car's forward axis.
			arrow.transform.right = -vec;
			arrows[i] = arrow;
			if (i+1==initDifficulty*10){	
				if (Client.debug) Debug.Log ("break from loop " + i);
				break;
			}
		}
		nextCheckpointNo = 0;
		score = 0;
		StartRunning();
	}
	
	/// <summary>
	/// Any checkpoint other than the expected next one, including a repeat, ends the run as lost
	/// with the score forced to zero.
	/// </summary>
	public void OnCheckPoint(int checkPointNo, float distance){
	
		if (nextCheckpointNo==checkPointNo){
			Color color;
			// distance arrives squared (CurvesVehicle uses sqrMagnitude), so green means within
			// about 0.89 units and yellow within about 1.41.
			if (distance <= MIN_FOR_GREEN){
				color = Color.green;
				score++;
			} else if (distance <= MIN_FOR_ORANGE){
				color = Color.yellow;
				score+=.5f;
			} else {
				color = Color.red;	
				score+=.2f;
			}
			arrows[checkPointNo].transform.GetChild(0).renderer.material.SetColor("_TintColor", color);
			// Example: 10 arrows with 8 green and 2 yellow give 9/10 = 0.9. That reaches 0.8, so
			// the run is won.
			if (nextCheckpointNo==arrows.Length-1){
				if (Client.debug) Debug.Log(score / arrows.Length);
				
				if (score/arrows.Length >= MIN_FOR_GREEN){
					EndMiniGame(true);
				} else {
					EndMiniGame(false);	
				}
			}
			nextCheckpointNo++;
		} else {
			// missed a checkpoint, won't win
			EndMiniGame(false, true);	
		}
	}
	
	public void EndMiniGame(bool hasWon, bool forceScoreToZero = false){
		if(forceScoreToZero){
			score = 0;
		}
		userCar.GetComponent<CurvesVehicle>().StopRunning();
		// Clearing here is what makes the next StartMinigame re-read the path.
		iTweenPath.clearPaths();
		curvesArray = new Vector3[0];
		StartCoroutine(ShowAerialView(hasWon));
	}
	
	IEnumerator ShowAerialView(bool hasWon){
		yield return new WaitForSeconds(2f);
		feedback.gameObject.SetActive(true);
		// Bands on score per arrow: below 0.8 gives picture 0, below 0.86 picture 1, below 0.93
		// picture 2, otherwise picture 3. The 0.9 example gets picture 2, and a forced-zero end
		// always lands on picture 0.
		if (score/arrows.Length < MIN_FOR_GREEN) {
			feedback.mainTexture = feedbackTextures[0];
		} else if (score/arrows.Length < 0.86f) {
			feedback.mainTexture = feedbackTextures[1];	
		} else if (score/arrows.Length < 0.93f) {
			feedback.mainTexture = feedbackTextures[2];	
		} else {
			feedback.mainTexture = feedbackTextures[3];	
		}
		gameCamera.SetActive(false);
		aerialViewCamera.SetActive(true);
		StartCoroutine(ShowResults(hasWon));
	}
	
	IEnumerator ShowResults(bool hasWon){
		// From EndMiniGame to reporting takes 2 + 3 seconds in total.
		yield return new WaitForSeconds(3f);
		curvesContainer.SetActive(false);
		gameMan.OnMinigameEnd(hasWon);	
	}

	void StartRunning(){
		userCar.GetComponent<CurvesVehicle>().StartRunning(this, difficulty);
	}
	public override void Reset(){
		base.Reset();
		foreach(GameObject arrow in arrows){
			Destroy(arrow);	
		}
		feedback.gameObject.SetActive(false);
		aerialViewCamera.SetActive(false);
		userCar.GetComponent<CurvesVehicle>().Reset();
	}
}
