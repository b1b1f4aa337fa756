using UnityEngine;

public class miniGameStarter : MonoBehaviour
{
	/// <summary>
	/// Only the local player's car starts a mini-game; other cars and colliders without
	/// AlreRoVehicle are ignored.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
        AlreRoVehicle component = other.GetComponent<AlreRoVehicle>();
		if (component != null && component.isCurrentUserCar())
		{
			MiniGameManager.getInstance().generateNewMiniGame(component.currentLapNum, 1);
		}
	}

}
