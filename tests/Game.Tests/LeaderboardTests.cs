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
}
