/*
 * Blinks the child mesh with LeanTween: it fades to 0 over 0.3 s, back to 1 over 0.3 s, then waits
 * BlinkPause before repeating.
 */
using UnityEngine;

public class Finger : MonoBehaviour {
	
	[SerializeField] bool ShouldBlinkOnAwake;
	[SerializeField] float BlinkPause = 1f;
	GameObject RenderedObject;
	bool _stop = false;
	
	void Awake() {
		_stop = false;
		RenderedObject = GetComponentInChildren<MeshRenderer>().gameObject;
		
		if(ShouldBlinkOnAwake)
			Blink ();
	}
	
	public void Blink()
	{
		// Checked once per cycle, so Stop lets the running fades finish before the loop halts.
		if(_stop) return;

		LeanTween.alpha(RenderedObject, 0f, 0.3f).setEase(LeanTweenType.linear).setOnComplete(
			() => { 
				LeanTween.alpha(RenderedObject, 1f, 0.3f).setEase(LeanTweenType.linear).
						setOnComplete( () => { Invoke("Blink", BlinkPause); });});
	}

	/// <summary>
	/// Restores full alpha before hiding the object.
	/// </summary>
	public void Reset() {
		_stop = true;
		LeanTween.cancel(RenderedObject);
		LeanTween.alpha(RenderedObject, 1f, 0.1f).setEase(LeanTweenType.linear).setOnComplete(()=>
				{ this.gameObject.SetActive(false); } );
	}

	public void Stop(){
		_stop = true;
	}
}
