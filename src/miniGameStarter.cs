using UnityEngine;

public class miniGameStarter : MonoBehaviour
{
	/// <summary>
	/// Only the local player's car starts a mini-game; other cars and colliders without
	/// AlreRoVehicle are ignored.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
        AlreRoVehicle vehicle = other.GetComponent<AlreRoVehicle>();
		if (vehicle != null && vehicle.isCurrentUserCar())
		{
			MiniGameManager.getInstance().generateNewMiniGame(vehicle.currentLapNum, 1);
		}
	}

}
