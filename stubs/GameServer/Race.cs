// Stand-in for the game's server (not the real server): one user's race - the user plus CPU entrants, lap
// times made from the track and each car, qualifying, start delay, lap updates, bonuses and the result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Entrant
	{
		public int UserId;
		public string Nick, DriverName, DriverSurname, Nation;
		public int School, DriverLevel;
		public bool IsUser;
		/// <summary>Skill levels by name (weight is the three components' weights folded together).</summary>
		public int Power, Canalizing, Grip, EngineWeight, AeroWeight, TyreWeight;
		public double CarCondition = 100, DriverCondition = 100;
		public int AeroReg, EngineReg, TyresReg;
		public int Behaviour = 1;
		public bool BehChanged;
		public double PendingBonus;   // seconds taken off the next lap made
		public JsonObject Livery;
		public double QualTime;
		public int GridPosition;
		public List<double> LapTimes = new List<double>();
	}

	public sealed class Race
	{
		public const int CpuBase = 1000000;
		public string Id;
		public int Type;          // MRace.RaceType: 0 quick race, 1 duel
		public int TrackId;
		public double Length;     // metres
		public int Bends;         // percentage of the lap in bends
		public int Laps;
		public int Version = 1;
		public List<Entrant> Entrants = new List<Entrant>();
		public long QualAt;       // 0 until the qualifying was handed out
		public long StartAt;
		public bool Finished;
		public int UserPosition;
		public bool StarsBonusGiven;
		/// <summary>Condition points the user's mini-games won back for the car and the driver.</summary>
		public double CarBonus, DriverBonus;
		readonly Dictionary<int, JsonObject> laps = new Dictionary<int, JsonObject>();

		static readonly string[] Names = { "Marco", "Luca", "Anna", "Tom", "Kenji", "Paul", "Sofia", "Ivan", "Lena", "Diego", "Max", "Nina" };
		static readonly string[] Surnames = { "Rossi", "Berg", "Silva", "Moreau", "Kowalski", "Novak", "Schmidt", "Garcia", "Okada", "Brown", "Dubois", "Costa" };
		static readonly string[] Nations = { "ar", "be", "br", "ca", "de", "es", "fr", "ie", "it", "nl", "pl", "pt", "ru", "uk", "us" };

		public static Entrant UserEntrant(User u, long now)
		{
			Component aero = u.Components["Chassis"], engine = u.Components["Engine"], tyres = u.Components["Tyres"];
			return new Entrant
			{
				UserId = u.Id, Nick = u.Nick, IsUser = true,
				DriverName = u.Driver.Name, DriverSurname = u.Driver.Surname, Nation = u.Driver.Nation,
				School = u.Driver.School, DriverLevel = u.Driver.Level,
				Power = engine.Skills["power"], Canalizing = aero.Skills["canalizing"], Grip = tyres.Skills["grip"],
				EngineWeight = engine.Skills["weight"], AeroWeight = aero.Skills["weight"], TyreWeight = tyres.Skills["weight"],
				CarCondition = u.Car.Average(c => c.Condition), DriverCondition = u.Driver.Condition(now),
			};
		}

		/// <summary>CPU entrants with cars and drivers around the user's levels.</summary>
		public void AddCpu(int count, string opponentName, Random rnd)
		{
			Entrant user = Entrants[0];
			int carLevel = (user.Power + user.Canalizing + user.Grip) / 3;
			for (int i = 0; i < count; i++)
			{
				Func<int, int> near = l => Math.Max(1, Math.Min(20, l + rnd.Next(-1, 2)));
				Entrant e = new Entrant
				{
					UserId = CpuBase + i + 1,
					DriverName = Names[rnd.Next(Names.Length)],
					DriverSurname = Surnames[rnd.Next(Surnames.Length)],
					Nation = Nations[rnd.Next(Nations.Length)],
					School = rnd.Next(4),
					DriverLevel = near(user.DriverLevel),
					Power = near(carLevel), Canalizing = near(carLevel), Grip = near(carLevel),
					EngineWeight = near(user.EngineWeight), AeroWeight = near(user.AeroWeight), TyreWeight = near(user.TyreWeight),
					CarCondition = 70 + rnd.Next(31), DriverCondition = 70 + rnd.Next(31),
					Behaviour = 1,
					Livery = new JsonObject { ["id"] = -1, ["model"] = -1, ["texture"] = -1, ["palette"] = new JsonArray(), ["selectedColorIndex"] = -1 },
				};
				e.Nick = (count == 1 && !string.IsNullOrEmpty(opponentName)) ? opponentName : "CPU " + e.DriverSurname;
				Entrants.Add(e);
			}
		}

		int Seed(int userId, int lap) { return unchecked(Id.Aggregate(17, (h, ch) => h * 31 + ch) * 131 + userId * 7 + lap * 1009); }

		/// <summary>
		/// One lap in seconds: straights at the car's average track speed (the game's MQRCar.getAvgSpeedTrack with the
		/// regulations), bends slower by grip, acceleration and the driver's level; worn cars and tired drivers lose time.
		/// </summary>
		public double LapTime(Entrant e, int lap, bool qualifying)
		{
			double power = Rules.SkillValue("power", e.Power), canal = Rules.SkillValue("canalizing", e.Canalizing), grip = Rules.SkillValue("grip", e.Grip);
			double weight = Math.Min(100, Rules.SkillValue("weight", e.AeroWeight) * 0.5 + Rules.SkillValue("weight", e.EngineWeight) * 0.3 + Rules.SkillValue("weight", e.TyreWeight) * 0.2);
			double b = Bends;
			double engSpeed = power * 85 * 0.7 / 1000, aeroSpeed = canal * (85 * 0.2 / 100);
			double engFactor = (100 - power * 100 / 1000 + 10) / 2 / 100;
			double aeroFactor = (-e.AeroReg >= 0 ? (canal + 10) : (100 - canal + 10)) / 2 / 100;
			double speed = 30 + engSpeed * (1 + e.EngineReg * engFactor * ((100 - b) / 100) / 50)
				+ aeroSpeed * (1 - e.AeroReg * aeroFactor / 50) + weight * 0.1 * 85 / 100;
			speed = Math.Min(115, speed);
			double acc = 5 + power * (9 * 0.3 / 1000) * (1 - e.EngineReg * engFactor * (b / 100) / 50) + canal * (9 * 0.6 / 100) + weight * 0.1 * 9 / 100;
			acc = Math.Min(14, acc);

			double straightMs = speed * 2.2 / 3.6;
			double bendMs = straightMs * (0.35 + 0.25 * grip / 100 + 0.15 * (acc - 5) / 9 + 0.1 * e.DriverLevel / 20.0 + e.TyresReg * 0.0005);
			double time = Length * (1 - b / 100) / straightMs + Length * (b / 100) / bendMs;

			time *= 1.03 - 0.03 * e.DriverLevel / 20.0;
			time *= 1 + 0.05 * (100 - e.CarCondition) / 100 + 0.03 * (100 - e.DriverCondition) / 100;
			if (!qualifying)
			{
				switch (e.Behaviour)
				{
					case 0: time *= 1.015; break;                                   // calm
					case 2: time *= 1 - 0.03 * b / 100; break;                      // curves
					case 3: time *= 1 - 0.03 * (100 - b) / 100; break;              // straights
					case 4: time *= 0.99; break;                                    // overtaking
				}
			}
			Random rnd = new Random(Seed(e.UserId, qualifying ? 0 : lap));
			time *= 1 + (rnd.NextDouble() - 0.5) * 0.02;
			return time;
		}

		/// <summary>ReqDataQualAndFirstLap: qualifying (fastest first decides the grid) and lap 1.</summary>
		public JsonObject Qualification(long now)
		{
			if (QualAt == 0)
			{
				foreach (Entrant e in Entrants) e.QualTime = Math.Round(LapTime(e, 0, true), 3);
				int pos = 1;
				foreach (Entrant e in Entrants.OrderBy(x => x.QualTime)) e.GridPosition = pos++;
				QualAt = now;
				StartAt = now + 12;
			}
			JsonArray qual = new JsonArray();
			foreach (Entrant e in Entrants.OrderBy(x => x.GridPosition))
				qual.Add(new JsonObject
				{
					["userid"] = e.UserId,
					["username"] = e.Nick,
					["drivername"] = e.DriverName,
					["driversurname"] = e.DriverSurname,
					["driverschool"] = e.School,
					["drivernation"] = e.Nation,
					["qualificationtime"] = e.QualTime,
					["livery"] = e.Livery?.DeepClone(),
				});
			return new JsonObject { ["qual"] = qual, ["lap"] = Lap(1).DeepClone() };
		}

		/// <summary>Seconds to the start: -1 until the qualifying was handed out.</summary>
		public int StartDelay(long now) { return QualAt == 0 ? -1 : (int)Math.Max(0, StartAt - now); }

		/// <summary>MLap for lap n; made once (with the bonuses and styles pending at that moment), then kept.</summary>
		public JsonObject Lap(int n)
		{
			n = Math.Max(1, Math.Min(Laps, n));
			JsonObject lap;
			if (laps.TryGetValue(n, out lap)) return lap;
			for (int k = 1; k < n; k++) Lap(k);   // earlier laps first, so bonuses land in order
			JsonArray vehicles = new JsonArray();
			JsonArray events = new JsonArray();
			foreach (Entrant e in Entrants)
			{
				Random rnd = new Random(Seed(e.UserId, n) ^ 0x5a5a);
				if (!e.IsUser && n > 1 && rnd.NextDouble() < 0.2)
				{
					e.Behaviour = rnd.Next(5);
					e.BehChanged = true;
				}
				double bonus = e.PendingBonus;
				if (!e.IsUser && n > 1 && rnd.NextDouble() < 0.15) bonus += Math.Round(0.5 + rnd.NextDouble(), 2);
				double time = Math.Round(Math.Max(1, LapTime(e, n, false) - bonus), 3);
				e.PendingBonus = 0;
				e.LapTimes.Add(time);
				bool activated = bonus != 0;
				vehicles.Add(new JsonObject
				{
					["time"] = time,
					["startPosition"] = e.GridPosition,
					["timeMillisec"] = (int)(time * 1000),
					["userId"] = e.UserId,
					["bonus"] = Math.Round(bonus, 3),
					["bonusActivated"] = activated,
					["behavior"] = e.Behaviour,
					["behChanged"] = e.BehChanged,
				});
				if (e.BehChanged || activated)
					events.Add(new JsonObject { ["driverName"] = e.DriverName + " " + e.DriverSurname, ["description"] = activated ? "bonus" : "behaviour" });
				e.BehChanged = false;
			}
			lap = new JsonObject { ["numLap"] = n, ["version"] = Version, ["lapEvents"] = events, ["vehiclesLap"] = vehicles };
			laps[n] = lap;
			return lap;
		}

		/// <summary>Makes the laps not yet made and sets the user's finishing position (by total time).</summary>
		public void Finish()
		{
			if (Finished) return;
			Lap(Laps);
			List<Entrant> order = Entrants.OrderBy(e => e.LapTimes.Take(Laps).Sum()).ToList();
			UserPosition = order.FindIndex(e => e.IsUser) + 1;
			Finished = true;
		}

		public Entrant User { get { return Entrants[0]; } }

		/// <summary>Car wear and driver fatigue of the race, by laps and the user's driving style.</summary>
		public double StyleWear()
		{
			switch (User.Behaviour) { case 0: return 0.7; case 2: case 3: return 1.1; case 4: return 1.3; default: return 1; }
		}
	}
}
