// Stand-in for UnityEngine (engine core): Input (keys, mouse, one touch following the mouse, gyro) and Screen, all fed by the start program.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope {
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 rotationRate { get; set; }
		public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
		public Vector3 userAcceleration { get; set; }
	}

	/// <summary>
	/// The start program sets the wanted state (SetKey, SetMouseButton, SetMousePosition); each frame compares it with
	/// the last frame's to make the Down/Up answers. While mouse button 0 is held, one touch follows the mouse.
	/// </summary>
	public static class Input {
		static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Vector3 wantedMouse, mouse, lastMouse;
		static Touch[] touchList = new Touch[0];
		static Gyroscope gyroscope = new Gyroscope();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		/// <summary>
		/// Fixed at true in this stub, whereas Unity reports whether the device supports touch.
		/// </summary>
		public static bool touchSupported { get { return true; } }
		/// <summary>
		/// Setting this changes nothing here, since NewFrame makes at most one touch; in Unity it
		/// controls whether more than one touch is handled.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static Gyroscope gyro { get { return gyroscope; } }
		/// <summary>
		/// Settable here for the start program; in Unity acceleration is read-only and comes from
		/// the device.
		/// </summary>
		public static Vector3 acceleration { get; set; } = new Vector3(0f, -1f, 0f);

		// ---- start program hooks (take effect at the next frame) ----
		public static void SetKey(KeyCode key, bool pressed) { if (pressed) wanted.Add(key); else wanted.Remove(key); }
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
		public static void SetMousePosition(Vector3 position) { wantedMouse = position; }

		internal static void NewFrame() {
			down.Clear();
			up.Clear();
			foreach (KeyCode k in wanted) if (!held.Contains(k)) down.Add(k);
			foreach (KeyCode k in held) if (!wanted.Contains(k)) up.Add(k);
			held.Clear();
			held.UnionWith(wanted);
			lastMouse = mouse;
			mouse = wantedMouse;
			bool touching = held.Contains(KeyCode.Mouse0) || up.Contains(KeyCode.Mouse0);
			if (!touching) { touchList = new Touch[0]; return; }
			Vector2 delta = mouse - lastMouse;
			TouchPhase phase = down.Contains(KeyCode.Mouse0) ? TouchPhase.Began : up.Contains(KeyCode.Mouse0) ? TouchPhase.Ended
				: delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			touchList = new[] { new Touch { fingerId = 0, position = mouse, rawPosition = mouse, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : delta, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase } };
		}

		internal static void Reset() {
			wanted.Clear(); held.Clear(); down.Clear(); up.Clear();
			wantedMouse = mouse = lastMouse = Vector3.zero;
			touchList = new Touch[0];
			gyroscope = new Gyroscope();
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>A portrait phone screen by default; the start program may set the size.</summary>
	public static class Screen {
		/// <summary>
		/// Unity's Screen.width and height are read-only; here the start program may set them
		/// directly.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// Applies the size at once, while Unity applies a resolution change at the end of the
		/// current frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
