using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Delivers events to every listener of their name. It belongs to the loaded scene (not kept
/// across loads), so the listeners of an unloaded scene go with it.
/// </summary>
public class EventManager : MonoBehaviour {
	static EventManager _instance = null;

	Dictionary<string, List<IEventListener>> _listeners = new Dictionary<string, List<IEventListener>>();
	Queue<IEvent> _queue = new Queue<IEvent>();

	public static EventManager instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("EventManager");
				_instance = (EventManager)manager.AddComponent(typeof(EventManager));
			}
			return _instance;
		}
	}

	public void AddListener(IEventListener listener, string eventName) {
		if(!_listeners.ContainsKey(eventName))
			_listeners[eventName] = new List<IEventListener>();
		_listeners[eventName].Add(listener);
	}

	/// <summary>
	/// Delivers at once, on a copy of the list so handlers may add listeners or trigger more events.
	/// </summary>
	public void TriggerEvent(IEvent evt) {
		List<IEventListener> listeners;
		if(!_listeners.TryGetValue(evt.GetName(), out listeners))
			return;
		foreach(IEventListener listener in listeners.ToArray())
			listener.HandleEvent(evt);
	}

	public void QueueEvent(IEvent evt) {
		_queue.Enqueue(evt);
	}

	void Update() {
		// Events queued while draining wait for the next frame.
		for(int count = _queue.Count; count > 0; count--)
			TriggerEvent(_queue.Dequeue());
	}
}
