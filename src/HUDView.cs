/*
 * Drives the heads-up display. The star counter delegates to CollectionView, and the time bar
 * stays hidden until InitTimeBar gives it a range.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDView : MonoBehaviour
{
	private int _starCount;
	private CollectionView _stars;
	private Slider _timeBar;

	private void Awake()
	{
		_stars = transform.Find("StarCounter").GetComponent<CollectionView>();
		_timeBar = transform.Find("TimeBar").GetComponent<Slider>();
		_timeBar.gameObject.SetActive(false);
	}

	public void SetStarCount(int value)
	{
		_stars.SetCount(value);
	}

	public void HideStarCount()
	{
		_stars.gameObject.SetActive(false);
	}

	public void InitTimeBar(float maxValue)
	{
		_timeBar.gameObject.SetActive(true);
		_timeBar.minValue = 0;
		_timeBar.maxValue = maxValue;
		_timeBar.value    = maxValue;
	}

	public void SetTimeBarValue(float value)
	{
		// The argument is time used, so the bar shows time left; with a maximum of 30 and 10 used,
		// it shows 20.
		_timeBar.value = _timeBar.maxValue - value;
	}
}
