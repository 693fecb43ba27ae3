using UnityEngine;

/// <summary>
/// The game's log; every line goes through the engine's Debug.Log.
/// </summary>
public static class Logger {
	public static void Info(object message) {
		Debug.Log(message);
	}
}
