// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour, Transform and RectTransform.
// Positions are plain offsets: world position = parent's world position + localPosition.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) {
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>(bool includeInactive = false) {
			return gameObject.GetComponentInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName) {
			gameObject.SendMessage(methodName);
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		// Runs the routine up to its first yield now, as Unity does.
		public Coroutine StartCoroutine(IEnumerator routine) {
			return Coroutine.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in EngineHost.coroutines)
				if (c.owner == this && c.routine == routine)
					c.done = true;
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable {
		[NonSerialized] Transform _parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Vector3 _localEulerAngles;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition {
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
			set { _localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Vector3 localEulerAngles {
			get { return _localEulerAngles; }
			set { _localEulerAngles = value; }
		}

		public Vector3 localScale {
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Transform parent {
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) {
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == _parent)
				return;
			Vector3 world = position;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null)
				_parent.children.Remove(this);
			_parent = parent;
			if (parent != null) {
				parent.children.Add(this);
				// A root kept by DontDestroyOnLoad moved under another object belongs to that object's scene.
				gameObject.dontDestroy = false;
			}
			if (worldPositionStays)
				position = world;
			if (wasActive != gameObject.activeInHierarchy) {
				if (wasActive)
					EngineHost.Deactivate(gameObject);
				else
					EngineHost.Activate(gameObject);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		// Direct children by name (a path "a/b" goes down), inactive ones included.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform found = null;
				foreach (Transform child in t.children)
					if (child.name == part) {
						found = child;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public void SetAsLastSibling() {
			if (_parent == null)
				return;
			_parent.children.Remove(this);
			_parent.children.Add(this);
		}

		// Like Unity's enumerator: walks the children by index, so changes while enumerating do not throw.
		public IEnumerator GetEnumerator() {
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}
	}

	public class RectTransform : Transform {
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		Vector2 _offsetMin;
		Vector2 _offsetMax;
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);

		// The x and y of localPosition.
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta {
			get { return _sizeDelta; }
			set { _sizeDelta = value; }
		}

		public Vector2 offsetMin {
			get { return _offsetMin; }
			set { _offsetMin = value; }
		}

		public Vector2 offsetMax {
			get { return _offsetMax; }
			set { _offsetMax = value; }
		}

		public Vector2 anchorMin {
			get { return _anchorMin; }
			set { _anchorMin = value; }
		}

		public Vector2 anchorMax {
			get { return _anchorMax; }
			set { _anchorMax = value; }
		}

		public Rect rect { get { return new Rect(0f, 0f, _sizeDelta.x, _sizeDelta.y); } }
	}
}
