/*
 * Checks the record keeper's saved state: best scores and medals, how round totals are made up,
 * and medal tiers. It also covers the user id, audio defaults, friends, versus matches and the
 * queue of unsaved online scores. Most tests change `RecordManager.sharedRecordManager`, call
 * `EngineHost.Reset` and then read the state back, so they test what is persisted and not only
 * what is in memory.
 */
using UnityEngine;
using Xunit;

public class RecordTests
{
	static RecordManager Records => RecordManager.sharedRecordManager;

	/// <summary>
	/// Builds a round record and computes its medal from its total, as a finished round would.
	/// </summary>
	static RoundRecord Played(Control.GameType mode, int index, int score, int accuracy, int bonus)
	{
		var record = new RoundRecord(mode, index, score, accuracy, bonus);
		record.CalculateMedal();
		return record;
	}

	[Fact]
	public void BestRecordAndItsMedalSurviveARestart()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		int[] medals = Records.arcadeMedals[0];
		// An arcade bonus counts one point per hundredth of a second.
		Records.SaveRecord(Played(Control.GameType.ARCADE, 0, 0, 0, medals[1]));
		// `medals[2]` is below `medals[1]` (thresholds run from best to worst), so this second,
		// lower score must not replace the saved best.
		Records.SaveRecord(Played(Control.GameType.ARCADE, 0, 0, 0, medals[2]));

		EngineHost.Reset();
		Assert.Equal(medals[1], Records.arcadeRecords[0].total);
		// A total exactly at `medals[1]` earns tier 1. Rounds never played keep medal 3, the tier
		// below every threshold.
		Assert.Equal(1, Records.arcadeRecords[0].medal);
		Assert.Equal(3, Records.arcadeRecords[1].medal);
		Assert.Equal(3, Records.trialRecords[0].medal);
	}

	[Fact]
	public void TotalWeighsTheBonusByMode()
	{
		TestHost.Fresh();
		// Going by the sums written here, score 2 gives 200 and accuracy 50 gives 500. An arcade
		// bonus of 300 adds 300, while a trial bonus of 3 adds the same 300, so the trial bonus
		// weighs a hundred times more.
		Assert.Equal(200 + 500 + 300, Played(Control.GameType.ARCADE, 0, 2, 50, 300).total);
		Assert.Equal(200 + 500 + 300, Played(Control.GameType.TRIAL, 0, 2, 50, 3).total);
	}

	[Fact]
	public void MedalTierStartsAtItsThreshold()
	{
		int[] medals = { 300, 200, 100 };
		// The medal is the count of thresholds the total falls below. For example, 299 misses only
		// the 300 mark and gets 1, while 99 misses all three and gets 3.
		Assert.Equal(0, RoundRecord.GetMedal(300, medals));
		Assert.Equal(1, RoundRecord.GetMedal(299, medals));
		Assert.Equal(1, RoundRecord.GetMedal(200, medals));
		Assert.Equal(2, RoundRecord.GetMedal(199, medals));
		Assert.Equal(2, RoundRecord.GetMedal(100, medals));
		Assert.Equal(3, RoundRecord.GetMedal(99, medals));
	}

	[Fact]
	public void UserIdIsCreatedOnceAndKept()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		string id = PlayerPrefs.GetString("UserID");
		Assert.NotEqual(string.Empty, id);

		EngineHost.Reset();
		RecordManager.InitializePrefs(true);
		// Calling `InitializePrefs` again after a restart keeps the existing id instead of making
		// a new one.
		Assert.Equal(id, PlayerPrefs.GetString("UserID"));
	}

	[Fact]
	public void AudioDefaultsOnlyWhenMissing()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		Assert.Equal(1, PlayerPrefs.GetInt("SFX"));
		PlayerPrefs.SetInt("Music", 0);

		EngineHost.Reset();
		RecordManager.InitializePrefs(true);
		// Music set to 0 stays 0 after re-initialising, so defaults fill only missing keys.
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
	}

	[Fact]
	public void FriendsAreAddedCountedAndRemoved()
	{
		TestHost.Fresh();
		Records.AddFriend(new FriendData("u1", "ann"), false);
		Records.AddFriend(new FriendData("u2", "bob"), true);
		// Adding u1 again does not duplicate it: the list still reads "u1,u2".
		Records.AddFriend(new FriendData("u1", "ann"), true);
		Records.FriendResult("u1", 1);
		Records.FriendResult("u1", -1);
		// A result for an id that is not a friend changes no friend's counts.
		Records.FriendResult("stranger", 1);

		EngineHost.Reset();
		Assert.Equal("u1,u2", Records.GetFriendsList());
		Assert.True(Records.NameIsFriend("bob"));
		// One win (+1) and one loss (-1) are both counted on u1.
		Assert.Equal(1, Records.GetFriend("u1").wins);
		Assert.Equal(1, Records.GetFriend("u1").losses);

		Records.RemoveFriend(new FriendData("u1", "ann"), true);
		EngineHost.Reset();
		Assert.False(Records.FriendExists("u1"));
		Assert.Equal(1, Records.GetFriendCount());
	}

	[Fact]
	public void MatchesAreKeptFoundByNameAndDeleted()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		Records.vsRecords.Add(new GameRecord(new FriendData("o1", "otto")));
		Records.SaveRecords();

		EngineHost.Reset();
		// A match can be found by the opponent's name ("otto") and fetched by the opponent's id
		// ("o1"); a new match has the status "play".
		Assert.True(Records.MatchExists("otto"));
		Assert.Equal("play", Records.GetMatch("o1").GetStatus());

		Records.DeleteMatch("o1");
		EngineHost.Reset();
		Assert.Null(Records.GetMatch("o1"));
	}

	[Fact]
	public void MatchmakingLimitCountsOnlyOngoingMatches()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		for (int i = 0; i < 9; i++)
			Records.vsRecords.Add(new GameRecord(new FriendData("o" + i, "p" + i)));
		var denied = new GameRecord(new FriendData("d", "d"));
		// An answer of -1 marks a denied match, which does not count toward the limit.
		denied.record.answer = -1;
		Records.vsRecords.Add(denied);
		Assert.False(Records.MatchmakingLimitReached());

		Records.vsRecords.Add(new GameRecord(new FriendData("o9", "p9")));
		// The tenth ongoing match reaches the limit; the nine ongoing ones plus the denied one did
		// not.
		Assert.True(Records.MatchmakingLimitReached());
	}

	[Fact]
	public void UnsavedScoresAreQueuedUntilASync()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		Records.UnsavedRecord(new OnlineRecord(Played(Control.GameType.TRIAL, 2, 5, 80, 4)));

		EngineHost.Reset();
		var queued = Assert.IsType<OnlineRecord>(Assert.Single(Records.unsavedRecords));
		// A trial record is queued as mode 1. Its level is the zero-based round index 2, and it
		// carries the stored user id.
		Assert.Equal(1, queued.mode);
		Assert.Equal(2, queued.level);
		Assert.Equal(PlayerPrefs.GetString("UserID"), queued.userID);

		Records.SyncSuccess();
		EngineHost.Reset();
		Assert.Empty(Records.unsavedRecords);
	}

	[Fact]
	public void ClearDataWipesLocalProgress()
	{
		TestHost.Fresh();
		RecordManager.InitializePrefs(true);
		Records.SaveRecord(Played(Control.GameType.TRIAL, 0, 50, 90, 10));
		Records.UnsavedRecord(new OnlineRecord(Records.trialRecords[0]));
		PlayerPrefs.SetInt("UnlockAll", 12345);

		Records.ClearData();
		EngineHost.Reset();
		// After the clear the trial record is back to a total of 0 and medal 3, and both the queue
		// and UnlockAll are reset.
		Assert.Equal(0, Records.trialRecords[0].total);
		Assert.Equal(3, Records.trialRecords[0].medal);
		Assert.Empty(Records.unsavedRecords);
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockAll"));
	}
}
