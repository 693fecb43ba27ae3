// Stand-in for the Unity engine: GameObject, its components, activation and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep;

		public string tag = "Untagged";
		public int layer;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }

		/// <summary>Adding RectTransform here (or later) replaces the Transform.</summary>
		public GameObject(string name, params Type[] types) : this(name, true) {
			foreach (var type in types) AddComponent(type);
		}

		internal GameObject(string name, bool withTransform) {
			this.name = name;
			asset = Engine.assetDepth > 0;
			(asset ? Engine.assets : Engine.objects).Add(this);
			if (withTransform) Attach(new Transform());
		}

		internal Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (transform == null) transform = (Transform)c;
			if ((c is Collider || c is Collider2D) && !asset) Engine.colliders.Add(c);
			return c;
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : ReplaceTransform(type);
			var c = Attach((Component)Activator.CreateInstance(type, true));
			if (c is MonoBehaviour mb) Engine.Activate(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		Transform ReplaceTransform(Type type) {
			var old = transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.gameObject = this;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.parentT = old.parentT;
			t.children = old.children;
			foreach (var child in t.children) child.parentT = t;
			if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
			components[components.IndexOf(old)] = t;
			transform = t;
			old.destroyed = true;
			return t;
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>The component whose class has that name, e.g. "QuarterCircle".</summary>
		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public Component[] GetComponents(Type type) {
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public Component GetComponentInChildren(Type type) {
			return InChildren(type, false).FirstOrDefault();
		}

		public T GetComponentInChildren<T>() {
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		/// <summary>Depth first, this object included; inactive objects only when asked.</summary>
		IEnumerable<Component> InChildren(Type type, bool inactive) {
			if (!inactive && !activeInHierarchy) return Enumerable.Empty<Component>();
			return GetComponents(type).Concat(transform.children.SelectMany(t => t.gameObject.InChildren(type, inactive)));
		}

		public Component GetComponentInParent(Type type) {
			for (var t = transform; t != null; t = t.parentT)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c) return c;
			return null;
		}

		public T GetComponentInParent<T>() {
			return (T)(object)GetComponentInParent(typeof(T));
		}

		/// <summary>Calls the named method (0 or 1 parameter) on every script of this object.</summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.Send(mb, methodName, value);
		}

		public static GameObject Find(string name) {
			// Matches the whole name only, so a path such as "Parent/Child" finds nothing here,
			// while Unity walks such a path down the hierarchy.
			return Engine.objects.FirstOrDefault(go => !go.destroyed && go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) {
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// A tag that is not defined gives an empty array here, and null from FindWithTag,
			// where Unity throws a UnityException for an undefined tag.
			return Engine.objects.Where(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
