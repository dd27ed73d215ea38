// Stand-in for UnityEngine (engine core): ScriptableObject (data assets, CreateInstance).
using System;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(JsonUtility.FindType(className)); }
		/// <summary>A new instance with serialized lists and classes made, then Awake and OnEnable.</summary>
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = Create(type);
			if (so != null) Engine.RegisterAsset(so, true);
			return so;
		}
		internal static ScriptableObject Create(Type type) {
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) {
				Debug.LogError("Instance of " + type + " couldn't be created: it is not a non-abstract ScriptableObject class.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			JsonUtility.FillNulls(so, 0);
			return so;
		}
	}
}
