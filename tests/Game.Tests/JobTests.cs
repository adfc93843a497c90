/*
 * Drives the single-player game end to end through TestHost's text commands (touch, tap, type,
 * press, scroll, wait) and checks the menus, prefs, records and Control state that follow. Do,
 * Current and Text come from the using static TestHost; Current names the menu in front. Each test
 * begins from a folder made by TestHost.Fresh. The helpers stack: Start loads the Menu scene up to
 * the Intro, ToMain goes on through the lockers to Main, ToRound picks a mode and enters its first
 * round, and Play keeps shooting until a condition holds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

/// <summary>The single-player jobs, played through the start's scenes and commands as a player would.</summary>
public class JobTests
{
	static RecordManager Records => RecordManager.sharedRecordManager;
	static Control Game => UnityEngine.Object.FindObjectOfType<Control>();
	/// <summary>
	/// True while an open overlay of the shared menu has this name; the m check passes over
	/// destroyed entries, which Unity's bool conversion makes false.
	/// </summary>
	static bool Overlay(string name) => MenuControl.sharedMenu.overlays.Cast<Menu>().Any(m => m && m.name == name);
	static GameObject Find(string path) => SceneKit.FindPath(path);

	static void Reach(string menu, float seconds = 30)
	{
		// StepUntil advances the engine until the condition holds or the seconds run out, and
		// gives false then; the message names both the wanted and the actual menu.
		Assert.True(TestHost.StepUntil(() => Current == menu, seconds), "expected " + menu + ", at " + Current);
		// Past the transitions (a menu re-entered while its leave fade still runs would be hidden again).
		EngineHost.Run(0.5f);
	}

	static void Start(string dir)
	{
		// The data folder is chosen before the Menu scene loads, because the boot already reads
		// and writes prefs (the boot test checks them).
		TestHost.UseDataFolder(dir);
		MenuScene.Register();
		SceneManager.LoadScene("Menu");
		Reach("Intro");
	}

	// First boot, the intro skipped, a name registered in the lockers: the main menu.
	static string ToMain()
	{
		// The folder is returned for a later Start on the same data; the callers here ignore it.
		string dir = TestHost.Fresh();
		Start(dir);
		// 640, 360 is the centre of the stub screen's 1280 by 720.
		Do("touch 640 360", "touch 640 360");
		Reach("Lockers");
		// The wait 3 gives the confirmation message time to appear before its Confirm is tapped.
		Do("type Menus/Lockers/Name skater", "tap Menus/Lockers/Confirm", "wait 3", "tap Menus/Message/Confirm");
		Reach("Main");
		return dir;
	}

	static void ToRound(string mode)
	{
		ToMain();
		// mode is the button's name under Menus/Main, such as Arcade or Trials; the wait 1 lets
		// the round tiles build (one per 0.05 s, as the grid test shows) before Play.
		Do("tap Menus/Main/" + mode);
		Reach("Rounds");
		Do("wait 1", "tap Menus/Rounds/Play");
		Reach("Game");
	}

	// Aims the joystick at a spot (world offset from the net centre) and taps the left half to shoot.
	static void Shoot(float x, float y)
	{
		// The press lands at 25 + 40x, 80 + 66.7y on the joystick: x 0.75, y 0 gives 55.0 80.0.
		// Invariant formatting keeps the decimal a dot in any culture. 320, 360 is the middle of
		// the screen's left half; the waits give time to aim and then for the shot.
		Do(FormattableString.Invariant($"press Menus/Game/Controls/Joystick {25 + 40 * x:F1} {80 + 66.7f * y:F1}"), "wait 0.4", "touch 320 360", "wait 0.5");
	}

	// Shoots the next standing target (sequence order, no hazards or minus bonuses), past the goalie when none.
	static void Play(Func<bool> done, float seconds = 120)
	{
		// t grows by 0.2 per pass whatever the pass runs (a shot runs 0.9 s), so seconds caps the
		// passes rather than the game time.
		for (float t = 0; !done(); t += 0.2f)
		{
			Assert.True(t < seconds, "still playing, at " + Current);
			Control c = Game;
			Target next = c.activeTargets.Cast<Target>().Where(x => x && !x.hit && !x.hazardous && x.timeBonus >= 0 && x.gameObject.activeInHierarchy)
				.OrderBy(x => x.priority).FirstOrDefault();
			// The aim is 0.75 below the target: one at (0.5, 1.5) gives a press at 45.0 130.0.
			// With no target standing, the puck is still shot past a goalie or in the tutorial;
			// otherwise the game just runs 0.2 s.
			if (c.player.puck != null && next)
				Shoot(next.transform.position.x, next.transform.position.y - 0.75f);
			else if (c.player.puck != null && (c.activeGoalie || c.gameType == Control.GameType.TUTORIAL))
				Shoot(0.75f, 0);
			else
				EngineHost.Run(0.2f);
		}
	}

	[Fact]
	public void BootShowsSplashIntroThenLockersAndLaterMain()
	{
		string dir = TestHost.Fresh();
		MenuScene.Register();
		// Another script reads sharedMenu before MenuControl's Start: the one controller stays.
		EngineHost.RegisterScene("Menu", 0, () => { MenuScene.BuildMenu(); _ = MenuControl.sharedMenu; });
		SceneManager.LoadScene("Menu");
		// Half a second in, the Loading menu shows its logo before the intro.
		EngineHost.Run(0.5f);
		Assert.Equal("Loading", Current);
		Assert.True(Find("MenuControl/Loading/Logo").GetComponent<Image>().enabled);
		Reach("Intro");
		// Records and prefs set up at boot.
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("UserID"));
		Assert.Equal(1, PlayerPrefs.GetInt("SFX"));
		Do("touch 640 360", "touch 640 360");
		Reach("Lockers");
		Do("type Menus/Lockers/Name skater", "tap Menus/Lockers/Confirm", "wait 3", "tap Menus/Message/Confirm");
		Reach("Main");
		EngineHost.Run(1);

		// A second boot on the same folder, with the name already saved, goes from the intro
		// straight to Main without the lockers.
		Start(dir);
		Do("touch 640 360", "touch 640 360");
		Reach("Main");
	}

	[Fact]
	public void MainMenuAndSideBarReachTheirMenusAndKeepVersusBehindTheLiteCheck()
	{
		ToMain();
		RoundsMenu rounds = Find("Menus/Rounds").GetComponent<RoundsMenu>();
		Do("tap Menus/Main/Trials");
		Reach("Rounds");
		Assert.Equal("Trial", rounds.roundType);
		Do("tap Menus/SideBar/Play");
		Reach("Play");
		Do("tap Menus/Play/Arcade");
		Reach("Rounds");
		Assert.Equal("Arcade", rounds.roundType);
		Do("tap Menus/SideBar/Lockers");
		Reach("Lockers");
		Do("tap Menus/Lockers/Cancel");
		Reach("Main");

		// This build is the lite one: the FullGame button shows, and both Versus and Notifications
		// open the LiteUpgrade overlay.
		Assert.True(Find("Menus/Main/FullGame").activeSelf);
		Do("tap Menus/Main/Versus");
		Assert.True(Overlay("LiteUpgrade"));
		Do("tap Menus/LiteUpgrade/Close", "tap Menus/SideBar/Notifications");
		Assert.True(Overlay("LiteUpgrade"));
		Do("tap Menus/LiteUpgrade/Close");
		Assert.False(Overlay("LiteUpgrade"));
		Assert.Equal("Main", Current);
	}

	[Fact]
	public void RoundSelectShowsLocksBestTotalsAndThresholds()
	{
		ToMain();
		// arcadeMedals[0] holds the first arcade round's thresholds, gold at 0 and bronze at 2 as
		// the labels below show; a total of medals[1] earns a medal.
		int[] medals = Records.arcadeMedals[0];
		var best = new RoundRecord(Control.GameType.ARCADE, 0, 0, 0, medals[1]);
		best.CalculateMedal();
		Records.SaveRecord(best);
		Do("tap Menus/Main/Arcade");
		Reach("Rounds");
		Do("wait 1");
		RoundOption first = Find("Menus/Rounds/Viewer/Content/Arcade01").GetComponent<RoundOption>();
		Assert.False(first.locked);
		// n0 groups thousands in the current culture, so 12345 shows as 12,345 under en-US.
		Assert.Equal(string.Format("{0:n0}", medals[1]), first.score.text);
		Assert.True(first.medal.enabled);
		// Saving the first round's record unlocks the second only; the third stays locked.
		Assert.False(Find("Menus/Rounds/Viewer/Content/Arcade02").GetComponent<RoundOption>().locked);
		Assert.True(Find("Menus/Rounds/Viewer/Content/Arcade03").GetComponent<RoundOption>().locked);
		// Two rows only: the view rests at the top.
		RoundViewer viewer = Find("Menus/Rounds/Viewer").GetComponent<RoundViewer>();
		Assert.Equal(1f, viewer.scroll.verticalNormalizedPosition);
		// A tile given no record says so and stays locked.
		RoundOption spare = UnityEngine.Object.Instantiate(viewer.roundOptionRef).GetComponent<RoundOption>();
		spare.Initialize("arcade_01", null);
		Assert.Equal("Error", spare.score.text);
		Assert.True(spare.locked);

		Do("tap Menus/Rounds/Viewer/Content/Arcade01");
		Assert.True(first.selected);
		Assert.Equal(medals[0].ToString(), Text("Menus/Rounds/Gold"));
		Assert.Equal(medals[2].ToString(), Text("Menus/Rounds/Bronze"));
		Do("tap Menus/Rounds/Play");
		Reach("Game");
		// Pref keys are lower case with two digits counting from 1, while roundIndex counts from
		// 0.
		Assert.Equal("arcade_01", PlayerPrefs.GetString("Round"));
		Assert.Equal(0, Round.current.roundIndex);
		Assert.Equal(Control.GameType.ARCADE, Game.gameType);
	}

	[Fact]
	public void LiteRoundSelectPromptsTheUpgradePastTheTwentiethRound()
	{
		ToMain();
		Do("tap Menus/SideBar/Settings", "tap Menus/Settings/UnlockAll", "wait 1", "tap Menus/Message/Confirm", "tap Menus/Settings/Back");
		Reach("Main");
		Do("tap Menus/Main/Trials");
		Reach("Rounds");
		Do("scroll Menus/Rounds/Viewer 0", "wait 2", "tap Menus/Rounds/Viewer/Content/Trial21");
		Assert.True(Overlay("LiteUpgrade"));
		// In lite, tapping Trial21 opens the upgrade and leaves currentOption off 20, the index
		// Trial21 would take.
		Assert.NotEqual(20, Find("Menus/Rounds").GetComponent<RoundsMenu>().currentOption);
		// Scrolled away and at once back: each round of the rows in view has one tile.
		Do("tap Menus/LiteUpgrade/Close", "scroll Menus/Rounds/Viewer 1", "wait 3", "scroll Menus/Rounds/Viewer 0", "wait 0.5", "scroll Menus/Rounds/Viewer 1", "wait 3");
		Transform content = Find("Menus/Rounds/Viewer/Content").transform;
		// Range(1, 10) gives Trial01 to Trial10; the sorted compare fails on a missing or doubled
		// tile.
		Assert.Equal(Enumerable.Range(1, 10).Select(i => "Trial" + i.ToString("00")), content.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.StartsWith("Trial")).OrderBy(t => t));
		// A sync rebuilds the grid through one update chain: one tile at once, then one per 0.05 s.
		Find("Menus/Rounds").GetComponent<RoundsMenu>().SyncComplete();
		EngineHost.Step(0.06f);
		Assert.Equal(2, content.childCount);
	}

	[Fact]
	public void ArcadeRoundIsAimedShotAndPlayedToItsResults()
	{
		ToRound("Arcade");
		Assert.True(TestHost.StepUntil(() => Game.numTargetsUp > 0 && Game.player.puck != null, 15));
		int up = Game.numTargetsUp;
		// Playing until one fewer target stands means one was hit, so the score must be above
		// zero.
		Play(() => Game.numTargetsUp < up, 10);
		Assert.True(int.Parse(Text("Menus/Game/Score/Score")) > 0);
		Play(() => Current == "ResultSingle");
	}

	[Fact]
	public void ArcadeWaveLeftStandingCostsTwoPointsAndMovesOn()
	{
		ToRound("Arcade");
		Assert.True(TestHost.StepUntil(() => Game.numTargetsUp > 1 && Game.player.puck != null, 15));
		int up = Game.numTargetsUp;
		Play(() => Game.numTargetsUp < up, 10);
		int score = int.Parse(Text("Menus/Game/Score/Score"));
		// The wave label reads current/total; 2/5 means the first wave has ended with targets
		// still standing.
		Assert.True(TestHost.StepUntil(() => Text("Menus/Game/Round/Wave/Text") == "2/5", 30));
		// The penalty never takes the score below 0: a score of 1 reads 0 afterwards.
		Assert.Equal(Math.Max(score - 2, 0).ToString(), Text("Menus/Game/Score/Score"));
	}

	[Fact]
	public void TrialRoundRunsItsTimeToTheResults()
	{
		ToRound("Trials");
		Assert.Equal(Control.GameType.TRIAL, Game.gameType);
		Assert.True(TestHost.StepUntil(() => Game.roundRunning, 15));
		// A trial must offer a time bonus target at some point of the round; it is checked on each
		// pass of Play.
		bool timeBonus = false;
		Play(() =>
		{
			timeBonus |= Game.activeTargets.Cast<Target>().Any(x => x && x.timeBonus > 0 && x.gameObject.activeInHierarchy);
			return Current == "ResultSingle";
		}, 40);
		Assert.True(timeBonus);
		// Results name the round Trial-01, while Next stores trial_02 as the pref.
		Assert.Equal("Trial-01", Text("Menus/ResultSingle/Round"));
		Assert.True(TestHost.StepUntil(() => Find("Menus/ResultSingle/Buttons").GetComponent<CanvasGroup>().interactable, 20));
		Do("tap Menus/ResultSingle/Buttons/Next");
		Reach("Game");
		Assert.Equal("trial_02", PlayerPrefs.GetString("Round"));
	}

	[Fact]
	public void VersusRoundOfOneSetBuildsItAndFreesTheTimeBonusSlot()
	{
		ToMain();
		MenuControl.sharedMenu.GetMenu("Play").GetComponent<PlayMenu>().PlayVS();
		Reach("Game");
		Assert.Equal(Control.GameType.VS, Game.gameType);
		// Keeps only the first target set; with one set already, Count - 1 is 0 and nothing is
		// removed.
		Round.current.targetSets.RemoveRange(1, Round.current.targetSets.Count - 1);
		Assert.True(TestHost.StepUntil(() => Game.numTargetsUp > 0, 15));
		// A hit time bonus frees its slot, so a later wave brings another.
		int bonuses = 0;
		bool shown = false;
		Play(() =>
		{
			bool now = Game.activeTargets.Cast<Target>().Any(x => x && x.timeBonus > 0 && !x.hit);
			// bonuses counts rising edges: a bonus standing now that was not standing on the pass
			// before.
			bonuses += now && !shown ? 1 : 0;
			shown = now;
			return bonuses == 2 || Current != "Game";
		}, 40);
		Assert.Equal(2, bonuses);
	}

	[Fact]
	public void ResultsSaveTheRecordReplayAndGoToTheNextRound()
	{
		ToRound("Arcade");
		Play(() => Current == "ResultSingle");
		Assert.True(TestHost.StepUntil(() => Find("Menus/ResultSingle/Buttons").GetComponent<CanvasGroup>().interactable, 20));
		RoundRecord saved = Records.arcadeRecords[0];
		Assert.True(saved.total > 0);
		// The stored medal matches GetMedal on the total against the round's thresholds, and the
		// result shows that medal's sprite.
		Assert.Equal(RoundRecord.GetMedal(saved.total, Records.arcadeMedals[0]), saved.medal);
		Assert.Equal(saved.total.ToString("n0"), Text("Menus/ResultSingle/Total"));
		ResultMenu result = Find("Menus/ResultSingle").GetComponent<ResultMenu>();
		Assert.Same(result.medals[saved.medal], result.medalImage.sprite);

		Do("tap Menus/ResultSingle/Buttons/Replay");
		Reach("Game");
		// Replay keeps round index 0; Next then moves to arcade_02, index 1.
		Assert.Equal(0, Round.current.roundIndex);
		Play(() => Current == "ResultSingle");
		Assert.True(TestHost.StepUntil(() => Find("Menus/ResultSingle/Buttons").GetComponent<CanvasGroup>().interactable, 20));
		Do("tap Menus/ResultSingle/Buttons/Next");
		Reach("Game");
		Assert.Equal("arcade_02", PlayerPrefs.GetString("Round"));
		Assert.Equal(1, Round.current.roundIndex);
		// No shot fired: nothing to show, and no Next.
		Reach("ResultSingle", 300);
		Assert.False(Find("Menus/ResultSingle/Buttons/Next").activeSelf);
	}

	[Fact]
	public void PauseStopsTimeAndForfeitEndsTheRound()
	{
		ToRound("Trials");
		Assert.True(TestHost.StepUntil(() => Game.roundRunning, 15));
		Do("tap Menus/Game/Controls/Pause", "wait 1");
		Assert.Equal("Pause", Current);
		// Paused, time stops: the round clock text stays the same across 2 s, and the pause menu's
		// Music button writes Music as 0.
		Assert.Equal(0f, Time.timeScale);
		string time = Text("Menus/Game/Round/Time");
		Do("wait 2", "tap Menus/Pause/Music");
		Assert.Equal(time, Text("Menus/Game/Round/Time"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Do("tap Menus/Pause/Forfeit");
		Reach("ResultForfeit");
		Do("wait 1");
		// Forfeit restores timeScale to 1 and leaves a total of 0 for the first trial.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, Records.trialRecords[0].total);
	}

	[Fact]
	public void SettingsToggleAudioUnlockAllShowCreditsAndStartTheTutorial()
	{
		ToMain();
		Do("tap Menus/SideBar/Settings");
		Reach("Settings");
		Do("tap Menus/Settings/SFX", "tap Menus/Settings/Music");
		// Each tap flips its pref: SFX off, Music off, then SFX on again.
		Assert.Equal(0, PlayerPrefs.GetInt("SFX"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Do("tap Menus/Settings/SFX");
		Assert.Equal(1, PlayerPrefs.GetInt("SFX"));

		ScrollRect credits = Find("Menus/Settings/Credits").GetComponent<ScrollRect>();
		Do("wait 3");
		// The credits scroll down from the top by themselves; a touch stops them where they are.
		Assert.True(credits.verticalNormalizedPosition < 1);
		Do("tap Menus/Settings/Credits/Touch");
		float held = credits.verticalNormalizedPosition;
		Do("wait 1");
		Assert.Equal(held, credits.verticalNormalizedPosition);

		Do("tap Menus/Settings/UnlockAll");
		// UnlockAll stores 12345 and confirms with the Message overlay; Tutorial then opens the
		// game in TUTORIAL mode.
		Assert.Equal(12345, PlayerPrefs.GetInt("UnlockAll"));
		Assert.True(Overlay("Message"));
		Do("tap Menus/Message/Confirm", "tap Menus/Settings/Tutorial");
		Reach("Game");
		Assert.True(Overlay("Tutorial"));
		Assert.Equal(Control.GameType.TUTORIAL, Game.gameType);
	}

	[Fact]
	public void TutorialRunsItsSlidesToTheTestRound()
	{
		ToMain();
		Do("tap Menus/SideBar/Play", "tap Menus/Play/Tutorial");
		Reach("Game");
		TutorialMenu tutorial = Find("Menus/Tutorial").GetComponent<TutorialMenu>();
		Assert.True(TestHost.StepUntil(() => tutorial.currentSlide == TutorialMenu.SlideType.WELCOME, 10));
		Do("touch 640 360");
		// The slides run in enum order from SHOOTING to TEST; each Go button is found by its
		// slide's name.
		for (var slide = TutorialMenu.SlideType.SHOOTING; slide <= TutorialMenu.SlideType.TEST; slide++)
		{
			Assert.True(TestHost.StepUntil(() => tutorial.currentSlide == slide, 20), "slide " + slide + ", at " + tutorial.currentSlide);
			// A tap while the panel still resizes throws in its handler: logged, the tutorial goes on.
			if (slide == TutorialMenu.SlideType.SHOOTING)
				Do("tap Menus/Tutorial/Panel/Shooting/Go");
			Do("wait 1", "tap Menus/Tutorial/Panel/" + tutorial.slides[(int)slide].name + "/Go");
			// A goalie left standing drops after 5 s.
			if (slide == TutorialMenu.SlideType.GOALIE1)
				Assert.True(TestHost.StepUntil(() => Game.goalie.up, 10) && TestHost.StepUntil(() => !Game.goalie.up, 6));
			// Once broken, a reinforced target scores 3 times the multiplier.
			int shown = -1;
			if (slide < TutorialMenu.SlideType.TEST)
				Play(() =>
				{
					// The comma is stripped before parsing; on the REINFORCED slide every gain
					// must be a multiple of 3.
					int now = int.Parse(Text("Menus/Game/Score/Score").Replace(",", ""));
					Assert.True(slide != TutorialMenu.SlideType.REINFORCED || shown < 0 || (now - shown) % 3 == 0, "scored " + (now - shown));
					shown = now;
					return tutorial.currentSlide != slide;
				}, 60);
		}
		Assert.Equal(1f, Time.timeScale);
		Play(() => Current == "ResultSingle", 40);
		Assert.Equal("tutorial", Text("Menus/ResultSingle/Round"));
		Assert.True(Find("Menus/ResultSingle/Message").activeSelf);
		Assert.True(TestHost.StepUntil(() => Find("Menus/ResultSingle/Buttons").GetComponent<CanvasGroup>().interactable, 20));
		// The tutorial's results show a message, and Replay starts a TRIAL with the Pause button
		// shown.
		Do("tap Menus/ResultSingle/Buttons/Replay");
		Reach("Game");
		Assert.Equal(Control.GameType.TRIAL, Game.gameType);
		Assert.True(Find("Menus/Game/Controls/Pause").activeSelf);
	}

	[Fact]
	public void LiteStopsAtTheTwentiethRound()
	{
		ToMain();
		Do("tap Menus/SideBar/Settings", "tap Menus/Settings/UnlockAll", "wait 1", "tap Menus/Message/Confirm", "tap Menus/Settings/Back");
		Reach("Main");
		Do("tap Menus/Main/Arcade");
		Reach("Rounds");
		// Arcade20 is round index 19; after its results the LiteUpgrade overlay opens, and Next
		// keeps the results up with arcade_20 still stored.
		Do("scroll Menus/Rounds/Viewer 0", "wait 2", "tap Menus/Rounds/Viewer/Content/Arcade20", "tap Menus/Rounds/Play");
		Reach("Game");
		Assert.Equal(19, Round.current.roundIndex);
		Play(() => Current == "ResultSingle", 240);
		Assert.True(TestHost.StepUntil(() => Overlay("LiteUpgrade"), 20));
		Do("tap Menus/LiteUpgrade/Close", "tap Menus/ResultSingle/Buttons/Next");
		Assert.True(Overlay("LiteUpgrade"));
		Assert.Equal("ResultSingle", Current);
		Assert.Equal("arcade_20", PlayerPrefs.GetString("Round"));
	}

	[Fact]
	public void ResultsMenuReturnsToTheRoundSelectOfItsMode()
	{
		ToRound("Trials");
		Do("tap Menus/Game/Controls/Pause", "wait 1", "tap Menus/Pause/Forfeit");
		Reach("ResultForfeit");
		// The first return shows the intro once more.
		Do("tap Menus/ResultForfeit/Menu");
		Reach("Intro");
		Do("touch 640 360", "touch 640 360");
		Reach("Main");
		Do("tap Menus/Main/Trials");
		Reach("Rounds");
		Do("wait 1", "tap Menus/Rounds/Play");
		Reach("Game");
		Do("tap Menus/Game/Controls/Pause", "wait 1", "tap Menus/Pause/Forfeit");
		Reach("ResultForfeit");
		Do("tap Menus/ResultForfeit/Menu");
		// The second return goes to the round select, set to the Trial rounds.
		Reach("Rounds");
		Assert.Equal("Trial", Find("Menus/Rounds").GetComponent<RoundsMenu>().roundType);
	}
}
