// Stand-in for UnityEngine.GameObject: components, active state, tag, layer, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		// components[0] is always the transform.
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool dontDestroy;

		/// <summary>
		/// Any string is accepted here; Unity rejects a tag that its tag manager does not define.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			// Every object gets a RectTransform here; Unity's new GameObject gets a plain
			// Transform.
			components.Add(new RectTransform { gameObject = this });
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy {
			get {
				Transform parent = transform.parent;
				return activeSelfField && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value) {
			if (value == activeSelfField)
				return;
			bool before = activeInHierarchy;
			activeSelfField = value;
			if (before == activeInHierarchy)
				return;
			if (value)
				EngineHost.Activate(this);
			else
				EngineHost.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType) {
			if (typeof(Transform).IsAssignableFrom(componentType))
				return transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
				EngineHost.Added(mb);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>() {
			return components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		// Depth first; the object itself is always searched, a child only when it is active itself
		// (the game reads texts under objects it activates right after).
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			foreach (Component c in components)
				if (c is T t)
					return t;
			foreach (Transform child in transform.children) {
				if (!includeInactive && !child.gameObject.activeSelf)
					continue;
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		// Depth first, this object first.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) {
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>(bool includeInactive = false) {
			for (Transform t = transform; t != null; t = t.parent) {
				if (!includeInactive && !t.gameObject.activeInHierarchy)
					continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		// Only active objects are found.
		public static GameObject Find(string name) {
			foreach (GameObject go in EngineHost.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public void SendMessage(string methodName) {
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			Messages.Send(this, methodName, value, true, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			Messages.Send(this, methodName, null, false, options);
		}
	}
}
