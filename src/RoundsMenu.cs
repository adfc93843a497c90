/*
 * Runs the round selection screen for the arcade or trial list chosen by roundType. Entering shows
 * the sidebar and clears the medal texts, and EnterEnd fills roundViewer with the cached rounds.
 * The viewer calls SelectOption when a button is clicked or spawned, which fills the medal counts
 * and reloads the leaderboard for that round. Play writes the chosen round and mode to PlayerPrefs
 * and moves to the loading menu. Leaving, or finishing a sync, empties the viewer and leaderboard,
 * and a finished sync rebuilds the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoundsMenu : Menu {
	public RoundViewer roundViewer;
	public PlayerList leaderboard;
	public Text[] medalTexts;
	private string _roundType;
	/// <summary>
	/// Index of the selected round in roundViewer.optionWrappers, or -1 when none is selected.
	/// </summary>
	private int _currentOption = -1;

	public int currentOption {
		get { return _currentOption; }
		set { _currentOption = value; }
	}

	public string roundType {
		get { return _roundType; }
		set { _roundType = value; }
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override void Enter() {
		base.Enter();

		MenuControl.sharedMenu.ShowSidebar();
		MenuControl.sharedMenu.ShowNotifications();

		leaderboard.Initialize(false);
		foreach(Text text in medalTexts) {
			text.text = string.Empty;
		}
	}

	public override void EnterEnd() {
		base.EnterEnd();

		// Cleared before Initialize so the viewer's spawn-time selection check sees no current
		// round.
		currentOption = -1;
		if(roundType == "Arcade") {
			roundViewer.Initialize(Round.LoadFromCache("rounds", new string[] { "arcade"}), Control.GameType.ARCADE);
		} else if(roundType == "Trial") {
			roundViewer.Initialize(Round.LoadFromCache("rounds", new string[] {"trial"}), Control.GameType.TRIAL);
		}
	}

	public override void Leave() {
		base.Leave();
	}

	public override void LeaveEnd() {
		base.LeaveEnd();
		roundViewer.PurgeList();
		leaderboard.PurgeList();
		LeaderboardControl.sharedControl.Uninitialize();
	}

	public void Play() {
		if(currentOption == -1) return;

		PlayerPrefs.SetInt("VS", 0);
		PlayerPrefs.SetString("Opponent", null);
		// GetOption returns the spawned button, so the selected round must still have one.
		PlayerPrefs.SetString("Round", GetOption(currentOption).levelCode);

		if(roundType == "Arcade") {
			PlayArcade();
		} else if(roundType == "Trial") {
			PlayTrial();
		}
	}

	public void SelectOption(int option) {
		// Repeated clicks on the selected round do nothing; this also means -1 reaches the branch
		// below only while a round is selected.
		if(option == currentOption) return;
		// Lite builds stop at round 19: later rounds show the upgrade prompt instead of being
		// selected.
		if(LiteUpgrade.lite && option > 19) {
			LiteUpgrade.Prompt();
			return;
		}
		RoundOption roundOption;
		if(option == -1) {
			roundOption = GetOption(currentOption);
			if(roundOption) roundOption.Deselect();
			currentOption = -1;
			leaderboard.PurgeList();
			return;
		} else {
			roundOption = GetOption(option);
		}

		// Rounds without a spawned button cannot be selected.
		if(roundOption == null) {
			Debug.Log("Couldn't find option: " + option);
			return;
		}

		if(roundOption.locked) return;

		if(currentOption != -1) {
			RoundOption oldOption = GetOption(currentOption);
			if(oldOption) oldOption.Deselect();
		}

		currentOption = option;
		roundOption.Select();

		int[] medals;
		// Medal counts are read by round index, and the first three fill medalTexts.
		if(roundType == "Arcade") {
			medals = RecordManager.sharedRecordManager.arcadeMedals[currentOption];
		} else {
			medals = RecordManager.sharedRecordManager.trialMedals[currentOption];
		}

		for(int i = 0; i < 3; i++ ) {
			medalTexts[i].text = medals[i].ToString();
		}

		Reload();
	}

	public void Reload() {
		Control.GameType type = roundType == "Arcade" ? Control.GameType.ARCADE : Control.GameType.TRIAL;
		leaderboard.switching = true;
		LeaderboardControl.sharedControl.Initialize(leaderboard, type, currentOption);
		// The ShowTop pref picks the top leaderboard when it is 1, otherwise the local one.
		if(PlayerPrefs.GetInt("ShowTop") == 1) {
			LeaderboardControl.sharedControl.ShowTop(false);
		} else {
			LeaderboardControl.sharedControl.ShowLocal(false);
		}
	}

	public RoundOption GetOption(int option) {
		// Returns null when the round's button is not spawned; an index outside the wrapper array,
		// including -1, throws.
		return roundViewer.optionWrappers[option].option;
	}

	public void Sync() {
		MessageMenu messageMenu = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
		messageMenu.Initialize("Syncing..", -1, true, false);
		LeaderboardControl.sharedControl.CheckSync();
	}

	public void SyncComplete(string message = "") {
		// An empty message closes the overlay; any other text replaces the Message menu's text.
		if(message == string.Empty) {
			MenuControl.sharedMenu.CloseOverlay();
		} else {
			MenuControl.sharedMenu.GetMenu("Message").GetComponent<MessageMenu>().UpdateText(message, -1);
		}
		roundViewer.PurgeList();
		currentOption = -1;
		if(roundType == "Arcade") {
			roundViewer.Initialize(Round.LoadFromCache("rounds", new string[] { "arcade"} ), Control.GameType.ARCADE);
		} else if(roundType == "Trial") {
			roundViewer.Initialize(Round.LoadFromCache("rounds", new string[] { "trial" }), Control.GameType.TRIAL);
		}
	}

	public void PlayArcade() {
		PlayerPrefs.SetString("Mode", "Arcade");
		LoadGame();
	}

	public void PlayTrial() {
		PlayerPrefs.SetString("Mode", "Trial");
		LoadGame();
	}

	public void PlayVS() {
		// The seed runs from 0 to 99, as the integer Range excludes its upper bound; VS always
		// uses round trial_01.
		PlayerPrefs.SetInt("Seed", UnityEngine.Random.Range(0, 100));
		PlayerPrefs.SetString("Round", "trial_01");
		PlayerPrefs.SetString("Mode", "VS");
		LoadGame();
	}

	public void PlayTutorial() {
		PlayerPrefs.SetString("Mode", "Tutorial");
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Tutorial");
		MenuControl.sharedMenu.GoToMenu("Loading");
	}

	public void LoadGame() {
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Game");
		MenuControl.sharedMenu.GoToMenu("Loading");
	}
}
