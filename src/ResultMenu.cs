/*
 * Shows the end-of-round result screen. It builds a RoundRecord and counts score, accuracy, bonus
 * and total up on screen one after another with iTween, then reveals the medal, buttons and
 * leaderboard. A Show*Results call sets the game type, values and texts and starts Tally, and each
 * tween's completion calls Tally again until TallyComplete runs. Enter resets state, EnterEnd
 * submits the score, and a click during the count shortens later steps. Next, Replay and Locker
 * jump the texts to their final values before leaving. In versus mode the record is neither saved
 * nor submitted, and completion is reported to a parent ResultVsMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultMenu : Menu {
	private Control _control;
	/// <summary>
	/// Finds the scene's Control lazily and caches it; Unity's object truthiness makes a destroyed
	/// Control count as missing, so it is looked up again.
	/// </summary>
	public Control control{
		get{
			if(!_control){
				_control = FindObjectOfType<Control>();
			}
			return _control;
		}
	}
	
	Control.GameType gameType;
	
	public Text[] medalTexts;
	public Text roundText;
	public Text scoreText;
	int score;
	public Text accuracyText;
	int accuracy;
	public Image medalImage;
	int medal;
	public Sprite[] medals;
	int[] medalValues;
	public Text bonusText;
	public Text bonusTitle;
	int bonus;
	public Text totalText;
	/// <summary>
	/// Tally step: -1 before counting, 0 to 3 while score, accuracy, bonus and total animate, 4
	/// once finished or skipped by MaxTexts.
	/// </summary>
	int tallyIndex = -1;
	/// <summary>
	/// Duration of each tally tween; SpeedUp lowers it, and Initialize restores it.
	/// </summary>
	float tallyTime = 0.40f;
	private int _total;
	public int total{
		get{ return _total; }
		set{ _total = value;}
	}
	
	public Button nextButton;
	public Button replayButton;
	public CanvasGroup buttonGroup;
	
	public Button pauseButton;

	/// <summary>
	/// Zero-based round index, used for medal thresholds, record slots and the next round's entry
	/// in the cached list.
	/// </summary>
	int index;
	
	public PlayerList leaderboard;
	bool leaderboardLoaded = false;
	private RoundRecord _record;
	public RoundRecord record{
		get{ return _record;}
		set{ _record = value; }
	}
	private bool _scorePosted = false;
	public bool scorePosted{
		get{ return _scorePosted; }
		set{ _scorePosted = value;}
	}
	
	public GameObject message;
	bool initialized;
	bool vs = false;
	
	void Start () {
		
	}
	
	void Update () {
		// Only during steps 0 to 3; the running tween keeps its duration, and only the steps
		// started afterwards are shortened.
		if(Input.GetMouseButtonDown(0) && tallyIndex < 4 && tallyIndex > -1){
			SpeedUp();
		}
	}
	
	public void Reload(){
		if(PlayerPrefs.GetInt("ShowTop") == 1){
			LeaderboardControl.sharedControl.ShowTop(false);
		}else{
			LeaderboardControl.sharedControl.ShowLocal(false);
		}
	}
	
	public void SubmitScore(){
		LeaderboardControl.sharedControl.Initialize(leaderboard, gameType, index);
		LeaderboardControl.sharedControl.SubmitScore(new OnlineRecord(record));
	}
	
	public override void Enter(){
		base.Enter();
		Initialize();
	}
	
	public void Initialize(){
		// Resets the Leaderboard and Result calculations
		leaderboardLoaded = false;
		scorePosted = false;
		
		tallyIndex = -1;
		tallyTime = 0.40f;
		
		if(leaderboard != null){
			leaderboard.Initialize(true);
		}
		
		if(buttonGroup != null){
			buttonGroup.interactable = false;
			buttonGroup.alpha = 0;
		}
	}
	
	public override void EnterEnd(){
		base.EnterEnd();
		if(!vs && gameObject.name != "ResultForfeit")
		{
			Debug.Log("Submitting");
			if(gameType != Control.GameType.TUTORIAL){
				// Post Arcade Score
				SubmitScore();
			}
			
			// If record achieved 0, they quit very early, skip tallying
			if(score == 0 && accuracy == 0 && bonus == 0){
				TallyComplete();
			}
		}
	}
	
	public override void Leave(){
		base.Leave();
		MenuControl.sharedMenu.StopNotifications();
	}
	
	public override void LeaveEnd(){
		base.LeaveEnd();
		if(leaderboard != null){
			leaderboard.PurgeList();
		}
	}
	
	public void FastPost(){
	}
	
	/// <summary>
	/// A tutorial replay is switched to TRIAL and the pause button is shown again, then the round
	/// is rebuilt and the record dropped.
	/// </summary>
	public void Replay(){
		MaxTexts();
		if(!scorePosted){
			FastPost();
		}
		
		MenuControl.sharedMenu.GoToMenu("Game");
		
		if(gameType == Control.GameType.TUTORIAL){
			control.gameType = Control.GameType.TRIAL;
			pauseButton.gameObject.SetActive(true);
		}
		control.RoundSetup(true);
		record = null;
	}
	
	public void Locker(){
		MaxTexts();
		if(!scorePosted){
			FastPost();
		}
		
		// Tutorial mode falls back to "Main", and any other stored Mode is passed on as the
		// Loading menu's subCode.
		string mode = "Main";
		
		if(PlayerPrefs.GetString("Mode") != "Tutorial"){
			mode = PlayerPrefs.GetString("Mode");
		}
		
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Main");
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().subCode = mode;
		MenuControl.sharedMenu.GoToMenu("Loading");
	}
	
	public void Next(){
		
		// Lite builds stop at index 19 before anything changes, so neither index nor the round
		// advances.
		if(LiteUpgrade.lite && index == 19){
			LiteUpgrade.Prompt();
			return;
		}
		
		MaxTexts();
		if(!scorePosted){
			FastPost();
		}
		
		// The index is incremented for every game type, but only ARCADE and TRIAL load a round;
		// parse[index] must exist in the cached list.
		index++;
		
		string[] parse;
		switch(control.gameType){
		case Control.GameType.ARCADE:
		case Control.GameType.TRIAL:
			// parse holds the cached round list of the game's type, and index has already been
			// moved to the next round.
			parse = Round.LoadFromCache("rounds", new string[]{control.gameType == Control.GameType.ARCADE ? "arcade" : "trial"});
			PlayerPrefs.SetString("Round", parse[index]);
			control.LoadGame();
			MenuControl.sharedMenu.GoToMenu("Game");
			control.RoundSetup(true);
		break;
		}
	}
	
	/// <summary>
	/// Total and medal are copied from the record so that the tally and MaxScore can use them; in
	/// versus the record is kept only in memory.
	/// </summary>
	public void SaveRecord(){
		record = new RoundRecord(gameType, index, score, accuracy, bonus);
		record.CalculateMedal();
		
		total = record.total;
		medal = record.medal;
		
		if(!vs){
			RecordManager.sharedRecordManager.SaveRecord(record);
		}
	}
	
	/// <summary>
	/// gameType must already be set, since SaveRecord and the title read it. For example, arcade
	/// index 4 gives the title "Arcade-05".
	/// </summary>
	public void InitValues(int _index, int _score, int _accuracy, int _bonus, bool _vs){
		index = _index;
		score = _score;
		accuracy = _accuracy;
		bonus = _bonus;
		
		vs = _vs;
		
		// Create a new Record to Save
		SaveRecord();
		
		if(!vs){
			SetTitle((gameType == Control.GameType.ARCADE ? "Arcade" : "Trial") + "-" + (record.index+1).ToString("00"));
		}
	}
	
	public void InitArcadeResults(){
		gameType = Control.GameType.ARCADE;
		
		if(bonusTitle != null){
			bonusTitle.text = "Time Bonus";
		}
		if(message != null){
			message.gameObject.SetActive(false);
		}
	}
	
	public void ShowArcadeResults(int _index, int _score, int _accuracy, int _bonus, bool _vs = false){
		
		// Sets gameType before InitValues and ZeroTexts, which depend on it.
		InitArcadeResults();
		
		InitValues(_index, _score, _accuracy, _bonus, _vs);
		
		ZeroTexts();
		
		// An all-zero result is treated as quitting early: a versus side gets blank texts and a
		// forfeit message, with 1 passed for the "ResultPlayer" object and 0 otherwise.
		if(score == 0 && accuracy == 0 && bonus == 0){
			// Is Versus and is a forfeit
			if(vs){
				EmptyTexts();
				ResultVsMenu r = GetComponentInParent<ResultVsMenu>();
				if(r){	
					r.SetMessage("match", "forfeit", gameObject.name == "ResultPlayer" ? 1 : 0);
					r.TallyFinished();
				}
			}else{
				nextButton.gameObject.SetActive(false);
			}
			return;
		}
		
		Tally();
		
		
		
		if(!vs){
			leaderboard.gameObject.SetActive(true);
			
			// For Challenge Rounds, with 3 Stars can't go to next Level;
			bool nextLocked = false;
			if(index < RecordManager.sharedRecordManager.arcadeRecords.Length - 1){
				RoundRecord next = RecordManager.sharedRecordManager.arcadeRecords[index+1];
				if(next != null && next.medal < 3){
					nextLocked = true;
				}
			}
			
			if(index == RecordManager.sharedRecordManager.arcadeRecords.Length-1 || (medal == 3 && !nextLocked)){
				nextButton.gameObject.SetActive(false);
			}else{
				nextButton.gameObject.SetActive(true);
			}
			
			// Red text marks the lite limit, where Next only opens the upgrade prompt.
			if(LiteUpgrade.lite && index == 19){
				nextButton.GetComponentInChildren<Text>().color = Color.red;
			}
		}else{

		}
	}
	
	public void InitTrialResults(){
		gameType = Control.GameType.TRIAL;
		
		if(bonusTitle != null){
			bonusTitle.text = "Wave Bonus";
		}
		if(message != null){
			message.gameObject.SetActive(false);
		}
	}
	
	public void ShowTrialResults(int _index, int _score, int _accuracy, int _bonus, bool _vs = false){
		
		InitTrialResults();
		
		InitValues(_index, _score, _accuracy, _bonus, _vs);
		
		ZeroTexts();
		
		if(score == 0 && accuracy == 0 && bonus == 0){
			// Is Versus and is a forfeit
			if(vs){
				EmptyTexts();
				ResultVsMenu r = GetComponentInParent<ResultVsMenu>();
				if(r){	
					r.SetMessage("match", "forfeit", gameObject.name == "ResultPlayer" ? 1 : 0);
					// Unlike the arcade path, the trial forfeit also shows the parent's message.
					r.ShowMessage();
					r.TallyFinished();
				}
			}else{
				nextButton.gameObject.SetActive(false);
			}
			return;
		}
		
		Tally();
		
		
		if(!vs){
			leaderboard.gameObject.SetActive(true);
			
			bool nextLocked = false;
			if(index < RecordManager.sharedRecordManager.trialRecords.Length - 1){
				RoundRecord next = RecordManager.sharedRecordManager.trialRecords[index+1];
				if(next != null && next.medal < 3){
					nextLocked = true;
				}
			}
			
			if(index == RecordManager.sharedRecordManager.trialRecords.Length - 1 || (medal == 3 && !nextLocked)){
				nextButton.gameObject.SetActive(false);
			}else{
				nextButton.gameObject.SetActive(true);
			}
		}else{
			
		}
	}
	
	/// <summary>
	/// The record is built as TRIAL and is never passed to RecordManager. InitMedals still loads
	/// trial thresholds for the medal, but the threshold texts stay "---".
	/// </summary>
	public void ShowTutorialResults(int _index, int _score, int _accuracy, int _bonus){
		
		gameType = Control.GameType.TUTORIAL;
		
		index = _index;
		score = _score;
		accuracy = _accuracy;
		bonus = _bonus;
		
		if(bonusTitle != null){
			bonusTitle.text = "Wave Bonus";
		}
		
		SetTitle("tutorial");
		
		for(int i=0; i<3; i++){
			medalTexts[i].text = "---";
		}
		
		record = new RoundRecord(Control.GameType.TRIAL, index, score, accuracy, bonus);
		record.CalculateMedal();
		
		total = record.total;
		medal = record.medal;
		
		ZeroTexts();
		Tally();
		
		nextButton.gameObject.SetActive(false);
		message.gameObject.SetActive(true);
		leaderboard.gameObject.SetActive(false);
		// Clears every listener, so the replay button does nothing on this screen unless listeners
		// are added again.
		replayButton.onClick.RemoveAllListeners();
	}
	
	/// <summary>
	/// Resets the tally to -1 and shows zeros; if the texts were made invisible by EmptyTexts or
	/// HideTexts, they fade back in over 0.25 s.
	/// </summary>
	public void ZeroTexts(){
		tallyIndex = -1;
		
		scoreText.text = "0";
		accuracyText.text = "0%";
		medalImage.enabled = true;
		medalImage.sprite = medals[3];
		
		bonusText.text = gameType == Control.GameType.ARCADE ? "0.00 s" : "0 waves";
		totalText.text = "0";
		
		InitMedals();
		
		if(scoreText.color.a == 0){
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "TextAlphaUpdate", "onupdatecallback", gameObject));
		}
	}
	
	public void TextAlphaUpdate(float value){
		scoreText.color = Fnc.SetColorAlpha(scoreText.color, value);
		accuracyText.color = Fnc.SetColorAlpha(accuracyText.color, value);
		bonusText.color = Fnc.SetColorAlpha(bonusText.color, value);
		totalText.color = Fnc.SetColorAlpha(totalText.color, value);
		
		medalImage.color = new Color(1,1,1,value);
	}
	
	public void HideTexts(){
		TextAlphaUpdate(0);
	}
	
	public void EmptyTexts(){
		scoreText.text = string.Empty;
		accuracyText.text = string.Empty;
		bonusText.text = string.Empty;
		totalText.text = string.Empty;
		medalImage.enabled = false;
		
		scoreText.color = Fnc.SetColorAlpha(scoreText.color, 0);
		accuracyText.color = Fnc.SetColorAlpha(accuracyText.color, 0);
		bonusText.color = Fnc.SetColorAlpha(bonusText.color, 0);
		totalText.color = Fnc.SetColorAlpha(totalText.color, 0);
		medalImage.color = new Color(1,1,1,0);
	}
	
	/// <summary>
	/// Writes all final values at once and stops running tweens. It does not call TallyComplete,
	/// and setting tallyIndex to 4 keeps Update from calling SpeedUp.
	/// </summary>
	public void MaxTexts(){
		if(scoreText == null || tallyIndex >= 6) return;
		
		for(int i=0; i<6; i++){
			MaxScore(i);
		}
		
		iTween.Stop(gameObject);
		
		tallyIndex = 4;
	}
	
	/// <summary>
	/// Indexes outside 1 to 3 fall to the score case, so MaxTexts' calls with 4 and 5 rewrite the
	/// score.
	/// </summary>
	public void MaxScore(int i){
		
		switch(i)
		{
		case 0: // Score
		default:
			scoreText.text = score.ToString();
		break;
		case 1:
			accuracyText.text = accuracy + "%";
		break;
		case 2:
			// A bonus of -1 means no bonus; the bonus text and the medal sprite are then left as
			// they are.
			if(bonus == -1) break;
			if(gameType == Control.GameType.ARCADE){
				// Arcade bonus is held in hundredths of a second: 1234 shows as "12.34 s".
				bonusText.text = (bonus / 100f).ToString("F2") + " s";
			}else{
				bonusText.text = Mathf.Round(bonus) + " waves";
			}
		break;
		case 3: // Total
			if(bonus != -1){
				medalImage.sprite = medals[RoundRecord.GetMedal(total, medalValues)];
			}
			
			totalText.text = string.Format("{0:n0}", total);
		break;
		}
	}
	
	public void SpeedUp(){
		tallyTime = 0.05f;
	}
	
	/// <summary>
	/// Each call starts the next step's tween, whose oncomplete calls Tally again. The call made
	/// after the total finishes (tallyIndex 3) runs TallyComplete instead and leaves tallyIndex at
	/// 4.
	/// </summary>
	public void Tally(){
		if(tallyIndex == 3){
			TallyComplete();
			tallyIndex++;
			return;
		}
		
		tallyIndex++;
		int min = 0;
		int max = 0;
		
		switch(tallyIndex)
		{
		case 0: // Score
		default:
			max = score;
		break;
		case 1: // Accuracy
			max = accuracy;
		break;
		case 2: // Bonus
			// With no bonus, the bonus step is written at once and the total step begins without a
			// tween.
			if(bonus == -1){
				MaxScore(tallyIndex);
				Tally ();
				return;
			}
			max = bonus;
		break;
		case 3: // Total
			max = total;
		break;
		case 4:
		break;
		}
		
		// The first step waits 0.25 s and later steps 0.05 s; each counts linearly from 0 to its
		// target, and TallyUpdate writes the value into the text for the current step.
		iTween.ValueTo(gameObject, iTween.Hash("from", min, "to", max, "time", tallyTime, "delay", tallyIndex == 0 ? 0.25f : 0.05f, 
		"easetype", "linear", "onupdate", "TallyUpdate", "onupdatecallback", gameObject, 
		"oncomplete", "Tally", "oncompletecallback", gameObject));
	}
	
	public void TallyComplete(){
		
		// The medal is only chosen from total and the round's thresholds when there is a bonus,
		// and it pops in with an elastic scale from half size.
		if(bonus != -1){
			medalImage.sprite = medals[RoundRecord.GetMedal(total, medalValues)];
			
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 1, "time", 0.5f,
			"easetype", "easeOutElastic", "onupdate", "MedalScaleUpdate", "onupdatecallback", gameObject));
		}
		
		if(vs){
			ResultVsMenu r = GetComponentInParent<ResultVsMenu>();
			// The flags are set only when a parent ResultVsMenu exists; the parent is told that
			// this side finished counting.
			if(r){
				r.TallyFinished();
				leaderboardLoaded = true;
				scorePosted = true;
			}
		}else{
			leaderboardLoaded = true;
			ShowButtons();
			if(leaderboard){
				leaderboard.ReleaseHold();
			}
			MenuControl.sharedMenu.ShowNotifications();
		}
	}
	
	public void MedalScaleUpdate(float value){
		medalImage.transform.localScale = Vector3.one*value*0.6658784f;
	}
	
	public void TallyUpdate(int value){
		
		switch(tallyIndex)
		{
		default:
		break;
		case 0: // Score
			scoreText.text = value.ToString();
		break;
		case 1:
			accuracyText.text = value + "%";
		break;
		case 2:
			if(gameType == Control.GameType.ARCADE){
				// Same hundredths format as MaxScore: 250 shows as "2.50 s".
				bonusText.text = (value/100f).ToString("F2") + " s";
			}else{
				bonusText.text = value.ToString() + " waves";
			}
		break;
		case 3: // Total
			totalText.text = string.Format("{0:n0}", value);
		break;
		}
	}
	
	/// <summary>
	/// If no overlay is open, a new Message overlay is opened; otherwise the open one has its text
	/// replaced. With exit false, confirming opens NameInput, and with exit true it only closes the
	/// overlay.
	/// </summary>
	public void NameResult(bool exit, string result, float widthMod = -1){
		MessageMenu m = null;
		
		if(MenuControl.sharedMenu.overlays.Count == 0){
			MenuControl.sharedMenu.CloseOverlay();
			m = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			m.Initialize(result, widthMod, false, false);
		}else{
			m = MenuControl.sharedMenu.GetOverlay("Message").GetComponent<MessageMenu>();
			m.UpdateText(result, widthMod);
		}
	
		if(!exit){
			m.CustomConfirm(delegate(){
				MenuControl.sharedMenu.CloseOverlay();
				MenuControl.sharedMenu.OverlayMenu("NameInput");
			});
		}else{
			m.CustomConfirm(delegate(){
				MenuControl.sharedMenu.CloseOverlay();
			});
		}
	}
	
	public void Error(){
		NameResult(true, "Error checking name\nConnect to internet to register for leaderboards", 2f);
		// Gives the error message a closeTime of 8.
		MenuControl.sharedMenu.GetMenu("Message").GetComponent<MessageMenu>().closeTime = 8;
	}
	
	
	public void ShowButtons(){
		
		// Lite builds show the upgrade prompt at index 19 as soon as the buttons appear.
		if(LiteUpgrade.lite && index == 19){
			LiteUpgrade.Prompt();
		}
		
		if(buttonGroup != null){
			buttonGroup.interactable = true;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "ButtonAlphaUpdate", "onupdatecallback", gameObject));
		}
	}
	
	public void ButtonAlphaUpdate(float value){
		if(buttonGroup != null){
			buttonGroup.alpha = value;
		}
	}
	
	public void SetTitle(string title){
		if(roundText != null){
			roundText.text = title;
		}
	}
	
	/// <summary>
	/// medalValues holds this round's thresholds, used by RoundRecord.GetMedal; any type other than
	/// ARCADE, tutorial included, reads trialMedals. Only the first three are shown as text.
	/// </summary>
	public void InitMedals(){
		if(gameType == Control.GameType.ARCADE){
			medalValues = RecordManager.sharedRecordManager.arcadeMedals[index];
		}else{
			medalValues = RecordManager.sharedRecordManager.trialMedals[index];
		}
		
		if(medalTexts.Length == 0 || gameType == Control.GameType.TUTORIAL) return;
		
		for(int i=0; i<3; i++){
			medalTexts[i].text = medalValues[i].ToString();
		}
	}
}
