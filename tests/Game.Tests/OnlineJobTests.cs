/*
 * Drives the game's online features end to end through scripted taps, typing and waits, and checks
 * the results against both the screen and the test server's PHP endpoints. Each test starts from
 * `TestHost.Fresh`, then moves through the same chain of helpers: `Boot` to the intro, `Lockers`
 * or `Registered` for the name, `PlayRound` for one arcade round, and `ToMenus` back to the main
 * menu. Server outages are staged by stopping and starting `TestHost.Server` between steps. The
 * `Reconnecting` list swaps into `RecordManager`'s unsaved queue so that the server comes back in
 * the middle of a sync.
 */
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// The online jobs (Lockers, results, leaderboards, settings, sync), played through the start's commands.
public class OnlineJobTests
{
	/// <summary>
	/// Sends a blocking GET to the test server on loopback and returns the response body as text.
	/// `.Result` waits for the answer, so every check against the server sees its state at that
	/// moment.
	/// </summary>
	static string Php(string file, string query)
	{
		using HttpClient http = new HttpClient();
		return http.GetStringAsync("http://127.0.0.1:" + TestHost.Server.Port + "/" + file + "?" + query).Result;
	}

	// Another player on arcade round 1: registered name and a best total.
	static void Seed(string id, int total)
	{
		// The name matches the id, so the seeded player's row reads as that id on any board.
		Php("RegisterUser.php", "userID=" + id + "&name=" + id);
		Php("AddScore.php", "userID=" + id + "&total=" + total + "&medal=3&mode=0&level=0");
	}

	/// <summary>
	/// The current player's id, as stored in PlayerPrefs; every server query about "me" is keyed on
	/// it.
	/// </summary>
	static string Me => PlayerPrefs.GetString("UserID");

	static PlayerList List(string menu) => SceneKit.FindPath("Menus/" + menu + "/Leaderboard").GetComponent<PlayerList>();

	/// <summary>
	/// Writes each board row as "rank name", with "*" added when the row's highlight is on, so a
	/// whole board can be compared with an array such as "1 ann", "2 skater*".
	/// </summary>
	static string[] Rows(PlayerList list) => list.entries.Cast<Leader>()
		.Select(l => l.rankText.text + " " + l.nameText.text + (l.highlightImage.enabled ? "*" : "")).ToArray();

	/// <summary>
	/// A board counts as loaded once it has rows or shows an error text, so this also ends the wait
	/// for failed or empty loads.
	/// </summary>
	static bool Loaded(PlayerList list) => list.entries.Count > 0 || list.errorText.text != "";

	// Records to sync while the server is down: the first upload reaches a listener that answers
	// it with an error, and the server is back by the time the last one is read.
	class Reconnecting : System.Collections.ArrayList
	{
		/// <summary>
		/// Stands on the server's port while the server is stopped, so an upload connects and gets
		/// an HTTP error instead of a refused connection; it is null when no such listener is open.
		/// </summary>
		System.Net.Sockets.TcpListener refusing;

		public override object this[int index]
		{
			get
			{
				if (index == 0 && refusing == null && !TestHost.Server.Running)
				{
					refusing = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, TestHost.Server.Port);
					refusing.Start();
				}
				// `AcceptTcpClient` blocks until a client connects, so the last element is only
				// handed back after one connection has been answered with 503.
				if (index == Count - 1 && refusing != null)
				{
					using (System.Net.Sockets.TcpClient upload = refusing.AcceptTcpClient())
					{
						System.IO.StreamReader request = new System.IO.StreamReader(upload.GetStream());
						// Reads request lines up to the blank line that ends the HTTP headers; the
						// reply is sent only after that point.
						while (request.ReadLine() != "") { }
						byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 503 Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
						upload.GetStream().Write(answer, 0, answer.Length);
					}
					// The listener must release the port before the real server can start on it
					// again.
					refusing.Stop();
					refusing = null;
					TestHost.Server.Start();
				}
				return base[index];
			}
			set { base[index] = value; }
		}
	}

	// The start: splash, intro skipped.
	static void Boot()
	{
		MenuScene.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Run(0.1f);
		// `StepUntil` keeps stepping the engine until the condition holds and returns false if it
		// never does, so each `Assert.True` around it fails the test on a timeout.
		Assert.True(TestHost.StepUntil(() => At("Intro")));
		// Two touches in the middle of a 1280x720 screen skip the intro.
		Do("touch 640 360", "touch 640 360");
	}

	// First run: the Lockers, the name typed and confirmed.
	static void Lockers(string name)
	{
		Boot();
		// The Lockers appear only when no name has been saved yet, so this helper expects fresh
		// data.
		Assert.True(TestHost.StepUntil(() => At("Lockers")));
		Do("type Menus/Lockers/Name " + name, "tap Menus/Lockers/Confirm");
	}

	static void Registered(string name)
	{
		Lockers(name);
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Registered!"));
		Do("tap Menus/Message/Confirm");
		Assert.True(TestHost.StepUntil(() => At("Main")));
	}

	// Arcade round 1 from the main menu: one shot, then the clock runs out.
	static ResultMenu PlayRound()
	{
		Do("tap Menus/Main/Arcade");
		Assert.True(TestHost.StepUntil(() => At("Rounds")));
		// The pause gives the round select time to settle before the Play button is tapped.
		Do("wait 2", "tap Menus/Rounds/Play");
		Assert.True(TestHost.StepUntil(() => At("Game")));
		// After seven seconds the joystick is pressed to aim and the touch fires the one shot. The
		// round then runs until its clock ends.
		Do("wait 7", "press Menus/Game/Controls/Joystick -15 110", "wait 0.5", "touch 320 360");
		Assert.True(TestHost.StepUntil(() => At("ResultSingle"), 300));
		return (ResultMenu)MenuControl.sharedMenu.currentMenu;
	}

	// Results -> Menu: the loading screen, the intro once more (its first return), the main menu.
	static void ToMenus()
	{
		ResultMenu results = (ResultMenu)MenuControl.sharedMenu.currentMenu;
		// The Menu tap is made only once the result buttons can be used, since taps on the group
		// before that have nothing to act on.
		Assert.True(TestHost.StepUntil(() => results.buttonGroup.interactable));
		Do("tap Menus/ResultSingle/Buttons/Menu");
		Assert.True(TestHost.StepUntil(() => At("Intro")));
		Do("touch 640 360", "touch 640 360");
		Assert.True(TestHost.StepUntil(() => At("Main")));
	}

	[Fact]
	public void LockersRegistersANewName()
	{
		TestHost.Fresh();
		Lockers("Rookie");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Registered!"));
		// The name "Rookie" is typed but saved as "rookie", so names are stored in lower case.
		Assert.Equal("rookie", PlayerPrefs.GetString("Name"));
		Assert.Equal("registered", Php("CheckRegistered.php", "userID=" + Me));
		Do("tap Menus/Message/Confirm");
		Assert.True(TestHost.StepUntil(() => At("Main")));
	}

	[Fact]
	public void LockersRefusesANameTakenByAnotherPlayer()
	{
		TestHost.Fresh();
		Php("RegisterUser.php", "userID=ann&name=ann");
		// "Ann" is refused even though "ann" was registered, matching the lower-casing seen when a
		// new name is stored.
		Lockers("Ann");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Name taken\ntry another!"));
		Assert.Equal("", PlayerPrefs.GetString("Name"));
		Assert.Equal("unregistered", Php("CheckRegistered.php", "userID=" + Me));
		Assert.True(At("Lockers"));
	}

	[Fact]
	public void LockersAsksForAName()
	{
		TestHost.Fresh();
		Lockers("");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Please Enter A Name"));
		// After the message's four seconds the player is still on the Lockers and not registered.
		Do("wait 4");
		Assert.True(At("Lockers"));
		Assert.Equal("unregistered", Php("CheckRegistered.php", "userID=" + Me));
	}

	[Fact]
	public void LockersWithTheServerDownSaysSoAndTheFirstPostedScoreRegisters()
	{
		TestHost.Fresh();
		Boot();
		Assert.True(TestHost.StepUntil(() => At("Lockers")));
		// The server is stopped only after the Lockers are shown, so the boot itself is not
		// affected.
		TestHost.Server.Stop();
		Do("type Menus/Lockers/Name rookie", "tap Menus/Lockers/Confirm");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text").StartsWith("Error checking name")));
		// The server is back before the confirm, yet the player still reaches Main unregistered:
		// the name check is not retried on the way out.
		TestHost.Server.Start();
		Do("wait 1", "tap Menus/Message/Confirm");
		Assert.True(TestHost.StepUntil(() => At("Main")));
		Assert.Equal("unregistered", Php("CheckRegistered.php", "userID=" + Me));
		// The name kept on leaving the Lockers is registered when the round's score goes up.
		ResultMenu results = PlayRound();
		Assert.True(TestHost.StepUntil(() => Php("GetPlayerRecords.php", "userID=" + Me) != ""));
		// The row reads mode, level and total, which fits mode 0 and level 0 as used for arcade
		// round 1 in `Seed`.
		Assert.Equal("0\t0\t" + results.total + "\n", Php("GetPlayerRecords.php", "userID=" + Me));
		Assert.Equal("registered", Php("CheckRegistered.php", "userID=" + Me));
		Assert.Equal("rookie", PlayerPrefs.GetString("Name"));
	}

	[Fact]
	public void RoundScoreIsPostedAndListedWithThePlayer()
	{
		TestHost.Fresh();
		Seed("ann", 100000);
		Registered("skater");
		ResultMenu results = PlayRound();
		PlayerList list = List("ResultSingle");
		Assert.True(TestHost.StepUntil(() => Loaded(list)));
		Assert.True(results.total > 0);
		// Each TopScores line is name, total and medal, best first: ann's seeded 100000 sits above
		// the played round.
		Assert.Equal("ann\t100000\t3\nskater\t" + results.total + "\t" + results.record.medal + "\n", Php("TopScores.php", "userID=" + Me + "&mode=0&level=0"));
		Assert.Equal(new[] { "1 ann", "2 skater*" }, Rows(list));
		// A score posted successfully leaves nothing queued for a later sync.
		Assert.Empty(RecordManager.sharedRecordManager.unsavedRecords);
	}

	[Fact]
	public void ScoreKeptWhileTheServerIsDownIsPostedByTheSyncButton()
	{
		TestHost.Fresh();
		Registered("skater");
		TestHost.Server.Stop();
		ResultMenu results = PlayRound();
		Assert.True(TestHost.StepUntil(() => RecordManager.sharedRecordManager.unsavedRecords.Count == 1));
		Assert.StartsWith("Error", List("ResultSingle").errorText.text);
		TestHost.Server.Start();
		ToMenus();
		Do("tap Menus/Main/Arcade", "wait 2");
		// Opening the round select does not post the queued record by itself; only Sync or a boot
		// does.
		Assert.Single(RecordManager.sharedRecordManager.unsavedRecords);
		// The connection comes back during a sync, after the first upload failed: the sync says so
		// and keeps the records (the second an older, lower score of the same round).
		TestHost.Server.Stop();
		OnlineRecord kept = (OnlineRecord)RecordManager.sharedRecordManager.unsavedRecords[0];
		// The second record has a total of 1, which is lower than the round's score, so after the
		// sync the server keeps the played total as the best.
		RecordManager.sharedRecordManager.unsavedRecords = new Reconnecting { kept, new OnlineRecord { userID = Me, total = 1, medal = 3 } };
		Do("tap Menus/Rounds/Sync");
		// The first sync hits the 503 listener. Both records stay queued, and by the time the last
		// one is read the real server is running again.
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Error syncing data"));
		Assert.Equal(2, RecordManager.sharedRecordManager.unsavedRecords.Count);
		Do("wait 1", "tap Menus/Message/Confirm");
		// The second sync reaches the real server and empties the queue.
		Do("tap Menus/Rounds/Sync");
		Assert.True(TestHost.StepUntil(() => RecordManager.sharedRecordManager.unsavedRecords.Count == 0));
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.overlays.Count == 0));
		// The grid is rebuilt once and the board lists the score just posted.
		PlayerList list = List("Rounds");
		Assert.True(TestHost.StepUntil(() => Loaded(list) && list.entries.Count == 1));
		Assert.Equal(new[] { "1 skater*" }, Rows(list));
		// Exactly one "Arcade01" label in the round grid shows that the grid was not rebuilt
		// twice.
		Assert.Single(SceneKit.FindPath("Menus/Rounds/Viewer/Content").GetComponentsInChildren<Text>(), t => t.text == "Arcade01");
		Assert.Equal("1", Php("GetRank.php", "userID=" + Me + "&mode=0&level=0"));
		Assert.Equal("0\t0\t" + results.total + "\n", Php("GetPlayerRecords.php", "userID=" + Me));
	}

	[Fact]
	public void BootPostsTheUnsavedRecords()
	{
		// `Fresh` returns the data folder; handing it to `UseDataFolder` later lets the next boot
		// read the same saved queue.
		string dir = TestHost.Fresh();
		Registered("skater");
		TestHost.Server.Stop();
		ResultMenu results = PlayRound();
		Assert.True(TestHost.StepUntil(() => RecordManager.sharedRecordManager.unsavedRecords.Count == 1));
		TestHost.Server.Start();
		TestHost.UseDataFolder(dir);
		Boot();
		Assert.True(TestHost.StepUntil(() => At("Main")));
		Assert.Empty(RecordManager.sharedRecordManager.unsavedRecords);
		Assert.Equal("0\t0\t" + results.total + "\n", Php("GetPlayerRecords.php", "userID=" + Me));
	}

	[Fact]
	public void RoundSelectShowsLocalAndTopListsAndFiltersFriends()
	{
		TestHost.Fresh();
		// Seeds p1 to p30 with totals from 9999 down to 9970, so p1 ranks first and p30 ranks
		// thirtieth.
		for (int i = 1; i <= 30; i++) Seed("p" + i, 10000 - i);
		Registered("me");
		Php("AddScore.php", "userID=" + Me + "&total=5&medal=3&mode=0&level=0");
		RecordManager.sharedRecordManager.AddFriend(new FriendData("p5", "p5"), true);
		Do("tap Menus/Main/Arcade");
		PlayerList list = List("Rounds");
		Assert.True(TestHost.StepUntil(() => Loaded(list)));
		string[] local = Rows(list);
		// With a total of 5 the player ranks 31st. The local view shows the ten rows from rank 22
		// to 31, ending on the player.
		Assert.Equal("22 p22", local[0]);
		Assert.Equal("31 me*", local.Last());
		Do("wait 1", "tap Menus/Rounds/Leaderboard/Options/Viewport/Toggles/TopToggle");
		Assert.True(TestHost.StepUntil(() => Loaded(list) && Rows(list)[0] == "1 p1"));
		// The first 25, then the player ranked below them.
		Assert.Equal(26, list.entries.Count);
		Assert.Equal("31 me*", Rows(list).Last());
		Do("wait 1", "tap Menus/Rounds/Leaderboard/Options/Viewport/Toggles/FriendsToggle");
		Assert.True(TestHost.StepUntil(() => Loaded(list) && list.entries.Count == 2));
		// The friends view ranks only the player and friend p5, and the friend's row is
		// highlighted as well.
		Assert.Equal(new[] { "1 p5*", "2 me*" }, Rows(list));
		Assert.Equal(1, PlayerPrefs.GetInt("ShowFriends"));
		// A list without a button group reloads from its toggle; six rows with the player on top
		// rest at the top.
		Php("AddScore.php", "userID=" + Me + "&total=20000&medal=3&mode=0&level=0");
		for (int i = 1; i <= 4; i++) RecordManager.sharedRecordManager.AddFriend(new FriendData("p" + i, "p" + i), true);
		// Dropping the button group makes the list reload straight from the toggle.
		list.buttons = null;
		Do("wait 1", "tap Menus/Rounds/Leaderboard/Options/Viewport/Toggles/TopToggle");
		// With the new best of 20000 and five friends (p1 to p5), the six rows are the player and
		// those friends, so the friends filter still applies.
		Assert.True(TestHost.StepUntil(() => Loaded(list) && list.entries.Count == 6));
		Assert.Equal("1 me*", Rows(list)[0]);
		// For a ScrollRect, a normalized vertical position of 1 means the view rests at the top.
		Assert.Equal(1f, list.transform.Find("Entries").GetComponent<ScrollRect>().verticalNormalizedPosition);
		// A row shown with online data and then offline data shows its medal again.
		Leader row = (Leader)list.entries[0];
		row.Initialize(new LeaderData(0, 1, "me", 5) { online = true });
		row.Initialize(new LeaderData(0, 1, "me", 5));
		Assert.True(row.medalImage.enabled);
	}

	[Fact]
	public void EmptyBoardSaysNoScoresAndTheOptionsBarStaysFolded()
	{
		TestHost.Fresh();
		Registered("me");
		Do("tap Menus/Main/Arcade");
		PlayerList list = List("Rounds");
		Assert.True(TestHost.StepUntil(() => Loaded(list)));
		// The error text doubles as the empty-board message, which is why `Loaded` treats text as
		// done.
		Assert.Equal("No Scores\nPosted", list.errorText.text);
		Do("wait 1", "tap Menus/Rounds/Leaderboard/Arrow", "wait 1");
		// On an empty board the arrow leaves the options bar at zero height and its viewport not
		// interactable.
		Assert.Equal(0, list.optionsRect.sizeDelta.y);
		Assert.False(list.optionsRect.Find("Viewport").GetComponent<CanvasGroup>().interactable);
		Do("tap Menus/SideBar/Main", "wait 2", "tap Menus/Main/Trials");
		Assert.True(TestHost.StepUntil(() => At("Rounds") && Loaded(list)));
		Do("wait 1");
		// After the move to Trials the bar is still folded on arrival; the next arrow tap opens it
		// to 40.
		Assert.Equal(0, list.optionsRect.sizeDelta.y);
		Do("tap Menus/Rounds/Leaderboard/Arrow", "wait 1");
		Assert.Equal(40, list.optionsRect.sizeDelta.y);
	}

	[Fact]
	public void ClearDataWipesServerScoresAndLocalRecords()
	{
		string dir = TestHost.Fresh();
		Registered("skater");
		PlayRound();
		Assert.True(TestHost.StepUntil(() => Php("GetPlayerRecords.php", "userID=" + Me) != ""));
		ToMenus();
		Do("tap Menus/SideBar/Settings", "wait 1", "tap Menus/Settings/Clear", "wait 1", "tap Menus/ClearConfirm/Confirm");
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Data cleared!"));
		Assert.Equal("", Php("GetPlayerRecords.php", "userID=" + Me));
		Assert.Equal(0, RecordManager.sharedRecordManager.arcadeRecords[0].total);
		// A ClearData pref of 0 means no server clear is pending.
		Assert.Equal(0, PlayerPrefs.GetInt("ClearData"));

		// Cleared with the server down: the next boot, the server still down, gets past the splash
		// and the clear waits for a later one.
		TestHost.Server.Stop();
		Do("tap Menus/Message/Confirm", "tap Menus/Settings/Clear", "wait 1", "tap Menus/ClearConfirm/Confirm");
		// While the server is down the message first reads "Clearing Data", then "Data cleared!"
		// once the local part is done.
		Assert.Equal("Clearing Data", Text("Menus/Message/Text"));
		Assert.True(TestHost.StepUntil(() => Text("Menus/Message/Text") == "Data cleared!"));
		TestHost.UseDataFolder(dir);
		Boot();
		Assert.True(TestHost.StepUntil(() => At("Main")));
		// The pending server clear survives the reboot as ClearData = 1, and the boot still
		// reaches Main without the server.
		Assert.Equal(1, PlayerPrefs.GetInt("ClearData"));
		TestHost.Server.Start();
		// The round select's Sync does the waiting clear and closes its message.
		Do("tap Menus/Main/Arcade", "wait 2", "tap Menus/Rounds/Sync");
		Assert.True(TestHost.StepUntil(() => MenuControl.sharedMenu.overlays.Count == 0));
		// Sync performed the pending clear and reset the flag to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("ClearData"));
	}
}
