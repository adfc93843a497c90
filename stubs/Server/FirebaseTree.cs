// Stand-in for the game's Firebase Realtime Database (its REST tree, kept in memory) and for the
// versus leaderboard endpoints, which rank the players by the win/loss counts kept on that tree.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class FirebaseTree
{
	static JsonObject root = new JsonObject();

	public static void Clear()
	{
		lock (GameServer.store) root = new JsonObject();
	}

	public static string Handle(string method, string path, NameValueCollection query, string body, out int status)
	{
		lock (GameServer.store)
		{
			string file = path.Substring(path.LastIndexOf('/') + 1);
			if (file == "GetRankVs.php" || file == "LocalScoresVs.php" || file == "TopScoresVs.php")
			{
				status = 200;
				return VsBoard(file, query["userID"] ?? "", query["friends"] ?? "");
			}
			if (!path.EndsWith(".json"))
			{
				status = 404;
				return "{\"error\":\"Not found\"}";
			}
			string[] keys = path.Substring(0, path.Length - 5).Split('/', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				status = 200;
				switch (method)
				{
					default:	// the client sends only GET, PUT, PATCH and DELETE
					case "GET":
						JsonNode node = Query(Get(keys), query);
						return node == null ? "null" : node.ToJsonString();
					case "PUT":
						JsonNode value = JsonNode.Parse(body);
						Set(keys, value);
						return value == null ? "null" : value.ToJsonString();
					case "PATCH":
						JsonObject changes = JsonNode.Parse(body) as JsonObject;
						if (changes == null) throw new JsonException();
						foreach (KeyValuePair<string, JsonNode> change in changes)
							Set(keys.Concat(change.Key.Split('/')).ToArray(), change.Value);
						return changes.ToJsonString();
					case "DELETE":
						Set(keys, null);
						return "null";
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
			{
				status = 400;
				return "{\"error\":\"Invalid data; couldn't parse JSON object\"}";
			}
		}
	}

	static JsonNode Get(string[] keys)
	{
		JsonNode node = root;
		foreach (string key in keys)
		{
			node = (node as JsonObject)?[key];
			if (node == null) return null;
		}
		return node;
	}

	static void Set(string[] keys, JsonNode value)
	{
		root = Put(root, keys, 0, value == null ? null : value.DeepClone()) as JsonObject ?? new JsonObject();
	}

	// Returns the node after the change; empty objects vanish, as in the real tree.
	static JsonNode Put(JsonNode node, string[] keys, int i, JsonNode value)
	{
		if (i == keys.Length) return value;
		JsonObject obj = node as JsonObject ?? new JsonObject();
		JsonNode child = obj[keys[i]];
		obj.Remove(keys[i]);
		JsonNode updated = Put(child, keys, i + 1, value);
		if (updated != null) obj[keys[i]] = updated;
		return obj.Count == 0 ? null : obj;
	}

	// orderBy (a child name) with startAt, endAt, equalTo, limitToFirst, limitToLast.
	static JsonNode Query(JsonNode node, NameValueCollection query)
	{
		string orderBy = query["orderBy"];
		if (orderBy == null || !(node is JsonObject)) return node;
		string by = JsonNode.Parse(orderBy).GetValue<string>();
		var items = node.AsObject()
			.Select(pair => new { pair.Key, pair.Value, Sort = (pair.Value as JsonObject)?[by] })
			.OrderBy(item => item.Sort, Comparer<JsonNode>.Create(Compare)).ThenBy(item => item.Key, StringComparer.Ordinal)
			.ToList();
		if (query["startAt"] != null) items = items.Where(item => Compare(item.Sort, JsonNode.Parse(query["startAt"])) >= 0).ToList();
		if (query["endAt"] != null) items = items.Where(item => Compare(item.Sort, JsonNode.Parse(query["endAt"])) <= 0).ToList();
		if (query["equalTo"] != null) items = items.Where(item => Compare(item.Sort, JsonNode.Parse(query["equalTo"])) == 0).ToList();
		if (query["limitToFirst"] != null) items = items.Take(int.Parse(query["limitToFirst"])).ToList();
		if (query["limitToLast"] != null) items = items.Skip(Math.Max(0, items.Count - int.Parse(query["limitToLast"]))).ToList();
		JsonObject result = new JsonObject();
		foreach (var item in items) result[item.Key] = item.Value.DeepClone();
		return result;
	}

	// The tree's order: null, false, true, numbers, strings, objects.
	static int Compare(JsonNode a, JsonNode b)
	{
		int rankA = Rank(a), rankB = Rank(b);
		if (rankA != rankB) return rankA.CompareTo(rankB);
		if (rankA == 3) return a.GetValue<double>().CompareTo(b.GetValue<double>());
		if (rankA == 4) return string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>());
		return 0;
	}

	static int Rank(JsonNode node)
	{
		if (node == null) return 0;
		if (node is JsonObject || node is JsonArray) return 5;
		switch (node.GetValueKind())
		{
			case JsonValueKind.False: return 1;
			case JsonValueKind.True: return 2;
			case JsonValueKind.Number: return 3;
			default: return 4;
		}
	}

	// Rows "name\twins\tlosses\n", best first (most wins, then fewest losses); only players who have
	// a result are ranked, and a non-empty friends list keeps those players and the caller.
	static string VsBoard(string file, string userID, string friends)
	{
		HashSet<string> keep = new HashSet<string>(friends.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
		var rows = (root["players"] as JsonObject ?? new JsonObject())
			.Select(pair => new { Id = pair.Key, Name = (string)pair.Value["name"] ?? "", Wins = Number(pair.Value["wins"]), Losses = Number(pair.Value["losses"]) })
			.Where(row => row.Wins + row.Losses > 0 && (keep.Count == 0 || row.Id == userID || keep.Contains(row.Id)))
			.OrderByDescending(row => row.Wins).ThenBy(row => row.Losses).ThenBy(row => row.Name, StringComparer.Ordinal)
			.ToList();
		return Leaderboard.Board(file, rows, row => row.Id == userID, row => row.Name + "\t" + row.Wins + "\t" + row.Losses);
	}

	static long Number(JsonNode node)
	{
		return node == null ? 0 : (long)node.GetValue<double>();
	}
}
