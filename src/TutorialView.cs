/*
 * Plays tutorial animation sequences on a CanvasGroup overlay and reacts to their animation
 * events. In full mode the basic sequence chains into the scrub sequence. The end of the scrub
 * sequence reports completion, unlocks the tutorial achievement once, clears NeedsTutorial, saves
 * and leaves for the map or the game scene. Otherwise any animation event hides the overlay. Start
 * stops the activity indicator that SwitchScene starts before loading a scene, and reports the
 * tutorial start.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class TutorialView : MonoBehaviour 
{
	private CanvasGroup _canvasGroup;
	private Animator _animator;
	public bool PlayFullSequence = true;

	
	// Use this for initialization
	private void Start () 
	{
		_canvasGroup = GetComponent<CanvasGroup> ();
		_animator = GetComponent<Animator> ();
		
		Handheld.StopActivityIndicator ();
		
		GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusStart, "tutorial");
	}
	
	
	public void PlaySequence (string name)
	{
		Show ();
		_animator.Play (name);
	}

	public void OnAnimationEvent (string name)
	{
		if (PlayFullSequence) 
		{
			switch (name) 
			{
				case "TutorialBasicEnd":
					PlaySequence ("TutorialScrub");
					break;
				case "TutorialScrubEnd":
					GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "tutorial");
					
					if(!AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.tutorialistic"))
					{
						AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.tutorialistic");
					}

					SaveManager.User.NeedsTutorial = false;
					SaveManager.Save();
					
					// With no level chosen the player goes to the map; otherwise the chosen level
					// is played in the game scene.
					if (GameStateManager.Instance.Level == null)
						GoToMap();
					else
						SwitchScene("Game");
					break;
				case "TutorialUndoEnd":
					break;
			}
		} 
		else 
		{
			switch (name) 
			{
				case "TutorialUndoEnd":
					break;
			}
			// Outside full mode every event name hides the overlay, including names the switch
			// does not list.
			Hide ();
		}
	}

	public void Show ()
	{
		// Alpha, interactable and blocksRaycasts change together, so the hidden overlay also stops
		// catching input.
		_canvasGroup.alpha = 1.0f;
		_canvasGroup.interactable = true;
		_canvasGroup.blocksRaycasts = true;
	}

	public void Hide ()
	{
		_canvasGroup.alpha = 0.0f;
		_canvasGroup.interactable = false;
		_canvasGroup.blocksRaycasts = false;
	}

	public void GoToMap ()
	{
		SaveManager.User.ShowStartView = false;
		SwitchScene ("Map");
	}

	public void GotoCalibration()
	{
		SwitchScene ("Calibration");
	}

	public void GoToLevel(int number)
	{
		// The level name is "Level" followed by the number, so 4 gives "Level4".
		GameStateManager.Instance.Level = "Level" + number;
		SwitchScene ("Game");
	}

	private void SwitchScene (string name)
	{
		CameraFade.StartAlphaFade (new Color32 (255, 246, 226, 255), false, 0.3f, 0.0f, () => {
			Handheld.StartActivityIndicator ();
			Application.LoadLevel (name);
			return;
		});
	}
}
