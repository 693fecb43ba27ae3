/*
 * Shows and hides a modal through Animator triggers. A visibility flag makes a repeated Show or
 * Hide call do nothing. Each call also runs the overridable OnAnimationComplete hook and queues a
 * BaseModalAnimationEvent naming the phase, both right after the trigger is set rather than when
 * the clip ends.
 */
using UnityEngine;
using System.Collections;

public class BaseModalView : MonoBehaviour
{
	private Animator _animator;
	private bool _isVisible;

	public string AnimationIn = "InFromTop";
	public string AnimationOut = "OutBottom";

	protected virtual void Start()
	{
		_animator = GetComponent<Animator>();
	}

	public virtual void Show(bool isAnimated)
	{
		if(_isVisible) return;
		_isVisible = true;

		// Move to front
		transform.SetAsLastSibling();

		if(isAnimated) {
			_animator.SetTrigger(AnimationIn);
		} else {
			// Without animation, the fixed Show trigger is used instead of the configurable
			// AnimationIn.
			_animator.SetTrigger("Show");
		}

		OnAnimationComplete("In");
		Hashtable data = new Hashtable(1);
		data.Add("name", "In");
		EventManager.instance.QueueEvent(new BaseModalAnimationEvent(data));
	}

	public virtual void Hide(bool isAnimated)
	{
		if(!_isVisible) return;
		_isVisible = false;

		if(isAnimated) {
			_animator.SetTrigger(AnimationOut);
		} else {
			_animator.SetTrigger("Hide");
		}

		OnAnimationComplete("Out");
		Hashtable data = new Hashtable(1);
		data.Add("name", "Out");
		EventManager.instance.QueueEvent(new BaseModalAnimationEvent(data));
	}

	/// <summary>
	/// These take no arguments and forward the phase name to the same overridable hook that Show
	/// and Hide run.
	/// </summary>
	public void OnAnimationInComplete()
	{
		OnAnimationComplete("In");
	}

	public void OnAnimationOutComplete()
	{
		OnAnimationComplete("Out");
	}

	public virtual void OnAnimationComplete(string name) {
	}

	private void AutoStart()
	{
		Show(true);
	}
}
