/*
 * Shows queued match notifications one at a time, with each one tied to a GameRecord.
 * PushNotifications builds messages from record statuses and queues them. ShowNext takes the
 * oldest into ShowNotification, which slides it in and starts the 3 s showTimer. When the timer
 * completes, Dismiss slides the notification out and then calls ShowNext, so the queue drains on
 * its own. notificationPopped and dismissing keep shows and dismissals from overlapping, and
 * FollowNotification acts on the record of the notification that was tapped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NotificationBar : Menu {

	Timer showTimer = new Timer(3, false);
	/// <summary>
	/// These lists are parallel: index i of the messages belongs to index i of the records, and
	/// entries are added and removed in pairs.
	/// </summary>
	ArrayList notificationMessages = new ArrayList();
	ArrayList notificationRecords = new ArrayList();

	public RectTransform notification;
	GameRecord currentRecord;
	public CanvasGroup numberBubble;
	/// <summary>
	/// This is true during a fade-out, so repeated Dismiss calls do not start a second tween.
	/// ShowNotification resets it.
	/// </summary>
	bool dismissing = false;

	/// <summary>
	/// This is true while a notification is on screen, and ShowNext clears it.
	/// </summary>
	bool notificationPopped = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (showTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE){
			Dismiss();
		}
	}

	public override void Enter(){
		// The bar is entered again whenever notifications are shown, so an active bar skips its
		// enter transition.
		if (gameObject.activeSelf){
			return;
		}
		base.Enter();
	}
	
	public override void EnterEnd(){
		if (!gameObject.activeSelf){
			return;
		}
		base.EnterEnd();
	}

	public override void Leave(){
		base.Leave();
		Dismiss();
		// Leaving drops any queued notifications.
		notificationMessages.Clear();
		notificationRecords.Clear();
	}

	public override void LeaveEnd(){
		base.LeaveEnd ();
		// The bar is now inactive, so the fade that Leave's Dismiss started never sends ShowNext.
		ShowNext();
	}

	public void FollowNotification(){
		// In lite mode, tapping only prompts for an upgrade, and the notification is not
		// dismissed.
		if (LiteUpgrade.lite){
			LiteUpgrade.Prompt();
			return;
		}
		string status = currentRecord.GetStatus();
		// In build scene 0 the menus are available directly. From other scenes, anything other
		// than play or accept loads "Main" and asks the loading menu to open "Vs".
		if (SceneManager.GetActiveScene().buildIndex == 0){
			// For "play" and "accept", nothing happens while a head-to-head menu is already
			// current.
			if (status == "play" || status == "accept"){
				if (!(MenuControl.sharedMenu.currentMenu is HeadToHeadMenu)){
					if (status == "play"){
						HeadToHeadMenu.PlayVs(currentRecord.opponent.userID);
					} else if (status == "accept"){
						HeadToHeadMenu.LoadVs(currentRecord.opponent.userID);
					}
				}
			} else if (status == "results"){
				ResultVsMenu resultVsPopulator = MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>();
				resultVsPopulator.GetResults(currentRecord.opponent.userID);
			} else if (!(MenuControl.sharedMenu.currentMenu is VsMenu)){
				MenuControl.sharedMenu.GoToMenu("Vs");
			}
		} else {
			if (status == "play" || status == "accept"){
				if (!(MenuControl.sharedMenu.currentMenu is HeadToHeadMenu)){
					if (status == "play"){
						HeadToHeadMenu.PlayVs(currentRecord.opponent.userID);
					} else if (status == "accept"){
						HeadToHeadMenu.LoadVs(currentRecord.opponent.userID);
					}
				}
			} else {
				MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Main");
				MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().subCode = "Vs";
				MenuControl.sharedMenu.GoToMenu("Loading");
			}
		}
		Dismiss();
	}

	public void ShowNext(){
		notificationPopped = false;
		if (notificationMessages.Count > 0){
			// Index 0 is taken, so notifications show in first-in, first-out order.
			ShowNotification(notificationMessages[0] as string, notificationRecords[0] as GameRecord);
			notificationMessages.RemoveAt(0);
			notificationRecords.RemoveAt(0);
		} else {
			notification.gameObject.SetActive(false);
		}
	} 


	public void Dismiss(){
		// If nothing is shown or a fade-out is already running, this returns at once.
		if (dismissing || !notificationPopped) return;
		dismissing = true;

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time",	0.25f,
			"easetype", "easeInQuad",
			"onupdate", "UpdateNotification",
			"onupdatecallback", gameObject,
			"oncomplete", "ShowNext",
			"oncompletecallback", gameObject
		));
		showTimer.Stop();
	}


	public void ShowNotification(string message, GameRecord notificationRecord){
		currentRecord = notificationRecord;
		notification.GetComponentInChildren<Text>().text = message;
		dismissing = false;
		notification.gameObject.SetActive(true);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time",	0.25f,
			"easetype", "easeInQuad",
			"onupdate", "UpdateNotification",
			"onupdatecallback", gameObject
		));

		// After 3 s, Update calls Dismiss.
		showTimer.Start();

		numberBubble.alpha = 0;

		notificationPopped = true;
	}

	public void UpdateNotification(float value){
		// The y position eases from -67 to 0 as value goes from 0 to 1. For example, 0.5 gives
		// -33.5, and alpha follows value.
		notification.anchoredPosition = new Vector2(0, Mathf.Lerp(-67, 0, value));
		notification.GetComponent<CanvasGroup>().alpha = value;
	}

	public void PushNotifications(ArrayList changes){
		int changeCount = 0;
		foreach (string recordID in changes){
			// Unknown IDs are skipped. The statuses "awaiting", "ongoing" and "challenge" give no
			// message and are not queued.
			GameRecord changedRecord = RecordManager.sharedRecordManager.GetMatch(recordID);
			if (changedRecord == null) continue;
			string message = string.Empty;
			string opponentName = changedRecord.opponent.name;
			switch (changedRecord.GetStatus()){
				case "awaiting":
				break;
				case "accept":
					message = opponentName + " challenged you";
				break;
				case "denied":
					message = opponentName + " denied your challenge";
				break;
				case "results":
					message = "match against " + opponentName + " complete!";
				break;
				case "ongoing":
				break;
				case "play":
					// For "play", a record with an answer that is not zero is reported as an
					// update; an answer of 0 is reported as a rematch.
					if (changedRecord.record.answer != 0){
						message = "match with " + opponentName + " updated!";
					} else {
						message = "rematch with " + opponentName + " on!";
					}
				break;
				case "challenge":
				break;
			}
			if (message != string.Empty){
				notificationMessages.Add(message);
				notificationRecords.Add(changedRecord);
				changeCount ++;
			}
		}

		// The sidebar badge is updated only when something was queued and the Vs menu is not
		// current.
		if (!(MenuControl.sharedMenu.currentMenu is VsMenu) && changeCount > 0){
			Menu sidebar = MenuControl.sharedMenu.GetMenu("SideBar");
			if (sidebar){
				sidebar.GetComponent<SideBar>().SetNotificationNumber(changes.Count);
			}
		}
		
		// Shows the head of the queue right away unless another notification is still up; its
		// dismissal shows the next.
		if (!notificationPopped)
			ShowNext();
	}
}
