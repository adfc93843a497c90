/*
 * Runs one round of a target-shooting game with pucks, from loading the mode and round settings
 * out of PlayerPrefs to handing the final score to a result menu. LoadGame picks the mode,
 * pre-pools objects and calls RoundSetup. Update then advances a set of timers each frame
 * (countdown, round, next round, puck feed, target spawn), which in turn call RoundBegin, NextSet
 * and RoundEnd. The Spawn and Flip methods add pooled targets to activeTargets, CheckTargets and
 * EndSet remove them, and ScorePoint and ScoreTime update the score, multiplier and clock that the
 * UI text methods display.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Control : MonoBehaviour
{
	public Camera uiCamera;
	public Text multiplierText;
	/// <summary>
	/// UpdateScoreText reads the first three images as multiplier pips.
	/// </summary>
	public Image[] multiplierImages;
	/// <summary>
	/// Index 0 is the empty pip sprite and index 1 the filled one.
	/// </summary>
	public Sprite[] multiplierSprites;
	public Text scoreText;
	public Text messageText;
	public Text roundTimeText;
	public Image timerImage;
	public Text waveText;
	public Text titleText;
	/// <summary>
	/// Start sets ads[0] and then ads[1] whenever the array is not empty.
	/// </summary>
	public Ad[] ads;
	public Transform spawns;
	public GameObject puckRef;
	public Goalie goalie;
	
	public Transform targetSpawns;
	public Cloth net;
	/// <summary>
	/// FlipTarget adds each spawned Target here; CheckTargets removes hit ones and EndSet clears
	/// the list.
	/// </summary>
	private ArrayList _activeTargets = new ArrayList();
	public ArrayList activeTargets
	{
		get{ return _activeTargets; }
		set{ _activeTargets = value;}
	}
	/// <summary>
	/// Counts only targets that are neither time-bonus nor hazardous. Update treats zero as a
	/// cleared set, so hazards or time-bonus targets still standing never hold back the next set.
	/// </summary>
	public int numTargetsUp
	{
		get
		{
			int val = 0;
			foreach (Target target in activeTargets)
			{
				if (target.timeBonus == 0 && !target.hazardous)
					val++;
			}
			return val;
		}
	}
	
	public bool targetsUp
	{
		get
		{
			return activeTargets.Count > 0;
		}
	}
	private bool _activeGoalie;
	public bool activeGoalie
	{
		get{ return _activeGoalie; }
		set{ _activeGoalie = value;}
	}
	private Player _player;
	/// <summary>
	/// Found on first use and cached. It is searched for again if the cached object has been
	/// destroyed, because Unity's object null check treats it as false.
	/// </summary>
	public Player player
	{
		get 
		{
			if(!_player)
			{
				_player = FindObjectOfType(typeof(Player)) as Player;
			}
			return _player; 
		}
	}
	/// <summary>
	/// Spreads round progress over 0 to 1: roundIndex / (levelMax - 1). For example, with levelMax
	/// 10, round 0 gives 0 and round 9 gives 1. Test mode always returns 0. LoadGame sets levelMax
	/// only for Arcade and Trial.
	/// </summary>
	public float levelScale
	{
		get
		{
			if (test)
				return 0;
			else
				return ( Round.current.roundIndex / (levelMax * 1f - 1f));
		}
	}
	private int _levelMax;
	public int levelMax
	{
		get{return _levelMax;}
		set{_levelMax = value;}
	}
	private int score;
	private int subMultiplier;
	private bool test;
	private bool testForfeit;
	private float timeMusicLength;
	/// <summary>
	/// Trial and VS rounds use this as their full duration; RoundSetup copies it into
	/// roundTimer.time.
	/// </summary>
	public static float ROUND_TIME = 20f;
		
	private int pucksShot;
	private int pucksHit;
	private bool roundLost;
	private float bonus;
	
	/// <summary>
	/// The value -1 means no configuration has been used yet, so the first random pick in
	/// SpawnTargets is accepted without a reroll.
	/// </summary>
	private int prevTarget = -1;
	/// <summary>
	/// Holds the goalie last set by FlipGoalie. FlipRandomGoalieTarget uses it to find the spawn
	/// group for that goalie.
	/// </summary>
	private int prevGoalie = -1;
	
	public ReferenceLibrary references;
	
	private bool _roundSetup;
	public Transform targets;
	
	public enum GameType { ARCADE, TRIAL, VS, TUTORIAL}
	private GameType _gameType;
	
	/// <summary>
	/// Only one time-bonus target exists at a time. This is cleared when that target is hit,
	/// removed or reset by EndSet, which lets UpdateTimeBonus spawn another.
	/// </summary>
	private Target timeBonusTarget;
	/// <summary>
	/// This seed and setSeed are derived from the round index in RoundSetup. Each Trial or VS round
	/// therefore gets the same set order and bonus rolls every time it is played.
	/// </summary>
	private uint timeBonusSeed;
	private int _currentSet;
	private int prevSet;
	private uint setSeed;
	/// <summary>
	/// currentSetTime and prevSetTime hold this frame's and last frame's set time. UpdateTimeBonus
	/// uses the pair to catch the single frame that crosses 0.5 s.
	/// </summary>
	private float currentSetTime;
	private float prevSetTime;
	private bool forfeit;
	private SoundEffect timeMusicEffect;
	private GameRecord record;
	
	public Transform gameTransform;
	
	/// <summary>
	/// Stops the round clock and replaces its full duration. The text shows that full duration
	/// because stopped is true.
	/// </summary>
	public void SetRoundTime(float time){
		roundTimer.Stop();
		roundTimer.time = time;
		UpdateRoundTimeText(true);
	}
	public bool roundRunning
	{
		get
		{
			return roundTimer.running;
		}
	}
	public bool roundSetup
	{
		get
		{
			return _roundSetup;
		}
		set
		{
			_roundSetup = value;
		}
	}
	
	/// <summary>
	/// The multiplier runs from 1 to maxMultiplier. subMultiplier counts positive hits toward the
	/// next step, and three hits raise it.
	/// </summary>
	private int multiplier = 1;
	private int maxMultiplier = 3;
	/// <summary>
	/// The value -1 means idle. A positive value counts down in Update, and UpdateScoreText runs
	/// once when it expires.
	/// </summary>
	private float multiplierDelay = -1f;
	
	public GameType gameType
	{
		get{return _gameType;}
		set{_gameType = value;}
	}
	
	public int currentSet
	{
		get{return _currentSet;}
		set{_currentSet = value;}
	}
	
	/// <summary>
	/// RoundBegin sets this to 1 or 3 and uses it to pick which arena music effect to measure.
	/// </summary>
	private int timeMusic = 1;
	
	//timers
	private Timer roundTimer = new Timer(30f, false);
	/// <summary>
	/// Each timer is advanced in Update. Its Update result equals TimerStatus.COMPLETE on the
	/// finishing frame and is positive while it is still running.
	/// </summary>
	private Timer nextRoundTimer = new Timer(5f, false);
	private Timer countDown = new Timer(3f, false);
	/// <summary>
	/// Holds last frame's countdown time so the crossing below 2 s is acted on once.
	/// </summary>
	private float prevCountDown = -1f;
	private Timer feedTimer = new Timer(0.1f, false);
	private Timer targetSpawnTimer = new Timer(0.2f, false);
	private Timer noMorePucks = new Timer(2f, false);
	
	public void Awake(){
	}
	
	/// <summary>
	/// The Test flag is cleared as soon as it is read, so test mode applies only to this load.
	/// </summary>
	void Start(){
		if (PlayerPrefs.GetInt("Test") == 1)
		{
			PlayerPrefs.SetInt("Test",0);
			test = true;
		}
		if (ads.Length>0)
		{
			// The first ad gets a variety in 0..7. The second is rerolled up to five times while
			// it equals the first ad's variety, then used even if it still matches.
			int newVariety = UnityEngine.Random.Range(0,8);
			ads[0].SetAdVariety(newVariety);
			int attempts = 5;
			while (newVariety == ads[0].variety && attempts > 0)
			{
				newVariety = UnityEngine.Random.Range(0,8);
				attempts--;
			}
			ads[1].SetAdVariety(newVariety);
		}
	}
	
	public void LoadGame(){
		
		// Any unrecognised Mode string falls through the default label into Arcade.
		switch(PlayerPrefs.GetString("Mode"))
		{
		default:
		case "Arcade":
			gameType = GameType.ARCADE;
			Round.Load(PlayerPrefs.GetString("Round"));
			// levelMax is the number of cached rounds for the mode. levelScale uses it to turn the
			// round index into a 0..1 progress value.
			levelMax = Round.LoadFromCache("rounds", new string[]{"arcade"}).Length;
			break;
		case "Trial":
			gameType = GameType.TRIAL;
			Round.Load(PlayerPrefs.GetString("Round"));
			levelMax = Round.LoadFromCache("rounds", new string[]{"trial"}).Length;
			break;
		case "VS":
			gameType = GameType.VS;
			Round.Load(PlayerPrefs.GetString("Round"));
			break;
		case "Tutorial":
			gameType = GameType.TUTORIAL;
			Round.Load("tutorial");
			break;
		// Loads the named round as a tutorial, then rewrites Mode to Tutorial so the next load
		// runs the normal tutorial round.
		case "TutorialTest":
			gameType = GameType.TUTORIAL;
			Round.Load(PlayerPrefs.GetString("Round"));
			PlayerPrefs.SetString("Mode","Tutorial");
			break;
		}
		
		// Pools are cleared before pre-pooling so that objects from a previous round are not
		// reused.
		PoolManager.poolManager.Clear();
		PoolManager.PrePool<Target>(5,null,null);
		
		PoolManager.PrePool<ScoreEffect>(5,null,null);
		
		foreach (TargetSet ts in Round.current.targetSets)
		{
			
			if(ts.goalie >= 0)
			{
				Transform goaliePool = PoolManager.poolManager.GetPool("Goalie" + ts.goalie);
				// Several sets may share a goalie index. The childCount check pre-pools each
				// goalie prefab only once.
				if(goaliePool.childCount == 0)
				{
					PoolManager.PrePool<GoalieCollision>(1,
						PoolManager.poolManager.GetPool("Goalie" + ts.goalie),
						references.GetGoalieRef(ts.goalie));
				}
				
			}
		}
		
		// The first round is set up without a countdown.
		RoundSetup(false);
		
	}
	
	private void Update () {
		
		// Nothing advances until RoundSetup has finished, so timers stay frozen before the first
		// setup.
		if (!roundSetup)
			return;
		int countDownResult = countDown.Update(Time.deltaTime);
		if(countDownResult == TimerStatus.COMPLETE) // timer complete
		{
			RoundBegin();
		}
		else if(countDownResult > 0) // timer running
		{
			// Rounding up shows 3, 2, 1 while the timer runs from 3 s down. For example, 2.3 s
			// shows "3". A value of 0 shows nothing.
			int currentCountDownText = (int)Mathf.Ceil(countDown.currentTime);
			
			if(currentCountDownText > 0)
				SetMessageText(currentCountDownText.ToString());
			// True only on the frame the countdown drops below 2 s. If the player has no puck, the
			// first feed is scheduled 2 s later, which is about when the countdown ends.
			if(countDown.currentTime < 2f
				&& prevCountDown > 2f)
			{
				if(player.puck == null)
				{
					feedTimer.time = 2f;
					feedTimer.Start();
				}
				player.Ready();
			}
			prevCountDown = countDown.currentTime;
		}	
		
		int result = roundTimer.Update(Time.deltaTime);
		if(result == TimerStatus.COMPLETE) 
		{
			switch (gameType)
			{
			case GameType.ARCADE:
			// Any unhit target costs 2 points, applied once because of the break. force is needed
			// because the round timer has already stopped.
			foreach(Target target in activeTargets)
			{
				if(!target.hit)
				{
					ScorePoint(-2,new Vector3(1,1.65f,11.18f),1f,true);
					AudioControl.PlaySoundEffect("common_hazard");
					break;
				}
			}
				// In Arcade each set has its own timer. When it runs out, the round ends on the
				// last set; otherwise the current set is cleared and the next one is queued.
				if(currentSet == (Round.current.targetSets.Count-1)) // No More Sets
				{
					RoundEnd();
				}
				else
				{
					EndSet();
					targetSpawnTimer.Start();
				}
				break;
			case GameType.TRIAL:
			case GameType.VS:
			case GameType.TUTORIAL:
				RoundEnd();
				break;
			}
			
			// The display is pinned to zero so it does not show a small negative remainder.
			roundTimeText.text = "00.0";
		}
		else if(result > 0)
		{
			// Set time advances only while the round clock runs. It feeds the 0.5 s check in
			// UpdateTimeBonus.
			prevSetTime = currentSetTime;
			currentSetTime += Time.deltaTime;
			UpdateRoundTimeText();
			switch(gameType)
			{
			case GameType.TRIAL:
			case GameType.VS:
				UpdateTimeBonus();
				break;
			case GameType.ARCADE:
				// noMorePucks is advanced only here, so it counts only during a running Arcade
				// round. When it completes, the round ends early.
				if(noMorePucks.Update(Time.deltaTime) == TimerStatus.COMPLETE)
				{
					RoundEnd();
				}
				break;
			}
		}
		
		result = nextRoundTimer.Update (Time.deltaTime);
		if(result == TimerStatus.COMPLETE)
		{
			//start next round
			RoundSetup();
		}
		
		result = feedTimer.Update(Time.deltaTime);
		if(result == TimerStatus.COMPLETE)
		{
			Feed();
		}
		
		CheckTargets();
		// A set counts as cleared when no scoring targets remain, no goalie is up and no spawn or
		// countdown is pending. Checking targetSpawnTimer.running stops this block from restarting
		// the spawn timer every frame until it fires.
		if(numTargetsUp == 0 
			&& !activeGoalie 
			&& !targetSpawnTimer.running 
			&& !countDown.running
			&& roundTimer.running)
		{
			if(gameType == GameType.ARCADE)
			{
				// Arcade bonus collects the seconds left when each set is cleared. RoundEnd later
				// scales this by 100.
				if(roundTimer.currentTime > 0)
					bonus += roundTimer.currentTime;
			}
			else if(gameType == GameType.TRIAL || gameType == GameType.TUTORIAL)
			{
				// Trial and Tutorial bonus counts cleared sets instead. UpdateWaveText shows this
				// count in those modes.
				bonus ++;
			}
			targetSpawnTimer.Start();
		}
		
		result = targetSpawnTimer.Update(Time.deltaTime);
		if(result == TimerStatus.COMPLETE)
		{
			
			// Arcade ends after its last set, as does a tutorial whose previous slide was the
			// test. Trial and VS never end here; they keep drawing sets until the round clock runs
			// out.
			if(currentSet == (Round.current.targetSets.Count-1)
				&& gameType != GameType.TRIAL
				&& gameType != GameType.VS
				&& (gameType != GameType.TUTORIAL
					|| ((MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().prevSlide == TutorialMenu.SlideType.TEST)
					)
				)// No More Sets
			{
				RoundEnd();
			}
			else
			{
				NextSet();
			}
		}
		
		// Delays the pip refresh after a multiplier step so the full pip row stays visible briefly
		// before UpdateScoreText redraws it.
		if(multiplierDelay > 0)
		{
			multiplierDelay -= Time.deltaTime;
		}
		else if (multiplierDelay != -1f)
		{
			multiplierDelay = -1f;
			UpdateScoreText();
		}
	}
	
	public void RoundSetup(bool countdown = true)
	{
		if(countdown)
			StartCountdown();
		
		// Every stray puck is removed, but the puck the player holds is kept.
		Puck[] pucks = FindObjectsOfType<Puck>();
		foreach(Puck puck in pucks)
		{
			if(puck != player.puck)
			{
				puck.Remove();
			}
		}
		
		// Tutorial targets are left in place here; other modes clear the old set and goalie.
		if(gameType != GameType.TUTORIAL)
			EndSet();
		roundSetup = false;
		score = 0;
		multiplier = 1;
		subMultiplier = 0;
		pucksShot = 0;
		pucksHit = 0;
		bonus = 0;
		roundLost = false;
		testForfeit = false;
		SetMessageText(string.Empty);
		forfeit = false;
		roundTimer.Stop();
		UpdateScoreText();
		//load round data
		switch (gameType)
		{
		case GameType.ARCADE:
			// Set -1 makes the first NextSet spawn set 0. The clock shows set 0's duration before
			// it starts.
			currentSet = -1;
			prevSet = 0;
			waveText.transform.parent.gameObject.SetActive(true);
			UpdateWaveText();
			UpdateRoundTimeText(false, Round.current.SetTime(currentSet + 1, levelScale));
			break;
		case GameType.TRIAL:
		case GameType.VS:
			waveText.transform.parent.gameObject.SetActive(true);
			currentSet = prevSet = -1;
			// Worked example: round 2 gives setSeed 125 * 123 = 15375 and timeBonusSeed 1236 *
			// 1234 = 1525224.
			setSeed = (uint)((Round.current.roundIndex + 123) * 123);
			timeBonusSeed = (uint)((Round.current.roundIndex + 1234) * 1234);
			roundTimer.time = ROUND_TIME;
			UpdateWaveText();
			UpdateRoundTimeText();
			break;
		case GameType.TUTORIAL:
			// StartCountdown skips the tutorial, so the test slide starts its countdown here.
			// Other slides advance the tutorial instead and get a 300 s clock.
			if((MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().currentSlide == TutorialMenu.SlideType.TEST)
			{
				countDown.Start();
			}
			else
			{
				(MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().NextSlide();
				roundTimer.time = 300f;
			}
			currentSet = -1;
			prevSet = 0;
			UpdateWaveText();
			break;
		}
		roundSetup = true;
		
		(MenuControl.sharedMenu.GetMenu("Game") as Menu).GetComponent<GameMenu>().HideInfo();
	}
	
	public void StartCountdown()
	{
		if(gameType != GameType.TUTORIAL)
		{
			countDown.Start();
			TitleIntro();
		}
	}
	/// <summary>
	/// Arcade does not start roundTimer here. Its spawn timer leads to NextSet, which builds and
	/// starts a fresh timer for each set.
	/// </summary>
	public void RoundBegin()
	{
		
		SetMessageText(string.Empty);
		switch (gameType)
		{
		case GameType.ARCADE:
			targetSpawnTimer.Start();
			break;
		case GameType.TRIAL:
			roundTimer.Start();
			// The music effect's length is cached. ScoreTime compares the remaining time with it
			// to sync or stop the music.
			timeMusic = (UnityEngine.Random.Range(0,2)==0)?1:3;
			timeMusicLength = AudioControl.sharedControl.GetEffect("arena_timeMusic" + timeMusic).length;
			break;
		case GameType.VS:
			roundTimer.Start();
			break;
		case GameType.TUTORIAL:
			roundTimer.Start();
			if(player.puck == null && (MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().currentSlide != TutorialMenu.SlideType.TEST)
			{
				feedTimer.Start();
			}
			// The player is readied only when the loading menu is not showing.
			if(MenuControl.sharedMenu.currentMenu != MenuControl.sharedMenu.loadingMenu)
			{
				player.Ready();
			}
			break;
		}
	}
	
	/// <summary>
	/// The forfeit flag tells RoundEnd to show the forfeit screen, or zeroed results in VS.
	/// </summary>
	public void Forfeit()
	{
		forfeit = true;
		RoundEnd();
	}
	
	public void RoundEnd()
	{
		// Hit percentage of shots, clamped to 0..100. For example, 7 hits from 10 shots gives 70.
		int accuracy = Mathf.Clamp(Mathf.RoundToInt((pucksHit / (pucksShot * 1f)) * 100),0,100);
		SetMessageText(string.Empty);
		Puck[] pucks = FindObjectsOfType<Puck>();
		foreach(Puck puck in pucks)
		{
			puck.Remove();
		}
		// All pucks, including the one held, are removed. Clearing the reference leaves the player
		// with no puck.
		player.puck = null;
		targetSpawnTimer.Stop();
		roundTimer.Stop();
		noMorePucks.Stop();
		player.Rest();
		countDown.Stop();
		
		AudioControl.PlaySoundEffect("common_buzzer");
		
		GameType type = gameType;
		ResultMenu menu = null;
		// A positive VS pref routes results to the VS screen. gameType is still passed on so the
		// results know the mode that was played.
		if(PlayerPrefs.GetInt("VS")>0)
		{
			type = GameType.VS;
		}
		
		if(forfeit && type != GameType.VS)
		{
			MenuControl.sharedMenu.GoToMenu("ResultForfeit");
		}
		else if(!test)
		{
			if(gameType == GameType.ARCADE)
				bonus = Mathf.Round(bonus * 100);
			switch(type)
			{
				
				
			case GameType.ARCADE: 
				menu = (MenuControl.sharedMenu.GetMenu("ResultSingle") as Menu).GetComponent<ResultMenu>();
				if (testForfeit)
					menu.ShowArcadeResults(Round.current.roundIndex, 
														0, 
														0, 
														0, 
														false);
				else
					menu.ShowArcadeResults(Round.current.roundIndex, 
														score, 
														accuracy, 
														(int)bonus, 
														false);
				break;
			case GameType.TRIAL: 
				menu = (MenuControl.sharedMenu.GetMenu("ResultSingle") as Menu).GetComponent<ResultMenu>();
				menu.ShowTrialResults(Round.current.roundIndex, 
													score, 
													accuracy, 
													(int)bonus, 
													false);
				AudioControl.PlayGameMusic();
				AudioControl.sharedControl.AnimateMusicVolume(0f,0.5f,0f);
				break;
			case GameType.VS:
				ResultVsMenu vsMenu = (MenuControl.sharedMenu.GetMenu("ResultVs") as Menu).GetComponent<ResultVsMenu>();
				MenuControl.sharedMenu.GoToMenu(vsMenu);
				if(forfeit)
				{
					vsMenu.ShowResults(0, 
								0, 
								0, 
								gameType, 
								PlayerPrefs.GetString("Opponent"));
				}
				else
				{
					vsMenu.ShowResults(score, 
								accuracy, 
								(int)bonus, 
								gameType, 
								PlayerPrefs.GetString("Opponent"));
				}
				break;
			case GameType.TUTORIAL:
				TutorialMenu tutorialMenu = (MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>();
				// Only the tutorial test slide produces results. Reaching round end on any other
				// slide counts as a tutorial failure.
				if(tutorialMenu.currentSlide == TutorialMenu.SlideType.TEST)
				{
					menu = (MenuControl.sharedMenu.GetMenu("ResultSingle") as Menu).GetComponent<ResultMenu>();
					menu.ShowTutorialResults(Round.current.roundIndex, 
														score, 
														accuracy, 
														(int)bonus);
					tutorialMenu.CompleteObjective(TutorialMenu.SlideType.TEST,0,-1);
				}
				else
				{
					tutorialMenu.Fail();
				}
				break;
			}
			if(menu)
			{
				MenuControl.sharedMenu.GoToMenu(menu);
			}
		}
		else
		{
			//forfeit test
			RoundSetup();
		}
	}
	
	public void Feed()
	{
		if (!roundSetup)
			return;
		// Sets the interval for the next feed. ShotMade restarts feedTimer with this value after
		// each shot.
		feedTimer.time = UnityEngine.Random.Range(0.2f,0.3f);
		Puck puck = GameObject.Instantiate(puckRef).GetComponent<Puck>();
		puck.transform.parent = gameTransform;
		Vector3 enterSpawn = spawns.GetChild(UnityEngine.Random.Range(0,spawns.childCount)).position;
		// The puck enters at a random spawn child, with y set to half its height so it sits on the
		// ice, and is shot toward the player's launch point at speed 25.
		puck.transform.position = new Vector3(enterSpawn.x, puck.height / 2f, enterSpawn.z);
		puck.ShootTowards(player.puckLaunch.transform.position, 25f);
	}
	
	public void NextSet()
	{
		// Tutorial sets are not spawned while the tutorial clock is stopped.
		if(!roundTimer.running && gameType == GameType.TUTORIAL)
			return;
		if(gameType == GameType.TRIAL || gameType == GameType.VS)
		{
			EndSet();
			int i = Round.current.targetSets.Count;
			int maxAttempt = 10;
			// Rerolls the set until it differs from the previous one, up to 10 tries; with a
			// single set that set is reused.
			for(i = prevSet = currentSet;
				i == prevSet
				&& Round.current.targetSets.Count > 1
				&& maxAttempt > 0;
				i = Fnc.RandomRangeWithSeed(0,Round.current.targetSets.Count,ref setSeed),
				maxAttempt--)
			{
				//exit for loop
			}
			// Max guards the first pick. When currentSet is -1 and there is only one set, the loop
			// leaves i at -1, and Max turns it into set 0.
			SpawnSet(Mathf.Max(i, 0));
			UpdateWaveText();
		}
		else if(gameType == GameType.ARCADE)
		{
			EndSet();
			SpawnSet(currentSet + 1);
			// The duration is read after SpawnSet, so it belongs to the set just spawned. A new
			// Timer replaces the old one, so the bar's percentLeft measures against that set's
			// duration.
			float newTime = Round.current.SetTime(currentSet, levelScale);
			
			if(test)
				newTime += 5f;
			
			roundTimer = new Timer(newTime,false);
			roundTimer.Start();
			
			UpdateWaveText();
		}
		else if(gameType == GameType.TUTORIAL)
		{
			TutorialMenu menu = (MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>();
			switch(menu.currentSlide)
			{
			case TutorialMenu.SlideType.SCORING:
				// Each tutorial slide cycles through its own three set indices. The range is
				// passed to ClampIncrLoop together with the current set, then incremented after
				// spawning.
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 0, 2));
				currentSet++;
				break;
			case TutorialMenu.SlideType.GOALIE1:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 3, 5));
				currentSet++;
				break;
			case TutorialMenu.SlideType.GOALIE2:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 6, 8));
				currentSet++;
				break;
			case TutorialMenu.SlideType.ORDERED:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 9, 11));
				currentSet++;
				break;
			case TutorialMenu.SlideType.REINFORCED:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 12, 14));
				currentSet++;
				break;
			case TutorialMenu.SlideType.HAZARD:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 15, 17));
				currentSet++;
				break;
			case TutorialMenu.SlideType.MOVING:
				if(menu.ObjectivesComplete())
					break;
				SpawnSet(Fnc.ClampIncrLoop(currentSet, 18, 20));
				currentSet++;
				break;
			case TutorialMenu.SlideType.TEST:
				if(!roundSetup)
					break;
				currentSet++;
				// The test slide walks through every set in order and wraps to 0 after the last.
				if(currentSet > Round.current.targetSets.Count - 1)
				{
					currentSet = 0;
				}
				SpawnSet(currentSet);
				UpdateWaveText();
				break;
			}
		}
		// Resetting set time re-arms the 0.5 s time-bonus check for each new set.
		currentSetTime = 0f;
	}
	
	public void SpawnSet(int setIndex)
	{
		// prevSet keeps the outgoing set index before it is replaced. BuildSet creates the set's
		// content.
		prevSet = currentSet;
		currentSet = setIndex;
		Round.current.BuildSet(setIndex);
	}
	
	public void EndSet()
	{
		// Resets every live target. A Trial or VS time-bonus target among them is forgotten so a
		// new one can spawn.
		foreach(Target target in activeTargets)
		{
			target.Reset();
			if(gameType == GameType.TRIAL || gameType == GameType.VS)
			{
				if(target == timeBonusTarget)
					timeBonusTarget = null;
			}
		}
		activeTargets.Clear();
		
		if(activeGoalie)
		{
			goalie.DropGoalie();
		}
		activeGoalie = false;
	}
	
	public void SpawnTargets(int targetConfig = -1, bool forceSequence = false, bool forceReinforced = false, bool forceHazard = false)
	{
		// A config of -1 means pick 0..7 at random, rerolling until it differs from the previous
		// config.
		if(targetConfig == -1)
		{
			targetConfig = prevTarget;
			while(targetConfig == prevTarget)
			{
				targetConfig = UnityEngine.Random.Range(0,8);
			}
		}
		
		switch(targetConfig)
		{
			// Any config above 7 falls to the default and uses the four-corner layout.
			case 0:default://Left/Top, Right/Top, Left/Bottom, Right/Bottom
			{
				FlipThisTarget("Left","Top");
				FlipThisTarget("Right","Top");
				FlipThisTarget("Left","Bottom");
				FlipThisTarget("Right","Bottom");
			}break;
			case 1://Top/Middle, Right/Middle, Left/Middle
			{
				FlipThisTarget("Top","Middle");
				FlipThisTarget("Right","Middle");
				FlipThisTarget("Left","Middle");
			}break;
			case 2://Middle/BottomRight, Middle/TopLeft, Right/Top, Left/Bottom
			{
				FlipThisTarget("Middle","BottomRight");
				FlipThisTarget("Middle","TopLeft");
				FlipThisTarget("Right","Top");
				FlipThisTarget("Left","Bottom");
			}break;
			case 3://Top/Left, Top/Right, Left/Middle, Right/Middle, 
			{
				FlipThisTarget("Top","Left");
				FlipThisTarget("Top","Right");
				FlipThisTarget("Left","Middle");
				FlipThisTarget("Right","Middle");
			}break;
			case 4:
			{
				FlipRandomTarget();
				FlipRandomTarget();
				FlipRandomTarget();
			}break;
			case 5:
			{
				FlipRandomTarget();
				FlipRandomTarget();
				FlipRandomTarget();
				FlipRandomTarget();
			}break;
			case 6:
			{
				FlipRandomTarget();
				FlipRandomTarget();
			}break;
			case 7:
			{
				FlipRandomTarget();
			}break;
		}
		
		// At most one modifier is applied per spawn. A sequence has a 1 in 15 chance and needs two
		// or more targets; otherwise a reinforced target has a 1 in 10 chance, then a hazard has 1
		// in 10. The force flags override the rolls in that same order.
		if((UnityEngine.Random.Range(0,15)==0 && activeTargets.Count > 1)
			|| forceSequence
			)
		{
			//sequence
			int num = UnityEngine.Random.Range(2,activeTargets.Count);
			//create int array of target array size
			//set values 0-target.Count (index of list)
			
			//shuffle the array
			//loop the number of targets to set the priority
			
			int[] targetPriority = new int[activeTargets.Count];
			// Filling indices and shuffling them gives distinct random targets. The first num of
			// them get priorities 1..num, so the order to hit them is random.
			for(int i = 0; i < activeTargets.Count; i++)
			{
				targetPriority[i] = i;
			}
			Fnc.ShuffleArray(targetPriority);
			for(int i = 0; i < num; i++)
			{
				Target target = (activeTargets[targetPriority[i]] as Target);
				target.SetPriority(i+1);
			}
		}
		else if(UnityEngine.Random.Range(0,10) == 0
			|| forceReinforced)
		{
			Target target = (activeTargets[UnityEngine.Random.Range(0,activeTargets.Count)] as Target);
			target.Reinforce();
		}
		else if(UnityEngine.Random.Range(0,10) == 0
			|| forceHazard)
		{
			Target target = (activeTargets[UnityEngine.Random.Range(0,activeTargets.Count)] as Target);
			target.MakeHazardous();
		}
		prevTarget = targetConfig;
	} 
	
	public Target FlipThisTarget(string side, string position) {
		
		
		// A spawn is found by side name, then by position name under that side.
		Transform targetSpawn = targetSpawns.Find(side).Find(position);
		if(targetSpawn != null)
		{
			return FlipTarget(targetSpawn);
		}
		Debug.Log("Couldn't find target " + name);
		return null;
	}
	/// <summary>
	/// Picks a random side among the four under targetSpawns. Any side that already holds a moving
	/// target is dropped from the candidates, and a random position on the chosen side is tried.
	/// The search stops at the first empty spawn or after ten attempts.
	/// </summary>
	public Target FlipRandomTarget(bool canMove = true)
	{
		Transform targetSpawn = null;
		int maxAttempts = 10;
		
		ArrayList availableSidesIndex = new ArrayList();
		for(int i = 0; i < 4; i++)
		{
			availableSidesIndex.Add(i);
		}
		
		bool movingValid = true;
		do
		{
			int newIndex = UnityEngine.Random.Range(0,availableSidesIndex.Count);
			Transform side = targetSpawns.GetChild((int)availableSidesIndex[newIndex]);
			// A new target may move only on a non-Middle side whose positions are all empty. When
			// canMove is set, it then has a 1 in 2 chance to move.
			movingValid = side.name != "Middle";
			bool movingInvalid = false;
			if(side.name != "Middle")
			{
				foreach(Transform position in side)
				{
					if(position.childCount > 0)
					{
						movingValid = false;
					}
					Target pTarget = position.GetComponentInChildren<Target>();
					if(pTarget && pTarget.moving)
					{
						movingInvalid = true;
						break;
					}
				}
				
			}
			
			if(movingInvalid == false)
			{
				targetSpawn = side.GetChild(UnityEngine.Random.Range(0,side.childCount));
				maxAttempts--;
			}
			else
			{
				availableSidesIndex.RemoveAt(newIndex);
				maxAttempts--;
				continue;
			}
			//break out condition
			if(targetSpawn != null && targetSpawn.childCount<=0)
				break;
		}while(maxAttempts > 0);
		if(targetSpawn != null)
		{
			Target newTarget = FlipTarget(targetSpawn);
			if(canMove && movingValid && UnityEngine.Random.Range(0,2) == 0)
			{
				newTarget.BeginMove();
			}
			return newTarget;
		}
		return null;
	}
	public Target FlipMovingTarget(string side)
	{
		if(side == "Middle") return null;
		Transform targetSpawn = targetSpawns.Find(side);
		if(targetSpawn)
		{
			// Only the first three positions on a side are candidates for a moving target.
			Transform position = targetSpawn.GetChild(UnityEngine.Random.Range(0,3));
			return FlipMovingTarget(position);
		}
		return null;
	}
	/// <summary>
	/// The Flip*Target overloads spawn with FlipTarget and then apply one modifier.
	/// </summary>
	public Target FlipMovingTarget(Transform targetTransform)
	{
		return FlipMovingTarget(FlipTarget(targetTransform));
	}
	public Target FlipMovingTarget(Target t)
	{
		t.BeginMove();
		return t;
	}
	public Target FlipReinforcedTarget(Transform targetSpawn)
	{
		return FlipReinforcedTarget(FlipTarget(targetSpawn));
	}
	public Target FlipReinforcedTarget(Target t)
	{
		t.Reinforce();
		return t;
	}
	public Target FlipHazardTarget(Transform targetSpawn)
	{
		return FlipHazardTarget(FlipTarget(targetSpawn));
	}
	public Target FlipHazardTarget(Target t)
	{
		t.MakeHazardous();
		return t;
	}
	public Target FlipSequenceTarget(Transform targetSpawn, int priority)
	{
		return FlipSequenceTarget(FlipTarget(targetSpawn),priority);
	}
	public Target FlipSequenceTarget(Target t, int priority)
	{
		t.SetPriority(priority);
		return t;
	}
	public Target FlipTarget(Transform targetSpawn) {
		Target newTarget = PoolManager.Spawn<Target>();
		
		// Zeroing the local pose makes the target match the spawn's position and orientation.
		// Initialize runs after placement, and the target is registered so CheckTargets and EndSet
		// can track it.
		newTarget.transform.parent = targetSpawn; // Rotates the target relative to the transform
		newTarget.transform.localPosition = Vector3.zero;
		newTarget.transform.localEulerAngles = Vector3.zero;
		newTarget.Initialize();
		activeTargets.Add(newTarget);
		
		return newTarget;
	}
	
	
	
	/// <summary>
	/// A config of -1 means pick a random goalie. Any other value sets that goalie directly.
	/// </summary>
	public void SpawnGoalie(int goalieConfig = -1)
	{
		if(goalieConfig == -1)
		{
			FlipRandomGoalie();
		}
		else
		{
			FlipGoalie(goalieConfig);
		}
	}
	public void FlipRandomGoalie()
	{
		int result = prevGoalie;
		// Goalie choice comes from the goalie's material count and is rerolled until it differs
		// from the previous goalie.
		while(result == prevGoalie)
		{
			result = UnityEngine.Random.Range(0,goalie.materials.Length);
		}
		FlipGoalie(result);
		
		// Half the time, extra targets are added around the goal. Their number runs from 1 to one
		// less than the spawn count; for example, 4 spawns give 1 to 3 targets.
		if(UnityEngine.Random.Range(0,2) == 0)
		{
			Transform goalSide = targetSpawns.Find("Goalies").Find((result+1).ToString());
			if(goalSide.childCount > 0)
			{
				int max = UnityEngine.Random.Range(1,goalSide.childCount);
				for(int i = 0; i < max; i++)
				{
					FlipRandomGoalieTarget();
				}
			}
		}
	}
	public Target FlipRandomGoalieTarget()
	{
		// Spawn groups are named by goalie index plus one and found through prevGoalie. This must
		// therefore run after FlipGoalie has set the current goalie.
		Transform goalSide = targetSpawns.Find("Goalies").Find((prevGoalie+1).ToString());
		Transform targetSpawn = null;
		int maxAttempts = 10;
		
		do
		{
			targetSpawn = goalSide.GetChild(UnityEngine.Random.Range(0,goalSide.childCount));
			maxAttempts--;
			
			//break out condition
			if(targetSpawn != null && targetSpawn.childCount<=0)
				break;
		}while(maxAttempts > 0);
		if(targetSpawn != null)
		{
			return FlipTarget(targetSpawn);
		}
		return null;
	}
	
	public void FlipGoalie(int goalieConfig)
	{
		goalie.SetGoalie(goalieConfig);
		activeGoalie = true;
		prevGoalie = goalieConfig;
	}
	
	public void UpdateTimeBonus()
	{
		//spawn time bonus target
		if(currentSetTime > 0.5f
			&& prevSetTime <= 0.5f
			&& timeBonusTarget == null
			&& Fnc.RandomRangeWithSeed(0,3,ref timeBonusSeed) == 0)
		{
			Target target;
			if(activeGoalie)
			{
				target = FlipRandomGoalieTarget();
			}
			else
			{
				// A time-bonus target is never made to move.
				target = FlipRandomTarget(false);
			}
			
			if(target)
			{
				
				uint result = Fnc.RandomWithSeed(ref timeBonusSeed) % 2;
				target.SetTimeBonus(5);
			}
			// Assigned even if no target was found. A null value leaves the slot free for the next
			// set.
			timeBonusTarget = target;
		}
	}
	
	
	public void ScorePoint(int point, Vector3 position, float scale = 1, bool force = false)
	{
		// Points are ignored while the round clock is stopped unless the caller forces them.
		if(!roundTimer.running && !force)
			return;
		ScoreEffect scoreEffect = PoolManager.Spawn<ScoreEffect>();
		// Depth is fixed so every score popup shows on the same plane.
		position = new Vector3(position.x, position.y, 10.5f);
		if(point > 0)
		{
			// Positive points are scaled by the current multiplier. Every third hit raises it. For
			// example, three 10-point hits at 1x give 30, and the next hit scores 20.
			scoreEffect.Initialize(point * multiplier, position, 0);
			score += point * multiplier;
			if(multiplier < maxMultiplier)
				subMultiplier++;
			UpdateScoreText();
			if(subMultiplier >= 3
				&& multiplier < maxMultiplier)
			{
				multiplier++;
				// Below the maximum, the pips reset after a 0.5 s pause. At the maximum,
				// subMultiplier stays at 3 so all pips stay lit.
				if(multiplier < maxMultiplier)
				{
					subMultiplier = 0;
					multiplierDelay = 0.5f;
				}
				else
					multiplierDelay = 0.1f;
			}
		}
		else
		{
			// Zero or negative points never take the score below 0; for example, 1 plus -2 gives
			// 0. They also drop the multiplier back to 1.
			score = (int)Mathf.Clamp(score + point,0,Mathf.Infinity);
			scoreEffect.Initialize(point, position, 0);
			ResetMultiplier();
			UpdateScoreText();
		}
		scoreEffect.transform.localScale = Vector3.one * scale;
		
		// In the tutorial, score and multiplier are reported as the two scoring objectives after
		// every change.
		if(gameType == GameType.TUTORIAL)
		{
			(MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.SCORING,0,score);
			(MenuControl.sharedMenu.GetMenu("Tutorial") as Menu).GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.SCORING,1,multiplier);
		}
	}
	
	public void ScoreTime(int time, Vector3 position, float scale = 1)
	{
		if(!roundTimer.running)
			return;
		ScoreEffect scoreEffect = PoolManager.Spawn<ScoreEffect>();
		scoreEffect.Initialize(time, position, 1);
		scoreEffect.transform.localScale = Vector3.one * scale;
		float prevTime = roundTimer.currentTime;
		// Bonus time is clamped between 0.01 s and the full round duration. It can neither end the
		// round nor extend it past its starting length.
		roundTimer.currentTime = Mathf.Clamp(roundTimer.currentTime + time,.01f,roundTimer.time);
		if(gameType == GameType.TRIAL)
		{
			// The music effect is destroyed when time rises above the music length. While time
			// stays below it, playback seeks to length minus remaining time; for example, length
			// 10 with 4 s left seeks to 6.
			if(roundTimer.currentTime > timeMusicLength
				&& prevTime < timeMusicLength)
			{
				if(timeMusicEffect != null)
					Destroy(timeMusicEffect.gameObject);
			}
			else if(roundTimer.currentTime < timeMusicLength
					&& prevTime < timeMusicLength
					&& timeMusicEffect != null)
			{
				timeMusicEffect.SetTimePosition(timeMusicLength - roundTimer.currentTime);
			}
		}
	}
	
	public void ResetMultiplier()
	{
		multiplier = 1;
		subMultiplier = 0;
		UpdateScoreText();
	}
	
	public void SetMessageText(string text)
	{
		// Empty text hides the whole message panel.
		messageText.transform.parent.gameObject.SetActive(text != string.Empty);
		messageText.text = text;
	}
	
	public void UpdateScoreText()
	{
		scoreText.text = string.Format("{0:n0}", score);
		multiplierText.text = "Mult:" + multiplier;
		for(int i = 0; i < 3; i++)
		{
			// Lights one pip per hit toward the next step. For example, subMultiplier 2 lights
			// pips 0 and 1.
			multiplierImages[i].sprite = (subMultiplier > i)?multiplierSprites[1]:multiplierSprites[0];
		}
	}
	
	public void UpdateRoundTimeText(bool stopped = false, float shownTime = -1)
	{
		// shownTime of -1 means use the live clock. When stopped is true, the full duration is
		// shown instead.
		float realTime = (shownTime == -1f)?roundTimer.currentTime:shownTime;
		// Rounded to tenths and floored at 0. For example, 12.345 shows "12.3".
		roundTimeText.text = Mathf.Clamp(Mathf.Round(((stopped) ? roundTimer.time : realTime) * 10) / 10f, 0f, Mathf.Infinity).ToString("00.0");
		
		// The bar is 159 units at full width. It shrinks with percentLeft and stays full while
		// stopped or before setup ends.
		float size = ((stopped || !roundSetup) ? 1 : roundTimer.percentLeft) * 159;
		timerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(size,11f);
		
	}
	public void UpdateWaveText()
	{
		if(gameType == GameType.ARCADE)
		{
			// Arcade shows the set number out of the total, clamped. For example, currentSet -1
			// with 5 sets shows "0/5".
			waveText.text = Mathf.Clamp(currentSet + 1,0,Round.current.targetSets.Count) + "/" + Round.current.targetSets.Count;
		}
		else
		{
			waveText.text = bonus +"";
		}
	}
	
	
	public void CheckTargets()
	{
		// Removes at most one hit or destroyed target per frame. The break matters because
		// changing the list during foreach would throw.
		foreach(Target target in activeTargets)
		{
			if(target == null || target.hit)
			{
				if(gameType == GameType.TRIAL || gameType == GameType.VS)
				{
					if(target == timeBonusTarget)
					{
						timeBonusTarget = null;
					}
				}
				
				activeTargets.Remove(target);
				break;
			}
		}
		
		// The goalie counts as gone once it is no longer up. This lets Update treat the set as
		// cleared.
		if(activeGoalie && !goalie.up)
		{
			activeGoalie = false;
		}
		
		if(activeTargets.Count == 0)
		{
			return;
		}
		
		bool onlyHazards = true;
		foreach(Target target in activeTargets)
		{
			if(!target.hazardous)
			{
				onlyHazards = false;
			}
		}
		// If only hazards remain and no goalie is up, the hazards are reset.
		if(onlyHazards && !activeGoalie)
		{
			foreach(Target target in activeTargets)
			{
				target.Reset();
			}
		}
	}
	
	public void ShotMade()
	{
		// Each shot restarts the feed timer, so a new puck follows every shot. Each shot also
		// counts toward accuracy.
		feedTimer.Start();
		pucksShot++;
	}
	
	public void PuckHit()
	{
		pucksHit++;
	}
	
	public void TitleIntro()
	{
		// The round name from PlayerPrefs is shown with underscores turned into dashes.
		titleText.text = PlayerPrefs.GetString("Round").Replace("_","-");
		titleText.transform.parent.gameObject.SetActive(true);
		titleText.GetComponentInParent<TextDisplay>().Resize();
		titleText.transform.parent.GetComponent<CanvasGroup>().alpha = 0;
		titleText.transform.parent.localScale = Vector3.one;
		
		// The title fades in over 0.5 s after a 0.5 s delay. iTween calls TitleIntroUpdate and
		// TitleIntroEnd by name, so renaming them breaks the tween.
		iTween.ValueTo(gameObject, iTween.Hash("from",0,"to",1,"time",0.5f,"delay",0.5f,"easetype","easeOutQuad","onupdate","TitleIntroUpdate","onupdatecallback",gameObject,"oncomplete","TitleIntroEnd","oncompletecallback",gameObject));
	}
	
	public void TitleIntroUpdate(float value)
	{
		// The square root makes the title brighten faster at first.
		titleText.transform.parent.GetComponent<CanvasGroup>().alpha = Mathf.Pow(value,0.5f);
	}
	public void TitleIntroEnd()
	{
		// The title holds for 1 s, fades out over 0.15 s, then TitleFadeEnd hides it and shows the
		// round and score info.
		iTween.ValueTo(gameObject, iTween.Hash("from",1,"to",0,"time",0.15f,"delay",1,"easetype","linear","onupdate","TitleFadeUpdate","onupdatecallback",gameObject,"oncomplete","TitleFadeEnd","oncompletecallback",gameObject));
	}
	public void TitleFadeUpdate(float value)
	{
		titleText.transform.parent.GetComponent<CanvasGroup>().alpha = value;
	}
	public void TitleFadeEnd()
	{
		titleText.transform.parent.gameObject.SetActive(false);
		(MenuControl.sharedMenu.GetMenu("Game") as Menu).GetComponent<GameMenu>().ShowRound();
		(MenuControl.sharedMenu.GetMenu("Game") as Menu).GetComponent<GameMenu>().ShowScore();
	}
	
	public void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// The pause menu opens only while the round clock is running.
			if(roundTimer.running)
				MenuControl.sharedMenu.GoToMenu("Pause");
		}
	}
}
