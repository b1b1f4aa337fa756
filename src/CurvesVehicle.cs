/*
 * Drives the curves-minigame car from the device's sideways tilt: tilting steers and bleeds speed,
 * holding level builds speed, and trigger contacts go to CurvesManager as checkpoint hits or a
 * road-edge failure. Physics only runs between StartRunning and StopRunning or Reset, while the
 * wheel and tyre-mark visuals update every frame regardless.
 */
using UnityEngine;

public class CurvesVehicle : MonoBehaviour {
	public float SPEED_MULT = 20f;
	public AudioClip brakeClip;
	float speed;
	VehicleV3 v3;
	CurvesManager curveMan;
	bool isRunning;
	int difficulty;
	
	Vector3 initialPosition;
	Quaternion initialRotation;
	float initDrag;
	
	void Awake(){
		v3 = GetComponent<VehicleV3>();
		v3.ToggleBrakeLights(true);
		initialPosition = transform.position;
		initialRotation = transform.rotation;
		initDrag = rigidbody.drag;
	}
	
	public void StartRunning(CurvesManager initCurveMan, int initDifficulty){
		curveMan = initCurveMan;
		difficulty = initDifficulty;
		isRunning = true;
		v3.ShootSmoke();
		audio.Play();
	}
	public void StopRunning(){
		isRunning = false;
		rigidbody.drag = 4;
		v3.ToggleBrakeLights(true);
		v3.ShootSmoke();
		audio.Stop();
		audio.PlayOneShot(brakeClip, 2);
	}
	
	void FixedUpdate(){
		if (isRunning){
			float accX = Input.acceleration.x;
			float absAccX = Mathf.Abs(accX);
			// Tilt past 0.2 slows the car in proportion to the tilt. For example, tilt 0.5 over a
			// 0.02 s step removes 0.02 of the 0..1 speed, while holding level adds 0.02.
			if (absAccX > 0.2f){
				speed = Mathf.Clamp01(speed - Time.fixedDeltaTime * absAccX * 2);
			} else {
				speed = Mathf.Clamp01(speed + Time.fixedDeltaTime);
			}
			// The target faces the car's right or left side by tilt sign. The lerp weight is 3% of
			// the tilt, so with no tilt the car does not turn.
			Quaternion q = Quaternion.LookRotation(transform.right * Mathf.Sign(accX));
			Quaternion q_lerped = Quaternion.Lerp(transform.rotation, q, absAccX * 0.03f);
			rigidbody.MoveRotation(q_lerped);
			// VelocityChange adds this on every physics step; at speed 1 and difficulty 2 that is
			// 20.1.
			rigidbody.AddForce(transform.forward * (SPEED_MULT + difficulty * 0.05f) * speed, ForceMode.VelocityChange);
		}
	}
	
	public void Update(){
		float accX = Input.acceleration.x * 30;
		// The input is scaled by 30, so tyre marks start once the tilt exceeds about 0.33.
		if (Mathf.Abs(accX) > 10){
			v3.StartTyreMarks();
		} else {
			v3.StopTyreMarks();	
		}
		Vector3 rot = new Vector3(0, accX, 0);
		v3.TurnWheels(rot * 50);
	}
	
	void OnTriggerEnter(Collider collInfo){
		if (isRunning){
			if (collInfo.tag=="RoadColliderTag"){
				curveMan.EndMiniGame(false, true);	
			}else{
				// Any trigger not tagged as road is treated as a checkpoint arrow named by its
				// index. OnCheckPoint grades this squared distance.
				float distance = (transform.position - collInfo.transform.position).sqrMagnitude;
				int checkPointNo = int.Parse(collInfo.gameObject.name);
				curveMan.OnCheckPoint(checkPointNo, distance);
			}
		}
		
	}
	
	public void Reset(){
		speed = 0;
		isRunning = false;
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.drag = initDrag;
	}
	
}
