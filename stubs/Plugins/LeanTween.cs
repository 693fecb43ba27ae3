// Replacement for the LeanTween plug-in: alpha, scale and move tweens and delayed calls that run frame by frame and then call their completion.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutBack, easeInExpo }

/// <summary>One running tween; the setters chain on it right after it is started.</summary>
public class LTDescr {
	internal GameObject target;
	internal bool isAlpha;
	internal Func<Vector3> get;
	internal Action<Vector3> set;
	internal Vector3 from, to;
	internal float time, delay, passed;
	bool started, unscaled;
	LeanTweenType ease;
	Action onComplete;

	public LTDescr setEase(LeanTweenType ease) {
		this.ease = ease;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setDelay(float delay) {
		this.delay = delay;
		return this;
	}

	/// <summary>true: runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) {
		unscaled = useEstimatedTime;
		return this;
	}

	/// <summary>Ends when done, cancelled or its object is destroyed.</summary>
	internal bool Tick() {
		if (get != null && target == null)
			LeanTween.running.Remove(this);
		if (!LeanTween.running.Contains(this))
			return false;
		float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0) {
			delay -= dt;
			return true;
		}
		if (!started) {
			started = true;
			if (get != null)
				from = get();
		}
		passed += dt;
		float t = time > 0 ? Math.Min(passed / time, 1f) : 1f;
		if (set != null)
			set(from + (to - from) * Ease(t));
		if (t < 1)
			return true;
		LeanTween.running.Remove(this);
		onComplete?.Invoke();
		return false;
	}

	float Ease(float t) {
		switch (ease) {
			case LeanTweenType.easeOutBack:
				t -= 1;
				return t * t * (2.70158f * t + 1.70158f) + 1;
			case LeanTweenType.easeInExpo:
				return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
			default:
				return t;
		}
	}
}

public static class LeanTween {
	internal static readonly List<LTDescr> running = new List<LTDescr>();

	static LeanTween() {
		Engine.Resetting += running.Clear;
	}

	/// <summary>Fades the SpriteRenderer, else the Renderer's material, else the TextMesh; it replaces an earlier alpha tween on the object.</summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time) {
		running.RemoveAll(d => d.isAlpha && (object)d.target == gameObject);
		var descr = new LTDescr { isAlpha = true, get = () => new Vector3(GetAlpha(gameObject), 0, 0), set = v => SetAlpha(gameObject, v.x), to = new Vector3(to, 0, 0) };
		return Start(descr, gameObject, time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		Transform t = gameObject.transform;
		return Start(new LTDescr { get = () => t.localScale, set = v => t.localScale = v, to = to }, gameObject, time);
	}

	/// <summary>Moves the world position.</summary>
	public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
		Transform t = gameObject.transform;
		return Start(new LTDescr { get = () => t.position, set = v => t.position = v, to = to }, gameObject, time);
	}

	/// <summary>Moves the anchoredPosition.</summary>
	public static LTDescr move(RectTransform rectTransform, Vector2 to, float time) {
		var descr = new LTDescr { get = () => rectTransform.anchoredPosition, set = v => rectTransform.anchoredPosition = v, to = to };
		return Start(descr, rectTransform.gameObject, time);
	}

	public static LTDescr delayedCall(float delayTime, Action callback) {
		return Start(new LTDescr(), null, delayTime).setOnComplete(callback);
	}

	/// <summary>Drops every tween on the object without calling its completion.</summary>
	public static void cancel(GameObject gameObject) {
		running.RemoveAll(d => (object)d.target == gameObject);
	}

	static LTDescr Start(LTDescr descr, GameObject target, float time) {
		descr.target = target;
		descr.time = time;
		running.Add(descr);
		Engine.EveryFrame(descr.Tick);
		return descr;
	}

	static float GetAlpha(GameObject go) {
		var sprite = go.GetComponent<SpriteRenderer>();
		if (sprite != null)
			return sprite.color.a;
		var renderer = go.GetComponent<Renderer>();
		if (renderer != null)
			return renderer.material.color.a;
		var text = go.GetComponent<TextMesh>();
		return text != null ? text.color.a : 1f;
	}

	static void SetAlpha(GameObject go, float a) {
		var sprite = go.GetComponent<SpriteRenderer>();
		var renderer = go.GetComponent<Renderer>();
		var text = go.GetComponent<TextMesh>();
		if (sprite != null)
			sprite.color = WithAlpha(sprite.color, a);
		else if (renderer != null)
			renderer.material.color = WithAlpha(renderer.material.color, a);
		else if (text != null)
			text.color = WithAlpha(text.color, a);
	}

	static Color WithAlpha(Color c, float a) {
		c.a = a;
		return c;
	}
}
