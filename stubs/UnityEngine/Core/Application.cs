// Stand-in for UnityEngine (engine core): Application (data folder, language, platform, OpenURL and Quit logged), Debug (to standard output), SystemInfo.
using System;
using System.IO;

namespace UnityEngine {
	/// <summary>
	/// Imitates Application, Debug and SystemInfo. The start program sets their values, log calls
	/// write prefixed lines to Engine.Output, and OpenURL and Quit are only logged, with Quit also
	/// setting Engine.QuitRequested.
	/// </summary>
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application {
		/// <summary>The data folder (set by the start program from --data).</summary>
		public static string persistentDataPath { get; set; } = Path.GetFullPath("data");
		/// <summary>
		/// Unity keeps a separate cache folder; here it is the data folder itself.
		/// </summary>
		public static string temporaryCachePath { get { return persistentDataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		/// <summary>Set by the start program from --language.</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// These values are read-only in Unity but can be set here, as can persistentDataPath,
		/// systemLanguage and platform.
		/// </summary>
		public static string version { get; set; } = "1.0.13";
		public static string identifier { get; set; } = "com.telvivik.fluffyfall";
		public static string productName { get; set; } = "Fluffy Fall";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Quit(0); }
		/// <summary>Logged; the run ends at the end of the frame.</summary>
		public static void Quit(int exitCode) {
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>Lines go to Engine.Output (standard output): "msg", "WARNING: msg", "ERROR: msg", "EXCEPTION: type: message" with its stack.</summary>
	public static class Debug {
		/// <summary>Set by the start program from --debug-build.</summary>
		public static bool isDebugBuild { get; set; }

		static void Write(string prefix, object message) {
			string text = message == null ? "Null" : message.ToString();
			lock (typeof(Debug)) Engine.Output.WriteLine(prefix + text);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarning(object message) { Write("WARNING: ", message); }
		public static void LogWarning(object message, Object context) { Write("WARNING: ", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write("WARNING: ", string.Format(format, args)); }
		public static void LogError(object message) { Write("ERROR: ", message); }
		public static void LogError(object message, Object context) { Write("ERROR: ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("ERROR: ", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("EXCEPTION: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("EXCEPTION: ", exception); }
		public static void Assert(bool condition) { if (!condition) Write("ERROR: ", "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write("ERROR: ", message); }

		/// <summary>
		/// The Draw methods do nothing here; in Unity they draw lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class SystemInfo {
		public static bool supportsGyroscope { get; set; }
		public static bool supportsAccelerometer { get; set; } = true;
		public static string deviceModel { get; set; } = "stand-in";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
