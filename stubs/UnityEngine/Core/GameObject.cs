// Stand-in for UnityEngine (engine core): GameObject (components, active state, tag, layer, SendMessage, Find), SendMessageOptions.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		/// <summary>The scene of a root object (children follow their root).</summary>
		internal int m_SceneHandle;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0) {
			foreach (Type t in components) if (t != typeof(RectTransform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect) {
			m_Name = name;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.RegisterGameObject(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
		/// in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public Scene scene { get { return new Scene(m_Transform.root.m_GameObject.m_SceneHandle); } }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			// On a destroyed object this only records the new flag and sends no messages, while
			// Unity throws MissingReferenceException when SetActive is called on a destroyed
			// GameObject.
			if (m_Destroyed) return;
			if (!was && activeInHierarchy) Engine.Activate(this);
			else if (was && !activeInHierarchy) Engine.Deactivate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(RectTransform)) return ToRectTransform();
			if (componentType == typeof(Transform)) return null;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
				}
			}
			Component c = AttachComponent(componentType);
			JsonUtility.FillNulls(c, 0);
			if (c is Behaviour b && Engine.suspendAwake == 0 && activeInHierarchy && !Engine.IsDormant(this)) Engine.Wake(b);
			return c;
		}

		/// <summary>Creates the component and puts it on this object, without any message.</summary>
		internal Component AttachComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is Behaviour b) Engine.RegisterBehaviour(b);
			return c;
		}

		RectTransform ToRectTransform() {
			if (m_Transform is RectTransform rt) return rt;
			Transform old = m_Transform;
			rt = new RectTransform { m_GameObject = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent };
			rt.m_Children.AddRange(old.m_Children);
			foreach (Transform c in rt.m_Children) c.m_Parent = rt;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			m_Components[0] = rt;
			m_Transform = rt;
			return rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(this, l, false, false); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); Collect(this, results, false, false); }
		public Component[] GetComponents(Type type) {
			List<Component> l = new List<Component>();
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return null;
			return FindInTree(this, type, includeInactive);
		}
		static Component FindInTree(GameObject go, Type type, bool includeInactive) {
			if (!includeInactive && !go.m_ActiveSelf) return null;
			Component c = go.GetComponent(type);
			if (c != null) return c;
			foreach (Transform t in go.m_Transform.m_Children) {
				c = FindInTree(t.m_GameObject, type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
			results.Clear();
			if (includeInactive || activeInHierarchy) Collect(this, results, true, includeInactive);
		}
		static void Collect<T>(GameObject go, List<T> results, bool deep, bool includeInactive) {
			foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T t) results.Add(t);
			if (!deep) return;
			foreach (Transform child in go.m_Transform.m_Children) {
				if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, results, true, includeInactive);
			}
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) {
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) {
			List<T> l = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				if (includeInactive || t.m_GameObject.activeInHierarchy) Collect(t.m_GameObject, l, false, false);
			}
			return l.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>Calls the method on every MonoBehaviour of this object (disabled ones too, as Unity does).</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in m_Components.ToArray()) {
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
				if (m == null) continue;
				received = true;
				Engine.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The active object of that name, or the object at that path ("a/b/c").</summary>
		public static GameObject Find(string name) {
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.gameObjects.ToArray()) {
				if (go.m_Destroyed || !go.activeInHierarchy || go.m_Name != parts[parts.Length - 1] || Engine.IsDormant(go)) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) {
					t = t.m_Parent;
					ok = t != null && t.m_GameObject.m_Name == parts[i];
				}
				if (ok && (!name.StartsWith("/") || t.m_Parent == null)) return go;
			}
			return null;
		}
	}
}
