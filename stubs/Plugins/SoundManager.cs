// Stand-in for the SoundManager sound service: clips loaded by name are blank placeholders and nothing is heard; each sound played logs one line, and the sound effects' mute state is kept.
using System;
using UnityEngine;

public enum SoundDuckingSetting { DoNotDuck }

public class SoundManager {
	static bool sfxMuted;

	static SoundManager() {
		Engine.Resetting += () => sfxMuted = false;
	}

	public static SoundManager Instance { get; } = new SoundManager();

	public static AudioClip Load(string name) {
		return new AudioClip { name = name };
	}

	public static void PlaySFX(string name) {
		Played(name);
	}

	public static void PlaySFX(AudioClip clip) {
		Played(clip != null ? clip.name : "no clip");
	}

	/// <summary>Returns the playing source, the handle StopSFXObject takes.</summary>
	public static AudioSource PlaySFX(string name, bool loop, int delay, float volume, float duration, Vector3 location, Action<AudioSource> callback, SoundDuckingSetting ducking, float duckVolume, float pitch) {
		var source = new GameObject("SFX " + name).AddComponent<AudioSource>();
		source.clip = Load(name);
		source.loop = loop;
		source.Play();
		Played(name);
		return source;
	}

	public static void StopSFXObject(AudioSource source) {
		Debug.Log("SoundManager: stopped " + source.clip.name);
		UnityEngine.Object.Destroy(source.gameObject);
	}

	public static bool MuteMusic(bool mute) {
		Debug.Log("SoundManager: music " + (mute ? "muted" : "on"));
		return mute;
	}

	public static bool MuteSFX(bool mute) {
		sfxMuted = mute;
		Debug.Log("SoundManager: sound effects " + (mute ? "muted" : "on"));
		return mute;
	}

	static void Played(string name) {
		if (!sfxMuted)
			Debug.Log("SoundManager: played " + name);
	}
}
