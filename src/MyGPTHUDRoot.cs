using UnityEngine;

/// <summary>
/// Marks the object under which floating HUD texts are added.
/// </summary>
public class MyGPTHUDRoot : MonoBehaviour
{
	public static GameObject go;

	void Awake()
	{
		go = gameObject;
	}

	void OnDestroy()
	{
		if( go == gameObject )
			go = null;
	}
}
