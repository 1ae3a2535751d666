// Stand-in for Unity's PlayerPrefs: a real store kept in a file (GAME_PREFS, else prefs.txt in the working folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> store;

		/// <summary>
		/// Values live in this text file, where Unity keeps them in a platform store such as the
		/// Windows registry or a plist on macOS.
		/// </summary>
		public static string FilePath { get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs.txt"; } }

		private static Dictionary<string, object> Store
		{
			get
			{
				if (store == null) Load();
				return store;
			}
		}

		// Reads the file again (the host does this at start).
		public static void Load()
		{
			store = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				if (parts[1] == "int") store[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else if (parts[1] == "float") store[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
				else store[parts[0]] = Uri.UnescapeDataString(parts[2]);
			}
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, Store.Select(p => p.Key + "\t" + Kind(p.Value) + "\t" + Text(p.Value)));
		}

		private static string Kind(object v) { return v is int ? "int" : v is float ? "float" : "string"; }

		private static string Text(object v)
		{
			return v is string ? Uri.EscapeDataString((string)v) : Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		// What the host's `prefs` command prints.
		public static IEnumerable<string> Lines() { return Store.OrderBy(p => p.Key).Select(p => p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture)); }

		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { Store.Remove(key); }
		public static void SetInt(string key, int value) { Store[key] = value; }
		public static void SetFloat(string key, float value) { Store[key] = value; }
		public static void SetString(string key, string value) { Store[key] = value; }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Store.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Store.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Store.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
	}
}
