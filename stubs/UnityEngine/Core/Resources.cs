// Stand-in for UnityEngine (engine core): Resources, loading the JSON assets of the Resources folder
// (<path>.json holding {"type": "<full C# type name>", ...fields as JsonUtility writes them}); loaded assets are cached.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	public static class Resources {
		/// <summary>The Resources folder (next to the program by default).</summary>
		public static string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>The asset at that path if it is of that type, else null.</summary>
		public static Object Load(string path, Type systemTypeInstance) {
			if (string.IsNullOrEmpty(path)) return null;
			path = path.Replace('\\', '/').Trim('/');
			if (path.EndsWith(".json")) path = path.Substring(0, path.Length - 5);
			if (!cache.TryGetValue(path, out Object asset) || asset == null) {
				string file = Path.Combine(RootPath, path + ".json");
				asset = File.Exists(file) ? LoadFile(path, file) : null;
			}
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static Object LoadFile(string path, string file) {
			JObject json;
			try {
				json = JObject.Parse(File.ReadAllText(file));
			} catch (Exception e) {
				Debug.LogError("Resources: can't read " + file + ": " + e.Message);
				return null;
			}
			string typeName = (string)json["type"];
			Type type = JsonUtility.FindType(typeName);
			if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				Debug.LogError("Resources: the asset '" + path + "' names an unknown asset type '" + typeName + "'");
				return null;
			}
			json.Remove("type");
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.Create(type) : (Object)Cloning.NewInstance(type);
			asset.m_Name = Path.GetFileName(path);
			asset.m_AssetPath = path;
			cache[path] = asset;
			JsonUtility.Overwrite(json, asset);
			if (asset is ScriptableObject so) Engine.RegisterAsset(so, true);
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		/// <summary>The assets of that type in the folder and its subfolders, by path order.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			List<Object> result = new List<Object>();
			string dir = Path.Combine(RootPath, (path ?? "").Replace('\\', '/').Trim('/'));
			if (!Directory.Exists(dir)) return result.ToArray();
			string[] files = Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files) {
				string rel = Path.GetRelativePath(RootPath, f).Replace('\\', '/');
				Object o = Load(rel.Substring(0, rel.Length - 5), systemTypeInstance);
				if (o != null) result.Add(o);
			}
			return result.ToArray();
		}

		/// <summary>Start program hook: makes an asset built in code (a prefab from Engine.Prefab, a material...) loadable at that path,
		/// so JSON assets can refer to it.</summary>
		public static void Add(string path, Object asset) {
			path = path.Replace('\\', '/').Trim('/');
			asset.m_AssetPath = path;
			cache[path] = asset;
		}

		public static void UnloadAsset(Object assetToUnload) { }
		internal static void ClearCache() { cache.Clear(); }
	}
}
