/*
 * Worker job that repairs the current car: the repair time is the job length, and the condition
 * rises linearly from the value captured at start. Each clock tick pushes the same condition onto
 * both the current and the possible car from ChiefMechanic, and finishing sets both to full.
 */
using UnityEngine;

namespace common.model {
	public class MHandyMan : MWorker	{
		public MQRCar CurrentCar(){ return ChiefMechanic.getInstance().getCurrentCar(); }
		public MQRCar PossibleCar(){ return ChiefMechanic.getInstance().getPossibleCar();}

		public override int getWorkingDuration (object topass) {
			return  CurrentCar().getRepairTime();
		}
		
		public override MWorker onStartWorking(object topass=null) {
			// Captured once at start so every tick interpolates from this fixed base; MWorker
			// persists it so a resumed job keeps the same base.
			startWorkPerc = CurrentCar().getConditionPerc ();
			return this;
		}
		
		
		public override MWorker onFinishWorking(object topass=null) {
			
			// Runs one last progress update before the cars are forced to full condition below.
			onWorking ();

			// No server accept is sent when the job was skipped or finished because the server
			// reported no job.
			if (!skipWork && !dontAccept) {
				ServerRequest.getInstance().sendAcceptRepairCar(null,null);
			}

			CurrentCar().setMaxCondition ();
			PossibleCar().setMaxCondition ();
			SoundManager.playFX(soundFX.completeNotificationPopup,false,false);
			Alerts.Add(Translate.l("car.repaired"));

			return this;
		}
		
		public override MWorker onWorking(object topass=null) {

			// Example: if startWorkPerc is 0.4 and getWorkingPercentage returns 50, workPerc is
			// 0.006, and the condition becomes 0.006*50+0.4 = 0.7.
			float workPerc = (1f - startWorkPerc) / 100f;
			CurrentCar().repairConditionPerc(workPerc*getWorkingPercentage()+startWorkPerc);
			PossibleCar().repairConditionPerc(workPerc*getWorkingPercentage()+startWorkPerc);

			if(GUIDataManager.getInstance()!=null)
				GUIDataManager.getInstance().refreshCar();

			return this;
		}
		
		public bool isRepairing(){ return isWorking(); }
	}

}
