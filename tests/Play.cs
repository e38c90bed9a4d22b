using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' driver: builds the example's scene with a fresh progress file and plays it as a player would.
/// </summary>
static class Play
{
	public static string Prefs;

	public static void Start(bool iKeepPrefs = false)
	{
		if (!iKeepPrefs || Prefs == null) {
			Prefs = Path.Combine(Path.GetTempPath(), "cutdish-" + Guid.NewGuid().ToString("N") + ".txt");
		}
		Answer();
		SceneBuilder.Build(Prefs);
		// A new scene is a new run of the app: the engine's clock restarts at 0, and so do the sound
		// throttles' static clocks.
		typeof(SoundController).GetField("mLastPlayedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		SoundController.mVibeTime = 0f;
		SceneBuilder.Wait(1f);
	}

	public static PlayerController Player { get { return EL_Singleton<PlayerController>.GetInstance(); } }

	public static T Menu<T>() where T : EX2D_GUIController { return GUIManager.GetMenu<T>(); }

	public static bool Open<T>() where T : EX2D_GUIController { return Menu<T>().gameObject.active; }

	public static void Press(string iName, int iNth = 1) { Assert.True(SceneBuilder.Press(iName, iNth), "no active button " + iName); }

	/// <summary>The lines the phone's user types when the phone asks (Native reads standard input).</summary>
	public static void Answer(params string[] iLines) { Console.SetIn(new StringReader(string.Join("\n", iLines))); }
}
