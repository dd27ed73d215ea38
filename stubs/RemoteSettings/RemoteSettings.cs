// Stand-in for UnityEngine.RemoteSettings (Unity remote settings): the values come from a local JSON file instead of the server.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	/// <summary>
	/// Remote settings read from the JSON object in <see cref="FilePath"/> (the start's --remote FILE) on
	/// each ForceUpdate, which then raises Updated. Without a file there are no keys, so the callers' defaults stand.
	/// </summary>
	public static class RemoteSettings {
		public delegate void UpdatedEventHandler();

		public static event UpdatedEventHandler Updated;

		/// <summary>Stand-in setting: the JSON file the values are read from; null for none.</summary>
		public static string FilePath;

		static Dictionary<string, JToken> values = new Dictionary<string, JToken>();

		public static void ForceUpdate() {
			values = new Dictionary<string, JToken>();
			if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath)) {
				foreach (var property in JObject.Parse(File.ReadAllText(FilePath)).Properties())
					values[property.Name] = property.Value;
				Debug.Log("REMOTE SETTINGS :: " + values.Count + " VALUES READ FROM " + FilePath);
			} else {
				Debug.Log("REMOTE SETTINGS :: NO REMOTE FILE, DEFAULTS KEPT");
			}
			Updated?.Invoke();
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static bool GetBool(string key, bool defaultValue = false) { return Get(key, defaultValue); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }

		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }

		public static string GetString(string key, string defaultValue = "") {
			if (!values.TryGetValue(key, out var value)) return defaultValue;
			// Text stays as written; an object or a list is given as its JSON text.
			return value is JValue text ? System.Convert.ToString(text.Value, CultureInfo.InvariantCulture) : value.ToString(Newtonsoft.Json.Formatting.None);
		}

		static T Get<T>(string key, T defaultValue) {
			return values.TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
		}
	}
}
