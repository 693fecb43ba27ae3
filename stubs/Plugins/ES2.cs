// Replacement for the ES2 (Easy Save) plug-in: the string saved under a key is kept as a file of that name in Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class ES2 {
	static string FileOf(string key) {
		return Path.Combine(Application.persistentDataPath, key);
	}

	public static void Save(string value, string key) {
		File.WriteAllText(FileOf(key), value);
	}

	public static bool Exists(string key) {
		return File.Exists(FileOf(key));
	}

	/// <summary>T is string, the only type saved.</summary>
	public static T Load<T>(string key) {
		return (T)(object)File.ReadAllText(FileOf(key));
	}
}
