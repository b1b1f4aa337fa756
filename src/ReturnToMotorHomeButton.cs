using UnityEngine;

public class ReturnToMotorHomeButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnClick(){
		// Clicking goes straight to the main menu; nothing is saved or asked first.
		MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
	}
}
