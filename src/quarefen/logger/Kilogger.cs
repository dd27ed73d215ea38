using UnityEngine;

/// <summary>
/// The project's logger: every call goes to the engine's console, warnings and errors on their own channels.
/// </summary>
public static class Kilogger
{
	public static void Debug(object message) {
		UnityEngine.Debug.Log(message);
	}

	public static void Info(object message) {
		UnityEngine.Debug.Log(message);
	}

	public static void Warn(object message) {
		UnityEngine.Debug.LogWarning(message);
	}

	public static void Error(object message) {
		UnityEngine.Debug.LogError(message);
	}
}
