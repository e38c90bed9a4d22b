// The host: builds the scene and plays it on commands read from standard input (see README, "Start").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	const string Usage = "usage: press NAME [N] | tap X Y | swipe X1 Y1 X2 Y2 | key escape | phone pause|resume | wait SECONDS | show";

	/// <summary>
	/// Parses with the invariant culture, so "0.5" reads the same under any locale. A malformed
	/// number throws FormatException, which the command loop turns into the usage line.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static int Main(string[] iArgs)
	{
		bool lSmall = iArgs.Contains("--small");
		if (lSmall) Screen.SetResolution(320, 480, false);
		string lPrefs = Path.GetFullPath("prefs.txt");
		// Capture mode builds the capture scene and runs it for up to 30 × 600 = 18000 frames,
		// which is 600 seconds at the 30 frames a second that SceneBuilder.Wait counts. It stops
		// early if a quit is requested, and it never reads standard input.
		if (iArgs.Contains("capture")) {
			Directory.CreateDirectory("Assets/Captured");
			SceneBuilder.BuildCapture(lPrefs);
			for (int i = 0; i < 30 * 600 && !EngineHost.QuitRequested; i++) EngineHost.Frame();
			return 0;
		}
		SceneBuilder.Build(lPrefs);
		// Set after Build, because Build resets Small to false.
		SceneBuilder.Small = lSmall;
		// Runs one second (30 frames) of the scene before the first command is read.
		SceneBuilder.Wait(1f);
		string lLine;
		while (!EngineHost.QuitRequested && (lLine = Console.In.ReadLine()) != null) {
			// A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs
			// of blanks, so "tap  10 20" gives three words.
			string[] w = lLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			try {
				// Dispatches on the command word joined with the word count, so "tap 10 20"
				// becomes "tap/3". A known word with the wrong count falls to default and prints
				// the usage line. int.Parse in press can also throw FormatException, which gets
				// the same usage line.
				switch (w[0] + "/" + w.Length) {
				case "press/2": case "press/3":
					if (!SceneBuilder.Press(w[1], w.Length > 2 ? int.Parse(w[2]) : 1)) Console.WriteLine("usage: press NAME [N] - no active button " + w[1] + (w.Length > 2 ? " " + w[2] : ""));
					break;
				case "tap/3": SceneBuilder.Tap(new Vector3(F(w[1]), F(w[2]), 0)); break;
				case "swipe/5": SceneBuilder.Swipe(new Vector3(F(w[1]), F(w[2]), 0), new Vector3(F(w[3]), F(w[4]), 0)); break;
				case "key/2" when w[1] == "escape": SceneBuilder.Escape(); break;
				// PauseBgm gets true for resume and false for pause.
				case "phone/2" when w[1] == "pause" || w[1] == "resume": Native.PauseBgm(w[1] == "resume"); break;
				case "wait/2": SceneBuilder.Wait(F(w[1])); break;
				case "show/1": Console.Write(SceneBuilder.Show()); break;
				default: Console.WriteLine(Usage); break;
				}
			} catch (FormatException) { Console.WriteLine(Usage); }
		}
		// Stops the ranking server that Build started, once input ends or a quit is requested.
		SceneBuilder.Server.Stop();
		return 0;
	}
}
