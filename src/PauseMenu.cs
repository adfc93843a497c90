/*
 * Pause overlay that stops game time once its enter transition ends and restores time after its
 * leave transition. The audio toggles flip music or SFX volume between 0 and 1, based on the
 * current pref, and recolor the labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : Menu {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Enter(){
		base.Enter ();
		UpdateAudioColors();
	}
	
	public override void EnterEnd(){
		base.EnterEnd();
		Time.timeScale = 0;
	}

	public override void Leave(){
		base.Leave();
	}

	public override void LeaveEnd(){
		base.LeaveEnd ();
		Time.timeScale = 1;
	}

	public void Forfeit(){
		// GetMenu returns null for an empty name, so this leaves the pause menu without entering
		// another before the forfeit.
		MenuControl.sharedMenu.GoToMenu(string.Empty);
		FindObjectOfType<Control>().Forfeit();
	}

	public void UpdateAudioColors(){
		// A label is orange (255, 128, 64) when its pref is 1 and red otherwise.
		transform.Find("SFX").Find("Text").GetComponent<Text>().color = PlayerPrefs.GetInt("SFX") == 1 ? new Color(1, 128f/255f, 64f/255f) : Color.red;
		transform.Find("Music").Find("Text").GetComponent<Text>().color = PlayerPrefs.GetInt("Music") == 1 ? new Color(1, 128f/255f, 64f/255f) : Color.red;
	}
	
	public void ToggleMusic(){
		// UpdateAudioColors reads the pref again afterwards, so the label changes only if
		// SetMusicVolume has stored the new value.
		AudioControl.SetMusicVolume(PlayerPrefs.GetInt("Music") == 1 ? 0 : 1);
		UpdateAudioColors();
	}
	
	public void ToggleSFX(){
		AudioControl.SetSFXVolume(PlayerPrefs.GetInt("SFX") == 1 ? 0 : 1);
		UpdateAudioColors();
	}

}
