/*
 * Moves one car in the overtaking minigame. The player's car is steered by tilt and a held
 * accelerate state; a CPU car runs at a fixed speed and swerves to block once it is ahead.
 * Collisions and triggers stop the car and report outcomes to OvertakingManager through RaceEnded,
 * along with crash particles. StartRunning links the manager and the other car, and must run
 * before any contact because the handlers use them.
 */
using UnityEngine;
using System.Collections;

public class OvertakeVehicle : MonoBehaviour{
	public bool isCPU;
	float BASE_SPEED = 4.6f;
	float BASE_CPU_SPEED = 5.1f;
	VehicleV3 v3;
	public AudioClip brakeClip;
	OvertakingManager overMan;
	float speed;
	bool isAccelerating;
	public bool isRunning;
	
	float MAX_SPEED = 12;
	float SIDE_SPEED = 3;
	
	GameObject otherCar;
	
	float CPU_CATCH_MULT = 1f;
	
	float difficulty;
	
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
	
	public void StartRunning(OvertakingManager initOverMan, GameObject initOtherCar, float initDiff){
		overMan = initOverMan;
		isRunning = true;	
		speed = isCPU? BASE_CPU_SPEED : BASE_SPEED;
		otherCar = initOtherCar;
		difficulty = initDiff;
		v3.ToggleBrakeLights(false);
		v3.ShootSmoke();
		audio.Play();
	}
	
	void FixedUpdate(){
		Vector3 sideSpeed= Vector3.zero;
		if (isRunning){
			if (!isCPU){
				float accX = Input.acceleration.x;
				sideSpeed = new Vector3( accX * SIDE_SPEED, 0, 0);
				if (isAccelerating){
					speed += Time.fixedDeltaTime * 3;
				}else{
					// Holding accelerate gains 3 per second and releasing loses 80 per second, so
					// from 12 the car is back at the 4.6 base in under 0.1 s.
					speed -= Time.fixedDeltaTime * 80;				
				}
				speed = Mathf.Clamp(speed, BASE_SPEED, MAX_SPEED);
			}else{
				// The CPU steers only while ahead of the other car along local z and more than 0.2
				// away sideways, pushing toward the other car's x. At difficulty 2, a gap of 1
				// gives 3 × 0.96 = 2.88.
				if (transform.localPosition.z > otherCar.transform.localPosition.z){
					if ( Mathf.Abs(transform.localPosition.x - otherCar.transform.localPosition.x) > 0.2f){
						float cpuDistMult = 0.9f + difficulty * 0.03f;
						sideSpeed = new Vector3(-(transform.localPosition.x - otherCar.transform.localPosition.x) * SIDE_SPEED * cpuDistMult, 0,0);
					}
				}
			}
			// The forward force uses the default Force mode each step; CPU speed stays at its base
			// value.
			rigidbody.AddForce(transform.forward * speed);
			rigidbody.AddRelativeForce(sideSpeed);
			v3.TurnWheels(sideSpeed * 10);
		}
	}
	
	void OnCollisionEnter(Collision coll){
		// Any collision shows the crash particles half a unit ahead of the struck object along
		// this car's forward axis. It also stops this car even if it has already stopped, but only
		// a running player's car reports a loss.
		overMan.GenerateCrashParticles(coll.transform.position + transform.forward/2);	
		if (!isCPU && isRunning) {
			overMan.RaceEnded(false,this);
		}
		StopRunning();
	}
	
	void OnTriggerEnter(Collider coll){
		if (!isRunning) return ; 
		// The player's car stops on any trigger and wins only on one tagged Finish. The CPU car
		// reacts only to Finish, and that reports a loss.
		if (!isCPU || coll.tag == "Finish"){
			rigidbody.drag = 3;
			StopRunning();
			if(isCPU){
				overMan.RaceEnded(false,this);
			} else {
				if (coll.tag == "Finish"){
					overMan.RaceEnded(true,this);
				}else{
					overMan.RaceEnded(false,this);
				}
			}
		}
	}

	public void StopRunning(){
		isRunning = false;
		v3.ToggleBrakeLights(true);
		v3.ShootSmoke();
		v3.StartTyreMarks();
		StartCoroutine(StopMarks());
		audio.Stop();
		audio.PlayOneShot(brakeClip);
	}
	IEnumerator StopMarks(){
		yield return new WaitForSeconds(3);
		v3.StopTyreMarks();
	}
	
	void OnAcceleration(){
		SoundManager.playFX(soundFX.buttonMinigame);
		isAccelerating = true;
	}
	void OnAccelerationRelease(){
		isAccelerating = false;
	}
	
	public void Reset(){
		speed = 0;
		isAccelerating = false;
		isRunning = false;
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.drag = initDrag;
	}
}
