/*
 * Shows the player's jersey colors and nameplate, loaded from PlayerPrefs, and runs a tap-driven
 * intro. introStage tracks progress. The first tap in the Intro menu plays the intro animation. A
 * second tap triggers the Final animation and calls IntroComplete. IntroComplete sends first-time
 * players to the Lockers menu and everyone else to Main. The nameplate uses one fixed gray
 * throughout, and it is hidden or shown only by changing its alpha.
 */
using UnityEngine;

public class DressingRoom : MonoBehaviour
{
	/// <summary>
	/// 0 before the intro, 1 while it plays and 2 once it completes; NextStage only tells 0 apart
	/// from the rest.
	/// </summary>
	int introStage;
	public MeshRenderer customize;
	public TextMesh namePlate;
	public GameObject doors;
	public SpriteRenderer lite;

	void Start ()
	{
		// Initialize number jersey
		UpdateItems (string.Empty, Color.white, Color.white, Color.white, true);
		// Alpha 0 keeps the nameplate hidden until the intro finishes or FadeNameplate raises it.
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, 0);

		// Enable the lite overlay if the lite upgrade is enabled
		lite.enabled = LiteUpgrade.lite;
	}

	void Update ()
	{
        // Clicks count only while the current menu is named "Intro".
        if (Input.GetMouseButtonDown(0) && MenuControl.sharedMenu.currentMenu.name == "Intro")
        {
            NextStage();
        }
	}

	/// <summary>
	/// With load set, the passed name and colors are ignored and replaced by the saved values.
	/// </summary>
	public void UpdateItems (string name, Color colorA, Color colorB, Color colorTape, bool load = false)
	{
		// Load the saved colors and name
		if (load) {
			// A missing key reads as 0, so an unsaved player gets the first swatch.
			colorA = SwatchBoard.colors [PlayerPrefs.GetInt ("ColorA")];
			colorB = SwatchBoard.colors [PlayerPrefs.GetInt ("ColorB")];
			colorTape = SwatchBoard.tapeColors [PlayerPrefs.GetInt ("ColorTape")];
			name = PlayerPrefs.GetString ("Name");
		}

		// Set Materials
		if (customize.sharedMaterial.GetColor ("_ColorA") != colorA || customize.sharedMaterial.GetColor ("_ColorB") != colorB || customize.sharedMaterial.GetColor ("_ColorC") != colorTape || load) {
			customize.sharedMaterial.SetColor ("_ColorA", colorA);
			customize.sharedMaterial.SetColor ("_ColorB", colorB);
			customize.sharedMaterial.SetColor ("_ColorC", colorTape);
		}

		// Set Name
		if (namePlate.text != name || load) {
			namePlate.text = name;
		}
	}

	public void UpdateName ()
	{
		namePlate.text = PlayerPrefs.GetString ("Name");
	}

	public void PlayIntro ()
	{
		GetComponent<Animator> ().SetTrigger ("Intro");
		introStage = 1;
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, 0);
	}

	public void IntroComplete ()
	{
		// A missing PlayerSetup key also reads as 0, so a player who has never finished setup goes
		// to Lockers.
		if (PlayerPrefs.GetInt ("PlayerSetup") == 0) {
			MenuControl.sharedMenu.GoToMenu ("Lockers");
		} else {
			MenuControl.sharedMenu.GoToMenu ("Main");
		}
		introStage = 2;
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, 1);
	}
    
	public void NextStage ()
	{
		if (introStage == 0) {
			PlayIntro ();
		} else {
            // Any stage other than 0, including 2, skips straight to the final state.
            SkipIntro();
		}
	}

	public void SkipIntro ()
	{
        GetComponent<Animator>().SetTrigger("Final");
		IntroComplete ();
	}

	public void GoToFinal ()
	{
		GetComponent<Animator> ().SetTrigger ("Final");
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, 1);
	}

	public void FadeNameplate ()
	{
		// Tweens a value from 0 to 1 over 0.1 seconds and passes each step to FadeUpdate as the
		// nameplate alpha.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0.1f, "onupdate", "FadeUpdate", "onupdatecallback", gameObject));
	}

	public void FadeUpdate (float value)
	{
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, value);
	}

	public void OpenDoors ()
	{
		doors.GetComponent<Animator> ().SetTrigger ("Open");
	}

	public void HideNameplate ()
	{
		namePlate.color = new Color (0.27058825f, 0.27058825f, 0.26666668f, 0);
	}
}
