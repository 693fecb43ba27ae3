using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// The modal shown after a level was skipped.
/// </summary>
public class LevelSkippedView : MonoBehaviour {
	public Text Title;

	BaseModalView _modal;

	void Start() {
		_modal = GetComponent<BaseModalView>();
	}

	public void Show(int levelNumber, bool isAnimated) {
		Title.text = string.Format(LanguageManager.Instance.GetTextValue("LevelXSkipped"), levelNumber);
		_modal.Show(isAnimated);
	}
}
