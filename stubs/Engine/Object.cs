// Stand-in for the Unity engine: the base of every engine object, its null rule, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		int id = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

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

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj, float t = 0) {
			Engine.Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.Root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			return Clone(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, position, rotation);
		}

		public static Object[] FindObjectsOfType(Type type) {
			return Engine.Find(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.Find(typeof(T), false).Cast<T>().ToArray();
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Copies a GameObject hierarchy with every field of its components, references inside it pointing into the copy.</summary>
		static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) {
				var copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = Copy(source, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component)
					foreach (var field in Fields(pair.Key.GetType()))
						field.SetValue(pair.Value, Map(field.GetValue(pair.Key), map));
			var t = root.transform;
			t.localPosition = position ?? source.transform.position;
			t.localRotation = position.HasValue ? rotation : source.transform.rotation;
			if (root.activeInHierarchy) Engine.Enable(root);
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
			go.active = source.active;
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

		static object Map(object value, Dictionary<Object, Object> map) {
			switch (value) {
				case Object o:
					return map.TryGetValue(o, out var copy) ? copy : o;
				case Array array:
					var newArray = (Array)array.Clone();
					if (!array.GetType().GetElementType().IsValueType)
						for (int i = 0; i < array.Length; i++) newArray.SetValue(Map(array.GetValue(i), map), i);
					return newArray;
				case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var newList = (IList)Activator.CreateInstance(list.GetType());
					foreach (var item in list) newList.Add(Map(item, map));
					return newList;
				case Events.UnityEventBase e:
					return e.Copy(d => d.Target is Object target && map.TryGetValue(target, out var newTarget) ? Delegate.CreateDelegate(d.GetType(), newTarget, d.Method) : d);
				default:
					return value;
			}
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}
}
