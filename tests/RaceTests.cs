using System;
using System.Collections.Generic;
using System.Linq;
using common.model;
using LitJson;
using UnityEngine;
using viewer.model;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// The race (JOBS 60-72), its results (73-77) and the race data (113): a user signed in through the
/// splash enters a race that the race room would hand over, and the race scene runs with the game
/// server stand-in.
/// </summary>
public class RaceTests : GameTest
{
	readonly List<string> problems = new List<string>();
	readonly ITestOutputHelper output;

	public RaceTests(ITestOutputHelper output)
	{
		this.output = output;
		Debug.Logged += OnLogged;
	}

	public new void Dispose()
	{
		Debug.Logged -= OnLogged;
		base.Dispose();
	}

	void OnLogged(string line)
	{
		System.IO.File.AppendAllText("/tmp/racelog.txt", line + "\n");
		if (line.StartsWith("Exception: ") || line.StartsWith("Error: ")) lock (problems) problems.Add(line);
	}

	void AssertNoProblems()
	{
		lock (problems) Assert.True(problems.Count == 0, string.Join("\n", problems));
	}

	// ---------------------------------------------------------------- set-up

	/// <summary>A new user signed in through the splash, as the game starts; ends in the main menu.</summary>
	static void SignIn()
	{
		Application.LoadLevel("splash");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mainmenu", 20f), "main menu not reached");
	}

	/// <summary>
	/// The race the race room hands over (the socket's race JSON, its track completed from the
	/// catalogue as LevelSelectionManager does), confirmed to the server as RegulationManager does,
	/// then its track scene loaded.
	/// </summary>
	static MRace EnterRace(int laps = 2, int type = 0, float lapSeconds = 10f)
	{
		string id = "race-" + Guid.NewGuid().ToString("N");
		MRace race = JsonMapper.ToObject<MRace>("{\"id\":\"" + id + "\",\"totalLaps\":" + laps + ",\"type\":" + type
			+ ",\"status\":0,\"delta\":30,\"track\":{\"id\":1,\"name\":\"track.rome.name\",\"length\":4200,\"bends\":55,\"laps\":3,\"fakeTiming\":"
			+ lapSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}}");
		MTrack local = Tracks.getTrackById(race.getTrack().getId());
		race.getTrack().setImage(local.getImage());
		race.getTrack().setTrackScene(local.getTrackScene());
		MUser.getInstance().CurrentSelectedRace = race;
		MUser.getInstance().CurrentRaceId = id;
		MUser.getInstance().CurrentRaceType = type;
		bool confirmed = false;
		string reply = null;
		ServerRequest.getInstance().sendConfSubscribeUser((d, r, j) => { confirmed = r.isResultOp(); reply = j; });
		Assert.True(RunUntil(() => confirmed), "race not confirmed: " + reply);
		MenuScenesManager.getInstance().changingSceneTo(race.getTrack().getTrackScene());
		Assert.True(RunUntil(() => AlreRoRaceManager.getInstance() != null), "race scene not loaded");
		return race;
	}

	static AlreRoRaceManager Race { get { return AlreRoRaceManager.getInstance(); } }

	static AlreRoVehicle UserCar { get { return Race.getVehicleById(-1).GetComponent<AlreRoVehicle>(); } }

	[Fact]
	public void Explore()
	{
		SignIn();
		EnterRace();
		Assert.True(RunUntil(() => Race.getRaceStatus() == 1, 60f), "race not started");
		output.WriteLine("started at " + Time.time);
		Assert.True(RunUntil(() => UserCar.hasFinished, 60f), "race not finished; lap " + UserCar.currentLapNum);
		output.WriteLine("finished at " + Time.time);
		foreach (GameObject v in Race.getVehicles()) {
			AlreRoVehicle c = v.GetComponent<AlreRoVehicle>();
			output.WriteLine(c.userName + " pos " + c.currentRacePosition + " lap " + c.currentLapNum + " total " + c.TotalLapTimeSeconds);
		}
		Assert.True(RunUntil(() => RaceResultHUDWrapper.getInstance() != null, 10f));
		EngineLoop.RunFor(30f);
		AssertNoProblems();
	}
}
