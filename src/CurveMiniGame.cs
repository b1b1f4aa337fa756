/*
 * A drawing mini game that scores how closely the player's stroke on the terrain follows an iTween
 * path. activateGame shows a start button; startGame resets the scores, draws the path, prepares
 * the line renderers and moves the camera above the path. While the game runs, update gathers
 * terrain points under one touch or the mouse. Once a stroke's input has been gone for over 0.1 s,
 * endGameAndReturnToRace smooths and scores the stroke, turns the score into a time bonus shown on
 * the vehicle HUD, returns the camera, disposes the game and sends the result.
 */
using UnityEngine;
using System.Collections.Generic;
public class CurveMiniGame : IMiniGame {
	public GameObject startButtonPrefab;
	/// <summary>
	/// Multiplies the distance between the first and last cameraMarker child to give the camera
	/// height used when framing the path.
	/// </summary>
	public static float DISTANCE_TO_Z_COEFF=0.7554176f;
	private GameObject cameraMover;
	private Vector3 midPoint;
	private Vector3 cameraPosition;
	private Transform targetPoint;
	private Vector3[] pathPoints;
	private List<Vector3> inputLinePoints;
	/// <summary>
	/// Number of stroke points already written to inputLineRenderer, so ManageInput writes only the
	/// new ones; reset to 0 when the game ends.
	/// </summary>
	private int lineCount;
	private LineRenderer pathLineRenderer;
	private LineRenderer inputLineRenderer;
	private LineRenderer scoreLineRenderer;
	private GameObject currVehicle;
	private float maxScore;
	private float score;
	private float timeBonus;
	private int lap;
	private string startButtonPrefabKey="StartMiniGameButton";
	private GameObject button;
	private UILabel buttonTimer;
	private float lastTimeUpdate;
	/// <summary>
	/// Positions of children named cameraMarker, gathered in Start; the first and last one set the
	/// camera midpoint and height.
	/// </summary>
	private List<Vector3> controlPoints=new List<Vector3>();
	private bool isDrawing;
	private float maxBonus=1;
	/// <summary>
	/// Distance from the path at which an input point earns nothing; each scored point also adds
	/// this much to maxScore.
	/// </summary>
	private float zeroBonusL=1;
	private Ray ray;
	private RaycastHit hit;
	private Touch touch;
	private Vector3 terrainPoint;
	private float delayCheck;
	public string PathName=string.Empty;
	public override void startGame(){
		this.maxScore=0;
		this.score=0;
		this.timeBonus=0;
		this.currVehicle=AlreRoRaceManager.getInstance().getVehicleById(-1);
		this.running=true;
		this.GameActive=false;
		iTweenPath.FixConstantSpeedPath(PathName,20,0.8f);
		this.pathPoints=iTweenPath.GetPathPoints(PathName);
		if (this.inputLineRenderer==null) {
			// The first two LineRenderers under this object draw the stroke and the score lines.
			// Both lookups run before the path renderer is added to this object, and all three
			// renderers are kept for later games.
			this.inputLineRenderer=gameObject.GetComponentsInChildren<LineRenderer>()[0];
		}
		this.inputLineRenderer.material=new Material(Shader.Find("Mobile/Particles/Additive"));
		this.inputLineRenderer.SetColors(Color.green,Color.red);
		this.inputLineRenderer.SetWidth(.2f,.2f);
		if (this.scoreLineRenderer==null) {
			this.scoreLineRenderer=gameObject.GetComponentsInChildren<LineRenderer>()[1];
		}
		this.scoreLineRenderer.material=new Material(Shader.Find("Mobile/Particles/Additive"));
		this.scoreLineRenderer.SetColors(Color.cyan,Color.blue);
		this.scoreLineRenderer.SetWidth(.05f,.05f);
		if (this.pathLineRenderer==null) {
			this.pathLineRenderer=gameObject.AddComponent<LineRenderer>();
		}
		this.pathLineRenderer.material=new Material(Shader.Find("Mobile/Particles/Additive"));
		this.pathLineRenderer.SetColors(Color.yellow,Color.blue);
		this.pathLineRenderer.SetWidth(.2f,.2f);
		this.pathLineRenderer.SetVertexCount(this.pathPoints.Length);
		int index=0;
		foreach (Vector3 point in this.pathPoints) {
			this.pathLineRenderer.SetPosition(index,point);
			index++;
		}
		this.scoreLineRenderer.SetVertexCount(this.pathPoints.Length*2);
		this.moveCameraToPath();		
		NGUIManager.getInstance().removeElement(this.startButtonPrefabKey);
		MiniGameManager.getInstance().startingMiniGame ();
	}
	
	public override bool isGameActive ()
	{
		return this.GameActive;
	}
	
	public override void activateGame(){
		this.GameActive=true;
		Vector3 pos=this.startButtonPrefab.transform.localPosition;
		this.button=NGUIManager.getInstance().addPrefab(this.startButtonPrefabKey,this.startButtonPrefab);
		this.button.transform.localPosition=pos;
		StartMiniGameButton buttonScr=this.button.GetComponent<StartMiniGameButton>();
		buttonScr.miniGameObject=this;
		this.buttonTimer=buttonScr.getLabel("tLabel");
	}

	public override void updateButton(float time){
		// Refreshes the countdown text at most every 0.2 s; a lastTimeUpdate of 0 lets the first
		// call through.
		if (this.lastTimeUpdate==0||(Time.time-this.lastTimeUpdate)>0.2f) {
			this.lastTimeUpdate=Time.time;
			this.buttonTimer.text=Utils.formatCountDownSeconds(time);
		}
	}
	/// <summary>
	/// Must run before startGame, because calcCameraOptions reads the cameraMarker positions
	/// gathered here and the camera targets the target child.
	/// </summary>
	void Start(){
		foreach (Transform t in transform) {
			if (t.name=="cameraMarker") {
				this.controlPoints.Add(t.transform.position);
			}else if (t.name=="target") {
				this.targetPoint=t.transform;
			}
		}
	}	
	public override void update()
	{		
		if (this.isRunning()) {
			if (this.inputLinePoints==null) {
				this.inputLinePoints=new List<Vector3>();
			}
			this.ProcessInput();
			this.ManageInput();
		}
	}
	
	private void ManageInput() {
	// Writes only points added since the last write, and nothing until the stroke has more than 3
	// points; with 10 points and lineCount 6, positions 6 to 9 are written.
	if (this.lineCount!=this.inputLinePoints.Count&&this.inputLinePoints.Count>3) {
			this.inputLineRenderer.SetVertexCount(this.inputLinePoints.Count);
			for (int i=this.lineCount; i<this.inputLinePoints.Count; i++) {
				this.inputLineRenderer.SetPosition(i,this.inputLinePoints[i]);
			}
			this.lineCount=this.inputLinePoints.Count;
		}
	}
	private void ProcessInput() {
		// Single-finger drags take priority, a finger held still included; the mouse is used only
		// when no finger touches the screen.
		if (Input.touchCount==1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)) {
			this.delayCheck=0;
			if (!this.isDrawing) {
				this.isDrawing=true;
			}
			this.touch=Input.GetTouch(0);
			terrainPoint=this.mapCameraPointToTerrain(this.touch.position);
			if (!terrainPoint.Equals(Vector3.zero)) {
				this.inputLinePoints.Add(terrainPoint);
			}	 
		}else if (Input.GetMouseButton (0)&&Input.touchCount==0) { 
			this.delayCheck=0;
			if (!this.isDrawing) {
				this.isDrawing=true;
			}
			terrainPoint=this.mapCameraPointToTerrain(Input.mousePosition);
			if (!terrainPoint.Equals(Vector3.zero)) {
				this.inputLinePoints.Add(terrainPoint);
			}
		}else if (this.isDrawing) {
			if (delayCheck==0) {
				this.delayCheck=Time.time;
			}else if (Time.time-this.delayCheck>0.1f) {
				this.isDrawing=false;
				this.endGameAndReturnToRace();	
			}
		}
	}
	private Vector3 mapCameraPointToTerrain(Vector3 p) {
		// Casts up to 20 units from the main camera and accepts only colliders tagged Terrain,
		// lifting the hit 0.1 above the surface; any other result yields Vector3.zero.
		this.ray= Camera.main.ScreenPointToRay(p);
		if (Physics.Raycast(this.ray, out this.hit,20f)) 
		{
			if (hit.collider.tag=="Terrain") {
				return new Vector3(hit.point.x,hit.point.y+0.1f,hit.point.z); 
			}
		}
		return Vector3.zero;
	}
	public override void DrawGizmos(){
	}
	public override bool isRunning()
	{
		return this.running;
	}
	
	public override int getLap() {
		return this.lap;
	}
	
	public override void setLap(int l) {
		this.lap=l;
	}
	
	public override void sendResult() {
		throw new System.NotImplementedException ();
	}
	
	public override void endGameAndReturnToRace() {
		Debug.Log("*** PathControlPointGenerator input path count "+this.inputLinePoints.Count);
		// The raw stroke is smoothed by iTween before scoring; a stroke that never hit the terrain
		// has no point and scores as a miss.
		if (this.inputLinePoints.Count>0) {
			this.inputLinePoints=new List<Vector3>(iTweenPath.GetPathPointsFromArray(this.inputLinePoints.ToArray(), -1));
		}
		this.lineCount=0;
		int lci=0;
		List<Vector3> sourcePath=new List<Vector3>(this.pathPoints);
		List<Vector3> points=new List<Vector3>();
		Vector3 lastInputPoint=Vector3.zero;
		float scoreSum=0;
		float dist=0;
		foreach (Vector3 ip in this.inputLinePoints) {
			// Only input points more than 0.1 from the last kept point are scored, and the first
			// point always is. Each kept point earns zeroBonusL minus its distance to the nearest
			// path point, floored at 0. With zeroBonusL 1 and distances 0.2, 0.5 and 1.4, scoreSum
			// is 0.8 + 0.5 + 0 = 1.3 and maxScore grows by 3; maxScore is reset only in startGame.
			if ((lci==0)||(Vector3.Distance(lastInputPoint,ip)>0.1f)) {
				Vector3 p=getNormalPointFromPath(sourcePath,ip);
				points.Add(ip);
				points.Add(p);
				dist=Vector3.Distance(ip,p);
				if (dist>this.zeroBonusL) {
					scoreSum+=0;
				}else {
					scoreSum+=(this.zeroBonusL-dist);
				}
				lastInputPoint=ip;
				lci++;
				this.maxScore+=this.zeroBonusL;
			}
		}
		this.score=scoreSum;
		// With maxBonus 1, a ratio of 1 gives -1000, 0.5 gives 0 and 0 gives +1000. The example
		// above, 1.3 / 3 ≈ 0.433, gives (0.5 - 0.433) * 2 * 1000 ≈ 133, shown as 0.133. An empty
		// stroke leaves maxScore at 0 and gets +1000.
		this.timeBonus=(0.5f-(this.maxScore>0?this.score/this.maxScore:0))*2*this.maxBonus*1000;
		this.scoreLineRenderer.SetVertexCount(points.Count);
		lci=0;
		foreach (Vector3 p in points) {
			this.scoreLineRenderer.SetPosition(lci,p);
			lci++;
		}
		// A negative bonus counts as success and is shown in green; a positive one uses the
		// failure text in red.
		Color textColor=this.timeBonus<0?Color.green:Color.red;
		Dictionary<string,string> replacements=new Dictionary<string, string>();
		replacements.Add("sec",(this.timeBonus/1000).ToString("F3"));
		string text=Translate.l((timeBonus>0)?"minigame.curve.failure":"minigame.curve.success",replacements);
		this.currVehicle.GetComponent<alreRoVehicleHUDManager>().addText(text,textColor);
		this.moveCameraToVehicle ();
		// disposeGame leaves score, maxScore and timeBonus untouched, so the getters still return
		// this game's result when it is sent.
		MiniGameManager.getInstance().disposeCurrentMiniGame ();
		ServerRequest.getInstance().sendMinigameResult(this);
	}
	public override float getMaxScore() {
		return this.maxScore;
	}
	public override float getScore() {
		return this.score;
	}
	public override float getBonus() {
		return this.timeBonus;
	}
	public override void disposeGame() {
		// Clears the path and stroke lines and the stroke points; the score line and the scores
		// stay as they are.
		if (this.pathLineRenderer!=null) {
			this.pathLineRenderer.SetVertexCount(0);
		}
		if (this.inputLineRenderer!=null) {
			this.inputLineRenderer.SetVertexCount(0);
		}
		if (this.inputLinePoints!=null) {
			this.inputLinePoints.Clear();
		}
		this.running=false;
		this.GameActive=false;
		NGUIManager.getInstance().removeElement(this.startButtonPrefabKey);
	}
	private void moveCameraToPath() {
		this.calcCameraOptions ();
		// Touch camera movement stays off until moveCameraToVehicle turns it back on; the camera
		// targets the target child at the height from calcCameraOptions.
		CameraMover.getInstance().enableTouchMove(false);
		CameraMover.getInstance().setTarget(this.targetPoint,0,this.cameraPosition.y);
		if(SoundManager.getInstance()!=null)
			SoundManager.playFX(soundFX.cameraZooming);
	}
	
	private void moveCameraToVehicle() {
		CameraMover.getInstance().enableTouchMove(true);
		CameraMover.getInstance().setTarget(this.currVehicle.transform,3f,2);
	}
	public override string getMGType ()
	{
		return "time";
	}
	
	private void calcCameraOptions() {
		// Needs at least one control point. With a first marker at (0,0,0) and a last one at
		// (30,0,40), the midpoint is (15,0,20) and the height is 50 * 0.7554176 ≈ 37.77.
		this.calcMidPoint();
		cameraPosition = this.midPoint;
		cameraPosition.y=Vector3.Distance(this.controlPoints[0],this.controlPoints[this.controlPoints.Count-1])*DISTANCE_TO_Z_COEFF;
	}
	
	private Vector3 calcMidPoint() {
		float x1=controlPoints[0].x;
		float x2=controlPoints[this.controlPoints.Count-1].x;
		float z1=this.controlPoints[0].z;
		float z2=this.controlPoints[this.controlPoints.Count-1].z;
		
		float vAxisx = (x1 - ((x1-x2)/2));
		float vAxisy = (z1 - ((z1 - z2) / 2));
		
		
		this.midPoint = new Vector3(vAxisx, 0, vAxisy);
		
		return this.midPoint;
	}
	//Get the closest ponit from path to an input
	public static Vector3 getNormalPointFromPath(List<Vector3> path, Vector3 input) {
		// Projects the input onto each segment's line. If the projection's x lies outside the
		// segment's x range, the segment end is used instead. The nearest candidate wins; with
		// fewer than 2 path points, or no candidate closer than 10000, Vector3.zero is returned.
		// For example, the segment (0,0,0)-(10,0,0) and the input (12,0,3) project to x 12, which
		// is outside the range, so (10,0,0) is used.
		float recordDist = 10000;
		float dist=0;
		Vector3 target=new Vector3();
		for (int i=0; i<path.Count-1; i++) {
			segmentStart=path[i];
			segmentEnd=path[i+1];
			projection=getNormalPoint(input,segmentStart,segmentEnd);
			if (projection.x<Mathf.Min(segmentStart.x,segmentEnd.x)||projection.x>Mathf.Max(segmentStart.x,segmentEnd.x)) {
				projection=new Vector3(segmentEnd.x,segmentEnd.y,segmentEnd.z);
			}
			dist=Vector3.Distance(input,projection);
			if (dist<recordDist) {
				recordDist=dist;
				target=projection;
			}
		}
		return target;
	}
	
	private static Vector3 segmentStart, segmentEnd, projection;
	
	//Get the projection of a point onto a line
	public static Vector3 getNormalPoint(Vector3 p, Vector3 a, Vector3 b) {
		// Computes a + unit(ab) * dot(ap, unit(ab)) without clamping to the segment: a (0,0,0), b
		// (10,0,0) and p (3,0,4) give (3,0,0). When a equals b, the direction normalizes to zero
		// and a is returned.
		Vector3 ap = p-a;
		Vector3 ab = b-a;
		ab.Normalize();
		ab *= Vector3.Dot(ap,ab);
		Vector3 normalPoint = a+ab;
		return normalPoint;
	}
}
