/*
 * Wraps Unity's Debug logging behind a global level and format. Plain Log calls, warnings and
 * tinted messages are filtered by level, errors are always written, and every message can carry
 * the frame number.
 */
using UnityEngine;

public static class MDebug {

	/// <summary>
	/// Only None and normal filter anything; All and verbose show the same set.
	/// </summary>
	public enum LogLevel { All, None, verbose, normal }
	public enum LogFormat { FULL, SHORT }

	private static LogLevel level = LogLevel.normal;
	private static LogFormat format = LogFormat.FULL;

	public static void SetLogLevel(LogLevel newLevel) {
		level = newLevel;
	}

	public static void SetLogFormat(LogFormat newFormat) {
		format = newFormat;
	}

	// verbose/All show everything, normal hides plain Log calls, None keeps only errors.
	private static bool shows(bool plain) {
		if (level == LogLevel.None) return false;
		if (plain && level == LogLevel.normal) return false;
		return true;
	}

	private static string formatted(object message) {
		// SHORT passes the message text alone, and the concatenation turns null into an empty
		// string. FULL prefixes the frame count, for example "[120] loaded".
		if (format == LogFormat.SHORT) return message + "";
		return "[" + Time.frameCount + "] " + message;
	}

	public static void Log(object message) {
		if (shows(true)) Debug.Log(formatted(message));
	}

	public static void Log(object message, Object context) {
		if (shows(true)) Debug.Log(formatted(message), context);
	}

	public static void LogWarning(object message) {
		if (shows(false)) Debug.LogWarning(formatted(message));
	}

	public static void LogWarning(object message, Object context) {
		if (shows(false)) Debug.LogWarning(formatted(message), context);
	}

	/// <summary>
	/// Errors skip the level check, so they are written even at None.
	/// </summary>
	public static void LogError(object message) {
		Debug.LogError(formatted(message));
	}

	public static void LogError(object message, Object context) {
		Debug.LogError(formatted(message), context);
	}

	private static void tinted(string colour, object message, Object context = null) {
		// Tinted output is filtered like warnings, so it still shows at normal level.
		if (!shows(false)) return;
		// Wraps the text in a rich-text colour tag that the Unity console renders; the frame
		// prefix sits inside the tag.
		string text = "<color=" + colour + ">" + formatted(message) + "</color>";
		if (context != null) {
			Debug.Log(text, context);
		} else {
			Debug.Log(text);
		}
	}

	public static void LogPink(object message) { tinted("#ff69b4", message); }
	public static void LogPink(object message, Object context) { tinted("#ff69b4", message, context); }
	public static void LogBlue(object message) { tinted("#3b7cff", message); }
	public static void LogCarnation(object message) { tinted("#f95a61", message); }
	public static void LogChatreuse(object message) { tinted("#7fff00", message); }
	public static void LogGreen(object message) { tinted("#2ecc40", message); }
	public static void LogLtBlue(object message) { tinted("#87cefa", message); }
	public static void LogOrange(object message) { tinted("#ff8c00", message); }
	public static void LogPurple(object message) { tinted("#9b59b6", message); }
	public static void LogRed(object message) { tinted("#ff3030", message); }
	public static void LogSalmon(object message) { tinted("#fa8072", message); }
	public static void LogSeaFoam(object message) { tinted("#71eeb8", message); }
	public static void LogYellow(object message) { tinted("#ffd700", message); }
}
