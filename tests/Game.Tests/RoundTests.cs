/*
 * Covers round data and the game-side helpers that rounds rely on: loading round codes and sets
 * from the cache, arcade wave timing and spawning a target set into the Game scene. It also covers
 * the seeded random generator and the object pool. The round tests go through the static
 * `Round.current`, which `Load` or a direct assignment replaces before `BuildSet` reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoundTests
{
	[Fact]
	public void LoadFromCacheKeepsListOrderAndFiltersByMode()
	{
		string[] arcade = Round.LoadFromCache("rounds", new string[] { "arcade" });
		string[] trial = Round.LoadFromCache("rounds", new string[] { "trial" });
		Assert.True(arcade.Length >= 21 && trial.Length >= 21);
		// Codes keep their list order, so "arcade_01" is at index 0 and "arcade_21" at index 20.
		Assert.Equal("arcade_01", arcade[0]);
		Assert.Equal("arcade_21", arcade[20]);
		Assert.Equal("trial_21", trial[20]);
		Assert.All(trial, code => Assert.StartsWith("trial_", code));
		// Adding "tutorial" to the filters adds exactly one code.
		Assert.Equal(arcade.Length + trial.Length + 1, Round.LoadFromCache("rounds", new string[] { "arcade", "trial", "tutorial" }).Length);
	}

	[Fact]
	public void LoadSetsIndexWithinModeAndSets()
	{
		Round.Load("trial_03");
		// `roundIndex` counts from zero within its mode, so "trial_03" is index 2.
		Assert.Equal(2, Round.current.roundIndex);
		Assert.True(Round.current.targetSets.Count > 1);
		Round.Load("tutorial");
		Assert.Equal(0, Round.current.roundIndex);
		Assert.Equal(21, Round.current.targetSets.Count);
		Assert.Equal(3, Round.GetMedals("arcade_05").Length);
	}

	[Fact]
	public void ArcadeWaveTimeShrinksWithDifficulty()
	{
		TargetSet set = new TargetSet();
		set.Initialize();
		set.spawns[0][0] = "T";
		set.spawns[1][1] = "R";
		set.spawns[2][2] = "H";
		Round round = new Round { targetSets = new List<TargetSet> { set } };
		// 3 s base, 2 s for the plain target, 3 s for the reinforced one, none for the hazard.
		Assert.Equal(8f, round.SetTime(0, 0f));
		// The same set gets less time at difficulty 1 than at difficulty 0.
		Assert.True(round.SetTime(0, 1f) < round.SetTime(0, 0f));
	}

	[Fact]
	public void BuildSetSpawnsWhatEachRowNames()
	{
		TestHost.Fresh();
		MenuScene.Register();
		SceneManager.LoadScene("Game");
		// One engine step at 30 frames per second lets the loaded scene create its `Control`.
		EngineHost.Step(1f / 30f);
		Control control = UnityEngine.Object.FindObjectOfType<Control>();

		TargetSet set = new TargetSet();
		set.Initialize();
		set.goalie = 1;
		set.spawns[0][1] = "M";
		set.spawns[1][2] = "R";
		set.spawns[2][0] = "H";
		set.spawns[3][3] = "2";
		set.spawns[4][0] = "T";
		Round.current = new Round { targetSets = new List<TargetSet> { set } };
		Round.current.BuildSet(0);

		Assert.True(control.activeGoalie);
		// Five matches the five filled cells. The goalie is checked on its own below.
		Assert.Equal(5, control.activeTargets.Count);
		Target Spawned(string side, string position) =>
			control.targetSpawns.Find(side).Find(position).GetComponentInChildren<Target>();
		Assert.True(Spawned("Left", "Middle").moving);
		Assert.True(Spawned("Top", "Right").reinforced);
		Assert.True(Spawned("Right", "Top").hazardous);
		// A digit in a cell sets the target's priority, here 2.
		Assert.Equal(2, Spawned("Middle", "BottomRight").priority);
		// Goalie 1 spawns under the child named "2".
		Assert.NotNull(control.targetSpawns.Find("Goalies").Find("2").GetChild(0).GetComponentInChildren<Target>());
		// Cell [0][0] was left empty, so nothing spawns at Left/Top.
		Assert.Null(Spawned("Left", "Top"));
	}

	[Fact]
	public void SeededRandomRepeatsForTheSameSeed()
	{
		uint a = 15129, b = 15129, c = 15130;
		int[] first = new int[20], second = new int[20], other = new int[20];
		for (int i = 0; i < 20; i++)
		{
			// Each call advances the seed through `ref`, so two equal seeds produce the same
			// sequence.
			first[i] = Fnc.RandomRangeWithSeed(0, 8, ref a);
			second[i] = Fnc.RandomRangeWithSeed(0, 8, ref b);
			other[i] = Fnc.RandomRangeWithSeed(0, 8, ref c);
		}
		Assert.Equal(first, second);
		Assert.NotEqual(first, other);
		// The upper bound 8 is exclusive: values run from 0 to 7.
		Assert.All(first, v => Assert.InRange(v, 0, 7));
	}

	public class Probe : MonoBehaviour
	{
		public int spawns;
		/// <summary>
		/// Counts `Spawned` calls, so the test can tell that the pool sent one on each spawn,
		/// including reuse.
		/// </summary>
		public void Spawned() { spawns++; }
	}

	[Fact]
	public void PoolReusesADespawnedObjectAndSendsSpawned()
	{
		TestHost.Fresh();
		new GameObject("Control").AddComponent<Control>();
		GameObject reference = new GameObject("ProbeRef");
		reference.AddComponent<Probe>();

		Probe first = PoolManager.Spawn<Probe>(null, reference);
		Assert.Equal(1, first.spawns);
		// A null parent leaves the spawned object at the scene root.
		Assert.Null(first.transform.parent);
		PoolManager.Despawn(first);
		Assert.False(first.gameObject.activeInHierarchy);

		Probe again = PoolManager.Spawn<Probe>(null, reference);
		// The despawned object is handed out again instead of a new one, and it gets a second
		// `Spawned` call.
		Assert.Same(first, again);
		Assert.Equal(2, again.spawns);
		Assert.True(again.gameObject.activeInHierarchy);
	}
}
