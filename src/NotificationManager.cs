using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queues messages and shows them one toast at a time; each toast asks for the next when it closes.
/// </summary>
public class NotificationManager : MonoBehaviour {
	static NotificationManager _instance = null;

	Queue<KeyValuePair<string, NotificationStyle>> _queue = new Queue<KeyValuePair<string, NotificationStyle>>();
	// Destroyed with its scene, it then reads as null: the queue goes on at the next frame.
	NotificationView _current;

	public static NotificationManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("NotificationManager");
				_instance = (NotificationManager)manager.AddComponent(typeof(NotificationManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}

	void Update() {
		if(_current == null && _queue.Count > 0)
			ShowNextNotification();
	}

	public void ShowNotification(string message, NotificationStyle style) {
		_queue.Enqueue(new KeyValuePair<string, NotificationStyle>(message, style));
		if(_current == null)
			ShowNextNotification();
	}

	public void ShowNextNotification() {
		_current = null;
		if(_queue.Count == 0)
			return;

		KeyValuePair<string, NotificationStyle> notification = _queue.Dequeue();
		Logger.Info("Notification: " + notification.Key);

		GameObject view = (GameObject)Instantiate(Resources.Load("NotificationView", typeof(GameObject)));
		_current = view.GetComponent<NotificationView>();
		_current.SetStyle(notification.Value);
		_current.SetMessage(notification.Key);
		_current.SlideIn();
	}
}
