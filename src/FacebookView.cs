/*
 * Keeps a Facebook profile panel in step with the login state. It listens for FacebookEvent,
 * refreshes name and picture after a successful login or an updated image, and hides its modal
 * without animation when the user is not logged in. Logout signs out and queues a FacebookEvent
 * with a Logout key, which this handler ignores because it checks only Login and ImageUpdated.
 */
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class FacebookView : MonoBehaviour, IEventListener
{
	public Image FbImage;
	public Text FbName;

	private BaseModalView _modal;

	private static Dictionary<string, int> _eventHashmap;
	
	bool IEventListener.HandleEvent (IEvent evt)
	{				
		Hashtable data = evt.GetData () as Hashtable;
		string name = evt.GetName ();
		if (name != null) {
			if (_eventHashmap == null) {
				// The map is built once and shared by all instances; code 0 is the only case
				// handled.
				_eventHashmap = new Dictionary<string, int> (1) {
				{"FacebookEvent", 0}
			};}
			int eventCode;
			if (_eventHashmap.TryGetValue (name, out eventCode)) {
				switch (eventCode) {
					case 0:
						// A missing data table or a value that is not a bool throws here and is
						// only logged.
						try {
							if (data.ContainsKey ("Login")) {
								if ((bool) data ["Login"]) {
									UpdateView ();
									
								}

							} else if (data.ContainsKey ("ImageUpdated") && (bool) data ["ImageUpdated"]) {
								UpdateView();
								
							}
						} catch (System.Exception e)
						{
							Logger.Info (e.Message);
						}
						
						break;
				}
				
			}
		}
		
		return true;
	}
	
	
	// Use this for initialization
	void Start ()
	{
		// Fetched before UpdateView, which may call Hide on it.
		_modal = GetComponent<BaseModalView>();
		EventManager.instance.AddListener(this, "FacebookEvent");


		UpdateView();

	}


	public void UpdateView()
	{
		if(FacebookManager.IsLoggedIn) {
			if(GameStateManager.Instance.Name != null)
				FbName.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.Facebook.Subtitle"), GameStateManager.Instance.Name);
			else
				FbName.text = string.Empty;

			
			
			if(GameStateManager.Instance.Image != null) {
				var texture = GameStateManager.Instance.Image;
				// The whole texture becomes the sprite, with its pivot at the centre.
				FbImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
		} else {
			_modal.Hide(false);
		}
	}

	public void ChallengeFriends() {
		FacebookManager.Instance.FacebookChallengeFriends(LanguageManager.Instance.GetTextValue("Notification.Facebook.ChallengeFriends"), LanguageManager.Instance.GetTextValue("Button.ChallengeFriends"));
		GameAnalytics.NewDesignEvent("Facebook:Challenge", 1f);
	}

	public void Logout() {
		FB.LogOut();

		Hashtable data = new Hashtable(1);
		data.Add("Logout", false);
		EventManager.instance.QueueEvent(new FacebookEvent(data));
	}
}
