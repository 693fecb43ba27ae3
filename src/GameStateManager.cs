using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The running game's state, kept across scene loads and not saved.
/// </summary>
public class GameStateManager : MonoBehaviour {
	static GameStateManager _instance = null;

	public GameState State;
	/// <summary>The chosen level's id, which is also its scene name.</summary>
	public string Level;
	public string LevelOverride;
	public int Crashes;
	public int MaxSpheresCurrentLevel;
	public float LevelStartedTime;
	public int SecondsToCompleteCurrentLevel;
	public int SpheresToCompleteCurrentLevel;

	public List<Friend> Friends = new List<Friend>();
	public string Name;
	public Texture2D Image;

	public static GameStateManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("GameStateManager");
				_instance = (GameStateManager)manager.AddComponent(typeof(GameStateManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Makes sure the manager exists before a scene reads it.
	/// </summary>
	public void EnsureLoaded() {
	}
}
