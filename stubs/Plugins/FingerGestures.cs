// Replacement for the FingerGestures plug-in: the swipe-direction maths, the drag gesture's movement and the finger events carrying the object under the finger.
using UnityEngine;

public class FingerGestures {
	/// <summary>Counter-clockwise from Right, 45 degrees apart.</summary>
	public enum SwipeDirection { Right, UpperRightDiagonal, Up, UpperLeftDiagonal, Left, LowerLeftDiagonal, Down, LowerRightDiagonal }

	public static float NormalizeAngle360(float angle) {
		angle %= 360f;
		return angle < 0 ? angle + 360f : angle;
	}

	/// <summary>The nearest of the eight directions.</summary>
	public static SwipeDirection GetSwipeDirection(Vector2 direction) {
		float angle = NormalizeAngle360(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		return (SwipeDirection)((int)((angle + 22.5f) / 45f) % 8);
	}
}

public class DragGesture {
	public Vector2 DeltaMove { get; set; }
}

public class FingerEvent {
	/// <summary>The object under the finger, or null.</summary>
	public GameObject Selection { get; set; }
}

public class FingerDownEvent : FingerEvent {
}

public class FingerUpEvent : FingerEvent {
}
