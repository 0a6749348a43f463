// Stand-in for the Unity engine (not the engine itself): application, time, screen, device
// information, logging, resources, saved preferences and JSON, as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>The device's network; the host or a test sets it.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		/// <summary>Set by Quit; the stand-in records the request.</summary>
		public static bool quitRequested;
		public static readonly List<string> openedUrls = new List<string>();

		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }

		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.RequestLoad(levelName); }

		public static void OpenURL(string url) { openedUrls.Add(url); }

		public static void Quit() { quitRequested = true; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale = 1f;
		/// <summary>The length of one frame in seconds, before the time scale.</summary>
		public static float frameLength = 1f / 30f;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static int graphicsMemorySize = 512;
		public static int graphicsPixelFillrate = 1000;
		public static int graphicsShaderLevel = 30;
		public static int processorCount = Environment.ProcessorCount;
	}

	public static class Debug
	{
		/// <summary>Every message logged, in order; errors are also written to the error stream.</summary>
		public static readonly List<string> messages = new List<string>();
		public static bool echo = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

		public static void Log(object message)
		{
			messages.Add(Convert.ToString(message));
			if (echo) Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			messages.Add("Error: " + message);
			if (echo) Console.Error.WriteLine("Error: " + message);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	/// <summary>
	/// Loads what the host registered for a path (a prefab, a material, ...), else a data file
	/// under the Resources folder beside the program as a TextAsset, else nothing.
	/// </summary>
	public static class Resources
	{
		static readonly string[] Extensions = { ".xml", ".txt", ".json", ".bytes" };
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			Object found;
			if (registered.TryGetValue(path, out found)) return found;
			foreach (string ext in Extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file))
				{
					TextAsset asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
					registered[path] = asset;
					return asset;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Saved preferences, written to the file that PLAYERPREFS_FILE names (by default
	/// PlayerPrefs.json in the working folder) on every change and read back on start.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> _values;

		public static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json");

		static Dictionary<string, string[]> Values
		{
			get
			{
				if (_values == null) Reload();
				return _values;
			}
		}

		/// <summary>Drops what is held in memory and reads the file again, as a restart would.</summary>
		public static void Reload()
		{
			_values = File.Exists(filePath)
				? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath))
				: new Dictionary<string, string[]>();
		}

		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(filePath, JsonSerializer.Serialize(Values));
		}

		static void Set(string key, string type, string value)
		{
			Values[key] = new[] { type, value };
			Save();
		}

		static string Get(string key, string type)
		{
			string[] v;
			return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, "string") ?? defaultValue;
		}
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
		}
	}
}
