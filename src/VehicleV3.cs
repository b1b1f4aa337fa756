using UnityEngine;
using common.model;

/// <summary>
/// A car's looks: hull model, livery texture and colour, the driver's texture, wheels that steer and
/// spin, brake lights, smoke, sparks and tyre marks. The parts are children found by name when
/// present ("Hull", "Hull0".."HullN" models, "Pilot", "WheelFL", "WheelFR", "WheelRL", "WheelRR",
/// "BrakeLights", "Smoke", "Sparks", "TyreMarks"); without them only the state below changes.
/// Textures and materials come from Resources.
/// </summary>
public class VehicleV3 : MonoBehaviour {

	public float maxSteerAngle = 35f;
	public float wheelRadius = 0.1f;

	// What the car shows now.
	public MDriver.Schools school;
	public int hullModel = -1;
	public int hullTexture = -1;
	public bool withReflection;
	public Color color = Color.white;
	public Material hullMaterial;
	public Texture pilotTexture;
	public float steerAngle;
	public float wheelSpin;
	public bool brakeLightsOn;
	public bool tyreMarksOn;
	public int smokeShots;
	public int sparkShots;

	private const int HULL_MODELS = 4;

	/// <summary>
	/// model and texture -1 take the school's own hull and texture. The hull material is
	/// "Cars/Materials/hull" (or "hull_reflective") and the texture "Textures/Cars/body_" + school
	/// number or "Textures/Cars/livery_" + texture.
	/// </summary>
	public void LoadHull (MDriver.Schools school, bool withReflection, int model, int texture, Color color) {
		this.school = school;
		this.withReflection = withReflection;
		hullModel = model == -1 ? (int)school : model;
		hullTexture = texture;

		// Only the chosen model is shown when the car carries several.
		for (int i = 0; i < HULL_MODELS; i++) {
			Transform m = findPart("Hull" + i);
			if (m != null) {
				m.gameObject.SetActive(i == hullModel);
			}
		}

		Material loaded = Resources.Load("Cars/Materials/hull" + (withReflection ? "_reflective" : ""), typeof(Material)) as Material;
		hullMaterial = loaded != null ? new Material(loaded) : new Material(Shader.Find("Diffuse"));
		string texturePath = texture == -1 ? "Textures/Cars/body_" + (int)school : "Textures/Cars/livery_" + texture;
		hullMaterial.mainTexture = Resources.Load(texturePath, typeof(Texture)) as Texture;

		Renderer r = getHullRenderer();
		if (r != null) {
			r.material = hullMaterial;
		}
		ChangeColor(color);
	}

	public void LoadPilotTexture (MDriver.Schools school) {
		pilotTexture = Resources.Load("Textures/Cars/pilot_" + school.ToString().ToLower(), typeof(Texture)) as Texture;
		Transform pilot = findPart("Pilot");
		Renderer r = pilot != null ? pilot.GetComponent<Renderer>() : null;
		if (r != null) {
			r.material.mainTexture = pilotTexture;
		}
	}

	public void ChangeColor (Color color) {
		this.color = color;
		if (hullMaterial != null) {
			hullMaterial.color = color;
		}
	}

	/// <summary>
	/// Turns the front wheels toward the force: the angle, in degrees, between the car's forward
	/// direction and the force on the ground plane (positive to the right), at most maxSteerAngle
	/// either way. A force with nothing on the ground plane gives 0.
	/// </summary>
	public float TurnWheels (Vector3 steerForce) {
		float side = Vector3.Dot(steerForce, transform.right);
		float ahead = Vector3.Dot(steerForce, transform.forward);
		if (Mathf.Abs(side) < 0.0001f && Mathf.Abs(ahead) < 0.0001f) {
			steerAngle = 0;
		} else {
			steerAngle = Mathf.Clamp(Mathf.Atan2(side, ahead) * Mathf.Rad2Deg, -maxSteerAngle, maxSteerAngle);
		}
		placeWheels();
		return steerAngle;
	}

	/// <summary>
	/// Spins the wheels for one frame at the given speed (units per second).
	/// </summary>
	public void RotateWheels (float speed) {
		wheelSpin = (wheelSpin + speed * Time.deltaTime / wheelRadius * Mathf.Rad2Deg) % 360f;
		placeWheels();
	}

	public void ToggleBrakeLights (bool on) {
		brakeLightsOn = on;
		Transform lights = findPart("BrakeLights");
		if (lights != null) {
			lights.gameObject.SetActive(on);
		}
	}

	public void ShootSmoke () {
		smokeShots++;
		playParticles("Smoke");
	}

	public void ShootSparks () {
		sparkShots++;
		playParticles("Sparks");
	}

	public void StartTyreMarks () {
		setTyreMarks(true);
	}

	public void StopTyreMarks () {
		setTyreMarks(false);
	}

	private void setTyreMarks (bool on) {
		tyreMarksOn = on;
		Transform marks = findPart("TyreMarks");
		if (marks != null) {
			marks.gameObject.SetActive(on);
		}
	}

	private void playParticles (string part) {
		Transform t = findPart(part);
		if (t == null) {
			return;
		}
		foreach (ParticleSystem ps in t.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}
	}

	private void placeWheels () {
		placeWheel("WheelFL", true);
		placeWheel("WheelFR", true);
		placeWheel("WheelRL", false);
		placeWheel("WheelRR", false);
	}

	private void placeWheel (string part, bool steers) {
		Transform wheel = findPart(part);
		if (wheel != null) {
			wheel.localRotation = Quaternion.Euler(wheelSpin, steers ? steerAngle : 0, 0);
		}
	}

	/// <summary>
	/// The visible hull model's renderer, else the "Hull" child's, else the car's own.
	/// </summary>
	private Renderer getHullRenderer () {
		Transform hull = findPart("Hull" + hullModel);
		Renderer r = hull != null ? hull.GetComponent<Renderer>() : null;
		if (r == null) {
			hull = findPart("Hull");
			r = hull != null ? hull.GetComponent<Renderer>() : null;
		}
		return r != null ? r : GetComponent<Renderer>();
	}

	/// <summary>
	/// A descendant with this name, at any depth; null when there is none.
	/// </summary>
	private Transform findPart (string part) {
		return findPart(transform, part);
	}

	private static Transform findPart (Transform parent, string part) {
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild(i);
			if (child.name == part) {
				return child;
			}
			Transform found = findPart(child, part);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
