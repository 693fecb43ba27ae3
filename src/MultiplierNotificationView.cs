/*
 * Shows an animated modal that offers a rewarded video for a multiplier and reacts to how that
 * video ends. Start registers for "WatchVideoEvent", and WatchVideoForMultiplier asks the ads
 * manager for the offer. A finished result flagged as a multiplier video activates the multiplier
 * and hides the modal, while aborted or error results only hide it. Each hide queues a coin-update
 * event.
 */
using UnityEngine;
using System.Collections;

public class MultiplierNotificationView : BaseModalView, IEventListener
{

	private Animator _animatorNotif;

	public MultiplierNotificationView ()
	{
	}

	/// <summary>
	/// Returns true for every event. A finished video without a true "multiplierVideo" flag is
	/// ignored, so videos finished for other views do not activate the multiplier here.
	/// </summary>
	bool IEventListener.HandleEvent (IEvent evt)
	{
		Hashtable data = evt.GetData() as Hashtable;
		switch (evt.GetName()) 
		{
		case "WatchVideoEvent":
			if(data != null && data.ContainsKey("result"))
			{
				switch ((string)data["result"]) 
				{
					case "CLOSE_FINISHED":
						if(data.ContainsKey("multiplierVideo") && (bool)data["multiplierVideo"]) 
						{
							ActivateMultipler ();
							SetActivityIndicator (false);
						}
						break;
					case "CLOSE_ABORTED":
						Hide();
						break;
					case "ERROR":
						Hide();
						break;
				}
			}
			break;
		}
		return true;
	}

	protected override void Start ()
	{
		base.Start();
		EventManager.instance.AddListener(this, "WatchVideoEvent");
		
		_animatorNotif = GetComponent<Animator>();
	}

	public void Hide()
	{
		// Clearing "Show" first keeps a still-pending show trigger from firing after the hide.
		_animatorNotif.ResetTrigger("Show");
		_animatorNotif.SetTrigger("Hide");
		
		Hashtable eventData = new Hashtable();
		
		// The event carries an empty table, so it only signals that coins may have changed.
		EventManager.instance.QueueEvent(new CoinUpdatedEvent(eventData));
		
	}

	public void Show()
	{
		_animatorNotif.ResetTrigger("Show");
		_animatorNotif.SetTrigger("Show");
		// Moving to last sibling draws the modal above the other children of its parent.
		transform.SetAsLastSibling();
	}

	public void WatchVideoForMultiplier()
	{
		RewardAdsManager.Instance.ShowOfferForMultiplier ();
	}
	private void ActivateMultipler()
	{
		RewardAdsManager.Instance.ActivateMultiplier ();
		Hide ();
	}
	private void SetActivityIndicator(bool state)
	{
		if(state)
			Handheld.StartActivityIndicator();
		else
			Handheld.StopActivityIndicator();
	}
}
