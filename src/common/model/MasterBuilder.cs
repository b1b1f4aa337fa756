using System;
using UnityEngine;
using LitJson;

namespace common.model {
	/// <summary>
	/// The three HQ buildings (garage, drivers' gym, scout office), each a timed MBuilding.
	/// Saved in PlayerPrefs under PP_BUILDINGS as JSON
	/// {"garage":{"id","level"},"gymDriver":{"id","level"},"scoutOffice":{"id","level"}};
	/// upgrade timers are kept by MWorker/MBuilding themselves.
	/// </summary>
	public class MasterBuilder {
		public static string PP_BUILDINGS = "MasterBuilder.buildings";

		private static MasterBuilder instance = null;

		private MGarage garage = new MGarage();
		private MGymDriver gymDriver = new MGymDriver();
		private MScoutOffice scoutOffice = new MScoutOffice();

		private MasterBuilder() {
		}

		public static MasterBuilder getInstance() {
			if (instance == null) {
				instance = new MasterBuilder();
			}
			return instance;
		}

		public MGarage Garage {get{return this.garage;}}
		public MGymDriver GymDriver {get{return this.gymDriver;}}
		public MScoutOffice ScoutOffice {get{return this.scoutOffice;}}

		public bool saveData() {
			SavedBuildings s = new SavedBuildings();
			s.garage = save(garage);
			s.gymDriver = save(gymDriver);
			s.scoutOffice = save(scoutOffice);
			try {
				PlayerPrefs.SetString(PP_BUILDINGS, JsonMapper.ToJson(s));
				PlayerPrefs.Save();
			} catch (Exception e) {
				Debug.LogError("MasterBuilder.saveData: " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads back what saveData wrote; false (and the buildings unchanged) when there is none.
		/// </summary>
		public bool loadData() {
			string json = PlayerPrefs.GetString(PP_BUILDINGS, string.Empty);
			if (string.IsNullOrEmpty(json)) {
				return false;
			}
			try {
				SavedBuildings s = JsonMapper.ToObject<SavedBuildings>(json);
				load(garage, s.garage);
				load(gymDriver, s.gymDriver);
				load(scoutOffice, s.scoutOffice);
			} catch (Exception e) {
				Debug.LogError("MasterBuilder.loadData: " + e.Message);
				return false;
			}
			return true;
		}

		static SavedBuilding save(MBuilding b) {
			SavedBuilding s = new SavedBuilding();
			s.id = b.Id;
			s.level = b.Level;
			return s;
		}

		static void load(MBuilding b, SavedBuilding s) {
			if (s == null)
				return;
			b.Id = s.id;
			b.Level = s.level;
		}

		// Storage shapes for the JSON in PP_BUILDINGS.
		private class SavedBuildings {
			public SavedBuilding garage;
			public SavedBuilding gymDriver;
			public SavedBuilding scoutOffice;
		}

		private class SavedBuilding {
			public int id;
			public int level = 1;
		}
	}
}
