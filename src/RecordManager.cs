using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

/// <summary>
/// Lazily created singleton holding the local records, medal thresholds, friends and versus
/// matches. Everything is kept as one RecordData in "records.json" under persistentDataPath.
/// </summary>
public class RecordManager : MonoBehaviour {
	public const int FRIEND_LIMIT = 50;
	// Matches still to be played, answered or viewed; finished or denied ones do not count.
	const int MATCH_LIMIT = 10;

	// GameRecord has no parameterless constructor; the FriendData one touches no other object.
	static JsonSerializerOptions jsonOptions = new JsonSerializerOptions {
		IncludeFields = true,
		TypeInfoResolver = new DefaultJsonTypeInfoResolver {
			Modifiers = { info => { if(info.Type == typeof(GameRecord)) info.CreateObject = () => new GameRecord(new FriendData()); } }
		}
	};

	private static RecordManager _sharedRecordManager;

	public RoundRecord[] arcadeRecords;
	public RoundRecord[] trialRecords;
	public int[][] arcadeMedals;
	public int[][] trialMedals;
	public List<GameRecord> vsRecords;
	public List<FriendData> friends;
	public ArrayList unsavedRecords;
	private string savedUserID;

	public static RecordManager sharedRecordManager
	{
		get
		{
			if(_sharedRecordManager == null)
			{
				_sharedRecordManager = new GameObject().AddComponent<RecordManager>();
				_sharedRecordManager.name = "RecordManager";
				DontDestroyOnLoad(_sharedRecordManager.gameObject);
				_sharedRecordManager.LoadRecords();
			}

			return _sharedRecordManager;
		}
	}

	/// <summary>
	/// Run at boot: force reloads the records from the file. Defaults are written only when the
	/// key is missing, so the player's choices survive; the user id is made once.
	/// </summary>
	public static void InitializePrefs(bool force) {
		RecordManager manager = sharedRecordManager;
		if(force) {
			manager.LoadRecords();
		}

		if(!PlayerPrefs.HasKey("UserID")) {
			PlayerPrefs.SetString("UserID", string.IsNullOrEmpty(manager.savedUserID) ? System.Guid.NewGuid().ToString() : manager.savedUserID);
		}
		if(!PlayerPrefs.HasKey("Music")) {
			PlayerPrefs.SetInt("Music", 1);
		}
		if(!PlayerPrefs.HasKey("SFX")) {
			PlayerPrefs.SetInt("SFX", 1);
		}
	}

	public static FriendData[] FriendsListToArray(ArrayList list) {
		return (FriendData[])list.ToArray(typeof(FriendData));
	}

	string RecordsPath() {
		return Path.Combine(Application.persistentDataPath, "records.json");
	}

	public void LoadRecords() {
		RecordData data = new RecordData();
		if(File.Exists(RecordsPath())) {
			data = JsonSerializer.Deserialize<RecordData>(File.ReadAllText(RecordsPath()), jsonOptions);
		}

		string[] arcadeCodes = Round.LoadFromCache("rounds", new string[]{"arcade"});
		string[] trialCodes = Round.LoadFromCache("rounds", new string[]{"trial"});
		arcadeMedals = LoadMedals(arcadeCodes);
		trialMedals = LoadMedals(trialCodes);
		arcadeRecords = FillRecords(data.arcadeRecords, Control.GameType.ARCADE, arcadeCodes.Length);
		trialRecords = FillRecords(data.trialRecords, Control.GameType.TRIAL, trialCodes.Length);

		vsRecords = new List<GameRecord>(data.vsRecords ?? new GameRecord[0]);
		friends = new List<FriendData>(data.friends ?? new FriendData[0]);
		unsavedRecords = new ArrayList(data.unsavedRecords ?? new OnlineRecord[0]);
		savedUserID = data.userID;
	}

	int[][] LoadMedals(string[] codes) {
		int[][] medals = new int[codes.Length][];
		for(int i = 0; i < codes.Length; i++) {
			medals[i] = Round.GetMedals(codes[i]);
		}
		return medals;
	}

	// Saved records fill their slots; the rest get an empty record (total 0, medal 3).
	RoundRecord[] FillRecords(RoundRecord[] saved, Control.GameType mode, int count) {
		RoundRecord[] records = new RoundRecord[count];
		for(int i = 0; i < count; i++) {
			if(saved != null && i < saved.Length && saved[i] != null) {
				records[i] = saved[i];
			} else {
				records[i] = new RoundRecord(mode, i, 0, 0, 0);
			}
		}
		return records;
	}

	public void SaveRecords() {
		RecordData data = new RecordData();
		data.arcadeRecords = arcadeRecords;
		data.trialRecords = trialRecords;
		data.vsRecords = vsRecords.ToArray();
		data.arcadeMedals = arcadeMedals;
		data.trialMedals = trialMedals;
		data.unsavedRecords = (OnlineRecord[])unsavedRecords.ToArray(typeof(OnlineRecord));
		data.friends = friends.ToArray();
		data.userID = PlayerPrefs.GetString("UserID");

		File.WriteAllText(RecordsPath(), JsonSerializer.Serialize(data, jsonOptions));
	}

	/// <summary>
	/// Keeps the record only when it beats the round's best total.
	/// </summary>
	public void SaveRecord(RoundRecord record) {
		RoundRecord[] records = record.mode == Control.GameType.ARCADE ? arcadeRecords : trialRecords;
		if(record.total > records[record.index].total) {
			records[record.index] = record;
			SaveRecords();
		}
	}

	public void UnsavedRecord(OnlineRecord record) {
		unsavedRecords.Add(record);
		SaveRecords();
	}

	public void SyncSuccess() {
		unsavedRecords.Clear();
		SaveRecords();
	}

	/// <summary>
	/// Wipes the local progress after the server scores were cleared: best records, queued scores
	/// and the settings' "unlock all". Friends and matches live on the versus server and stay.
	/// </summary>
	public void ClearData() {
		arcadeRecords = FillRecords(null, Control.GameType.ARCADE, arcadeRecords.Length);
		trialRecords = FillRecords(null, Control.GameType.TRIAL, trialRecords.Length);
		unsavedRecords.Clear();
		PlayerPrefs.SetInt("UnlockAll", 0);
		SaveRecords();
	}

	public GameRecord GetMatch(string userID) {
		foreach(GameRecord match in vsRecords) {
			if(match.opponent.userID == userID) {
				return match;
			}
		}
		return null;
	}

	public void DeleteMatch(string userID) {
		vsRecords.Remove(GetMatch(userID));
		SaveRecords();
	}

	public bool MatchExists(string name) {
		foreach(GameRecord match in vsRecords) {
			if(match.opponent.name == name) {
				return true;
			}
		}
		return false;
	}

	public bool MatchmakingLimitReached() {
		int ongoing = 0;
		foreach(GameRecord match in vsRecords) {
			string status = match.GetStatus();
			if(status != "challenge" && status != "denied") {
				ongoing++;
			}
		}
		return ongoing >= MATCH_LIMIT;
	}

	public FriendData GetFriend(string userID) {
		foreach(FriendData friend in friends) {
			if(friend.userID == userID) {
				return friend;
			}
		}
		return null;
	}

	public bool FriendExists(string userID) {
		return GetFriend(userID) != null;
	}

	public bool NameIsFriend(string name) {
		foreach(FriendData friend in friends) {
			if(friend.name == name) {
				return true;
			}
		}
		return false;
	}

	public FriendData[] GetFriends() {
		return friends.ToArray();
	}

	public int GetFriendCount() {
		return friends.Count;
	}

	/// <summary>
	/// The user ids of the friends, comma-separated, for the leaderboard's friends filter.
	/// </summary>
	public string GetFriendsList() {
		string[] ids = new string[friends.Count];
		for(int i = 0; i < friends.Count; i++) {
			ids[i] = friends[i].userID;
		}
		return string.Join(",", ids);
	}

	public void AddFriend(FriendData friend, bool save) {
		if(!FriendExists(friend.userID)) {
			friends.Add(friend);
		}
		if(save) {
			SaveRecords();
		}
	}

	public void RemoveFriend(FriendData friend, bool save) {
		friends.Remove(GetFriend(friend.userID));
		if(save) {
			SaveRecords();
		}
	}

	/// <summary>
	/// Counts a versus win (+1) or loss (-1) against that friend.
	/// </summary>
	public void FriendResult(string userID, int result) {
		FriendData friend = GetFriend(userID);
		if(friend == null) {
			return;
		}
		if(result > 0) {
			friend.wins++;
		} else {
			friend.losses++;
		}
		SaveRecords();
	}
}
