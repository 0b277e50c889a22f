// A stand-in for the Unity engine: application, time, input, screen, random numbers, player
// preferences and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Unity's application, time, input, screen, random and saved-settings services, fed from and
	/// reported to Engine.
	/// </summary>
	public static class Application
	{
		public static int loadedLevel { get { return Engine.LoadedLevel; } }

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name);
		}

		public static void LoadLevel(int index)
		{
			Engine.RequestLoad(index);
		}

		public static void Quit()
		{
			Engine.RequestQuit();
		}

		public static void OpenURL(string url)
		{
			// The URL is reported to Engine, not opened as Unity does.
			Engine.Report("open " + url);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02; in Unity deltaTime is each frame's measured duration.
		/// </summary>
		public const float deltaTime = 0.02f;

		public static float time { get; internal set; }
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.Mouse; } }

		public static float GetAxis(string axisName)
		{
			return Engine.Axes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		public static bool GetButtonUp(string buttonName)
		{
			return Engine.ButtonsUp.Contains(buttonName);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return Engine.KeysUp.Contains(key);
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;

		public static int height { get; internal set; } = 768;

		public static bool showCursor { get; set; } = true;

		public static bool lockCursor { get; set; }

		public static Resolution[] resolutions
		{
			get { return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The fullscreen flag is ignored.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Random
	{
		static int _seed = Environment.TickCount;
		static System.Random generator = new System.Random(_seed);

		public static int seed
		{
			get { return _seed; }
			set { _seed = value; generator = new System.Random(value); }
		}

		/// <summary>min inclusive, max exclusive.</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}

		/// <summary>min and max both inclusive.</summary>
		public static float Range(float min, float max)
		{
			return min + (float)(generator.Next(0, (1 << 24) + 1) / (double)(1 << 24)) * (max - min);
		}
	}

	/// <summary>
	/// Key=value lines in a file, loaded by Open and written on every change.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string path = "playerprefs.txt";

		public static void Open(string file)
		{
			path = file;
			values.Clear();
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int split = line.IndexOf('=');
					if (split > 0)
					{
						values[line.Substring(0, split)] = line.Substring(split + 1);
					}
				}
			}
		}

		static void Write()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(path, lines);
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
			Write();
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			// Any stored string that parses is returned, so GetInt reads a value set by SetString;
			// Unity keeps types apart and returns the default.
			return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
			Write();
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>
		/// A text asset read from Resources/NAME.txt beside the program; null when there is none.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}
}
