/*
 * Lets the player tune the texture scale of on-screen lines, which is kept in the user's save
 * data, and then leave to the game or the map. Start shows the current scale and records the level
 * in play. AddCalibration and SubCalibration step the scale and push it onto every line tagged
 * Spline. EndCalibration saves and leaves through SwitchScene, which fades out before loading.
 */
using SmartLocalization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CalibrationView : MonoBehaviour, IEventListener
{
	private Animator _animator;
	public GameController gameController;
	public Text speedText;
	public string previousLevel;

	private static Dictionary<string, int> _eventHashmap;
	
	bool IEventListener.HandleEvent (IEvent evt)
	{				
		Hashtable data = evt.GetData () as Hashtable;
		string name = evt.GetName ();
		if (name != null) {
			if (_eventHashmap == null) {
				_eventHashmap = new Dictionary<string, int> (0);
			}
			int eventCode;
			if (_eventHashmap.TryGetValue (name, out eventCode)) {
				
			}
		}
		
		return true;
	}

	private void Start()
	{
		_animator = GetComponent<Animator>();
		// F2 gives two decimals, so a scale of 3 shows as 3.00 inside the localized text.
		speedText.text = string.Format(LanguageManager.Instance.GetTextValue("Calibration.SpeedText"), SaveManager.User.textureScale.ToString("F2"));
		// Captured here so EndCalibration can return to it; a null level sends the player to the
		// map instead.
		previousLevel = GameStateManager.Instance.Level;
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), true, 0.3f, 0f, () => { Handheld.StopActivityIndicator(); Logger.Info("CalibrationView.Start ()"); });
		
	}

	public void Show()
	{
		_animator.SetTrigger("Show");
	}

	public void Hide()
	{
		_animator.SetTrigger("Hide");
	}

	public void AddCalibration()
	{
		// Steps by 0.2 within 1 to 20. For example, 19.9 becomes 20.1 and is clamped to 20, so
		// further taps at the limit change nothing.
		SaveManager.User.textureScale = Mathf.Clamp(SaveManager.User.textureScale + 0.2f, 1, 20);
		speedText.text = string.Format(LanguageManager.Instance.GetTextValue("Calibration.SpeedText"), SaveManager.User.textureScale.ToString("F2"));
		// Each line gets the new scale now, not at its next SetState, which also reads the saved
		// value.
		var lines = GameObject.FindGameObjectsWithTag("Spline");
		foreach (var currentLine in lines)
		{
			var script = currentLine.GetComponentInChildren<VectorBase>();
			script.GetLine().textureScale = SaveManager.User.textureScale;
		}
	}

	public void SubCalibration()
	{
		SaveManager.User.textureScale = Mathf.Clamp(SaveManager.User.textureScale - 0.2f, 1, 20);
		speedText.text = string.Format(LanguageManager.Instance.GetTextValue("Calibration.SpeedText"), SaveManager.User.textureScale.ToString("F2"));
		var lines = GameObject.FindGameObjectsWithTag("Spline");
		foreach (var currentLine in lines)
		{
			var script = currentLine.GetComponentInChildren<VectorBase>();
			script.GetLine().textureScale = SaveManager.User.textureScale;
		}
	}

	public void EndCalibration()
	{
		SaveManager.User.hasBeenCalibrated = true;
		// The controller object is destroyed before the save is written and the scene switches.
		Destroy (gameController.gameObject);
		SaveManager.Save();

		
		if (previousLevel == null) {
			GoToMap ();
		} else {
			GameStateManager.Instance.Level = previousLevel;
			SwitchScene("Game");
		}
	}
	
	public void GoToMap()
	{
		SaveManager.User.ShowStartView = false;
		SwitchScene ("Map");
	}

	private void SwitchScene(string name)
	{
		// The load runs in the fade's completion callback, so it starts only once the screen is
		// covered in that colour.
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0f, () => { Handheld.StartActivityIndicator(); Application.LoadLevel(name); });
	}
}
