// Stand-in for UnityEngine (engine core): Object (name, fake null after destruction, Destroy, Instantiate, Find*), HideFlags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[Flags]
	public enum HideFlags {
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object {
		static int lastId;
		internal string m_Name = "";
		internal bool m_Destroyed;
		/// <summary>The Resources path this asset was loaded from (null for scene objects).</summary>
		internal string m_AssetPath;
		readonly int m_Id = ++lastId;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_Id; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object other) { return other is Object o && this == o; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// The flag is ignored, so any object is destroyed here, whereas Unity refuses to destroy
		/// an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		// ---- finding ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive) {
			foreach (Object o in Engine.FindObjects(type, includeInactive)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object {
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T), includeInactive)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindObjects(type, false)).ToArray(); }

		// ---- instantiation ----
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) {
				Object copy = (Object)Cloning.NewInstance(original.GetType());
				map[original] = copy;
				Cloning.CopyFields(original, copy, map);
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject so) Engine.RegisterAsset(so, true);
				return copy;
			}
			Engine.suspendAwake++;
			GameObject root;
			try {
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				root = CloneTree(source, null, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs) Cloning.CopyFields(p.Key, p.Value, map);
				root.m_Name = source.m_Name + "(Clone)";
				if (parent != null) {
					root.transform.SetParent(parent, false);
					if (worldStays) {
						root.transform.position = source.transform.position;
						root.transform.rotation = source.transform.rotation;
					}
				} else {
					root.transform.position = source.transform.position;
					root.transform.rotation = source.transform.rotation;
				}
				if (position.HasValue) {
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
			} finally {
				Engine.suspendAwake--;
			}
			if (Engine.suspendAwake == 0 && root.activeInHierarchy) Engine.Activate(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject go = new GameObject(src.m_Name, src.transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			Transform st = src.transform, t = go.transform;
			map[src] = go;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, t));
			if (parent != null) t.AttachTo(parent, -1);
			foreach (Component c in src.m_Components.ToArray()) {
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = go.AttachComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_Children.ToArray()) CloneTree(child.gameObject, t, map, pairs);
			return go;
		}
	}

	/// <summary>Field copying for Instantiate (Unity-like: serializable data deep, object references remapped inside the copy).</summary>
	internal static class Cloning {
		static readonly HashSet<Type> engineBases = new HashSet<Type> {
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(GameObject)
		};
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static object NewInstance(Type t) {
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>All instance fields of the type and its bases, down to the engine's own base classes.</summary>
		internal static FieldInfo[] Fields(Type type) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType) {
					foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!fi.IsNotSerialized && !fi.IsInitOnly && IsCopyable(fi.FieldType)) list.Add(fi);
					}
				}
				return fieldCache[type] = list.ToArray();
			}
		}

		internal static bool IsSystem(Type t) { return t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System"); }

		internal static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Type ElementType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return IsListType(t) ? t.GetGenericArguments()[0] : null;
		}

		/// <summary>What Unity's serializer keeps: primitives, strings, enums, object references, structs, serializable classes and lists/arrays of them.</summary>
		internal static bool IsCopyable(Type t) {
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object) || t.IsInterface) return false;
			Type e = ElementType(t);
			// lists of delegates (UnityEvent listeners wired in the editor) are copied with their targets remapped
			if (e != null) return ElementType(e) == null && (typeof(Delegate).IsAssignableFrom(e) || IsCopyable(e));
			if (t.IsArray) return false;
			// decimal counts as copyable here, so Instantiate copies decimal fields, though
			// Unity's serializer keeps no decimal fields and JsonUtility's IsSerializable drops
			// them.
			if (t.IsValueType) return !IsSystem(t) || t == typeof(decimal);
			return IsSerializableClass(t);
		}

		internal static bool IsSerializableClass(Type t) {
			return t.IsClass && !t.IsAbstract && !IsSystem(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map) {
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
		}

		static object CloneValue(object v, Dictionary<object, object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || depth > 10) return v;
			if (v is Delegate d) {
				Delegate result = null;
				foreach (Delegate one in d.GetInvocationList()) {
					Delegate r = one.Target is Object target && map.TryGetValue(target, out object mt) ? Delegate.CreateDelegate(t, mt, one.Method) : one;
					result = Delegate.Combine(result, r);
				}
				return result;
			}
			if (v is Array a) {
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsListType(t)) {
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) copy.Add(CloneValue(item, map, depth + 1));
				return copy;
			}
			if (IsSerializableClass(t)) {
				// A serializable-class instance met twice is copied once and shared through the
				// map, whereas Unity's serializer, without [SerializeReference], gives each field
				// its own separate copy.
				if (map.TryGetValue(v, out object done)) return done;
				object copy = NewInstance(t);
				map[v] = copy;
				foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
