/*
 * Plays a named sound effect through SoundManager each time the Button on this GameObject is
 * clicked; the default name is "tap".
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSFX : MonoBehaviour
{
	private Button button;
	public string SFXName = "tap";

	private void Start ()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(PlaySFX);
	}

	public void PlaySFX ()
	{
		SoundManager.PlaySFX(SFXName);
	}

	public void PlaySFX (string name)
	{
		SoundManager.PlaySFX(name);
	}
}
