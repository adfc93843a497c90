/*
 * Shows the versus result screen, which sets this player's round against an opponent's. Enter
 * resets every panel and the shared state. Then ShowResults (after a round just played) or
 * GetResults (reviewing a stored match) loads the match record and fills in the titles and names.
 * EnterEnd then starts a FriendControl coroutine that either submits the score or fetches both
 * results, or it shows an error when no record was found. Fetched scores pass through
 * ResultsCallback and ShowMatch. TallyFinished counts finished sides, and its second call reveals
 * the buttons and picks the won, lost or tie badge that BounceResult animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultVsMenu: Menu {
	public ResultMenu[] menus;
	private Control.GameType gameType;
	public LoadingBar[] loadingBars;
	public CanvasGroup[] messages;
	public Text playerText;
	public Text opponentText;
	/// <summary>
	/// Set to 1 for a tie, which uses the single centre badge resultMessages[1]. Set to 0 for a win
	/// or loss, which uses badges [0] and [2]. It stays -1 until an outcome is picked.
	/// </summary>
	private int resultIndex = -1;
	private GameRecord record;
	public CanvasGroup buttonGroup;
	public CanvasGroup[] resultMessages;
	public Sprite[] resultSprites;
	/// <summary>
	/// Counts TallyFinished calls since Enter; the outcome is decided only on the second call.
	/// </summary>
	private int tally = 0;
	private string opponentID;
	private string opponentName = string.Empty;
	/// <summary>
	/// Marks the review path. Enter clears it, so GetResults must run after Enter for EnterEnd to
	/// fetch results instead of submitting a score.
	/// </summary>
	private bool getResults = false;
	/// <summary>
	/// Set only in ResultsCallback, when both scores exist and this player had not viewed the
	/// match. Only then do Won and Lost store and report the outcome.
	/// </summary>
	private bool applyWinner = false;
	public Button friendButton;
	/// <summary>
	/// True only when neither side had viewed the match when it was loaded; it gates the win/loss
	/// reports sent for both players.
	/// </summary>
	private bool firstViewed;
	
	/// <summary>
	/// Holds the record's answer captured at load time, or -1 with no record; Rematch branches on
	/// it.
	/// </summary>
	private int tempAnswer = -1;
	
	void Start () {
	}
	
	void Update () {
	}
	
	public override void Enter () {
		base.Enter ();
		menus[0].gameObject.SetActive(true);
		menus[1].gameObject.SetActive(true);
		
		menus[0].Initialize();
		menus[1].Initialize();
		menus[0].EmptyTexts();
		menus[1].EmptyTexts();
		
		// Turns Rematch back on, because DisableRematch may have turned it off on an earlier
		// visit.
		buttonGroup.transform.Find("Rematch").GetComponent<Button>().interactable = true;
		
		tally = 0;
		getResults = false;
		foreach(CanvasGroup message in messages) {
			message.alpha = 0;
		}
		
		foreach(CanvasGroup message in resultMessages) {
			// Clears the scale and rotation that BounceUpdate left on the badges from a previous
			// result.
			message.GetComponent<RectTransform>().localScale = Vector3.one;
			message.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			message.alpha = 0;
		}
		
		buttonGroup.interactable = false;
		buttonGroup.alpha = 0;
		applyWinner = false;
		
		// The buttons start at y -140; ResultMessage raises them to -79 when there is no opponent
		// score to compare.
		buttonGroup.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -140, 0);
		
		foreach(LoadingBar bar in loadingBars) {
			bar.Initialize();
		}
		
		// Notifications are paused for the whole visit and resumed in LeaveEnd.
		MenuControl.sharedMenu.PauseNotifications();
	}
	
	public override void EnterEnd() {
		base.EnterEnd();
		if(record != null) {
			if(!getResults) {
				// The submit path serializes menus[0].record and takes the opponent ID from
				// PlayerPrefs "Opponent", which RematchResult's "play" branch stores, rather than
				// from the loaded record.
				StartCoroutine(FriendControl.sharedControl.SubmitVsScore(GameRecord.RoundRecordToString(menus[0].record), PlayerPrefs.GetString("Opponent"), this));
			}else{
				StartCoroutine(FriendControl.sharedControl.GetResults(PlayerPrefs.GetString("UserID"), record.opponent.userID, this));
			}
		}else{
			ResultError();
		}
	}
	
	public override void Leave() {
		base.Leave();
	}
	
	public override void LeaveEnd () {
		base.LeaveEnd ();
		MenuControl.sharedMenu.ResumeNotifications();
	}
	
	public void ShowResults(int score, int accuracy, int bonus, Control.GameType type, string _opponentID) {
		
		opponentID = _opponentID;
		record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		// With no match stored, record stays null and EnterEnd shows the error; the round just
		// played gives the level.
		int level = record != null ? record.record.level : Round.current.roundIndex;
		// Read before anything marks the match as viewed, so it reflects the state when the screen
		// opened.
		firstViewed = record != null && !record.HaveViewed() && !record.TheyViewed();
		tempAnswer = record != null ? record.record.answer : -1;
		
		// The level is zero-based and shown one higher with two digits, so trial level 11 reads
		// "Trial-12".
		menus[0].SetTitle((type==Control.GameType.ARCADE?"Arcade":"Trial")+"-"+(level+1).ToString ("00"));
		
		playerText.text = PlayerPrefs.GetString("Name");
		
		if(record != null) {
			opponentName = record.opponent.name;
		}
		opponentText.text = opponentName;
		
		// The friend button appears only when a match record exists and that opponent is not
		// already a friend.
		friendButton.gameObject.SetActive(record != null && !RecordManager.sharedRecordManager.FriendExists(opponentID));
		
		gameType = type;
		
		if(gameType == Control.GameType.ARCADE) {
			menus[0].ShowArcadeResults(level, score, accuracy, bonus, true);
			// All-zero stats leave the second loading bar running, while any nonzero value
			// completes it at once. The trial branch never completes it here.
			if(score != 0 || accuracy != 0 || bonus != 0) {
				loadingBars[1].Complete(0);
			}
			
			menus[1].EmptyTexts();
		}else{
			menus[0].ShowTrialResults(level, score, accuracy, bonus, true);
			
			menus[1].EmptyTexts();
		}
	}
	
	public void GetResults(string _opponentID) {
		opponentID = _opponentID;
		record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		// As in ShowResults; with no match stored, record stays null and EnterEnd shows the error.
		firstViewed = record != null && !record.HaveViewed() && !record.TheyViewed();
		
		// As in ShowResults, level 4 shows as "Arcade-05".
		menus[0].SetTitle(record == null ? string.Empty : (record.record.mode==0?"Arcade":"Trial")+"-"+(record.record.level+1).ToString("00"));
		
		tempAnswer = record != null ? record.record.answer : -1;
		
		playerText.text = PlayerPrefs.GetString("Name");
		
		if(record != null) {
			opponentName = record.opponent.name;
		}
		opponentText.text = opponentName;
		
		friendButton.gameObject.SetActive(record != null && !RecordManager.sharedRecordManager.FriendExists(opponentID));
		
		getResults = true;
		// Mode 0 maps to arcade and any other mode to trial; a null record defaults to arcade.
		gameType = record == null || record.record.mode==0?Control.GameType.ARCADE:Control.GameType.TRIAL;
		if(gameType == Control.GameType.ARCADE) {
			menus[0].EmptyTexts();
			menus[1].EmptyTexts();
		}else{
			menus[0].EmptyTexts();
			menus[1].EmptyTexts();
		}
	}
	
	public void ResultsCallback(MatchRecord result) {
		// Needs a non-null record. EnterEnd starts the fetch only when record is set.
		record.UpdateFromMatch( result);
		// When both scores exist but this player has not viewed them, the match is marked viewed
		// first and the winner is stored later. Otherwise the scores are drawn directly.
		if(record.result!=null && record.resultOpponent!=null && !record.HaveViewed()) {
			applyWinner = true;
			StartCoroutine(FriendControl.sharedControl.ResultsViewed(PlayerPrefs.GetString("UserID"),opponentID,this,record.record.answer));
		}else{
			ShowMatch();
		}
	}
	
	public void ShowMatch() {
		foreach(LoadingBar bar in loadingBars) {
			bar.Complete (0);
		}
		
		// This player's score is redrawn only on the review path; on the submit path ShowResults
		// already filled menus[0].
		if(record.result!=null && getResults) {
			if(gameType == Control.GameType.ARCADE) {
				menus[0].ShowArcadeResults(record.record.level, record.result.score, record.result.accuracy, record.result.bonus, true) ;
			}else{
				menus[0].ShowTrialResults(record.record.level, record.result.score, record.result.accuracy, record.result.bonus, true);
			}
		}
		if(record.resultOpponent !=null) {
			if(gameType == Control.GameType.ARCADE) {
				menus[1].ShowArcadeResults(record.record.level, record.resultOpponent.score, record.resultOpponent.accuracy, record.resultOpponent.bonus, true);
			}else{
				menus[1].ShowTrialResults(record.record.level, record.resultOpponent.score, record.resultOpponent.accuracy, record.resultOpponent.bonus, true);
			}
		}else{
			// A missing opponent score goes through ResultNoOpponent, which still counts one
			// tally.
			ResultNoOpponent();
		}
		ShowMessage();
	}
	
	public void ResultError() {
		SetMessage("error", string.Empty, 0);
		// On the review path neither score could be shown, so both message slots report the error.
		if(getResults) {
			SetMessage("error", string.Empty, 1);
		}
		ResultMessage();
	}
	
	public void ResultNoOpponent(){
		SetMessage("no score", "submitted", 0);
		ResultMessage();
	}
	
	public void ResultMessage() {
		
		foreach(LoadingBar bar in loadingBars) {
			bar.Complete (0);
		}
		ShowMessage();
		// The call sits inside the condition for its side effect: it counts this side even when
		// the method returns false.
		if(!TallyFinished()) {
			buttonGroup.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -79, 0);
		}
		// Rematch is disabled after any error or any missing opponent score.
		DisableRematch();
	}
	
	public void SetMessage(string messageA, string messageB, int index) {
		messages[index].transform.Find("text1").GetComponent<Text>().text = messageA;
		messages[index].transform.Find("text2").GetComponent<Text>().text = messageB;
	}
	
	public bool TallyFinished() {
		tally++;
		// Only the call that brings tally to exactly 2 acts; later calls change nothing. For
		// example, totals of 1200 against 900 call Won, and equal totals call Tie.
		if(tally == 2) {
			ShowButtons ();
			if(record != null && record.resultOpponent != null) {
				if(menus[0].total > menus[1].total) {
					Won ();
				}else if (menus[0].total < menus[1].total) {
					Lost ();
				}else if (menus[0].total == menus[1].total) {
					Tie ();
				}
			}
		}
		// Returns true only when both the record and the opponent's score exist.
		return !(record == null || record.resultOpponent == null);
	}
	
	public void ShowButtons() {
		if(buttonGroup != null) {
			buttonGroup.interactable = true;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "ButtonAlphaUpdate", "onupdatecallback", gameObject));
		}
	}
	
	public void ButtonAlphaUpdate(float value) {
		if(buttonGroup != null) {
			buttonGroup.alpha = value;
		}
	}
	
	public void UpdateMessage(float value) {
		foreach(CanvasGroup group in messages) {
			group.alpha = value;
		}
	}
	
	public void ShowMessage() {
		// The fade starts from the first message's current alpha, so a repeat call continues from
		// where it is; UpdateMessage applies the same value to every message.
		iTween.ValueTo(gameObject, iTween.Hash("from", messages[0].alpha, "to", 1, "time", 0.25f, "onupdate", "UpdateMessage", "onupdatecallback", gameObject));
	}
	
	public void HideMessage() {
		iTween.ValueTo(gameObject, iTween.Hash("from", messages[0].alpha, "to", 0, "time", 0.25f, "onupdate", "UpdateMessage", "onupdatecallback", gameObject));
	}
	
	public void Lost () {
		resultIndex = 0;
		BounceResult ();
		// On a loss the player's badge gets resultSprites[1] and the opponent's gets [0]; Won
		// swaps them.
		resultMessages[0].GetComponent<Image>().sprite = resultSprites[1];
		resultMessages[2].GetComponent<Image>().sprite = resultSprites[0];
		if(applyWinner) {
			RecordManager.sharedRecordManager.FriendResult(opponentID, -1);
			if(firstViewed) {
				// Sends -1 for this player and +1 for the opponent; Won sends the opposite signs.
				StartCoroutine(FriendControl.sharedControl.ResultWinLoss(PlayerPrefs.GetString("UserID"), -1));
				StartCoroutine(FriendControl.sharedControl.ResultWinLoss(record.opponent.userID, 1));
			}
		}
	}
	
	public void Won () {
		resultIndex = 0;
		BounceResult ();
		resultMessages[0].GetComponent<Image>().sprite = resultSprites[0];
		resultMessages[2].GetComponent<Image>().sprite = resultSprites[1];
		if(applyWinner) {
			RecordManager.sharedRecordManager.FriendResult(opponentID, 1);
			if(firstViewed) {
				StartCoroutine(FriendControl.sharedControl.ResultWinLoss(PlayerPrefs.GetString("UserID"), 1));
				StartCoroutine(FriendControl.sharedControl.ResultWinLoss(record.opponent.userID, -1));
			}
		}
	}
	
	public void Tie () {
		resultIndex = 1;
		BounceResult ();
	}
	
	public void BounceResult () {
		if(resultIndex == 1) {
			resultMessages[1].alpha = 1;
		}else{
			resultMessages[0].alpha = 1;
			resultMessages[2].alpha = 1;
		}
		// The tween runs for 3 s with elastic easing. BounceUpdate(0) is applied right away so the
		// badges start small before the first tween update.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 3,  "easetype", "easeOutElastic", "onupdate", "BounceUpdate", "onupdatecallback", gameObject));
		BounceUpdate(0);
	}
	
	public void BounceUpdate(float value) {
		// Mathf.Lerp clamps its parameter, so during elastic overshoot the scale stops at base
		// size while the rotation follows the raw value. At 0 the scale is about (0.219, 0.187,
		// 0.2) with -5°; at 1 it is the base with +5°.
		Vector3 scale = new Vector3(1.0969f, 0.9334f, 1) * Mathf.Lerp(0.2f, 1f, value);
		Vector3 rotate = new Vector3(0, 0, -5 + value * 10 );
		if(resultIndex == 1) {
			resultMessages[1].GetComponent<RectTransform>().localScale = scale;
			resultMessages[1].GetComponent<RectTransform>().localEulerAngles = rotate;
		}else{
			resultMessages[0].GetComponent<RectTransform>().localScale = scale;
			resultMessages[0].GetComponent<RectTransform>().localEulerAngles = rotate;
			resultMessages[2].GetComponent<RectTransform>().localScale = scale;
			// The opponent's badge uses the negated angle, so the two badges tilt in opposite
			// directions.
			resultMessages[2].GetComponent<RectTransform>().localEulerAngles = -rotate;
		}
	}
	
	public void Menu() {
		// The Loading menu is told to load "Main" with subCode "Vs" before the screen switches to
		// it.
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load("Main");
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().subCode = "Vs";
		MenuControl.sharedMenu.GoToMenu("Loading");
	}
	
	public void Rematch() {
		
		// If the opponent has not viewed the match and this player is not answering a request
		// (answer 2), a new rematch is issued. Otherwise answer 2 accepts the request, and any other
		// answer starts the next round.
		if(!record.TheyViewed() && tempAnswer != 2) {
			StartCoroutine(FriendControl.sharedControl.RematchPre(PlayerPrefs.GetString("UserID"),opponentID, this));
		}else if (tempAnswer != 2) {
			StartCoroutine(FriendControl.sharedControl.RematchPost(PlayerPrefs.GetString("UserID"),record.opponent,this));
		}else if (tempAnswer == 2) {
			StartCoroutine(FriendControl.sharedControl.AnswerRematch(PlayerPrefs.GetString("UserID"),opponentID,this));
		}
		
		// The overlay opens after the coroutine starts; RematchResult later finds it through
		// GetOverlay.
		MessageMenu messageMenu = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
		messageMenu.Initialize("Issuing rematch..", -1, true);
	}
	
	public void RematchResult(string result, int mode = -1, int level = -1) {
		MessageMenu messageMenu = MenuControl.sharedMenu.GetOverlay("Message").GetComponent<MessageMenu>();
		if(result == "success") {
			messageMenu.UpdateText("Rematch request sent!");
			
			// Coming from VsMenu, confirming returns there. Otherwise the screen stays put and
			// Rematch is disabled, so no second request is made from it.
			if(MenuControl.sharedMenu.prevMenu is VsMenu) {
				messageMenu.CustomConfirm(new MessageMenu.CustomListener(delegate {
					MenuControl.sharedMenu.GoToMenu("Vs");
				}));
			}else{
				messageMenu.CustomConfirm(new MessageMenu.CustomListener(delegate {
					MenuControl.sharedMenu.CloseOverlay();
					DisableRematch();
				}));
			}
		}else if(result == "play") {
			
			// The VS flag and opponent ID are stored for the next round; EnterEnd's submit path
			// later reads "Opponent".
			PlayerPrefs.SetInt("VS", 1);
			PlayerPrefs.SetString("Opponent", record.opponent.userID);
			
			MenuControl.sharedMenu.GoToMenu("HeadToHead").GetComponent<HeadToHeadMenu>().Initialize(mode, level);
		}else{
			messageMenu.UpdateText("Error issuing rematch");
		}
	}
	
	public void DisableRematch() {
		buttonGroup.transform.Find("Rematch").GetComponent<Button>().interactable = false;
	}
	
	public void FriendOpponent() {
		// At or above FRIEND_LIMIT only a message is shown, and nothing is added.
		if(RecordManager.sharedRecordManager.GetFriendCount() >= RecordManager.FRIEND_LIMIT) {
			MessageMenu message = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			message.Initialize("Friend limit reached!", -1, false);
		}else{
			RecordManager.sharedRecordManager.AddFriend(record.opponent, true);
			if(record != null) {
				MessageMenu message = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
				message.Initialize(opponentName+" friended!", -1, false);
				// Hiding the button stops the same opponent from being added twice from this
				// screen.
				friendButton.gameObject.SetActive(false);
			}
		}
	}
}
