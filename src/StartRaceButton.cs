using UnityEngine;

public class StartRaceButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Clicking this button has no effect, since the handler body is empty.
	/// </summary>
	void OnClick(){
	}
}
