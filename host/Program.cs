// The program's start: loads the splash scene (Init) and runs frames against the clock, printing
// what the status label shows and what the game logs, until the main menu is loaded or time runs out.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float limit = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
		Scenes.RegisterAll();
		Application.LoadLevel("splash");

		string lastLabel = null;
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < limit && !EngineLoop.QuitRequested) {
			EngineLoop.Frame(1f / 30f);
			Init init = Init.getInstance();
			if (init != null && !string.IsNullOrEmpty(init.statusLabel.text) && init.statusLabel.text != lastLabel) {
				lastLabel = init.statusLabel.text;
				Console.WriteLine("[splash] " + lastLabel + " (" + (int)(init.progbar.value * 100) + "%)");
			}
			if (Application.loadedLevelName == "mainmenu") {
				Console.WriteLine("[scene] mainmenu loaded");
				return 0;
			}
			Thread.Sleep(33);
		}
		if (EngineLoop.QuitRequested) EngineLoop.Quit();
		Console.WriteLine(EngineLoop.QuitRequested ? "[quit] the game quit" : "[timeout] main menu not reached");
		return 1;
	}
}
