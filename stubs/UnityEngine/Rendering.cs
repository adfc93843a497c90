// Stand-in for Unity's rendering, animation and audio components: they keep the values set on them and
// draw, animate and play nothing.
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
	}

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader) {
		}

		public Material(Material source) {
			colors = new Dictionary<string, Color>(source.colors);
			name = source.name;
		}

		// The "_Color" property.
		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value) {
			colors[name] = value;
		}

		// A colour never set reads as (0, 0, 0, 0).
		public Color GetColor(string name) {
			return colors.TryGetValue(name, out Color c) ? c : default(Color);
		}
	}

	public class Texture2D : Object {
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite();
		}
	}

	public class Renderer : Component {
		bool _enabled = true;
		Material _sharedMaterial;
		[System.NonSerialized] bool instanced;
		Vector3 _size = Vector3.one;

		public bool enabled {
			get { return _enabled; }
			set { _enabled = value; }
		}

		public Material sharedMaterial {
			get { return _sharedMaterial; }
			set {
				_sharedMaterial = value;
				instanced = false;
			}
		}

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material {
			get {
				if (!instanced) {
					_sharedMaterial = _sharedMaterial == null ? new Material((Shader)null) : new Material(_sharedMaterial);
					instanced = true;
				}
				return _sharedMaterial;
			}
			set {
				_sharedMaterial = value;
				instanced = value != null;
			}
		}

		// A box of size (stand-in extra, default 1x1x1) centred on the transform.
		public Vector3 size {
			get { return _size; }
			set { _size = value; }
		}

		public Bounds bounds { get { return new Bounds(transform.position, _size); } }
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
	}

	public class TextMesh : Component {
		string _text = string.Empty;
		Color _color = Color.white;

		public string text {
			get { return _text; }
			set { _text = value; }
		}

		public Color color {
			get { return _color; }
			set { _color = value; }
		}
	}

	public class Canvas : Behaviour {
		public float scaleFactor {
			get { return 1f; }
		}

		public static void ForceUpdateCanvases() {
		}
	}

	public class CanvasGroup : Behaviour {
		float _alpha = 1f;
		bool _interactable = true;

		public float alpha {
			get { return _alpha; }
			set { _alpha = value; }
		}

		public bool interactable {
			get { return _interactable; }
			set { _interactable = value; }
		}
	}

	public class Camera : Behaviour {
		// Unity's default; nothing changes it.
		const float orthographicSize = 5f;

		// The first enabled camera tagged "MainCamera" on an active object, else the first such camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
					if (!c.enabled)
						continue;
					if (c.tag == "MainCamera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		// A plain orthographic camera looking along +z: the view is 2 * orthographicSize high, the screen's
		// aspect wide, centred on the camera; z is the distance in front of it.
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 d = position - transform.position;
			float height = 2f * orthographicSize;
			float width = height * Screen.width / Screen.height;
			return new Vector3(0.5f + d.x / width, 0.5f + d.y / height, d.z);
		}
	}

	// Remembers triggers and floats; it plays no clips.
	public class Animator : Behaviour {
		HashSet<string> triggers = new HashSet<string>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetTrigger(string name) {
			triggers.Add(name);
		}

		public void ResetTrigger(string name) {
			triggers.Remove(name);
		}

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public float GetFloat(string name) {
			return floats.TryGetValue(name, out float v) ? v : 0f;
		}
	}

	public class AudioClip : Object {
		public float length { get; private set; }

		// Stand-in extra: a blank clip of the given length in seconds.
		public static AudioClip Create(string name, float length) {
			return new AudioClip { name = name, length = length };
		}
	}

	// Plays nothing; it keeps what is set on it.
	public class AudioSource : Behaviour {
		AudioClip _clip;
		float _volume = 1f;
		bool _loop;
		float _time;

		public AudioClip clip {
			get { return _clip; }
			set { _clip = value; }
		}

		public float volume {
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		public bool loop {
			get { return _loop; }
			set { _loop = value; }
		}

		public float time {
			get { return _time; }
			set { _time = value; }
		}

		public void Play() {
		}

		public void Stop() {
		}
	}
}
