// Stand-in for the Unity engine: the UI components and UnityEvent, which draw nothing but keep their values and call their listeners.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			calls.Add(call);
		}

		public void Invoke() {
			foreach (var call in calls.ToArray()) call();
		}
	}

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) {
			calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call) {
			calls.Remove(call);
		}

		public void Invoke(T0 arg0) {
			foreach (var call in calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic {
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour {
		/// <summary>The Image on its object, which it tints.</summary>
		public Image image { get { return GetComponent<Image>(); } }
	}

	/// <summary>The host clicks it with onClick.Invoke().</summary>
	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable {
		float current;

		public float minValue;
		public float maxValue = 1;
		/// <summary>
		/// Unlike Unity's Slider, setting the value only clamps it: no change event is raised and
		/// it is never rounded to whole numbers.
		/// </summary>
		public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
	}

	public class ScrollRect : MonoBehaviour {
		public class ScrollRectEvent : UnityEvent<Vector2> {
		}

		float vertical;

		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		/// <summary>Setting a new value calls onValueChanged.</summary>
		public float verticalNormalizedPosition {
			get { return vertical; }
			set {
				// Unity passes the horizontal position as x and raises onValueChanged from
				// LateUpdate, but here x is always 0 and the event fires inside the setter.
				if (vertical == value) return;
				vertical = value;
				onValueChanged.Invoke(new Vector2(0, value));
			}
		}
	}
}
