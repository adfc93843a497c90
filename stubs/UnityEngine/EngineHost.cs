// Stand-in for Unity's player loop: the host's handle (EngineHost) that steps frames, registers scene builders
// and sets the next frame's input, plus the by-name message dispatch (Messages). The game never calls EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, (int buildIndex, Action build)> scenes = new Dictionary<string, (int, Action)>();
		internal static Scene activeScene = new Scene(string.Empty, -1);
		static bool building;
		static bool nextMouseDown;
		static Vector3 nextMousePosition;

		public static int frameCount { get; private set; }

		public static void RegisterScene(string name, int buildIndex, Action build) {
			scenes[name] = (buildIndex, build);
		}

		public static void Reset() {
			foreach (GameObject go in objects)
				foreach (Component c in go.components) {
					c.destroyed = true;
					go.destroyed = true;
				}
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			pendingLoads.Clear();
			scenes.Clear();
			activeScene = new Scene(string.Empty, -1);
			frameCount = 0;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			nextMouseDown = false;
			Input.Clear();
			Input.mousePos = Vector3.zero;
			PlayerPrefs.Load();
		}

		public static void Step(float deltaTime) {
			frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.mouseDown = nextMouseDown;
			// A mouse click leaves the touches empty, as the mouse does in Unity's editor.
			if (nextMouseDown)
				Input.mousePos = nextMousePosition;
			Input.anyKeyField = nextMouseDown;
			nextMouseDown = false;

			while (pendingLoads.Count > 0 && pendingLoads[0].allowSceneActivation) {
				AsyncOperation op = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadNow(op.sceneName);
				op.progress = 1f;
				op.isDone = true;
			}

			// Start runs once, before the first Update; behaviours added by a Start get theirs in the same pass.
			bool started;
			do {
				started = false;
				foreach (MonoBehaviour mb in Behaviours()) {
					if (mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy)
						continue;
					mb.started = true;
					started = true;
					if (Messages.Call(mb, "Start", null, false) is IEnumerator routine)
						mb.StartCoroutine(routine);
				}
			} while (started);

			Physics.Simulate(Time.deltaTime);

			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
					Messages.Call(mb, "Update", null, false);

			for (int i = 0; i < coroutines.Count; i++)
				coroutines[i].Tick();
			coroutines.RemoveAll(c => c.done);

			for (int i = 0; i < pendingDestroy.Count; i++)
				DestroyNow(pendingDestroy[i]);
			pendingDestroy.Clear();

			Input.Clear();
		}

		public static void Run(float seconds, float step = 1f / 30f) {
			int frames = (int)Math.Ceiling(seconds / step - 1e-4);
			for (int i = 0; i < frames; i++)
				Step(step);
		}

		public static void SetMouseDown(Vector3 screenPosition) {
			nextMouseDown = true;
			nextMousePosition = screenPosition;
		}

		public static GameObject[] Roots() {
			return objects.FindAll(go => go.transform.parent == null).ToArray();
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb)
						list.Add(mb);
			return list;
		}

		// Destroys every root not kept by DontDestroyOnLoad, then builds the scene; Awake and OnEnable run once
		// the builder has made and wired all of its objects.
		static void LoadNow(string sceneName) {
			foreach (GameObject root in Roots())
				if (!root.dontDestroy)
					DestroyNow(root);
			var scene = scenes[sceneName];
			activeScene = new Scene(sceneName, scene.buildIndex);
			building = true;
			try {
				scene.build();
			} finally {
				building = false;
			}
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
					Awake(mb);
		}

		internal static void Added(MonoBehaviour mb) {
			if (!building && mb.gameObject.activeInHierarchy)
				Awake(mb);
		}

		static void Awake(MonoBehaviour mb) {
			mb.awoken = true;
			Messages.Call(mb, "Awake", null, false);
			if (mb.enabled && !mb.destroyed)
				Messages.Call(mb, "OnEnable", null, false);
		}

		// The object has just become active in the hierarchy.
		internal static void Activate(GameObject go) {
			if (building || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>()) {
				if (mb.destroyed)
					continue;
				if (!mb.awoken)
					Awake(mb);
				else if (mb.enabled)
					Messages.Call(mb, "OnEnable", null, false);
			}
		}

		// The object has just become inactive: its coroutines stop, as in Unity.
		internal static void Deactivate(GameObject go) {
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				StopCoroutines(mb);
		}

		static void StopCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in coroutines)
				if (c.owner == mb)
					c.done = true;
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed)
				return;
			if (obj is GameObject go) {
				go.transform.parent?.children.Remove(go.transform);
				MarkDestroyed(go);
			} else if (obj is Component c && !(c is Transform)) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				if (c is MonoBehaviour mb)
					StopCoroutines(mb);
			} else if (!(obj is Component))
				obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) {
				c.destroyed = true;
				if (c is MonoBehaviour mb)
					StopCoroutines(mb);
			}
			foreach (Transform child in go.transform.children)
				MarkDestroyed(child.gameObject);
		}

		// Like Unity, an exception in a message, coroutine or click handler is logged and the frame goes on.
		public static void LogException(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}

	// Calls methods by name, as Unity's messages and SendMessage do: only the most-derived declaration of the
	// name counts (any visibility); a method of one parameter gets the value when it accepts it.
	internal static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name) {
			if (cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				List<MethodInfo> list = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(m);
				if (list.Count > 0) {
					found = list.ToArray();
					break;
				}
			}
			return cache[(type, name)] = found;
		}

		// Returns the method's result, or null when the component has no such method.
		internal static object Call(MonoBehaviour target, string name, object value, bool hasValue) {
			Call(target, name, value, hasValue, out object result);
			return result;
		}

		static bool Call(MonoBehaviour target, string name, object value, bool hasValue, out object result) {
			result = null;
			MethodInfo[] methods = Find(target.GetType(), name);
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) {
					chosen = m;
					break;
				}
				if (ps.Length == 0 && chosen == null)
					chosen = m;
			}
			if (chosen == null)
				return false;
			try {
				result = chosen.Invoke(target, chosen.GetParameters().Length == 1 ? new object[] { value } : null);
			} catch (TargetInvocationException e) {
				EngineHost.LogException(e);
			}
			return true;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			if (!go.activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Call(mb, name, value, hasValue, out object _);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + name + " has no receiver!");
		}
	}
}
