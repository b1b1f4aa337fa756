using System.Collections.Generic;
using UnityEngine;

namespace common.model {
	/// <summary>
	/// League score ranges (index = league id, 0 the top league) and the countdown to the next
	/// league reset, run as a worker: start/working/finish events tick with the clock.
	/// Server fills Leagues (league ranges) and CurrentLeague (the user's league, with deltaTime =
	/// seconds to the reset and duration = length of a league period).
	/// </summary>
	public class MLeagueManager : MWorker {
		private static MLeagueManager instance = null;

		private List<League> leagues = null;
		private LeagueRequest currentLeague = new LeagueRequest();

		private MLeagueManager() {
		}

		public static MLeagueManager getInstance() {
			if (instance == null) {
				instance = new MLeagueManager();
			}
			return instance;
		}

		/// <summary>
		/// Null until the ranges are loaded.
		/// </summary>
		public List<League> Leagues {get{return this.leagues;} set{leagues=value;}}

		/// <summary>
		/// Setting it (re)starts the reset countdown from its DeltaTime and Duration; while it runs,
		/// DeltaTime follows the seconds left.
		/// </summary>
		public LeagueRequest CurrentLeague {
			get{return this.currentLeague;}
			set{
				currentLeague = (value == null) ? new LeagueRequest() : value;
				resumeWorking(currentLeague.DeltaTime, currentLeague.Duration);
			}
		}

		public override int getWorkingDuration(object topass = null) {
			return currentLeague.Duration;
		}

		public override MWorker onWorking(object topass = null) {
			currentLeague.DeltaTime = getTimeToCompleteWorking();
			return this;
		}

		/// <summary>
		/// At the reset the user's new league, turbo points and prizes are asked for (not when the
		/// server reported no countdown).
		/// </summary>
		public override MWorker onFinishWorking(object topass = null) {
			currentLeague.DeltaTime = 0;
			if (!dontAccept) {
				Server.getInstance().updateCurrentLeague();
			}
			return this;
		}
	}
}
