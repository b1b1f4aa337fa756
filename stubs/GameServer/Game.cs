// Stand-in for the game's server (not the real server): the actions the game posts (one per ServerRequest/Server
// call), answered from the users kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Game
	{
		// Error codes (errorCode of a refused packet). 1004/1005 are the game's "race expired" codes.
		public const int BadRequest = 1000, UnknownUser = 1001, WrongHash = 1002, NoMoney = 1003,
			RaceExpired = 1004, RaceStarted = 1005, NoCredits = 1006, NotAllowed = 1007, BadNick = 1009;

		readonly Dictionary<int, User> users = new Dictionary<int, User>();
		readonly Dictionary<string, Func<Request, User, long, JsonObject>> actions;
		/// <summary>Actions whose T is a value type: a refusal carries this default instead of null.</summary>
		readonly Dictionary<string, JsonNode> valueDefaults = new Dictionary<string, JsonNode>
		{
			{ "getRaceStartDelay", -1 }, { "sendDriverBehaviour", 0 }, { "sendMinigameResult", 0.0 }, { "sendOtherMinigameResult", 0.0 },
		};
		/// <summary>Actions that need no account.</summary>
		static readonly HashSet<string> open = new HashSet<string> { "checkAvailability", "getLeagueRanges", "getBuyableItems", "createUser" };
		readonly Random rnd = new Random();
		int nextUserId = 1;
		int nextRecordId = 1;
		readonly long leagueEpoch = Clock.Now();
		long leagueCycle;

		public Game()
		{
			actions = new Dictionary<string, Func<Request, User, long, JsonObject>>
			{
				// Server
				{ "checkAvailability", (r, u, now) => Packet.Ok("ok") },
				{ "getLeagueRanges", LeagueRanges },
				{ "getBuyableItems", (r, u, now) => Packet.Ok(BuyableItems()) },
				{ "createUser", CreateUser },
				{ "login", (r, u, now) => Packet.Ok(Shapes.User(u)) },
				{ "getStoreHouse", (r, u, now) => Packet.Ok(Shapes.StoreHouse(u, now)) },
				{ "getBuildings", (r, u, now) => Packet.Ok(Shapes.Buildings(u, now)) },
				{ "getUserLeague", UserLeague },
				{ "saveNotificationToken", SaveNotificationToken },
				// ServerRequest, in the order of the game's server calls
				{ "getLiveriesInStore", LiveriesInStore },
				{ "getUserRaceStatus", UserRaceStatus },
				{ "getUsersRaceQualification", RaceQualification },
				{ "getRaceStartDelay", RaceStartDelay },
				{ "getRaceUpdate", RaceUpdate },
				{ "sendDriverBehaviour", DriverBehaviour },
				{ "sendMinigameResult", MinigameResult },
				{ "sendOtherMinigameResult", MinigameResult },
				{ "sendStarsBonusResults", StarsBonus },
				{ "sendConfSubscribeUser", ConfSubscribe },
				{ "sendRepairCar", RepairCar },
				{ "sendImproveComponent", ImproveComponent },
				{ "sendSkipRepairCar", SkipRepairCar },
				{ "sendSkipImproveComponent", SkipImproveComponent },
				{ "sendSkipConditionDriver", SkipConditionDriver },
				{ "sendAcceptComponent", AcceptComponent },
				{ "sendAcceptRepairCar", AcceptRepairCar },
				{ "sendImproveBuilding", ImproveBuilding },
				{ "sendSkipImproveBuilding", SkipImproveBuilding },
				{ "sendAcceptBuilding", AcceptBuilding },
				{ "sendBuyDriver", BuyDriver },
				{ "sendSkipBuyDriver", SkipBuyDriver },
				{ "sendStartDriverTraining", StartTraining },
				{ "sendEndDriverTraining", EndTraining },
				{ "buyLivery", BuyLivery },
				{ "getLeague", League },
				{ "changeUsername", ChangeUsername },
				{ "sendFacebookInfo", FacebookInfo },
			};
		}

		/// <summary>One request: the account is checked (userId + userHash), due timers are settled, then the action runs.</summary>
		public JsonObject Handle(string action, Dictionary<string, string> form)
		{
			Func<Request, User, long, JsonObject> run;
			if (!actions.TryGetValue(action, out run)) return Packet.Fail(BadRequest, "unknown action " + action);
			Request r = new Request(form);
			long now = Clock.Now();
			JsonNode def;
			valueDefaults.TryGetValue(action, out def);
			SettleLeagues(now);
			User u = null;
			if (!open.Contains(action))
			{
				if (!users.TryGetValue(r.Int("userId", -1), out u)) return Packet.Fail(UnknownUser, "unknown user", def?.DeepClone());
				if (u.Hash != r.Str("userHash")) return Packet.Fail(WrongHash, "wrong hash", def?.DeepClone());
				Settle(u, now);
			}
			JsonObject reply = run(r, u, now);
			if (!(bool)reply["resultOp"] && reply["data"] == null && def != null) reply["data"] = def.DeepClone();
			return reply;
		}

		public IEnumerable<User> Users { get { return users.Values; } }
		/// <summary>The race room (RaceRoom.cs): it says whether a quick race's regulations may be confirmed.</summary>
		public RaceRoom Room;

		JsonObject Fail(int code, string msg) { return Packet.Fail(code, msg); }

		// ---------------------------------------------------------------- timers

		/// <summary>Jobs whose time is up are done, whether or not the game sent its accept call.</summary>
		static void Settle(User u, long now)
		{
			foreach (Component c in u.Car)
				if (c.UpgradeTo != null && c.UpgradeEnd <= now) FinishUpgrade(c);
			if (u.RepairEnd > 0 && u.RepairEnd <= now) FinishRepair(u);
			foreach (Building b in u.Buildings.Values)
				if (b.UpgradeEnd > 0 && b.UpgradeEnd <= now) FinishBuilding(b);
			if (u.Hiring != null && u.HiringEnd <= now) FinishHiring(u, now);
		}

		static void FinishUpgrade(Component c)
		{
			foreach (KeyValuePair<string, int> s in c.UpgradeTo) c.Skills[s.Key] = s.Value;
			c.UpgradeTo = null;
			c.UpgradeEnd = 0;
			c.UpgradeDuration = 0;
		}

		static void FinishRepair(User u)
		{
			foreach (Component c in u.Car) c.Condition = 100;
			u.RepairEnd = 0;
			u.RepairDuration = 0;
			u.RepairStart.Clear();
		}

		static void FinishBuilding(Building b)
		{
			b.Level = Math.Min(5, b.Level + 1);
			b.UpgradeEnd = 0;
			b.UpgradeDuration = 0;
		}

		static void FinishHiring(User u, long now)
		{
			u.Driver = u.Hiring;
			u.Driver.SetCondition(100, now);
			u.Hiring = null;
			u.HiringEnd = 0;
			u.HiringDuration = 0;
		}

		/// <summary>A component's condition while the car is repaired rises from where it started to 100 (as MHandyMan shows it).</summary>
		public static double RepairingCondition(User u, Component c, long now)
		{
			if (u.RepairEnd <= 0 || u.RepairDuration <= 0) return c.Condition;
			double start;
			if (!u.RepairStart.TryGetValue(c.Type, out start)) return c.Condition;
			double done = Math.Min(1, Math.Max(0, 1 - (u.RepairEnd - now) / (double)u.RepairDuration));
			return start + (100 - start) * done;
		}

		/// <summary>League reset: every period the top three of each league win money and credits (kept as prizes to show).</summary>
		void SettleLeagues(long now)
		{
			long cycle = (now - leagueEpoch) / Rules.LeaguePeriod;
			for (; leagueCycle < cycle; leagueCycle++)
			{
				int[] money = { 10000, 5000, 2500 }, credits = { 10, 5, 2 };
				foreach (IGrouping<int, User> league in users.Values.GroupBy(x => x.League))
				{
					int pos = 0;
					foreach (User w in league.OrderByDescending(x => x.TurboPoints).ThenBy(x => x.Id).Take(3))
					{
						w.Money += money[pos];
						w.Credits += credits[pos];
						w.Prizes.Add(Shapes.Prize(0, money[pos], pos + 1, league.Key));
						w.Prizes.Add(Shapes.Prize(1, credits[pos], pos + 1, league.Key));
						pos++;
					}
				}
			}
		}

		int SecondsToLeagueReset(long now) { return (int)(Rules.LeaguePeriod - (now - leagueEpoch) % Rules.LeaguePeriod); }

		static JsonObject WithUser(string key, JsonNode value, User u)
		{
			return Packet.Ok(new JsonObject { [key] = value, ["user"] = Shapes.User(u) });
		}

		// ---------------------------------------------------------------- start of the game

		JsonObject LeagueRanges(Request r, User u, long now)
		{
			JsonArray list = new JsonArray();
			for (int i = 0; i < Rules.Leagues.Length; i++)
				list.Add(new JsonObject { ["num"] = i, ["min"] = Rules.Leagues[i][0], ["max"] = Rules.Leagues[i][1] });
			return Packet.Ok(list);
		}

		/// <summary>The store's packs (bought through the platform's billing; the server only lists them).</summary>
		static JsonArray BuyableItems()
		{
			JsonArray items = new JsonArray();
			object[][] packs =
			{
				new object[] { "credits_small", "credits", 50, "0.99" }, new object[] { "credits_medium", "credits", 150, "2.49" },
				new object[] { "credits_large", "credits", 500, "6.99" }, new object[] { "money_small", "money", 25000, "0.99" },
				new object[] { "money_medium", "money", 80000, "2.49" }, new object[] { "money_large", "money", 300000, "6.99" },
			};
			foreach (object[] p in packs)
				items.Add(new JsonObject { ["sku"] = (string)p[0], ["type"] = (string)p[1], ["amount"] = (int)p[2], ["price"] = (string)p[3] });
			return items;
		}

		static readonly string[] Names = { "Alex", "Marco", "Sam", "Yuki", "Leo", "Mia", "Noah", "Eva" };
		static readonly string[] Surnames = { "Walker", "Ferri", "Lopez", "Tanaka", "Meyer", "Laurent", "Reed", "Volkov" };
		static readonly string[] Nations = { "ar", "be", "br", "ca", "de", "es", "fr", "ie", "it", "nl", "pl", "pt", "ru", "uk", "us" };

		JsonObject CreateUser(Request r, User none, long now)
		{
			User u = new User
			{
				Id = nextUserId++,
				Hash = Guid.NewGuid().ToString("N"),
				Money = Rules.StartMoney,
				Credits = Rules.StartCredits,
			};
			u.Nick = "Player" + u.Id;
			u.Driver = new Driver
			{
				Id = nextRecordId++,
				Name = Names[rnd.Next(Names.Length)],
				Surname = Surnames[rnd.Next(Surnames.Length)],
				Nation = Nations[rnd.Next(Nations.Length)],
				Age = 24 + rnd.Next(4),
				School = 0,
				StartSchool = 0,
			};
			u.Driver.ResetSessions();
			foreach (string t in Rules.CompTypes)
			{
				Component c = new Component { Type = t, Id = nextRecordId++ };
				foreach (string s in Rules.SkillNames(t)) c.Skills[s] = 1;
				u.Components[t] = c;
			}
			foreach (string t in Rules.BuildingTypes) u.Buildings[t] = new Building { Type = t, Id = nextRecordId++ };
			users[u.Id] = u;
			return Packet.Ok(Shapes.User(u));
		}

		/// <summary>The user with league, turbo points and the prizes not yet shown (handed out once).</summary>
		JsonObject UserLeague(Request r, User u, long now)
		{
			JsonObject reply = Packet.Ok(Shapes.User(u));
			u.Prizes.Clear();
			return reply;
		}

		JsonObject SaveNotificationToken(Request r, User u, long now)
		{
			string token = r.Str("token"), device = r.Str("deviceId") ?? string.Empty;
			if (string.IsNullOrEmpty(token)) return Fail(BadRequest, "no token");
			u.PushTokens[device] = token;
			if (device.Length > 0 && !u.DevicesIds.Contains(device)) u.DevicesIds.Add(device);
			return Packet.Ok("ok");
		}

		JsonObject LiveriesInStore(Request r, User u, long now)
		{
			JsonArray list = new JsonArray();
			foreach (Livery l in Livery.Store) list.Add(Shapes.Livery(l, u.OwnedLiveries.Contains(l.Id)));
			return Packet.Ok(list);
		}

		// ---------------------------------------------------------------- race

		JsonObject UserRaceStatus(Request r, User u, long now)
		{
			Race race = u.Race;
			if (race != null && race.QualAt > 0 && !race.Finished)
			{
				race.Finish();
				Reward(u, race, now);
			}
			return Packet.Ok(Shapes.User(u));
		}

		/// <summary>Money, experience, turbo points and credits by finishing position; car wear and driver fatigue.</summary>
		void Reward(User u, Race race, long now)
		{
			int p = race.UserPosition;
			int money, xp, tp, credits;
			if (race.Type == 1)
			{
				bool won = p == 1;
				money = won ? 2500 : 500; xp = won ? 200 : 60; tp = won ? 20 : 0; credits = won ? 1 : 0;
			}
			else
			{
				int[] m = { 3000, 2000, 1500, 1000, 600 }, x = { 250, 180, 140, 110, 80 }, t = { 40, 25, 15, 8, 3 };
				int i = Math.Min(p, m.Length) - 1;
				money = m[i]; xp = x[i]; tp = t[i]; credits = p == 1 ? 2 : p == 2 ? 1 : 0;
			}
			u.Money += money;
			u.Credits += credits;
			u.Score += xp;
			u.Level = Rules.LevelOf(u.Score);
			u.TurboPoints += tp;
			u.League = Rules.LeagueOf(u.TurboPoints);
			if (p == 1) u.Victories++;

			double wear = race.StyleWear();
			double carWear = Math.Max(0, (6 + 2 * race.Laps) * wear - race.CarBonus);
			double driverWear = Math.Max(0, (8 + 2 * race.Laps) * wear - race.DriverBonus);
			foreach (Component c in u.Car)
			{
				c.Condition = Math.Max(0, Math.Min(100, RepairingCondition(u, c, now) - carWear));
				if (u.RepairStart.ContainsKey(c.Type)) u.RepairStart[c.Type] = c.Condition;
			}
			u.Driver.SetCondition(u.Driver.Condition(now) - driverWear, now);
		}

		JsonObject RaceQualification(Request r, User u, long now)
		{
			if (u.Race == null || u.Race.Finished) return Fail(RaceExpired, "no race");
			return Packet.Ok(u.Race.Qualification(now));
		}

		JsonObject RaceStartDelay(Request r, User u, long now)
		{
			if (u.Race == null || u.Race.Finished) return Fail(RaceExpired, "no race");
			return Packet.Ok(u.Race.StartDelay(now));
		}

		JsonObject RaceUpdate(Request r, User u, long now)
		{
			Race race = u.Race;
			if (race == null || race.Id != r.Str("raceId") || race.QualAt == 0) return Fail(RaceExpired, "no such race");
			return Packet.Ok(new JsonArray(race.Lap(r.Int("lap", 1)).DeepClone()));
		}

		JsonObject DriverBehaviour(Request r, User u, long now)
		{
			if (u.Race == null || u.Race.Finished) return Fail(RaceExpired, "no race");
			int beh = Math.Max(0, Math.Min(4, r.Int("behaviour", 1)));
			if (beh != u.Race.User.Behaviour)
			{
				u.Race.User.Behaviour = beh;
				u.Race.User.BehChanged = true;
				u.Race.Version++;
			}
			return Packet.Ok(beh);
		}

		/// <summary>
		/// Mini-game results of the user's race: "lap" (timing game: up to 1.5 s off the next lap), "Condition" /
		/// "DriverCondition" (bonus × 2 condition points back after the race), "time" (curve game: its bonus in ms,
		/// positive = time lost), "condition" (regulation dial: its score, matches - 1, × 2 car condition points). Returns the
		/// seconds or points granted.
		/// </summary>
		JsonObject MinigameResult(Request r, User u, long now)
		{
			Race race = u.Race;
			if (race == null || race.Finished) return Fail(RaceExpired, "no race");
			string game = r.Str("game", string.Empty);
			double granted;
			switch (game)
			{
				case "lap":
					double max = r.Num("maxScore");
					granted = max > 0 ? Math.Round(1.5 * Math.Max(0, Math.Min(1, r.Num("score") / max)), 3) : 0;
					race.User.PendingBonus += granted;
					break;
				case "Condition":
					granted = 2 * r.Int("bonus");
					race.CarBonus += granted;
					break;
				case "DriverCondition":
					granted = 2 * r.Int("bonus");
					race.DriverBonus += granted;
					break;
				case "condition":
					granted = 2 * r.Num("score");
					race.CarBonus += granted;
					break;
				case "time":
					granted = Math.Round(-r.Num("bonus") / 1000, 3);
					race.User.PendingBonus += granted;
					break;
				default:
					return Fail(BadRequest, "unknown mini-game " + game);
			}
			race.Version++;
			return Packet.Ok(granted);
		}

		/// <summary>Five stars in the results panel: a bonus once per race when the score is within the tolerance of the maximum.</summary>
		JsonObject StarsBonus(Request r, User u, long now)
		{
			Race race = u.Race;
			int max = r.Int("maxPossibleScore"), score = r.Int("userScore"), tolerance = r.Int("tolerance");
			if (race == null || !race.Finished || race.StarsBonusGiven) return Fail(NotAllowed, "no finished race");
			if (max <= 0 || score + tolerance < max) return Fail(NotAllowed, "not enough stars");
			race.StarsBonusGiven = true;
			u.Money += 500 + 100 * race.Laps;
			u.Score += 50;
			u.Level = Rules.LevelOf(u.Score);
			return Packet.Ok(Shapes.User(u));
		}

		/// <summary>
		/// The user confirms the regulations for the race joined in the race room: the race is made here with the user
		/// and CPU entrants (one for a duel, four otherwise), on the track and laps the game sends.
		/// </summary>
		JsonObject ConfSubscribe(Request r, User u, long now)
		{
			string id = r.Str("raceId");
			if (string.IsNullOrEmpty(id)) return Fail(RaceExpired, "no race id");
			if (u.Race != null && u.Race.Id == id) return Fail(u.Race.QualAt > 0 ? RaceStarted : RaceExpired, "race already confirmed");
			int refusal = r.Int("raceType", 0) == 1 || Room == null ? 0 : Room.Refusal(id, u.Id);
			if (refusal != 0) return Fail(refusal, "race not open for regulations");
			Race race = new Race
			{
				Id = id,
				Type = r.Int("raceType", 0) == 1 ? 1 : 0,
				TrackId = r.Int("trackId", 1),
				Length = Math.Max(500, r.Num("length", 4000)),
				Bends = Math.Max(0, Math.Min(100, r.Int("bends", 50))),
				Laps = Math.Max(1, r.Int("laps", 3)),
			};
			Entrant me = Race.UserEntrant(u, now);
			JsonNode reg = r.Json("reg");
			if (reg is JsonObject)
			{
				me.AeroReg = Clamp(reg["aerodynamic_reg"], -50, 50);
				me.EngineReg = Clamp(reg["engine_reg"], -50, 50);
				me.TyresReg = Clamp(reg["tyres_reg"], -50, 50);
				me.Behaviour = Clamp(reg["driver_beh"], 0, 4);
			}
			int liveryId = r.Int("liveryId", -1), color = r.Int("liveryColor", -1);
			Livery owned = Livery.Store.FirstOrDefault(l => l.Id == liveryId && u.OwnedLiveries.Contains(l.Id));
			me.Livery = owned != null ? Shapes.Livery(owned, true, color)
				: new JsonObject { ["id"] = liveryId, ["model"] = r.Int("liveryModel", -1), ["texture"] = r.Int("liveryTexture", -1), ["palette"] = new JsonArray(), ["selectedColorIndex"] = color };
			race.Entrants.Add(me);
			race.AddCpu(race.Type == 1 ? 1 : 4, r.Str("opponent"), new Random(id.GetHashCode() ^ u.Id));
			u.Race = race;
			return Packet.Ok("ok");
		}

		static int Clamp(JsonNode n, int lo, int hi)
		{
			int v = 0;
			try { if (n != null) v = (int)Math.Round(n.GetValue<double>()); } catch (Exception) { }
			return Math.Max(lo, Math.Min(hi, v));
		}

		// ---------------------------------------------------------------- garage

		JsonObject RepairCar(Request r, User u, long now)
		{
			if (u.RepairEnd > 0) return Fail(NotAllowed, "already repairing");
			if (u.Car.All(c => c.Condition >= 100)) return Fail(NotAllowed, "nothing to repair");
			int cost = Rules.RepairCost(u);
			if (cost > u.Money) return Fail(NoMoney, "not enough money");
			u.Money -= cost;
			u.RepairStart.Clear();
			foreach (Component c in u.Car) u.RepairStart[c.Type] = c.Condition;
			u.RepairDuration = Math.Max(1, Rules.RepairTime(u.Car.Select(c => c.Condition)));
			u.RepairEnd = now + u.RepairDuration;
			return WithUser("car", new JsonObject { ["deltaTimeReg"] = u.RepairDuration, ["durationReg"] = u.RepairDuration }, u);
		}

		JsonObject ImproveComponent(Request r, User u, long now)
		{
			Component c;
			if (!u.Components.TryGetValue(r.Str("type", string.Empty), out c)) return Fail(BadRequest, "unknown component");
			if (c.UpgradeTo != null) return Fail(NotAllowed, "already upgrading");
			if (u.Buildings["QRGarage"].UpgradeEnd > 0) return Fail(NotAllowed, "garage is being upgraded");
			JsonObject wanted = r.Json("skills") as JsonObject;
			if (wanted == null) return Fail(BadRequest, "no skills");
			Dictionary<string, int> to = new Dictionary<string, int>(c.Skills);
			foreach (KeyValuePair<string, JsonNode> s in wanted)
				if (to.ContainsKey(s.Key)) to[s.Key] = Math.Max(c.Skills[s.Key], Math.Min(20, Clamp(s.Value, 1, 20)));
			if (to.All(s => s.Value == c.Skills[s.Key])) return Fail(NotAllowed, "nothing to upgrade");
			if (Component.Level(to) > Rules.MaxComponentLevel(u.Buildings["QRGarage"].Level)) return Fail(NotAllowed, "garage level too low");
			int cost = Rules.UpgradeCost(c, to);
			if (cost > u.Money) return Fail(NoMoney, "not enough money");
			u.Money -= cost;
			c.UpgradeTo = to;
			c.UpgradeDuration = Math.Max(1, Rules.UpgradeTime(c, to));
			c.UpgradeEnd = now + c.UpgradeDuration;
			return WithUser("component", Shapes.Component(u, c, now, true), u);
		}

		JsonObject SkipRepairCar(Request r, User u, long now)
		{
			if (u.RepairEnd <= 0) return Fail(NotAllowed, "not repairing");
			int cost = Rules.RepairSkipCost(u.Car.Select(c => RepairingCondition(u, c, now)));
			if (cost > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= cost;
			FinishRepair(u);
			return Packet.Ok(Shapes.User(u));
		}

		JsonObject SkipImproveComponent(Request r, User u, long now)
		{
			Component c;
			if (!u.Components.TryGetValue(r.Str("type", string.Empty), out c)) return Fail(BadRequest, "unknown component");
			if (c.UpgradeTo == null) return Fail(NotAllowed, "not upgrading");
			int cost = Rules.SkipCost(c.UpgradeEnd - now, 240);
			if (cost > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= cost;
			FinishUpgrade(c);
			return Packet.Ok(Shapes.User(u));
		}

		JsonObject SkipConditionDriver(Request r, User u, long now)
		{
			double condition = u.Driver.Condition(now);
			if (condition >= 100) return Fail(NotAllowed, "driver already rested");
			int cost = Rules.EnergySkipCost(condition);
			if (cost > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= cost;
			u.Driver.SetCondition(100, now);
			return Packet.Ok(Shapes.User(u));
		}

		/// <summary>Accept calls come when the game's own timer ends: a few seconds early still count.</summary>
		const int AcceptSlack = 5;

		JsonObject AcceptComponent(Request r, User u, long now)
		{
			Component c;
			if (!u.Components.TryGetValue(r.Str("type", string.Empty), out c)) return Fail(BadRequest, "unknown component");
			if (c.UpgradeTo != null)
			{
				if (c.UpgradeEnd - now > AcceptSlack) return Fail(NotAllowed, "upgrade not finished");
				FinishUpgrade(c);
			}
			return Packet.Ok(Shapes.User(u));
		}

		JsonObject AcceptRepairCar(Request r, User u, long now)
		{
			if (u.RepairEnd > 0)
			{
				if (u.RepairEnd - now > AcceptSlack) return Fail(NotAllowed, "repair not finished");
				FinishRepair(u);
			}
			return Packet.Ok(Shapes.User(u));
		}

		// ---------------------------------------------------------------- buildings

		JsonObject ImproveBuilding(Request r, User u, long now)
		{
			Building b;
			if (!u.Buildings.TryGetValue(r.Str("type", string.Empty), out b)) return Fail(BadRequest, "unknown building");
			if (b.UpgradeEnd > 0) return Fail(NotAllowed, "already upgrading");
			if (b.Level >= 5) return Fail(NotAllowed, "top level");
			int cost = Rules.BuildingCost(b.Level);
			if (cost > u.Money) return Fail(NoMoney, "not enough money");
			u.Money -= cost;
			b.UpgradeDuration = Math.Max(1, Rules.BuildingTime(b.Level));
			b.UpgradeEnd = now + b.UpgradeDuration;
			return WithUser("structure", Shapes.Building(b, now), u);
		}

		JsonObject SkipImproveBuilding(Request r, User u, long now)
		{
			Building b;
			if (!u.Buildings.TryGetValue(r.Str("type", string.Empty), out b)) return Fail(BadRequest, "unknown building");
			if (b.UpgradeEnd <= 0) return Fail(NotAllowed, "not upgrading");
			int cost = Rules.SkipCost(b.UpgradeEnd - now, 280);
			if (cost > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= cost;
			FinishBuilding(b);
			return Packet.Ok(Shapes.User(u));
		}

		JsonObject AcceptBuilding(Request r, User u, long now)
		{
			Building b;
			if (!u.Buildings.TryGetValue(r.Str("type", string.Empty), out b)) return Fail(BadRequest, "unknown building");
			if (b.UpgradeEnd > 0)
			{
				if (b.UpgradeEnd - now > AcceptSlack) return Fail(NotAllowed, "upgrade not finished");
				FinishBuilding(b);
			}
			return Packet.Ok(Shapes.User(u));
		}

		// ---------------------------------------------------------------- drivers

		/// <summary>Hiring the candidate the game proposed: paid now, the candidate becomes the driver when the search ends.</summary>
		JsonObject BuyDriver(Request r, User u, long now)
		{
			if (u.Hiring != null) return Fail(NotAllowed, "already hiring");
			int level = Math.Max(1, Math.Min(20, r.Int("level", 1)));
			int price = Rules.HiringPrice(level);
			if (price > u.Money) return Fail(NoMoney, "not enough money");
			u.Money -= price;
			Driver d = new Driver
			{
				Id = nextRecordId++,
				Name = r.Str("name", "name"),
				Surname = r.Str("surname", "surname"),
				Nation = r.Str("nation", "uk"),
				Sex = r.Str("sex", "m"),
				Level = level,
				Age = r.Int("age", 25),
				School = Math.Max(0, Math.Min(3, r.Int("school", 0))),
				StartSchool = Math.Max(0, Math.Min(3, r.Int("startSchool", r.Int("school", 0)))),
			};
			d.ResetSessions();
			u.Hiring = d;
			u.HiringDuration = Math.Max(1, Rules.HiringTime(level));
			u.HiringEnd = now + u.HiringDuration;
			return WithUser("driver", Shapes.Driver(d, now, u.HiringDuration, u.HiringDuration, true), u);
		}

		JsonObject SkipBuyDriver(Request r, User u, long now)
		{
			if (u.Hiring == null) return Fail(NotAllowed, "not hiring");
			int cost = Rules.HiringSkipCost(u.HiringEnd - now);
			if (cost > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= cost;
			FinishHiring(u, now);
			return Packet.Ok(Shapes.User(u));
		}

		static string SessionName(Request r)
		{
			string t = r.Str("type", string.Empty);
			int i;
			if (int.TryParse(t, out i) && i >= 1 && i <= 3) return Rules.SessionTypes[i - 1];
			return Rules.SessionTypes.FirstOrDefault(s => s.Equals(t, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A training session costs 10 energy; refused when the driver is tired (≤ 20) or the gym caps the next level.</summary>
		JsonObject StartTraining(Request r, User u, long now)
		{
			if (SessionName(r) == null) return Fail(BadRequest, "unknown session");
			Driver d = u.Driver;
			double condition = d.Condition(now);
			if (condition <= 20) return Fail(NotAllowed, "driver too tired");
			if (d.Level + 1 > Rules.MaxDriverLevel(u.Buildings["QRGymDrivers"].Level) || d.Level >= d.MaxLevel) return Fail(NotAllowed, "gym level too low");
			d.SetCondition(condition - 10, now);
			u.Training = true;
			return Packet.Ok(Shapes.Driver(d, now));
		}

		/// <summary>A passed session counts; all sessions done = the driver's next level. 40 experience a session.</summary>
		JsonObject EndTraining(Request r, User u, long now)
		{
			string type = SessionName(r);
			if (type == null) return Fail(BadRequest, "unknown session");
			if (!u.Training) return Fail(NotAllowed, "no training started");
			u.Training = false;
			Driver d = u.Driver;
			int[] s = d.Sessions[type];
			s[1] = Math.Min(s[0], s[1] + 1);
			if (d.Sessions.Values.All(x => x[1] >= x[0]) && d.Level < d.MaxLevel)
			{
				d.Level++;
				d.ResetSessions();
			}
			u.Score += 40;
			u.Level = Rules.LevelOf(u.Score);
			return WithUser("driver", Shapes.Driver(d, now), u);
		}

		// ---------------------------------------------------------------- liveries, leagues, profile

		JsonObject BuyLivery(Request r, User u, long now)
		{
			int id = r.Int("liveryId", -1);
			Livery l = Livery.Store.FirstOrDefault(x => x.Id == id);
			if (l == null) return Fail(BadRequest, "unknown livery");
			if (u.OwnedLiveries.Contains(id)) return Fail(NotAllowed, "already owned");
			if (l.LeagueLimit != -1 && l.LeagueLimit < u.League) return Fail(NotAllowed, "league too low");
			if (l.Price > u.Credits) return Fail(NoCredits, "not enough credits");
			u.Credits -= l.Price;
			u.OwnedLiveries.Add(id);
			return Packet.Ok(Shapes.User(u));
		}

		/// <summary>LeagueRequest: the league's users by turbo points (top ten and the caller's neighbours when long) and the reset timer.</summary>
		JsonObject League(Request r, User u, long now)
		{
			int league = r.Int("leagueId", u.League);
			List<User> ranked = users.Values.Where(x => x.League == league).OrderByDescending(x => x.TurboPoints).ThenBy(x => x.Id).ToList();
			int mine = ranked.IndexOf(u);
			JsonArray list = new JsonArray();
			for (int i = 0; i < ranked.Count; i++)
			{
				if (ranked.Count > 20 && i >= 10 && Math.Abs(i - mine) > 2) continue;
				list.Add(new JsonObject { ["userid"] = ranked[i].Id, ["username"] = ranked[i].Nick, ["position"] = i + 1, ["leagueId"] = league, ["score"] = ranked[i].TurboPoints });
			}
			return Packet.Ok(new JsonObject { ["deltaTime"] = SecondsToLeagueReset(now), ["duration"] = Rules.LeaguePeriod, ["list"] = list });
		}

		JsonObject ChangeUsername(Request r, User u, long now)
		{
			string nick = (r.Str("nick") ?? string.Empty).Trim();
			if (nick.Length == 0) return Fail(BadNick, "empty nick");
			if (users.Values.Any(x => x != u && string.Equals(x.Nick, nick, StringComparison.OrdinalIgnoreCase))) return Fail(BadNick, "nick taken");
			u.Nick = nick;
			return Packet.Ok(nick);
		}

		/// <summary>Facebook data kept on the account; a Facebook id already on another account answers with that account.</summary>
		JsonObject FacebookInfo(Request r, User u, long now)
		{
			string fb = r.Str("facebookId", string.Empty);
			if (fb.Length == 0) return Fail(BadRequest, "no facebook id");
			User other = users.Values.FirstOrDefault(x => x != u && x.FacebookId == fb);
			if (other != null) return Packet.Ok(Shapes.User(other));
			u.FacebookId = fb;
			u.RealName = r.Str("realName", u.RealName);
			u.Email = r.Str("email", u.Email);
			u.Gender = r.Str("gender", u.Gender);
			u.Locale = r.Str("locale", u.Locale);
			u.HasLiked = r.Bool("hasLiked", u.HasLiked);
			return Packet.Ok(Shapes.User(u));
		}
	}
}
