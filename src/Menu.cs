/*
 * Base class for every screen, running enter and leave transitions. Enter and Leave block input,
 * then either finish at once or run an iTween value tween that feeds FadeUpdate and calls EnterEnd
 * or LeaveEnd at its end, with an optional horizontal slide. Subclasses override these four steps
 * and call the base versions. A one-shot override of fade and slide type applies to the next
 * transition only.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {

	// Transition Types
	public enum TransitionType{
        /// <summary>
        /// Marks "no override", which is why the real types start at NONE = 0.
        /// </summary>
        EMPTY = -1,
		NONE,
		FROM_LEFT,
		FROM_RIGHT
	}

	[SerializeField] TransitionType _transitionIn;		// Transition in from left/right
	[SerializeField] TransitionType _transitionOut;		// Transition out to left/right
	public TransitionType transitionIn{ get{ return _transitionIn;} set{ _transitionIn = value;} }
	public TransitionType transitionOut{ get{ return _transitionOut;} set{ _transitionOut = value;} }

	CanvasGroup _group;
	public CanvasGroup group{
		get{
			if(_group == null){
				_group = GetComponent<CanvasGroup>();
			}
			return _group;
		}
	}
	RectTransform _rect;
	public RectTransform rect{
		get{
			if(_rect == null){
				_rect = GetComponent<RectTransform>();
			}
			return _rect;
		}
	}

	[SerializeField] bool _fade = true; // Enable fading screen transitions
	[SerializeField] float _transitionTime = 0.25f;	// Duration of transition in seconds
	public bool fade{ get{ return _fade;} set{ _fade = value;} }
	public float transitionTime{ get{ return _transitionTime;} set{ _transitionTime = value;} }
    /// <summary>
    /// -1 means unset; 1 forces fading on, and any other value forces it off.
    /// </summary>
    float _overrideFade = -1f;
    TransitionType _overrideType = TransitionType.EMPTY;
    public float overrideFade { get { return _overrideFade; } set { _overrideFade = value; } }
    public TransitionType overrideType { get { return _overrideType; } set { _overrideType = value; } }

	void Start () {
	
	}

	void Update () {
	
	}

	// INFO: We use ValueTo instead of .fadeTo for finer control of easing
    //		Creating a custom onupdate method allows for overriding alpha within subclasses
    //		if you wish to fade an image/text independently of the menu
    public virtual void Enter(){
		// Utility functions
		group.interactable = false;
		gameObject.SetActive (true);
        TransitionType type = transitionIn;
        if (overrideType != TransitionType.EMPTY){
            type = overrideType;
            // Resetting here makes the override apply only to the next Enter or Leave, whichever
            // comes first.
            overrideType = TransitionType.EMPTY;
        }
        bool tempFade = fade;
        if (overrideFade != -1f) {
            tempFade = overrideFade == 1f ? true : false;
            overrideFade = -1f;
        }

        // Only the no-slide, no-fade case finishes at once; the early return means the slide
        // switch below runs only when a tween is running.
        if (type == TransitionType.NONE && !tempFade) {
            group.alpha = 1f;
            EnterEnd();
            return;
        }
        else { // Standard transition
            // Without fading, the tween still runs from 1 to 1, so EnterEnd waits until the slide
            // has finished.
            float start = tempFade ? 0 : 1;
            group.alpha = start;
            iTween.ValueTo(gameObject, iTween.Hash("from", start, "to", 1, "time", transitionTime,
                "easetype", iTween.EaseType.linear, "onupdate", "FadeUpdate", "onupdatecallback", gameObject,
                "oncomplete", "EnterEnd", "oncompletecallback", gameObject));
        }
		switch (type) {
		case TransitionType.NONE:
		default:
			break;
		case TransitionType.FROM_LEFT:
		case TransitionType.FROM_RIGHT:
            // FROM_RIGHT starts at x = 100 and FROM_LEFT at x = -100; both slide to 0 with the
            // same duration as the fade.
            transform.position = new Vector3(100 * ((type == TransitionType.FROM_RIGHT) ? 1 : -1), 0f, 0f);
			iTween.MoveTo(gameObject, iTween.Hash("x", 0f, "time", transitionTime, "easeType", iTween.EaseType.easeOutQuad));
			break;
		}
	}

	public virtual void Leave(){
		group.interactable = false;
        TransitionType type = transitionOut;
        if (overrideType != TransitionType.EMPTY)
        {
            type = overrideType;
            overrideType = TransitionType.EMPTY;
        }
        bool tempFade = fade;
        if (overrideFade != -1f)
        {
            tempFade = overrideFade == 1f ? true : false;
            overrideFade = -1f;
        }

        if (type == TransitionType.NONE && !tempFade)
        {
            group.alpha = 0f;
            LeaveEnd();
            return;
        }
        else
        { // Standard transition
            // Fading tweens alpha from 1 to 0; otherwise it stays at 1 and only times the slide
            // before LeaveEnd.
            float end = tempFade ? 0 : 1;
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", end, "time", transitionTime,
                "easetype", iTween.EaseType.linear, "onupdate", "FadeUpdate", "onupdatecallback", gameObject,
                "oncomplete", "LeaveEnd", "oncompletecallback", gameObject));
        }
        switch (type)
        {
		case TransitionType.NONE:
		default:
			break;
		case TransitionType.FROM_LEFT:
		case TransitionType.FROM_RIGHT:
			transform.position = new Vector3(0f, 0f, 0f);
			// Exits toward the side it entered from: FROM_RIGHT to x = 100, FROM_LEFT to x = -100.
			iTween.MoveTo(gameObject, iTween.Hash("x", 100 * ((type == TransitionType.FROM_RIGHT) ? 1 : -1), "time", transitionTime, "easeType", iTween.EaseType.easeOutQuad));
			break;
		}
	}

	public virtual void EnterEnd(){
	    // Input comes back only here, after Enter turned it off for the length of the transition.
	    group.interactable = true;
	}

	public virtual void LeaveEnd(){
	    gameObject.SetActive(false);
	}

    // Alpha transition control when entering and exiting menu screen
    public void FadeUpdate(float value){
        group.alpha = value;
    }

	public void GoToMenu(string menu){
		MenuControl.sharedMenu.GoToMenu (menu);
	}

}
