using UnityEngine;

/// <summary>
/// Created with the other persistent managers at launch; only its Instance is used.
/// </summary>
public class InputManager : MonoBehaviour {
	static InputManager _instance = null;

	public static InputManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("InputManager");
				_instance = (InputManager)manager.AddComponent(typeof(InputManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}
}
