using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a level's orbits in the unlock modal: the level scene is loaded additively and its root
/// (tagged "Level") is kept under this object until UnloadPreview.
/// </summary>
public class LevelPreviewView : MonoBehaviour {
	GameObject _level;
	bool _isBusy;

	public bool IsBusy {
		get {
			return _isBusy;
		}
	}

	public void LoadPreview(string id) {
		StartCoroutine(Load(id));
	}

	IEnumerator Load(string id) {
		_isBusy = true;
		Application.LoadLevelAdditive(id);
		// The additive load completes at the end of this frame.
		yield return null;
		foreach(GameObject level in GameObject.FindGameObjectsWithTag("Level")) {
			if(level.transform.parent == null) {
				_level = level;
				_level.transform.parent = transform;
			}
		}
		if(_level != null) {
			// As in Spline.AdjustCheckAndDropPoints, the shapes have built their lines after one physics step.
			yield return new WaitForFixedUpdate();
			foreach(Spline spline in _level.GetComponentsInChildren<Spline>()) {
				if(!spline.IsObstacle) {
					spline.Vector.SetState(ShapeState.PREVIEW);
				}
			}
		}
		_isBusy = false;
	}

	public void UnloadPreview() {
		if(_level != null) {
			Destroy(_level);
			_level = null;
		}
	}
}
