/*
 * Gives UI list rows a shared base. EntryData is the serializable payload passed to Initialize,
 * which subclasses override. ListEntry places its RectTransform at a list slot plus a vertical
 * offset. AnimateTo and Remove drive iTween value tweens whose per-frame callbacks go through
 * SetPosition and AlphaUpdate, and Remove ends by destroying the row.
 */
using UnityEngine;

[System.Serializable]
public class EntryData {
	public EntryData () {}
}

public class ListEntry : MonoBehaviour {
	private CanvasGroup _group;
	private RectTransform _rect;

	/// <summary>
	/// Slot in the list; the final anchored position adds listOffset on the y axis.
	/// </summary>
	protected Vector2 listPosition;
	protected float listOffset;
	
	public CanvasGroup group {
		get {
			if(_group == null) {
				_group = GetComponent<CanvasGroup>();
			}
			
			return _group;
		} set {
			_group = value;
		}
	}

	public RectTransform rect {
		get {
			if(!_rect) {
				_rect = GetComponent<RectTransform>();
			}
			return _rect;
		}
		set {
			_rect = value;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public virtual void Initialize (EntryData data) {

	}

	public void AnimateTo (Vector2 pos) {
		// Tweens over 0.25 seconds. Each step calls AnimateUpdate, which overwrites listPosition,
		// so the slot itself ends at pos.
		iTween.ValueTo(gameObject, iTween.Hash("from", rect.anchoredPosition, "to", pos, "time", 0.25f, "easetype", "easeInOutQuad", "onupdate", "AnimateUpdate", "onupdatecallback", gameObject));
	}
	
	public void AnimateUpdate(Vector2 pos) {
		SetPosition(pos);
	}

	public void Remove() {
		// Slides the row 100 units left while a second tween fades it from 1 to 0; only the fade's
		// completion calls RemoveEnd.
		iTween.ValueTo(gameObject, iTween.Hash("from", rect.anchoredPosition, "to", rect.anchoredPosition + new Vector2(-100.0f, 0.0f), "time", 0.25f, "easetype", "easeInOutQuad", "onupdate", "AnimateUpdate", "onupdatecallback", gameObject));

		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.25f, "onupdate", "AlphaUpdate", "onupdatecallback", gameObject, "oncomplete", "RemoveEnd", "oncompletecallback", gameObject));
	}
	
	public void AlphaUpdate(float value) {
		group.alpha = value;
	}
	
	public void RemoveEnd() {
		Destroy(gameObject);
	}

	public void SetPosition (Vector2 position) {
		listPosition = position;

		UpdatePosition();
	}

	public void UpdatePosition(float offset) {
		listOffset = offset;
		
		UpdatePosition();
	}

	public void UpdatePosition() {
		rect.anchoredPosition = listPosition + new Vector2(0, listOffset);
	}
}
