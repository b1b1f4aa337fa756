/*
 * Base for the simulator minigames. SetupMinigame shows the camera and dresses the user car with
 * the current livery and the pilot school. StartMinigame stores the SimulatorManager and
 * difficulty for subclasses to use, and Reset clears the result and hides the camera and cars. The
 * opponent car may be null throughout.
 */
using UnityEngine;
using common.model;

public class SimMinigameManager : MonoBehaviour {
	public GameObject userCar;
    public GameObject opponentCar;
    public GameObject gameCamera;

    protected bool won = false;
    [HideInInspector]
    public SimulatorManager gameMan;
    protected int difficulty;

	public void SetupMinigame(MDriver.Schools school) {
		gameCamera.SetActive(true);

		VehicleV3 p = userCar.GetComponent<VehicleV3>();
		MCarLivery livery = ChiefMechanic.getInstance().CurrentCar.CurrentLivery;
		p.LoadPilotTexture(school);
		p.LoadHull(school,false,livery.model,livery.texture,livery.GetSelectedColorHex());

		userCar.SetActive(true);
		if(opponentCar!=null) opponentCar.SetActive(true);
	}
	
	virtual public void StartMinigame(SimulatorManager initGameMan, int initDifficulty) {
        gameMan = initGameMan;
		difficulty = initDifficulty;
    }

    virtual public void Reset() {
		won = false;
		gameCamera.SetActive(false);
        if (opponentCar != null) opponentCar.SetActive(false);
        userCar.SetActive(false);
    }
}
