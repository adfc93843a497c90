using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleFirebaseUnity;
using SimpleFirebaseUnity.MiniJSON;

/// <summary>
/// Versus backend on the Firebase tree. Layout:
/// players/(userID) {userID, name, colorA, colorB, colorTape, wins, losses} (wins and losses over all matches);
/// matches/(idA)_(idB) the MatchRecord fields plus lastAction (unix seconds), the two ids in ordinal order;
/// matchmaking/(userID) {userID, time} (the last visit to the Vs screen).
/// Every exchange keeps the local match in RecordManager.vsRecords in step with the server.
/// </summary>
public class FriendControl : OnlineControl {
	private static FriendControl _sharedControl;
	private FriendsMenu friendsMenu;
	private Firebase firebase = Firebase.CreateNew("http://db.example/");

	private const int TIME_LIMIT = 172800;//48 hours from the last action on a match
	private const int SEARCH_LIMIT = 20;
	private const int MATCHMAKING_POOL = 20;

	public static FriendControl sharedControl
	{
		get
		{
			if(_sharedControl == null)
			{
				_sharedControl = new GameObject().AddComponent<FriendControl>();
				_sharedControl.name = "FriendControl";
			}

			return _sharedControl;
		}
	}

	void Start () {
		DontDestroyOnLoad(gameObject);
	}

	public void Initialize(PlayerList _playerList, FriendsMenu menu) {
		base.Initialize(_playerList);
		friendsMenu = menu;
	}

	public override void Uninitialize() {
		base.Uninitialize();
		friendsMenu = null;
	}

	//***************************************************
	//********        Friends and search          *******
	//***************************************************

	public void LoadFacebook() {
		LoadingStart();
		FB.API("/me/friends", HttpMethod.GET, FacebookCallback);
	}

	// Social friends could only be matched to players by a social id, which no player entry keeps.
	void FacebookCallback(IGraphResult result) {
		if(friendsMenu) {
			friendsMenu.LoadFacebook(null, result.Error != null);
		}
		if(result.Error != null) {
			LoadingError(result.Error);
		} else {
			LoadingSuccess();
		}
	}

	public void StartSearch(string search) {
		StartCoroutine(Search(search.ToLower()));
	}

	// Names are kept lower-case, so a prefix search on name finds them.
	IEnumerator Search(string search) {
		LoadingStart();
		Request request = Send("GET", "players", null, new FirebaseParam().OrderByChild("name").StartAt(search).EndAt(search + "\uf8ff").LimitToFirst(SEARCH_LIMIT));
		while(!request.done) yield return null;
		if(!friendsMenu) {
			yield break;
		}
		if(request.ok) {
			LoadingSuccess();
			friendsMenu.LoadSearch(ToPlayers(request.value));
		} else {
			friendsMenu.LoadSearch(null, true);
			Error("searching players");
		}
	}

	//***************************************************
	//********         Challenges (list)          *******
	//***************************************************

	public IEnumerator ChallengeUser(Friend friend) {
		GameRecord record = new GameRecord(friend.data);
		PickRound(record.record);
		Request request = Send("PUT", MatchPath(record.record.userA, record.record.userB), MatchJson(record.record));
		while(!request.done) yield return null;
		if(request.ok) {
			RecordManager.sharedRecordManager.vsRecords.Add(record);
			RecordManager.sharedRecordManager.SaveRecords();
		}
		if(friend) {
			friend.ActionResult(request.ok ? "Challenge sent!" : "Error sending challenge", request.ok);
		}
	}

	// The round is complete and the opponent has not seen it yet: ask for the next one.
	public IEnumerator ChallengePre(Friend friend) {
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(friend.data.userID);
		Request request = Send("PATCH", MatchPath(PlayerPrefs.GetString("UserID"), friend.data.userID), Changes("answer", 2));
		while(!request.done) yield return null;
		if(request.ok) {
			record.record.answer = 2;
			record.record.timeSinceAction = 0;
			RecordManager.sharedRecordManager.SaveRecords();
		}
		if(friend) {
			friend.ActionResult(request.ok ? "Rematch request sent!" : "Error issuing rematch", request.ok);
		}
	}

	/// <summary>
	/// 1 accepts (then the round is played), -1 denies.
	/// </summary>
	public IEnumerator AnswerChallenge(Friend friend, int answer) {
		string opponentID = friend.data.userID;
		Request request = Send("PATCH", MatchPath(PlayerPrefs.GetString("UserID"), opponentID), Changes("answer", answer));
		while(!request.done) yield return null;
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		if(request.ok && record != null) {
			record.record.answer = answer;
			record.record.timeSinceAction = 0;
			RecordManager.sharedRecordManager.SaveRecords();
		}
		if(!friend) {
			yield break;
		}
		if(!request.ok) {
			friend.ActionResult("Error answering challenge");
		} else if(answer == 1) {
			friend.Play(record.record.mode, record.record.level);
		} else {
			friend.ActionResult(string.Empty, true);
		}
	}

	// A challenge opened from a notification is accepted on the way to the round.
	public IEnumerator AnswerNotification(string opponentID) {
		Request request = Send("PATCH", MatchPath(PlayerPrefs.GetString("UserID"), opponentID), Changes("answer", 1));
		while(!request.done) yield return null;
		HeadToHeadMenu menu = MenuControl.sharedMenu.GetMenu("HeadToHead").GetComponent<HeadToHeadMenu>();
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		if(request.ok && record != null) {
			record.record.answer = 1;
			record.record.timeSinceAction = 0;
			RecordManager.sharedRecordManager.SaveRecords();
			menu.LoadSuccess();
		} else {
			menu.LoadFail();
		}
	}

	public IEnumerator DeleteMatch(Friend friend) {
		string opponentID = friend.data.userID;
		Request request = Send("DELETE", MatchPath(PlayerPrefs.GetString("UserID"), opponentID));
		while(!request.done) yield return null;
		// The row is refreshed only when this call removed the local match: an expiry removes it
		// itself and keeps its note.
		bool removed = request.ok && RecordManager.sharedRecordManager.GetMatch(opponentID) != null;
		if(removed) {
			RecordManager.sharedRecordManager.DeleteMatch(opponentID);
		}
		if(friend) {
			friend.ActionResult(request.ok ? string.Empty : "Error deleting match", removed);
		}
	}

	//***************************************************
	//********            Polling                 *******
	//***************************************************

	/// <summary>
	/// Brings the local matches in step with the server and reports the opponents whose match
	/// changed (new, updated, gone or expired). A match untouched for 48 hours is deleted.
	/// </summary>
	public IEnumerator PullInfo(bool load) {
		string userID = PlayerPrefs.GetString("UserID");
		if(load) {
			LoadingStart();
		}
		Request asA = Send("GET", "matches", null, new FirebaseParam().OrderByChild("userA").EqualTo(userID));
		Request asB = Send("GET", "matches", null, new FirebaseParam().OrderByChild("userB").EqualTo(userID));
		while(!asA.done || !asB.done) yield return null;
		if(!asA.ok || !asB.ok) {
			if(load) {
				LoadingError("Error loading matches");
			}
			InfoControl.sharedInfo.CheckFail();
			yield break;
		}

		ArrayList changes = new ArrayList();
		ArrayList current = new ArrayList();
		ArrayList profiles = new ArrayList();
		ArrayList opponents = new ArrayList();
		foreach(object matches in new object[]{asA.value, asB.value}) {
			if(!(matches is Dictionary<string, object>)) {
				continue;
			}
			foreach(KeyValuePair<string, object> pair in (Dictionary<string, object>)matches) {
				MatchRecord match = ToMatchRecord(pair.Value);
				string opponentID = match.userA == userID ? match.userB : match.userA;
				if(match.timeSinceAction > TIME_LIMIT) {
					Send("DELETE", "matches/" + pair.Key);
					continue;
				}
				current.Add(opponentID);
				GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
				if(record == null || !MatchRecord.TheSame(record.record, match)) {
					changes.Add(opponentID);
					record = StoreMatch(match);
				}
				record.record.timeSinceAction = match.timeSinceAction;
				if(changes.Contains(opponentID) || record.opponent.name == null) {
					profiles.Add(Send("GET", "players/" + opponentID));
					opponents.Add(record.opponent);
				}
			}
		}
		foreach(GameRecord record in RecordManager.sharedRecordManager.vsRecords.ToArray()) {
			if(!current.Contains(record.opponent.userID)) {
				changes.Add(record.opponent.userID);
				RecordManager.sharedRecordManager.DeleteMatch(record.opponent.userID);
			}
		}
		for(int i = 0; i < profiles.Count; i++) {
			Request profile = (Request)profiles[i];
			while(!profile.done) yield return null;
			if(profile.value != null) {
				FriendData opponent = (FriendData)opponents[i];
				ToFriendData(opponent.userID, profile.value, opponent);
			}
		}
		RecordManager.sharedRecordManager.SaveRecords();

		if(load) {
			LoadingSuccess();
		}
		InfoControl.sharedInfo.CheckResult(changes, load);
	}

	//***************************************************
	//********             Results                *******
	//***************************************************

	/// <summary>
	/// results is "score:accuracy:bonus" for the local player's side of the match.
	/// </summary>
	public IEnumerator SubmitVsScore(string results, string opponentID, ResultVsMenu menu) {
		string userID = PlayerPrefs.GetString("UserID");
		Request request = Send("GET", MatchPath(userID, opponentID));
		while(!request.done) yield return null;
		MatchRecord match = ToMatchRecord(request.value);
		if(match == null) {
			menu.ResultError();
			yield break;
		}
		string side = match.userA == userID ? "resultsA" : "resultsB";
		request = Send("PATCH", MatchPath(userID, opponentID), Changes(side, results));
		while(!request.done) yield return null;
		if(!request.ok) {
			menu.ResultError();
			yield break;
		}
		if(match.userA == userID) {
			match.resultsA = results;
		} else {
			match.resultsB = results;
		}
		match.timeSinceAction = 0;
		StoreMatch(match);
		menu.ResultsCallback(match);
	}

	public IEnumerator GetResults(string userID, string opponentID, ResultVsMenu menu) {
		Request request = Send("GET", MatchPath(userID, opponentID));
		while(!request.done) yield return null;
		MatchRecord match = ToMatchRecord(request.value);
		if(match == null) {
			menu.ResultError();
			yield break;
		}
		StoreMatch(match);
		menu.ResultsCallback(match);
	}

	public IEnumerator ResultsViewed(string userID, string opponentID, ResultVsMenu menu, int answer) {
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		string side = record.record.userA == userID ? "resultsViewedA" : "resultsViewedB";
		Request request = Send("PATCH", MatchPath(userID, opponentID), Changes(side, true));
		while(!request.done) yield return null;
		if(!request.ok) {
			menu.ResultError();
			yield break;
		}
		record.playerViewed = true;
		record.record.timeSinceAction = 0;
		RecordManager.sharedRecordManager.SaveRecords();
		menu.ShowMatch();
	}

	/// <summary>
	/// Counts a win (+1) or loss (-1) in that player's totals, which rank the versus leaderboard.
	/// </summary>
	public IEnumerator ResultWinLoss(string userID, int result) {
		Request request = Send("GET", "players/" + userID);
		while(!request.done) yield return null;
		Dictionary<string, object> player = request.value as Dictionary<string, object>;
		if(player == null) {
			yield break;
		}
		string key = result > 0 ? "wins" : "losses";
		Dictionary<string, object> change = new Dictionary<string, object>();
		change[key] = (player.ContainsKey(key) ? System.Convert.ToInt32(player[key]) : 0) + 1;
		Send("PATCH", "players/" + userID, Json.Serialize(change));
	}

	//***************************************************
	//********             Rematches              *******
	//***************************************************

	// The opponent has not seen the results yet: the request (answer 2) waits for them.
	public IEnumerator RematchPre(string userID, string opponentID, ResultVsMenu menu) {
		Request request = Send("PATCH", MatchPath(userID, opponentID), Changes("answer", 2));
		while(!request.done) yield return null;
		if(request.ok) {
			GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
			record.record.answer = 2;
			record.record.timeSinceAction = 0;
			RecordManager.sharedRecordManager.SaveRecords();
		}
		menu.RematchResult(request.ok ? "success" : "error");
	}

	// Both have seen the results: the next round starts at once.
	public IEnumerator RematchPost(string userID, FriendData opponent, ResultVsMenu menu) {
		return NextRound(userID, opponent.userID, menu);
	}

	// Accepts the opponent's rematch request: the next round starts at once.
	public IEnumerator AnswerRematch(string userID, string opponentID, ResultVsMenu menu) {
		return NextRound(userID, opponentID, menu);
	}

	// A new round: the opponent becomes side A (as in GameRecord.Rematch) and the answer is 1, so
	// that the finished round offers a challenge again.
	IEnumerator NextRound(string userID, string opponentID, ResultVsMenu menu) {
		MatchRecord match = new MatchRecord();
		match.userA = opponentID;
		match.userB = userID;
		match.answer = 1;
		PickRound(match);
		Request request = Send("PUT", MatchPath(userID, opponentID), MatchJson(match));
		while(!request.done) yield return null;
		if(!request.ok) {
			menu.RematchResult("error");
			yield break;
		}
		StoreMatch(match);
		menu.RematchResult("play", match.mode, match.level);
	}

	//***************************************************
	//********            Matchmaking             *******
	//***************************************************

	// Publishes the player's name and colours and enters the matchmaking pool.
	public IEnumerator RegisterMatchmaking(string userID) {
		Dictionary<string, object> player = new Dictionary<string, object>();
		player["userID"] = userID;
		player["name"] = PlayerPrefs.GetString("Name");
		player["colorA"] = PlayerPrefs.GetInt("ColorA");
		player["colorB"] = PlayerPrefs.GetInt("ColorB");
		player["colorTape"] = PlayerPrefs.GetInt("ColorTape");
		Request profile = Send("PATCH", "players/" + userID, Json.Serialize(player));
		Dictionary<string, object> entry = new Dictionary<string, object>();
		entry["userID"] = userID;
		entry["time"] = Now();
		Request pool = Send("PUT", "matchmaking/" + userID, Json.Serialize(entry));
		while(!profile.done || !pool.done) yield return null;
		if(profile.ok && pool.ok) {
			MenuControl.sharedMenu.GetMenu("Vs").GetComponent<VsMenu>().MatchmakingRegistered();
		}
	}

	// Picks one of the latest players in the pool who has no match with this player.
	public IEnumerator FindMatch(string userID) {
		Request request = Send("GET", "matchmaking", null, new FirebaseParam().OrderByChild("time").LimitToLast(MATCHMAKING_POOL));
		while(!request.done) yield return null;
		VsMenu menu = MenuControl.sharedMenu.GetMenu("Vs").GetComponent<VsMenu>();
		if(!request.ok) {
			menu.FindResult("error");
			yield break;
		}
		ArrayList candidates = new ArrayList();
		if(request.value is Dictionary<string, object>) {
			foreach(string candidate in ((Dictionary<string, object>)request.value).Keys) {
				if(candidate != userID && RecordManager.sharedRecordManager.GetMatch(candidate) == null) {
					candidates.Add(candidate);
				}
			}
		}
		menu.FindResult(candidates.Count == 0 ? "none" : (string)candidates[Random.Range(0, candidates.Count)]);
	}

	public IEnumerator MakeMatch(string userID, string opponentID) {
		Request request = Send("GET", "players/" + opponentID);
		while(!request.done) yield return null;
		VsMenu menu = MenuControl.sharedMenu.GetMenu("Vs").GetComponent<VsMenu>();
		if(request.value == null) {
			menu.MatchmakingFail();
			yield break;
		}
		GameRecord record = new GameRecord(ToFriendData(opponentID, request.value, RecordManager.sharedRecordManager.GetFriend(opponentID)));
		PickRound(record.record);
		request = Send("PUT", MatchPath(userID, opponentID), MatchJson(record.record));
		while(!request.done) yield return null;
		if(!request.ok) {
			menu.MatchmakingFail();
			yield break;
		}
		RecordManager.sharedRecordManager.vsRecords.Add(record);
		RecordManager.sharedRecordManager.SaveRecords();
		menu.MatchmakingSuccess(opponentID);
	}

	//***************************************************
	//********              Helpers               *******
	//***************************************************

	// One request to the tree; done once its answer has come, on the main thread.
	class Request {
		public bool done;
		public bool ok;
		public object value;
	}

	Request Send(string method, string path, string json = null, FirebaseParam query = null) {
		Request request = new Request();
		Firebase node = firebase.Child(path);
		node.OnGetSuccess = node.OnSetSuccess = node.OnUpdateSuccess = node.OnDeleteSuccess = delegate(Firebase sender, DataSnapshot snapshot) {
			request.value = snapshot.RawValue;
			request.ok = request.done = true;
		};
		node.OnGetFailed = node.OnSetFailed = node.OnUpdateFailed = node.OnDeleteFailed = delegate(Firebase sender, FirebaseError error) {
			Debug.Log("Firebase " + method + " " + path + " failed: " + error.Status + " " + error.Message);
			request.done = true;
		};
		switch(method) {
		case "GET":
			node.GetValue(query);
			break;
		case "PUT":
			node.SetValue(json);
			break;
		case "PATCH":
			node.UpdateValue(json);
			break;
		default:
			node.Delete();
			break;
		}
		return request;
	}

	static long Now() {
		return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	static string MatchPath(string userID, string opponentID) {
		return "matches/" + (string.CompareOrdinal(userID, opponentID) < 0 ? userID + "_" + opponentID : opponentID + "_" + userID);
	}

	// A change to a match; every change is an action that restarts the 48 hours.
	static string Changes(string key, object value) {
		Dictionary<string, object> change = new Dictionary<string, object>();
		change[key] = value;
		change["lastAction"] = Now();
		return Json.Serialize(change);
	}

	static string MatchJson(MatchRecord match) {
		Dictionary<string, object> info = new Dictionary<string, object>();
		info["userA"] = match.userA;
		info["userB"] = match.userB;
		info["answer"] = match.answer;
		info["level"] = match.level;
		info["mode"] = match.mode;
		info["resultsA"] = match.resultsA;
		info["resultsB"] = match.resultsB;
		info["resultsViewedA"] = match.resultsViewedA;
		info["resultsViewedB"] = match.resultsViewedB;
		info["lastAction"] = Now();
		return Json.Serialize(info);
	}

	// null when the match is not on the server.
	static MatchRecord ToMatchRecord(object value) {
		Dictionary<string, object> info = value as Dictionary<string, object>;
		if(info == null) {
			return null;
		}
		MatchRecord match = new MatchRecord();
		match.userA = (string)info["userA"];
		match.userB = (string)info["userB"];
		match.answer = System.Convert.ToInt32(info["answer"]);
		match.level = System.Convert.ToInt32(info["level"]);
		match.mode = System.Convert.ToInt32(info["mode"]);
		match.resultsA = (string)info["resultsA"];
		match.resultsB = (string)info["resultsB"];
		match.resultsViewedA = (bool)info["resultsViewedA"];
		match.resultsViewedB = (bool)info["resultsViewedB"];
		match.timeSinceAction = (int)(Now() - System.Convert.ToInt64(info["lastAction"]));
		return match;
	}

	// Adds or updates the local match.
	GameRecord StoreMatch(MatchRecord match) {
		string opponentID = match.userA == PlayerPrefs.GetString("UserID") ? match.userB : match.userA;
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		if(record == null) {
			record = new GameRecord(match);
			RecordManager.sharedRecordManager.vsRecords.Add(record);
		} else {
			record.UpdateFromMatch(match);
		}
		RecordManager.sharedRecordManager.SaveRecords();
		return record;
	}

	// Name and colours come from the tree (MiniJSON numbers are long: FriendData wants int); wins
	// and losses stay those of the local series against that player.
	static FriendData ToFriendData(string userID, object value, FriendData data) {
		Dictionary<string, object> node = (Dictionary<string, object>)value;
		if(data == null) {
			data = new FriendData(userID, string.Empty);
		}
		Dictionary<string, object> info = new Dictionary<string, object>();
		info["userID"] = userID;
		info["name"] = node.ContainsKey("name") ? (string)node["name"] : string.Empty;
		info["wins"] = data.wins;
		info["losses"] = data.losses;
		foreach(string key in new string[]{"colorA", "colorB", "colorTape"}) {
			info[key] = node.ContainsKey(key) ? System.Convert.ToInt32(node[key]) : 0;
		}
		data.Update(info);
		return data;
	}

	FriendData[] ToPlayers(object value) {
		ArrayList players = new ArrayList();
		if(value is Dictionary<string, object>) {
			foreach(KeyValuePair<string, object> pair in (Dictionary<string, object>)value) {
				if(pair.Key != PlayerPrefs.GetString("UserID")) {
					players.Add(ToFriendData(pair.Key, pair.Value, null));
				}
			}
		}
		players.Sort(new NameSorter());
		return RecordManager.FriendsListToArray(players);
	}

	// A random round of either mode.
	static void PickRound(MatchRecord match) {
		match.mode = Random.Range(0, 2);
		match.level = Random.Range(0, Round.LoadFromCache("rounds", new string[]{match.mode == 0 ? "arcade" : "trial"}).Length);
	}
}
