using System;
using System.IO;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The loaded round. Rounds ship as JSON in the Data folder: "rounds.json" (a FileCacheData
/// listing every round code in level order) and one RoundData per code ("arcade_01.json").
/// </summary>
public class Round
{
	public static Round current;

	public int roundIndex;
	public List<TargetSet> targetSets;

	static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	// The positions of each TargetSet row, in slot order; row 4 is the raised goalie's group.
	static string[] sides = { "Left", "Top", "Right", "Middle" };
	static string[][] positions = {
		new string[] { "Top", "Middle", "Bottom" },
		new string[] { "Left", "Middle", "Right" },
		new string[] { "Top", "Middle", "Bottom" },
		new string[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }
	};

	static T Read<T>(string name)
	{
		return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json")), options);
	}

	public static void Load(string roundName)
	{
		RoundData data = Read<RoundData>(roundName);
		current = new Round();
		current.targetSets = new List<TargetSet>(data.targetSets);
		// The index is the place among the codes of the same mode: "arcade_03" is 2, "tutorial" 0.
		current.roundIndex = Array.IndexOf(LoadFromCache("rounds", new string[] { roundName.Split('_')[0] }), roundName);
	}

	/// <summary>
	/// The codes of the cached list that start with any of the filters, in list order.
	/// </summary>
	public static string[] LoadFromCache(string cacheName, string[] filters)
	{
		return Array.FindAll(Read<FileCacheData>(cacheName).list, code => Array.Exists(filters, filter => code.StartsWith(filter)));
	}

	/// <summary>
	/// The round's three medal thresholds in total points, best medal first.
	/// </summary>
	public static int[] GetMedals(string roundName)
	{
		return Read<RoundData>(roundName).medals;
	}

	/// <summary>
	/// Seconds for an arcade wave: a base plus the time each target needs, shortened by up to a
	/// third as levelScale goes from the first round (0) to the last (1).
	/// </summary>
	public float SetTime(int setIndex, float levelScale)
	{
		TargetSet set = targetSets[setIndex];
		float time = set.goalie >= 0 ? 5f : 3f;
		foreach (string[] row in set.spawns)
		{
			foreach (string slot in row)
			{
				switch (slot)
				{
				case "":
				case "H":
					break;
				case "M":
					time += 2.5f;
					break;
				case "R":
					time += 3f;
					break;
				default:
					time += 2f;
					break;
				}
			}
		}
		return Mathf.Round(time * Mathf.Lerp(1f, 0.67f, levelScale));
	}

	/// <summary>
	/// Raises the set's goalie, then flips a target at every named slot.
	/// </summary>
	public void BuildSet(int setIndex)
	{
		Control control = UnityEngine.Object.FindObjectOfType<Control>();
		TargetSet set = targetSets[setIndex];
		if (set.goalie >= 0)
			control.SpawnGoalie(set.goalie);
		for (int row = 0; row < set.spawns.Length; row++)
		{
			for (int slot = 0; slot < set.spawns[row].Length; slot++)
			{
				string kind = set.spawns[row][slot];
				if (kind == string.Empty)
					continue;
				Transform spawn = row < 4
					? control.targetSpawns.Find(sides[row]).Find(positions[row][slot])
					: control.targetSpawns.Find("Goalies").Find((set.goalie + 1).ToString()).GetChild(slot);
				switch (kind)
				{
				case "T":
					control.FlipTarget(spawn);
					break;
				case "M":
					control.FlipMovingTarget(spawn);
					break;
				case "R":
					control.FlipReinforcedTarget(spawn);
					break;
				case "H":
					control.FlipHazardTarget(spawn);
					break;
				default:
					control.FlipSequenceTarget(spawn, int.Parse(kind));
					break;
				}
			}
		}
	}
}
