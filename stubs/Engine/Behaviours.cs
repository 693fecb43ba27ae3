// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, coroutines and their yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>() {
			return gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component {
		bool enabledState = true;

		public bool enabled {
			get { return enabledState; }
			set {
				if (enabledState == value) return;
				enabledState = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return enabledState && gameObject.activeInHierarchy; } }
	}

	/// <summary>The engine finds the message methods (Awake, Start, Update...) by name; none is declared here.</summary>
	public class MonoBehaviour : Behaviour {
		/// <summary>Runs the routine at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			Engine.Advance(co);
			return co;
		}

		/// <summary>A method returning IEnumerator is started; a void one is called once.</summary>
		public Coroutine StartCoroutine(string methodName) {
			Engine.Send(this, methodName);
			return null;
		}

		/// <summary>Calls the named method after that much scaled time.</summary>
		public void Invoke(string methodName, float time) {
			Engine.invokes.Add((this, methodName, Engine.time + time));
		}
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame, stamp;
		internal double until;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame {
	}

	public sealed class WaitForFixedUpdate {
	}
}
