/*
 * Models an upgradable building on top of the MWorker work cycle. StartUpgrade checks money and
 * asks the server; on success it starts timed work, and SkipUpgrade spends credits to end that
 * work early. onStartWorking saves the target level in PlayerPrefs, the constructor reads it back,
 * and onFinishWorking applies it to Level. Subclasses supply the type, costs, time and texts
 * through the virtual getters, and the two button components forward UI clicks.
 */
using System;
using UnityEngine;
using common.model;

namespace common.model
{
	public class MBuilding : MWorker
	{
		public enum BuildingType {none, QRGarage, QRGymDrivers,QRScoutOffice};
		
		public const int MAX_STRUCTURE_LEVEL = 5;
		public const float CUT_TIME = 1.5f;
		public const float GAP_VALUE = 2f;
		public const float BOOST_TIME_ADAPTER = 280;
		public const float TIME_POW_BASE = 5;
		
		[LitJson.JsonMapper.Include]
		private int deltaTime;
		[LitJson.JsonMapper.Include]
		private int duration;
		[LitJson.JsonMapper.Include]
		private int id = -1;
		[LitJson.JsonMapper.Include]
		private int level = 1;

		protected int upgradingLevel = 1;		
		
		public MBuilding()
		{
			// getPPName is virtual, so this already uses the subclass's runtime class name and
			// getType, giving each building kind its own stored target level, or 1 when none was
			// saved.
			upgradingLevel = PlayerPrefs.GetInt(Utils.hash(getPPName() + ".upgradingLevel"), 1);
		}
		
		//
		// atributos auxiliares
		//
		
		/** Identificador no BD deste building. */
		public int Id 
		{ 
			get { return this.id;}
			set{ id = value;	}
		}
		/** Nível do edifício: de 1 a 5. */
		public int Level 
		{ 
			get { return this.level;}
			// Only the upper end is capped: with a max of 5, setting 7 stores 5, while 0 or
			// negatives are stored as given.
			set{ 
				if(value > getMaxLevel()){
					level = getMaxLevel();
				}
				else{
				level = value;}
			}
		}
		/** Tempo em segundos para completar o upgrade.*/
		public int DeltaTime {
			get {
				return deltaTime;
			}
			set {
				deltaTime = value;
			}
		}
		public int Duration {
			get {
				return duration;
			}
			set{
				duration = value;
			}
		}		
		public override int getWorkingDuration(object topass)
		{
			return getUpgradeTime();
		}

		public override MWorker onStartWorking(object topass = null)
		{
			// The target level is saved at once, so it is still known if the app restarts before
			// the work finishes.
			upgradingLevel = Level + 1;
			PlayerPrefs.SetInt(Utils.hash(getPPName() + ".upgradingLevel"), upgradingLevel);
			PlayerPrefs.Save();

			return this;
		}

		public override MWorker onFinishWorking(object topass = null)
		{
			if(!SkipWork && !DontAccept)
				ServerRequest.getInstance().sendAcceptBuilding(this.getType(), null, null);

      // Level never goes down here, and the setter still caps it at getMaxLevel.
      if (upgradingLevel >= Level)
				Level = upgradingLevel;

			SoundManager.playFX(soundFX.completeNotificationPopup);
			Alerts.Add(this.getFinishString());
			return this;
		}

		public override MWorker onWorking(object topass = null)
		{
			return this;
		}
		
		public virtual int getMaxLevel(){
				return MAX_STRUCTURE_LEVEL;
		}
		
		public virtual int getUpgradeCost(){
			return 1;
		}
		
		public virtual int getUpgradeTime(){
			return 1;
		}
		
		public virtual int getUpgradeSkipCost(){
			return 1;
		}
		public virtual string getFinishString(){
			return string.Empty;
		}
		public virtual string getTranslationKey(){
			return string.Empty;
		}
		public virtual BuildingType getType(){
			
			return BuildingType.none;
		}
		public MBuilding copyFrom(MBuilding c){
			this.Id = c.Id;
			this.Level = c.Level;
			return this;
		}
		/// <summary>
		/// Send a request to the server to upgrade the building
		/// </summary>
		public MBuilding StartUpgrade()
		{
			// Money is checked locally first; if it is short, a buy modal opens and no request is
			// sent.
			if(this.getUpgradeCost() > MUser.getInstance().Money){
				ModalManager.showBuyModal(false, Translate.l("market.title.money"));
				return this;
			}
			ServerRequest.getInstance().sendImproveBuilding(getType(), new NetworkCallback<MBuildingUser>(
				(MBuildingUser obj, ServerPacket<MBuildingUser> response, string json)=>
	            {
	                // Because of &&, spendUserTDollars runs only after the server reports success;
	                // if that local spend fails, nothing below runs.
	                if(response.isResultOp() && CurrentUserParameters.getInstance().spendUserTDollars(this.getUpgradeCost()))
	                {
						this.copyFrom(obj.getBuilding());
	                    MUser.getInstance().copyFrom(obj.getUser(), true);
						GUIDataManager.getInstance().refreshUserData();
	                    /* let GUI know there is a building upgrading */
	                    startWorking();

						var str = LitJson.JsonMapper.ToObject<LitJson.JsonData> (json);
						// The finish time is the current Unix time plus the server's
						// data.structure.deltaTime from the raw JSON, not getUpgradeTime.
						setFinishWorkTimestamp((long)Utils.DateTimeToUnixTimestamp(DateTime.Now) + long.Parse(str["data"]["structure"]["deltaTime"].ToString()));
                    }
	            }       
			), null);
			
			return this;
		}
		
		/// <summary>
		/// Send a request to the server to skip the building upgrade
		/// </summary>
		public MBuilding SkipUpgrade()
		{
			if(this.getUpgradeSkipCost() > MUser.getInstance().Credits){
				ModalManager.showBuyModal(true, Translate.l("market.title.credits"));
				return this;
			}
			ServerRequest.getInstance().sendSkipImproveBuilding(getType(), new NetworkCallback<MUser>(
				(MUser obj, ServerPacket<MUser> response, string json)=>
	            {
	                // Credits are spent locally only after server success, then skipWorking ends
	                // the upgrade early.
	                if(response.isResultOp() && CurrentUserParameters.getInstance().spendUserCredits(this.getUpgradeSkipCost()))
	                {
	                    MUser.getInstance().copyFrom(obj, true);
						GUIDataManager.getInstance().refreshUserData();
	                    skipWorking();
	                }
	            }
			), null);
			
			return this;
		}		
		
		public override string getPPName()
		{
			return this.GetType().ToString() + "" + this.getType().ToString();
		}
	}

	public class StartUpgradeBuildingButton : MonoBehaviour
	{
		public MBuilding building;
		public ModalWindow modal;
		
		public void OnClick()
		{
			// The modal closes as soon as StartUpgrade returns, whether the request went out or
			// the buy modal opened instead.
			SoundManager.playFX(soundFX.buttonSpecial);
			building.StartUpgrade();
			if(modal != null)
				modal.close();
		}
	}

	public class SkipUpgradeBuildingButton : MonoBehaviour
	{
		public MBuilding building;
		public ModalWindow modal;
		
		public void OnClick()
		{
			SoundManager.playFX(soundFX.buttonStandard);
			building.SkipUpgrade();
			if(modal != null)
				modal.close();
		}
	}
}
