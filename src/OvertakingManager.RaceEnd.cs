/*
 * Ends an overtaking race: the reporting vehicle is stopped if running, the other car is stopped,
 * and after a three-second wait the stored result goes to the simulator manager.
 */
using UnityEngine;
using System.Collections;

public partial class OvertakingManager : SimMinigameManager {
	public GameObject finishLine;
	public GameObject crashParticles;
	
	public void RaceEnded(bool result, OvertakeVehicle whoCalledIt) {
		if(whoCalledIt.isRunning) whoCalledIt.StopRunning();
		if(whoCalledIt.gameObject == userCar) {
			opponentCar.GetComponent<OvertakeVehicle>().StopRunning();
		} else {
			userCar.GetComponent<OvertakeVehicle>().StopRunning();
		}

		won = result;
		StartCoroutine(EndMinigame(3));
	}
	
	IEnumerator EndMinigame(int wait) {
		yield return new WaitForSeconds(wait);
		gameMan.OnMinigameEnd(won);
	}
}
