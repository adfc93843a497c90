using UnityEngine;

/// <summary>
/// A score as posted to the leaderboard server; mode is numeric (0 arcade, 1 trial).
/// </summary>
[System.Serializable]
public class OnlineRecord {
	public string userID;
	public int total;
	public int medal;
	public int level;
	public int mode;

	public OnlineRecord () {}

	public OnlineRecord (RoundRecord record) {
		userID = PlayerPrefs.GetString("UserID");
		total = record.total;
		medal = record.medal;
		mode = (int)record.mode;
		level = record.index;
	}
}
