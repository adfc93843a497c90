/*
 * Backs the settings screen: audio toggles, data clearing, an unlock-all switch, the tutorial and
 * credits. Entering hides the sidebar, colours the audio labels from the saved prefs and starts
 * the credits. Clearing runs in steps: Clear shows a confirmation overlay, ConfirmClear sets the
 * ClearData flag, asks LeaderboardControl to clear and swaps the overlay for a Message, and
 * ClearSuccess then updates that message's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : Menu {
	public Credits credits;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override void Enter() {
		base.Enter();

		MenuControl.sharedMenu.HideSidebar();

		UpdateAudioColors();
		credits.Initialize();
	}

	public override void EnterEnd() {
		base.EnterEnd();
	}

	public override void Leave() {
		base.Leave();
	}

	public override void LeaveEnd() {
		base.LeaveEnd();
	}

	public void Clear() {
		MenuControl.sharedMenu.OverlayMenu("ClearConfirm");
	}

	public void ConfirmClear() {
		PlayerPrefs.SetInt("ClearData", 1);
		LeaderboardControl.sharedControl.CheckClear(false);
		MenuControl.sharedMenu.CloseOverlay();
		MessageMenu messageMenu = MenuControl.sharedMenu.OverlayMenu(MenuControl.sharedMenu.GetMenu("Message")).GetComponent<MessageMenu>();
		messageMenu.Initialize("Clearing Data", -1, true, false);
	}

	public void ClearSuccess() {
		MessageMenu messageMenu = MenuControl.sharedMenu.GetMenu("Message").GetComponent<MessageMenu>();
		messageMenu.UpdateText("Data cleared!", -1);
	}

	public void CancelClear() {
		MenuControl.sharedMenu.CloseOverlay();
	}

	public void UnlockAll() {
		// 12345 is the value RoundViewer checks to list and unlock every round.
		PlayerPrefs.SetInt("UnlockAll", 12345);
		MessageMenu messageMenu = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
		messageMenu.Initialize("All rounds unlocked", -1, false, false);
	}

	public void UpdateAudioColors() {
		// Each label is orange when its pref is 1 and red otherwise.
		transform.Find("SFX").Find("Text").GetComponent<Text>().color = PlayerPrefs.GetInt("SFX") == 1 ? new Color(1f, 0.5019608f, 0.2509804f) : Color.red;
		transform.Find("Music").Find("Text").GetComponent<Text>().color = PlayerPrefs.GetInt("Music") == 1 ? new Color(1f, 0.5019608f, 0.2509804f) : Color.red;
	}

	public void ToggleMusic() {
		// Passes 0 when the Music pref is 1 and 1 otherwise, then recolours the labels from the
		// prefs.
		AudioControl.SetMusicVolume(PlayerPrefs.GetInt("Music") == 1 ? 0 : 1);
		UpdateAudioColors();
	}

	public void ToggleSFX() {
		AudioControl.SetSFXVolume(PlayerPrefs.GetInt("SFX") == 1 ? 0 : 1);
		UpdateAudioColors();
	}

	public void PlayTutorial() {
		PlayerPrefs.SetString("Mode", "Tutorial");
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Tutorial");
		MenuControl.sharedMenu.GoToMenu("Loading");
	}

	public void GoBack() {
		MenuControl.sharedMenu.GoBack();
	}
}
