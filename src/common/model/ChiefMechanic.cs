using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace common.model {
	/// <summary>
	/// Owns the player's car, its working copy (planned upgrades, regulations, behaviour, livery
	/// preview), one mechanic per component type and the handyman who repairs the car.
	/// Saved in PlayerPrefs under PP_CARS as JSON: {"current":[component…],"possible":[component…]},
	/// each component {"type","id","name","condition","skills":[names],"levels":[levels]}.
	/// The livery is kept by MQRCar itself, the workers' state by MWorker.
	/// </summary>
	public class ChiefMechanic {
		public static string PP_CARS = "ChiefMechanic.cars";

		private static ChiefMechanic instance = null;

		private MQRCar currentCar;
		private MQRCar possibleCar;
		private MHandyMan handyman;
		private Dictionary<MQRComponent.CompType, MMechanic> mechanics = new Dictionary<MQRComponent.CompType, MMechanic>();

		static MQRComponent.CompType[] compTypes = new MQRComponent.CompType[] {
			MQRComponent.CompType.Chassis, MQRComponent.CompType.Engine, MQRComponent.CompType.Tyres
		};

		/// <summary>
		/// A new car has every skill at level 1 and full condition; the working copy starts equal.
		/// </summary>
		private ChiefMechanic() {
			currentCar = new MQRCar();
			currentCar.setMaxCondition();
			possibleCar = new MQRCar(currentCar);
			foreach (MQRComponent.CompType t in compTypes) {
				mechanics.Add(t, new MMechanic(t));
			}
			handyman = new MHandyMan();
		}

		public static ChiefMechanic getInstance() {
			if (instance == null) {
				instance = new ChiefMechanic();
			}
			return instance;
		}

		public MQRCar CurrentCar {get{return this.currentCar;}}
		public MQRCar PossibleCar {get{return this.possibleCar;}}
		public MHandyMan Handyman {get{return this.handyman;}}
		public Dictionary<MQRComponent.CompType, MMechanic> Mechanics {get{return this.mechanics;}}

		public MQRCar getCurrentCar() { return currentCar; }
		public MQRCar getPossibleCar() { return possibleCar; }
		public MHandyMan getHandyman() { return handyman; }

		public MMechanic getMechanicByType(MQRComponent.CompType type) {
			MMechanic m;
			mechanics.TryGetValue(type, out m);
			return m;
		}

		public MQRComponent getComponentByType(MQRComponent.CompType type) {
			return currentCar.getComponentByType(type);
		}

		public MQRComponent getPossibleComponentByType(MQRComponent.CompType type) {
			return possibleCar.getComponentByType(type);
		}

		public bool isRepairing() {
			return handyman.isRepairing();
		}

		public bool isUpgrading() {
			foreach (KeyValuePair<MQRComponent.CompType, MMechanic> e in mechanics) {
				if (e.Value.isUpgrading())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Writes both cars' components.
		/// </summary>
		public bool saveData() {
			SavedCars s = new SavedCars();
			s.current = saveCar(currentCar);
			s.possible = saveCar(possibleCar);
			try {
				PlayerPrefs.SetString(PP_CARS, JsonMapper.ToJson(s));
				PlayerPrefs.Save();
			} catch (Exception e) {
				Debug.LogError("ChiefMechanic.saveData: " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads back what saveData wrote; false (and the cars unchanged) when there is none.
		/// </summary>
		public bool loadData() {
			string json = PlayerPrefs.GetString(PP_CARS, string.Empty);
			if (string.IsNullOrEmpty(json)) {
				return false;
			}
			try {
				SavedCars s = JsonMapper.ToObject<SavedCars>(json);
				loadCar(currentCar, s.current);
				loadCar(possibleCar, s.possible);
			} catch (Exception e) {
				Debug.LogError("ChiefMechanic.loadData: " + e.Message);
				return false;
			}
			currentCar.resetSkills();
			possibleCar.resetSkills();
			return true;
		}

		static SavedComponent[] saveCar(MQRCar car) {
			SavedComponent[] r = new SavedComponent[compTypes.Length];
			for (int i = 0; i < compTypes.Length; i++) {
				MQRComponent c = car.getComponentByType(compTypes[i]);
				SavedComponent sc = new SavedComponent();
				sc.type = compTypes[i].ToString();
				sc.id = c.Id;
				sc.name = c.Name;
				sc.condition = c.Condition;
				List<string> names = new List<string>();
				List<int> levels = new List<int>();
				foreach (KeyValuePair<string, MSkill> sk in c.getSkills()) {
					names.Add(sk.Key);
					levels.Add(sk.Value.Level);
				}
				sc.skills = names.ToArray();
				sc.levels = levels.ToArray();
				r[i] = sc;
			}
			return r;
		}

		static void loadCar(MQRCar car, SavedComponent[] saved) {
			if (saved == null)
				return;
			foreach (SavedComponent sc in saved) {
				MQRComponent c = car.getComponentByType((MQRComponent.CompType)Enum.Parse(typeof(MQRComponent.CompType), sc.type));
				if (c == null)
					continue;
				c.Id = sc.id;
				c.Name = sc.name;
				c.Condition = (float)sc.condition;
				for (int i = 0; sc.skills != null && sc.levels != null && i < sc.skills.Length && i < sc.levels.Length; i++) {
					c.setSkillLevel(sc.skills[i], sc.levels[i]);
				}
			}
		}

		// Storage shapes for the JSON in PP_CARS.
		private class SavedCars {
			public SavedComponent[] current;
			public SavedComponent[] possible;
		}

		private class SavedComponent {
			public string type;
			public int id;
			public string name;
			public double condition;
			public string[] skills;
			public int[] levels;
		}
	}
}
