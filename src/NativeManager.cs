using UnityEngine;

/// <summary>
/// Created with the other persistent managers at launch; only its Instance is used.
/// </summary>
public class NativeManager : MonoBehaviour {
	static NativeManager _instance = null;

	public static NativeManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("NativeManager");
				_instance = (NativeManager)manager.AddComponent(typeof(NativeManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}
}
