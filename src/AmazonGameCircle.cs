/*
 * Destroys the game object it is attached to as soon as Unity wakes the component.
 */
using UnityEngine;

public class AmazonGameCircle : MonoBehaviour
{	
	private void Awake() {
		Destroy(this.gameObject);		
	}
}
