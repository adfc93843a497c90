/*
 * Menu for choosing a game mode. GoToArcade and GoToTrials set roundType on the shared Rounds menu
 * and then open it. The Play methods store the mode in PlayerPrefs, and for VS also a seed and a
 * round, then route through the loading menu into "Game". MenuControl.Start later reads the "Mode"
 * pref to choose between the tutorial scene and the regular one. PlayTutorial loads "Tutorial"
 * instead of "Game".
 */
using UnityEngine;

public class PlayMenu : Menu {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Enter(){
		base.Enter ();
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

	public void GoToArcade(){
		RoundsMenu roundsMenu = MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>();
		roundsMenu.roundType = "Arcade";
		MenuControl.sharedMenu.GoToMenu(roundsMenu);
	}
	
	public void GoToTrials(){
		RoundsMenu roundsMenu = MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>();
		roundsMenu.roundType = "Trial";
		MenuControl.sharedMenu.GoToMenu(roundsMenu);
	}

	public void PlayArcade(){
		PlayerPrefs.SetString("Mode", "Arcade");
		Play();
	}
	
	public void PlayTrial(){
		PlayerPrefs.SetString("Mode", "Trial");
		Play();
	}
	
	public void PlayVS(){
		// Random.Range with integers excludes the maximum, so the seed is 0 to 99.
		PlayerPrefs.SetInt("Seed", Random.Range(0, 100));
		PlayerPrefs.SetString("Round", "trial_01");
		PlayerPrefs.SetString("Mode", "VS");
		Play();
	}

	public void PlayTutorial(){
		PlayerPrefs.SetString("Mode", "Tutorial");
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Tutorial");
		MenuControl.sharedMenu.GoToMenu("Loading");
	}
	
	public void Play(){
		// The target is set before the loading menu is entered. Because the loading menu comes
		// next, GoToMenu does not leave this menu.
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Game");		
		MenuControl.sharedMenu.GoToMenu("Loading");
	}

}
