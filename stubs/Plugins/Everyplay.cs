// Stand-in for the Everyplay recording service: the recording state follows the calls, each of which logs one line.
using UnityEngine;

public static class Everyplay {
	static bool recording, paused;

	static Everyplay() {
		Engine.Resetting += () => recording = paused = false;
	}

	public static void StartRecording() {
		recording = true;
		paused = false;
		Debug.Log("Everyplay: recording started");
	}

	public static void StopRecording() {
		recording = paused = false;
		Debug.Log("Everyplay: recording stopped");
	}

	public static void PauseRecording() {
		paused = true;
		Debug.Log("Everyplay: recording paused");
	}

	public static void ResumeRecording() {
		paused = false;
		Debug.Log("Everyplay: recording resumed");
	}

	public static bool IsRecording() {
		return recording;
	}

	public static bool IsPaused() {
		return paused;
	}

	public static void SetMetadata(string key, object value) {
		Debug.Log("Everyplay: metadata " + key + " = " + value);
	}

	/// <summary>
	/// This only logs; no recording exists to share or play, whereas the Everyplay service opens
	/// its own views.
	/// </summary>
	public static void ShowSharingModal() {
		Debug.Log("Everyplay: sharing the last recording");
	}

	public static void PlayLastRecording() {
		Debug.Log("Everyplay: playing the last recording");
	}

	public static void ShowWithPath(string path) {
		Debug.Log("Everyplay: showing page " + path);
	}
}
