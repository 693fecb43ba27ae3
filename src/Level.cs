using UnityEngine;

/// <summary>
/// A level scene's settings, set in the scene.
/// </summary>
public class Level : MonoBehaviour {
	/// <summary>Most spheres per orbit.</summary>
	public int SphereCount;
	/// <summary>Time limit; 0 or less means none.</summary>
	public int SecondsToComplete;
	/// <summary>Spheres that must orbit once to win; 0 or less means every orbit must be full.</summary>
	public int SpheresToComplete;
	/// <summary>Orbits before a sphere is removed; 0 or less means never.</summary>
	public int OrbitsBeforeDestruction;
}
