// Stand-in for UnityEngine (engine core): JsonUtility with Unity's rules (public and [SerializeField] fields, no [NonSerialized],
// no properties or dictionaries, enums as numbers, lists and serializable classes never null after reading), on Newtonsoft.Json.
// A field holding a UnityEngine.Object asset is written and read as the asset's Resources path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
	public static class JsonUtility {
		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings {
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Culture = CultureInfo.InvariantCulture,
		});
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 }) {
				serializer.Serialize(w, obj);
			}
			return sw.ToString();
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		/// <summary>
		/// Any type given goes on to Newtonsoft.Json, so top-level arrays and primitives are read
		/// here, which Unity's JsonUtility does not support.
		/// </summary>
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object result;
			using (JsonTextReader r = new JsonTextReader(new StringReader(json))) result = serializer.Deserialize(r, type);
			FillNulls(result, 0);
			return result;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			if (string.IsNullOrEmpty(json)) return;
			using (JsonTextReader r = new JsonTextReader(new StringReader(json))) serializer.Populate(r, objectToOverwrite);
			FillNulls(objectToOverwrite, 0);
		}

		internal static void Overwrite(JObject json, object target) {
			using (JsonReader r = json.CreateReader()) serializer.Populate(r, target);
			FillNulls(target, 0);
		}

		/// <summary>The serialized fields of a type, base classes first.</summary>
		internal static FieldInfo[] SerializedFields(Type type) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
				List<FieldInfo> list = new List<FieldInfo>();
				HashSet<string> names = new HashSet<string>();
				foreach (Type t in chain) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
						if (!IsSerializable(f.FieldType) || !names.Add(f.Name)) continue;
						list.Add(f);
					}
				}
				return fieldCache[type] = list.ToArray();
			}
		}

		static bool IsSerializable(Type t) {
			if (t == typeof(decimal)) return false;
			Type e = Cloning.ElementType(t);
			if (e != null && typeof(Delegate).IsAssignableFrom(e)) return false;
			return Cloning.IsCopyable(t);
		}

		/// <summary>Makes the null lists, arrays and serializable-class fields (as Unity's serializer always has them).</summary>
		internal static void FillNulls(object obj, int depth) {
			if (obj == null || depth > 7 || obj.GetType().IsPrimitive || obj is string) return;
			foreach (FieldInfo f in SerializedFields(obj.GetType())) {
				Type ft = f.FieldType;
				object v = f.GetValue(obj);
				if (v == null) {
					if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (Cloning.IsListType(ft)) v = Activator.CreateInstance(ft);
					else if (Cloning.IsSerializableClass(ft)) v = Cloning.NewInstance(ft);
					else continue;
					f.SetValue(obj, v);
				}
				if (v is IList list) {
					Type e = Cloning.ElementType(ft);
					if (e == null || !Cloning.IsSerializableClass(e)) continue;
					for (int i = 0; i < list.Count; i++) {
						if (list[i] == null) list[i] = Cloning.NewInstance(e);
						FillNulls(list[i], depth + 1);
					}
				} else if (Cloning.IsSerializableClass(ft)) {
					FillNulls(v, depth + 1);
				}
			}
		}

		/// <summary>A type by its full C# name ("Namespace.Outer+Inner" or "Namespace.Outer.Inner") in the loaded assemblies.</summary>
		internal static Type FindType(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			lock (typeCache) {
				if (typeCache.TryGetValue(name, out Type found)) return found;
				found = Search(name);
				if (found == null) {
					Assembly entry = Assembly.GetEntryAssembly();
					if (entry != null) foreach (AssemblyName an in entry.GetReferencedAssemblies()) { try { Assembly.Load(an); } catch (Exception) { } }
					found = Search(name);
				}
				int dot = name.LastIndexOf('.');
				if (found == null && dot > 0) found = FindType(name.Substring(0, dot))?.GetNestedType(name.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic);
				return typeCache[name] = found;
			}
		}

		static Type Search(string name) {
			// The assemblies loaded beside this one first: tests load the game anew in a load context of their own.
			foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(JsonUtility).Assembly).Assemblies) {
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}

		sealed class UnityContractResolver : DefaultContractResolver {
			protected override JsonContract CreateContract(Type t) {
				if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(object) || t.IsInterface || Cloning.ElementType(t) != null || Cloning.IsSystem(t))
					return base.CreateContract(t);
				return CreateObjectContract(t);
			}

			protected override JsonObjectContract CreateObjectContract(Type t) {
				JsonObjectContract c = base.CreateObjectContract(t);
				if (typeof(ScriptableObject).IsAssignableFrom(t)) c.DefaultCreator = () => ScriptableObject.Create(t);
				else c.DefaultCreator = () => Cloning.NewInstance(t);
				c.DefaultCreatorNonPublic = false;
				return c;
			}

			protected override List<MemberInfo> GetSerializableMembers(Type t) { return new List<MemberInfo>(SerializedFields(t)); }

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				p.Ignored = false;
				Type ft = ((FieldInfo)member).FieldType;
				Type e = Cloning.ElementType(ft);
				if (typeof(Object).IsAssignableFrom(ft)) p.Converter = AssetPath.Instance;
				else if (e != null && typeof(Object).IsAssignableFrom(e)) p.ItemConverter = AssetPath.Instance;
				return p;
			}
		}

		/// <summary>An asset reference as its Resources path (null when it has none).</summary>
		sealed class AssetPath : JsonConverter {
			/// <summary>
			/// Unity's JsonUtility writes an object reference as an object holding its instanceID,
			/// not a path; this stub writes the Resources path instead, so its JSON differs for
			/// such fields.
			/// </summary>
			public static readonly AssetPath Instance = new AssetPath();
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) {
				Object o = value as Object;
				if (o == null || o.m_AssetPath == null) writer.WriteNull(); else writer.WriteValue(o.m_AssetPath);
			}
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s) {
				if (reader.TokenType != JsonToken.String) {
					// An object or array where a path is expected, such as Unity's instanceID
					// form, is read past and yields null.
					if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray) JToken.Load(reader);
					return null;
				}
				string path = (string)reader.Value;
				if (string.IsNullOrEmpty(path)) return null;
				Object asset = Resources.Load(path, objectType);
				if (asset == null) Debug.LogWarning("Resources: no " + objectType.Name + " asset at '" + path + "'");
				return asset;
			}
		}
	}
}
