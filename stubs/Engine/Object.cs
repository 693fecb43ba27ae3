// Stand-in for the Unity engine: the base of every engine object, its null rule, Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		int id = ++lastId;
		internal bool destroyed;

		public virtual string name { get; set; } = "";

		public int GetInstanceID() {
			return id;
		}

		static bool Alive(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		/// <summary>A destroyed object equals null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b) {
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return Alive(o);
		}

		public override bool Equals(object other) {
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode() {
			return id;
		}

		public static void Destroy(Object obj, float t = 0) {
			Engine.Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.Root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			// Only a GameObject can be copied here, and a component throws InvalidCastException,
			// while Unity clones the component's whole GameObject and returns the cloned
			// component.
			var t = ((GameObject)original).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		/// <summary>Copies a GameObject hierarchy with every field of its components, references inside it pointing into the copy.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			// The copy keeps the original's name, where Unity appends "(Clone)" to the name of the
			// root copy.
			var root = Copy((GameObject)original, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component)
					foreach (var field in Fields(pair.Key.GetType()))
						field.SetValue(pair.Value, Map(field.GetValue(pair.Key), map));
			root.transform.localPosition = position;
			root.transform.localRotation = rotation;
			if (root.activeInHierarchy) Engine.Enable(root);
			return root;
		}

		public static Object[] FindObjectsOfType(Type type) {
			return Engine.Find(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.Find(typeof(T), false).Cast<T>().ToArray();
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
			map[source] = go;
			foreach (var c in source.components)
				if (!c.destroyed) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (var child in source.transform.children) {
				var t = Copy(child.gameObject, map).transform;
				t.parentT = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}

		static FieldInfo[] Fields(Type type) {
			if (!fieldCache.TryGetValue(type, out var fields)) {
				var list = new List<FieldInfo>();
				for (var t = type; t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))));
				fieldCache[type] = fields = list.ToArray();
			}
			return fields;
		}

		/// <summary>References into the copied hierarchy are redirected; arrays are copied.</summary>
		static object Map(object value, Dictionary<Object, Object> map) {
			if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
			if (!(value is Array array)) return value;
			var newArray = (Array)array.Clone();
			for (int i = 0; i < array.Length; i++) newArray.SetValue(Map(array.GetValue(i), map), i);
			return newArray;
		}
	}

	public class ScriptableObject : Object {
	}
}
