/*
 * Connects the game to Facebook through the FB API. Instance builds one persistent object on first
 * use. FacebookLogin sends an existing session and a fresh login through the same OnLogin handler.
 * OnLogin copies the name, picture and friends into GameStateManager before any event is queued,
 * and each event is a one-entry Hashtable sent through EventManager.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Sign-in: fills GameStateManager's Name, Image and Friends and raises FacebookEvent with
/// "Login", "ImageUpdated" and "FriendsUpdated".
/// </summary>
public class FacebookManager : MonoBehaviour {
	static FacebookManager _instance = null;

	public static FacebookManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("FacebookManager");
				_instance = (FacebookManager)manager.AddComponent(typeof(FacebookManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}

	public static bool IsLoggedIn {
		get {
			return FB.IsLoggedIn;
		}
	}

	/// <summary>
	/// Logs in, or refreshes the player's data when already logged in.
	/// </summary>
	public void FacebookLogin() {
		if(FB.IsLoggedIn) {
			OnLogin(true);
		} else {
			FB.LogIn(OnLogin);
		}
	}

	void OnLogin(bool success) {
		if(success) {
			GameStateManager.Instance.Name = FB.UserName;
			GameStateManager.Instance.Image = FB.ProfilePicture;
			List<Friend> friends = new List<Friend>();
			foreach(FBFriend friend in FB.Friends) {
				friends.Add(new Friend { Name = friend.Name, Level = friend.Level });
			}
			GameStateManager.Instance.Friends = friends;
		}
		// Login is queued on failure too, carrying false; the two update events follow only on
		// success, once the data they announce is already stored.
		RaiseEvent("Login", success);
		if(success) {
			RaiseEvent("ImageUpdated", true);
			RaiseEvent("FriendsUpdated", true);
		}
	}

	void RaiseEvent(string key, bool value) {
		Hashtable data = new Hashtable(1);
		data.Add(key, value);
		EventManager.instance.QueueEvent(new FacebookEvent(data));
	}

	public void PublishScore(int score) {
		if(FB.IsLoggedIn) {
			FB.PostScore(score);
		}
	}

	public void FacebookChallengeFriends(string message, string title) {
		FB.AppRequest(message, title);
	}
}
