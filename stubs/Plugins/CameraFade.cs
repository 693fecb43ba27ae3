// Replacement for the CameraFade plug-in: StartAlphaFade calls back once its delay and duration have run in unscaled time; nothing is drawn.
using System;
using UnityEngine;

public static class CameraFade {
	public static void StartAlphaFade(Color color, bool isFadeIn, float seconds, float delay, Action onComplete) {
		float left = delay + seconds;
		Engine.EveryFrame(() => {
			left -= Time.unscaledDeltaTime;
			if (left > 0)
				return true;
			onComplete?.Invoke();
			return false;
		});
	}
}
