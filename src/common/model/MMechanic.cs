/*
 * Worker job that upgrades one component type of the car, chosen by CompType. The job length comes
 * from the possible component measured against the current one. Nothing happens per tick. On
 * finish it asks the server to accept the upgrade unless skipped or told not to, applies the
 * upgrade locally, then plays a sound and queues a translated alert. CompType is part of the
 * PlayerPrefs key, so each component type keeps its own working flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace common.model {
	public class MMechanic : MWorker {	
		private MQRComponent.CompType compType;
		public MQRComponent.CompType CompType{get{ return this.compType; } set{ this.compType=value;}}

		/// <summary>
		/// The base constructor has already read the saved flags under a key built before CompType
		/// is set, and this constructor does not read them again.
		/// </summary>
		public MMechanic() {
			CompType = MQRComponent.CompType.none;
		}

		/// <summary>
		/// base() runs getPPName while CompType is still unset, so the working flag is read again
		/// here under the key that includes the type.
		/// </summary>
		public MMechanic(MQRComponent.CompType type): base() {
			CompType = type;

			isworking = PlayerPrefs.GetInt (Utils.hash(this.getPPName () + ".working"), 0) == 0 ? false : true;
		}

		public MQRComponent CurrentComponent() { return ChiefMechanic.getInstance().getComponentByType(CompType); }
		public MQRComponent PossibleComponent() { return ChiefMechanic.getInstance().getPossibleComponentByType(CompType); }
		public string getFinishString() {
			string generalKey=Translate.l("component."+CurrentComponent().getType().ToString().ToLower());
			string txtnotification = string.Empty;
			// Tyres use their own notification key; every other type shares the generic upgraded
			// text, with the translated component name filled into the component placeholder.
			if(CurrentComponent().getType()==MQRComponent.CompType.Tyres) {
				txtnotification=Translate.l("garage.notification.tyres.upgraded",new Dictionary<string, string> {{"component",generalKey}},true);
			} else {
				txtnotification=Translate.l("garage.notification.upgraded",new Dictionary<string, string> {{"component",generalKey}},true);
			}
			return txtnotification;
		}
		
		/// <summary>
		/// Length in seconds, taken from the possible component compared with the current one.
		/// </summary>
		public override int getWorkingDuration (object topass) {
			return PossibleComponent().getUpgradeTime(CurrentComponent());
		}
		
		public override MWorker onStartWorking(object topass=null) {
			return this;
		}
		
		
		public override MWorker onFinishWorking(object topass=null) {
			// The server callback only updates and saves the user on a successful result; a
			// failure leaves the user untouched.
			if (!skipWork && !dontAccept) {
				ServerRequest.getInstance().sendAcceptComponent(CurrentComponent().getType(),(MUser obj,ServerPacket<MUser> response,string json) => {
					if(response.isResultOp()) {
						MUser.getInstance().copyFrom(obj,true);
						CurrentUserParameters.getInstance().saveCurrentUser();
						if(GUIDataManager.getInstance()!=null)
							GUIDataManager.getInstance().refreshUserTP();
					}
				},null);
			}
			// The local upgrade runs right away and does not wait for the server reply.
			upgradeComponent();
			SoundManager.playFX(soundFX.completeNotificationPopup,false,false);
			Alerts.Add(getFinishString());
			return this;
		}
		
		public override MWorker onWorking(object topass=null) {
			return this;
		}
		
		/// <summary>
		/// Copies the possible component's values into the current component and returns that
		/// current component.
		/// </summary>
		public MQRComponent upgradeComponent() {
			CurrentComponent().upgradeFrom(PossibleComponent());
			return CurrentComponent();
		}
		
		public bool isUpgrading() { return isWorking(); }

		/// <summary>
		/// Example: for Engine this gives the full type name followed by the type, such as
		/// common.model.MMechanicEngine.
		/// </summary>
		public override string getPPName() {
			return "" + this.GetType () + CompType.ToString();
		}
	}
}
