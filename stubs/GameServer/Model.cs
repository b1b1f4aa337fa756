// Stand-in for the game's server (not the real server): the users' state it keeps in memory, the game's
// price/time rules it charges by, and the JSON shapes of the game's LitJson-mapped classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>Unix seconds.</summary>
	public static class Clock
	{
		public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public sealed class User
	{
		public int Id;
		public string Hash;
		public string Nick;
		public int Level = 1;
		public int Score;
		public int Money;
		public int Credits;
		public int League = Rules.LowestLeague;
		public int TurboPoints;
		public List<JsonObject> Prizes = new List<JsonObject>();
		public List<string> DevicesIds = new List<string>();
		public Dictionary<string, string> PushTokens = new Dictionary<string, string>();
		public string FacebookId = string.Empty, RealName = string.Empty, Email = string.Empty, Gender = string.Empty, Locale = string.Empty;
		public bool HasLiked;
		public HashSet<int> OwnedLiveries = new HashSet<int>();

		public Driver Driver;
		/// <summary>The candidate being hired (null if none) and when the hiring ends.</summary>
		public Driver Hiring;
		public long HiringEnd;
		public int HiringDuration;

		public Dictionary<string, Component> Components = new Dictionary<string, Component>();
		/// <summary>Repair of the whole car: end, duration and each component's condition when it started.</summary>
		public long RepairEnd;
		public int RepairDuration;
		public Dictionary<string, double> RepairStart = new Dictionary<string, double>();

		public Dictionary<string, Building> Buildings = new Dictionary<string, Building>();

		public bool Training;
		public Race Race;
		public int Victories;

		public IEnumerable<Component> Car { get { return Components.Values; } }
	}

	public sealed class Driver
	{
		public int Id;
		public string Name = "name", Surname = "surname", Nation = "uk", Sex = "m";
		public int Level = 1, Age = 25, MaxLevel = 20, School, StartSchool, NumRaces;
		double energy = 100;
		long energyAt = Clock.Now();
		/// <summary>Session type name → (toComplete, completed).</summary>
		public Dictionary<string, int[]> Sessions = new Dictionary<string, int[]>();

		/// <summary>Energy as the game's MDriver computes it: regenerates 100 points in MAX_TIME_REGEN seconds.</summary>
		public double Condition(long now)
		{
			return Math.Min(100, energy + (100.0 / Rules.DriverRegenSeconds) * (now - energyAt));
		}

		public void SetCondition(double value, long now)
		{
			energy = Math.Max(0, Math.Min(100, value));
			energyAt = now;
		}

		public void ResetSessions()
		{
			Sessions.Clear();
			foreach (string t in Rules.SessionTypes) Sessions[t] = new int[] { Rules.SessionsPerLevel(Level), 0 };
		}
	}

	public sealed class Component
	{
		public string Type;   // Chassis, Engine, Tyres (MQRComponent.CompType names)
		public int Id;
		public Dictionary<string, int> Skills = new Dictionary<string, int>();
		public double Condition = 100;
		public Dictionary<string, int> UpgradeTo;
		public long UpgradeEnd;
		public int UpgradeDuration;

		public int Level() { return (int)Math.Floor(Skills.Values.Average()); }
		public static int Level(Dictionary<string, int> skills) { return (int)Math.Floor(skills.Values.Average()); }
	}

	public sealed class Building
	{
		public string Type;   // QRGarage, QRGymDrivers, QRScoutOffice (MBuilding.BuildingType names)
		public int Id;
		public int Level = 1;
		public long UpgradeEnd;
		public int UpgradeDuration;
	}

	/// <summary>The game's economy, written again from its model classes so the server charges what the game shows.</summary>
	public static class Rules
	{
		public const int LowestLeague = 4;
		public const int StartMoney = 40000;
		public const int StartCredits = 30;
		public const double DriverRegenSeconds = 12000;   // MDriver.MAX_TIME_REGEN
		public const int LeaguePeriod = 7 * 24 * 3600;
		public static readonly string[] SessionTypes = { "straightAbility", "curveAbility", "overtackingAbility" };
		public static readonly string[] CompTypes = { "Chassis", "Engine", "Tyres" };
		public static readonly string[] BuildingTypes = { "QRGarage", "QRGymDrivers", "QRScoutOffice" };
		/// <summary>League id → TP range; index 0 (F1) is the top league.</summary>
		public static readonly int[][] Leagues = { new[] { 2000, 5000 }, new[] { 1000, 2000 }, new[] { 500, 1000 }, new[] { 200, 500 }, new[] { 0, 200 } };

		public static int LeagueOf(int tp)
		{
			for (int i = 0; i < Leagues.Length; i++) if (tp >= Leagues[i][0]) return i;
			return LowestLeague;
		}

		public static int SessionsPerLevel(int level) { return 2 + level; }

		public static string[] SkillNames(string compType)
		{
			switch (compType)
			{
				case "Engine": return new[] { "weight", "power" };
				case "Tyres": return new[] { "weight", "grip" };
				default: return new[] { "weight", "canalizing" };
			}
		}

		// MSkill: value from level, cost and time of one level.
		static float MinSkill(string name) { return name == "power" ? 100 : 10; }
		static float MaxSkill(string name) { return name == "power" ? 1000 : 100; }
		public static double SkillValue(string name, int level)
		{
			float v = level * (MaxSkill(name) - MinSkill(name)) / 20 + MinSkill(name);
			return Math.Min(MaxSkill(name), Math.Max(MinSkill(name), v));
		}
		static float ValueAdapter(string name, string type)
		{
			switch (name)
			{
				case "canalizing": return 2500;
				case "power": return 3000;
				case "grip": return 2000;
				default: return type == "Engine" ? 1500 : type == "Tyres" ? 1000 : 1300;
			}
		}
		static float TimeAdapter(string name, string type)
		{
			switch (name)
			{
				case "canalizing": return 9;
				case "power": return 12;
				case "grip": return 7;
				default: return type == "Engine" ? 8 : type == "Tyres" ? 5 : 7;
			}
		}

		/// <summary>MQRComponent.getUpgradeCost: every level from the current one + 1 up to the target, per skill.</summary>
		public static int UpgradeCost(Component c, Dictionary<string, int> to)
		{
			float cost = 0;
			foreach (KeyValuePair<string, int> s in to)
				for (int i = c.Skills[s.Key] + 1; i <= s.Value; i++)
					cost += (float)Math.Floor(MathF.Pow(20, i / 20f) * ValueAdapter(s.Key, c.Type));
			return (int)Math.Floor(cost);
		}

		/// <summary>MQRComponent.getUpgradeTime (seconds).</summary>
		public static int UpgradeTime(Component c, Dictionary<string, int> to)
		{
			float time = 0;
			foreach (KeyValuePair<string, int> s in to)
				for (int i = c.Skills[s.Key] + 1; i <= s.Value; i++)
					time += (float)Math.Floor(MathF.Pow(3, i / 2.2f)) * TimeAdapter(s.Key, c.Type);
			return (int)Math.Floor(time);
		}

		/// <summary>MGarage.getMaxComponentLevel.</summary>
		public static int MaxComponentLevel(int garageLevel)
		{
			switch (garageLevel) { case 2: return 6; case 3: return 10; case 4: return 14; case 5: return 20; default: return 3; }
		}

		/// <summary>MGymDriver.getMaxDriverLevel.</summary>
		public static int MaxDriverLevel(int gymLevel) { return MaxComponentLevel(gymLevel); }

		/// <summary>MQRComponent.getRepairCost of one component.</summary>
		static int RepairCost(Component c)
		{
			int level = c.Level();
			if (level == 1) return (int)Math.Floor(45f * (100f - (float)c.Condition));
			return (int)Math.Floor(MathF.Log(level) / MathF.Log(20) * 300f * (100f - (float)c.Condition));
		}

		/// <summary>MQRCar.getRepairCost: the floored average of the three.</summary>
		public static int RepairCost(User u) { return (int)Math.Floor(u.Car.Sum(c => RepairCost(c)) / 3f); }

		/// <summary>MQRCar.getRepairTime: average of -60 × condition + 6000 (seconds).</summary>
		public static int RepairTime(IEnumerable<double> conditions)
		{
			return (int)Math.Floor(conditions.Sum(c => Math.Floor(-60 * (float)c + 6000f)) / 3f);
		}

		/// <summary>MQRCar.getRepairSkipCost, from the condition the car has reached so far.</summary>
		public static int RepairSkipCost(IEnumerable<double> conditions)
		{
			if (conditions.All(c => c >= 100)) return 0;
			return (int)Math.Round(RepairTime(conditions) / 400f, MidpointRounding.ToEven) + 1;
		}

		/// <summary>Skip price of a running job: Mathf.RoundToInt(left / adapter) + 1 (component 240, building 280).</summary>
		public static int SkipCost(long secondsLeft, float adapter)
		{
			if (secondsLeft <= 0) return 0;
			return (int)Math.Round(secondsLeft / adapter, MidpointRounding.ToEven) + 1;
		}

		/// <summary>MDriver.getCreditsToTotalEnergy.</summary>
		public static int EnergySkipCost(double condition)
		{
			double left = Math.Max(0, (100 - condition) * (DriverRegenSeconds / 100));
			return (int)Math.Round(left / 400, MidpointRounding.ToEven) + 1;
		}

		/// <summary>MGarage/MGymDriver/MScoutOffice.getUpgradeCost.</summary>
		public static int BuildingCost(int level) { return (int)Math.Floor(MathF.Pow(5, ((level + 1) * 2) / 5f) * 10000); }

		/// <summary>MGarage/MGymDriver/MScoutOffice.getUpgradeTime (seconds).</summary>
		public static int BuildingTime(int level) { return (int)Math.Floor(MathF.Pow(5, (level + 1) / 1.5f)) * 230; }

		/// <summary>CompDriverParameters.getDriverHiringPrice (T-dollars).</summary>
		public static int HiringPrice(int driverLevel) { return (int)Math.Floor(MathF.Pow(20, driverLevel / 20f) * 5000); }

		/// <summary>CompDriverParameters.getDriverHiringTime (seconds).</summary>
		public static int HiringTime(int driverLevel) { return (int)Math.Floor(MathF.Pow(20, driverLevel / 20f) * 600); }

		/// <summary>CompDriverParameters.getDriverHiringSkipPrice: MDriver.BOOST_TIME_ADAPTER (400) seconds a credit.</summary>
		public static int HiringSkipCost(long secondsLeft) { return SkipCost(secondsLeft, 400); }

		/// <summary>MUser.getExpMinByLv: 100 × (level - 1) × level / 2.</summary>
		public static int ExpMin(int level) { return level <= 1 ? 0 : 100 * (level - 1) * level / 2; }

		/// <summary>The level whose range holds this experience.</summary>
		public static int LevelOf(int score)
		{
			int level = 1;
			while (score >= ExpMin(level + 1)) level++;
			return level;
		}
	}

	/// <summary>The JSON the game's LitJson classes read (names as the fields/properties are declared there).</summary>
	public static class Shapes
	{
		/// <summary>MUser (its [JsonMapper.Include] fields).</summary>
		public static JsonObject User(User u)
		{
			JsonArray prizes = new JsonArray();
			foreach (JsonObject p in u.Prizes) prizes.Add(p.DeepClone());
			JsonArray devices = new JsonArray();
			foreach (string d in u.DevicesIds) devices.Add(d);
			return new JsonObject
			{
				["id"] = u.Id,
				["hash"] = u.Hash,
				["nick"] = u.Nick,
				["level"] = u.Level,
				["score"] = u.Score,
				["money"] = u.Money,
				["credits"] = u.Credits,
				["league"] = u.League,
				["turboPoints"] = u.TurboPoints,
				["prizes"] = prizes,
				["devicesIds"] = devices,
				["facebookId"] = u.FacebookId,
				["realName"] = u.RealName,
				["email"] = u.Email,
				["gender"] = u.Gender,
				["locale"] = u.Locale,
				["hasLiked"] = u.HasLiked,
				["deltaChallenges"] = 0,
				["challengesReceived"] = 0,
			};
		}

		public static JsonObject Prize(int type, int value, int position, int league)
		{
			return new JsonObject
			{
				["type"] = type,
				["val"] = value,
				["what"] = 0,
				["data"] = new JsonObject { ["position"] = position.ToString(), ["league"] = league.ToString() },
			};
		}

		/// <summary>MDriver; deltaTime/duration carry the hiring timer (the game reads them from the current driver).</summary>
		public static JsonObject Driver(Driver d, long now, int deltaTime = 0, int duration = 0, bool buying = false)
		{
			JsonArray sessions = new JsonArray();
			foreach (KeyValuePair<string, int[]> s in d.Sessions)
				sessions.Add(new JsonObject { ["type"] = s.Key, ["toComplete"] = s.Value[0], ["completed"] = s.Value[1] });
			return new JsonObject
			{
				["id"] = d.Id,
				["name"] = d.Name,
				["surname"] = d.Surname,
				["level"] = d.Level,
				["age"] = d.Age,
				["maxLevel"] = d.MaxLevel,
				["school"] = d.School,
				["startSchool"] = d.StartSchool,
				["numRaces"] = d.NumRaces,
				["nation"] = d.Nation,
				["sex"] = d.Sex,
				["deltaTime"] = deltaTime,
				["duration"] = duration,
				["buying"] = buying,
				["sessions"] = sessions,
				["condition"] = Math.Round(d.Condition(now), 3),
			};
		}

		/// <summary>
		/// MQRComponent: current levels, improveData = levels still being added by a running upgrade; with target, the
		/// levels the running upgrade reaches (the game copies them into the component it plans with).
		/// </summary>
		public static JsonObject Component(User u, Component c, long now, bool target = false)
		{
			JsonArray skills = new JsonArray();
			foreach (KeyValuePair<string, int> s in (target && c.UpgradeTo != null) ? c.UpgradeTo : c.Skills)
				skills.Add(new JsonObject { ["skill"] = Rules.SkillValue(s.Key, s.Value), ["level"] = s.Value, ["name"] = s.Key, ["description"] = string.Empty });
			JsonObject improve = new JsonObject { ["weight"] = 0, ["power"] = 0, ["canalizing"] = 0, ["grip"] = 0 };
			int delta = 0, duration = 0;
			if (c.UpgradeTo != null)
			{
				if (!target) foreach (KeyValuePair<string, int> s in c.UpgradeTo) improve[s.Key] = s.Value - c.Skills[s.Key];
				delta = (int)Math.Max(1, c.UpgradeEnd - now);
				duration = c.UpgradeDuration;
			}
			int deltaReg = 0, durationReg = 0;
			if (u.RepairEnd > 0)
			{
				deltaReg = (int)Math.Max(1, u.RepairEnd - now);
				durationReg = u.RepairDuration;
			}
			return new JsonObject
			{
				["id"] = c.Id,
				["name"] = c.Type,
				["condition"] = Math.Round(Game.RepairingCondition(u, c, now), 3),
				["deltaTime"] = delta,
				["duration"] = duration,
				["deltaTimeReg"] = deltaReg,
				["durationReg"] = durationReg,
				["improveData"] = improve,
				["skills"] = skills,
			};
		}

		/// <summary>MBuilding.</summary>
		public static JsonObject Building(Building b, long now)
		{
			bool up = b.UpgradeEnd > 0;
			return new JsonObject
			{
				["id"] = b.Id,
				["level"] = b.Level,
				["deltaTime"] = up ? (int)Math.Max(1, b.UpgradeEnd - now) : 0,
				["duration"] = up ? b.UpgradeDuration : 0,
			};
		}

		/// <summary>MStoreHouse: each part as a one-element array.</summary>
		public static JsonObject StoreHouse(User u, long now)
		{
			bool hiring = u.Hiring != null;
			int delta = hiring ? (int)Math.Max(1, u.HiringEnd - now) : 0;
			return new JsonObject
			{
				["lastUpdate"] = now.ToString(),
				["mqrdriver"] = new JsonArray(Driver(u.Driver, now, delta, hiring ? u.HiringDuration : 0)),
				["mqrpossibledriver"] = hiring ? new JsonArray(Driver(u.Hiring, now, delta, u.HiringDuration, true)) : new JsonArray(),
				["mqraerodynamic"] = new JsonArray(Component(u, u.Components["Chassis"], now)),
				["mqrengine"] = new JsonArray(Component(u, u.Components["Engine"], now)),
				["mqrtyres"] = new JsonArray(Component(u, u.Components["Tyres"], now)),
			};
		}

		/// <summary>MBuildings.</summary>
		public static JsonObject Buildings(User u, long now)
		{
			return new JsonObject
			{
				["qrgarage"] = Building(u.Buildings["QRGarage"], now),
				["qrgymdrivers"] = Building(u.Buildings["QRGymDrivers"], now),
				["qrscoutoffice"] = Building(u.Buildings["QRScoutOffice"], now),
			};
		}

		/// <summary>MCarLivery.</summary>
		public static JsonObject Livery(Livery l, bool owned, int selectedColorIndex = -1)
		{
			JsonArray palette = new JsonArray();
			foreach (int p in l.Palette) palette.Add(p);
			return new JsonObject
			{
				["id"] = l.Id,
				["name"] = l.Name,
				["model"] = l.Model,
				["texture"] = l.Texture,
				["leagueLimit"] = l.LeagueLimit,
				["palette"] = palette,
				["price"] = l.Price,
				["owned"] = owned,
				["selectedColorIndex"] = selectedColorIndex,
			};
		}
	}

	public sealed class Livery
	{
		public int Id, Model, Texture, LeagueLimit, Price;
		public string Name;
		public int[] Palette;

		public Livery(int id, string name, int model, int texture, int leagueLimit, int[] palette, int price)
		{
			Id = id; Name = name; Model = model; Texture = texture; LeagueLimit = leagueLimit; Palette = palette; Price = price;
		}

		/// <summary>Liveries on sale (credits); the school livery (id 0) is the game's own.</summary>
		public static readonly Livery[] Store =
		{
			new Livery(1, "Flame", 0, 1, -1, new[] { 0, 1, 2 }, 10),
			new Livery(2, "Wave", 1, 2, -1, new[] { 3, 4, 5 }, 20),
			new Livery(3, "Storm", 0, 3, 3, new[] { 2, 6, 7 }, 30),
			new Livery(4, "Falcon", 1, 4, 2, new[] { 8, 9, 10 }, 50),
			new Livery(5, "Arrow", 2, 5, 1, new[] { 11, 12, 13 }, 80),
			new Livery(6, "Crown", 2, 6, 0, new[] { 0, 3, 8, 12 }, 120),
		};
	}
}
