using UnityEngine;
using common.model;

/// <summary>
/// One car of the race. AlreRoRaceManager fills its identity, counts its laps at the line and sets
/// the server lap time; this component paces the car's SteeringBehaviours so that each lap lasts
/// CurrentLapTimeSeconds times the manager's timing factor, and keeps the car's times and its
/// distance along the pathway up to date every frame.
/// </summary>
public class AlreRoVehicle : MonoBehaviour {

	public int userId;
	public string carName;
	public string carShortName;
	public string userName;
	public string nation;
	public int School;
	public MCarLivery Livery;

	public int startPosition;
	public int currentRacePosition;
	public int targetRacePosition;
	public int currentLapStartPosition;
	public int currentLapNum = 0;

	// -1 or lower means no lap completed yet; the line crossing raises it by one.
	public float LastLapTimeSeconds = -1;
	public float currentLapTimeSeconds;
	public float startLapTimeSeconds;
	public float startLapElapsedSeconds;
	public float predictedEndTime;
	public float TotalLapTimeSeconds;

	public bool hasFinished = false;
	public GameObject nextV;

	// The pace may drop to half the lap's mean speed when the car is ahead of its time, and rise to
	// twice it when the car is behind.
	private const float MIN_PACE = 0.5f;
	private const float MAX_PACE = 2f;
	// Below this many seconds left the remaining distance is no longer divided by the time.
	private const float MIN_TIME_LEFT = 0.1f;

	private SteeringBehaviours steering;
	private bool distanceStarted = false;
	private float lastPathDistance;
	private float totalPathDistance;
	private float lapStartPathDistance;
	// Share of the current lap's time already run; it grows by each frame's time over the lap's
	// duration at that frame, so a new timing factor or lap time changes the pace of the rest of
	// the lap only.
	private float lapTimeFraction;
	private int lastSeenLapNum = 0;

	public float CurrentLapTimeSeconds {
		get { return currentLapTimeSeconds; }
		set { currentLapTimeSeconds = value; }
	}

	void Start () {
		steering = GetComponent<SteeringBehaviours>();
		// The race pathway is closed, so the car goes on from the last point to the first.
		if (steering != null) {
			steering.LoopPath = true;
		}

		VehicleV3 v3 = GetComponent<VehicleV3>();
		if (v3 != null) {
			MDriver.Schools school = (MDriver.Schools)School;
			v3.LoadPilotTexture(school);
			if (Livery != null) {
				v3.LoadHull(school, false, Livery.model, Livery.texture, Livery.GetSelectedColorHex());
			} else {
				v3.LoadHull(school, false, -1, -1, Color.white);
			}
		}

		updatePathDistance();
	}

	void Update () {
		AlreRoRaceManager man = AlreRoRaceManager.getInstance();
		if (man == null || man.pathWay == null) {
			return;
		}

		updatePathDistance();

		bool newLap = currentLapNum != lastSeenLapNum;
		if (newLap) {
			// The manager has just counted a line crossing: this lap is measured from here.
			lapStartPathDistance = totalPathDistance;
			lapTimeFraction = 0;
			if (currentLapNum > 1 && currentLapNum - 1 <= man.currentRace.getTotalLaps()) {
				LastLapTimeSeconds = man.getTimeForVehicleAndLap(userId, currentLapNum - 1);
			}
			lastSeenLapNum = currentLapNum;
		}

		updateTimes(man, newLap);
		updatePace(man);
	}

	public bool isCurrentUserCar () {
		AlreRoRaceManager man = AlreRoRaceManager.getInstance();
		return man != null && userId == man.getCurrentUserId();
	}

	/// <summary>
	/// Distance covered along the race pathway, counted from the start line: a full path length per
	/// lap plus the distance into the current one. It is negative on the grid, behind the line.
	/// </summary>
	public float getTotalPathDistance () {
		if (!distanceStarted) {
			updatePathDistance();
		}
		return totalPathDistance;
	}

	/// <summary>
	/// Seconds the current lap lasts on screen. A factor that is zero, infinite or NaN (a lap time of
	/// zero on the server) leaves the lap time as it is.
	/// </summary>
	private float getLapDuration (AlreRoRaceManager man) {
		float duration = currentLapTimeSeconds * man.getCurrentTimingFactor();
		if (!(duration > 0) || float.IsInfinity(duration)) {
			duration = currentLapTimeSeconds;
		}
		return duration;
	}

	/// <summary>
	/// Follows the car's nearest point on the pathway from frame to frame. A jump of more than half
	/// the path length is the wrap at the start point, so the total keeps growing across laps.
	/// </summary>
	private void updatePathDistance () {
		AlreRoRaceManager man = AlreRoRaceManager.getInstance();
		if (man == null || man.pathWay == null) {
			return;
		}
		float length = man.pathWay.TotalPathLength;
		float d = man.pathWay.MapPointToPathDistance(transform.position);

		if (!distanceStarted) {
			// On the grid the nearest point is at the end of the closed path, just before the line.
			totalPathDistance = d > length / 2 ? d - length : d;
			distanceStarted = true;
		} else {
			float delta = d - lastPathDistance;
			if (delta > length / 2) {
				delta -= length;
			} else if (delta < -length / 2) {
				delta += length;
			}
			totalPathDistance += delta;
		}
		lastPathDistance = d;
	}

	/// <summary>
	/// Before the first crossing the car has no lap time, so elapsed and predicted stay 0. The total
	/// is the server time of every lap up to the one being run (the race's laps at most), so cars on
	/// the same lap compare by when they will cross the line next, and a finished car keeps its race
	/// time.
	/// </summary>
	private void updateTimes (AlreRoRaceManager man, bool newLap) {
		if (currentLapNum == 0) {
			startLapElapsedSeconds = 0;
			predictedEndTime = 0;
			return;
		}
		float duration = getLapDuration(man);
		// The crossing frame's time was spent in the previous lap.
		if (!newLap && duration > 0) {
			lapTimeFraction += Time.deltaTime / duration;
		}
		startLapElapsedSeconds = Time.time - startLapTimeSeconds;
		predictedEndTime = Mathf.Max(0, (1 - lapTimeFraction) * duration);

		int timedLaps = Mathf.Min(currentLapNum, man.currentRace.getTotalLaps());
		TotalLapTimeSeconds = man.currentRace.getTotalTimeForVehicleById(userId, timedLaps);
	}

	/// <summary>
	/// Sets the steering speed to the distance left in the lap over the time left, so the car reaches
	/// the line when its lap time is over. The manager's own speed holds until the race has started
	/// and from the grid up to the first crossing.
	/// </summary>
	private void updatePace (AlreRoRaceManager man) {
		if (steering == null || man.getRaceStatus() != 1 || currentLapNum == 0 || currentLapTimeSeconds <= 0) {
			return;
		}
		float length = man.pathWay.TotalPathLength;
		float meanSpeed = length / getLapDuration(man);
		float remaining = lapStartPathDistance + length - totalPathDistance;

		float speed;
		if (predictedEndTime > MIN_TIME_LEFT) {
			speed = remaining > 0 ? remaining / predictedEndTime : meanSpeed;
		} else {
			speed = remaining > 0 ? meanSpeed * MAX_PACE : meanSpeed;
		}
		speed = Mathf.Clamp(speed, meanSpeed * MIN_PACE, meanSpeed * MAX_PACE);

		// Running multiplies the steering's limit, so the limit is divided back.
		if (steering.MustRun) {
			speed /= steering.runningMultiplier;
		}
		steering.maxWalkSpeed = speed;
	}
}
