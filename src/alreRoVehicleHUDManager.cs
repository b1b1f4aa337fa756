using UnityEngine;

/// <summary>
/// A race car's HUD: floating texts above the car (a HUDText that follows HUDTarget on screen) and
/// the car's row in the race HUD's driver timings, which shows its position and short name.
/// </summary>
public class alreRoVehicleHUDManager : MonoBehaviour {

	public Transform HUDTarget;

	// Vertical distance between two timing rows, in HUD units.
	private const float ROW_HEIGHT = 30f;

	private AlreRoVehicle vehicle;
	private HUDText hudText;
	private UILabel row;

	void Start () {
		updateVehicleRowPosition();
	}

	/// <summary>
	/// Moves this car's row to its race position and refreshes its text. The row is made under
	/// NGUIManager.DriverTimingsHUDWrapper the first time; with no race HUD yet nothing happens.
	/// </summary>
	public void updateVehicleRowPosition () {
		if (vehicle == null) {
			vehicle = GetComponent<AlreRoVehicle>();
		}
		if (vehicle == null || getRow() == null) {
			return;
		}
		row.text = vehicle.currentRacePosition + ". " + vehicle.carShortName;
		row.color = vehicle.isCurrentUserCar() ? Color.yellow : Color.white;
		row.transform.localPosition = new Vector3(0, -(vehicle.currentRacePosition - 1) * ROW_HEIGHT, 0);
	}

	/// <summary>
	/// Shows text above the car in the given colour for the given seconds.
	/// </summary>
	public void addText (string text, Color color, float seconds = 1f) {
		getHUDText().Add(text, color, seconds);
	}

	private UILabel getRow () {
		if (row == null) {
			NGUIManager gui = NGUIManager.getInstance();
			if (gui == null || gui.DriverTimingsHUDWrapper == null) {
				return null;
			}
			GameObject go = new GameObject("row" + vehicle.userId);
			go.layer = gui.DriverTimingsHUDWrapper.layer;
			go.transform.parent = gui.DriverTimingsHUDWrapper.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			row = go.AddComponent<UILabel>();
		}
		return row;
	}

	/// <summary>
	/// The floating text lives in the race HUD (or the HUD root, or the car when there is no HUD)
	/// and is kept over HUDTarget, the car itself when no target was set.
	/// </summary>
	private HUDText getHUDText () {
		if (hudText == null) {
			NGUIManager gui = NGUIManager.getInstance();
			GameObject parent = gameObject;
			if (gui != null) {
				parent = gui.raceHUDWrapper != null ? gui.raceHUDWrapper : gui.gameObject;
			}
			GameObject go = new GameObject("HUDText " + name);
			go.layer = parent.layer;
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			hudText = go.AddComponent<HUDText>();

			UIFollowTarget follow = go.AddComponent<UIFollowTarget>();
			follow.target = HUDTarget != null ? HUDTarget : transform;
			follow.gameCamera = Camera.main;
			follow.uiCamera = NGUITools.FindCameraForLayer(go.layer);
		}
		return hudText;
	}
}
