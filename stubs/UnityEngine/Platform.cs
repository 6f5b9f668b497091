// A stand-in for the Unity engine: application, screen, time, input, saved preferences, resources,
// device information and logging, all fed by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public enum SystemLanguage { English, French, German }
	public enum KeyCode { Escape, Menu }
	public enum iPhoneMovieControlMode { Full, Minimal, CancelOnTouch, Hidden }
	public enum iPhoneMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Application {
		public static bool isEditor { get { return false; } }
		public static string dataPath { get; internal set; }
		public static SystemLanguage systemLanguage { get; internal set; }
		public static bool isLoadingLevel { get { return Host.PendingLevels.Count > 0; } }
		/// <summary>At the end of the frame, destroys every object not kept and builds the scene.</summary>
		public static void LoadLevel(string name) { Host.PendingLevels.Add(new KeyValuePair<string, bool>(name, false)); }
		public static void LoadLevelAdditive(string name) { Host.PendingLevels.Add(new KeyValuePair<string, bool>(name, true)); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class Screen {
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>Fixed, so that runs repeat.</summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static int frameCount { get; internal set; }
	}

	public static class Input {
		internal static bool button, previousButton;
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>Where the mouse button went down last.</summary>
		internal static Vector3 pressPosition;
		/// <summary>
		/// Only button 0 is tracked, and any other button reads as never pressed, unlike Unity,
		/// which also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return b == 0 && button && !previousButton; }
		public static bool GetMouseButton(int b) { return b == 0 && button; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && !button && previousButton; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}

	public static class Resources {
		internal static Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static Object Load(string path) {
			Object o;
			return registered.TryGetValue(path, out o) ? o : null;
		}
	}

	public static class SystemInfo {
		public static int systemMemorySize { get; internal set; }
		public static string operatingSystem { get; internal set; }
	}

	public static class iPhoneSettings {
		public static string uniqueIdentifier { get; internal set; }
		public static string model { get; internal set; }
		public static bool screenCanDarken { get; set; }
	}

	public static class iPhoneUtils {
		/// <summary>No movie is shown: the call logs the movie's name and returns.</summary>
		public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode, iPhoneMovieScalingMode scalingMode) {
			Debug.Log("movie " + path);
		}
	}

	public static class Debug {
		/// <summary>
		/// A null message throws here, unlike Unity, which logs it as "Null".
		/// </summary>
		public static void Log(object message) { Host.Log.Add(message.ToString()); }
		public static void LogError(object message) {
			Host.Log.Add("error: " + message);
			Console.Error.WriteLine("error: " + message);
		}
		/// <summary>
		/// Draws nothing, unlike Unity, which shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	/// <summary>
	/// Kept in memory, written to a file under the host's data folder by Save() and when the host
	/// stops, one "key TAB type TAB value" line each (type i, f or s).
	/// </summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string file;

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save() {
			if (file == null) {
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values) {
				string type = kv.Value is int ? "i" : (kv.Value is float ? "f" : "s");
				string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(text)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, sb.ToString());
		}

		internal static void Read() {
			values.Clear();
			if (file == null || !File.Exists(file)) {
				return;
			}
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) {
					continue;
				}
				string text = Unescape(parts[2]);
				if (parts[1] == "i") {
					values[Unescape(parts[0])] = int.Parse(text, CultureInfo.InvariantCulture);
				} else if (parts[1] == "f") {
					values[Unescape(parts[0])] = float.Parse(text, CultureInfo.InvariantCulture);
				} else {
					values[Unescape(parts[0])] = text;
				}
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		private static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : (c == 'n' ? '\n' : c));
				} else {
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}
}
