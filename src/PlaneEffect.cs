/*
 * Scrolls the texture of every child renderer vertically while enabled, and grows the object's
 * height on enable. On disable the height collapses to 0.
 */
using UnityEngine;

public class PlaneEffect : MonoBehaviour {

	private Component[] planes;
	private bool isActive = false;
	private Vector2 padding = new Vector2(0f, 0f);
	private float velocity = 0.2f;

	void OnEnable() {
		isActive = true;
		TweenScale.Begin(this.gameObject, 1.0f, new Vector3(this.transform.localScale.x, 1f, this.transform.localScale.z));
	}

	void OnDisable() {
		isActive = false;
		this.transform.localScale = new Vector3(this.transform.localScale.x, 0f, this.transform.localScale.z);
	}

	void Update() {
		if( isActive ) {
			// Mathf.Repeat wraps the offset into 0 to 1. For example, at Time.time 7 with velocity
			// 0.2 the offset is 1.4, which wraps to 0.4.
			float offset = Mathf.Repeat(Time.time * velocity, 1f);
			planes = this.GetComponentsInChildren<Renderer>();
			foreach (Renderer plane in planes) {
				plane.material.mainTextureOffset = new Vector2(0f, offset);
			}
		}
	}
}
