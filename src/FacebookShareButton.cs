/*
 * On click, posts a Facebook feed story about a won duel, addressed to the opponent and naming the
 * winner and loser. Once the dialog completes it clears the stored opponent and closes the
 * notification modal. The story description is built from the selected race's track and the
 * finishing times of the vehicles in the current race manager. While enabled it listens for the
 * dialog events, and failures are only logged when debug logging is on.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FacebookShareButton : MonoBehaviour {


		void OnEnable()
		{
			FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
			FacebookManager.dialogFailedEvent += dialogFailedEvent;
		}
		
		
		void OnDisable()
		{
			FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedWithUrlEvent;
			FacebookManager.dialogFailedEvent -= dialogFailedEvent;
		}


		public void OnClick()
	    {
	        SoundManager.playFX(soundFX.buttonStandard);

			var args = new Dictionary<string, string>()
	    	{
						{ "app_id", "YOUR_FACEBOOK_APP_ID" },
						{ "link", "http://www.turbo-racing.example/turbo/turbo.php" },
						{ "name", Translate.l("endRace.share.name", new Dictionary<string, string>{
	               				{ "winner", common.model.MUser.getInstance().Nick },
								{ "loser", common.model.MUser.getInstance().OpponentName }}) },
						{ "caption", "MyGPTeam Turbo" },
						{ "description", getGameDescription() },
	            		{ "picture", "http://www.turbo-racing.example/turbo/facebookAppIcon.jpg" },
	            		{ "to", common.model.MUser.getInstance().OpponentFacebookId },
						{ "ref", "duelWon" }
	    	};
	    	FacebookAndroid.showDialog( "feed", args );


		}

		/// <summary>
		/// For Italian it fills one of two randomly chosen translated templates with the track,
		/// winner, loser and time gap. For other languages it lists the track followed by each car
		/// and its formatted time. Both branches end with a translated motto.
		/// </summary>
		private string getGameDescription(){
			string ret = string.Empty;

			if (Localization.instance.currentLanguage == "Italian") {
				string gp = string.Empty;
				if (common.model.MUser.getInstance().CurrentSelectedRace != null){
					var race = common.model.MUser.getInstance().CurrentSelectedRace;
					gp = Translate.l(race.getTrack().getName());
				}

				float diff = 0f;
				float time1 = 0f;
				float time2 = 0f;
				string winner = string.Empty;
				string loser = string.Empty;

				if(AlreRoRaceManager.getInstance() != null){
					GameObject[] vehicles = AlreRoRaceManager.getInstance().getVehicles();
					// Sorting by total lap time in ascending order puts the fastest vehicle first,
					// so index 0 is the winner.
					System.Array.Sort(vehicles, delegate(GameObject v1, GameObject v2) {
						var time = v1.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
						var otherTime = v2.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
						if(time > otherTime)
							return 1;
						if(time < otherTime)
							return -1;
						return 0;}
		        	);

					// Every vehicle after the first overwrites loser and time2, so with more than
					// two vehicles the slowest one is used.
					for(int i=0; i<vehicles.Length; i++){
						var veh = vehicles[i].GetComponent<AlreRoVehicle>();
						if(i == 0){
							winner = veh.carName;
							time1 = veh.TotalLapTimeSeconds;
						}
						else{
							loser = veh.carName;
							time2 = veh.TotalLapTimeSeconds;
						}
					}

					// Example: times 92.5 and 95.25 give a gap of 2.75, formatted as "2.75".
					diff = Mathf.Abs(time1 - time2);
				}

				// Random.Range with integer bounds excludes the maximum, so the key ends in 0 or
				// 1.
				string key = "endRace.share.description." + UnityEngine.Random.Range(0, 2);
				ret = Translate.l(key, new Dictionary<string, string>{
                    { "gp", gp },
                    { "winner", winner },
                    { "loser", loser },
                    { "seconds", diff.ToString("0.00") }});
			}
			else{
				if (common.model.MUser.getInstance().CurrentSelectedRace != null){
					var race = common.model.MUser.getInstance().CurrentSelectedRace;
					ret += Translate.l(race.getTrack().getName());
				}
				
				if(AlreRoRaceManager.getInstance() != null){
					GameObject[] vehicles = AlreRoRaceManager.getInstance().getVehicles();
					System.Array.Sort(vehicles, delegate(GameObject v1, GameObject v2) {
						var time = v1.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
						var time2 = v2.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
						if(time > time2)
							return 1;
						if(time < time2)
							return -1;
						return 0;}
						);
					
					for(int i=0; i<vehicles.Length; i++){
						var veh = vehicles[i].GetComponent<AlreRoVehicle>();
						// Example: two cars give "Track, A - t1, B - t2", with times formatted by
						// the shared helper.
						ret += ", " + veh.carName + " - " +  Utils.formatTimeMillis(veh.TotalLapTimeSeconds);
					}
				}
			}
			

			ret += " \r\n\r\n" + Translate.l("endRace.share.motto");
			return ret;
		}
		void dialogCompletedWithUrlEvent( string url )
		{
			if (Client.debug)
				Debug.Log("FACEBOOK dialogCompletedWithUrlEvent " + url);
			
			common.model.MUser.getInstance().OpponentName = string.Empty;
			common.model.MUser.getInstance().OpponentFacebookId = string.Empty;
			NotificationModal.CloseModal(false);

		}
		
		void dialogFailedEvent( P31Error error )
		{
			if (Client.debug){
				Debug.Log("FACEBOOK dialogFailedEvent: " + error);
				Prime31.Utils.logObject( error );
			}
		}

}
