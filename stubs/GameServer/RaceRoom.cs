// Stand-in for the game's server (not the real server): the race room - a TCP listener on the settings file's socket
// port where users wait on a track for the next race, in text lines "COMMAND " + JSON (the game's socket class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// SUBSCRIBE {"user","city","cList"} (cList: the user's own car) puts the user in the waiting race of that track (city = track id), a new one when
	/// none waits there or it is full; SUBSCRIBED to the user and NEW_USER_SUB to the others carry ServerPacket
	/// &lt;MRaceAndUsers&gt; (the users, and the race with its seconds to the start). UNSUBSCRIBE (or a closed connection)
	/// takes the user out of a waiting race: UNSUBSCRIBED to the user, UNSUBSCRIBED_USER (same packet) to the others.
	/// StartDelay seconds after its first subscriber a race starts: CHANGE_STATUS_RACE {"race"} to its users, who then
	/// confirm their regulations over HTTP within the race's deltaAssembly (Game.ConfSubscribe asks Refusal); with fewer
	/// than MinUsers it is aborted instead: ABORTED {"race"}. A bad line gets ERROR {"errorCode"}; a SUBSCRIBE to a race
	/// that starts within ClosingMs gets ERROR RoomClosing (the game subscribes again a second later). Rooms change only under the Game's lock, as the HTTP requests do.
	/// </summary>
	public sealed class RaceRoom : IDisposable
	{
		/// <summary>Seconds from a race's first subscriber to its start (tests shorten it).</summary>
		public static int StartDelay = 30;
		public const int MaxUsers = 5;
		/// <summary>Users a race needs at its start (tests raise it).</summary>
		public static int MinUsers = 1;
		/// <summary>The race room's own errorCode: the track's race is about to start, subscribe again.</summary>
		public const int RoomClosing = 1008, ClosingMs = 1000;
		/// <summary>Seconds for the regulations after the start (the race's deltaAssembly), and slack for the request's trip.</summary>
		public const int Assembly = 30, AssemblySlack = 15;
		/// <summary>Seconds after its start that a race is kept.</summary>
		const int Kept = 600;

		sealed class Conn
		{
			public TcpClient Tcp;
			public StreamWriter Out;
		}

		sealed class Member
		{
			public int UserId;
			public Conn Conn;
		}

		sealed class RoomRace
		{
			public string Id, City;
			public int TrackId;
			public long StartAt, StartedAt;   // milliseconds
			public bool Started;
			public List<Member> Members = new List<Member>();
		}

		/// <summary>The game's track catalogue (src/Tracks.cs): name key, length (m), bends (%), laps, fake timing.</summary>
		static readonly Dictionary<int, object[]> Tracks = new Dictionary<int, object[]>
		{
			{ 0, new object[] { "track.tutorial.name", 2100, 35, 2, 40 } },
			{ 1, new object[] { "track.rome.name", 4200, 55, 3, 40 } },
			{ 2, new object[] { "track.london.name", 3900, 45, 3, 38 } },
			{ 3, new object[] { "track.paris.name", 4400, 60, 4, 42 } },
			{ 4, new object[] { "track.berlin.name", 5000, 40, 4, 44 } },
			{ 5, new object[] { "track.rio.name", 4600, 65, 4, 43 } },
			{ 6, new object[] { "track.buenosaires.name", 4300, 50, 5, 41 } },
			{ 7, new object[] { "track.saopaulo.name", 4800, 70, 5, 45 } },
		};
		static readonly object[] OtherTrack = { "track.unknown.name", 4000, 50, 3, 40 };

		readonly Game game;
		readonly TcpListener listener;
		readonly Thread acceptThread, clockThread;
		volatile bool running = true;
		readonly List<Conn> conns = new List<Conn>();
		/// <summary>Races by id (waiting and started), and the race waiting on each city.</summary>
		readonly Dictionary<string, RoomRace> races = new Dictionary<string, RoomRace>();
		readonly Dictionary<string, RoomRace> waiting = new Dictionary<string, RoomRace>();
		int nextRace = 1;

		public RaceRoom(Game game)
		{
			this.game = game;
			listener = new TcpListener(IPAddress.Loopback, Settings.SocketPort());
			listener.Start();
			acceptThread = new Thread(Accept) { IsBackground = true, Name = "RaceRoom" };
			acceptThread.Start();
			clockThread = new Thread(Tick) { IsBackground = true, Name = "RaceRoom clock" };
			clockThread.Start();
		}

		static long Ms() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		/// <summary>
		/// 0 when the user may confirm the regulations of the race now; else the errorCode: RaceExpired (unknown race, gone,
		/// or not the user's), NotAllowed (not started yet), RaceStarted (the regulations time is over).
		/// </summary>
		public int Refusal(string raceId, int userId)
		{
			lock (game)
			{
				RoomRace race;
				if (raceId == null || !races.TryGetValue(raceId, out race) || !race.Members.Any(m => m.UserId == userId)) return Game.RaceExpired;
				if (!race.Started) return Game.NotAllowed;
				if (Ms() - race.StartedAt > (Assembly + AssemblySlack) * 1000L) return Game.RaceStarted;
				return 0;
			}
		}

		// ---------------------------------------------------------------- connections

		void Accept()
		{
			while (running)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); }
				catch (Exception) { if (!running) return; continue; }
				Conn c = new Conn { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true } };
				lock (game) conns.Add(c);
				new Thread(() => Read(c)) { IsBackground = true, Name = "RaceRoom connection" }.Start();
			}
		}

		void Read(Conn c)
		{
			try
			{
				StreamReader lines = new StreamReader(c.Tcp.GetStream(), new UTF8Encoding(false));
				string line;
				while ((line = lines.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0) continue;
					try { Handle(c, line); }
					catch (Exception e) { Console.Error.WriteLine("RaceRoom: " + line + ": " + e); }
				}
			}
			catch (Exception) { }
			lock (game)
			{
				conns.Remove(c);
				foreach (RoomRace race in waiting.Values.ToList())
					foreach (Member m in race.Members.Where(x => x.Conn == c).ToList()) Leave(race, m);
			}
			c.Tcp.Close();
		}

		void Send(Conn c, string command, JsonNode payload)
		{
			try { c.Out.WriteLine(command + " " + payload.ToJsonString()); }
			catch (Exception) { }   // gone: its reader ends and takes the user out
		}

		void Error(Conn c, int code)
		{
			Send(c, "ERROR", new JsonObject { ["errorCode"] = code });
		}

		// ---------------------------------------------------------------- commands

		void Handle(Conn c, string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			JsonObject args = null;
			try { args = JsonNode.Parse(space < 0 ? "{}" : line.Substring(space + 1)) as JsonObject; }
			catch (JsonException) { }
			lock (game)
			{
				if (args == null) Error(c, Game.BadRequest);
				else if (command == "SUBSCRIBE") Subscribe(c, args);
				else if (command == "UNSUBSCRIBE") Unsubscribe(c, args);
				else Error(c, Game.BadRequest);
			}
		}

		void Subscribe(Conn c, JsonObject args)
		{
			int userId = Int(args["user"]), trackId;
			string city = Str(args["city"]);
			User user = game.Users.FirstOrDefault(u => u.Id == userId);
			if (user == null) { Error(c, Game.UnknownUser); return; }
			// cList: the car the user races (its components and driver).
			JsonObject car = args["cList"] as JsonObject;
			bool own = car != null && Int(car["driver_id"]) == user.Driver.Id
				&& new[] { "aero_id", "engine_id", "tyres_id" }.All(k => user.Car.Any(x => x.Id == Int(car[k])));
			if (!own || !int.TryParse(city, out trackId)) { Error(c, Game.BadRequest); return; }
			// One waiting race per user: another track's, or this one's from an earlier connection, is left first.
			foreach (RoomRace r in waiting.Values.ToList())
				foreach (Member m in r.Members.Where(x => x.UserId == userId).ToList()) Leave(r, m);
			RoomRace race;
			if (waiting.TryGetValue(city, out race) && race.StartAt - Ms() <= ClosingMs) { Error(c, RoomClosing); return; }
			if (race == null || race.Members.Count >= MaxUsers)
			{
				race = new RoomRace { Id = "race" + nextRace++, City = city, TrackId = trackId, StartAt = Ms() + StartDelay * 1000L };
				waiting[city] = race;
				races[race.Id] = race;
			}
			race.Members.Add(new Member { UserId = userId, Conn = c });
			JsonObject packet = Packet.Ok(RaceAndUsers(race));
			Send(c, "SUBSCRIBED", packet);
			foreach (Member m in race.Members.Where(x => x.Conn != c)) Send(m.Conn, "NEW_USER_SUB", packet);
		}

		void Unsubscribe(Conn c, JsonObject args)
		{
			int userId = Int(args["user"]);
			foreach (RoomRace r in waiting.Values.ToList())
				foreach (Member m in r.Members.Where(x => x.UserId == userId).ToList()) Leave(r, m);
			Send(c, "UNSUBSCRIBED", Packet.Ok(new JsonObject { ["race"] = Str(args["race"]) }));
		}

		/// <summary>Takes a member out of a waiting race; an emptied race is dropped.</summary>
		void Leave(RoomRace race, Member m)
		{
			race.Members.Remove(m);
			if (race.Members.Count == 0)
			{
				waiting.Remove(race.City);
				races.Remove(race.Id);
				return;
			}
			JsonObject packet = Packet.Ok(RaceAndUsers(race));
			foreach (Member other in race.Members) Send(other.Conn, "UNSUBSCRIBED_USER", packet);
		}

		// ---------------------------------------------------------------- clock

		void Tick()
		{
			while (running)
			{
				Thread.Sleep(100);
				try
				{
					lock (game) Step(Ms());
				}
				catch (Exception e) { Console.Error.WriteLine("RaceRoom: " + e); }
			}
		}

		/// <summary>Starts the races whose delay has run out and forgets old ones.</summary>
		void Step(long now)
		{
			foreach (RoomRace race in races.Values.ToList())
			{
				if (!race.Started && race.StartAt <= now)
				{
					race.Started = true;
					race.StartedAt = now;
					RoomRace w;
					if (waiting.TryGetValue(race.City, out w) && w == race) waiting.Remove(race.City);
					bool aborted = race.Members.Count < MinUsers;
					if (aborted) races.Remove(race.Id);
					foreach (Member m in race.Members) Send(m.Conn, aborted ? "ABORTED" : "CHANGE_STATUS_RACE", new JsonObject { ["race"] = race.Id });
				}
				else if (race.Started && now - race.StartedAt > Kept * 1000L)
				{
					races.Remove(race.Id);
				}
			}
		}

		// ---------------------------------------------------------------- shapes

		/// <summary>MRaceAndUsers: the race (MRace, its track an MTrack) and its users (MRaceUser).</summary>
		JsonObject RaceAndUsers(RoomRace race)
		{
			object[] t;
			if (!Tracks.TryGetValue(race.TrackId, out t)) t = OtherTrack;
			int delta = (int)Math.Max(0, Math.Ceiling((race.StartAt - Ms()) / 1000.0));
			JsonArray users = new JsonArray();
			foreach (Member m in race.Members)
			{
				User u = game.Users.First(x => x.Id == m.UserId);
				users.Add(new JsonObject
				{
					["id"] = u.Id,
					["nick"] = u.Nick,
					["level"] = u.Level,
					["tp"] = u.TurboPoints,
					["score"] = u.Score,
					["victories"] = u.Victories,
					["facebookid"] = u.FacebookId,
					["drivername"] = u.Driver?.Name,
					["driversurname"] = u.Driver?.Surname,
					["driverschool"] = u.Driver?.School ?? 0,
					["drivernation"] = u.Driver?.Nation,
				});
			}
			JsonObject track = new JsonObject
			{
				["id"] = race.TrackId, ["name"] = (string)t[0], ["length"] = (int)t[1], ["bends"] = (int)t[2], ["laps"] = (int)t[3], ["fakeTiming"] = (int)t[4],
			};
			JsonObject mrace = new JsonObject
			{
				["id"] = race.Id,
				["type"] = 0,
				["status"] = race.Started ? 1 : 0,
				["delta"] = delta,
				["deltaAssembly"] = Assembly,
				["totalLaps"] = (int)t[3],
				["minUser"] = 1,
				["maxUser"] = MaxUsers,
				["totalUser"] = race.Members.Count,
				["track"] = track,
			};
			return new JsonObject { ["race"] = mrace, ["users"] = users };
		}

		static int Int(JsonNode n)
		{
			int i;
			if (n == null) return -1;
			try { return (int)Math.Round(n.GetValue<double>()); }
			catch (Exception) { return int.TryParse(n.ToString(), out i) ? i : -1; }
		}

		static string Str(JsonNode n)
		{
			if (n == null) return null;
			return n is JsonValue && n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
		}

		// ---------------------------------------------------------------- stop

		public void Stop()
		{
			if (!running) return;
			running = false;
			try { listener.Stop(); } catch (Exception) { }
			lock (game)
			{
				foreach (Conn c in conns) { try { c.Tcp.Close(); } catch (Exception) { } }
				conns.Clear();
			}
			acceptThread.Join(2000);
			clockThread.Join(2000);
		}

		public void Dispose() { Stop(); }
	}
}
