/*
 * Edits the player's profile: name, stance, gender and colour choices kept in PlayerPrefs. Enter
 * loads the saved values and highlights the matching buttons, and while the screen is initialized
 * Update pushes the current name and colours into the dressing room every frame. LeaveEnd writes
 * everything back. ConfirmName starts a name check through the leaderboard when something changed,
 * and NameResult or Error report the outcome. The PlayerSetup flag marks the first run, which
 * swaps the cancel button for audio toggles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LockersMenu : Menu {

	// Back Button
	public Button backButton;

	public InputField nameInput;
	public Button[] stanceButtons;
	/// <summary>
	/// Starts at 1, but InitValues overwrites it with the saved value, which is 0 when no value was
	/// saved.
	/// </summary>
	int _stance = 1; public int stance{ get{ return _stance;} set{_stance = value;} }
	int _gender; public int gender{ get{ return _gender;} set{_gender = value;} }
	public Button[] genderButtons;
	public Sprite unselectedSprite;
	public Sprite selectedSprite;

	public DressingRoom dressingRoom;

	bool initialized;
	int _colorA; public int colorA{ get{ return _colorA;} set{_colorA = value;} }
	int _colorB; public int colorB{ get{ return _colorB;} set{_colorB = value;} }
	int _colorTape; public int colorTape{ get{ return _colorTape;} set{_colorTape = value;} }
	int _colorHair; public int colorHair { get { return _colorHair; } set { _colorHair = value; } }
	int _colorSkin; public int colorSkin { get { return _colorSkin; } set { _colorSkin = value; } }

	public Button cancelButton, sfxButton, musicButton;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (initialized) {
			// The colour fields index the SwatchBoard arrays directly, so they must stay within
			// those arrays' bounds.
			dressingRoom.UpdateItems (nameInput.text.ToUpper (), 
			                          SwatchBoard.colors [colorA], SwatchBoard.colors [colorB],
			                              SwatchBoard.tapeColors [colorTape], false);
		}
	}

	public void InitValues(){
		//Setup values
		stance = PlayerPrefs.GetInt ("Stance");
		gender = PlayerPrefs.GetInt ("Gender");
		colorA = PlayerPrefs.GetInt ("ColorA");
		colorB = PlayerPrefs.GetInt ("ColorB");
		colorTape = PlayerPrefs.GetInt ("ColorTape");
        colorSkin = PlayerPrefs.GetInt("ColorSkin");
        colorHair = PlayerPrefs.GetInt("ColorHair");
		nameInput.text = PlayerPrefs.GetString ("Name");
	}

	public override void Enter ()
	{
		base.Enter ();
		MenuControl.sharedMenu.HideSidebar ();
		InitValues();
		SelectStance (stance);
		SelectGender (gender);
		initialized = true;

		foreach(SwatchBoard swatch in GetComponentsInChildren<SwatchBoard>(true)){
			swatch.GeneratePalate();
		}

		// PlayerSetup is 0 until the first LeaveEnd, so a first visit has no cancel button and
		// shows the sound toggles instead.
		bool firstTime = PlayerPrefs.GetInt ("PlayerSetup") == 0;
		cancelButton.gameObject.SetActive (!firstTime);
		sfxButton.gameObject.SetActive (firstTime);
		musicButton.gameObject.SetActive (firstTime);
		if (firstTime) {
			UpdateAudioColors ();
		}
	}

	public override void EnterEnd ()
	{
		base.EnterEnd ();
	}

	public override void Leave ()
	{
		base.Leave ();
	}

	public override void LeaveEnd ()
	{
		base.LeaveEnd ();
		if (PlayerPrefs.GetInt ("PlayerSetup") == 0) {
			PlayerPrefs.SetInt ("PlayerSetup", 1);
		}
		// The name is stored lower-cased and shown upper-cased in the dressing room.
		PlayerPrefs.SetString ("Name", nameInput.text.ToLower ());
		PlayerPrefs.SetInt ("Stance", stance);
		PlayerPrefs.SetInt ("Gender", gender);
		PlayerPrefs.SetInt ("ColorA", colorA);
		PlayerPrefs.SetInt ("ColorB", colorB);
		PlayerPrefs.SetInt ("ColorTape", colorTape);
        PlayerPrefs.SetInt("ColorHair", colorHair);
        PlayerPrefs.SetInt("ColorSkin", colorSkin);
		initialized = false;
	}

	public void Cancel(){
		// Reloading the saved values undoes unsaved edits, but LeaveEnd still writes the fields
		// back when the screen closes.
		InitValues ();
		GoToMenu ("Main");
	}

	public void ConfirmName(){
		if (nameInput.text == string.Empty) {
			MessageMenu menu = MenuControl.sharedMenu.OverlayMenu ("Message").GetComponent<MessageMenu> ();
			menu.Initialize ("Please Enter A Name", -1f, false, false);
		} else if (nameInput.text != PlayerPrefs.GetString ("Name") || 
		           PlayerPrefs.GetInt ("PlayerSetup") == 0 || ColorChanged()) {
			//Check name availability
			PlayerPrefs.SetInt ("ColorA", colorA);
			PlayerPrefs.SetInt ("ColorB", colorB);
			PlayerPrefs.SetInt ("ColorTape", colorTape);
			LeaderboardControl.sharedControl.CheckName (nameInput.text);
			MessageMenu menu = MenuControl.sharedMenu.OverlayMenu ("Message").GetComponent<MessageMenu> ();
			if (PlayerPrefs.GetInt ("PlayerSetup") == 0) {
				menu.Initialize ("Registering", -1f, true, false);
			} else {
				menu.Initialize ("Updating registry", -1f, true, false);
			}
		} else {
			//Head back
			GoToMenu ("Main");
		}
	}

	public void NameResult(bool safe, string result, float widthMod = -1){
		// On success the field is refilled from whatever is stored under "Name".
		if (safe && result == "Registered!") {
			nameInput.text = PlayerPrefs.GetString("Name");
		}
		// Return to menu:
		MessageMenu menu = MenuControl.sharedMenu.GetMenu ("Message").GetComponent<MessageMenu> ();
		menu.LoadingComplete ();
		if (safe) {
			menu.UpdateText (result, widthMod);
			// Only a safe result gets a confirm that closes the overlay and returns to Main;
			// otherwise the player stays here to try again.
			menu.CustomConfirm (delegate () {
				MenuControl.sharedMenu.CloseOverlay ();
				MenuControl.sharedMenu.GoToMenu("Main");
			});
		} else {
			menu.UpdateText (result, -1f);
		}
	}

	public void Error(){
		// Reported as safe so the message can be confirmed back to Main, with width 2.0 for the
		// longer text.
		NameResult (true, "Error checking name\nConnect to internet to register for leaderboards", 2.0f);

		MenuControl.sharedMenu.GetMenu ("Message").GetComponent<MessageMenu> ().closeTime = 8.0f;
	}

	public void SelectStance(int i){

		stance = i;

		stanceButtons [i].GetComponent<Image> ().sprite = selectedSprite;
		// (i + 1) % 2 picks the other of two buttons: 0 gives 1, 1 gives 0.
		stanceButtons [(i + 1) % 2].GetComponent<Image>().sprite = unselectedSprite;
	}

	public void SelectGender(int i){
		gender = i;
		genderButtons [i].GetComponent<Image> ().sprite = selectedSprite;
		genderButtons [(i + 1) % 2].GetComponent<Image>().sprite = unselectedSprite;

        // Disable/Enable Hair Color
        transform.Find("SwatchBoardHair").gameObject.SetActive(i == 1);
	}

	/// <summary>
	/// Compares only the colours ConfirmName saves; hair and skin changes alone return false.
	/// </summary>
	public bool ColorChanged(){
		if (colorA != PlayerPrefs.GetInt ("ColorA"))
			return true;
		if (colorB != PlayerPrefs.GetInt ("ColorB"))
			return true;
		if (colorTape != PlayerPrefs.GetInt ("ColorTape"))
			return true;
		return false;
	}

	public void UpdateAudioColors(){
		transform.Find ("SFX").Find ("Text").GetComponent<Text> ().color = 
			PlayerPrefs.GetInt ("SFX") == 1? new Color (1.0f, 0.5019608f, 0.2509804f) : Color.red;
		transform.Find ("Music").Find ("Text").GetComponent<Text> ().color = 
			PlayerPrefs.GetInt ("Music") == 1? new Color (1.0f, 0.5019608f, 0.2509804f) : Color.red;
	}

	public void ToggleMusic(){
		// Sends the opposite of the stored flag, then recolours from the prefs as they stand after
		// SetMusicVolume.
		AudioControl.SetMusicVolume (
			PlayerPrefs.GetInt ("Music") == 1? 0 : 1);
		UpdateAudioColors ();
	}

	public void ToggleSFX(){
		AudioControl.SetSFXVolume (
			PlayerPrefs.GetInt ("SFX") == 1? 0 : 1);
		UpdateAudioColors ();
	}

}
