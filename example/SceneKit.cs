// Helpers for building scene objects in code (the start's stand-in for Unity's scene files).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit {
	public static GameObject Obj(string name, Transform parent = null) {
		GameObject go = new GameObject(name);
		if(parent) go.transform.SetParent(parent);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	public static Text Label(Transform parent, string name, string text = "") {
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	public static Button Btn(Transform parent, string name, Action onClick = null, string text = null) {
		Button b = Add<Button>(name, parent);
		b.gameObject.AddComponent<Image>();
		if(onClick != null) b.onClick.AddPersistentListener(() => onClick());
		if(text != null) Label(b.transform, "Text", text);
		return b;
	}

	public static Toggle Tog(Transform parent, string name, Action<bool> onChange = null) {
		Toggle t = Add<Toggle>(name, parent);
		if(onChange != null) t.onValueChanged.AddListener(v => onChange(v));
		return t;
	}

	public static InputField Field(Transform parent, string name, Action<string> onEndEdit = null) {
		InputField f = Add<InputField>(name, parent);
		Label(f.transform, "Text");
		if(onEndEdit != null) f.onEndEdit.AddListener(s => onEndEdit(s));
		return f;
	}

	static Transform prefabs;

	// Called by each scene builder first: the next Prefab() opens a new holder in this scene.
	public static void Begin() {
		prefabs = null;
	}

	// A template for Instantiate: active itself, kept under the inactive root "Prefabs".
	public static GameObject Prefab(string name) {
		if(!prefabs) {
			prefabs = Obj("Prefabs").transform;
			prefabs.gameObject.SetActive(false);
		}
		return Obj(name, prefabs);
	}

	public static Sprite[] Sprites(int count) {
		Sprite[] sprites = new Sprite[count];
		for(int i = 0; i < count; i++) sprites[i] = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
		return sprites;
	}

	// A button calling target.method(arg); being a component's method, it is copied with a prefab.
	public static void Call(Button b, Component target, string method, int arg) {
		ButtonCall c = b.gameObject.AddComponent<ButtonCall>();
		c.target = target;
		c.method = method;
		c.arg = arg;
		b.onClick.AddPersistentListener(c.Run);
	}

	// "Menus/Main/Arcade": a root object, then children by name; inactive objects included. A segment may
	// also be "#2" (child index) or the text a child shows (a spawned row: "Content/Arcade03").
	public static GameObject FindPath(string path) {
		string[] parts = path.Split('/');
		foreach(GameObject root in EngineHost.Roots()) {
			if(root == null || root.name != parts[0]) continue;
			Transform t = root.transform;
			for(int i = 1; i < parts.Length && t; i++) t = Child(t, parts[i]);
			if(t) return t.gameObject;
		}
		return null;
	}

	static Transform Child(Transform t, string part) {
		Transform found = t.Find(part);
		if(found) return found;
		if(part.StartsWith("#") && int.TryParse(part.Substring(1), out int index) && index < t.childCount) return t.GetChild(index);
		foreach(Transform child in t) {
			foreach(Text text in child.GetComponentsInChildren<Text>(true)) {
				if(text.text == part) return child;
			}
		}
		return null;
	}
}

public class ButtonCall : MonoBehaviour {
	public Component target;
	public string method;
	public int arg;

	public void Run() {
		target.GetType().GetMethod(method).Invoke(target, new object[] { arg });
	}
}
