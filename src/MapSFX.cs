using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map SFX.
/// </summary>
public class MapSFX : MonoBehaviour
{
	public string SFXName = string.Empty;

	public float Volume = 1.0f;

	public ScrollRect ScrollView;

	public bool Loop;
	public float StartPlayingAt;
	public float StopPlayingAt;
	public bool PlayOnlyOnAnimationEvent;

	private AudioSource _as;
	/// <summary>
	/// Start scales both play bounds by this factor once, so inspector values are given before
	/// scaling.
	/// </summary>
	private float multiplier = 0.759f;
	private bool _isVisible = false;
	
	// Use this for initialization
	void Start ()
	{
		ScrollView.onValueChanged.AddListener(OnScroll);
		StartPlayingAt *= multiplier;
		StopPlayingAt *= multiplier;
	}

	public void PlaySFX()
	{
		// A looping sound still playing is stopped first, so that its source is not lost.
		if(Loop)
		{
			StopSFX ();
		}

		// We ignore ducking as we do not want to duck background sounds

		_as = SoundManager.PlaySFX( SFXName, Loop, 0, Volume, float.MaxValue , default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1.0f);
	}
	
	public void StopSFX()
	{
		if(_as != null)
		{
			SoundManager.StopSFXObject(_as);
			_as = null;
		}
	}

	public void PlaySFXOnAnimationEvent()
	{
		// Animation events only play while the scroll position is inside the range.
		if(_isVisible)
		{
			PlaySFX ();
		}
	}

	void OnScroll(Vector2 value)
	{
		// Strict bounds: a position exactly on either bound counts as outside.
		if(ScrollView.verticalNormalizedPosition > StartPlayingAt && ScrollView.verticalNormalizedPosition < StopPlayingAt)
		{
			// Playing only on the change into range stops every scroll event from restarting the
			// sound.
			if(!_isVisible)
			{
				_isVisible = true;
				if(!PlayOnlyOnAnimationEvent)
				{
					PlaySFX ();
				}
			}
		}
		else 
		{
			if(_isVisible)
			{
				_isVisible = false;
				// Non-looping sounds are left to finish on their own.
				if(Loop)
				{
					StopSFX ();
				}
			}
		}
	}

	void OnDestroy()
	{
		ScrollView.onValueChanged.RemoveListener(OnScroll);
		StopSFX ();
	}
}
