/*
 * Back button for the garage that closes the innermost open view. It checks, in order, an active
 * car-building view, the full car view, and whichever of the chassis, tyres or engine elements is
 * active. Only when none is open does it return the camera to HQ. It relies on Start having cached
 * the main camera's manager.
 */
using UnityEngine;

public class GarageGoBackButton : MonoBehaviour {

	GarageCameraManager camMan;
	void Start(){
		camMan = Camera.main.gameObject.GetComponent<GarageCameraManager>();
	}

	public void OnClick()
    {
        SoundManager.playFX(soundFX.buttonStandard);
		GarageComponentEle chassisGuiEle = GarageComponentEle.getInstance(common.model.MQRComponent.CompType.Chassis);
		GarageComponentEle tyresGuiEle = GarageComponentEle.getInstance(common.model.MQRComponent.CompType.Tyres);
		GarageComponentEle engineGuiEle = GarageComponentEle.getInstance(common.model.MQRComponent.CompType.Engine);
		
		GarageCarBuilding garageCarBuilding = GarageCarBuilding.getInstance();
		
		if(garageCarBuilding.getActivated()){
			garageCarBuilding.OnClick();
		}
		else if(camMan.isFullViewEnabled()){
			camMan.switchFullCarView(true);
		}
		else if(chassisGuiEle.getActivated()){
			chassisGuiEle.OnClick();
		}
		else if(tyresGuiEle.getActivated()){
			tyresGuiEle.OnClick();
		}
		else if(engineGuiEle.getActivated()){
			engineGuiEle.OnClick();
		}
		else{
			camMan.returnToHQ();
		}
    }
}
