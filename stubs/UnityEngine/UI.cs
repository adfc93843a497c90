// Stand-in for UnityEngine.UI and UnityEngine.Events: the UI components keep the values set on them and
// draw nothing; events call their listeners when invoked (a tap is an Invoke). The listeners a scene wires
// are persistent: RemoveAllListeners removes only those added from script, as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		List<UnityAction> persistentCalls = new List<UnityAction>();
		List<UnityAction> calls = new List<UnityAction>();

		public void AddPersistentListener(UnityAction call) {
			persistentCalls.Add(call);
		}

		public void AddListener(UnityAction call) {
			calls.Add(call);
		}

		public void RemoveAllListeners() {
			calls.Clear();
		}

		public void Invoke() {
			foreach (UnityAction call in persistentCalls.ToArray())
				call();
			foreach (UnityAction call in calls.ToArray())
				call();
		}
	}

	public class UnityEvent<T0> {
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) {
			calls.Add(call);
		}

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in calls.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		Color _color = Color.white;
		Material _material;

		public Color color {
			get { return _color; }
			set { _color = value; }
		}

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public Material material {
			get {
				if (_material == null)
					_material = new Material((Shader)null);
				return _material;
			}
		}
	}

	public class Text : Graphic {
		string _text = string.Empty;
		int _fontSize = 14;

		public string text {
			get { return _text; }
			set { _text = value ?? string.Empty; }
		}

		public int fontSize {
			get { return _fontSize; }
			set { _fontSize = value; }
		}
	}

	public class Image : Graphic {
		Sprite _sprite;

		public Sprite sprite {
			get { return _sprite; }
			set { _sprite = value; }
		}
	}

	public class Selectable : UIBehaviour {
		bool _interactable = true;

		public bool interactable {
			get { return _interactable; }
			set { _interactable = value; }
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick {
			get { return _onClick; }
		}
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> {
		}

		bool _isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		// As in Unity, a change of value calls onValueChanged.
		public bool isOn {
			get { return _isOn; }
			set {
				if (_isOn == value)
					return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable {
		public class SubmitEvent : UnityEvent<string> {
		}

		string _text = string.Empty;
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text {
			get { return _text; }
			set { _text = value ?? string.Empty; }
		}

		/// <summary>
		/// Always false here; in Unity it is true while the field has the keyboard focus.
		/// </summary>
		public bool isFocused { get { return false; } }
	}

	public class ScrollRect : UIBehaviour {
		Vector2 _normalizedPosition;

		/// <summary>
		/// Kept as set here; Unity derives it from where the content sits and moves the content
		/// when it is set.
		/// </summary>
		public Vector2 normalizedPosition {
			get { return _normalizedPosition; }
			set { _normalizedPosition = value; }
		}

		public float verticalNormalizedPosition {
			get { return _normalizedPosition.y; }
			set { _normalizedPosition = new Vector2(_normalizedPosition.x, value); }
		}
	}
}
