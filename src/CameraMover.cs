/*
 * Chase camera that eases its yaw and height toward a target each fixed step, stands distance
 * metres behind it and looks at it. Space cycles behind, front and top views by retargeting and
 * resetting distance and height. updateTouchAndClick lets a one-finger or mouse drag change
 * distance and height between the min and max bounds. The component registers itself as the shared
 * instance in Start.
 */
using UnityEngine;

public class CameraMover : MonoBehaviour
{
	/// <summary>
	/// Declaration order sets the Space cycle: behind, front, top, then back to behind.
	/// </summary>
	public enum cameraMode
	{
		behind = 0,
		front,
		top
	}

	private cameraMode normalCamera;
	private float NormalCameraDistance = 2.5f;
	private float NormalCameraHeight = 0.7f;
	private float TopCameraDistance = 2.5f;
	private float TopCameraHeight = 7f;
	private float FrontCameraDistance = 0.1f;
	/// <summary>
	/// Never assigned, so the front view uses height 0.
	/// </summary>
	private float FrontCameraHeight;
	/// <summary>
	/// Both are cached from the current target on the first toggle and reused afterwards.
	/// </summary>
	private Transform targetCar;
	private Transform targetPilotPOV;

	public Transform target;
	
	public float maxDistance = 1.7f;
	public float minDistance = 1f;
	public float distance = 2f;
	
	public float maxHeight = 1.1f;
	public float minHeight = 0.5f;
	public float height = 1f;
	
	public float heightDamping = 2f;
	public float rotationDamping = 3f;

	public float xTouchSpeed = 25, yTouchSpeed = 10;
	public float xMouseSpeed = 10, yMouseSpeed = 50;
	
	private Camera camera;
	private static CameraMover instance;

	public static CameraMover getInstance()
	{
		return instance;
	}

	// Use this for initialization
	void Start ()
	{
		instance = this;
		camera = gameObject.GetComponent<Camera>();
	}

	float y;
	private Touch touch;
	bool canTouchMove = true;
	
	void FixedUpdate ()
	{
		if (Input.GetKeyUp(KeyCode.Space))
		{
			toggleNormalCamera();
		}

		// A missing or destroyed target leaves the camera where it is.
		if (! target)
		{
			return;
		}
		
		// Calculate the current rotation angles
		var wantedRotationAngle = target.eulerAngles.y;
		var wantedHeight = target.position.y + height;
		
		var currentRotationAngle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);		
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Only yaw is used, so the target's pitch and roll never tilt the offset.
		transform.position -= currentRotation * Vector3.forward * distance;

		transform.position = new Vector3 (transform.position.x, currentHeight, transform.position.z );

		// Always look at the target
		transform.LookAt (target);
	}

	public void updateTouchAndClick()
	{
		if (canTouchMove && Input.touchCount == 1 && Input.GetTouch(0).phase==TouchPhase.Moved)
		{
			touch = Input.GetTouch(0);
			
			// y keeps growing while the drag continues and is zeroed once it stops, so a longer
			// drag makes larger changes.
			y -= touch.deltaPosition.y* yTouchSpeed *0.02f*Time.deltaTime;
		}
		else if (canTouchMove && Input.GetMouseButton(0) && Input.touchCount==0)
		{
			y -= Input.GetAxis("Mouse Y") * yMouseSpeed * 0.02f*Time.deltaTime;
	    }
		else
		{
			y=0f;
		}
		
		// Values are not clamped. A change is applied only if the result stays strictly inside the
		// bounds: distance 1.6 with y 0.2 would give 1.8 ≥ 1.7, so it stays 1.6.
		if (y > 0)
		{
			if (distance+y < maxDistance) distance += y;
		    if (height+y < maxHeight) height += y;
		}
		else if (y < 0)
		{
			if (distance+y > minDistance) distance += y;
			if (height+y > minHeight) height += y;
		}
	}

	public void toggleNormalCamera()
	{
		// (index + 1) % 3: from the default behind (0), the first press gives front (1), then top
		// (2), then behind.
		normalCamera = (cameraMode)(((int)normalCamera + 1) % System.Enum.GetNames(typeof(cameraMode)).Length);
		if (targetCar == null)
		{
			targetCar = target;
		}
		if (targetPilotPOV == null)
		{
			// The child is looked up once under the target at the first press; if it is absent,
			// FindChild returns null and .transform throws.
			targetPilotPOV = target.transform.FindChild("PilotPOV").transform;
		}
		
		switch (normalCamera)
		{
		case cameraMode.behind:
		default:
			setTarget( targetCar, NormalCameraDistance, NormalCameraHeight);
			break;
		case cameraMode.top:
			setTarget( targetCar, TopCameraDistance,TopCameraHeight);
			break;
		case cameraMode.front:
			setTarget( targetPilotPOV, FrontCameraDistance,FrontCameraHeight);
			break;
		}
	}

	public void enableTouchMove(bool e)
	{
		// When false, updateTouchAndClick zeroes y, so distance and height stop changing.
		canTouchMove=e;
	}

	public void setTarget (Transform t)
	{
		target = t;
	}

	public void setTarget (Transform t, float d)
	{
		target = t;
		distance = d;
	}

	public void setTarget (Transform t, float d, float h)
	{
		target = t;
		distance = d;
		height = h;
	}

}
