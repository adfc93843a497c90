using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The leaderboard rules LeaderboardControl and OnlineControl rest on, against the server stand-in.
public class LeaderboardTests
{
	// A bare leaderboard list as the menus carry it (rows are Leader copies of a template).
	static PlayerList List()
	{
		// PlayerList and LeaderboardControl report to the current menu; none is open here.
		SceneKit.Add<MenuControl>("MenuControl").enabled = false;
		SceneKit.Begin();
		PlayerList list = SceneKit.Add<PlayerList>("Leaderboard");
		Transform t = list.transform;
		list.content = SceneKit.Obj("Content", t);
		SceneKit.Add<ScrollRect>("Entries", t);
		list.loadingBar = SceneKit.Add<LoadingBar>("LoadingBar", t);
		list.loadingBar.gameObject.AddComponent<CanvasGroup>();
		list.loadingBar.loadingImages = new Image[0];
		list.errorText = SceneKit.Label(t, "Error");
		list.errorText.gameObject.AddComponent<CanvasGroup>();
		GameObject row = SceneKit.Prefab("Leader");
		row.AddComponent<CanvasGroup>();
		Leader leader = row.AddComponent<Leader>();
		leader.rankText = SceneKit.Label(row.transform, "Rank");
		leader.nameText = SceneKit.Label(row.transform, "Name");
		leader.scoreText = SceneKit.Label(row.transform, "Score");
		leader.medalImage = SceneKit.Img(row.transform, "Medal");
		leader.highlightImage = SceneKit.Img(row.transform, "Highlight");
		leader.medals = SceneKit.Sprites(4);
		list.leaderRef = row;
		return list;
	}

	// Other players, put straight on the server: registered name and a best score on arcade level 2.
	static void Seed(string id, int total)
	{
		using HttpClient http = new HttpClient();
		string php = "http://127.0.0.1:" + TestHost.Server.Port + "/php/";
		http.GetStringAsync(php + "RegisterUser.php?userID=" + id + "&name=" + id).Wait();
		http.GetStringAsync(php + "AddScore.php?userID=" + id + "&total=" + total + "&medal=0&mode=0&level=2").Wait();
	}

	static OnlineRecord Record(int total)
	{
		return new OnlineRecord { userID = PlayerPrefs.GetString("UserID"), total = total, medal = 3, mode = 0, level = 2 };
	}

	static string[] Rows(PlayerList list)
	{
		return list.entries.Cast<Leader>().Select(l => l.rankText.text + " " + l.nameText.text + (l.highlightImage.enabled ? "*" : "")).ToArray();
	}

	static PlayerList Board()
	{
		PlayerList list = List();
		LeaderboardControl.sharedControl.Initialize(list, Control.GameType.ARCADE, 2);
		return list;
	}

	static void Show(PlayerList list, bool top)
	{
		if(top) LeaderboardControl.sharedControl.ShowTop(); else LeaderboardControl.sharedControl.ShowLocal();
		Assert.True(TestHost.StepUntil(() => list.entries.Count > 0 || list.errorText.text != ""));
	}

	static void Register(string id, string typed, string stored)
	{
		PlayerPrefs.SetString("UserID", id);
		LeaderboardControl.sharedControl.CheckName(typed);
		Assert.True(TestHost.StepUntil(() => PlayerPrefs.GetString("Name") == stored));
	}

	[Fact]
	public void PostedScoreIsRankedAndListedAroundThePlayerAndBelowTheTop()
	{
		TestHost.Fresh();
		for(int i = 1; i <= 30; i++) Seed("p" + i, 1000 - i * 10);
		Register("me", " Me ", "me");
		PlayerList list = Board();
		// 725 is beaten by p1..p27: rank 28.
		LeaderboardControl.sharedControl.SubmitScore(Record(725));
		Assert.True(TestHost.StepUntil(() => list.entries.Count > 0));
		string[] local = Rows(list);
		Assert.Equal("19 p19", local[0]);
		Assert.Equal("28 me*", local[9]);
		Assert.Equal(13, local.Length);

		Show(list, true);
		string[] top = Rows(list);
		Assert.Equal(26, top.Length);
		Assert.Equal("1 p1", top[0]);
		Assert.Equal("28 me*", top[25]);
	}

	[Fact]
	public void FriendsFilterKeepsFriendsAndThePlayer()
	{
		TestHost.Fresh();
		Seed("ann", 900);
		Seed("bob", 800);
		Seed("cid", 700);
		Register("me", "me", "me");
		RecordManager.sharedRecordManager.AddFriend(new FriendData("cid", "cid"), false);
		PlayerPrefs.SetInt("ShowFriends", 1);
		PlayerList list = Board();
		LeaderboardControl.sharedControl.SubmitScore(Record(750));
		Assert.True(TestHost.StepUntil(() => list.entries.Count > 0));
		Assert.Equal(new[] { "1 me*", "2 cid*" }, Rows(list));
	}

	[Fact]
	public void NameHeldByAnotherPlayerIsTaken()
	{
		TestHost.Fresh();
		Seed("ann", 900);
		// The Lockers menu with its message overlay up, as ConfirmName leaves them.
		SceneKit.Add<MenuControl>("MenuControl").enabled = false;
		Transform menus = SceneKit.Obj("Menus").transform;
		LockersMenu lockers = SceneKit.Add<LockersMenu>("Lockers", menus);
		MessageMenu message = SceneKit.Add<MessageMenu>("Message", menus);
		message.messageText = SceneKit.Label(message.transform, "Text");
		message.messageText.gameObject.AddComponent<CanvasGroup>();
		message.loadingBar = SceneKit.Add<LoadingBar>("LoadingBar", message.transform);
		message.loadingBar.gameObject.AddComponent<CanvasGroup>();
		message.loadingBar.loadingImages = new Image[0];
		message.confirmButton = SceneKit.Btn(message.transform, "Confirm");
		MenuControl.sharedMenu.LoadMenus();
		MenuControl.sharedMenu.currentMenu = lockers;
		message.gameObject.SetActive(true);
		PlayerPrefs.SetString("UserID", "me");
		LeaderboardControl.sharedControl.CheckName("ANN");
		Assert.True(TestHost.StepUntil(() => message.messageText.text == "Name taken\ntry another!"));
		Assert.Equal("", PlayerPrefs.GetString("Name"));
	}

	[Fact]
	public void EmptyBoardSaysNoScores()
	{
		TestHost.Fresh();
		PlayerPrefs.SetString("UserID", "me");
		PlayerList list = Board();
		Show(list, false);
		Assert.Equal("No Scores\nPosted", list.errorText.text);
	}

	[Fact]
	public void ScorePostedWhileServerIsDownIsKeptAndSyncedLater()
	{
		TestHost.Fresh();
		Seed("me", 0);
		PlayerPrefs.SetString("UserID", "me");
		PlayerPrefs.SetString("Name", "me");
		PlayerList list = Board();
		TestHost.Server.Stop();
		try
		{
			LeaderboardControl.sharedControl.SubmitScore(Record(640));
			Assert.True(TestHost.StepUntil(() => list.errorText.text != ""));
			Assert.StartsWith("Error", list.errorText.text);
			Assert.Equal(640, RecordManager.sharedRecordManager.unsavedRecords.Cast<OnlineRecord>().Single().total);
		}
		finally
		{
			TestHost.Server.Start();
		}
		LeaderboardControl.sharedControl.CheckSync();
		Assert.True(TestHost.StepUntil(() => RecordManager.sharedRecordManager.unsavedRecords.Count == 0));
		Show(list, false);
		Assert.Equal(new[] { "1 me*" }, Rows(list));
		Assert.Equal("640", list.entries.Cast<Leader>().Single().scoreText.text);
	}
}
