using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace common.model {
	/// <summary>
	/// Keeps the player's driver and hires new ones: per school, the latest candidate found
	/// (LastCiroScouting) and whether the scout office reaches that school (LastScoutingContains).
	/// Hiring is the worker's job: it lasts CompDriverParameters.getDriverHiringTime(level) and at
	/// its end the searched driver becomes the current one.
	/// Saved in PlayerPrefs under PP_SCOUT as JSON {"driver":{…},"searching":{…}|null,
	/// "scouting":[{…} in school order],"contains":[bool in school order]}; a driver is
	/// {"id","name","surname","level","maxLevel","age","school","startSchool","numRaces","nation",
	/// "sex","condition","conditionTime","sessions":[names],"toComplete":[…],"completed":[…]}.
	/// </summary>
	public class MTalentScout : MWorker {
		public static string PP_SCOUT = "MTalentScout.data";

		public const MDriver.Schools DEFAULT_SCHOOL = MDriver.Schools.Tiger;

		static string[] maleNames = new string[] {"Marco", "Luis", "Tom", "Pierre", "Jan", "Diego", "Max", "Ivan"};
		static string[] femaleNames = new string[] {"Anna", "Sofia", "Claire", "Lucia", "Emma", "Olga", "Marta", "Ines"};
		static string[] surnames = new string[] {"Rossi", "Silva", "Becker", "Dubois", "Novak", "Garcia", "Murphy", "Jansen", "Kowalski", "Smith"};

		private static MTalentScout instance = null;

		private MDriver currentDriver;
		private MDriver currentSearchingDriver;
		private Dictionary<MDriver.Schools, MDriver> lastCiroScouting = new Dictionary<MDriver.Schools, MDriver>();
		private Dictionary<MDriver.Schools, bool> lastScoutingContains = new Dictionary<MDriver.Schools, bool>();

		/// <summary>
		/// A fresh start has a level-1 driver of the default school at full energy.
		/// </summary>
		private MTalentScout() {
			currentDriver = newDriver(DEFAULT_SCHOOL, 1);
		}

		public static MTalentScout getInstance() {
			if (instance == null) {
				instance = new MTalentScout();
				instance.proposeNewDrivers();
			}
			return instance;
		}

		public MDriver CurrentDriver {get{return this.currentDriver;}}
		public MDriver getDriver() { return currentDriver; }

		/// <summary>
		/// The candidate being hired; null when none.
		/// </summary>
		public MDriver CurrentSearchingDriver {get{return this.currentSearchingDriver;} set{currentSearchingDriver=value;}}
		public Dictionary<MDriver.Schools, MDriver> LastCiroScouting {get{return this.lastCiroScouting;}}
		public Dictionary<MDriver.Schools, bool> LastScoutingContains {get{return this.lastScoutingContains;}}

		/// <summary>
		/// New candidates, one per school, one level above the current driver (up to its maximum),
		/// aged as the scout office allows. The office level opens the schools in order: as many
		/// as its available-school count.
		/// </summary>
		public void proposeNewDrivers() {
			MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
			int open = office.getAvailableSchools().Count;
			int level = Mathf.Min(currentDriver.Level + 1, currentDriver.MaxLevel);
			foreach (MDriver.Schools school in Enum.GetValues(typeof(MDriver.Schools))) {
				lastScoutingContains[school] = (int)school < open;
				lastCiroScouting[school] = newDriver(school, level);
			}
		}

		MDriver newDriver(MDriver.Schools school, int level) {
			MScoutOffice office = MasterBuilder.getInstance().ScoutOffice;
			MDriver d = new MDriver();
			d.Sex = MDriver.enumSex[UnityEngine.Random.Range(0, MDriver.enumSex.Length)];
			string[] names = d.Sex == "f" ? femaleNames : maleNames;
			d.Name = names[UnityEngine.Random.Range(0, names.Length)];
			d.Surname = surnames[UnityEngine.Random.Range(0, surnames.Length)];
			d.Nation = MDriver.enumNation[UnityEngine.Random.Range(0, MDriver.enumNation.Length)];
			d.Age = UnityEngine.Random.Range(office.getImproveMinAge(), office.getImproveMaxAge() + 1);
			d.School = school;
			d.StartSchool = school;
			d.Level = level;
			d.initSkill();
			d.setMaxEnergy();
			return d;
		}

		public override int getWorkingDuration(object topass = null) {
			MDriver d = topass as MDriver;
			if (d == null)
				d = currentSearchingDriver;
			return (int)CompDriverParameters.getDriverHiringTime(d != null ? d.Level : currentDriver.Level);
		}

		public override MWorker onStartWorking(object topass = null) {
			MDriver d = topass as MDriver;
			if (d != null)
				currentSearchingDriver = d;
			return this;
		}

		/// <summary>
		/// The searched driver becomes the current one (the same object stays current). When the
		/// server had no search running (dontAccept), its store house already holds the driver, so
		/// only the candidate is dropped.
		/// </summary>
		public override MWorker onFinishWorking(object topass = null) {
			if (currentSearchingDriver != null && !dontAccept) {
				currentDriver.copyFrom(currentSearchingDriver, false);
				currentDriver.Sex = currentSearchingDriver.Sex;
				SoundManager.playFX(soundFX.completeNotificationPopup, false, false);
				Alerts.Add(Translate.l("talentScout.notification.hired"));
			}
			currentSearchingDriver = null;
			proposeNewDrivers();
			saveData();
			return this;
		}

		/// <summary>
		/// Writes the drivers and the scouting, then the worker state.
		/// </summary>
		new public bool saveData() {
			SavedScout s = new SavedScout();
			s.driver = SavedDriver.from(currentDriver);
			s.searching = SavedDriver.from(currentSearchingDriver);
			Array schools = Enum.GetValues(typeof(MDriver.Schools));
			s.scouting = new SavedDriver[schools.Length];
			s.contains = new bool[schools.Length];
			foreach (MDriver.Schools school in schools) {
				MDriver d;
				bool c;
				lastCiroScouting.TryGetValue(school, out d);
				lastScoutingContains.TryGetValue(school, out c);
				s.scouting[(int)school] = SavedDriver.from(d);
				s.contains[(int)school] = c;
			}
			try {
				PlayerPrefs.SetString(PP_SCOUT, JsonMapper.ToJson(s));
				PlayerPrefs.Save();
			} catch (Exception e) {
				Debug.LogError("MTalentScout.saveData: " + e.Message);
				return false;
			}
			return base.saveData();
		}

		/// <summary>
		/// Reads back what saveData wrote; false (and nothing changed) when there is none.
		/// </summary>
		public bool loadData() {
			string json = PlayerPrefs.GetString(PP_SCOUT, string.Empty);
			if (string.IsNullOrEmpty(json)) {
				return false;
			}
			SavedScout s;
			try {
				s = JsonMapper.ToObject<SavedScout>(json);
			} catch (Exception e) {
				Debug.LogError("MTalentScout.loadData: " + e.Message);
				return false;
			}
			if (s.driver != null) {
				s.driver.applyTo(currentDriver);
			}
			currentSearchingDriver = (s.searching == null) ? null : s.searching.applyTo(new MDriver());
			foreach (MDriver.Schools school in Enum.GetValues(typeof(MDriver.Schools))) {
				int i = (int)school;
				if (s.scouting != null && i < s.scouting.Length && s.scouting[i] != null) {
					lastCiroScouting[school] = s.scouting[i].applyTo(new MDriver());
				}
				if (s.contains != null && i < s.contains.Length) {
					lastScoutingContains[school] = s.contains[i];
				}
			}
			return true;
		}

		// Storage shapes for the JSON in PP_SCOUT.
		private class SavedScout {
			public SavedDriver driver;
			public SavedDriver searching;
			public SavedDriver[] scouting;
			public bool[] contains;
		}

		private class SavedDriver {
			public int id;
			public string name;
			public string surname;
			public int level;
			public int maxLevel;
			public int age;
			public int school;
			public int startSchool;
			public int numRaces;
			public string nation;
			public string sex;
			/// <summary>
			/// Energy when saved, and when (unix seconds): it keeps regenerating while stored.
			/// </summary>
			public double condition;
			public double conditionTime;
			public string[] sessions;
			public int[] toComplete;
			public int[] completed;

			public static SavedDriver from(MDriver d) {
				if (d == null)
					return null;
				SavedDriver s = new SavedDriver();
				s.id = d.Id;
				s.name = d.Name;
				s.surname = d.Surname;
				s.level = d.Level;
				s.maxLevel = d.MaxLevel;
				s.age = d.Age;
				s.school = (int)d.School;
				s.startSchool = (int)d.StartSchool;
				s.numRaces = d.NumRaces;
				s.nation = d.Nation;
				s.sex = d.Sex;
				s.condition = d.Condition;
				s.conditionTime = Utils.DateTimeToUnixTimestamp(DateTime.Now);
				List<string> names = new List<string>();
				List<int> toDo = new List<int>();
				List<int> done = new List<int>();
				foreach (KeyValuePair<MTrainingSession.SessionType, MTrainingSession> e in d.TrainingSessions) {
					names.Add(e.Key.ToString());
					toDo.Add(e.Value.ToComplete);
					done.Add(e.Value.Completed);
				}
				s.sessions = names.ToArray();
				s.toComplete = toDo.ToArray();
				s.completed = done.ToArray();
				return s;
			}

			public MDriver applyTo(MDriver d) {
				d.Id = id;
				d.Name = name;
				d.Surname = surname;
				d.Level = level;
				d.MaxLevel = maxLevel;
				d.Age = age;
				d.School = (MDriver.Schools)school;
				d.StartSchool = (MDriver.Schools)startSchool;
				d.NumRaces = numRaces;
				d.Nation = nation;
				d.Sex = sex;
				float regen = (100f / MDriver.MAX_TIME_REGEN) * (float)(Utils.DateTimeToUnixTimestamp(DateTime.Now) - conditionTime);
				d.Condition = Mathf.Min(MDriver.MAX_CONDITION, (float)condition + Mathf.Max(0f, regen));
				for (int i = 0; sessions != null && toComplete != null && completed != null
				     && i < sessions.Length && i < toComplete.Length && i < completed.Length; i++) {
					MTrainingSession.SessionType t = (MTrainingSession.SessionType)Enum.Parse(typeof(MTrainingSession.SessionType), sessions[i]);
					d.addTrainingSession(new MTrainingSession(t, toComplete[i], completed[i]));
				}
				d.initSkill();
				return d;
			}
		}
	}
}
