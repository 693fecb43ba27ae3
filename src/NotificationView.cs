/*
 * Drives one toast notification. It slides from its resting anchored position to a fixed y, waits,
 * slides back, destroys itself and asks the notification manager for the next one. SlideIn chains
 * SlideOut, which chains Close, so a single SlideIn call runs the whole cycle. Every tween uses
 * estimated time.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationView : MonoBehaviour
{
	private const float SLIDE_DURATION = 0.25f;
	private const float SLIDE_TARGET = -132.0f;
	
	private NotificationManager _manager;
	
	private RectTransform _transform;
	private Vector2 _position;
	private Vector2 _target;
	
	private Text _text;
	
	private void Awake()
	{
		_manager = NotificationManager.Instance;
		
		_transform = GetComponent<RectTransform>();
		// The resting position is captured in Awake so SlideOut returns to where the object was
		// placed; _target differs from it only in y.
		_position = _transform.anchoredPosition;
		_target = _transform.anchoredPosition;
		_target.y = SLIDE_TARGET;
		
		_text = transform.Find("Text").GetComponent<Text>();
	}

	private void OnEnable()
	{
		_transform.SetAsLastSibling();
	}
	
	public void SetStyle(NotificationStyle style)
	{
		switch (style) 
		{
		
			case NotificationStyle.SUCCESS:
				// Only SUCCESS and ERROR recolor; any other style keeps the image's existing
				// color.
				GetComponent<Image>().color = new Color32(144, 198, 149, 255);
				break;
			case NotificationStyle.ERROR:
				GetComponent<Image>().color = new Color32(226, 106, 106, 255);
				break;
		}
	}
	
	public void SetMessage(string message)
	{
		_text.text = message;
	}
	
	public void SlideIn()
	{
		LeanTween.move(_transform, _target, SLIDE_DURATION)
			.setEase(LeanTweenType.easeOutBack)
			.setOnComplete(SlideOut)
			.setUseEstimatedTime(true);
	}
	
	public void SlideOut()
	{
		LeanTween.move(_transform, _position, SLIDE_DURATION)
			.setEase(LeanTweenType.easeInExpo)
			.setOnComplete(Close)
			.setDelay(2.0f)
			.setUseEstimatedTime(true);
	}
	
	public void Close()
	{
		LeanTween.cancel(gameObject);
		
		// The manager is read once in Awake; if it was null then, the queue is not advanced.
		if(_manager != null)
			_manager.ShowNextNotification();
		
		Destroy(gameObject);
	}
}
