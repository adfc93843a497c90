// Stands in for the game's leaderboard server: the PHP endpoints LeaderboardControl calls,
// matched by file name, answering in the plain text it parses. Hashes are not checked.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

public static class Leaderboard
{
	class Score { public string userID; public int total, medal; public long order; }

	static readonly Dictionary<string, string> names = new Dictionary<string, string>();
	// Best score per player, keyed by "mode/level".
	static readonly Dictionary<string, Dictionary<string, Score>> boards = new Dictionary<string, Dictionary<string, Score>>();
	static long posted;

	public static void Clear()
	{
		names.Clear();
		boards.Clear();
		posted = 0;
	}

	public static string Handle(string path, NameValueCollection query, out int status)
	{
		status = 200;
		string userID = query["userID"] ?? "";
		switch (path.Substring(path.LastIndexOf('/') + 1))
		{
			case "CheckRegistered.php":
				return names.ContainsKey(userID) ? "registered" : "unregistered";
			case "CheckName.php":
				string wanted = Clean(query["name"]);
				return wanted == "" || names.Any(n => n.Value == wanted && n.Key != userID) ? "taken" : "free";
			case "RegisterUser.php":
				names[userID] = Clean(query["name"]);
				return names[userID];
			case "AddScore.php":
			case "UpdateScore.php":
				Post(userID, int.Parse(query["mode"]), int.Parse(query["level"]), int.Parse(query["total"]), int.Parse(query["medal"]), path.EndsWith("AddScore.php"));
				return "";
			case "ClearScores.php":
				foreach (Dictionary<string, Score> board in boards.Values)
					board.Remove(userID);
				return "";
			case "GetPlayerRecords.php":
				StringBuilder records = new StringBuilder();
				foreach (KeyValuePair<string, Dictionary<string, Score>> board in boards)
					if (board.Value.TryGetValue(userID, out Score own))
						records.Append(board.Key.Replace('/', '\t')).Append('\t').Append(own.total).Append('\n');
				return records.ToString();
			case "GetRank.php":
			case "LocalScores.php":
			case "TopScores.php":
				List<Score> rows = Ranked(query);
				int rank = rows.FindIndex(s => s.userID == userID);
				if (path.EndsWith("GetRank.php"))
					return rank == -1 ? "" : (rank + 1).ToString();
				if (path.EndsWith("LocalScores.php"))
					return Rows(rows.Skip(Math.Max(rank - 9, 0)).Take(25));
				// Top: the first rows; a player ranked below them is added as the last row.
				IEnumerable<Score> top = rows.Take(25);
				return Rows(rank >= 25 ? top.Append(rows[rank]) : top);
		}
		status = 404;
		return "not found";
	}

	// Lower-case, trimmed, and without the tabs and newlines that separate the rows.
	static string Clean(string name)
	{
		return new string((name ?? "").Where(c => !char.IsControl(c)).ToArray()).Trim().ToLowerInvariant();
	}

	static void Post(string userID, int mode, int level, int total, int medal, bool best)
	{
		string key = mode + "/" + level;
		if (!boards.TryGetValue(key, out Dictionary<string, Score> board))
			boards[key] = board = new Dictionary<string, Score>();
		if (board.TryGetValue(userID, out Score old) && best && old.total >= total)
			return;
		board[userID] = new Score { userID = userID, total = total, medal = medal, order = posted++ };
	}

	// Registered players' best scores on the asked board, highest first (earlier post first on
	// ties); `friends` (comma-separated user ids) keeps only those players and the asker.
	static List<Score> Ranked(NameValueCollection query)
	{
		string friends = query["friends"] ?? "";
		HashSet<string> keep = new HashSet<string>(friends.Split(',', StringSplitOptions.RemoveEmptyEntries)) { query["userID"] ?? "" };
		boards.TryGetValue(query["mode"] + "/" + query["level"], out Dictionary<string, Score> board);
		return (board?.Values ?? Enumerable.Empty<Score>())
			.Where(s => names.ContainsKey(s.userID) && (friends == "" || keep.Contains(s.userID)))
			.OrderByDescending(s => s.total).ThenBy(s => s.order).ToList();
	}

	static string Rows(IEnumerable<Score> rows)
	{
		StringBuilder text = new StringBuilder();
		foreach (Score s in rows)
			text.Append(names[s.userID]).Append('\t').Append(s.total).Append('\t').Append(s.medal).Append('\n');
		return text.ToString();
	}
}
