// Replacement for the iTween plug-in: ValueTo tweens a float, sending its "onupdate" message with the value each frame and "oncomplete" at the end.
using System;
using System.Collections;
using UnityEngine;

public class iTween {
	public enum EaseType { easeOutQuad }

	public static Hashtable Hash(params object[] args) {
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Reads "from", "to", "time", "onupdate" and "oncomplete"; the only ease used is easeOutQuad.</summary>
	public static void ValueTo(GameObject target, Hashtable args) {
		float from = Convert.ToSingle(args["from"]), to = Convert.ToSingle(args["to"]), time = Convert.ToSingle(args["time"]);
		string onUpdate = (string)args["onupdate"], onComplete = (string)args["oncomplete"];
		float passed = 0;
		Engine.EveryFrame(() => {
			if (target == null)
				return false;
			passed += Time.deltaTime;
			float t = Math.Min(passed / time, 1f);
			target.SendMessage(onUpdate, from + (to - from) * t * (2 - t));
			if (t < 1)
				return true;
			target.SendMessage(onComplete);
			return false;
		});
	}
}
