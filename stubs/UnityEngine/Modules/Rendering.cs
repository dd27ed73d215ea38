// Stand-in for UnityEngine (engine modules): rendering (materials, shaders, textures, renderers, cameras, particles, gizmos); nothing is drawn, values are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
		static readonly Dictionary<int, Color> globalColors = new Dictionary<int, Color>();

		/// <summary>
		/// Every name gives a new shader in this stub, whereas Unity's Shader.Find returns null for
		/// a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
		public static void SetGlobalFloat(string name, float value) { globalFloats[PropertyToID(name)] = value; }
		public static float GetGlobalFloat(string name) { return globalFloats.TryGetValue(PropertyToID(name), out float v) ? v : 0f; }
		public static void SetGlobalColor(string name, Color value) { globalColors[PropertyToID(name)] = value; }
		public static Color GetGlobalColor(string name) { return globalColors.TryGetValue(PropertyToID(name), out Color v) ? v : Color.clear; }
	}

	public class ShaderVariantCollection : Object {
		public bool isWarmedUp { get; private set; }
		public void WarmUp() { isWarmedUp = true; }
	}

	// Keeps its properties by name, as serializable data so that Instantiate copies them.
	public class Material : Object {
		[Serializable]
		class Property {
			public string name;
			public float number;
			public Vector4 vector;
			public Texture texture;
		}

		public Shader shader;
		[SerializeField] List<Property> properties = new List<Property>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			foreach (Property p in source.properties) properties.Add(new Property { name = p.name, number = p.number, vector = p.vector, texture = p.texture });
		}
		Material() { }

		Property Get(string property, bool create) {
			Property found = properties.Find(p => p.name == property);
			if (found == null && create) properties.Add(found = new Property { name = property });
			return found;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// This is true only after a value has been set under that name. In Unity, HasProperty
		/// reports whether the material's shader declares the property, set or not.
		/// </summary>
		public bool HasProperty(string name) { return Get(name, false) != null; }
		public void SetFloat(string name, float value) { Get(name, true).number = value; }
		public float GetFloat(string name) { Property p = Get(name, false); return p != null ? p.number : 0f; }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { Get(name, true).vector = value; }
		public Color GetColor(string name) { Property p = Get(name, false); return p != null ? (Color)p.vector : Color.clear; }
		public void SetVector(string name, Vector4 value) { Get(name, true).vector = value; }
		public Vector4 GetVector(string name) { Property p = Get(name, false); return p != null ? p.vector : Vector4.zero; }
		public void SetTexture(string name, Texture value) { Get(name, true).texture = value; }
		public Texture GetTexture(string name) { Property p = Get(name, false); return p != null ? p.texture : null; }
	}

	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		Texture2D() { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// The mesh getter hands back the shared mesh itself, unlike Unity, which gives the filter
		/// its own copy on first access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	// The first read of material / materials gives this renderer its own copies, as Unity does.
	public class Renderer : Component {
		public bool enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool ownCopies;

		public Material sharedMaterial {
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
		public Material material { get { return materials.Length > 0 ? m_Materials[0] : null; } set { sharedMaterial = value; ownCopies = false; } }
		public Material[] materials {
			get {
				if (!ownCopies) {
					for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i]) m_Materials[i] = new Material(m_Materials[i]);
					ownCopies = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value ?? new Material[0]; ownCopies = false; }
		}
		/// <summary>
		/// This reports only that the renderer is enabled and active, while Unity's isVisible means
		/// some camera is rendering it.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// The bounds are a zero-size box at the transform's position, not the world-space box
		/// around the drawn mesh that Unity gives.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public static class RenderSettings {
		public static bool fog;
		public static float fogEndDistance = 300f;
	}

	// A perspective (or orthographic) camera looking down its forward axis, over the whole screen.
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main {
			// Unity's Camera.main gives null when no enabled camera carries the MainCamera tag.
			// Falling back to the first enabled camera is this stub's own behaviour.
			get {
				Camera any = null;
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (any == null) any = c;
				}
				return any;
			}
		}
		public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); } }

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Half the view's height at distance one (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Ray ScreenPointToRay(Vector3 position) {
			float x = (position.x / Mathf.Max(1, Screen.width) * 2f - 1f) * HalfHeight * aspect;
			float y = (position.y / Mathf.Max(1, Screen.height) * 2f - 1f) * HalfHeight;
			Quaternion rotation = transform.rotation;
			if (orthographic) return new Ray(transform.position + rotation * new Vector3(x, y, 0f), rotation * Vector3.forward);
			return new Ray(transform.position, rotation * new Vector3(x, y, 1f));
		}

		// Screen pixels and the distance z in front of the camera give a world point.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float x = (position.x / Mathf.Max(1, Screen.width) * 2f - 1f) * HalfHeight * aspect;
			float y = (position.y / Mathf.Max(1, Screen.height) * 2f - 1f) * HalfHeight;
			float scale = orthographic ? 1f : position.z;
			return transform.position + transform.rotation * new Vector3(x * scale, y * scale, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = orthographic || Mathf.Abs(local.z) < 1e-6f ? 1f : local.z;
			float x = local.x / scale / (HalfHeight * aspect), y = local.y / scale / HalfHeight;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	// Plays nothing; keeps its play state and module values.
	public class ParticleSystem : Component {
		[Serializable]
		public struct MinMaxGradient {
			public Color color;
			public Color colorMin;
			public Color colorMax;
			public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
			public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule {
			internal ParticleSystem system;
			public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
			public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
			public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
		}

		public struct EmissionModule {
			internal ParticleSystem system;
			public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
			public float rateOverTimeMultiplier { get { return system.m_Rate; } set { system.m_Rate = value; } }
		}

		[SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		[SerializeField] float m_Duration = 5f;
		[SerializeField] bool m_Loop = true;
		[SerializeField] bool m_EmissionEnabled = true;
		[SerializeField] float m_Rate = 10f;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;

		public MainModule main { get { return new MainModule { system = this }; } }
		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public float emissionRate { get { return m_Rate; } set { m_Rate = value; } }
		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { Each(withChildren, p => { p.playing = true; p.paused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Each(withChildren, p => { p.playing = false; p.paused = false; }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { Each(withChildren, p => p.paused = p.playing); }
		public void Clear() { }
		public void Clear(bool withChildren) { }

		void Each(bool withChildren, Action<ParticleSystem> action) {
			if (!withChildren) { action(this); return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
		}
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public sealed class GUILayoutOption { }

	// Immediate-mode editor GUI: draws nothing; a button is never pressed, a slider keeps its value.
	public static class GUILayout {
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}
}
