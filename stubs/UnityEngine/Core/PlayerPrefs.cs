// Stand-in for UnityEngine (engine core): PlayerPrefs, kept in PlayerPrefs.json in the data folder (written on Save and on quit).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		sealed class Store {
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Store S {
			get {
				if (store == null) {
					store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return S.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return S.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return S.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); }
		public static void DeleteAll() { store = new Store(); }

		public static void Save() {
			if (store == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
		}

		/// <summary>Forgets the values in memory; they are read again from the file when next needed.</summary>
		internal static void Reload() { store = null; }
	}
}
