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
		string file = path.Substring(path.LastIndexOf('/') + 1);
		switch (file)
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
				return Board(file, Ranked(query), s => s.userID == userID, s => names[s.userID] + "\t" + s.total + "\t" + s.medal);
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

	// The answer of a board file (GetRank, LocalScores, TopScores, or their versus forms) from the rows
	// ranked best first: GetRank the caller's rank from 1 (nothing when unranked); LocalScores the
	// rows from nine above the caller, 25 at most; TopScores the first 25 rows, and the caller's own
	// row last when they rank below them. One line per row.
	public static string Board<T>(string file, List<T> rows, Predicate<T> isCaller, Func<T, string> line)
	{
		int rank = rows.FindIndex(isCaller);
		if (file.StartsWith("GetRank"))
			return rank == -1 ? "" : (rank + 1).ToString();
		IEnumerable<T> shown = file.StartsWith("LocalScores") ? rows.Skip(Math.Max(rank - 9, 0)).Take(25) : rows.Take(25);
		if (file.StartsWith("TopScores") && rank >= 25)
			shown = shown.Append(rows[rank]);
		StringBuilder text = new StringBuilder();
		foreach (T row in shown)
			text.Append(line(row)).Append('\n');
		return text.ToString();
	}
}
