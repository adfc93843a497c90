/*
 * Overlay that asks for the player's name and prefills it from the "Name" pref each time it is
 * entered. ConfirmName and Cancel both close this overlay before they push a Message overlay, so
 * the message takes its place instead of stacking on it. An empty name shows an error whose
 * confirm reopens this prompt. A name that is not empty goes to LeaderboardControl.CheckName while
 * a loading "Registering" message shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameInputMenu : Menu {
	
	public Text messageText;

	public InputField nameInput;

	public Button confirmButton;

	public Button cancelButton;

	bool confirmed = true;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update (){

	}

	public override void Enter(){
		base.Enter();
		nameInput.text = PlayerPrefs.GetString("Name");
	}
	
	public override void EnterEnd(){
		base.EnterEnd();
	}

	public override void Leave(){
		base.Leave();
	}

	public override void LeaveEnd(){
		base.LeaveEnd ();
	}

	public void ConfirmName(){
		if (nameInput.text == string.Empty){
			MenuControl.sharedMenu.CloseOverlay();
			MessageMenu nameError = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			nameError.Initialize("Please Enter A Name");
			// The error closes after 3 s or on a click, and either way reopens the name prompt.
			nameError.CustomConfirm(()=>
				{
					MenuControl.sharedMenu.CloseOverlay();
					MenuControl.sharedMenu.OverlayMenu("NameInput");
				}
			);
		} else {
			LeaderboardControl.sharedControl.CheckName(nameInput.text);
			MenuControl.sharedMenu.CloseOverlay();
			MessageMenu nameLoading = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			nameLoading.Initialize("Registering", -1, true);
		}
		confirmed = true;
	}

	public void Cancel(){
		MenuControl.sharedMenu.CloseOverlay();
		MessageMenu cancelNotice = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
		cancelNotice.Initialize("To play online you must choose a unique name. \n\nYou can try again later in the lockers.", 2);
		// The wider notice (widthMod 2, so 700) gets 8 s to read instead of the default 3 s.
		cancelNotice.SetAutoCloseTime(8);
		cancelNotice.CustomConfirm(()=>
		    {
				MenuControl.sharedMenu.CloseOverlay();
			}
		);
		LeaderboardControl.sharedControl.ShowTop(false);
		confirmed = false;
	}

}
