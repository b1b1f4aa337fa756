/*
 * When not disabled, closes the last modal, hides notifications, fades the background and tweens
 * the main camera to the gate building's camera target. When the rotation ends, the building
 * receives the named callback.
 */
using UnityEngine;
using System.Collections;

public class GoToQuickRaceButton : CustomButton {
 public GateBuilding currentBuilding;
 public string OnCompleteCallBack = "OnGoToRaceClick";
 public GameObject notificationsPanel;
 
 public void OnClick(){
	 if (!disabled){
         SoundManager.playFX(soundFX.buttonStandard);
		 ModalManager.getInstance().closeLast();
		 
	
		 if (notificationsPanel == null) notificationsPanel = NotificationManager.getInstance().gameObject;
		 
		 notificationsPanel.SetActive(false);
		 
		 
		 var hash  = new Hashtable();
		 Transform target = ((GateBuilding)Building.getInstance()).cameraTarget;
		 hash.Add("position", target);
	     hash.Add("time", 2);
	     iTween.MoveTo(Camera.main.gameObject,hash);
				 	 
	     // The same hash is reused for the rotation, so it also carries the position entry, and
	     // time is overwritten to 3.
	     hash.Add("rotation", target);
	     hash["time"]=3f;
	     hash.Add("oncompletetarget", Building.getInstance().gameObject);
	     hash.Add("oncomplete", OnCompleteCallBack);
	     iTween.RotateTo(Camera.main.gameObject,hash);
		 

		 Camera.main.GetComponent<MainMenuCameraManager>().fadeBackground(1, 1, true);
	 }

 }
 

}
