using UnityEngine;

/// <summary>
/// The car blocking the road in the overtaking mini-game (SimulatorManager.barrierCar). Prepare puts
/// it the given distance ahead of where it stood first, along the track's local z, and shows it.
/// </summary>
public class BarrierCar : MonoBehaviour {

	private bool hasStart = false;
	private Vector3 startPosition;

	public void Prepare (float distance) {
		// Taken on the first call, as the car may still be inactive (and not awake) before it.
		if (!hasStart) {
			startPosition = transform.localPosition;
			hasStart = true;
		}
		transform.localPosition = startPosition + Vector3.forward * distance;
		gameObject.SetActive(true);
	}
}
