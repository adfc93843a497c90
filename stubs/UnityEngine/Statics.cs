// Stand-in for Unity's static services: Time, Input, Screen, Application, Debug, PlayerPrefs and RuntimePlatform.
// Input is set by EngineHost for one frame; PlayerPrefs live in a text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }

	public static class Time {
		// Scaled by timeScale; 0 while timeScale is 0.
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Input {
		internal static bool mouseDown;
		internal static bool anyKeyField;
		internal static Vector3 mousePos;

		/// <summary>
		/// Only button 0 can report a press here; Unity reports the other mouse buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) {
			return button == 0 && mouseDown;
		}

		public static Vector3 mousePosition { get { return mousePos; } }
		/// <summary>
		/// Always an empty array here, unlike Unity, which lists the touches of the current frame.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool anyKey { get { return anyKeyField; } }

		internal static void Clear() {
			mouseDown = false;
			anyKeyField = false;
		}
	}

	public static class Screen {
		/// <summary>
		/// A fixed 1280 by 720 at 160 dpi here; Unity reports the real screen.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 160f; } }
	}

	public static class Application {
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }

		// GAME_DATA_PATH, else ~/.local/share/game-data; made if missing.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Prints the address here instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	// Kept in playerprefs.txt, one "type<TAB>key<TAB>value" line per key (i or s; backslash, tab and
	// newline escaped), written on every change.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		static string file;

		static Dictionary<string, object> Values {
			get {
				if (values == null)
					Load();
				return values;
			}
		}

		internal static void Load() {
			values = new Dictionary<string, object>();
			file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
			if (!File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "i")
					values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else
					values[key] = value;
			}
		}

		static void Write() {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values) {
				string type = pair.Value is int ? "i" : "s";
				string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}

		static string Escape(string s) {
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		static void Set(string key, object value) {
			Values[key] = value;
			Write();
		}

		public static int GetInt(string key) {
			return Values.TryGetValue(key, out object v) && v is int i ? i : 0;
		}

		public static string GetString(string key) {
			return Values.TryGetValue(key, out object v) && v is string s ? s : "";
		}

		public static void SetInt(string key, int value) {
			Set(key, value);
		}

		public static void SetString(string key, string value) {
			Set(key, value ?? string.Empty);
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}
	}
}
