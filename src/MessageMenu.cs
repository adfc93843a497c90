/*
 * Shows a popup message that can close itself, with a loading bar that is optional. Initialize
 * sizes the text and the frame; in loading mode it also shows the bar, disables confirm and stops
 * the timer. When the auto-close timer completes, Update clicks the confirm button, so timed
 * closing runs whatever listener is attached: Close from Enter, or the one set by CustomConfirm.
 * UpdateText, ChangeText and ChangeComplete form a chain of iTween oncomplete callbacks that fades
 * the text out, swaps it in and fades it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageMenu : Menu {

	public delegate void CustomListener();

	public Text messageText;
	public LoadingBar loadingBar;
	bool loading = false;
	string nextMessage;
	float nextWidth;

	public Button confirmButton;

	protected Timer autoCloseTimer = new Timer(3, false);

	float _closeTime = 3;
	public float closeTime {
		get {
			return _closeTime;
		}
		set {
			_closeTime = value;
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (autoCloseTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE){
			confirmButton.onClick.Invoke();
		}
	}

	/// <summary>
	/// Sets the timer directly and bypasses closeTime. Callers call it after Initialize, which
	/// would otherwise restart the timer at closeTime.
	/// </summary>
	public void SetAutoCloseTime(float value){
		autoCloseTimer.time = value;
		autoCloseTimer.Start();
	}

	public void Initialize(string message, float widthMod = -1, bool _loading = false, bool animated = false){
		loading = _loading;
		
		messageText.text = message;
		// The width is 350 times widthMod, and -1 means a factor of 1. For example, widthMod 2
		// gives 700.
		messageText.rectTransform.sizeDelta = new Vector2(350 * (widthMod != -1 ? widthMod : 1), messageText.rectTransform.sizeDelta.y);

		// Canvases are updated before sizeDelta is read back below, so that any layout change to
		// the text size is included.
		Canvas.ForceUpdateCanvases();

		Vector2 textSize = messageText.rectTransform.sizeDelta;
		// The frame is the text height plus 8, plus another 32 for the loading bar. For example,
		// text 40 high gives 48, or 80 when loading.
		Vector2 rectSize = new Vector2(textSize.x, textSize.y + 8 + (loading ? 32 : 0));

		if (animated){
			// Over 0.25 s, iTween calls SizeUpdate each frame with the interpolated size.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", rect.sizeDelta,
				"to", rectSize,
				"time",	0.25f,
				"onupdate", "SizeUpdate",
				"onupdatecallback", gameObject
			));
		} else {
			rect.sizeDelta = rectSize;
		}

		messageText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, loading ? 12 : 0);
		
		loadingBar.GetComponent<CanvasGroup>().alpha = loading ? 1 : 0;
		if (loading) loadingBar.Initialize();
		
		confirmButton.interactable = !loading;
		
		if (!loading){
			autoCloseTimer.time = closeTime;
			autoCloseTimer.Start();
		} else {
			autoCloseTimer.Stop();
		}
	}

	public void SizeUpdate(Vector2 value){
		rect.sizeDelta = value;
	}
	
	public void UpdateText(string message, float widthMod = -1){
		// New text ends loading mode and stops the timer. The fade-out then calls ChangeText when
		// it completes.
		if (loading){
			loadingBar.Complete();
			loading = false;
		}
		autoCloseTimer.Stop();
		nextMessage = message;
		nextWidth = widthMod;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time",	0.5f,
			"onupdate", "AlphaUpdate",
			"onupdatecallback", gameObject,
			"oncomplete", "ChangeText",
			"oncompletecallback", gameObject
		));
		confirmButton.interactable = false;
	}
	public void AlphaUpdate(float value){
		messageText.GetComponent<CanvasGroup>().alpha = value;
	}
	
	public void ChangeText(){
		// Initialize enables confirm and restarts the auto-close timer. Confirm is disabled again
		// until ChangeComplete runs at the end of the fade-in.
		Initialize(nextMessage, nextWidth, false, true);
		confirmButton.interactable = false;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time",	0.5f,
			"onupdate", "AlphaUpdate",
			"onupdatecallback", gameObject,
			"oncomplete", "ChangeComplete",
			"oncompletecallback", gameObject
		));
	}

	public void ChangeComplete(){
		confirmButton.interactable = true;
	}
	
	public void LoadingComplete(){
		// After loading finishes, the popup auto-closes in 1.5 s.
		autoCloseTimer.time = 1.5f;
		autoCloseTimer.Start();
		loadingBar.Complete();
		loading = false;
	}

	public override void Enter(){
		// Tweens still running from an earlier use are cancelled.
		iTween.Stop(gameObject);
		base.Enter ();
		if (confirmButton != null){
			// The listeners are removed in LeaveEnd, and here too since the Stop above cancels a
			// pending LeaveEnd, so each Enter leaves exactly one Close listener.
			confirmButton.onClick.RemoveAllListeners();
			confirmButton.onClick.AddListener(()=>
				{
					Close();
				}
			);
		}
		// closeTime goes back to 3 on each Enter. OverlayMenu calls Enter before the caller's
		// Initialize, so Initialize uses 3 unless closeTime is changed after that.
		closeTime = 3;
	}

	public override void EnterEnd(){
		base.EnterEnd();
	}

	public override void Leave(){
		base.Leave();
	}

	public override void LeaveEnd(){
		base.LeaveEnd ();
		if (loading && loadingBar != null){
			loadingBar.CompleteEnd();
		}
		if (confirmButton != null){
			confirmButton.onClick.RemoveAllListeners();
		}
	}

	public void Close(){
		// While loading, Close does nothing, so neither a click nor a timer can dismiss the popup.
		if (!loading){
			MenuControl.sharedMenu.CloseOverlay();
		}
	}

	public void CustomConfirm(CustomListener listener){
		// This replaces Enter's Close listener, so the custom action runs on both a click and
		// auto-close.
		confirmButton.onClick.RemoveAllListeners();
		confirmButton.onClick.AddListener(()=>
		    {
				listener();
			}
		);
	}

}
