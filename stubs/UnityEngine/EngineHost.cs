// Stand-in for the Unity engine (UnityEngine): the host runner (EngineHost, not Unity API), Time, Input, Screen, Application, Debug, Gizmos, Resources, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>The stand-in's own runner: builds, runs and feeds the scene (not Unity API).</summary>
	public static class EngineHost
	{
		internal static Dictionary<string, Object> sResources = new Dictionary<string, Object>();
		static List<GameObject> sAssets = new List<GameObject>();
		public static string PrefsPath { get => PlayerPrefs.sPath; set { PlayerPrefs.sPath = value; PlayerPrefs.sData = null; } }
		public static bool QuitRequested { get; internal set; }
		/// <summary>Errors logged (Debug.LogError, exceptions caught in scripts) since the last Reset.</summary>
		public static int ErrorCount { get; internal set; }

		public static void Reset()
		{
			foreach (var g in GameObject.sSceneObjects.ToArray()) Kill(g);
			foreach (var g in sAssets) Kill(g);
			foreach (var o in sResources.Values) o.mDestroyed = true;
			GameObject.sSceneObjects.Clear(); sAssets.Clear(); sResources.Clear();
			Engine.sBehaviours.Clear(); Engine.sRoutines.Clear(); Engine.sPending.Clear();
			Input.Clear();
			Time.frameCount = 0;
			QuitRequested = false; ErrorCount = 0;
			Application.targetFrameRate = -1;
			Handheld.vibrateCount = 0;
			RenderSettings.fog = false; RenderSettings.fogDensity = 0; RenderSettings.fogColor = Color.gray; RenderSettings.ambientLight = Color.gray;
			QualitySettings.antiAliasing = 0;
			RenderTexture.active = null;
			PlayerPrefs.sData = null;
			PlayerPrefs.Load();
		}
		static void Kill(GameObject g) { g.mDestroyed = true; foreach (var c in g.mComponents) c.mDestroyed = true; }

		public static T Asset<T>(T obj) where T : Object
		{
			var g = obj as GameObject ?? (obj as Component)?.gameObject;
			if (g == null) return obj;
			g.Each(x => { if (!x.mAsset) { x.mAsset = true; sAssets.Add(x); } });
			g.RefreshTree();
			Engine.Compact();
			return obj;
		}
		public static void Register(string path, Object asset) { Asset(asset); sResources[path] = asset; }
		public static void Frame() { Engine.Frame(); Time.frameCount++; }
		public static void Run(float seconds) { for (int n = Mathf.RoundToInt(seconds / Time.deltaTime); n > 0 && !QuitRequested; n--) Frame(); }
		public static void SetMouse(Vector3 screenPosition, bool down) { Input.sNextPos = screenPosition; Input.sNextDown = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.sNextKeys.Add(key); else Input.sNextKeys.Remove(key); }
	}

	public static class Time
	{
		public static int frameCount { get; internal set; }
		public static float time => (float)(frameCount / 30.0);
		/// <summary>
		/// Every frame here lasts exactly 1/30 s, and time only counts frames, whatever
		/// targetFrameRate says. Unity measures deltaTime and time from real frame durations.
		/// </summary>
		public static float deltaTime => 1f / 30f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Vector3 sNextPos, sPos;
		internal static bool sNextDown, sDown, sPressed, sReleased;
		internal static HashSet<KeyCode> sNextKeys = new HashSet<KeyCode>(), sKeys = new HashSet<KeyCode>(), sPrevKeys = new HashSet<KeyCode>();
		internal static void BeginFrame()
		{
			sPressed = sNextDown && !sDown; sReleased = !sNextDown && sDown;
			sDown = sNextDown; sPos = sNextPos;
			sPrevKeys = sKeys; sKeys = new HashSet<KeyCode>(sNextKeys);
		}
		internal static void Clear() { sNextPos = sPos = Vector3.zero; sNextDown = sDown = sPressed = sReleased = false; sNextKeys.Clear(); sKeys.Clear(); sPrevKeys.Clear(); }
		public static Vector3 mousePosition => sPos;
		/// <summary>
		/// Only the left button (0) is ever reported here. Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && sDown;
		public static bool GetMouseButtonDown(int button) => button == 0 && sPressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && sReleased;
		public static bool GetKeyDown(KeyCode key) => sKeys.Contains(key) && !sPrevKeys.Contains(key);
		/// <summary>
		/// No touches are ever reported here, and GetTouch returns an empty Touch for any index,
		/// unlike Unity, which reports the device's actual touches.
		/// </summary>
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => default;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static void Quit() => EngineHost.QuitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) { EngineHost.ErrorCount++; Console.Error.WriteLine(message); }
		public static void LogError(object message, Object context) => LogError(message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Resources
	{
		/// <summary>
		/// Only objects given to EngineHost.Register are found here. Unity loads from the project's
		/// Resources folders.
		/// </summary>
		public static Object Load(string path) => EngineHost.sResources.TryGetValue(path, out var o) && o ? o : null;
		/// <summary>
		/// Does nothing and returns void here. Unity's version unloads assets that are no longer
		/// referenced and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public static class PlayerPrefs
	{
		internal static string sPath;
		internal static Dictionary<string, object> sData;
		static Dictionary<string, object> D { get { if (sData == null) Load(); return sData; } }
		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(s[i]);
			return b.ToString();
		}
		internal static void Load()
		{
			sData = new Dictionary<string, object>();
			if (sPath == null || !File.Exists(sPath)) return;
			foreach (var line in File.ReadAllLines(sPath))
			{
				var p = line.Split('\t');
				if (p.Length != 3) continue;
				var k = Unesc(p[1]);
				if (p[0] == "i") sData[k] = int.Parse(p[2], CultureInfo.InvariantCulture);
				else sData[k] = Unesc(p[2]);
			}
		}
		/// <summary>
		/// Data reaches the file only when Save is called here. Unity also writes PlayerPrefs to
		/// disk when the application quits.
		/// </summary>
		public static void Save()
		{
			if (sPath == null) return;
			var b = new StringBuilder();
			foreach (var kv in D)
				b.Append(kv.Value is int ? "i" : "s").Append('\t').Append(Esc(kv.Key)).Append('\t')
					.Append(kv.Value is string s ? Esc(s) : ((int)kv.Value).ToString(CultureInfo.InvariantCulture)).Append('\n');
			File.WriteAllText(sPath, b.ToString());
		}
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => D[key] = value;
		public static void SetString(string key, string value) => D[key] = value ?? "";
	}
}
