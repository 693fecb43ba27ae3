namespace OrbitSDK {
	/// <summary>
	/// A platform's value less one is its key slot in Settings.
	/// </summary>
	public enum OrbitPlatform { None = 0, Android = 1, iOS = 2 }
}
