/*
 * Holds one race participant for LitJson mapping: id, nickname, driver details, per-track best
 * times, level, victories, last time, tp, score and livery. Null best times and Facebook id become
 * empty values, and the driver short string is cached.
 */
using System;
using LitJson;

namespace viewer.model
{
	public class MRaceUser
	{
		[JsonMapper.Include]
		private int id;
		
		[JsonMapper.Include]
		private String nick;
		
		[JsonMapper.Include]
		private String drivername;

		[JsonMapper.Include]
		private String driversurname;
		
		[JsonMapper.Include]
		private int driverschool;
		
		[JsonMapper.Include]
		private String drivernation;
		
		/// <summary>
		/// Never null: every write goes through the facebookid setter.
		/// </summary>
		private string _facebookId = string.Empty;
		
		[JsonMapper.Include]
		private common.model.MTrackTimePair[] besttimes;
		
		/// <summary>
		/// level, tp and score start at 1 rather than 0.
		/// </summary>
		[JsonMapper.Include]
		private int level = 1;
		
		[JsonMapper.Include]
		private int victories;
		
		[JsonMapper.Include]
		private float lasttime;
		
		[JsonMapper.Include]
		private int tp = 1;
		
		[JsonMapper.Include]
		private int score = 1;
		
		[JsonMapper.Include]
		private common.model.MCarLivery selectedLivery;
		
		private string shortString = string.Empty;

		public MRaceUser ()
		{
		}
		
		/// <summary>
		/// The Facebook id passes through facebookid, so null becomes empty; surname and nation are
		/// left unset.
		/// </summary>
		public MRaceUser (int uId, string uName, string dName, int dSchool,
				common.model.MCarLivery livery, string fId = "")
		{
			this.id = uId;
			this.nick = uName;
			this.drivername = dName;
			this.driverschool = dSchool;
			this.selectedLivery = livery;
			
			this.facebookid = fId;
		}

		public int UserId {
			get {
				return this.id;
			}
			set {
				id = value;
			}
		}
		public String UserName {
			get {
				return this.nick;
			}
			set {
				nick = value;
			}
		}
		public String DriverName {
			get {
				return this.drivername;
			}
		}

		public String DriverSurname {
			get {
				return this.driversurname;
			}
		}

		public int DriverSchool {
			get {
				return this.driverschool;
			}
		}

		public String DriverNation {
			get {
				return this.drivernation;
			}
		}
		
		/// <summary>
		/// Write-only target for JSON and the public setter, mapping null to an empty string.
		/// </summary>
		[JsonMapper.Include]
		private string facebookid { 
			set {
				if (value == null)
					this._facebookId = string.Empty;
				else
					this._facebookId = value;
			} 
		}
		
		public string FacebookId { 
			get {
				return this._facebookId; 
			} 
			set {
				facebookid = value;
			} 
		}

		public int Level {
			get {
				return level;
			}
			set {
				level = value;
			}
		}
		
		public int TP {
			get {
				return tp;
			}
			set {
				tp = value;
			}
		}

		public int Score {
			get {
				return score;
			}
			set {
				score = value;
			}
		}

		/// <summary>
		/// A null array is replaced by an empty one and stored, so callers can always iterate.
		/// </summary>
		public common.model.MTrackTimePair[] BestTimes {
			get {
				if (besttimes == null)
					besttimes = new common.model.MTrackTimePair[0];
				return besttimes;
			}
			set {
				besttimes = value;
			}
		}
		
		/// <summary>
		/// Returns the time of the first pair with this track id, or -1 when none matches; with
		/// checkAvailability, a pair that cannot be challenged also gives -1. E.g. a pair with tid
		/// 2, time 5000 and can 0 gives 5000 normally and -1 when checking.
		/// </summary>
		public int GetTrackBestTime(int tid, bool checkAvailability = false) {
			foreach (var p in this.BestTimes) {
				if (p.tid == tid) {
					if (checkAvailability && !p.canChallenge)
						return -1;
					return p.time;
				}
			}
			return -1;
		}

		public int Victories {
			get {
				return victories;
			}
			set {
				victories = value;
			}
		}

		public float LastTime {
			get {
				return lasttime;
			}
			set {
				lasttime = value;
			}
		}

		public common.model.MCarLivery Livery {
			get {
				return this.selectedLivery;
			}
		}
		
		public int getUserId ()
		{
			return this.id;
		}
		
		/// <summary>
		/// Same caching as in MQualificationUser: three upper-case letters, or a shorter surname
		/// unchanged; the surname must be non-null.
		/// </summary>
		public string getDriverShortString()
		{
			if (shortString == string.Empty) {
				if (driversurname.Length < 3)
					shortString = driversurname;
				else
					shortString = driversurname.ToUpper().Substring(0, 3);
			}
			return shortString;

		}
	}
}
