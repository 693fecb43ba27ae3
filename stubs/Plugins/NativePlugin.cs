// Stand-in for the native platform plug-in's sharing, local notification and rate prompt services: each call logs what it would do; scheduled notifications are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum IOSDialogResult { RATED, REMIND, DECLINED }

/// <summary>Created on first use; a reset world gets a new one.</summary>
public class ISN_Singleton<T> where T : class, new() {
	static T _instance;

	static ISN_Singleton() {
		Engine.Resetting += () => _instance = null;
	}

	public static T Instance {
		get { return _instance ?? (_instance = new T()); }
	}

	public static T instance {
		get { return Instance; }
	}
}

public class IOSSocialManager : ISN_Singleton<IOSSocialManager> {
	public void FacebookPost(string text) {
		FacebookPost(text, null, null);
	}

	/// <summary>
	/// The url is dropped and nothing is posted, where the native plug-in would open the platform's
	/// share composer.
	/// </summary>
	public void FacebookPost(string text, string url, Texture2D image) {
		Debug.Log("IOSSocialManager: Facebook post \"" + text + "\"" + (image != null ? " with an image" : ""));
	}

	public void TwitterPost(string text) {
		TwitterPost(text, null, null);
	}

	public void TwitterPost(string text, string url, Texture2D image) {
		Debug.Log("IOSSocialManager: Twitter post \"" + text + "\"" + (image != null ? " with an image" : ""));
	}
}

public class IOSNotificationController : ISN_Singleton<IOSNotificationController> {
	public readonly List<ISN_LocalNotification> Scheduled = new List<ISN_LocalNotification>();

	public void RequestNotificationPermissions() {
		Debug.Log("IOSNotificationController: permissions requested");
	}

	public void RequestNotificationSettings() {
		Debug.Log("IOSNotificationController: settings requested");
	}

	public void CancelAllLocalNotifications() {
		Scheduled.Clear();
		Debug.Log("IOSNotificationController: all notifications cancelled");
	}

	public void ApplicationIconBadgeNumber(int badges) {
		Debug.Log("IOSNotificationController: icon badge " + badges);
	}
}

public class ISN_LocalNotification {
	public DateTime Date { get; private set; }
	public string Message { get; private set; }
	public int Badges { get; private set; }

	/// <summary>
	/// useSound is ignored. Schedule only adds the notification to the list and logs it; no system
	/// notification is posted.
	/// </summary>
	public ISN_LocalNotification(DateTime date, string message, bool useSound) {
		Date = date;
		Message = message;
	}

	public void SetBadgesNumber(int badges) {
		Badges = badges;
	}

	public void Schedule() {
		IOSNotificationController.Instance.Scheduled.Add(this);
		Debug.Log("IOSNotificationController: scheduled \"" + Message + "\" for " + Date + ", badge " + Badges);
	}
}

public class IOSRateUsPopUp {
	/// <summary>Raised on a later frame with REMIND.</summary>
	public event Action<IOSDialogResult> OnComplete;

	public static IOSRateUsPopUp Create() {
		var popup = new IOSRateUsPopUp();
		Debug.Log("IOSRateUsPopUp: rate prompt shown");
		Engine.Later(() => popup.OnComplete?.Invoke(IOSDialogResult.REMIND));
		return popup;
	}
}

public static class AndroidSocialGate {
	public static void StartShareIntent(string caption, string message, Texture2D image, string packageNamePattern) {
		Debug.Log("AndroidSocialGate: share to " + packageNamePattern + " \"" + message + "\"" + (image != null ? " with an image" : ""));
	}
}
