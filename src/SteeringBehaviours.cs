/*
 * Moves an AI race vehicle along a waypoint path through its Rigidbody, steering by summed force
 * vectors. Update asks FollowPath for a seek force toward the current waypoint and hands the steer
 * force from the last physics step to v3 for wheel turning, wheel spin and tyre marks. When fake
 * is false, FixedUpdate reloads the path from AlreRoRaceManager and recomputes a raycast
 * correction from CheckObstacleAndVehicles at most every 0.2 s. Each physics step it adds both
 * forces, clamps the sum, turns it into velocity and moves and rotates the body. The Idle
 * behaviour skips all of this, and Start must run first to cache the transform, v3 and the
 * Rigidbody.
 */
using UnityEngine;
using System.Collections;

public class SteeringBehaviours : MonoBehaviour {
	private Rigidbody rigidbody;
	
	
	/// <summary>
	/// followPathVector is written every frame in Update, correction only on the throttled refresh;
	/// FixedUpdate reads whatever values were last stored.
	/// </summary>
	private Vector3 correction = Vector3.zero, followPathVector = Vector3.zero;
	
	private CollisionFlags _collisionFlags;
	private bool _jump;
	private bool _isSwimming;
	
	//INDISPENSIBLE PARAMS
	public float maxForce = 200f;
	public float mass = 100f;
	public float gravity = 9.81f;
	public float maxWalkSpeed = 1;
	public float runningMultiplier = 2;
	public float walkingAnimationSpeed = 1;
	public float runningAnimationSpeed = 2;
	public float rotateSpeed = 2;
	public float fleeForce = 400;
	public float fleeRadius = 50;
	public float arriveRadius = 6;
	public float arriveDamping = 5;
	public float wanderRadius = 8;
	public float wanderDistance = 8;
	public float MinWanderTime = 1;
	public float MaxWanderTime = 2;
	public float tmrWander = 999;
	public float orbitRadius = 8;
	public float MinNextOrbitPointTime = 3;
	public float MaxNextOrbitPointTime = 5;
	public float tmrOrbit = 999;
	public float minDistToPathPoint = 6;
	public float MaxTimeToSpendOnPathPoint = 10;
	public float MinDistanceToTargetToStartSeek = 5;
	public float tmrWanderSomeRandomTime = 999;
	public float MinRandomTimeToWander = 2;
	public float MaxRandomTimeToWander = 5;
	public float tmrSeekSomeRandomTime = 999;
	public float MinRandomTimeToSeek = 2;
	public float MaxRandomTimeToSeek = 5;
	public float checkForStuckTime = 6;
	public float separationDistance = 5;
	public float separationForce = 400;
	public float ObstacleAvoidanceDistance = 1;
	public float ObstacleAvoidanceForce = 200;
	public float ObstacleAvoidanceForceFactorDuringWander = 8;
	public float cohesionRadius = 15;
	public float cohesionForce = 20;
	public float minShadowDistance = 10;
	public float maxShadowDistance = 20;
	public bool ObstacleAvoidanceOn;
	public bool SeparationOn;
	public bool CohesionOn;
	public bool LoopPath;
	private bool mustRun;
	
	//END
	public float wanderTime;
	public float orbitTime;
	public int indexOfCurrentPathPoint;
	public float tmrTimeSpentOnPathPoint;
	public float randomWanderTime;
	public float randomSeekTime;
	public float tmrCheckForStuck;
	public bool fake;
	
	
	//note that BEHAVIOUR is sort of the opposite of a state machine. It is simply the behaviour currently executing
	//in the Update loop.
	public SteeringBehaviour behaviour;
	public SteeringBehaviour defaultBehaviour;
	public SteeringBehaviour behaviourAfterSomeRandomWandering;
	public SteeringBehaviour behaviourAfterSomeRandomSeeking;
	
	//PERSONNAL VARIABLES
	private Vector3 velocity;
	private Vector3 lastVelocity;
	private Vector3 acceleration;
	private Vector3 steerForce;
	private Vector3 heading;
	private Vector3 wanderTargetPosition;
	private Vector3 orbitTargetPosition;
	private Transform _myTransform;
	public float currentSpeed;
	
	public Vector3 targetPosition;
	public Transform target;
	public Vector3 currentPathPoint;
	public Vector3[] Path;
	public UnitySteer.Vector3Pathway pathWay;
	
	//ANIMATION
	public string WalkAnimName;//Animation walk
	public string RunAnimName;//Animation run
	public string JumpAnimName;//Animation jump
	public string IdleAnimName;//Animation idle
	public string FallAnimName;//Animation fall for jump and "normal" fall
	public string AttackAnimName;//Animation attack
	public float AirTime;//Time in the "air" falliing the next fall
	
	
	//Jumping variables
	public float JumpHeight = 8f;
	public float JumpTime = 1.5f;
	public float FallTime = 0.5f;
	
	/// <summary>
	/// Setting the flag to false also starts the PlaySparks coroutine, so turning running off may
	/// throw sparks a second later.
	/// </summary>
	public bool MustRun{
		get{ 
			return mustRun; 
		}
		set{
			mustRun = value;
			if(!value) StartCoroutine(PlaySparks());
		}
	}
	
	//ROAD COLLIDER
	public LayerMask colliderLayerMask;
	public LayerMask vehicleLayerMask;
	private float lastTimeUpdate = 0;
	private float lastTimeCheckObstacle = 0;
	/// <summary>
	/// Length of every probe ray in CheckObstacleAndVehicles, and the scale for its distance-based
	/// forces.
	/// </summary>
	public float newObstacleAvoidance;
	private RaycastHit hitForwardRay,
	hitFLRay,
	hitFRRay,
	hitFLColliderRay,
	hitFRColliderRay,
	hitLRay,
	hitRRay;
	
	/// <summary>
	/// Reused on every call of CheckObstacleAndVehicles; it is reset to zero first, so a branch
	/// that sets nothing yields no correction.
	/// </summary>
	Vector3 obstacleCorrection;
	
	/// <summary>
	/// Probe directions, recomputed from the current orientation on each check; the rays only take
	/// their direction, and the lengths matter only for the debug lines.
	/// </summary>
	Vector3 dL, 
		dR, 
		dFL, 
		dFR,
		dForward, 
		dLM, 
		dRM;
	
	VehicleV3 v3;
	Vector3 rayCenter;
	
	/// <summary>
	/// The cached transform, v3 and Rigidbody are read by every later method, so no other method
	/// may run before this one.
	/// </summary>
	void Start () {
		_myTransform = transform;
		v3 = GetComponent<VehicleV3>();
		rigidbody = GetComponent<Rigidbody>();
		behaviour = defaultBehaviour;
		wanderTime = Random.Range(MinWanderTime, MaxWanderTime);
		randomWanderTime = Random.Range(MinRandomTimeToWander, MaxRandomTimeToWander);
		
		
		
		if( animation ){
			//Stop all animations
			animation.Stop();
			//WrapMode of animations is set to LOOP by default
			animation.wrapMode = WrapMode.Loop;
			
			//Special jump animation and "fall" animation are not looping
			if(JumpAnimName != string.Empty){
				// The jump clip gets a higher layer and plays once, so it overrides the looping
				// base clips instead of blending with them.
				animation[JumpAnimName].layer = 1;
				animation[JumpAnimName].wrapMode = WrapMode.Once;
			}
			if(IdleAnimName != string.Empty){
				animation.Play(IdleAnimName);
			}
			
		}
	}
	
	void Update () {
		if(behaviour != SteeringBehaviour.Idle){
			followPathVector = FollowPath(Path);
			
			// This uses the steer force from the last FixedUpdate. Tyre marks start when the
			// returned angle is 20 or more in either direction, but only at quality levels above
			// 1.
			float steerAngle = v3.TurnWheels(steerForce);
			v3.RotateWheels(velocity.magnitude);
			if(Mathf.Abs(steerAngle) >= 20 && QualitySettings.GetQualityLevel() > 1) 
				v3.StartTyreMarks();
			else 
				v3.StopTyreMarks();
		}
	}
	
	void FixedUpdate(){
		if(behaviour != SteeringBehaviour.Idle){
			
			if(!fake){
				// A zero lastTimeUpdate forces a refresh on the first step. After that, a refresh
				// at Time.time 5.0 means the next one comes on the first step after 5.2.
				if(lastTimeUpdate == 0 || Time.time - lastTimeUpdate > 0.2f){
					lastTimeUpdate = Time.time;
					// Running vehicles follow the manager's AggressivePath and the others follow
					// its normal Path; this replaces any array given through SetPath.
					Path = mustRun ? AlreRoRaceManager.getInstance().AggressivePath : AlreRoRaceManager.getInstance().Path;
					pathWay = mustRun ? AlreRoRaceManager.getInstance().pathWay : AlreRoRaceManager.getInstance().pathWay;
					
					correction = CheckObstacleAndVehicles();
				}
				
			}
			
			// Above speed 1, these tunings are overwritten every step from the current speed. At
			// speed 2, rotateSpeed becomes 5, and with maxWalkSpeed 1 the avoidance force and
			// distance become 0.5 and the separation force 0.3.
			if(currentSpeed > 1f) {
				rotateSpeed = 2.5f * currentSpeed;
				ObstacleAvoidanceForce = maxWalkSpeed * 0.5f;
				ObstacleAvoidanceDistance = maxWalkSpeed * 0.5f;
				separationForce = maxWalkSpeed * 0.3f;
			}
			
			steerForce = Vector3.zero;
			steerForce = followPathVector;
			steerForce += correction;
			// With the defaults maxForce 200 and mass 100, the clamped force gives at most 2 units
			// of acceleration per physics step. It is added once per step and not scaled by time,
			// along with a constant forward push of 0.1.
			Truncate (ref steerForce, maxForce);
			acceleration = steerForce / mass;
			velocity += acceleration + transform.forward * 0.1f;
			// The walk cap is maxWalkSpeed and the run cap is that times runningMultiplier, so
			// with the defaults a vehicle walks at most 1 and runs at most 2.
			if(!mustRun){
				//WALKING
				Truncate (ref velocity, maxWalkSpeed);
			}else{
				//RUNNING : multiply maxWalkSpeed by runningMultiplier
				Truncate (ref velocity, maxWalkSpeed*runningMultiplier);
			}
			
			if (!velocity.Equals (Vector3.zero)){
				// Only the horizontal part of the velocity is used to face the vehicle, so
				// climbing or falling does not tilt it.
				Quaternion lookRotation = Quaternion.LookRotation(new Vector3(velocity.x, 0, velocity.z));
				// Slerp clamps its factor to 1, and 200 times a 0.02 s step gives 4, so the
				// vehicle turns to face its velocity at once.
				Quaternion newRotation = Quaternion.Slerp(_myTransform.rotation, lookRotation, maxForce * Time.fixedDeltaTime);
				rigidbody.MoveRotation(newRotation);
			}
			currentSpeed = velocity.magnitude;
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the distance moved is
			// velocity times the physics step.
			rigidbody.MovePosition(_myTransform.position + velocity * Time.deltaTime);
			
			
			
		}
	}
	
	/// <summary>
	/// Returns a full-strength force pointing straight at the target, without subtracting the
	/// current velocity; at the target itself the normalized vector is zero.
	/// </summary>
	public Vector3 Seek(Vector3 seekPosition){
		Vector3 steerForce;
		
		steerForce = (seekPosition-_myTransform.position).normalized * maxForce;
		
		//DEBUG - draw desired velocity
		Debug.DrawLine(_myTransform.position, seekPosition, mustRun ? Color.red : Color.green);
		return(steerForce);
	}
	
	
	/// <summary>
	/// A currentPathPoint of Vector3.zero means no waypoint has been chosen yet, which triggers a
	/// search for the nearest one in sight.
	/// </summary>
	private Vector3 FollowPath(Vector3[] myPath){
		
		if (myPath == null || myPath.Length == 0) {
			Debug.LogWarning("No path set for " + _myTransform.name);
			return(Vector3.zero);
		}
		
		tmrTimeSpentOnPathPoint += Time.deltaTime;
		
		// Each waypoint with a clear line of sight is compared by distance, and "<=" lets a later
		// waypoint win a tie. With visible distances 10, 4 and 4, index 2 is chosen.
		if (currentPathPoint == Vector3.zero){
			indexOfCurrentPathPoint = 0;
			for(int i=0; i < myPath.Length; i++){
				if (!Physics.Linecast(_myTransform.position, myPath[i])){
					float distToPathPoint = Vector3.Distance(_myTransform.position, myPath[i]);
					if (currentPathPoint == Vector3.zero || distToPathPoint <= Vector3.Distance(_myTransform.position, currentPathPoint)){
						currentPathPoint = myPath[i];
						indexOfCurrentPathPoint = i;
						tmrTimeSpentOnPathPoint = 0;
					}
					
				}
			}
			// If no waypoint is in line of sight, the behaviour switches to wandering for a while
			// and FollowPath is queued to come back afterwards.
			if(currentPathPoint == Vector3.zero){
				Debug.Log("no currentPathPoint selected because none was visible => wander");
				behaviour = SteeringBehaviour.WanderSomeRandomTime;
				behaviourAfterSomeRandomWandering = SteeringBehaviour.FollowPath;
			}
		}else{
			// A waypoint counts as reached within minDistToPathPoint (6 by default), and the index
			// then moves to the next one.
			if(Vector3.Distance(_myTransform.position, currentPathPoint) < minDistToPathPoint){
				tmrTimeSpentOnPathPoint = 0;
				indexOfCurrentPathPoint++;
				// On a 5-point path, reaching index 4 makes the index 5. Looping sends it back to
				// 0. Otherwise it stays at 4 and the message is sent again on every frame the
				// vehicle remains within range.
				if(indexOfCurrentPathPoint == myPath.Length){
					if(LoopPath){
						indexOfCurrentPathPoint = 0;
					}else{
						//reached last path point and not looping
						gameObject.SendMessage("NotifyLastPointOfPathReached", SendMessageOptions.DontRequireReceiver);
						indexOfCurrentPathPoint = myPath.Length - 1;
					}
				}
				currentPathPoint = myPath[indexOfCurrentPathPoint];
			}
		}
		return(Seek(currentPathPoint));
	}
	
	
	/// <summary>
	/// Sums repulsion from every object sharing this object's tag. The zero-distance check skips
	/// the object itself and avoids dividing by zero.
	/// </summary>
	public Vector3 Separation(){
		Vector3 sepForce;
		Vector3 myForce;
		float dist;
		
		sepForce = Vector3.zero;
		GameObject[] myVehicles = GameObject.FindGameObjectsWithTag(_myTransform.tag);
		
		for(int i=0; i < myVehicles.Length; i++){
			dist = Vector3.Distance(_myTransform.position, myVehicles[i].transform.position);
			if ((dist < separationDistance) && dist != 0){
				// push away, more intensely the closer the distance is
				sepForce += (_myTransform.position - myVehicles[i].transform.position).normalized * separationForce / dist;
			} 
		}
		
		Debug.DrawRay(_myTransform.position, sepForce, Color.cyan);
		return(sepForce);
	}
	
	/// <summary>
	/// Casts a forward ray first. If it hits, the vehicle brakes or swerves; if not, the two
	/// front-side rays check for track margins and then for vehicles. The result is a single
	/// correction force that FixedUpdate adds to the path force.
	/// </summary>
	public Vector3 CheckObstacleAndVehicles(){
		obstacleCorrection = Vector3.zero;
		dL = -_myTransform.right.normalized * newObstacleAvoidance;
		dR = _myTransform.right.normalized * newObstacleAvoidance;
		// Four parts forward to one part sideways puts the front-side probes about 14 degrees off
		// the heading; dLM and dRM sit at 45 degrees.
		dFL = (4 * _myTransform.forward - _myTransform.right).normalized * newObstacleAvoidance;
		
		dFR = (4 * _myTransform.forward + _myTransform.right).normalized * newObstacleAvoidance;
		dForward = _myTransform.forward.normalized * newObstacleAvoidance;
		dLM = (_myTransform.forward - _myTransform.right).normalized * newObstacleAvoidance;
		dRM = (_myTransform.forward + _myTransform.right).normalized * newObstacleAvoidance;
		
		bool isForwardRayOnObstacle = DetectObstacle(_myTransform.forward, out hitForwardRay, newObstacleAvoidance);
		if(isForwardRayOnObstacle){
			if(Client.debug){
				Debug.DrawLine(_myTransform.position, dForward + _myTransform.position, Color.yellow);
			}
			if(hitForwardRay.transform.tag == "RoadColliderTag"){
				// The braking force grows with the square of how deep the hit lies inside the
				// probe. With probe length 10 and a hit at 6, the balance is 4, giving 200 x 0.5 x
				// 16 = 1600 backwards before the clamp in FixedUpdate.
				float balance = newObstacleAvoidance - hitForwardRay.distance;
				obstacleCorrection = -_myTransform.forward * maxForce * 0.5f * balance * balance;
			}
			else if(mustRun){
				
				bool isFLRayOnObstacle = DetectObstacle(dFL, out hitFLRay, newObstacleAvoidance);
				bool isFRRayOnObstacle = DetectObstacle(dFR, out hitFRRay, newObstacleAvoidance);
				bool isFLRayOnVehicle = isFLRayOnObstacle ? hitFLRay.transform.tag == "Vehicles" : false;
				bool isFRRayOnVehicle = isFRRayOnObstacle ? hitFRRay.transform.tag == "Vehicles" : false;
				
				// When both front-side rays hit vehicles, or neither does, the vehicle picks a
				// side by comparing distances and steers 45 degrees that way at half force.
				if((isFLRayOnVehicle && isFRRayOnVehicle) || (!isFLRayOnVehicle && !isFRRayOnVehicle)){
					if(Client.debug){
						if(isFLRayOnVehicle && isFRRayOnVehicle){
							Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.yellow);
							Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.yellow);
						}
						else{
							Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.magenta);
							Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.magenta);
						}
					}
					DetectObstacle(dFL, out hitLRay, newObstacleAvoidance);
					DetectObstacle(dFR, out hitRRay, newObstacleAvoidance);
					if(hitLRay.distance < hitRRay.distance){
						if(Client.debug){
							Debug.DrawLine(_myTransform.position, dL + _myTransform.position, Color.grey);
							Debug.DrawLine(_myTransform.position, dR + _myTransform.position, Color.cyan);
						}
						obstacleCorrection = dLM.normalized * maxForce * 0.5f;
					}
					else{
						if(Client.debug){
							Debug.DrawLine(_myTransform.position, dL + _myTransform.position, Color.cyan);
							Debug.DrawLine(_myTransform.position, dR + _myTransform.position, Color.grey);
						}
						obstacleCorrection = dRM.normalized * maxForce * 0.5f;
					}
				}
				else if(isFLRayOnVehicle){
					if(Client.debug){
						Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.yellow);
					}
					// When one side is blocked, the vehicle steers toward the other side, more
					// strongly the closer the vehicle is. With probe length 10 and a hit at 4,
					// this gives 200 x 0.7 x 0.6 = 84.
					obstacleCorrection = dFR.normalized * maxForce * 0.7f * (1f - (hitFLRay.distance) / newObstacleAvoidance);
				}
				else if(isFRRayOnVehicle){
					if(Client.debug){
						Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.yellow);
					}
					obstacleCorrection = dFL.normalized * maxForce * 0.7f * (1f - (hitFRRay.distance) / newObstacleAvoidance);
				}
			}
			else{
				// Without running, any non-road obstacle straight ahead gets the same quadratic
				// braking as the road collider.
				float balance = newObstacleAvoidance - hitForwardRay.distance;
				obstacleCorrection = -_myTransform.forward * maxForce * 0.5f * balance * balance;
			}
		}
		else{
			if(Client.debug){
				Debug.DrawLine(_myTransform.position, dForward + _myTransform.position, Color.black);
			}
			bool isFLRayOnMargins = DetectCircuitMargins(dFL, out hitFLColliderRay, newObstacleAvoidance);
			bool isFRRayOnMargins = DetectCircuitMargins(dFR, out hitFRColliderRay, newObstacleAvoidance);
			bool isFLRayOnObstacle = DetectObstacle(dFL, out hitFLRay, newObstacleAvoidance);
			bool isFRRayOnObstacle = DetectObstacle(dFR, out hitFRRay, newObstacleAvoidance);
			bool isFLRayOnVehicle = isFLRayOnObstacle ? hitFLRay.transform.tag == "Vehicles" : false;
			bool isFRRayOnVehicle = isFRRayOnObstacle ? hitFRRay.transform.tag == "Vehicles" : false;
			// Track margins take priority over vehicles. Hitting the left margin pushes back and
			// to the right, hitting the right margin pushes back and to the left, each at a tenth
			// of maxForce (20 by default).
			if(isFLRayOnMargins || isFRRayOnMargins){
				if(isFLRayOnMargins){
					if(Client.debug){
						Debug.DrawLine(_myTransform.position, -dLM.normalized + _myTransform.position, Color.yellow);
					}
					obstacleCorrection = -dLM.normalized * maxForce * 0.1f;
				}else if(isFRRayOnMargins){
					if(Client.debug){
						Debug.DrawLine(_myTransform.position, -dRM.normalized + _myTransform.position, Color.yellow);
					}
					obstacleCorrection = -dRM.normalized * maxForce * 0.1f;
				}
			}
			else if(isFLRayOnVehicle && isFRRayOnVehicle){
				if(Client.debug){
					Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.yellow);
					Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.yellow);
				}
				// Vehicles on both front sides cause a straight brake at 0.3 of maxForce (60 by
				// default); a vehicle on one side steers toward the other side with the same
				// strength.
				obstacleCorrection = -_myTransform.forward * maxForce * 0.3f;
			}
			else if(isFLRayOnVehicle){
				if(Client.debug){
					Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.yellow);
				}
				obstacleCorrection = dFR.normalized * maxForce * 0.3f;
			}
			else if(isFRRayOnVehicle){
				if(Client.debug){
					Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.yellow);
				}
				obstacleCorrection = dFL.normalized * maxForce * 0.3f;
			}
			else{
				if(Client.debug){
					Debug.DrawLine(_myTransform.position, dFL + _myTransform.position, Color.magenta);
					Debug.DrawLine(_myTransform.position, dFR + _myTransform.position, Color.magenta);
				}
			}
		}
		if(Client.debug){
			Debug.DrawLine(_myTransform.position, obstacleCorrection + _myTransform.position, Color.cyan);
		}
		return obstacleCorrection;
	}
	
	/// <summary>
	/// The forward probe is as long as the current speed, so faster vehicles look further ahead. A
	/// margin hit returns a full maxForce push backwards.
	/// </summary>
	public Vector3 NewObstacleAvoidance(){
		if(currentSpeed > 0){
			RaycastHit hit;
			bool isInObstacleAvoidance = DetectCircuitMargins(_myTransform.forward, out hit, currentSpeed);
			if(isInObstacleAvoidance){
				return (-_myTransform.forward) * maxForce;
			} 
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Three rays, of length ObstacleAvoidanceDistance, go forward and to the front sides. Each hit
	/// adds a push away from the hit point.
	/// </summary>
	public Vector3 ObstacleAvoidance(){
		Vector3 avoiding1 = Vector3.zero;
		Vector3 avoiding2 = Vector3.zero;
		Vector3 avoiding3 = Vector3.zero;
		
		Vector3 directionRay1 = 4 * _myTransform.forward - _myTransform.right;//This direction will have to be the same through all the scene
		Vector3 directionRay2 = 4 * _myTransform.forward + _myTransform.right;
		Vector3 directionRay3 = _myTransform.forward;
		
		RaycastHit hit1,
		hit2,
		hit3;
		
		bool isOnObstacle1 = DetectObstacle(directionRay1, out hit1, ObstacleAvoidanceDistance);
		bool isOnObstacle2 = DetectObstacle(directionRay2, out hit2, ObstacleAvoidanceDistance);
		bool isOnObstacle3 = DetectObstacle(directionRay3, out hit3, ObstacleAvoidanceDistance);
		
		if(isOnObstacle1 || isOnObstacle2 || isOnObstacle3){
			if(isOnObstacle1) avoiding1 = CalcAvoidanceForce(hit1);
			if(isOnObstacle2) avoiding2 = CalcAvoidanceForce(hit2);
			if(isOnObstacle3) avoiding3 = CalcAvoidanceForce(hit3);
			// When both side rays hit but the forward ray does not, the gap ahead is treated as
			// passable and no force is returned.
			if(avoiding1 != Vector3.zero && avoiding2 != Vector3.zero && avoiding3 == Vector3.zero) return Vector3.zero;
			
			if(behaviour == SteeringBehaviour.Wander || behaviour == SteeringBehaviour.WanderSomeRandomTime){
				if(avoiding1 != Vector3.zero || avoiding2 != Vector3.zero || avoiding3 != Vector3.zero){
					// While wandering, this timer value is set so a new wander target is picked,
					// and the side rays count half.
					tmrWander = MinRandomTimeToWander;//Force to find a new wander target
					return ObstacleAvoidanceForceFactorDuringWander * (0.5f * avoiding1 + 0.5f * avoiding2 + avoiding3);
				}
			}
			// CalcAvoidanceForce already scales by ObstacleAvoidanceForce, so this multiplies by
			// it a second time. With 200 and a hit at distance 1, one ray gives 200 x 200 = 40000
			// before clamping.
			return ObstacleAvoidanceForce * (avoiding1 + avoiding2 + avoiding3);
		}
		return Vector3.zero;
	}
	
	private Vector3 CalcAvoidanceForce(RaycastHit myHit){
		Vector3 avoiding;
		avoiding = Vector3.zero;
		// The push points from the hit point back toward the vehicle, and its strength is
		// inversely proportional to the hit distance.
		avoiding += (_myTransform.position - myHit.point).normalized * ObstacleAvoidanceForce / myHit.distance;
		return(avoiding);
	}
	
	/// <summary>
	/// Steers toward the average position of same-tag vehicles that are in line of sight and within
	/// cohesionRadius. With none, the target is the vehicle's own position and the force is zero.
	/// </summary>
	private Vector3 Cohesion(){
		Vector3 targetPosition, steerVector;
		float distToTarget;
		
		targetPosition = Vector3.zero;
		int j = 0;//number of other vehicles in the scene with the same tag
		
		GameObject[] myVehicles = GameObject.FindGameObjectsWithTag(_myTransform.tag);
		
		for(int i=0; i < myVehicles.Length; i++){
			//make sure the others vehicles are in sight, and are within the cohesion radius
			if(!Physics.Linecast(_myTransform.position, myVehicles[i].transform.position) && (Vector3.Distance(_myTransform.position, myVehicles[i].transform.position)) < cohesionRadius){
				targetPosition += myVehicles[i].transform.position;
				j++;
			}
		}
		
		if (j != 0){
			targetPosition /= j;
		}else{
			targetPosition = _myTransform.position;
		}
		
		// The force grows linearly with distance. With cohesionForce 20, a centre 3 units away
		// gives 60.
		distToTarget = cohesionForce * Vector3.Distance(_myTransform.position, targetPosition);
		
		steerVector = (targetPosition - _myTransform.position).normalized * distToTarget;
		
		
		//DEBUG
		Debug.DrawLine(_myTransform.position, targetPosition, Color.black);
		
		return(steerVector);
	}
	
	/// <summary>
	/// The ray starts 0.05 above the pivot and hits every layer. Terrain-tagged objects and trigger
	/// colliders do not count as obstacles.
	/// </summary>
	private bool DetectObstacle(Vector3 myDirection, out RaycastHit myHit, float myObstacleAvoidanceDistance){
		rayCenter = _myTransform.position;
		rayCenter.y = _myTransform.position.y + 0.05f;
		if(Physics.Raycast(rayCenter, myDirection, out myHit, myObstacleAvoidanceDistance)){
			if(myHit.transform.tag == "Terrain") return false;
			if(!myHit.collider.isTrigger) {
				Debug.DrawLine(_myTransform.position, myHit.point, Color.magenta);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// This ray starts at the pivot itself and is limited to vehicleLayerMask, and the hit must
	/// also carry the Vehicles tag.
	/// </summary>
	private bool DetectVehicle(Vector3 myDirection, out RaycastHit myHit, float myObstacleAvoidanceDistance){
		if(Physics.Raycast(_myTransform.position, myDirection, out myHit, myObstacleAvoidanceDistance, vehicleLayerMask.value)){
			if(myHit.transform.tag == "Vehicles") return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only colliders in colliderLayerMask with the RoadColliderTag tag count as track margins.
	/// </summary>
	private bool DetectCircuitMargins(Vector3 myDirection, out RaycastHit myHit, float myObstacleAvoidanceDistance){
		rayCenter = _myTransform.position;
		rayCenter.y = _myTransform.position.y + 0.05f;
		if(Physics.Raycast(rayCenter, myDirection, out myHit, myObstacleAvoidanceDistance, colliderLayerMask.value)){
			if(myHit.transform.tag == "RoadColliderTag") return true;
		}
		return false;
	}
	
	/// <summary>
	/// Shortens the vector to length myMax while keeping its direction. For example, (3,4,0) with a
	/// max of 2 becomes (1.2,1.6,0), and shorter vectors are left unchanged.
	/// </summary>
	private void Truncate (ref Vector3 myVector, float myMax){
		if (myVector.magnitude > myMax){
			myVector.Normalize();
			myVector = myVector * myMax;
		}
	}
	
	/// <summary>
	/// Shrinks any vector longer than myMin down to exactly length myMin.
	/// </summary>
	private void TruncateMin (ref Vector3 myVector, float myMin){
		if (myVector.magnitude > myMin){
			myVector.Normalize();
			myVector = myVector * myMin;
		}
	}
	
	private void ResetAllTimers(){
		tmrCheckForStuck = 0;
		tmrOrbit = 0;
		tmrSeekSomeRandomTime = 0;
		tmrTimeSpentOnPathPoint = 0;
		tmrWander = 0;
		tmrWanderSomeRandomTime = 0;
	}
	
	/// <summary>
	/// The timers are reset only when the behaviour actually changes, so setting the same behaviour
	/// again keeps them running.
	/// </summary>
	private void SetBehaviour(SteeringBehaviour newBehaviour){
		if(behaviour != newBehaviour){
			behaviour = newBehaviour;
			ResetAllTimers();
		}
	}
	
	private void ToggleOption(string optionToAdjust){
		if(optionToAdjust  == "ObstacleAvoidance") ObstacleAvoidanceOn =  !ObstacleAvoidanceOn;
		if(optionToAdjust  == "Separation") SeparationOn =  !SeparationOn;
		if(optionToAdjust  == "Cohesion") CohesionOn =  !CohesionOn;
	}
	
	private void TurnOptionObstacleAvoidance(bool obstacleAvoidanceOn){
		ObstacleAvoidanceOn = obstacleAvoidanceOn;
	}
	
	private void TurnOptionSeparation(bool separationOn){
		SeparationOn = separationOn;
	}
	
	private void TurnOptionCohesion(bool cohesionOn){
		CohesionOn = cohesionOn;
	}
	
	private void TurnOptionmustRun(bool initmustRun){
		mustRun = initmustRun;
	}
	
	/// <summary>
	/// Copies the array so later changes to the caller's array do not affect this one. Resetting
	/// currentPathPoint to zero makes FollowPath search again for the nearest visible waypoint.
	/// </summary>
	private void SetPath(Vector3[] newPath){
		Path = new Vector3[newPath.Length];
		for(int i=0; i < newPath.Length; i++){
			Path[i] = newPath[i];
		}
		currentPathPoint = Vector3.zero;
	}
	
	public void SetTargetForSteeringBehaviours(Transform newTarget){
		Debug.Log("Changing target in SteeringBehaviours to " + newTarget.name);
		target = newTarget;
		targetPosition = newTarget.position;
	}
	
	public void SwitchToWanderSomeRandomTime(){
	}
	
	/// <summary>
	/// The guard keeps the remembered behaviour from being overwritten with SeekSomeRandomTime
	/// itself on repeated calls.
	/// </summary>
	public void SwitchToSeekSomeRandomTime(){
		if(behaviour != SteeringBehaviour.SeekSomeRandomTime){
			behaviourAfterSomeRandomSeeking = behaviour;
			behaviour = SteeringBehaviour.SeekSomeRandomTime;
		}
	}
	
	
	
	public void AfterWanderSomeRandomTimeSetFollowPath(){
		behaviourAfterSomeRandomWandering = SteeringBehaviour.FollowPath;
	}
	
	private void SetPathLoopable(bool loop){
		LoopPath = loop;
	}
	
	private void SetShadowRange(float newRange){
		// The minimum is 80% of the maximum, so a range of 20 gives 16 to 20.
		minShadowDistance = newRange*0.8f;
		maxShadowDistance = newRange;
	}
	
	
	private void PlayAnimationIdle(){
		if(IdleAnimName == string.Empty){ return;}
		
		animation.CrossFade(IdleAnimName);
	}
	private void PlayAnimationWalk(){
		if(WalkAnimName == string.Empty){ return;}
		// The speed is set before the cross-fade so the clip starts at the configured rate.
		animation[WalkAnimName].speed = walkingAnimationSpeed;
		animation.CrossFade(WalkAnimName);
	}
	
	private void PlayAnimationRun(){
		if(RunAnimName == string.Empty){ return;}
		animation[RunAnimName].speed = runningAnimationSpeed;
		animation.CrossFade(RunAnimName);
	}
	
	private void PlayAnimationJump(){
		if(JumpAnimName == string.Empty){ return;}
		animation.CrossFade(JumpAnimName);
	}
	
	private void PlayAnimationFall(){
		if(FallAnimName == string.Empty){ return;}
		animation.CrossFade(FallAnimName);
	}
	
	private void PlayAnimationAttack(){
		if(AttackAnimName == string.Empty){ return;}
		animation.CrossFade(AttackAnimName);
	}
	
	/// <summary>
	/// Waits one second, then throws sparks on half of the calls, because Random.Range with
	/// integers returns 0 to 9 and only 5 to 9 pass.
	/// </summary>
	public IEnumerator PlaySparks(){
		yield return new WaitForSeconds(1f);
		if(Random.Range(0, 10) > 4) v3.ShootSparks();
	}
}
