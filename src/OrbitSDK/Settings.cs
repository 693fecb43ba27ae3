using UnityEngine;

namespace OrbitSDK {
	/// <summary>
	/// The Orbit SDK's settings, loaded from Resources/Orbit/Settings; one key slot per platform.
	/// </summary>
	public class Settings : ScriptableObject {
		public const string VERSION = "1.0";

		public bool InfoLogBuild;
		public bool InfoLogEditor;
		public bool TestMode;
		public string[] gameKey;
		public string[] secretKey;

		public string GetGameKey(int index) {
			return gameKey[index];
		}

		public string GetSecretKey(int index) {
			return secretKey[index];
		}
	}
}
