// Stand-in for UnityEngine.Object: names, Unity's null semantics, deferred Destroy, Instantiate and the Find functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name = string.Empty;
		internal bool destroyed;

		public string name {
			get { return this is Component c ? c.gameObject._name : _name; }
			set { if (this is Component c) c.gameObject._name = value; else _name = value; }
		}

		static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		// Unity destroys at the end of the frame, so the object stays usable until then.
		public static void Destroy(Object obj) {
			// A Transform is queued but left in place at the end of the frame; Unity refuses to
			// destroy a Transform and logs an error.
			if (!IsNull(obj) && !EngineHost.pendingDestroy.Contains(obj))
				EngineHost.pendingDestroy.Add(obj);
		}

		// Only a root object is kept; Unity ignores the call on a child.
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in EngineHost.objects.ToArray()) {
				if (!go.activeInHierarchy)
					continue;
				// Only components are matched, so asking for GameObject gives null here, whereas
				// Unity can return a GameObject.
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject go in EngineHost.objects.ToArray()) {
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
					if (c is T t)
						found.Add(t);
			}
			return found.ToArray();
		}

		// Copies the whole hierarchy of a GameObject (or of a component's GameObject) as a new root object.
		// Serialized fields (public or [SerializeField]) are copied the way Unity serializes them; references
		// to objects inside the copied hierarchy point at their copies.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c)
					CopyFields(c, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			EngineHost.Activate(copy);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.activeSelfField = source.activeSelfField;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
				go.transform.SetParent(parent, false);
			for (int i = 1; i < source.components.Count; i++) {
				Component c = (Component)Activator.CreateInstance(source.components[i].GetType(), true);
				c.gameObject = go;
				go.components.Add(c);
				map[source.components[i]] = c;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// The fields Unity would serialize (public or [SerializeField], of a serializable type); the stand-in's
		// own types copy all of theirs but those marked [NonSerialized].
		static FieldInfo[] SerializedFields(Type type) {
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
				return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)))
						list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static bool Serializable(Type t) {
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(ArrayList) || typeof(Object).IsAssignableFrom(t)
				|| t.Assembly == typeof(Object).Assembly || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			// A null field stays null, and a struct is returned as it is, so Object references
			// inside it keep pointing at the originals; Unity gives a null field of a
			// [Serializable] class a new instance and remaps references inside structs to the
			// copies.
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array array) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is Delegate d)
				return CopyDelegate(d, map);
			if (value is IList list) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) {
					object v = CopyValue(item, map);
					if (v != null || item == null)
						copy.Add(v);
				}
				return copy;
			}
			object result = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, result, map);
			return result;
		}

		// Like Unity's persistent listeners: a method on an object of the copied hierarchy is moved to its copy;
		// other (runtime) listeners are not copied.
		static Delegate CopyDelegate(Delegate d, Dictionary<Object, Object> map) {
			Delegate result = null;
			foreach (Delegate single in d.GetInvocationList()) {
				Object target = single.Target as Object;
				if (target == null)
					continue;
				Object newTarget = map.TryGetValue(target, out Object copy) ? copy : target;
				result = Delegate.Combine(result, Delegate.CreateDelegate(single.GetType(), newTarget, single.Method));
			}
			return result;
		}
	}
}
