/*
 * Keeps this object's camera enabled only while a collider tagged Player is inside the trigger.
 */
using UnityEngine;

public class FixedCamera : MonoBehaviour
{
	public GameObject mainCamera;
	
	void Start ()
	{
		camera.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Player"))
		{
			camera.enabled = true;
		}
	}
	
	public void OnTriggerExit (Collider other)
	{
		if (other.CompareTag("Player"))
		{
			camera.enabled = false;
		}
	}
}
