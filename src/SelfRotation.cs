using UnityEngine;

public class SelfRotation : MonoBehaviour {
	public float rotation = 15;
	// Update is called once per frame
	void Update () {
		// Rotation is in degrees per second around the local Y axis, so 15 takes 24 seconds per
		// full turn.
		transform.Rotate(0, Time.deltaTime * rotation, 0);
	}
}
