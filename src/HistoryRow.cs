/*
 * Keeps Trigger's local x so its right edge meets Background's right edge plus Offset, with
 * localScale.x used as width; Start sets it and FixedUpdate reapplies it on drift.
 */
using UnityEngine;

public class HistoryRow : MonoBehaviour {
	[SerializeField] Transform Trigger;
	[SerializeField] Transform Background;
	[SerializeField] float Offset;

	void Start() {

		Vector3 t = Trigger.localPosition;
		Vector3 b = Background.localPosition;

		// Example: a background at 0 with width 4, a trigger of width 1 and offset 0 give x = 1.5.
		t.x = b.x + (Background.localScale.x * 0.5f) - (Trigger.localScale.x * 0.5f) + Offset;
		Trigger.localPosition = t;
	}

	void FixedUpdate()
	{
		// Caluate center postion of trigger
		Vector3 source = new Vector3();
		float xPos;

		Vector3 b = Background.localPosition;
		xPos = b.x + (Background.localScale.x * 0.5f) - (Trigger.localScale.x * 0.5f) + Offset;

		if(Trigger.localPosition.x != xPos)
		{
			source = Trigger.localPosition;
			source.x = xPos;
			Trigger.localPosition = source;
		}
	}
}
