/*
 * Talks to an online score service over HTTP GET requests from one persistent game object. It
 * posts scores, registers player names, fetches a player's rank and then the matching board, and
 * keeps locally stored round records in step with the server. Each request is a coroutine that
 * builds a query string, often signed with an MD5 of its fields plus privateKey, and waits for the
 * WWW response. It then starts the next coroutine or calls a callback that reports to whichever
 * menu is current. Submitting runs check-registered, then name check and registration if needed,
 * then add score, then rank and board. Syncing runs up to three stages from CheckSync.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Security.Cryptography;

public class LeaderboardControl : OnlineControl {
	/// <summary>
	/// Local numbers its entries from nine places above the player's rank; Top numbers them from
	/// rank 0.
	/// </summary>
	public enum BoardType {
		Local,
		Top
	}

	/// <summary>
	/// Backing field for sharedControl; stays null until the first get or an explicit set.
	/// </summary>
	private static LeaderboardControl _sharedControl;
	/// <summary>
	/// Zero-based rank from the last GrabRank, or -1 when the server sent no rank; it numbers and
	/// caps board entries in TextListToLeaders.
	/// </summary>
	private int playerRank;
	private BoardType boardType;
	private Control.GameType gameType;
	private int level;
	/// <summary>
	/// Score held while the registration chain started by SubmitScore runs; RegistrationSuccess
	/// posts it once a name is registered from the results menu.
	/// </summary>
	private OnlineRecord recordToPost;
	/// <summary>
	/// Number of upload coroutines in the current batch still waiting on a response.
	/// </summary>
	private int syncing;
	/// <summary>
	/// Sticky failure flag for the current batch; reset only when SyncRecords or UpdateRecords
	/// starts a new batch.
	/// </summary>
	private bool syncFailed;

	/// <summary>
	/// Every endpoint ends in a question mark so parameters are appended directly; the Vs endpoints
	/// serve online play and are sent no mode or level.
	/// </summary>
	private string RankURL = "http://scores.example/php/SnipeShow/GetRank.php?";
	private string RankVsURL = "http://scores.example/php/SnipeShow/Vs/GetRankVs.php?";
	private string LocalScoresURL = "http://scores.example/php/SnipeShow/LocalScores.php?";
	private string LocalScoresVsURL = "http://scores.example/php/SnipeShow/Vs/LocalScoresVs.php?";
	private string TopScoresURL = "http://scores.example/php/SnipeShow/TopScores.php?";
	private string TopScoresVsURL = "http://scores.example/php/SnipeShow/Vs/TopScoresVs.php?";
	private string AddScoreURL = "http://scores.example/php/SnipeShow/AddScore.php?";
	private string UpdateScoreURL = "http://scores.example/php/SnipeShow/UpdateScore.php?";
	private string ClearScoresURL = "http://scores.example/php/SnipeShow/ClearScores.php?";
	private string CheckNameURL = "http://scores.example/php/SnipeShow/CheckName.php?";
	private string CheckRegisteredURL = "http://scores.example/php/SnipeShow/CheckRegistered.php?";
	private string RegisterUserURL = "http://scores.example/php/SnipeShow/RegisterUser.php?";
	private string GetPlayerRecordsURL = "http://scores.example/php/SnipeShow/GetPlayerRecords.php?";

	public LeaderboardControl () {}

	public static LeaderboardControl sharedControl
	{
		get
		{
			if(_sharedControl == null)
			{
				// Lazily creates a fresh GameObject carrying the component the first time the
				// instance is needed.
				_sharedControl = new GameObject().AddComponent<LeaderboardControl>();
				_sharedControl.name = "LeaderboardControl";
			}
			
			return _sharedControl;
		}
		
		set 
		{
			_sharedControl = value;
		}
	}

	// Use this for initialization
	void Start () {
		// Keeps the object, and any coroutines it runs, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Must run before boards are shown, because GrabRank, GetLocalScores and GetTopScores read
	/// gameType and level rather than taking them as arguments.
	/// </summary>
	public void Initialize(PlayerList _playerList, Control.GameType _gameType, int _level) {
		base.Initialize(_playerList);

		gameType = _gameType;
		level = _level;
	}

	public override void Uninitialize() {
		base.Uninitialize();

		// Drops the pending score so a later registration does not post it.
		recordToPost = null;
	}

	public void ShowLocal(bool online = false) {
		// Rank is fetched first; GrabRank then starts the board request for the chosen type.
		StartCoroutine(GrabRank(PlayerPrefs.GetString("UserID"), BoardType.Local, online));
		LoadingStart();
	}

	public void ShowTop(bool online = false) {
		StartCoroutine(GrabRank(PlayerPrefs.GetString("UserID"), BoardType.Top, online));
		LoadingStart();
	}

	public void SubmitScore(OnlineRecord record) {
		recordToPost = record;
		// Uses the stored UserID and Name preferences, not fields of the record.
		StartCoroutine(CheckRegistered(PlayerPrefs.GetString("UserID"), PlayerPrefs.GetString("Name")));
		LoadingStart();
	}

	public void CheckName(string name) {
		StartCoroutine(CheckNameAvailability(PlayerPrefs.GetString("UserID"), name));
		LoadingStart();
	}

	/// <summary>
	/// With init true, local records are kept and SettingsMenu is not told of success.
	/// </summary>
	public void CheckClear(bool init = false) {
		StartCoroutine(ClearRecords(PlayerPrefs.GetString("UserID"), init));
	}

	IEnumerator ClearRecords(string userID, bool init) {
		Debug.Log("Clearing data for : " + userID);

		// The clear request is signed with the user ID plus privateKey only.
		string hash = Md5Sum(userID + privateKey);
		WWW ClearPost = new WWW(ClearScoresURL + "userID=" + WWW.EscapeURL(userID) + "&hash=" + hash);
		yield return ClearPost;

		yield return new WaitForSeconds(1.0f);

		if(!init) {
			// Local records are wiped even if the server request failed.
			RecordManager.sharedRecordManager.ClearData();
		}

		yield return new WaitForSeconds(1.0f);

		if(ClearPost.error != null) {
			Error("Clearing Scores");
		} else {
			// Only a successful clear resets the flag, so a failed clear is tried again on the
			// next CheckSync.
			PlayerPrefs.SetInt("ClearData", 0);
		}

		if(MenuControl.sharedMenu.currentMenu is SettingsMenu) {
			SettingsMenu settings = MenuControl.sharedMenu.currentMenu as SettingsMenu;

			if(settings && !init) {
				settings.ClearSuccess();
			}
		} else if(MenuControl.sharedMenu.currentMenu is LoadingMenu || MenuControl.sharedMenu.currentMenu is RoundsMenu) {
			if(ClearPost.error != null) {
				SyncError();
			} else {
				// CheckSync now reads ClearData as 0 and moves on to the next stage.
				CheckSync();
			}
		}
	}

	/// <summary>
	/// Stages run in a fixed order: a pending server clear, then pulling player records when
	/// UpdateScores is set, then uploading unsaved records. Each stage that succeeds re-enters
	/// CheckSync (through ClearRecords or SyncSuccess) until none is left.
	/// </summary>
	public void CheckSync() {
		if(PlayerPrefs.GetInt("ClearData") == 1) {
			CheckClear();
		} else if(PlayerPrefs.GetInt("UpdateScores") == 1) {
			StartCoroutine(GetPlayerRecords(PlayerPrefs.GetString("UserID")));
		} else {
			SyncRecords(RecordManager.sharedRecordManager.unsavedRecords);
		}
	}
		
	public void SyncRecords(ArrayList records) {
		// An empty batch counts as a finished sync straight away.
		if(records.Count == 0) {
			SyncSuccess();
			return;
		}

		// All uploads start in the same frame and finish in network order, so completion is
		// tracked by this counter.
		syncing = records.Count;
		syncFailed = false;
		for(int i = 0; i < records.Count; i++) {
			OnlineRecord record = records[i] as OnlineRecord;

			Debug.Log("Synching record - Mode: " + record.mode + " Level: " + record.level + " Total: " + record.total);

			StartCoroutine(SyncScore(record, (i == records.Count-1) ));
		}
	}

	/// <summary>
	/// Same batching as SyncRecords but posts to the update endpoint; RecordsSuccess feeds it
	/// records that differ from the server.
	/// </summary>
	public void UpdateRecords(ArrayList records) {
		if(records.Count == 0) {
			SyncSuccess();
			return;
		}

		syncing = records.Count;
		syncFailed = false;
		for(int i = 0; i < records.Count; i++) {		
			OnlineRecord record = records[i] as OnlineRecord;
			
			Debug.Log("Updating record - Mode: " + record.mode + " Level: " + record.level + " Total: " + record.total);
			
			StartCoroutine(UpdateScore(record, (i == records.Count-1) ));
		}
	}
		
	IEnumerator SyncScore(OnlineRecord record, bool lastOne) {
		// The hash covers the same fields in the same order as the query string, so reordering
		// either changes the signature.
		string hash = Md5Sum(record.userID + record.total + record.medal + record.mode + record.level + privateKey);
		
		WWW ScorePost = new WWW(AddScoreURL + "userID=" + WWW.EscapeURL(record.userID) + "&total=" + record.total + "&medal=" + record.medal + "&mode=" + record.mode + "&level=" + record.level + "&hash="+hash);
		yield return ScorePost;
		// The uploads run at once: the one that ends last reports, an error if any of them failed.
		syncFailed |= ScorePost.error != null;
		lastOne = --syncing == 0;
		if(!syncFailed){
			if(lastOne) {
				SyncSuccess();
			}
		} else {
			if(lastOne) {
				SyncError();
				Error("syncing score");
			}
		}
	}

	IEnumerator UpdateScore(OnlineRecord record, bool lastOne) {
		string hash = Md5Sum(record.userID + record.total + record.medal + record.mode + record.level + privateKey);
		
		WWW ScorePost = new WWW(UpdateScoreURL + "userID=" + WWW.EscapeURL(record.userID) + "&total=" + record.total + "&medal=" + record.medal + "&mode=" + record.mode + "&level=" + record.level + "&hash="+hash);
		yield return ScorePost;
		// Same counting as SyncScore: any failure makes the final report an error.
		syncFailed |= ScorePost.error != null;
		lastOne = --syncing == 0;
		if(!syncFailed){
			if(lastOne) {
				SyncSuccess();
			}
		} else {
			if(lastOne) {
				SyncError();
				Error("syncing score");
			}
		}
	}

	/// <summary>
	/// The response is split on newlines and tabs into a flat list read three at a time as mode,
	/// level, total by RecordsSuccess.
	/// </summary>
	IEnumerator GetPlayerRecords(string userID) {
		WWW GetPlayerRecordsAttempt = new WWW(GetPlayerRecordsURL + "userID=" + WWW.EscapeURL(userID));
		yield return GetPlayerRecordsAttempt;
		
		if(GetPlayerRecordsAttempt.error != null) {
			Error("Getting player records");
			
			SyncError();
		} else {
			string[] textlist = GetPlayerRecordsAttempt.text.Split(new string[] { "\n", "\t" }, System.StringSplitOptions.RemoveEmptyEntries);
			
			RecordsSuccess(textlist);
		}
	}

	//Checks Name Registration/Validity
	IEnumerator CheckRegistered(string userID, string name) {
		// Three outcomes: connection error, "registered", or "unregistered"; any other response
		// text starts nothing further.
		WWW CheckRegisteredAttempt = new WWW(CheckRegisteredURL + "userID=" + WWW.EscapeURL(userID) + "&name=" + WWW.EscapeURL(name));
		yield return CheckRegisteredAttempt;
		
		if(CheckRegisteredAttempt.error != null){
			Error("Can't Connect to Leaderboard");
			// The unposted score is queued as unsaved so a later SyncRecords uploads it.
			RecordManager.sharedRecordManager.UnsavedRecord(recordToPost);
		} else if(CheckRegisteredAttempt.text == "registered") {		//User already registered
			StartCoroutine(AddScore(recordToPost));
		} else if(CheckRegisteredAttempt.text == "unregistered") {	//User not registered
			StartCoroutine(CheckNameAvailability(userID, name));
		} 
	}
	
	IEnumerator CheckNameAvailability(string userID, string name) {
		WWW CheckNameAvailabilityAttempt = new WWW(CheckNameURL + "userID=" + WWW.EscapeURL(userID) + "&name=" + WWW.EscapeURL(name));
		yield return CheckNameAvailabilityAttempt;

		// Waits another 1.5 seconds after the response before reporting the result to the menu.
		yield return new WaitForSeconds(1.5f);
		
		if(CheckNameAvailabilityAttempt.error != null){
			NameError();
		} else if(CheckNameAvailabilityAttempt.text == "free") {		//Name available! Register User with username & userID
			NameSuccess(userID, name);
		} else if(CheckNameAvailabilityAttempt.text == "taken") {	//Name taken
			NameTaken();
		} 
	}
	
	IEnumerator RegisterUser(string userID, string name) {
		// Only user ID and name are signed; the three colour preferences are sent unsigned.
		string hash = Md5Sum(userID + name + privateKey);
		
		WWW RegisterPost = new WWW(RegisterUserURL + "userID=" + WWW.EscapeURL(userID) + "&name=" + WWW.EscapeURL(name) + "&colorA=" + PlayerPrefs.GetInt("ColorA") + "&colorB=" + PlayerPrefs.GetInt("ColorB") + "&colorTape=" + PlayerPrefs.GetInt("ColorTape") + "&hash="+hash);
		yield return RegisterPost;
		if(RegisterPost.error != null){
			RegistrationError();
		} else {
			// The response text is passed on as the name to store.
			RegistrationSuccess(RegisterPost.text);
		}
	}

	IEnumerator AddScore(OnlineRecord record) {
		string hash = Md5Sum(record.userID + record.total + record.medal + record.mode + record.level + privateKey);

		Debug.Log("Adding score for mode " + record.mode + " level: " + record.level + " userID: " + record.userID + " total: " + record.total + " medal: " + record.medal);

		WWW ScorePost = new WWW(AddScoreURL + "userID=" + WWW.EscapeURL(record.userID) + "&total=" + record.total + "&medal=" + record.medal + "&mode=" + record.mode + "&level=" + record.level + "&hash="+hash);
		yield return ScorePost;
		
		// On success the board type comes from the ShowTop preference; the rank request uses the
		// gameType and level fields, not the record's mode and level.
		if(ScorePost.error == null){
			if(PlayerPrefs.GetInt("ShowTop") == 1) {
				StartCoroutine(GrabRank(record.userID, BoardType.Top));
			} else {
				StartCoroutine(GrabRank(record.userID, BoardType.Local));
			}
		} else {			
			Error("adding score");
			RecordManager.sharedRecordManager.UnsavedRecord(record);
		}

		// Runs whether the post succeeded or failed, so the results menu is always marked as
		// posted.
		ScorePosted();
	}
	
	/// <summary>
	/// Also sets boardType, which decides which board request follows once the rank arrives.
	/// </summary>
	IEnumerator GrabRank(string userID, BoardType _type, bool online = false) {
		boardType = _type;

		string friends = string.Empty;
		if(PlayerPrefs.GetInt("ShowFriends") == 1) {
			friends = RecordManager.sharedRecordManager.GetFriendsList();
		}

		WWW RankGrabAttempt;

		if(!online) {
			RankGrabAttempt = new WWW(RankURL + "userID=" + WWW.EscapeURL(userID) + "&mode=" + (int)gameType + "&level=" + level + "&friends=" + WWW.EscapeURL(friends));
		} else {
			RankGrabAttempt = new WWW(RankVsURL + "userID=" + WWW.EscapeURL(userID) + "&friends=" + WWW.EscapeURL(friends));
		}

		yield return RankGrabAttempt;
		if(RankGrabAttempt.error == null) {
			if(RankGrabAttempt.text != string.Empty) {
				// The server rank is treated as one-based: a response of "15" stores 14.
				playerRank = int.Parse(RankGrabAttempt.text) - 1;

				if(boardType == BoardType.Local) {
					StartCoroutine(GetLocalScores(userID, online));
				} else {
					StartCoroutine(GetTopScores(userID, online));
				}
			} else {
				// No rank means the player has no score, so the Top board is shown even when Local
				// was asked for.
				playerRank = -1;
				StartCoroutine(GetTopScores(userID, online));
			}
		} else {
			Error("grabbing rank");
		}
	}

	IEnumerator GetLocalScores(string userID, bool online) {
		// Captures level before waiting, so a response for a level the player has since left is
		// dropped unless playing online.
		int attemptLevel = level;

		string friends = string.Empty;
		if(PlayerPrefs.GetInt("ShowFriends") == 1) {
			friends = RecordManager.sharedRecordManager.GetFriendsList();
		}

		WWW GetScoresAttempt;

		if(!online) {
			GetScoresAttempt = new WWW(LocalScoresURL + "userID=" + WWW.EscapeURL(userID) + "&mode=" + (int)gameType + "&level=" + level + "&friends=" + WWW.EscapeURL(friends));
		} else {
			GetScoresAttempt = new WWW(LocalScoresVsURL + "userID=" + WWW.EscapeURL(userID) + "&friends=" + WWW.EscapeURL(friends));
		}

		yield return GetScoresAttempt;
		if(GetScoresAttempt.error != null) {
			Error("getting local scores");
		} else {
			if(attemptLevel == level || online) {
				string[] textlist = GetScoresAttempt.text.Split(new string[] { "\n", "\t" }, System.StringSplitOptions.RemoveEmptyEntries);
				// Entries come as name, total, medal triples, which TextListToLeaders relies on.
				if(ValidateTextlist(textlist, 3)) {
					LoadingSuccess();
					if(playerList) {
						playerList.PopulateWithLeaders(TextListToLeaders(textlist, BoardType.Local, online, (int)gameType, level), playerRank);
					}
				} else {
					LoadingError("Error getting \nleaderboard");
				}
			}
		}
	}

	IEnumerator GetTopScores(string userID, bool online) {
		int attemptLevel = level;

		string friends = string.Empty;
		if(PlayerPrefs.GetInt("ShowFriends") == 1) {
			friends = RecordManager.sharedRecordManager.GetFriendsList();
		}

		WWW GetScoresAttempt;

		if(!online) {
			GetScoresAttempt = new WWW(TopScoresURL + "userID=" + WWW.EscapeURL(userID) + "&mode=" + (int)gameType + "&level=" + level + "&friends=" + WWW.EscapeURL(friends));
		} else {
			GetScoresAttempt = new WWW(TopScoresVsURL + "userID=" + WWW.EscapeURL(userID) + "&friends=" + WWW.EscapeURL(friends));
		}

		yield return GetScoresAttempt;
		if(GetScoresAttempt.error != null) {
			Error("getting top scores");
		} else {			
			if(attemptLevel == level || online) {
				string[] textlist = GetScoresAttempt.text.Split(new string[] { "\n", "\t" }, System.StringSplitOptions.RemoveEmptyEntries);
				// One string or none means the board is empty and a "No Scores Posted" message is
				// shown instead.
				if(textlist.Length > 1) {
					if(ValidateTextlist(textlist, 3)) {
						LoadingSuccess();
						if(playerList) {
							playerList.PopulateWithLeaders(TextListToLeaders(textlist, BoardType.Top, online, (int)gameType, level), playerRank);
						}
					} else {
						LoadingError("Error getting \nleaderboard");					
					}
				} else {
					LoadingError("No Scores\nPosted");
				}
			}
		}
	}
	
	public LeaderData[] TextListToLeaders(string[] textlist, BoardType boardType, bool online, int mode, int level) {
		// Integer division: 30 strings give 10 leaders.
		LeaderData[] leaders = new LeaderData[Mathf.FloorToInt(textlist.Length/3)];

		int start = 0;
		if(boardType == BoardType.Local) {
			// For example, playerRank 14 gives start 5, so entries are ranked 5 onward; playerRank
			// 3 clamps to start 0.
			start = (int)Mathf.Clamp(playerRank-9, 0, float.PositiveInfinity);
		}

		for(int i = 0; i < textlist.Length; i++) {			
			//Calculate leader index
			int ind = Mathf.FloorToInt(i/3);

			switch(i%3) {
			default:
			case 0:
				leaders[ind] = new LeaderData();

				leaders[ind].online = online;
				
				//For handling top list when player rank is greater than recorded scores
				if(boardType == BoardType.Top && playerRank != -1 && ind == leaders.Length-1 && start+ind < playerRank) {
					leaders[ind].rank = playerRank;		//Last entry becomes player
				} else {
					leaders[ind].rank = start+ind;
				}

				leaders[ind].name = textlist[i];
				break;
			case 1:
				leaders[ind].total = int.Parse(textlist[i]);
				break;
			case 2:
				//If online, medal is reported!
				if(online) {
					leaders[ind].medal = int.Parse(textlist[i]);
				} else {
					// Offline boards compute the medal from the total, mode and level instead of
					// reading the third field.
					leaders[ind].medal = RoundRecord.GetMedalForMode(leaders[ind].total, mode, level);
				}
				break;
			}

		}

		return leaders;
	}

	//Response callbacks
	void NameSuccess(string userID, string name) {
		StartCoroutine(RegisterUser(userID, name));
	}
	
	void NameTaken() {
		if(MenuControl.sharedMenu.currentMenu is LockersMenu) {
			LockersMenu lockersMenu = MenuControl.sharedMenu.currentMenu as LockersMenu;

			if(lockersMenu) {
				lockersMenu.NameResult(false, "Name taken\ntry another!");
			}
		} else if(MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu resultMenu = MenuControl.sharedMenu.currentMenu as ResultMenu;

			if(resultMenu) {
				resultMenu.NameResult(false, "Name taken\ntry another!");
			}
		}
	}
	
	void NameError () {
		if(MenuControl.sharedMenu.currentMenu is LockersMenu) {
			LockersMenu lockersMenu = MenuControl.sharedMenu.currentMenu as LockersMenu;

			if(lockersMenu) {
				Error("checking name");
				lockersMenu.Error();
			}
		} else if(MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu resultMenu = MenuControl.sharedMenu.currentMenu as ResultMenu;

			if(resultMenu) {
				Error("checking name");
				resultMenu.Error();
			}
		}
	}
	
	public void RegistrationError () {
		if(MenuControl.sharedMenu.currentMenu is LockersMenu) {
			LockersMenu lockersMenu = MenuControl.sharedMenu.currentMenu as LockersMenu;

			if(lockersMenu) {
				Error("registering name");
				lockersMenu.Error();
			}
		} else if(MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu resultMenu = MenuControl.sharedMenu.currentMenu as ResultMenu;

			if(resultMenu) {
				Error("registering name");
				resultMenu.Error();
			}
		}
	}
	
	public void RegistrationSuccess (string cleanName) {
		if(cleanName != string.Empty) {
			PlayerPrefs.SetString("Name", cleanName.ToLower());
		}

		if(MenuControl.sharedMenu.currentMenu is LockersMenu) {
			LockersMenu lockersMenu = MenuControl.sharedMenu.currentMenu as LockersMenu;
			
			if(lockersMenu) {
				lockersMenu.NameResult(true, "Registered!");
			}
		} else if(MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu resultMenu = MenuControl.sharedMenu.currentMenu as ResultMenu;
			
			if(resultMenu) {
				resultMenu.NameResult(true, "Registered!");
				StartCoroutine(AddScore(recordToPost));
			}
		}
	}
	
	/// <summary>
	/// Compares server records with local arcade and trial records and queues local records for
	/// upload wherever the server copy is different or missing.
	/// </summary>
	public void RecordsSuccess(string[] textlist) {
		int mode = 0;
		int level = 0;
		int total = 0;

		ArrayList newRecords = new ArrayList();

		// Row 0 flags arcade levels and row 1 flags trial levels seen in the server response.
		int[][] checkForMissingRecords = new int[2][];
		checkForMissingRecords[0] = new int[RecordManager.sharedRecordManager.arcadeRecords.Length];
		checkForMissingRecords[1] = new int[RecordManager.sharedRecordManager.trialRecords.Length];

		for(int i = 0; i < checkForMissingRecords[0].Length; i++) {
			checkForMissingRecords[0][i] = 0;
		}
		for(int i = 0; i < checkForMissingRecords[1].Length; i++) {
			checkForMissingRecords[1][i] = 0;
		}

		for(int i = 0; i < textlist.Length; i++) {			
			// Index modulo 3 picks the field: 0 is mode, 1 is level, 2 is total, which completes
			// one record.
			switch(i%3) {
			default:
				mode = int.Parse(textlist[i]);
				break;
			case 1:
				level = int.Parse(textlist[i]);
				break;
			case 2:
				total = int.Parse(textlist[i]);

				RoundRecord record = null;

				if(mode == 0) {
					if(level >= 0 && level < RecordManager.sharedRecordManager.arcadeRecords.Length) {
						record = RecordManager.sharedRecordManager.arcadeRecords[level];
					} else {
						Debug.Log("Record - mode: arcade level: " + level + " total: " + total + " index exceeds local records");
						// This break leaves the switch, so an out-of-range level is neither
						// flagged nor queued.
						break;
					}
				} else if(mode == 1) {
					if(level >= 0 && level < RecordManager.sharedRecordManager.trialRecords.Length) {
						record = RecordManager.sharedRecordManager.trialRecords[level];
					} else {
						Debug.Log("Record - mode: trial level: " + level + " total: " + total + " index exceeds local records");
						break;
					}
				}

				checkForMissingRecords[mode][level] = 1;

				// For example, server total 500 against local 650 queues the local record; a
				// server total of 0 is never treated as a difference.
				if(record.total != total && total != 0) {
					//Copy local record to record list for updating
					newRecords.Add(new OnlineRecord(record));
				}

				break;
			}
		}

		// Local records with a score that the server never listed are queued too; zero totals are
		// skipped.
		for(int m = 0; m < 2; m++) {
			RoundRecord[] local = m == 0 ? RecordManager.sharedRecordManager.arcadeRecords : RecordManager.sharedRecordManager.trialRecords;
			for(int i = 0; i < local.Length; i++) {
				if(checkForMissingRecords[m][i] == 0 && local[i].total != 0) {
					newRecords.Add(new OnlineRecord(local[i]));
				}
			}
		}

		UpdateRecords(newRecords);
	}

	public void SyncError() {
		// Reports only to a rounds or loading menu; with any other menu showing, the error is not
		// displayed.
		if(MenuControl.sharedMenu.currentMenu is RoundsMenu) {
			RoundsMenu roundsMenu = MenuControl.sharedMenu.currentMenu as RoundsMenu;

			if(roundsMenu) {
				roundsMenu.SyncComplete("Error syncing data");
			}
		} else if(MenuControl.sharedMenu.currentMenu is LoadingMenu) {
			LoadingMenu loadingMenu = MenuControl.sharedMenu.currentMenu as LoadingMenu;

			if(loadingMenu) {
				loadingMenu.SyncComplete("Error syncing data");
			}
		}
	}

	public void SyncSuccess() {
		// After the update stage the flag is cleared and CheckSync runs again to upload unsaved
		// records. RecordManager is told of success only when the last stage ends.
		if(PlayerPrefs.GetInt("UpdateScores") == 1) {
			PlayerPrefs.SetInt("UpdateScores", 0);
			CheckSync();
		} else {
			RecordManager.sharedRecordManager.SyncSuccess();

			if(MenuControl.sharedMenu.currentMenu is RoundsMenu) {
				RoundsMenu roundsMenu = MenuControl.sharedMenu.currentMenu as RoundsMenu;
				
				if(roundsMenu) {
					roundsMenu.SyncComplete();
				}
			} else if(MenuControl.sharedMenu.currentMenu is LoadingMenu) {
				LoadingMenu loadingMenu = MenuControl.sharedMenu.currentMenu as LoadingMenu;
				
				if(loadingMenu) {
					loadingMenu.SyncComplete();
				}
			}
		}
	}

	public void ScorePosted() {
		// Sets the flag only if a results menu is current.
		if(MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu resultMenu = MenuControl.sharedMenu.currentMenu as ResultMenu;

			if(resultMenu) {
				resultMenu.scorePosted = true;
			}
		}
	}
}
