// The start: does Unity's part. Registers the two scenes, loads "Menu" and steps frames at 1/30 s while
// it reads one command a line from standard input (see README). GAME_DATA_PATH picks the data folder
// (PlayerPrefs and records; read by the engine stand-in), http_proxy where the game's requests go.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
	const float Frame = 1f / 30f;

	public static void Main() {
		MenuScene.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Run(0.1f, Frame);
		string line;
		while((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if(line == string.Empty || line.StartsWith("#")) continue;
			if(line == "quit") break;
			try {
				Command(line);
			} catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine("error: bad command: " + line);
			}
			EngineHost.Run(0.1f, Frame);
		}
	}

	public static void Command(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(words[0].Length).Trim();
		switch(words[0]) {
		case "tap":
			Tap(rest);
			break;
		case "type":
			int space = rest.IndexOf(' ');
			string path = space < 0 ? rest : rest.Substring(0, space);
			InputField field = Find<InputField>(path);
			if(!field) return;
			field.text = space < 0 ? string.Empty : rest.Substring(space + 1);
			field.onEndEdit.Invoke(field.text);
			break;
		case "touch":
			EngineHost.SetMouseDown(new Vector3(Number(words[1]), Number(words[2]), 0));
			EngineHost.Step(Frame);
			break;
		case "press":
		case "drag":
		case "release":
			Pointer(words[0], string.Join(" ", words, 1, words.Length - 3), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
			break;
		case "scroll":
			ScrollRect scroll = Find<ScrollRect>(string.Join(" ", words, 1, words.Length - 2));
			if(scroll) scroll.verticalNormalizedPosition = Number(words[words.Length - 1]);
			break;
		case "wait":
			EngineHost.Run(Number(words[1]), Frame);
			break;
		case "screen":
			Show();
			break;
		default:
			Console.WriteLine("error: unknown command: " + line);
			break;
		}
	}

	static float Number(string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static T Find<T>(string path) where T : Component {
		GameObject go = SceneKit.FindPath(path);
		T found = go ? go.GetComponent<T>() : null;
		if(!found) Console.WriteLine("error: no " + typeof(T).Name + " at " + path);
		return found;
	}

	// As on a touch screen: the control must be shown and usable (its own flag and every CanvasGroup above).
	static bool Usable(Selectable control) {
		if(!control.gameObject.activeInHierarchy || !control.interactable) return false;
		for(Transform t = control.transform; t; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if(group && !group.interactable) return false;
		}
		return true;
	}

	static void Tap(string path) {
		GameObject go = SceneKit.FindPath(path);
		Selectable control = go ? (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>() : null;
		if(!control) {
			Console.WriteLine("error: no button or toggle at " + path);
			return;
		}
		// A transition may still be running: give it up to a second.
		for(float waited = 0; !Usable(control) && waited < 1f; waited += Frame) EngineHost.Step(Frame);
		if(!Usable(control)) {
			Console.WriteLine("error: " + path + " is not shown or not usable");
			return;
		}
		if(control is Button button) {
			try {
				button.onClick.Invoke();
			} catch(Exception e) {
				EngineHost.LogException(e);
			}
		} else {
			Toggle toggle = (Toggle)control;
			toggle.isOn = !toggle.isOn;	// the setter sends onValueChanged
		}
	}

	// Pointer events on an object: its handlers named BeginHold, Drag and EndHold (as an EventTrigger would call them).
	static void Pointer(string kind, string path, float x, float y) {
		GameObject go = SceneKit.FindPath(path);
		if(!go) {
			Console.WriteLine("error: no object at " + path);
			return;
		}
		string name = kind == "press" ? "BeginHold" : kind == "drag" ? "Drag" : "EndHold";
		PointerEventData data = new PointerEventData();
		data.position = new Vector2(x, y);
		foreach(MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>()) {
			MethodInfo method = behaviour.GetType().GetMethod(name);
			if(method == null) continue;
			method.Invoke(behaviour, method.GetParameters().Length == 1 ? new object[] { data } : new object[0]);
			return;
		}
		Console.WriteLine("error: " + path + " has no " + name);
	}

	// The current menu, the overlays and the other menus shown, each with the texts shown on it.
	static void Show() {
		MenuControl control = MenuControl.sharedMenu;
		Menu current = control ? control.currentMenu : null;
		Console.WriteLine("menu: " + (current ? current.name : "(none)"));
		if(current) Texts(current.transform);
		if(current && current.name == "Game") Hud(current.transform);
		if(!control) return;
		foreach(Menu overlay in control.overlays) {
			if(!overlay) continue;
			Console.WriteLine("overlay: " + overlay.name);
			Texts(overlay.transform);
		}
		GameObject menus = GameObject.Find("Menus");
		if(!menus) return;
		foreach(Transform child in menus.transform) {
			Menu menu = child.GetComponent<Menu>();
			if(!menu || menu == current || control.overlays.Contains(menu) || !child.gameObject.activeInHierarchy) continue;
			Console.WriteLine("shown: " + menu.name);
			Texts(child);
		}
	}

	static void Texts(Transform root) {
		foreach(Text text in root.GetComponentsInChildren<Text>()) {
			// An input field shows its text in its "Text" child.
			InputField field = text.transform.parent.GetComponent<InputField>();
			if(field && text.name == "Text") text.text = field.text;
			if(!Visible(text, root.parent)) continue;
			Toggle toggle = text.transform.parent.GetComponent<Toggle>();
			string state = toggle ? (toggle.isOn ? "[x] " : "[ ] ") : string.Empty;
			Console.WriteLine("  " + Path(text.transform, root) + ": " + state + text.text.Replace("\n", " / "));
		}
	}

	// Enabled, not empty, and no CanvasGroup up to (not including) stop faded out.
	static bool Visible(Text text, Transform stop) {
		if(!text.enabled || text.text == string.Empty || text.color.a == 0) return false;
		for(Transform t = text.transform; t && t != stop; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if(group && group.alpha == 0) return false;
		}
		return true;
	}

	static bool Under(Transform t, Transform root) {
		for(; t; t = t.parent) if(t == root) return true;
		return false;
	}

	static string Path(Transform t, Transform root) {
		string path = t.name;
		for(t = t.parent; t && t != root; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// Control's own HUD texts (the world places them), by field name.
	static void Hud(Transform menu) {
		Control control = UnityEngine.Object.FindObjectOfType<Control>();
		if(!control) return;
		foreach(FieldInfo field in typeof(Control).GetFields()) {
			Text text = field.GetValue(control) as Text;
			if(text && text.gameObject.activeInHierarchy && !Under(text.transform, menu) && Visible(text, null)) {
				Console.WriteLine("  hud " + field.Name + ": " + text.text.Replace("\n", " / "));
			}
		}
	}
}
