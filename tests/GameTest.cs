using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh data folder and engine, the game's singletons cleared, and the game
/// server stand-in running (ServerStandIn: one for the whole run, with its users kept in memory).
/// </summary>
public abstract class GameTest : IDisposable
{
	static GameServer.Host server;
	readonly string dataPath;
	readonly System.Collections.Generic.List<string> exceptions = new System.Collections.Generic.List<string>();

	public static GameServer.Host ServerStandIn {
		get {
			if (server == null) server = GameServer.Program.Start();
			return server;
		}
	}

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		ClearSingletons();
		Scenes.RegisterAll();
		if (server == null) server = GameServer.Program.Start();
		Debug.Logged += OnLogged;
	}

	/// <summary>The engine logs an exception thrown in a script and goes on: a test fails on it.</summary>
	void OnLogged(string line)
	{
		if (line.StartsWith("Exception: ")) lock (exceptions) exceptions.Add(line);
	}

	public void Dispose()
	{
		Debug.Logged -= OnLogged;
		EngineLoop.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
		lock (exceptions) Assert.Empty(exceptions);
	}

	/// <summary>Nulls every static field of a game class that holds an instance of that class.</summary>
	protected static void ClearSingletons()
	{
		foreach (Type t in typeof(Init).Assembly.GetTypes()) {
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!f.IsInitOnly && !f.IsLiteral && f.FieldType == t) f.SetValue(null, null);
			}
		}
	}

	/// <summary>A tap on a modal window's close button (it answers only while shown).</summary>
	protected static void TapClose(ModalWindow window)
	{
		window.CloseButton.gameObject.SendMessage("OnClick");
	}

	/// <summary>Runs frames until cond holds (with a real-time pause for network replies).</summary>
	protected static bool RunUntil(Func<bool> cond, float seconds = 10f)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end) {
			EngineLoop.Frame(1f / 30f);
			if (cond()) return true;
			System.Threading.Thread.Sleep(2);
		}
		return false;
	}
}
