/*
 * When the current user's vehicle enters this trigger, passes this checkpoint's button time to the
 * manager and shows the button.
 */
using UnityEngine;

public class BehCheckPoint : MonoBehaviour {
	public float timeToShowButton=5.0f;
	void OnTriggerEnter(Collider c) { 
		AlreRoVehicle car=c.GetComponent<AlreRoVehicle>();
		if (car!=null && car.isCurrentUserCar()) {
			BehaviourManager.getInstance().TimeToShowButton=this.timeToShowButton;
			BehaviourManager.getInstance().showButton(null,null);
		}
	}
}
