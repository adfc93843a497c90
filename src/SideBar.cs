/*
 * Drives the sidebar menu and its notification bubble. Enter and Leave return early when the
 * sidebar is already shown or already hidden, and Enter tints the notifications image red in lite
 * builds. The bubble fades its alpha over half a second through iTween, which calls BubbleUpdate
 * at each step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideBar : Menu {
	public CanvasGroup notificationBubble;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override void Enter() {
		// Repeated show requests are ignored while the object is active.
		if(gameObject.activeSelf) return;
		if(LiteUpgrade.lite) {
			transform.Find("Notifications").GetComponent<Image>().color = Color.red;
		}
		base.Enter();
	}

	public override void EnterEnd() {
		base.EnterEnd();
	}

	public override void Leave() {
		if(!gameObject.activeSelf) return;
		base.Leave();
	}

	public override void LeaveEnd() {
		base.LeaveEnd();
	}

	public void SetNotificationNumber(float number) {
		// Sets the count, then fades the bubble in from its current alpha.
		notificationBubble.GetComponentInChildren<Text>().text = number.ToString();
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", notificationBubble.alpha,
			"to", 1,
			"time", 0.5f,
			"onupdate", "BubbleUpdate",
			"onupdatecallback", gameObject
			));
	}

	public void Clear() {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", notificationBubble.alpha,
			"to", 0,
			"time", 0.5f,
			"onupdate", "BubbleUpdate",
			"onupdatecallback", gameObject
			));
	}

	public void BubbleUpdate(float value) {
		notificationBubble.alpha = value;
	}

	public void GoToVs() {
		// Does nothing when already on the Vs menu; lite builds get the upgrade prompt instead.
		if(MenuControl.sharedMenu.currentMenu is VsMenu) return;
		if(LiteUpgrade.lite) {
			LiteUpgrade.Prompt();
		} else {
			GoToMenu("Vs");
		}
	}
}
