/*
 * Top-bar button whose Type picks the action on click. Driver shows a credit-priced mini modal to
 * refill the driver's energy, money and credits open the buy modal in its two modes, and user
 * opens the user modal. Car either offers a paid repair skip or opens the repair modal, depending
 * on skip. Types with no case log a message and play the error sound.
 */
using UnityEngine;
using System.Collections.Generic;
using common.model;

public class GUIButton : FinderBaseClass {
	public Type type;
	public bool skip;

	void  OnClick (){
		
		bool chiefMechanic = false;
		
	switch(type){
	case Type.driver:
		MDriver driver = MTalentScout.getInstance().getDriver();    
		// With skip set, the driver case shows nothing but still plays the standard sound.
		if(!skip)
			ModalManager.showMiniModal("genericAlert.title", 
		                            Translate.l("alert.gui.conditionDriver", new Dictionary<string, string> { 
		                                { "timeLeft", Utils.formatTimeSeconds(driver.getTimeToTotalEnergy())}}, true), 
		                             "alert.gui.conditionDriver.button",
		                             MiniModal.MiniModalButtonType.credits, 
		                             delegate() { ModalManager.getInstance().closeLast(); DriverTrainingsMain.SkipConditionTime(); }, 
		                             true, driver.getCreditsToTotalEnergy());
		break;
	case Type.car:
		chiefMechanic = true;
		break;
	case Type.money:
		ModalManager.showBuyModal(false);
		break;
	case Type.credits:
		ModalManager.showBuyModal(true);
		break;
	case Type.user:
		ModalManager.showUserModal();
		break;
	default:
		Debug.Log("unassigned GUIButton");
		SoundManager.playFX(soundFX.buttonError);
		return;
	}

	// Only handled types reach this point, because the default case returns first.
	SoundManager.playFX(soundFX.buttonStandard);
	
		if(chiefMechanic) {
		MQRCar car = ChiefMechanic.getInstance().getCurrentCar();
			if(skip){
				ModalManager.showMiniModal("genericAlert.title", 
                                           "alert.gui.skipRepairCar", 
		                                     "alert.gui.skipRepairCar.button", 
		                             MiniModal.MiniModalButtonType.credits,
		                             delegate() { ModalManager.getInstance().closeLast(); ComponentModalMain.SkipRepairCar(false); }, 
		                             true, car.getRepairSkipCost());
			}
			else{
				ModalManager.showCarRepairModal(false);
			}
		}
	}
	
	public enum Type{
	none,
	money,
	credits,
	user,
	aerodynamic,
	tyres,
	driver,
	engine,
	car
	}
}
