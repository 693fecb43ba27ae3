/*
 * Defines the event contract that EventManager dispatches on: an event exposes a name and an
 * untyped payload, and a listener returns a bool from HandleEvent. BaseEvent takes its name from
 * the concrete class, so each subclass here is its own channel. For example, a CoinUpdatedEvent
 * reaches the listeners registered under "CoinUpdatedEvent".
 */
using System.Collections;

public interface IEvent {
	string GetName();
	object GetData();
}

public interface IEventListener {
	bool HandleEvent(IEvent evt);
}

/// <summary>
/// An event named after its class (the name listeners register), carrying its Hashtable.
/// </summary>
public abstract class BaseEvent : IEvent {
	Hashtable _data;

	protected BaseEvent(Hashtable data) {
		_data = data;
	}

	/// <summary>
	/// GetType gives the runtime subclass, so renaming a subclass changes its event name and
	/// disconnects listeners that registered the old string.
	/// </summary>
	public string GetName() {
		return GetType().Name;
	}

	public object GetData() {
		return _data;
	}
}

public class HUDEvent : BaseEvent {
	public HUDEvent(Hashtable data) : base(data) {}
}

public class ModalEvent : BaseEvent {
	public ModalEvent(Hashtable data) : base(data) {}
}

public class GameStartedEvent : BaseEvent {
	/// <summary>
	/// Events built with base(null) carry no data, so GetData returns null for them.
	/// </summary>
	public GameStartedEvent() : base(null) {}
}

public class GameOverEvent : BaseEvent {
	public GameOverEvent() : base(null) {}
}

public class LevelFinishedEvent : BaseEvent {
	public LevelFinishedEvent() : base(null) {}
}

public class SkippedLevelEvent : BaseEvent {
	public SkippedLevelEvent() : base(null) {}
}

public class SphericalEvent : BaseEvent {
	/// <summary>
	/// The payload is a Hashtable with the fixed keys "spherical" and "type".
	/// </summary>
	public SphericalEvent(Spherical spherical, SphericalEventType type) : base(new Hashtable { { "spherical", spherical }, { "type", type } }) {}
}

public class FaceTwitEvent : BaseEvent {
	public FaceTwitEvent(Hashtable data) : base(data) {}
}

public class PurchaseEvent : BaseEvent {
	public PurchaseEvent(Hashtable data) : base(data) {}
}

public class WatchVideoEvent : BaseEvent {
	public WatchVideoEvent(Hashtable data) : base(data) {}
}

public class MultiplierAvailabilityEvent : BaseEvent {
	public MultiplierAvailabilityEvent(Hashtable data) : base(data) {}
}

public class BaseModalAnimationEvent : BaseEvent {
	public BaseModalAnimationEvent(Hashtable data) : base(data) {}
}

public class UnlockLevelEvent : BaseEvent {
	public UnlockLevelEvent(Hashtable data) : base(data) {}
}

public class CoinUpdatedEvent : BaseEvent {
	public CoinUpdatedEvent(Hashtable data) : base(data) {}
}

public class FacebookEvent : BaseEvent {
	public FacebookEvent(Hashtable data) : base(data) {}
}

public class InitEvent : BaseEvent {
	public InitEvent() : base(null) {}
}
