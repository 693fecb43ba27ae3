using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level node on the map, named "MapLevel" or "MapLevelBonus" plus a three-digit number.
/// Its button calls ShowLevelStartView.
/// </summary>
public class MapLevelView : MonoBehaviour {
	public Text NumberText;
	public GameObject[] Stars;
	public GameObject LockIcon;
	public GameObject CurrentMarker;
	public GameObject UnlockEffect;
	public GameObject FriendMarker;
	public Text FriendName;
	public UnlockLevelView UnlockView;

	MapLevel _properties = new MapLevel();

	public MapLevel Properties {
		get {
			return _properties;
		}
	}

	public void UpdateValues(MapLevel properties) {
		_properties = properties;
		NumberText.text = properties.Number.ToString();
		for(int i = 0; i < Stars.Length; i++) {
			Stars[i].SetActive(i < properties.Stars);
		}
		LockIcon.SetActive(IsLocked);
		CurrentMarker.SetActive(false);
	}

	public void SetAsCurrent() {
		CurrentMarker.SetActive(true);
	}

	public void PlayBonusUnlocked() {
		UnlockEffect.SetActive(true);
	}

	public void SetFriend(Friend friend) {
		FriendName.text = friend.Name;
		FriendMarker.SetActive(true);
	}

	public void HideFriend() {
		FriendMarker.SetActive(false);
	}

	/// <summary>
	/// A locked level opens the unlock modal; any other starts the level.
	/// </summary>
	public void ShowLevelStartView() {
		if(IsLocked) {
			UnlockView.ShowWithLevel(_properties, true);
			return;
		}
		GameStateManager.Instance.Level = _properties.ID;
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0f, () => {
			Handheld.StartActivityIndicator();
			Application.LoadLevel("Game");
		});
	}

	bool IsLocked {
		get {
			return _properties.State == MapLevelState.LOCKED || _properties.State == MapLevelState.BONUS_LOCKED;
		}
	}
}
