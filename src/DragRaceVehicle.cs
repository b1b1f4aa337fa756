/*
 * Simulates one drag-race car, player or CPU, as revs climbing through eight gear windows. How far
 * the revs sit inside the current window sets both the push applied each physics step and the
 * quality of a gear change. The CPU shifts on its own at a randomized fraction of the window,
 * while the player's fill bar shows that same fraction. Init must run before the race because it
 * links the DragRaceManager that receives loss and arrival reports. Reset rewinds position, audio
 * and gear for the next race.
 */
using UnityEngine;
using System.Collections;

public class DragRaceVehicle : MonoBehaviour{
	private const float SPEED = 2f;
	public bool isCPU;
	public UISprite bar;
	public UIButton gearButton;
	public AudioClip brakeClip;
	DragRaceManager dragRaceMan;
	VehicleV3 v3;
	float revs;
	int gear;
	float amountOnGear;
	float resultingPush;
	
	float[] MIN = new float[8];
	float[] MAX = new float[8];
	
	bool hasStarted;
	bool hasBraked;
	
	Vector3 initialPosition;
	Quaternion initialRotation;
	float initialDrag;
	float initialPitch;
	float initialVolume;
	
	public int cpuDifficultyLevel;
	float nextChangeGearTime;
	
	void Start(){
		initialPosition = transform.position;
		initialRotation = transform.rotation;
		initialDrag = rigidbody.drag;
		initialPitch = audio.pitch;
		initialVolume = audio.volume;
		v3 = GetComponent<VehicleV3>();
		v3.ToggleBrakeLights(true);
		for (int i=0; i<MIN.Length; i++){
			// Window i spans MIN to MIN + 1, with MIN = 0.3i + i²/64. Gear 0 is 0..1, gear 2 is
			// 0.6625..1.6625, and gear 7 is 2.865625..3.865625.
			MIN[i] = i * 0.3f + 0.015625f * i * i;
			MAX[i] = MIN[i] + 1f;
		}
	}
	
	public void Init(DragRaceManager drMan, int cpuLevel = -1){
		dragRaceMan = drMan;
		cpuDifficultyLevel = cpuLevel;
		GetNextChangeGearTime();//just for CPU
	}
	
	public void StartRace(){
		PlaySmoke();
		v3.ToggleBrakeLights(false);
		audio.Play();
		hasStarted = true;
	}
	
	void FixedUpdate(){
		if (hasStarted && !hasBraked){
			
			// Revs rise faster low in the window: 0.013 per step at fraction 0 and 0.008 at
			// fraction 1.
			revs += 0.008f + (1-amountOnGear)* 0.005f;
			// After a shift the revs carry over into a higher window. For example, revs 0.9
			// shifted from gear 0 give fraction 0.584 in gear 1 (MIN 0.315625).
			amountOnGear = (revs - MIN[gear]) / (MAX[gear] - MIN[gear]);
			
			// The push is twice the fraction, or a fixed 0.2 below the window. Past the top, revs
			// are held at the limit and the push drops to 0, except in top gear, where the
			// fraction is pinned at 1 and the last push is kept.
			if (amountOnGear <=1){
				if (amountOnGear >=0){
					resultingPush = amountOnGear * 2;
				} else {
					resultingPush = 0.2f;	
				}
			}else{
				revs = MAX[gear];
				if (gear<7) resultingPush = 0;
				else amountOnGear = 1;
			}
			
			
			if (isCPU){
				if (gear < 7 && amountOnGear >= nextChangeGearTime){
					ChangeGear();
				}
			}
			if (!isCPU){
				float progressBarAmount = amountOnGear * 0.8f;
				// The bar shows 80% of the fraction. From fraction 0.9875 it turns orange and
				// jitters.
				if (progressBarAmount >= 0.79f){
					bar.color = new Color(1,0.53333336f, 0);	
					progressBarAmount +=  Random.Range(0,0.02f);
				}
				bar.fillAmount = progressBarAmount;
			}
			
			if (!hasBraked) rigidbody.AddRelativeForce(0, 0, resultingPush, ForceMode.VelocityChange);
		}
	}
	
	void ChangeGear(){
		SoundManager.playFX(soundFX.buttonMinigame);
		v3.ShootSparks();
		if (gear < 7){
			// Shifting below 0.2 of the window stalls the car and loses the race, though the gear
			// still advances.
			if (amountOnGear < 0.2f) {
				ShutDownEngine();
				dragRaceMan.OnRaceLost();
			}
			gear++;
			GetNextChangeGearTime();
			if (!isCPU && gear == 7) gearButton.isEnabled = false;
		}
		if (!isCPU) {
			bar.color = Color.white;
			dragRaceMan.ShowFeedback(amountOnGear);
		}
	}

	public void ShutDownEngine(){
		hasBraked=true;
		if (!isCPU){
			gearButton.isEnabled = false;
			bar.fillAmount = 0;
		}
		rigidbody.drag = 2;
	}
	public void Brake(){
		hasBraked=true;
		v3.ShootSmoke();
		v3.ToggleBrakeLights(true);
		v3.StartTyreMarks();
		StartCoroutine(StopTyreMarks());
		rigidbody.drag = 2;
		audio.PlayOneShot(brakeClip, 2);
	}
	
	IEnumerator StopTyreMarks(){
		yield return new WaitForSeconds(3);
		v3.StopTyreMarks();
	}
	void PlaySmoke(){
		//play tyre smoke
		v3.ShootSmoke();
	}
	
	/// <summary>
	/// Any trigger counts as the finish line.
	/// </summary>
	void OnTriggerEnter(){
		Brake();
		dragRaceMan.OnRaceWon(this);
	}
	
	void Update(){
		if (hasStarted){
			if (!hasBraked){
				audio.pitch = Mathf.Clamp(amountOnGear + gear*0.05f, 0.3f, 1.2f);
			}else{
				// After braking, the pitch decays each frame once squared speed drops below 1, and
				// the volume falls by one per second.
				audio.pitch *= Mathf.Clamp01(rigidbody.velocity.sqrMagnitude);
				audio.volume -= Time.deltaTime;	
			}
			v3.RotateWheels(rigidbody.velocity.sqrMagnitude * 40);	
		}
	}
	
	void GetNextChangeGearTime(){
		// CPU shift point: level 5 gives 0.86 plus -0.05..0.1, clamped to 0.7..0.96, which works
		// out to 0.81..0.96.
		nextChangeGearTime = Mathf.Clamp(0.8f + cpuDifficultyLevel * 0.012f + Random.Range(-0.05f, 0.1f), 0.7f, 0.96f);
	}
	
	
	public void Reset(){
		rigidbody.drag = initialDrag;
		rigidbody.velocity = Vector3.zero;
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		if (!isCPU){
			gearButton.isEnabled = false;
			bar.fillAmount = 0;
			bar.color = Color.white;
		}
		audio.pitch = initialPitch;
		audio.volume = initialVolume;
		
		revs = 0;
		hasBraked = false;
		hasStarted = false;
		gear = 0;
	}
}
