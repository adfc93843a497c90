using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestHost;

// Versus through FriendControl and the menus that call it, against the in-process tree.
// Two players share the server: each has a data folder (prefs and records); Be() switches.
public class VersusTests
{
	readonly string aliceDir, bobDir;

	public VersusTests()
	{
		aliceDir = TestHost.Fresh();
		bobDir = TestHost.Fresh();
	}

	// Boots the menu scene as that player (set up before, not lite) to the intro.
	static void Boot(string dir, string userID, string name)
	{
		TestHost.UseDataFolder(dir);
		LiteUpgrade.lite = false;
		PlayerPrefs.SetString("UserID", userID);
		PlayerPrefs.SetString("Name", name);
		PlayerPrefs.SetInt("PlayerSetup", 1);
		MenuScene.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Step(1f / 30f);
		Assert.True(TestHost.StepUntil(() => At("Intro")));
	}

	// The intro skipped with two taps: the main menu, which polls the matches.
	static void ToMain(string dir, string userID, string name)
	{
		Boot(dir, userID, name);
		Do("touch 640 360", "touch 640 360");
		Assert.True(TestHost.StepUntil(() => At("Main")));
	}

	// Opens the Vs screen (registers for matchmaking).
	static void Be(string dir, string userID)
	{
		Boot(dir, userID, userID);
		MenuControl.sharedMenu.GoToMenu("Vs");
		Assert.True(TestHost.StepUntil(() => Vs.findButton.interactable));
		Run(FriendControl.sharedControl.PullInfo(false));
	}

	static VsMenu Vs => MenuControl.sharedMenu.GetMenu("Vs").GetComponent<VsMenu>();
	static ArrayList Entries => Vs.friendsMenu.friendsList.entries;
	static GameRecord Match(string opponentID) => RecordManager.sharedRecordManager.GetMatch(opponentID);

	static Friend Entry(string userID)
	{
		foreach (Friend friend in Entries)
			if (friend.data.userID == userID) return friend;
		return null;
	}

	static void Run(IEnumerator routine)
	{
		bool done = false;
		FriendControl.sharedControl.StartCoroutine(Then(routine, () => done = true));
		Assert.True(TestHost.StepUntil(() => done));
	}

	static IEnumerator Then(IEnumerator routine, Action end)
	{
		while (routine.MoveNext()) yield return routine.Current;
		end();
	}

	static string Tree(string path)
	{
		int status;
		return FirebaseTree.Handle("GET", "/" + path + ".json", new NameValueCollection(), "", out status);
	}

	static void Patch(string path, string json)
	{
		int status;
		FirebaseTree.Handle("PATCH", "/" + path + ".json", new NameValueCollection(), json, out status);
	}

	static string Notice => MenuControl.sharedMenu.GetMenu("NotificationBar").GetComponent<NotificationBar>().notification.GetComponentInChildren<UnityEngine.UI.Text>().text;

	// bob exists on the tree; alice finds him, adds him and challenges him from the list.
	void AliceChallengesBob()
	{
		Be(bobDir, "bob");
		Be(aliceDir, "alice");
		Vs.friendsMenu.searchBar.text = "Bo";
		Vs.friendsMenu.SearchFriends();
		Assert.True(TestHost.StepUntil(() => Entry("bob") != null));
		Entry("bob").ToggleSelection();
		Vs.friendsMenu.Back();
		Assert.True(RecordManager.sharedRecordManager.FriendExists("bob"));
		Assert.True(TestHost.StepUntil(() => Entry("bob") != null && Entry("bob").status == Friend.FriendStatus.CHALLENGE));
		Entry("bob").StatusAction();
		Assert.True(TestHost.StepUntil(() => Match("bob") != null));
	}

	[Fact]
	public void SearchAddAndChallengeThenDeny()
	{
		AliceChallengesBob();
		Assert.Equal("play", Match("bob").GetStatus());
		Assert.Contains("\"answer\":0", Tree("matches/alice_bob"));

		// bob's first look at the Vs screen pulls the new match and tells him.
		Be(bobDir, "bob");
		Assert.Equal("accept", Match("alice").GetStatus());
		Assert.True(TestHost.StepUntil(() => Notice == "alice challenged you"));
		Entry("alice").StatusAction(-1);
		Assert.True(TestHost.StepUntil(() => Match("alice").record.answer == -1));

		Be(aliceDir, "alice");
		Assert.Equal("denied", Match("bob").GetStatus());
		Assert.True(TestHost.StepUntil(() => Notice == "bob denied your challenge"));
	}

	// As Control does at the end of a versus round.
	static ResultVsMenu Finish(string opponentID, int score)
	{
		PlayerPrefs.SetString("Opponent", opponentID);
		ResultVsMenu menu = MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>();
		menu.ShowResults(score, 50, 0, Match(opponentID).record.mode == 0 ? Control.GameType.ARCADE : Control.GameType.TRIAL, opponentID);
		return menu;
	}

	// alice plays first; bob accepts, and his round ends in a forfeit (0:0:0), so he loses.
	void BothPlay()
	{
		AliceChallengesBob();
		Finish("bob", 900);
		Assert.True(TestHost.StepUntil(() => !Tree("matches/alice_bob").Contains("\"resultsA\":\"nothing\"")));
		Be(bobDir, "bob");
		Entry("alice").StatusAction(1);
		Assert.True(TestHost.StepUntil(() => At("Game")));
		Do("wait 1", "tap Menus/Game/Controls/Pause", "tap Menus/Pause/Forfeit");
		// bob sees the completed round first: both totals are counted once.
		Assert.True(TestHost.StepUntil(() => Tree("players/bob").Contains("\"losses\":1") && Tree("players/alice").Contains("\"wins\":1")));
		Assert.True(Match("alice").HaveViewed());
	}

	[Fact]
	public void RematchRequestAcceptedStartsTheNextRound()
	{
		BothPlay();
		ResultVsMenu menu = MenuControl.sharedMenu.GetMenu("ResultVs").GetComponent<ResultVsMenu>();
		menu.Rematch();
		Assert.True(TestHost.StepUntil(() => Match("alice").record.answer == 2));
		Assert.Equal("awaiting", Match("alice").GetStatus());

		Be(aliceDir, "alice");
		menu = MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>();
		menu.GetResults("bob");
		Assert.True(TestHost.StepUntil(() => Match("bob").HaveViewed()));
		menu.Rematch();
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.currentMenu is HeadToHeadMenu));
		string match = Tree("matches/alice_bob");
		Assert.Contains("\"userA\":\"bob\"", match);
		Assert.Contains("\"resultsA\":\"nothing\",\"resultsB\":\"nothing\"", match);
		Assert.Equal("play", Match("bob").GetStatus());
	}

	[Fact]
	public void MatchmakingFindsARegisteredPlayerAndMakesTheMatch()
	{
		Be(aliceDir, "alice");
		Vs.FindMatch();
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.GetMenu("Message").GetComponent<MessageMenu>().messageText.text.StartsWith("No matches")));

		Be(bobDir, "bob");
		Vs.FindMatch();
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.currentMenu is HeadToHeadMenu));
		Assert.Equal("play", Match("alice").GetStatus());
		Assert.Contains("\"userA\":\"bob\"", Tree("matches/alice_bob"));
	}

	[Fact]
	public void MatchUntouchedFor48HoursExpires()
	{
		Be(aliceDir, "alice");
		Be(bobDir, "bob");
		Vs.FindMatch();
		Assert.True(TestHost.StepUntil(() => Match("alice") != null));
		Be(aliceDir, "alice");
		Assert.NotNull(Match("bob"));
		long old = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 49 * 3600;
		Patch("matches/alice_bob", "{\"lastAction\":" + old + "}");
		Run(FriendControl.sharedControl.PullInfo(false));
		Assert.Null(Match("bob"));
		Assert.True(TestHost.StepUntil(() => Tree("matches/alice_bob") == "null"));
		// Its results asked for once it is gone: the error, with Rematch and Friend off.
		MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>().GetResults("bob");
		Assert.True(TestHost.StepUntil(() => Text("Menus/ResultVs/MessagePlayer/text1") == "error"));
		Assert.False(SceneKit.FindPath("Menus/ResultVs/Buttons/Rematch").GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.False(SceneKit.FindPath("Menus/ResultVs/Friend").activeSelf);

		// 10 s short of 48 h: alice's row counts down, and its expiry note stays.
		Be(bobDir, "bob");
		Vs.FindMatch();
		Assert.True(TestHost.StepUntil(() => Match("alice") != null));
		old = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 48 * 3600 + 10;
		Patch("matches/alice_bob", "{\"lastAction\":" + old + "}");
		Be(aliceDir, "alice");
		Assert.True(TestHost.StepUntil(() => Entry("bob") != null && Entry("bob").infoText.text == "match expired"));
		Do("wait 2");
		Assert.Equal("match expired", Entry("bob").infoText.text);
		Assert.Null(Match("bob"));
	}

	[Fact]
	public void SocialImportAnswersThatNoOneIsLoggedIn()
	{
		Be(aliceDir, "alice");
		Vs.friendsMenu.FacebookLogin();
		Assert.True(TestHost.StepUntil(() => Vs.friendsMenu.friendsList.errorText.text.Contains("logged in")));
		Assert.Empty(Entries);
		// A search with no contacts loaded finds none; with contacts, each search looks through all of them.
		Do("type Menus/Vs/Friends/Search car", "tap Menus/Vs/Friends/SearchButton");
		Assert.True(TestHost.StepUntil(() => Vs.friendsMenu.friendsList.errorText.text == "No matches found"));
		Vs.friendsMenu.LoadFacebook(new[] { new FriendData("carl", "carl"), new FriendData("cara", "cara"), new FriendData("dan", "dan") });
		Do("type Menus/Vs/Friends/Search car", "tap Menus/Vs/Friends/SearchButton");
		Assert.Equal(2, Entries.Count);
		Do("type Menus/Vs/Friends/Search dan", "tap Menus/Vs/Friends/SearchButton");
		Assert.Equal("dan", Assert.Single(Entries.Cast<Friend>()).data.userID);
	}

	static string Badge => Text("Menus/SideBar/Bubble/Text") + (SceneKit.FindPath("Menus/SideBar/Bubble").GetComponent<CanvasGroup>().alpha == 1 ? "" : " hidden");

	static string[] Board => Vs.leaderboard.entries.Cast<Leader>().Select(l => l.rankText.text + " " + l.nameText.text + " " + l.scoreText.text).ToArray();

	[Fact]
	public void ResultsFriendTheOpponentThenTheNoticeLeadsToTheWinAndTheBoardRanksIt()
	{
		BothPlay();
		Assert.DoesNotContain("wins", Tree("players/bob"));
		// bob, on his results: alice challenged him and is not his friend yet.
		Do("tap Menus/ResultVs/Friend");
		Assert.Equal("alice friended!", Text("Menus/Message/Text"));
		Assert.Equal("alice", RecordManager.sharedRecordManager.GetFriend("alice").name);
		Assert.False(SceneKit.FindPath("Menus/ResultVs/Friend").activeSelf);
		Do("wait 3", "tap Menus/ResultVs/Buttons/Menu");
		Assert.True(TestHost.StepUntil(() => At("Intro")));
		Do("touch 640 360", "touch 640 360");
		Assert.True(TestHost.StepUntil(() => At("Main")));
		Do("tap Menus/Main/Versus");
		Assert.True(TestHost.StepUntil(() => At("Vs") && Entry("alice") != null && Entry("alice").nameText.text == "alice"));
		Assert.Equal("alice", RecordManager.sharedRecordManager.GetFriend("alice").name);

		Patch("players/carl", "{\"name\":\"carl\",\"wins\":3,\"losses\":2}");
		ToMain(aliceDir, "alice", "alice");
		Assert.True(TestHost.StepUntil(() => Notice == "match against bob complete!" && Badge == "1"));
		Assert.Equal("results", Match("bob").GetStatus());
		Do("tap Menus/NotificationBar/Notification/Follow");
		Assert.True(TestHost.StepUntil(() => At("ResultVs") && RecordManager.sharedRecordManager.GetFriend("bob").wins == 1));
		Assert.True(Match("bob").HaveViewed());
		Do("wait 4", "tap Menus/SideBar/Notifications");
		Assert.True(TestHost.StepUntil(() => At("Vs") && Vs.leaderboard.entries.Count == 3));
		Assert.Equal(new[] { "1 carl 3 / 2", "2 alice 1 / 0", "3 bob 0 / 1" }, Board);
		Do("wait 1", "tap Menus/Vs/Leaderboard/Options/Viewport/Toggles/FriendsToggle");
		Assert.True(TestHost.StepUntil(() => Vs.leaderboard.entries.Count == 2));
		Assert.Equal(new[] { "1 alice 1 / 0", "2 bob 0 / 1" }, Board);
		// The finished match made into a rematch drops its rounds: the next action is to play.
		Match("bob").Rematch();
		Assert.Equal("play", Match("bob").GetStatus());
	}

	[Fact]
	public void ChallengeNoticeWithTheBadgeIsAcceptedOnTheWayToTheRound()
	{
		AliceChallengesBob();
		ToMain(bobDir, "bob", "bob");
		Assert.True(TestHost.StepUntil(() => Notice == "alice challenged you" && Badge == "1"));
		Do("tap Menus/NotificationBar/Notification/Follow");
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.currentMenu is HeadToHeadMenu));
		Assert.Equal("alice", PlayerPrefs.GetString("Opponent"));
		Assert.True(TestHost.StepUntil(() => UnityEngine.Object.FindObjectOfType<Control>() != null));
		Assert.Contains("\"answer\":1", Tree("matches/alice_bob"));
		Assert.Equal(1, Match("alice").record.answer);
		// The match is gone by the end of the round: the results show the error and their buttons.
		Assert.True(TestHost.StepUntil(() => At("Game")));
		RecordManager.sharedRecordManager.DeleteMatch("alice");
		Do("wait 1", "tap Menus/Game/Controls/Pause", "tap Menus/Pause/Forfeit");
		Assert.True(TestHost.StepUntil(() => At("ResultVs") && SceneKit.FindPath("Menus/ResultVs/Buttons").GetComponent<CanvasGroup>().interactable));
		Assert.Equal("error", Text("Menus/ResultVs/MessageYou/text1"));
		Assert.False(SceneKit.FindPath("Menus/ResultVs/Buttons/Rematch").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	// alice plays while bob accepts and plays, so her screen keeps the answer from before (0). Once
	// bob has seen the results too, her Rematch starts the next round.
	[Fact]
	public void RematchAfterBothHaveSeenTheResultsStartsTheNextRound()
	{
		AliceChallengesBob();
		Patch("matches/alice_bob", "{\"answer\":1,\"resultsB\":\"500:50:0\"}");
		ResultVsMenu menu = Finish("bob", 900);
		Assert.True(TestHost.StepUntil(() => Match("bob").HaveViewed()));
		Patch("matches/alice_bob", "{\"resultsViewedB\":true}");
		Run(FriendControl.sharedControl.PullInfo(false));
		Assert.True(Match("bob").TheyViewed());
		menu.Rematch();
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.currentMenu is HeadToHeadMenu));
		Assert.Equal("play", Match("bob").GetStatus());
	}

	// Both rounds are in and neither player has seen them: alice opens the results first, from
	// the list, and counts the match for both.
	[Fact]
	public void ResultsOpenedFirstFromTheListCountTheMatchForBoth()
	{
		AliceChallengesBob();
		Patch("matches/alice_bob", "{\"answer\":1,\"resultsA\":\"900:50:0\",\"resultsB\":\"500:50:0\"}");
		Run(FriendControl.sharedControl.PullInfo(false));
		Assert.Equal("results", Match("bob").GetStatus());
		MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>().GetResults("bob");
		Assert.True(TestHost.StepUntil(() => Tree("players/alice").Contains("\"wins\":1") && Tree("players/bob").Contains("\"losses\":1")));
	}

	// Name entry: a player with no name is asked for one when the round's score goes up.
	[Fact]
	public void PlayerWithoutANameEntersOneAtTheResults()
	{
		ToMain(aliceDir, "alice", "");
		Do("tap Menus/Main/Arcade", "wait 2", "tap Menus/Rounds/Play");
		Assert.True(TestHost.StepUntil(() => At("ResultSingle"), 300));
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Name taken\ntry another!"));
		Do("tap Menus/Message/Confirm", "tap Menus/NameInput/Confirm");
		Assert.Equal("Please Enter A Name", Text("Menus/Message/Text"));
		Do("tap Menus/Message/Confirm", "type Menus/NameInput/Name Rookie", "tap Menus/NameInput/Confirm");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Registered!"));
		Assert.Equal("rookie", PlayerPrefs.GetString("Name"));
		int status;
		Assert.True(TestHost.StepUntil(() => Leaderboard.Handle("/GetPlayerRecords.php", new NameValueCollection { { "userID", "alice" } }, out status) != ""));
	}
}
